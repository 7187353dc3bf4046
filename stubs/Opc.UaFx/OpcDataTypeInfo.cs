// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a data type as the type system
// knows it.
using System;
using System.Collections.Generic;

namespace Opc.UaFx
{
    [Serializable]
    public class OpcDataTypeInfo
    {
        internal OpcDataTypeInfo(OpcNodeId typeId, string name, OpcNodeId baseTypeId, bool isEnum, bool isStructure, IReadOnlyList<OpcDataFieldInfo> fields)
        {
            TypeId = typeId;
            Name = new OpcName(name);
            BaseTypeId = baseTypeId;
            IsEnum = isEnum;
            IsStructure = isStructure;
            Fields = fields;
        }

        public OpcNodeId TypeId { get; }

        public OpcName Name { get; }

        public OpcNodeId BaseTypeId { get; }

        public bool IsEnum { get; }

        public bool IsStructure { get; }

        // The built-in and abstract base types live in namespace 0; there is nothing to generate for them.
        public bool IsBuiltIn => TypeId.NamespaceIndex == 0;

        public IReadOnlyList<OpcDataFieldInfo> Fields { get; }
    }
}
