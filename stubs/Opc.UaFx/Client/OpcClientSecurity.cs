// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a client's security settings.
// The stand-in's endpoint has no message security, so the policy and the secure-endpoint choice are
// kept as set.
namespace Opc.UaFx.Client
{
    public class OpcClientSecurity
    {
        public OpcSecurityPolicy EndpointPolicy { get; set; }

        public OpcUserIdentity UserIdentity { get; set; } = new OpcUserIdentity();

        // Accepts a server certificate that is not trusted without raising CertificateValidationFailed.
        public bool AutoAcceptUntrustedCertificates { get; set; }

        public bool UseOnlySecureEndpoints { get; set; }

        // Checks that the server certificate names the host of the server address.
        public bool VerifyServersCertificateDomains { get; set; }
    }
}
