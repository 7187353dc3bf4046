// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a node's or a type's name.
using System;

namespace Opc.UaFx
{
    [Serializable]
    public class OpcName
    {
        public OpcName(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString()
        {
            return Value;
        }
    }
}
