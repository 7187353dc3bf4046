// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the well-known folder nodes of
// every server (namespace 0).
namespace Opc.UaFx
{
    public static class OpcObjectTypes
    {
        public static OpcNodeId RootFolder { get; } = new OpcNodeId(84);

        public static OpcNodeId ObjectsFolder { get; } = new OpcNodeId(85);

        public static OpcNodeId TypesFolder { get; } = new OpcNodeId(86);

        public static OpcNodeId ViewsFolder { get; } = new OpcNodeId(87);
    }
}
