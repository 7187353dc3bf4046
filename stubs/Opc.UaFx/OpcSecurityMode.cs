// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): message security modes; the
// numbers match the program's SecurityMode, which is cast to this type.
namespace Opc.UaFx
{
    public enum OpcSecurityMode
    {
        Invalid = 0,
        None = 1,
        Sign = 2,
        SignAndEncrypt = 3
    }
}
