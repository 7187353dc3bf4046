using System;

internal sealed partial class HookSubscription
{
    /// <summary>
    /// A negative code must be passed on untouched (Win32 hook rules). Otherwise the callback
    /// sees the notification first; the chain is always continued so other hooks still run.
    /// </summary>
    private IntPtr HookCallback(int code, IntPtr wParam, IntPtr lParam)
    {
        NativeCallback receiver = this.callback;
        if (code >= 0 && receiver != null)
        {
            receiver(code, wParam, lParam);
        }
        return WindowNative.NativeMethods.CallNextHookEx(this.hookHandle, code, wParam, lParam);
    }
}
