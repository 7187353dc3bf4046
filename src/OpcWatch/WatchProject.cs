/*
 * Holds the editable connection settings of one watch session and turns them into a configured OPC
 * UA client. The constructor numbers each instance from a shared counter and fills every field
 * through SetDefaultValues, which draws most transport and security defaults from the library's
 * application configuration and a few from local constants. The properties carry display name,
 * category and default attributes for a property grid; of their setters only ServerAddress checks
 * its input. CreateClient copies the fields onto a new OpcClient, loading or generating an
 * application certificate on the way, and ToString labels the project by its number and address.
 */
using Opc.UaFx;
using Opc.UaFx.Classic;
using Opc.UaFx.Client;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms.Design;

namespace OpcWatch
{
    /// <summary>
    /// Specifies the settings of a watch project.
    /// </summary>
    [DataContract]
    public class WatchProject
    {
        #region Constants...

        public const string ElementName = "Project";

        const int DefaultMaxVirtualArrayItems = (1024);
        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes; SetDefaultValues uses this instead of the library's
        /// transport default for the message size.
        /// </summary>
        const int DefaultMaxMessageSize = (10 * 1024 * 1024); // 10 MB
        /// <summary>
        /// 5 * 1024 * 1024 = 5,242,880 bytes; like the message size, this replaces the library
        /// default for byte strings in SetDefaultValues.
        /// </summary>
        const int DefaultMaxByteStringLength = (5 * 1024 * 1024); // 5 MB

        #endregion

        #region Private Fields...

        /// <summary>
        /// Shared by all instances: each constructor takes the current value and then increments
        /// it, so the first project gets 0, the next 1, and so on for the lifetime of the process.
        /// </summary>
        static int nextNumber = 0;
        /// <summary>
        /// Read only by ToString, where it tells projects with the same address apart.
        /// </summary>
        int number;

        string applicationName;
        string applicationUri;
        string applicationCertificatePath;
        bool autoAcceptUntrustedCertificates;
        /// <summary>
        /// Kept as a parsed Uri so CreateClient can hand it to OpcClient directly; only the
        /// ServerAddress setter and SetDefaultValues assign it.
        /// </summary>
        Uri serverAddress;
        string sessionName;
        int sessionTimeout;
        bool useBreakDetection;
        bool useDynamicDataObjects;
        bool verifyServersCertificateDomains;
        UserIdentity userIdentity;

        string[] locales;

        bool useOnlySecureEndpoints;
        int disconnectTimeout;
        int reconnectTimeout;

        OpcClassicOrganization organization;
        bool supportsBrowseTo;

        CertificateStores certificateStores;

        int operationTimeout;
        int channelLifetime;
        int securityTokenLifetime;

        int maxArrayLength;
        int maxVirtualArrayItems;
        char nodeIdentifierSeparator;

        int maxByteStringLength;
        int maxStringLength;
        int maxBufferSize;
        int maxMessageSize;

        SecurityPolicy policy;

        #endregion

        #region Constructors...

        public WatchProject()
        {
            // The number is taken before the defaults are set, so every instance gets a distinct
            // number even if SetDefaultValues throws.
            number = (nextNumber++);

            SetDefaultValues();
        }

        #endregion

        #region Public Properties...

        [
            DisplayName("ServerAddress"),
            Category("Application")]
        public string ServerAddress
        {
            get
            {
                // SetDefaultValues always assigns an address and the setter never stores null, so
                // the null branch only matters if the field is cleared some other way.
                if (serverAddress != null)
                {
                    return serverAddress.ToString();
                }
                return null;
            }
            set
            {
                bool valid = false;

                if (Uri.TryCreate(value, UriKind.Absolute, out Uri address))
                {
                    valid = !String.IsNullOrEmpty(address.Host) &&
                    Schemes.Supported.Any(e => e == address.Scheme);

                }

                if (valid)
                {
                    serverAddress = address;
                    return;
                }

                throw new Exception(@"The specified URI does not contain a valid OPC UA server address.");
            }
        }

