using System;
using System.IO;
using System.Reflection;

/// <summary>
/// Each getter returns null when its delegate was not supplied, so a missing value is not an error.
/// </summary>
internal sealed class AssemblyMetadata
{
    private readonly Assembly assembly;
    private readonly FileInfo file;
    private readonly Func<DateTime> getTimestamp;
    private readonly Func<string> getVersion;
    private readonly Func<int> getBuildNumber;

    public Assembly GetAssembly() => this.assembly;

    public DateTime? GetTimestamp()
    {
        var result = this.getTimestamp;

        if (result == null)
            return null;

        return result();
    }

    public string GetVersion()
    {
        var result = this.getVersion;

        if (result == null)
            return null;

        return result();
    }

    public int? GetBuildNumber()
    {
        var result = this.getBuildNumber;

        if (result == null)
            return null;

        return result();
    }

    public FileInfo GetFile() => this.file;
}
