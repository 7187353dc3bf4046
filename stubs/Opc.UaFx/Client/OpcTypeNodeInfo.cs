// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a browsed type node (object,
// variable, data or reference type).
using Opc.UaFx.StandIn;

namespace Opc.UaFx.Client
{
    public class OpcTypeNodeInfo : OpcNodeInfo
    {
        internal OpcTypeNodeInfo(NodeRecord record, INodeBrowser browser, OpcNodeContext context, OpcNodeInfo parent)
            : base(record, browser, context, parent)
        {
        }

        // The type it derives from; null for a root type.
        public OpcNodeId BaseTypeId => Record.BaseTypeId;

        public bool IsAbstract => Record.IsAbstract;
    }
}
