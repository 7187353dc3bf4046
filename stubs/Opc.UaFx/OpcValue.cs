// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a value with its status and
// timestamps.
using System;

namespace Opc.UaFx
{
    [Serializable]
    public class OpcValue
    {
        public OpcValue(object value)
            : this(value, new OpcStatus(OpcStatusCode.Good), null, null)
        {
        }

        internal OpcValue(object value, OpcStatus status, DateTime? sourceTimestamp, DateTime? serverTimestamp)
        {
            Value = value;
            Status = status;
            SourceTimestamp = sourceTimestamp;
            ServerTimestamp = serverTimestamp;
        }

        public object Value { get; }

        public OpcStatus Status { get; }

        public DateTime? SourceTimestamp { get; }

        public DateTime? ServerTimestamp { get; }
    }
}
