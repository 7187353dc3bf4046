// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): settings for classic (DA)
// servers; kept as set, the stand-in is an OPC UA server.
using Opc.UaFx.Classic;

namespace Opc.UaFx.Client
{
    public class OpcDataAccessInterface
    {
        public OpcClassicOrganization Organization { get; set; }

        public bool SupportsBrowseTo { get; set; }
    }
}
