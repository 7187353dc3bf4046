// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a set of monitored items. The
// stand-in polls their values once per publishing interval and reports those that changed; the
// first poll reports every item's value.
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Opc.UaFx.Client
{
    public class OpcSubscription
    {
        private const int PublishingInterval = 500;

        private readonly object syncRoot = new object();
        private readonly OpcClient client;
        private readonly List<OpcMonitoredItem> pendingItems = new List<OpcMonitoredItem>();
        private readonly List<OpcMonitoredItem> items = new List<OpcMonitoredItem>();
        private Timer timer;
        private volatile bool isUnsubscribed;

        internal OpcSubscription(OpcClient client)
        {
            this.client = client;
        }

        public void AddMonitoredItem(OpcMonitoredItem item)
        {
            lock (syncRoot)
            {
                pendingItems.Add(item);
            }
        }

        // Starts monitoring the items added since the last call.
        public void ApplyChanges()
        {
            lock (syncRoot)
            {
                items.AddRange(pendingItems);
                pendingItems.Clear();
                if (timer == null && !isUnsubscribed)
                {
                    timer = new Timer(Publish, null, 0, Timeout.Infinite);
                }
            }
        }

        // Does not wait for a running poll: its handlers may be waiting for a lock the caller holds.
        public void Unsubscribe()
        {
            lock (syncRoot)
            {
                isUnsubscribed = true;
                timer?.Dispose();
                timer = null;
            }
            client.Remove(this);
        }

        private void Publish(object state)
        {
            OpcMonitoredItem[] current;
            lock (syncRoot)
            {
                current = items.ToArray();
            }
            try
            {
                OpcValue[] values = client.GetService().Read(current.Select(i => i.NodeId).ToArray(), current.Select(i => i.Attribute).ToArray());
                for (int i = 0; i < current.Length && !isUnsubscribed; i++)
                {
                    current[i].Report(values[i]);
                }
            }
            catch (System.Exception)
            {
                // A poll that fails (the server went away) reports nothing; the next one tries again.
            }
            lock (syncRoot)
            {
                timer?.Change(PublishingInterval, Timeout.Infinite);
            }
        }
    }
}
