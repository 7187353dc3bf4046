using System;

internal static partial class UserInterop
{
    internal static partial class MessageBoxNative
    {
        /// <summary>
        /// The uType argument of user32 MessageBoxW; the values are the Win32 MB_* constants and
        /// combine with |.
        /// </summary>
        [Flags]
        internal enum MessageBoxFlags : uint
        {
            AbortRetryIgnore = 0x2,
            IconWarning = 0x30,
            SystemModal = 0x1000
        }
    }
}
