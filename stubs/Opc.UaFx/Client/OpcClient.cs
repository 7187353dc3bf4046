// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a client of one server. It talks
// to the stand-in server in stubs/OpcServer through .NET Remoting on a loopback TCP channel at the
// opc.tcp address's port.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security.Cryptography.X509Certificates;
using Opc.UaFx.StandIn;

namespace Opc.UaFx.Client
{
    public class OpcClient : INodeBrowser
    {
        public const int DefaultDisconnectTimeout = 10000;
        public const int DefaultReconnectTimeout = 10000;
        public const int DefaultSessionTimeout = 60000;

        private static readonly object ChannelLock = new object();
        private static bool isChannelRegistered;

        private readonly List<OpcSubscription> subscriptions = new List<OpcSubscription>();
        private readonly OpcNodeContext context;
        private IOpcServerService service;
        private string sessionId;

        public OpcClient(Uri serverAddress)
        {
            ServerAddress = serverAddress;
            context = new OpcNodeContext(this);
        }

        public event EventHandler Connecting;

        public event EventHandler Connected;

        public event EventHandler Disconnecting;

        public event EventHandler Disconnected;

        public event OpcCertificateValidationFailedEventHandler CertificateValidationFailed;

        public Uri ServerAddress { get; }

        public OpcClientState State { get; private set; }

        // Set once the server answered a connect.
        public OpcEndpointInfo UsedEndpoint { get; private set; }

        /// <summary>
        /// ApplicationName, ApplicationUri, Certificate, Locales, SessionName aside, and the
        /// timeouts and flags below are only stored in this stub: none of them is read here, so
        /// there is no reconnect, no break detection and no disconnect timeout, while the SDK's
        /// client acts on these settings.
        /// </summary>
        public string ApplicationName { get; set; }

        public Uri ApplicationUri { get; set; }

        public X509Certificate2 Certificate { get; set; }

        public OpcCertificateStores CertificateStores { get; } = new OpcCertificateStores();

        public OpcClientSecurity Security { get; } = new OpcClientSecurity();

        public OpcTransportQuotas Transport { get; } = new OpcTransportQuotas();

        public OpcClientInterfaces Interfaces { get; } = new OpcClientInterfaces();

        public ICollection<string> Locales { get; } = new List<string>();

        public string SessionName { get; set; }

        public int DisconnectTimeout { get; set; } = DefaultDisconnectTimeout;

        public int ReconnectTimeout { get; set; } = DefaultReconnectTimeout;

        public int SessionTimeout { get; set; } = DefaultSessionTimeout;

        public bool UseBreakDetection { get; set; }

        public bool UseDynamic { get; set; }

        // A connect that fails ends in Disconnected, raising Disconnected, and throws an OpcException.
        public void Connect()
        {
            if (State == OpcClientState.Connected)
            {
                return;
            }
            SetState(OpcClientState.Connecting, Connecting);
            try
            {
                IOpcServerService server = OpenService();
                UsedEndpoint = new OpcEndpointInfo(new OpcServerInfo(server.GetServerName()), ServerAddress);
                ValidateCertificate(new X509Certificate2(server.GetCertificate()));
                sessionId = server.ActivateSession(SessionName, Security.UserIdentity?.UserName);
                service = server;
            }
            catch (Exception ex)
            {
                SetState(OpcClientState.Disconnected, Disconnected);
                if (ex is OpcException)
                {
                    throw;
                }
                throw new OpcException(new OpcStatus(OpcStatusCode.Bad), ex.Message + ": " + ServerAddress, ex);
            }
            SetState(OpcClientState.Connected, Connected);
        }

        public void Disconnect()
        {
            if (State != OpcClientState.Connected)
            {
                return;
            }
            SetState(OpcClientState.Disconnecting, Disconnecting);
            List<OpcSubscription> current;
            lock (subscriptions)
            {
                current = subscriptions.ToList();
            }
            foreach (OpcSubscription subscription in current)
            {
                subscription.Unsubscribe();
            }
            try
            {
                service.CloseSession(sessionId);
            }
            finally
            {
                service = null;
                SetState(OpcClientState.Disconnected, Disconnected);
            }
        }

        // Null when the node is unknown.
        public OpcNodeInfo BrowseNode(OpcNodeId nodeId)
        {
            return OpcNodeInfo.Create(GetService().GetNode(nodeId), this, context, null);
        }

        // One value per node, in order; a bad node or attribute gives a value with a bad status.
        public IEnumerable<OpcValue> ReadNodes(IEnumerable<OpcReadNode> nodes)
        {
            List<OpcReadNode> list = nodes.ToList();
            return GetService().Read(list.Select(n => n.NodeId).ToArray(), list.Select(n => n.Attribute).ToArray());
        }

        // One status per node, in order.
        public OpcStatusCollection WriteNodes(IEnumerable<OpcWriteNode> nodes)
        {
            List<OpcWriteNode> list = nodes.ToList();
            return new OpcStatusCollection(GetService().Write(list.Select(n => n.NodeId).ToArray(), list.Select(n => n.Value).ToArray()));
        }

