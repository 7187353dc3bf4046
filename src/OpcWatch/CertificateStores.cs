using System;
using System.ComponentModel;
using System.IO;

namespace OpcWatch
{
    /// <summary>
    /// The folders of the four certificate stores a project's client uses.
    /// </summary>
    public class CertificateStores
    {
        string appCertificateStorePath;
        string rejectedCertificateStorePath;
        string trustedIssuerCertificatesPath;
        string trustedPeerCertificatesPath;

        public CertificateStores()
        {
            // The defaults lie in the user's application data, so every project of the user shares
            // them: a server certificate trusted once is trusted by all of them.
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "OpcWatch", "pki");

            appCertificateStorePath = Path.Combine(root, "own");
            rejectedCertificateStorePath = Path.Combine(root, "rejected");
            trustedIssuerCertificatesPath = Path.Combine(root, "issuers");
            trustedPeerCertificatesPath = Path.Combine(root, "trusted");
        }

        [DisplayName("Application Store")]
        public string AppCertificateStorePath
        {
            get { return appCertificateStorePath; }
            set { appCertificateStorePath = value; }
        }

        [DisplayName("Rejected Store")]
        public string RejectedCertificateStorePath
        {
            get { return rejectedCertificateStorePath; }
            set { rejectedCertificateStorePath = value; }
        }

        [DisplayName("Trusted Issuer Store")]
        public string TrustedIssuerCertificatesPath
        {
            get { return trustedIssuerCertificatesPath; }
            set { trustedIssuerCertificatesPath = value; }
        }

        [DisplayName("Trusted Peer Store")]
        public string TrustedPeerCertificatesPath
        {
            get { return trustedPeerCertificatesPath; }
            set { trustedPeerCertificatesPath = value; }
        }
    }
}
