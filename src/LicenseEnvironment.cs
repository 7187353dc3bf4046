using System.Security.Principal;

internal static class LicenseEnvironment
{
    /// <summary>
    /// True when the process runs with administrator rights, which changing the stored license
    /// needs; otherwise the license view relaunches the program elevated.
    /// </summary>
    public static bool IsElevated()
    {
        using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
        {
            return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
