// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a browsed variable with its data
// type, access and value as of the browse.
using Opc.UaFx.StandIn;

namespace Opc.UaFx.Client
{
    public class OpcVariableNodeInfo : OpcNodeInfo
    {
        private OpcTypeNodeInfo dataType;

        internal OpcVariableNodeInfo(NodeRecord record, INodeBrowser browser, OpcNodeContext context, OpcNodeInfo parent)
            : base(record, browser, context, parent)
        {
        }

        public OpcNodeId DataTypeId => Record.DataTypeId;

        // The data type node, browsed the first time it is asked for.
        public OpcTypeNodeInfo DataType
        {
            get { return dataType ?? (dataType = Create(Browser.GetNode(DataTypeId), Browser, Context, null) as OpcTypeNodeInfo); }
        }

        public int ValueRank => Record.ValueRank;

        public OpcAccessLevel AccessLevel => Record.AccessLevel;

        public bool IsHistorizing => Record.Historizing;

        public OpcValue Value => Record.Value;
    }
}
