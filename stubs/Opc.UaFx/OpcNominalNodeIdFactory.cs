// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the factory for nominal node
// ids, string ids that join the names of a path with a separator (the stand-in's "Machine/Speed");
// the client keeps the separator it is set up with.
namespace Opc.UaFx
{
    public class OpcNominalNodeIdFactory : OpcNodeIdFactory
    {
        public char Separator { get; set; } = OpcNodeId.DefaultSeparator;
    }
}
