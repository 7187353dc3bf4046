// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): one input or output argument of
// a method.
using System;

namespace Opc.UaFx.Client
{
    [Serializable]
    public class OpcArgumentInfo
    {
        internal OpcArgumentInfo(string name, OpcNodeId dataTypeId, OpcDataType dataType, int valueRank, string description)
        {
            Name = name;
            DataTypeId = dataTypeId;
            DataType = dataType;
            ValueRank = valueRank;
            Description = description;
        }

        public string Name { get; }

        public OpcNodeId DataTypeId { get; }

        // The built-in kind: Enumeration for an enumeration, ExtensionObject for a structure.
        public OpcDataType DataType { get; }

        public int ValueRank { get; }

        public string Description { get; }
    }
}
