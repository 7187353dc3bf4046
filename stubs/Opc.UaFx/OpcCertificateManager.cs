// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): makes self-signed application
// certificates. Mono lacks CertificateRequest, so the certificate is built and signed with
// Mono.Security and handed back through a PKCS#12 blob.
using System;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Mono.Security.X509.Extensions;
using MonoCertificate = Mono.Security.X509.X509Certificate;

namespace Opc.UaFx
{
    public static class OpcCertificateManager
    {
        public static X509Certificate2 CreateCertificate(OpcCertificateSettings settings)
        {
            string subject = settings.SubjectName.Contains("=") ? settings.SubjectName : "CN=" + settings.SubjectName;
            using (RSA key = new RSACryptoServiceProvider(2048))
            {
                byte[] serialNumber = new byte[16];
                using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(serialNumber);
                }
                // A serial number is a positive integer: the top bit of its first byte stays clear.
                serialNumber[0] &= 0x7F;

                Mono.Security.X509.X509CertificateBuilder builder = new Mono.Security.X509.X509CertificateBuilder(3)
                {
                    SerialNumber = serialNumber,
                    IssuerName = subject,
                    SubjectName = subject,
                    NotBefore = DateTime.UtcNow.AddDays(-1),
                    NotAfter = DateTime.UtcNow.AddMonths(settings.Lifetime),
                    SubjectPublicKey = key,
                    Hash = "SHA256"
                };
                string[] uris = settings.ApplicationUri == null ? new string[0] : new[] { settings.ApplicationUri.ToString() };
                builder.Extensions.Add(new SubjectAltNameExtension(new string[0], new[] { Dns.GetHostName() }, new string[0], uris));
                byte[] der = builder.Sign(key);

                Mono.Security.X509.PKCS12 pkcs12 = new Mono.Security.X509.PKCS12 { Password = string.Empty };
                pkcs12.AddCertificate(new MonoCertificate(der));
                pkcs12.AddPkcs8ShroudedKeyBag(key);
                return new X509Certificate2(pkcs12.GetBytes(), string.Empty, X509KeyStorageFlags.Exportable);
            }
        }
    }
}
