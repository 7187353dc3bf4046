// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): certificate helpers that read
// the subject alternative name.
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Mono.Security.X509.Extensions;
using MonoCertificate = Mono.Security.X509.X509Certificate;

namespace Opc.Ua
{
    public static class Utils
    {
        // Null when the certificate names no URI.
        public static string GetApplicationUriFromCertificate(X509Certificate2 certificate)
        {
            SubjectAltNameExtension names = GetAltNames(certificate);
            return names?.UniformResourceIdentifiers.FirstOrDefault();
        }

        // The DNS names and IP addresses; empty when the certificate has no alternative name.
        public static IList<string> GetDomainsFromCertficate(X509Certificate2 certificate)
        {
            SubjectAltNameExtension names = GetAltNames(certificate);
            return names == null ? new List<string>() : names.DNSNames.Concat(names.IPAddresses).ToList();
        }

        private static SubjectAltNameExtension GetAltNames(X509Certificate2 certificate)
        {
            Mono.Security.X509.X509Extension extension = new MonoCertificate(certificate.RawData).Extensions["2.5.29.17"];
            return extension == null ? null : new SubjectAltNameExtension(extension);
        }
    }
}
