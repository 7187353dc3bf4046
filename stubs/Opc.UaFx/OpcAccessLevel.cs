// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a variable's access level bits
// (OPC UA AccessLevel).
using System;

namespace Opc.UaFx
{
    [Flags]
    public enum OpcAccessLevel : byte
    {
        None = 0,
        CurrentRead = 1,
        CurrentWrite = 2,
        CurrentReadOrWrite = 3,
        HistoryRead = 4,
        HistoryWrite = 8
    }
}
