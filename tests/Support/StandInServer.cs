using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The UI tests share one main window thread at a time and one stand-in server.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the stand-in OPC UA server from stubs/ under Mono on a free loopback port for the tests of
/// one class, and stops it afterwards.
/// </summary>
public sealed class StandInServer : IDisposable
{
    private readonly Process process;

    public StandInServer()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        this.Address = "opc.tcp://127.0.0.1:" + port + "/";
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OpcServer.exe");
        this.process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + this.Address)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        });

        // The server prints its line once its channel is listening.
        if (this.process.StandardOutput.ReadLine() == null)
        {
            throw new InvalidOperationException("The stand-in server did not start.");
        }
    }

    public string Address { get; }

    public void Dispose()
    {
        if (!this.process.HasExited)
        {
            this.process.Kill();
        }
        this.process.WaitForExit();
        this.process.Dispose();
    }

    /// <summary>
    /// Polls until the condition holds; false when it still does not hold after the time.
    /// </summary>
    public static bool WaitUntil(Func<bool> condition, int milliseconds = 15000)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.ElapsedMilliseconds > milliseconds)
            {
                return false;
            }
            Thread.Sleep(50);
        }
        return true;
    }
}
