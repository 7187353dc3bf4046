// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a browsed node; its children are
// browsed when asked for.
using System.Collections.Generic;
using System.Linq;
using Opc.UaFx.StandIn;

namespace Opc.UaFx.Client
{
    public class OpcNodeInfo
    {
        internal OpcNodeInfo(NodeRecord record, INodeBrowser browser, OpcNodeContext context, OpcNodeInfo parent)
        {
            Record = record;
            Browser = browser;
            Context = context;
            Parent = parent;
        }

        internal NodeRecord Record { get; }

        internal INodeBrowser Browser { get; }

        public OpcNodeId NodeId => Record.NodeId;

        public OpcName Name => new OpcName(Record.DisplayName);

        public OpcNodeCategory Category => Record.Category;

        public OpcNodeContext Context { get; }

        // The node this one was browsed from; null for a node asked for by its id.
        public OpcNodeInfo Parent { get; }

        public OpcNodeId TypeDefinitionId => Record.TypeDefinitionId;

        public bool IsProperty => Record.IsProperty;

        public string Description => Record.Description;

        public IEnumerable<OpcNodeInfo> Children()
        {
            return Browser.Browse(NodeId).Select(child => Create(child, Browser, Context, this)).ToList();
        }

        internal static OpcNodeInfo Create(NodeRecord record, INodeBrowser browser, OpcNodeContext context, OpcNodeInfo parent)
        {
            if (record == null)
            {
                return null;
            }
            switch (record.Category)
            {
                case OpcNodeCategory.Variable:
                    return new OpcVariableNodeInfo(record, browser, context, parent);
                case OpcNodeCategory.Method:
                    return new OpcMethodNodeInfo(record, browser, context, parent);
                case OpcNodeCategory.ObjectType:
                case OpcNodeCategory.VariableType:
                case OpcNodeCategory.DataType:
                case OpcNodeCategory.ReferenceType:
                    return new OpcTypeNodeInfo(record, browser, context, parent);
                default:
                    return new OpcNodeInfo(record, browser, context, parent);
            }
        }
    }
}
