internal static partial class UserInterop
{
    internal static partial class MessageBoxNative
    {
        /// <summary>
        /// The return value of user32 MessageBoxW; the values are the Win32 ID* constants.
        /// </summary>
        internal enum MessageBoxResult
        {
            Abort = 3,
            Retry = 4
        }
    }
}
