// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): maps an opc.tcp address to the
// remoting URL of the server's service object.
using System;

namespace Opc.UaFx.StandIn
{
    internal static class ServiceAddress
    {
        public const string ObjectName = "OpcServer";

        // 4840 is the registered OPC UA port, taken when the address names none.
        public static int GetPort(Uri address)
        {
            return address.Port > 0 ? address.Port : 4840;
        }

        // The server listens on 127.0.0.1 only, so "localhost" is not left to resolve to ::1.
        public static string GetHost(Uri address)
        {
            return address.Host == "localhost" ? "127.0.0.1" : address.Host;
        }

        public static string GetUrl(Uri address)
        {
            return "tcp://" + GetHost(address) + ":" + GetPort(address) + "/" + ObjectName;
        }
    }
}
