using System;

internal sealed partial class HookSubscription : IDisposable
{
    /// <summary>
    /// Set to null when the hook is removed, so the callback is no longer referenced once the hook
    /// is gone.
    /// </summary>
    private NativeCallback callback;
    private IntPtr hookHandle;
    private HookType hookType;
    /// <summary>
    /// Kept in a field so the delegate passed to native code stays reachable. If it were collected
    /// while the hook is installed, the native call back into it would fail.
    /// </summary>
    private NativeFunction hookProcedure;

    private HookSubscription(HookType hookType, NativeCallback callback)
    {
        this.hookType = hookType;
        this.callback = callback;
        // With a thread id and a zero module handle, the hook applies only to the thread that
        // creates this instance.
        int threadId = AppDomain.GetCurrentThreadId();
        this.hookProcedure = new NativeFunction(this.HookCallback);
        // Zero here means installation failed. Dispose then skips the unhook call.
        this.hookHandle = WindowNative.NativeMethods.SetWindowsHookEx(this.hookType, this.hookProcedure, IntPtr.Zero, (uint)threadId);
    }

    /// <summary>
    /// Gets the type of the installed hook.
    /// </summary>
    public HookType GetHookType()
    {
        return this.hookType;
    }

    /// <summary>
    /// Initializes a new <see cref="HookSubscription"/> instance.
    /// </summary>
    /// <param name="hookType">The type of hook to install.</param>
    /// <param name="callback">The callback that shall receive the hook notifications.</param>
    public static HookSubscription Create(HookType hookType, NativeCallback callback)
    {
        // The callback is checked here, before the native hook exists, so a hook is never
        // installed without a receiver.
        Guard.RequireNotNull(callback, nameof(callback), false);
        return new HookSubscription(hookType, callback);
    }

    /// <summary>
    /// Removes the installed hook.
    /// </summary>
    public void Unhook()
    {
        this.Dispose(true);
    }

    /// <inheritdoc />
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // Resetting the handle to zero makes repeated Dispose or Unhook calls do nothing.
        if (disposing && this.hookHandle != IntPtr.Zero)
        {
            callback = null;
            WindowNative.NativeMethods.UnhookWindowsHookEx(this.hookHandle);
            this.hookHandle = IntPtr.Zero;
        }
    }

}
