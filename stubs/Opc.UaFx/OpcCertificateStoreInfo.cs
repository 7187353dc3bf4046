// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a certificate store, a folder of
// DER (.der) certificate files.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Opc.UaFx
{
    public class OpcCertificateStoreInfo
    {
        public string Path { get; set; }

        public bool Contains(X509Certificate2 certificate)
        {
            if (string.IsNullOrEmpty(Path) || !Directory.Exists(Path))
            {
                return false;
            }
            return Directory.GetFiles(Path, "*.der").Any(file => new X509Certificate2(File.ReadAllBytes(file)).Thumbprint == certificate.Thumbprint);
        }

        public void Add(X509Certificate2 certificate)
        {
            if (string.IsNullOrEmpty(Path))
            {
                throw new InvalidOperationException("The certificate store has no path.");
            }
            Directory.CreateDirectory(Path);
            string name = certificate.GetNameInfo(X509NameType.SimpleName, false);
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            File.WriteAllBytes(System.IO.Path.Combine(Path, name + " [" + certificate.Thumbprint + "].der"), certificate.RawData);
        }
    }
}
