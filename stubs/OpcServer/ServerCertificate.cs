// Stand-in for the OPC UA server the program talks to (stubs/OpcServer): the certificate the server
// presents, made once and kept beside the program as OpcServer.pfx.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Opc.UaFx;

internal static class ServerCertificate
{
    public static X509Certificate2 LoadOrCreate()
    {
        string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OpcServer.pfx");
        if (File.Exists(fileName))
        {
            return new X509Certificate2(fileName, string.Empty, X509KeyStorageFlags.Exportable);
        }
        X509Certificate2 certificate = OpcCertificateManager.CreateCertificate(new OpcCertificateSettings("OpcServer")
        {
            ApplicationUri = new Uri("urn:" + Dns.GetHostName() + ":OpcServer"),
            Lifetime = 120
        });
        File.WriteAllBytes(fileName, certificate.Export(X509ContentType.Pkcs12, string.Empty));
        return certificate;
    }
}
