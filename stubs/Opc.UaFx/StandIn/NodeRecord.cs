// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx), remoting record: what a browse
// hands over of one node.
using System;
using Opc.UaFx.Client;

namespace Opc.UaFx.StandIn
{
    [Serializable]
    internal sealed class NodeRecord
    {
        public OpcNodeId NodeId { get; set; }

        public OpcNodeCategory Category { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        // Reached through HasProperty.
        public bool IsProperty { get; set; }

        public OpcNodeId TypeDefinitionId { get; set; }

        public OpcNodeId DataTypeId { get; set; }

        public int ValueRank { get; set; }

        public OpcAccessLevel AccessLevel { get; set; }

        public bool Historizing { get; set; }

        public OpcValue Value { get; set; }

        public OpcNodeId BaseTypeId { get; set; }

        public bool IsAbstract { get; set; }

        public OpcArgumentInfo[] InputArguments { get; set; }

        public OpcArgumentInfo[] OutputArguments { get; set; }
    }
}
