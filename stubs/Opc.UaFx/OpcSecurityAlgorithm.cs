// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): security policy algorithms; the
// numbers match the program's SecurityAlgorithm, which is cast to this type.
namespace Opc.UaFx
{
    public enum OpcSecurityAlgorithm
    {
        Auto = 0,
        Custom = 1,
        None = 2,
        Basic128Rsa15 = 3,
        Basic256 = 4,
        Basic256Sha256 = 5,
        Https = 6
    }
}
