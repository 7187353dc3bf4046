using System;

internal abstract class ApplicationInfo : ApplicationPathProvider
{
    private readonly AssemblyMetadata assemblyMetadata;
    private readonly LicenseManager settings;
    /// <summary>
    /// Falls back to the calling assembly when there is no entry assembly; if neither is found,
    /// assemblyMetadata stays null and the overrides below defer to the base class.
    /// </summary>
    protected ApplicationInfo()
    {
        System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();
        if (assembly == null) assembly = System.Reflection.Assembly.GetCallingAssembly();
        if (assembly != null)
            this.assemblyMetadata = new AssemblyMetadata(assembly);
    }

    public static ApplicationInfo GetCurrent()
    {
        return ApplicationPathProvider.GetCurrentProvider() as ApplicationInfo;
    }

    /// <summary>
    /// Returns null rather than calling Settings when the current provider is not an
    /// ApplicationInfo.
    /// </summary>
    public static LicenseManager GetSettings()
    {
        ApplicationInfo info = ApplicationPathProvider.GetCurrentProvider() as ApplicationInfo;
        if (info == null) return null;
        return info.Settings();
    }

    public override string ApplicationPath()
    {
        // The base path as resolved by FileLocator comes first; only when that is null is the
        // assembly's CodeBase URI turned into a full local path.
        string path = FileLocator.ResolvePath(base.ApplicationPath());
        if (path == null)
            if (this.assemblyMetadata != null)
                path = System.IO.Path.GetFullPath(new Uri(this.assemblyMetadata.GetAssembly().CodeBase).LocalPath);
        return path;
    }

    public override string ProductName()
    {
        return (this.assemblyMetadata?.GetProductName()) ?? base.ProductName();
    }

    public virtual LicenseManager Settings()
    {
        return this.settings;
    }

    public override string CompanyName()
    {
        return this.assemblyMetadata.GetCompanyName() ?? base.CompanyName();
    }

    public override Version Version()
    {
        // The assembly's file version wins; the base version is used when metadata is missing or
        // yields null.
        return this.assemblyMetadata?.GetFileVersion() ?? base.Version();
    }
}
