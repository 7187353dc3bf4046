// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx), remoting contract: the calls the
// client makes to the stand-in server over a loopback TcpChannel (the server in stubs/OpcServer
// implements it).
using System;

namespace Opc.UaFx.StandIn
{
    internal interface IOpcServerService : INodeBrowser
    {
        string GetServerName();

        // The DER bytes of the certificate the server presents.
        byte[] GetCertificate();

        string ActivateSession(string sessionName, string userName);

        void CloseSession(string sessionId);

        OpcValue[] Read(OpcNodeId[] nodeIds, OpcAttribute[] attributes);

        OpcStatus[] Write(OpcNodeId[] nodeIds, object[] values);

        // Throws an OpcException for a bad call.
        object[] Call(OpcNodeId objectId, OpcNodeId methodId, object[] inputArguments);

        OpcValue[] ReadHistory(OpcNodeId nodeId, DateTime? start, DateTime? end);

        byte[] ReadFile(OpcNodeId fileId);

        OpcDataTypeInfo[] GetDataTypes();
    }
}
