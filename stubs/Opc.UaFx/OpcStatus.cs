// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the outcome of one operation on
// one node.
using System;

namespace Opc.UaFx
{
    [Serializable]
    public class OpcStatus
    {
        public OpcStatus(OpcStatusCode code)
            : this(code, null)
        {
        }

        public OpcStatus(OpcStatusCode code, string description)
        {
            Code = code;
            Description = description;
        }

        public OpcStatusCode Code { get; }

        public string Description { get; }

        // The two top bits of a status code give its severity: 00 good, 01 uncertain, 10 bad.
        public bool IsGood => ((uint)Code & 0xC0000000) == 0;

        public bool IsBad => ((uint)Code & 0x80000000) != 0;
    }
}
