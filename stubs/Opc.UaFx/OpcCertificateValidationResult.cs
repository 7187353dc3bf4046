// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): why a server certificate was not
// accepted on its own.
namespace Opc.UaFx
{
    public enum OpcCertificateValidationResult
    {
        Invalid = 0,
        Untrusted,
        ChainIncomplete,
        UriInvalid,
        HostNameInvalid,
        UseNotAllowed,
        RevocationUnknown,
        Revoked,
        TimeInvalid,
        IssuerUseNotAllowed,
        IssuerRevocationUnknown,
        IssuerRevoked,
        IssuerTimeInvalid
    }
}
