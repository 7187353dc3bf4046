/*
 * Wraps an existing native handle, treating zero or minus one as invalid, and releases it through
 * NativeHandleCloser.
 */
using System;
using System.Security;
using Microsoft.Win32.SafeHandles;

[SecurityCriticalAttribute]
internal sealed class SafeNativeHandle : SafeHandleZeroOrMinusOneIsInvalid
{

    [SecurityCriticalAttribute]
    public SafeNativeHandle(IntPtr preexistingHandle, bool ownsHandle) : base(ownsHandle)
    {
        base.SetHandle(preexistingHandle);
    }

    [SecurityCriticalAttribute]
    protected override bool ReleaseHandle()
    {
        // An already closed handle reports success without being closed again.
        if (IsClosed)
        {
            return true;
        }
        return NativeHandleCloser.Close(this);
    }
}
