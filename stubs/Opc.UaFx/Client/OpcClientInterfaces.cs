// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the server interfaces a client
// can talk to besides OPC UA.
namespace Opc.UaFx.Client
{
    public class OpcClientInterfaces
    {
        public OpcDataAccessInterface DataAccess { get; } = new OpcDataAccessInterface();
    }
}
