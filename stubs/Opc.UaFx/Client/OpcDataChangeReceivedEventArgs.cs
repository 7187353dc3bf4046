// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a monitored item whose value
// changed.
using System;

namespace Opc.UaFx.Client
{
    public class OpcDataChangeReceivedEventArgs : EventArgs
    {
        internal OpcDataChangeReceivedEventArgs(OpcMonitoredItem item)
        {
            Item = item;
        }

        public OpcMonitoredItem Item { get; }
    }
}
