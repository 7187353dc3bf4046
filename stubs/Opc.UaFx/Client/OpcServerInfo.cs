// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the server a client is connected
// to.
namespace Opc.UaFx.Client
{
    public class OpcServerInfo
    {
        internal OpcServerInfo(string name)
        {
            Name = new OpcName(name);
        }

        public OpcName Name { get; }
    }
}