        [
            DisplayName("Name"),
            Category("Application"),
            DefaultValue("OPC Watch")]
        public string ApplicationName
        {
            get { return applicationName; }
            set { applicationName = value; }
        }

        [
            DisplayName("Uri"),
            Category("Application"),
            DefaultValue("http://www.opcwatch.example/OPC-Watch/")]
        public string ApplicationUri
        {
            get { return applicationUri; }
            set { applicationUri = value; }
        }

        /// <summary>
        /// The expandable converter lets the property grid open the identity object and edit its
        /// own properties in place.
        /// </summary>
        [
            DisplayName("User Identity"),
            Category("Application"),
            DefaultValue(""),
            TypeConverter(typeof(ExpandableObjectConverter))]
        public UserIdentity UserIdentity
        {
            get { return userIdentity; }
            set { userIdentity = value; }
        }

        [
            DisplayName("Locales"),
            Category("Globalization"),
            DefaultValue("")]
        public string[] Locales
        {
            get { return locales; }
            set { locales = value; }
        }

        [
            DisplayName("Disconnect Timeout"),
            Category("Session"),
            DefaultValue(OpcClient.DefaultDisconnectTimeout)]
        public int DisconnectTimeout
        {
            get { return disconnectTimeout; }
            set { disconnectTimeout = value; }
        }

        [
            DisplayName("Reconnect Timeout"),
            Category("Session"),
            DefaultValue(OpcClient.DefaultReconnectTimeout)]
        public int ReconnectTimeout
        {
            get { return reconnectTimeout; }
            set { reconnectTimeout = value; }
        }

        [
            DisplayName("Session Name"),
            Category("Session"),
            DefaultValue("")]
        public string SessionName
        {
            get { return sessionName; }
            set { sessionName = value; }
        }

        [
            DisplayName("Session Timeout"),
            Category("Session"),
            DefaultValue(OpcClient.DefaultSessionTimeout)]
        public int SessionTimeout
        {
            get { return sessionTimeout; }
            set { sessionTimeout = value; }
        }

        [
            DisplayName("Use Break Detection"),
            Category("Session"),
            DefaultValue(true)]
        public bool UseBreakDetection
        {
            get { return useBreakDetection; }
            set { useBreakDetection = value; }
        }

        [
            DisplayName("Use Dynamic Data Objects"),
            Category("Session"),
            DefaultValue(true)]
        public bool UseDynamicDataObjects
        {
            get { return useDynamicDataObjects; }
            set { useDynamicDataObjects = value; }
        }

        [
            DisplayName("Accept Untrusted Certificates"),
            Category("Security"),
            DefaultValue(false)]
        public bool AutoAcceptUntrustedCertificates
        {
            get { return autoAcceptUntrustedCertificates; }
            set { autoAcceptUntrustedCertificates = value; }
        }

