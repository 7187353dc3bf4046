// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the endpoint a client connects
// through.
using System;

namespace Opc.UaFx.Client
{
    public class OpcEndpointInfo
    {
        internal OpcEndpointInfo(OpcServerInfo server, Uri url)
        {
            Server = server;
            Url = url;
        }

        public OpcServerInfo Server { get; }

        public Uri Url { get; }
    }
}
