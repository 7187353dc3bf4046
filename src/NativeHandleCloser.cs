internal static class NativeHandleCloser
{
    /// <summary>
    /// Closes the kernel handle the safe handle wraps (kernel32 CloseHandle, Windows only); true
    /// when it was closed.
    /// </summary>
    public static bool Close(SafeNativeHandle handle)
    {
        Guard.RequireNotNull(handle, nameof(handle), false);
        return NativeMethods.Kernel32.CloseHandle(handle.DangerousGetHandle());
    }
}
