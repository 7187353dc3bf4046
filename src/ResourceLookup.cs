using System.Reflection;
using System.Resources;

/// <summary>
/// Finds the embedded resources of a class in the class's assembly.
/// </summary>
internal static class ResourceLookup
{
    /// <summary>
    /// The resources named after T: the .resx kept beside T's source file.
    /// </summary>
    public static ResourceManager GetResourceManager<T>(string prefix)
    {
        return GetResourceManager<T>(prefix, typeof(T).FullName);
    }

    /// <summary>
    /// The resources with the base name under the prefix (the build names a .resx by the
    /// root namespace, its folder and its name). A base name the assembly holds without the
    /// prefix, as a build that names a form's .resx after the form does, is taken as it stands.
    /// </summary>
    public static ResourceManager GetResourceManager<T>(string prefix, string baseName)
    {
        Assembly assembly = typeof(T).Assembly;
        string name = baseName;
        if (assembly.GetManifestResourceInfo(name + ".resources") == null && !string.IsNullOrEmpty(prefix))
        {
            name = prefix + "." + baseName;
        }
        return new ResourceManager(name, assembly);
    }
}
