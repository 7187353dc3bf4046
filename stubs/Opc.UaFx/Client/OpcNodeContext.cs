// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): where a node info came from;
// Client is null for a node of a loaded node set.
namespace Opc.UaFx.Client
{
    public class OpcNodeContext
    {
        internal OpcNodeContext(OpcClient client)
        {
            Client = client;
        }

        public OpcClient Client { get; }
    }
}
