// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): how two node ids are compared.
// The stand-in's ids carry a namespace index and no namespace URI, so ids are compared by index and
// identifier.
namespace Opc.UaFx
{
    public enum OpcNodeIdComparison
    {
        IgnoreNamespaceUri = 0
    }
}
