using System;
using System.Windows.Forms;

/// <summary>
/// Describes the running application: where it lives, its product and company names and its
/// version. The defaults come from the executable (System.Windows.Forms.Application); a
/// subclass such as ApplicationInfo reads them from an assembly instead. The provider created
/// last is the current one, and the static members answer from it.
/// </summary>
internal abstract class ApplicationPathProvider
{
    private static ApplicationPathProvider current;

    protected ApplicationPathProvider()
    {
        current = this;
    }

    /// <summary>
    /// The provider created last; null while none has been created.
    /// </summary>
    public static ApplicationPathProvider GetCurrentProvider()
    {
        return current;
    }

    /// <summary>
    /// The product name of the current provider; null without one.
    /// </summary>
    public static string GetApplicationName()
    {
        return GetCurrentProvider()?.ProductName();
    }

    /// <summary>
    /// The file that starts the application, as the current provider knows it; null without one.
    /// </summary>
    public static string GetCommandFileName()
    {
        return GetCurrentProvider()?.ApplicationPath();
    }

    public virtual string ApplicationPath()
    {
        return Application.ExecutablePath;
    }

    public virtual string ProductName()
    {
        return Application.ProductName;
    }

    public virtual string CompanyName()
    {
        return Application.CompanyName;
    }

    /// <summary>
    /// The executable's product version; null when it is not a plain version number.
    /// </summary>
    public virtual Version Version()
    {
        Version version;
        if (System.Version.TryParse(Application.ProductVersion, out version))
        {
            return version;
        }
        return null;
    }
}
