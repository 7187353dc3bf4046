// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the handler of
// OpcMonitoredItem.DataChangeReceived; the sender is the item.
namespace Opc.UaFx.Client
{
    public delegate void OpcDataChangeReceivedEventHandler(object sender, OpcDataChangeReceivedEventArgs e);
}
