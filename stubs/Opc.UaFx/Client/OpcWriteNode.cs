// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a value to write into a node's
// Value attribute.
namespace Opc.UaFx.Client
{
    public class OpcWriteNode
    {
        public OpcWriteNode(OpcNodeId nodeId, object value)
        {
            NodeId = nodeId;
            Value = value;
        }

        internal OpcNodeId NodeId { get; }

        internal object Value { get; }
    }
}
