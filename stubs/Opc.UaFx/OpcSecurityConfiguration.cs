// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the security defaults of an
// application.
namespace Opc.UaFx
{
    public class OpcSecurityConfiguration
    {
        public bool AutoAcceptUntrustedCertificates { get; set; }
    }
}
