// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a browsed method with its
// arguments.
using Opc.UaFx.StandIn;

namespace Opc.UaFx.Client
{
    public class OpcMethodNodeInfo : OpcNodeInfo
    {
        internal OpcMethodNodeInfo(NodeRecord record, INodeBrowser browser, OpcNodeContext context, OpcNodeInfo parent)
            : base(record, browser, context, parent)
        {
        }

        public OpcArgumentInfo[] GetInputArguments()
        {
            return (OpcArgumentInfo[])Record.InputArguments.Clone();
        }

        public OpcArgumentInfo[] GetOutputArguments()
        {
            return (OpcArgumentInfo[])Record.OutputArguments.Clone();
        }
    }
}
