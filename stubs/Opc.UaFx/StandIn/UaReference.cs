// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx), address-space model shared with
// the stand-in server: a reference from a node, by the reference type's name (Organizes,
// HasComponent, ...).
namespace Opc.UaFx.StandIn
{
    internal sealed class UaReference
    {
        public UaReference(string referenceType, OpcNodeId target, bool isForward)
        {
            ReferenceType = referenceType;
            Target = target;
            IsForward = isForward;
        }

        public string ReferenceType { get; }

        public OpcNodeId Target { get; }

        public bool IsForward { get; }
    }
}
