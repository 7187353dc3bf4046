// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the data types of a server or of
// a node set, looked up by their node id.
using System.Collections.Generic;
using System.Linq;

namespace Opc.UaFx
{
    public class OpcDataTypeSystem
    {
        private readonly Dictionary<OpcNodeId, OpcDataTypeInfo> types;

        internal OpcDataTypeSystem(IEnumerable<OpcDataTypeInfo> types)
        {
            this.types = types.ToDictionary(type => type.TypeId);
        }

        // Null when the type is unknown.
        public OpcDataTypeInfo GetType(OpcNodeId dataTypeId)
        {
            OpcDataTypeInfo type;
            return dataTypeId != null && types.TryGetValue(dataTypeId, out type) ? type : null;
        }

        public IEnumerable<OpcDataTypeInfo> GetTypes()
        {
            return types.Values;
        }
    }
}
