// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the node attributes a read or a
// subscription asks for (OPC UA attribute ids).
namespace Opc.UaFx
{
    public enum OpcAttribute
    {
        NodeId = 1,
        NodeClass = 2,
        BrowseName = 3,
        DisplayName = 4,
        Description = 5,
        Value = 13,
        DataType = 14,
        ValueRank = 15,
        ArrayDimensions = 16,
        AccessLevel = 17,
        UserAccessLevel = 18,
        Historizing = 20,
        Executable = 21
    }
}
