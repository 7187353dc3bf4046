// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): how a classic (DA) server's
// items are organized; the client only keeps the setting.
namespace Opc.UaFx.Classic
{
    public enum OpcClassicOrganization
    {
        Query = 0
    }
}
