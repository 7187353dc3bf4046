// Stand-in for the OPC UA server the program talks to (stubs/OpcServer): OpcServer.exe
// [opc.tcp://127.0.0.1:4840] [nodeset file] loads the address space from the NodeSet2 file
// (Machine.NodeSet2.xml beside the program by default) and serves it to clients on the loopback
// address until it is stopped.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Opc.UaFx.StandIn;

internal static class Program
{
    private static int Main(string[] args)
    {
        Uri address = new Uri(args.Length > 0 ? args[0] : "opc.tcp://127.0.0.1:4840");
        string nodeSetFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Machine.NodeSet2.xml");
        IPAddress host;
        if (address.Scheme != "opc.tcp" || (address.Host != "localhost" && (!IPAddress.TryParse(address.Host, out host) || !IPAddress.IsLoopback(host))))
        {
            Console.Error.WriteLine("Usage: OpcServer.exe [opc.tcp://127.0.0.1:port] [nodeset file] - the server listens on the loopback address only.");
            return 2;
        }

        int ownDataTypes;
        AddressSpace space = NodeSetReader.Read(nodeSetFile, out ownDataTypes);
        OpcServerService service = new OpcServerService(space, "OpcServer", ServerCertificate.LoadOrCreate());
        Machine machine = new Machine(service);

        Hashtable properties = new Hashtable { { "name", "opc.tcp" }, { "port", ServiceAddress.GetPort(address) }, { "bindTo", "127.0.0.1" } };
        ChannelServices.RegisterChannel(new TcpServerChannel(properties, new BinaryServerFormatterSinkProvider()), false);
        RemotingServices.Marshal(service, ServiceAddress.ObjectName, typeof(IOpcServerService));
        machine.Start();

        Console.WriteLine("OpcServer serves {0} ({1}) at opc.tcp://127.0.0.1:{2}", space.Name, nodeSetFile, ServiceAddress.GetPort(address));
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
