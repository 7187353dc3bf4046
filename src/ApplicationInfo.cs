using System;

internal abstract class ApplicationInfo : ApplicationPathProvider
{
    private readonly AssemblyMetadata assemblyMetadata;
    private readonly LicenseManager settings;
    protected ApplicationInfo()
    {
        // Without an entry assembly, as can happen when hosted by unmanaged code, the calling
        // assembly is used. If neither is found, assemblyMetadata stays null.
        System.Reflection.Assembly a = System.Reflection.Assembly.GetEntryAssembly();
        if (a == null) a = System.Reflection.Assembly.GetCallingAssembly();
        if (a != null)
            this.assemblyMetadata = new AssemblyMetadata(a);
    }

    public static ApplicationInfo GetCurrent()
    {
        return ApplicationPathProvider.GetCurrentProvider() as ApplicationInfo;
    }

    public static LicenseManager GetSettings()
    {
        // Returns null when the active provider is not an ApplicationInfo.
        ApplicationInfo a = ApplicationPathProvider.GetCurrentProvider() as ApplicationInfo;
        if (a == null) return null;
        return a.Settings();
    }

    public override string ApplicationPath()
    {
        // A path resolved from the base provider wins. Only when it is null is the assembly's
        // CodeBase URI turned into a full local file path.
        string a = FileLocator.ResolvePath(base.ApplicationPath());
        if (a == null)
            if (this.assemblyMetadata != null)
                a = System.IO.Path.GetFullPath(new Uri(this.assemblyMetadata.GetAssembly().CodeBase).LocalPath);
        return a;
    }

    public override string ProductName()
    {
        var info = this;
        // Metadata values that are null fall back to the base defaults.
        return (info.assemblyMetadata?.GetProductName()) ?? base.ProductName();
    }

    public virtual LicenseManager Settings()
    {
        var info = this;
        return info.settings;
    }

    public override string CompanyName()
    {
        var info = this;
        return info.assemblyMetadata.GetCompanyName() ?? base.CompanyName();
    }

    public override Version Version()
    {
        var info = this;
        return info.assemblyMetadata?.GetFileVersion() ?? base.Version();
    }
}
