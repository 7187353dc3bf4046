// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): what node infos browse through,
// the remote server or a loaded node set.
namespace Opc.UaFx.StandIn
{
    internal interface INodeBrowser
    {
        // Null when the node is unknown.
        NodeRecord GetNode(OpcNodeId nodeId);

        // The forward hierarchical children in reference order.
        NodeRecord[] Browse(OpcNodeId nodeId);
    }
}
