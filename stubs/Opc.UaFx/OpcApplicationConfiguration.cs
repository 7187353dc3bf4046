// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the default configuration of an
// application, where the program takes its defaults.
namespace Opc.UaFx
{
    public class OpcApplicationConfiguration
    {
        public OpcSecurityConfiguration SecurityConfiguration { get; } = new OpcSecurityConfiguration();

        public OpcTransportQuotas TransportQuotas { get; } = new OpcTransportQuotas();
    }
}
