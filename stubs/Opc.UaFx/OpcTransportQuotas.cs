// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): transport limits and timeouts in
// milliseconds. The stand-in's transport uses OperationTimeout to wait for the server to answer a
// connect; the other limits are kept as set.
namespace Opc.UaFx
{
    public class OpcTransportQuotas
    {
        public int OperationTimeout { get; set; } = 15000;

        public int ChannelLifetime { get; set; } = 300000;

        public int SecurityTokenLifetime { get; set; } = 3600000;

        public int MaxArrayLength { get; set; } = 65535;

        public int MaxByteStringLength { get; set; } = 1048576;

        public int MaxStringLength { get; set; } = 1048576;

        public int MaxBufferSize { get; set; } = 65535;

        public int MaxMessageSize { get; set; } = 4194304;
    }
}
