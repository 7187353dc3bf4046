// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): what a new application
// certificate is made with.
using System;

namespace Opc.UaFx
{
    public class OpcCertificateSettings
    {
        public OpcCertificateSettings(string subjectName)
        {
            SubjectName = subjectName;
        }

        public string SubjectName { get; }

        // Goes into the certificate's subject alternative name.
        public Uri ApplicationUri { get; set; }

        // In months from now.
        public int Lifetime { get; set; } = 12;
    }
}