        /// <summary>
        /// The file name editor gives the property grid a file chooser for the certificate path;
        /// CreateClient loads the certificate from this path.
        /// </summary>
        [
            DisplayName("Certificate"),
            Category("Security"),
            DefaultValue(""),
            Editor(typeof(FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string ApplicationCertificate
        {
            get { return applicationCertificatePath; }
            set { applicationCertificatePath = value; }
        }

        [
            DisplayName("Certificate Stores"),
            Category("Security"),
            DefaultValue(""),
            TypeConverter(typeof(ExpandableObjectConverter))]
        public CertificateStores CertificateStores
        {
            get { return certificateStores; }
            set { certificateStores = value; }
        }

        [
            DisplayName("Policy"),
            Category("Security"),
            DefaultValue(""),
            TypeConverter(typeof(ExpandableObjectConverter))]
        public SecurityPolicy Policy
        {
            get { return policy; }
            set { policy = value; }
        }

        [
            DisplayName("Verify Servers Certificate Domains"),
            Category("Security"),
            DefaultValue(false)]
        public bool VerifyServersCertificateDomains
        {
            get { return verifyServersCertificateDomains; }
            set { verifyServersCertificateDomains = value; }
        }

        [
            DisplayName("Use only Secure Endpoint"),
            Category("Security"),
            DefaultValue(true)]
        public bool UseOnlySecureEndpoints
        {
            get { return useOnlySecureEndpoints; }
            set { useOnlySecureEndpoints = value; }
        }

        [
            DisplayName("Operation Timeout"),
            Category("Transport"),
            DefaultValue(60000)]
        public int OperationTimeout
        {
            get { return operationTimeout; }
            set { operationTimeout = value; }
        }

        [
            DisplayName("Channel Lifetime"),
            Category("Transport"),
            DefaultValue(600000)]
        public int ChannelLifetime
        {
            get { return channelLifetime; }
            set { channelLifetime = value; }
        }

        [
            DisplayName("Security Token Lifetime"),
            Category("Transport"),
            DefaultValue(3600000)]
        public int SecurityTokenLifetime
        {
            get { return securityTokenLifetime; }
            set { securityTokenLifetime = value; }
        }

        [
            DisplayName("Max Array Length"),
            Category("Transport"),
            DefaultValue(65535)]
        public int MaxArrayLength
        {
            get { return maxArrayLength; }
            set { maxArrayLength = value; }
        }

        [
            DisplayName("Max Byte String Length"),
            Category("Transport"),
            DefaultValue(DefaultMaxByteStringLength)]
        public int MaxByteStringLength
        {
            get { return maxByteStringLength; }
            set { maxByteStringLength = value; }
        }

        [
            DisplayName("Max String Length"),
            Category("Transport"),
            DefaultValue(65535)]
        public int MaxStringLength
        {
            get { return maxStringLength; }
            set { maxStringLength = value; }
        }

        [
            DisplayName("Max Buffer Size"),
            Category("Transport"),
            DefaultValue(65535)]
        public int MaxBufferSize
        {
            get { return maxBufferSize; }
            set { maxBufferSize = value; }
        }

        [
            DisplayName("Max Message Size"),
            Category("Transport"),
            DefaultValue(DefaultMaxMessageSize)]
        public int MaxMessageSize
        {
            get { return maxMessageSize; }
            set { maxMessageSize = value; }
        }

        [CLSCompliant(false)]
        [
            DisplayName("Organization"),
            Category("Classic"),
            DefaultValue(OpcClassicOrganization.Query)]
        public OpcClassicOrganization Organization
        {
            get { return organization; }
            set { organization = value; }
        }

        [
            DisplayName("Supports 'BrowseTo'"),
            Category("Classic"),
            DefaultValue(true)]
        public bool SupportsBrowseTo
        {
            get { return supportsBrowseTo; }
            set { supportsBrowseTo = value; }
        }

        [
            DisplayName("Max Virtual Array Items"),
            Category("Watch"),
            DefaultValue(DefaultMaxVirtualArrayItems)]
        public int MaxVirtualArrayItems
        {
            get { return maxVirtualArrayItems; }
            set { maxVirtualArrayItems = value; }
        }

        [
            DisplayName("Node Identifier Separator"),
            Category("Watch"),
            DefaultValue('/')]
        public char NodeIdentifierSeparator
        {
            get { return nodeIdentifierSeparator; }
            set { nodeIdentifierSeparator = value; }
        }

        #endregion

        #region Internal Methods...

        /// <summary>
        /// Each call builds a fresh client from the current field values, so settings changed
        /// afterwards only reach clients created later.
        /// </summary>
        internal OpcClient CreateClient()
        {
            /// The nominal separator, if not changed, is the default one

            OpcNodeId.Factory = new OpcNominalNodeIdFactory() { Separator = nodeIdentifierSeparator };

            OpcClient client = new OpcClient(serverAddress);

            client.ApplicationName = applicationName;

            /// Parse the uri.

            if (Uri.TryCreate(applicationUri, UriKind.Absolute, out Uri uri))
            {
                client.ApplicationUri = uri;
            }

            /// Setup the locales.

            if (locales != null && locales.Length > 0)
            {
                foreach (String locale in locales)
                {
                    client.Locales.Add(locale);
                }
            }

            /// Setup the identity.
            try
            {
                // Any exception from CreateUserIdentity, including a null userIdentity, is
                // rethrown wrapped, with the original kept as the inner exception.
                client.Security.UserIdentity = userIdentity.CreateUserIdentity();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to Initializing User Identity.", ex);
            }

            /// Setup the security policy.

            client.Security.AutoAcceptUntrustedCertificates = autoAcceptUntrustedCertificates;

            /// Setup the certificate.

            OpcCertificateStores stores;

            /// Load my Certificate or generate a new one if necessary.

            X509Certificate2 certificate = null;
            // Certificate lookup runs in three stages: the configured file, then a cached file in
            // the temp folder, then a newly generated certificate that is saved to that cache
            // file.
            try
            {
                // Loaded with a null password and as exportable; a path that is empty, missing or
                // not a readable certificate throws and falls through to the cache.
                certificate = new X509Certificate2(applicationCertificatePath,(string)null, X509KeyStorageFlags.Exportable);
            }
            catch (Exception)
            {
                // The cache file sits in the user's temp folder under a fixed name, so every
                // project without a loadable configured certificate shares the same cached
                // certificate.
                string fileName = Path.GetTempPath() + @"OpcWatch.pfx";

                try
                {
                    certificate = new X509Certificate2(fileName, (string)null, X509KeyStorageFlags.Exportable);

                    // Is valid until 1 day before expiration date.
                    if (DateTime.UtcNow.AddDays(1) > certificate.NotAfter.ToUniversalTime())
                    {
                        throw new InvalidOperationException("Invalid certificate or invalid expiration date.");
                    }
                }
                catch (Exception)
                {
                    /// Create my certificate.

                    certificate = OpcCertificateManager.CreateCertificate(new OpcCertificateSettings("OPC Watch")
                    {
                        ApplicationUri = new Uri($"http://www.lorvirix.de/OPC-Watch/"),
                        Lifetime = 120
                    });

                    /// Save it into the file used to load it the next time.

                    File.WriteAllBytes(fileName, certificate.Export(X509ContentType.Pkcs12));
                }
            }

            client.Certificate = certificate;
            stores = client.CertificateStores;

            // The application store path is only applied when the address starts with "opc.tcp" in
            // any letter case; for other schemes the client keeps its default application store,
            // while the three stores below are always set.
            if (client.ServerAddress?.ToString()?.StartsWith("opc.tcp", StringComparison.OrdinalIgnoreCase) == true)
            {
                stores.ApplicationStore.Path = this.CertificateStores.AppCertificateStorePath;
            }
            stores.RejectedStore.Path = this.CertificateStores.RejectedCertificateStorePath;
            stores.TrustedIssuerStore.Path = this.CertificateStores.TrustedIssuerCertificatesPath;
            stores.TrustedPeerStore.Path = this.CertificateStores.TrustedPeerCertificatesPath;

            // The casts map by underlying numeric value, so the members of the project's
            // SecurityPolicy enums must line up with OpcSecurityMode and OpcSecurityAlgorithm.
            client.Security.EndpointPolicy = new OpcSecurityPolicy((OpcSecurityMode)Policy.Mode, (OpcSecurityAlgorithm)Policy.Algorithm);
            client.Security.VerifyServersCertificateDomains = verifyServersCertificateDomains;
            client.Security.UseOnlySecureEndpoints = UseOnlySecureEndpoints;

            /// Setup the session.

            client.SessionName = SessionName;

            /// Setup the session connection lifecycle.

            client.DisconnectTimeout = disconnectTimeout;

            client.ReconnectTimeout = reconnectTimeout;

            client.SessionTimeout = sessionTimeout;

            client.UseBreakDetection = useBreakDetection;

            /// Setup the type of data objects created by the client.

            client.UseDynamic = useDynamicDataObjects;

            /// Configure transport.

            var transport = client.Transport;

            // The transport quotas are copied one to one from the fields, which start from the
            // library defaults except for the byte string and message limits set from the local
            // constants.
            transport.OperationTimeout = operationTimeout;

            transport.ChannelLifetime = channelLifetime;

            transport.SecurityTokenLifetime = securityTokenLifetime;

            transport.MaxArrayLength = maxArrayLength;

            transport.MaxByteStringLength = maxByteStringLength;

            transport.MaxStringLength = maxStringLength;

            transport.MaxBufferSize = maxBufferSize;

            transport.MaxMessageSize = maxMessageSize;

            /// Configure interfaces.

            var interfaces = client.Interfaces;

            // These settings only affect the classic Data Access interface of the client.
            interfaces.DataAccess.Organization = organization;

            interfaces.DataAccess.SupportsBrowseTo = supportsBrowseTo;

            // Nothing here opens a connection; the returned client only carries the settings.
            return client;
        }
        #endregion

        #region Public Methods...

        /// <summary>
        /// Ergibt den Policy-Text im Format [Algorithm][Level][Mode]
        /// </summary>
        public string GetPolicyString()
        {
            // Each part is the enum member name from ToString, enclosed in square brackets, in the
            // order algorithm, level, mode.
            return "[" + Policy.Algorithm.ToString() + "][" + Policy.Level.ToString() + "][" + Policy.Mode.ToString() + "]";
        }

        public override string ToString()
        {
            string format = @"Session {0} - {1}";

            // Gives "Session 0 - " followed by the address for the first project; a null address
            // formats as an empty string.
            return String.Format(format, number, serverAddress);
        }

        #endregion

        #region Private Methods...

        /// <summary>
        /// Called only from the constructor. It assigns every field, so no property is left at its
        /// type default.
        /// </summary>
        void SetDefaultValues()
        {
            // The separator starts at the library's own default, so CreateClient installs a
            // factory with the standard separator unless the user changes it.
            nodeIdentifierSeparator = OpcNodeId.DefaultSeparator;
            maxVirtualArrayItems = DefaultMaxVirtualArrayItems;
            this.CertificateStores = new CertificateStores();
            this.Policy = new SecurityPolicy();

            // A fresh library configuration is built here only to read its security and transport
            // defaults; it is not kept.
            OpcApplicationConfiguration defaults = new OpcApplicationConfiguration();

            this.autoAcceptUntrustedCertificates = defaults.SecurityConfiguration.AutoAcceptUntrustedCertificates;

            this.operationTimeout = defaults.TransportQuotas.OperationTimeout;

            this.channelLifetime = defaults.TransportQuotas.ChannelLifetime;

            this.securityTokenLifetime = defaults.TransportQuotas.SecurityTokenLifetime;

            this.maxArrayLength = defaults.TransportQuotas.MaxArrayLength;

            this.maxByteStringLength = DefaultMaxByteStringLength;

            this.maxStringLength = defaults.TransportQuotas.MaxStringLength;

            this.maxBufferSize = defaults.TransportQuotas.MaxBufferSize;

            this.maxMessageSize = DefaultMaxMessageSize;

            this.applicationCertificatePath = String.Empty;

            this.applicationUri = string.Empty; ;

            this.applicationName = @"OPC Watch";

            // One locale, the current UI culture's name such as "en-US", taken when the project is
            // created.
            this.locales = new String[] { System.Globalization.CultureInfo.CurrentUICulture.Name };

            this.disconnectTimeout = OpcClient.DefaultDisconnectTimeout;

            this.reconnectTimeout = OpcClient.DefaultReconnectTimeout;

            // Local loopback address on port 4840; assigned directly, so it does not go through
            // the setter's scheme check.
            this.serverAddress = new Uri(@"opc.tcp://127.0.0.1:4840");

            this.sessionName = String.Empty;

            this.sessionTimeout = OpcClient.DefaultSessionTimeout;

            this.useBreakDetection = true;

            this.useDynamicDataObjects = true;

            this.verifyServersCertificateDomains = false;

            this.userIdentity = new UserIdentity();

            this.useOnlySecureEndpoints = true;

            this.organization = OpcClassicOrganization.Query;

            this.supportsBrowseTo = true;
        }

        #endregion
    }
}
