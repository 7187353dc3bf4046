// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the status codes the stand-in
// server and the client report (OPC UA values).
namespace Opc.UaFx
{
    public enum OpcStatusCode : uint
    {
        Good = 0,
        Uncertain = 0x40000000,
        Bad = 0x80000000,
        BadNodeIdUnknown = 0x80340000,
        BadAttributeIdInvalid = 0x80350000,
        BadNotReadable = 0x803A0000,
        BadNotWritable = 0x803B0000,
        BadTypeMismatch = 0x80740000,
        BadHistoryOperationUnsupported = 0x80720000,
        BadNoData = 0x809B0000
    }
}
