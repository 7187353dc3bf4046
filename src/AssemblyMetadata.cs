/*
 * Exposes an assembly's file, build date, build number, file version, product and company, each
 * taken from the assembly's location or its attributes. The constructor reads the build-info and
 * file-version attributes once and captures them in delegates. Each getter returns null when its
 * delegate was never set, so a missing attribute reads as null rather than throwing. Product and
 * company are looked up again on every call.
 */
using System;
using System.IO;
using System.Reflection;

internal sealed class AssemblyMetadata
{
    private readonly Assembly assembly;
    private readonly FileInfo file;
    private readonly Func<DateTime> getTimestamp;
    private readonly Func<string> getVersion;
    private readonly Func<int> getBuildNumber;

    public AssemblyMetadata(Assembly assembly)
    {
        this.assembly = assembly;
        // Location is empty for an assembly loaded from bytes, and then GetFile returns null.
        if (!string.IsNullOrEmpty(assembly.Location))
            this.file = new FileInfo(assembly.Location);
        var buildInfo = assembly.GetCustomAttribute<AssemblyBuildInfoAttribute>();
        // Build date and build number come from one attribute, so their getters are both set or
        // both null.
        if (buildInfo != null)
        {
            this.getTimestamp = () => buildInfo.BuildDate;
            this.getBuildNumber = () => buildInfo.BuildNumber;
        }
        var fileVersion = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>();
        if (fileVersion != null)
            this.getVersion = () => fileVersion.Version;
    }

    public Assembly GetAssembly() => this.assembly;

    public DateTime? GetTimestamp()
    {
        var getter = this.getTimestamp;

        if (getter == null)
            return null;

        return getter();
    }

    public string GetVersion()
    {
        var getter = this.getVersion;

        if (getter == null)
            return null;

        return getter();
    }

    public int? GetBuildNumber()
    {
        var getter = this.getBuildNumber;

        if (getter == null)
            return null;

        return getter();
    }

    public FileInfo GetFile() => this.file;

    /// <summary>
    /// GetVersion as a Version; null when there is none or it is not a plain version number.
    /// </summary>
    public Version GetFileVersion() => Version.TryParse(GetVersion(), out var version) ? version : null;

    public string GetProductName() => this.assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;

    public string GetCompanyName() => this.assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company;
}
