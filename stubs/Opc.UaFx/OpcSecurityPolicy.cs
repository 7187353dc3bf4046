// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the endpoint security asked for.
// The stand-in server has one endpoint without message security, so the client keeps the policy as
// set.
namespace Opc.UaFx
{
    public class OpcSecurityPolicy
    {
        public OpcSecurityPolicy(OpcSecurityMode mode, OpcSecurityAlgorithm algorithm)
        {
            Mode = mode;
            Algorithm = algorithm;
        }

        public OpcSecurityMode Mode { get; }

        public OpcSecurityAlgorithm Algorithm { get; }
    }
}
