/// <summary>
/// Activates the assembly resolver once, when this type is first initialized.
/// </summary>
internal static class AssemblyResolverBootstrap
{
    static AssemblyResolverBootstrap()
    {
        Lorvirix.AssemblyResolver.Activate();
    }
}
