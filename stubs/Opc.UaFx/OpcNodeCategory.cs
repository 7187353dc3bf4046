// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the node classes (OPC UA
// NodeClass values).
namespace Opc.UaFx
{
    public enum OpcNodeCategory
    {
        Unspecified = 0,
        Object = 1,
        Variable = 2,
        Method = 4,
        ObjectType = 8,
        VariableType = 16,
        ReferenceType = 32,
        DataType = 64,
        View = 128
    }
}