        // The output arguments the server computed; an OpcException for a bad call.
        public object[] CallMethod(OpcNodeId objectId, OpcNodeId methodId, params object[] inputArguments)
        {
            return GetService().Call(objectId, methodId, inputArguments ?? new object[0]);
        }

        public OpcSubscription SubscribeDataChange(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler handler)
        {
            GetService();
            OpcSubscription subscription = new OpcSubscription(this);
            OpcMonitoredItem item = new OpcMonitoredItem(nodeId, attribute);
            item.DataChangeReceived += handler;
            subscription.AddMonitoredItem(item);
            subscription.ApplyChanges();
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }
            return subscription;
        }

        // Oldest first; empty for a node without history.
        public IEnumerable<OpcValue> ReadNodeHistory(OpcNodeId nodeId, DateTime? start, DateTime? end)
        {
            return GetService().ReadHistory(nodeId, start, end);
        }

        public OpcDataTypeSystem GetDataTypeSystem()
        {
            return new OpcDataTypeSystem(GetService().GetDataTypes());
        }

        NodeRecord INodeBrowser.GetNode(OpcNodeId nodeId)
        {
            return GetService().GetNode(nodeId);
        }

        NodeRecord[] INodeBrowser.Browse(OpcNodeId nodeId)
        {
            return GetService().Browse(nodeId);
        }

        internal IOpcServerService GetService()
        {
            IOpcServerService current = service;
            if (current == null || State != OpcClientState.Connected)
            {
                throw new OpcException(new OpcStatus(OpcStatusCode.Bad), "The client is not connected: " + ServerAddress);
            }
            return current;
        }

        internal void Remove(OpcSubscription subscription)
        {
            lock (subscriptions)
            {
                subscriptions.Remove(subscription);
            }
        }

        private void SetState(OpcClientState state, EventHandler handler)
        {
            State = state;
            handler?.Invoke(this, EventArgs.Empty);
        }

        // Tries the TCP port first, so that a server that is not there fails with the socket's own
        // message ("Connection refused") instead of a remoting error.
        private IOpcServerService OpenService()
        {
            if (!string.Equals(ServerAddress.Scheme, "opc.tcp", StringComparison.OrdinalIgnoreCase))
            {
                throw new OpcException(new OpcStatus(OpcStatusCode.Bad), "Not an opc.tcp address: " + ServerAddress);
            }
            string host = ServiceAddress.GetHost(ServerAddress);
            IPAddress ip;
            if (!IPAddress.TryParse(host.Trim('[', ']'), out ip) || !IPAddress.IsLoopback(ip))
            {
                throw new OpcException(new OpcStatus(OpcStatusCode.Bad), "Only servers on the loopback address can be reached: " + ServerAddress);
            }
            using (TcpClient probe = new TcpClient(ip.AddressFamily))
            {
                IAsyncResult result = probe.BeginConnect(ip, ServiceAddress.GetPort(ServerAddress), null, null);
                if (!result.AsyncWaitHandle.WaitOne(Transport.OperationTimeout))
                {
                    throw new OpcException(new OpcStatus(OpcStatusCode.Bad), "The server did not answer: " + ServerAddress);
                }
                probe.EndConnect(result);
            }
            lock (ChannelLock)
            {
                if (!isChannelRegistered)
                {
                    ChannelServices.RegisterChannel(new TcpClientChannel("opc.tcp client", new BinaryClientFormatterSinkProvider()), false);
                    isChannelRegistered = true;
                }
            }
            return (IOpcServerService)Activator.GetObject(typeof(IOpcServerService), ServiceAddress.GetUrl(ServerAddress));
        }

        // Each check that fails raises CertificateValidationFailed; one that no handler accepts
        // puts the certificate into the rejected store and fails the connect.
        private void ValidateCertificate(X509Certificate2 certificate)
        {
            List<OpcCertificateValidationResult> failures = new List<OpcCertificateValidationResult>();
            if (!Security.AutoAcceptUntrustedCertificates && !CertificateStores.TrustedPeerStore.Contains(certificate))
            {
                failures.Add(OpcCertificateValidationResult.Untrusted);
            }
            if (DateTime.Now < certificate.NotBefore || DateTime.Now > certificate.NotAfter)
            {
                failures.Add(OpcCertificateValidationResult.TimeInvalid);
            }
            if (Security.VerifyServersCertificateDomains && !Opc.Ua.Utils.GetDomainsFromCertficate(certificate).Contains(ServerAddress.Host, StringComparer.OrdinalIgnoreCase))
            {
                failures.Add(OpcCertificateValidationResult.HostNameInvalid);
            }
            foreach (OpcCertificateValidationResult failure in failures)
            {
                OpcCertificateValidationFailedEventArgs e = new OpcCertificateValidationFailedEventArgs(certificate, failure);
                CertificateValidationFailed?.Invoke(this, e);
                if (!e.Accept)
                {
                    if (!string.IsNullOrEmpty(CertificateStores.RejectedStore.Path) && !CertificateStores.RejectedStore.Contains(certificate))
                    {
                        CertificateStores.RejectedStore.Add(certificate);
                    }
                    throw new OpcException(new OpcStatus(OpcStatusCode.Bad), "The server certificate was not accepted (" + failure + "): " + certificate.Subject);
                }
            }
        }
    }
}
