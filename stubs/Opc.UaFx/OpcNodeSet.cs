// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a UA NodeSet2 XML file loaded
// into memory, browsable like a server.
using Opc.UaFx.Client;
using Opc.UaFx.StandIn;

namespace Opc.UaFx
{
    public class OpcNodeSet
    {
        private readonly AddressSpace space;
        private readonly int ownDataTypes;

        private OpcNodeSet(AddressSpace space, int ownDataTypes)
        {
            this.space = space;
            this.ownDataTypes = ownDataTypes;
        }

        // The model URI, else the first namespace URI, else the file name.
        public string Name => space.Name;

        public static OpcNodeSet Load(string fileName)
        {
            int ownDataTypes;
            AddressSpace space = NodeSetReader.Read(fileName, out ownDataTypes);
            return new OpcNodeSet(space, ownDataTypes);
        }

        // Null when the file defines no data types; otherwise its types with the built-in ones.
        public OpcDataTypeSystem GetDataTypeSystem()
        {
            return ownDataTypes == 0 ? null : new OpcDataTypeSystem(space.GetDataTypes());
        }

        // Null when the node is unknown.
        public OpcNodeInfo BrowseNode(OpcNodeId nodeId)
        {
            return OpcNodeInfo.Create(space.GetNode(nodeId), space, new OpcNodeContext(null), null);
        }
    }
}
