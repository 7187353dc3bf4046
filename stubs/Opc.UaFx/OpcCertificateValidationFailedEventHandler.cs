// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the handler of
// OpcClient.CertificateValidationFailed.
namespace Opc.UaFx
{
    public delegate void OpcCertificateValidationFailedEventHandler(object sender, OpcCertificateValidationFailedEventArgs e);
}
