// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the certificate stores a client
// works with.
namespace Opc.UaFx
{
    public class OpcCertificateStores
    {
        public OpcCertificateStoreInfo ApplicationStore { get; } = new OpcCertificateStoreInfo();

        // Where a server certificate that was not accepted is put.
        public OpcCertificateStoreInfo RejectedStore { get; } = new OpcCertificateStoreInfo();

        public OpcCertificateStoreInfo TrustedIssuerStore { get; } = new OpcCertificateStoreInfo();

        // A server certificate found here is accepted without asking.
        public OpcCertificateStoreInfo TrustedPeerStore { get; } = new OpcCertificateStoreInfo();
    }
}
