// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): one field of a structure data
// type, or one value of an enumeration.
using System;

namespace Opc.UaFx
{
    [Serializable]
    public class OpcDataFieldInfo
    {
        internal OpcDataFieldInfo(string name, OpcNodeId dataTypeId, int valueRank, int value, string description)
        {
            Name = name;
            DataTypeId = dataTypeId;
            ValueRank = valueRank;
            Value = value;
            Description = description;
        }

        public string Name { get; }

        // Null for an enumeration value.
        public OpcNodeId DataTypeId { get; }

        public int ValueRank { get; }

        // The enumeration value; 0 for a structure field.
        public int Value { get; }

        public string Description { get; }
    }
}
