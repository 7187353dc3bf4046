/// <summary>
/// Where an export's type system came from: a connected server or a loaded node set file.
/// </summary>
internal enum NodeSetSource
{
    ClientServer,
    OpcNodeSet
}
