/// <summary>
/// Where the library's resources are found.
/// </summary>
internal static class DefaultPaths
{
    /// <summary>
    /// The prefix the build puts before the folder and name of a resource file kept beside the
    /// sources: the root namespace, which is the assembly name.
    /// </summary>
    public static string GetResourcePath()
    {
        return typeof(DefaultPaths).Assembly.GetName().Name;
    }
}
