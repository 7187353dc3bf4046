// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): one attribute of one node to
// read.
namespace Opc.UaFx.Client
{
    public class OpcReadNode
    {
        public OpcReadNode(OpcNodeId nodeId)
            : this(nodeId, OpcAttribute.Value)
        {
        }

        public OpcReadNode(OpcNodeId nodeId, OpcAttribute attribute)
        {
            NodeId = nodeId;
            Attribute = attribute;
        }

        internal OpcNodeId NodeId { get; }

        internal OpcAttribute Attribute { get; }
    }
}
