// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx), address-space model shared with
// the stand-in server: one node with its attributes, its current value and its references.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Opc.UaFx.StandIn
{
    internal sealed class UaNode
    {
        public UaNode(OpcNodeId nodeId, OpcNodeCategory category, string browseName)
        {
            NodeId = nodeId;
            Category = category;
            BrowseName = browseName;
            DisplayName = browseName;
        }

        public OpcNodeId NodeId { get; }

        public OpcNodeCategory Category { get; }

        public string BrowseName { get; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public OpcNodeId DataTypeId { get; set; } = new OpcNodeId((int)OpcDataType.Variant);

        public int ValueRank { get; set; } = -1;

        public OpcAccessLevel AccessLevel { get; set; } = OpcAccessLevel.CurrentRead;

        public bool Historizing { get; set; }

        public bool IsAbstract { get; set; }

        public object Value { get; set; }

        public DateTime SourceTimestamp { get; set; } = DateTime.UtcNow;

        // The data type definition: structure fields or enumeration values; null when there is none.
        public List<OpcDataFieldInfo> Fields { get; set; }

        // The content of a file node.
        public byte[] FileContent { get; set; }

        // The value as written in the node set, parsed once every data type is known.
        public XElement ValueElement { get; set; }

        public List<UaReference> References { get; } = new List<UaReference>();
    }
}
