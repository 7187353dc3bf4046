// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): the statuses of a write, one per
// node in request order.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.UaFx
{
    public class OpcStatusCollection : ReadOnlyCollection<OpcStatus>
    {
        internal OpcStatusCollection(IList<OpcStatus> statuses)
            : base(statuses)
        {
        }
    }
}
