// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the kind of node id factory the
// client is set up with (OpcNodeId.Factory).
namespace Opc.UaFx
{
    public class OpcNodeIdFactory
    {
    }
}
