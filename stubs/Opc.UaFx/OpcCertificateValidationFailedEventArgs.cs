// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a server certificate that was
// not accepted on its own; a handler may accept it.
using System;
using System.Security.Cryptography.X509Certificates;

namespace Opc.UaFx
{
    public class OpcCertificateValidationFailedEventArgs : EventArgs
    {
        internal OpcCertificateValidationFailedEventArgs(X509Certificate2 certificate, OpcCertificateValidationResult result)
        {
            Certificate = certificate;
            Result = result;
        }

        public X509Certificate2 Certificate { get; }

        public OpcCertificateValidationResult Result { get; }

        public bool Accept { get; set; }
    }
}
