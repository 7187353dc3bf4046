// Stand-in for the OPC UA server the program talks to (stubs/OpcServer): the machine behind the
// address space. It measures its speed every second and computes its methods' outputs from their
// inputs.
using System;
using System.Threading;
using Opc.UaFx;

internal sealed class Machine
{
    private static readonly OpcNodeId SpeedId = OpcNodeId.Parse("ns=2;s=Machine/Speed");
    private static readonly OpcNodeId CounterId = OpcNodeId.Parse("ns=2;s=Machine/Counter");
    private static readonly OpcNodeId AddId = OpcNodeId.Parse("ns=2;s=Machine/Add");
    private static readonly OpcNodeId ResetId = OpcNodeId.Parse("ns=2;s=Machine/Reset");

    private readonly OpcServerService service;
    private readonly DateTime started = DateTime.UtcNow;
    private Timer timer;

    public Machine(OpcServerService service)
    {
        this.service = service;
        service.AddMethod(AddId, inputs => new object[] { unchecked((int)inputs[0] + (int)inputs[1]) });
        service.AddMethod(ResetId, inputs =>
        {
            service.SetValue(CounterId, inputs[0]);
            return new object[0];
        });
    }

    public void Start()
    {
        timer = new Timer(Measure, null, 0, 1000);
    }

    // The speed swings around 50 with a period of one minute.
    private void Measure(object state)
    {
        double seconds = (DateTime.UtcNow - started).TotalSeconds;
        service.SetValue(SpeedId, Math.Round(50 + 20 * Math.Sin(seconds * Math.PI / 30), 3));
    }
}
