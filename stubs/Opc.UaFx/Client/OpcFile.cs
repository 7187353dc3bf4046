// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): reads the content of a file node
// (FileType).
namespace Opc.UaFx.Client
{
    public static class OpcFile
    {
        public static byte[] ReadAllBytes(OpcClient client, OpcNodeId fileNodeId)
        {
            return client.GetService().ReadFile(fileNodeId);
        }
    }
}
