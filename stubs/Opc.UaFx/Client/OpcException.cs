// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): a failed connect or a bad
// service call, with its status.
using System;
using System.Runtime.Serialization;

namespace Opc.UaFx.Client
{
    // Serializable so that the stand-in server's exceptions reach the client over remoting.
    [Serializable]
    public class OpcException : Exception
    {
        public OpcException(OpcStatus status, string message)
            : this(status, message, null)
        {
        }

        public OpcException(OpcStatus status, string message, Exception innerException)
            : base(message, innerException)
        {
            Status = status;
        }

        protected OpcException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Status = (OpcStatus)info.GetValue(nameof(Status), typeof(OpcStatus));
        }

        public OpcStatus Status { get; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(Status), Status);
        }
    }
}
