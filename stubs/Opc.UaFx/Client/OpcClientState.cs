// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the life cycle of a client. The
// zero value is a client that never connected, distinct from one that disconnected.
namespace Opc.UaFx.Client
{
    public enum OpcClientState
    {
        Created = 0,
        Connecting,
        Connected,
        Disconnecting,
        Disconnected,
        Reconnecting,
        Reconnected
    }
}
