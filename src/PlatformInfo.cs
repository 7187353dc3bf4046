using System;

internal static class PlatformInfo
{
    /// <summary>
    /// True on every Windows platform id; Mono on Linux or macOS reports Unix or MacOSX.
    /// </summary>
    public static bool IsWindows()
    {
        switch (Environment.OSVersion.Platform)
        {
            case PlatformID.Win32NT:
            case PlatformID.Win32S:
            case PlatformID.Win32Windows:
            case PlatformID.WinCE:
                return true;
            default:
                return false;
        }
    }
}
