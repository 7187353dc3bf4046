// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx), address-space model shared with
// the stand-in server: the nodes of a node set, browsed into records, with the data types they
// define.
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.UaFx.Client;

namespace Opc.UaFx.StandIn
{
    internal sealed class AddressSpace : INodeBrowser
    {
        public static readonly OpcNodeId EnumerationId = new OpcNodeId((int)OpcDataType.Enumeration);
        public static readonly OpcNodeId StructureId = new OpcNodeId((int)OpcDataType.ExtensionObject);

        // The reference types Children() follows.
        private static readonly string[] HierarchicalTypes = { "Organizes", "HasComponent", "HasProperty", "HasSubtype" };

        private readonly Dictionary<OpcNodeId, UaNode> nodes = new Dictionary<OpcNodeId, UaNode>();

        public AddressSpace(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IEnumerable<UaNode> Nodes => nodes.Values;

        public void Add(UaNode node)
        {
            nodes[node.NodeId] = node;
        }

        public UaNode Find(OpcNodeId nodeId)
        {
            UaNode node;
            return nodeId != null && nodes.TryGetValue(nodeId, out node) ? node : null;
        }

        public OpcNodeId GetTarget(UaNode node, string referenceType, bool isForward)
        {
            return node.References.FirstOrDefault(r => r.ReferenceType == referenceType && r.IsForward == isForward)?.Target;
        }

        public UaNode FindChild(UaNode parent, string browseName)
        {
            return parent.References.Where(r => r.IsForward && HierarchicalTypes.Contains(r.ReferenceType))
                .Select(r => Find(r.Target)).FirstOrDefault(n => n != null && n.BrowseName == browseName);
        }

        // Whether typeId derives from baseId, itself excluded.
        public bool IsSubtypeOf(OpcNodeId typeId, OpcNodeId baseId)
        {
            UaNode node = Find(typeId);
            // The depth limit guards against a node set whose subtype references form a loop.
            for (int depth = 0; node != null && depth < 64; depth++)
            {
                OpcNodeId parentId = GetTarget(node, "HasSubtype", false);
                if (parentId == baseId)
                {
                    return true;
                }
                node = Find(parentId);
            }
            return false;
        }

        // The built-in type a value of the data type travels as: the nearest built-in ancestor,
        // Enumeration for an enumeration, ExtensionObject for a structure, Variant when none.
        public OpcDataType GetBuiltInType(OpcNodeId dataTypeId)
        {
            OpcNodeId id = dataTypeId;
            for (int depth = 0; id != null && depth < 64; depth++)
            {
                if (id.NamespaceIndex == 0 && id.Value is int && Enum.IsDefined(typeof(OpcDataType), id.Value) && (int)id.Value != 0)
                {
                    return (OpcDataType)id.Value;
                }
                UaNode node = Find(id);
                id = node == null ? null : GetTarget(node, "HasSubtype", false);
            }
            return OpcDataType.Variant;
        }

        public NodeRecord GetNode(OpcNodeId nodeId)
        {
            UaNode node = Find(nodeId);
            return node == null ? null : CreateRecord(node, false);
        }

        public NodeRecord[] Browse(OpcNodeId nodeId)
        {
            UaNode node = Find(nodeId);
            if (node == null)
            {
                return new NodeRecord[0];
            }
            return node.References.Where(r => r.IsForward && HierarchicalTypes.Contains(r.ReferenceType) && Find(r.Target) != null)
                .Select(r => CreateRecord(Find(r.Target), r.ReferenceType == "HasProperty")).ToArray();
        }

        public OpcDataTypeInfo[] GetDataTypes()
        {
            return Nodes.Where(n => n.Category == OpcNodeCategory.DataType).Select(n => new OpcDataTypeInfo(
                n.NodeId,
                n.BrowseName,
                GetTarget(n, "HasSubtype", false),
                IsSubtypeOf(n.NodeId, EnumerationId),
                IsSubtypeOf(n.NodeId, StructureId),
                (IReadOnlyList<OpcDataFieldInfo>)n.Fields ?? new OpcDataFieldInfo[0])).ToArray();
        }

        private NodeRecord CreateRecord(UaNode node, bool isProperty)
        {
            bool isType = node.Category == OpcNodeCategory.ObjectType || node.Category == OpcNodeCategory.VariableType
                || node.Category == OpcNodeCategory.DataType || node.Category == OpcNodeCategory.ReferenceType;
            bool hasValue = node.Category == OpcNodeCategory.Variable || node.Category == OpcNodeCategory.VariableType;
            OpcValue value = null;
            if (hasValue)
            {
                value = (node.AccessLevel & OpcAccessLevel.CurrentRead) == 0
                    ? new OpcValue(null, new OpcStatus(OpcStatusCode.BadNotReadable), null, DateTime.UtcNow)
                    : new OpcValue(node.Value, new OpcStatus(OpcStatusCode.Good), node.SourceTimestamp, DateTime.UtcNow);
            }
            bool isMethod = node.Category == OpcNodeCategory.Method;
            return new NodeRecord
            {
                NodeId = node.NodeId,
                Category = node.Category,
                DisplayName = node.DisplayName,
                Description = node.Description,
                IsProperty = isProperty,
                TypeDefinitionId = GetTarget(node, "HasTypeDefinition", true),
                DataTypeId = hasValue ? node.DataTypeId : null,
                ValueRank = node.ValueRank,
                AccessLevel = hasValue ? node.AccessLevel : OpcAccessLevel.None,
                Historizing = node.Historizing,
                Value = value,
                BaseTypeId = isType ? GetTarget(node, "HasSubtype", false) : null,
                IsAbstract = node.IsAbstract,
                InputArguments = isMethod ? GetArguments(node, "InputArguments") : null,
                OutputArguments = isMethod ? GetArguments(node, "OutputArguments") : null
            };
        }

        // A method's arguments are the value of its InputArguments / OutputArguments property, an
        // array of Argument structures (Name, DataType, ValueRank, ArrayDimensions, Description).
        private OpcArgumentInfo[] GetArguments(UaNode method, string propertyName)
        {
            object[] arguments = FindChild(method, propertyName)?.Value as object[];
            if (arguments == null)
            {
                return new OpcArgumentInfo[0];
            }
            return arguments.Cast<object[]>().Select(fields =>
            {
                OpcNodeId dataTypeId = fields[1] as OpcNodeId ?? OpcNodeId.Parse((string)fields[1]);
                int valueRank = fields[2] != null ? Convert.ToInt32(fields[2]) : -1;
                return new OpcArgumentInfo((string)fields[0], dataTypeId, GetBuiltInType(dataTypeId), valueRank, fields.Length > 4 ? fields[4] as string : null);
            }).ToArray();
        }
    }
}
