// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): one node attribute watched by a
// subscription.
namespace Opc.UaFx.Client
{
    public class OpcMonitoredItem
    {
        public OpcMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute)
        {
            NodeId = nodeId;
            Attribute = attribute;
        }

        public event OpcDataChangeReceivedEventHandler DataChangeReceived;

        public OpcNodeId NodeId { get; }

        internal OpcAttribute Attribute { get; }

        // The value last reported; null before the first.
        public OpcValue Value { get; private set; }

        // The server stamps a value with a new source timestamp whenever it changes, so a change
        // shows in the timestamp or the status; attributes without timestamps compare their values.
        internal void Report(OpcValue value)
        {
            OpcValue last = Value;
            if (last != null && last.Status.Code == value.Status.Code && last.SourceTimestamp == value.SourceTimestamp
                && (value.SourceTimestamp != null || Equals(last.Value, value.Value)))
            {
                return;
            }
            Value = value;
            DataChangeReceived?.Invoke(this, new OpcDataChangeReceivedEventArgs(this));
        }
    }
}
