using System;

/// <summary>
/// Problems a license source reports. Valid is zero, so a status with no flag set is valid
/// (LicenseBase.IsValidStatus compares the masked status with Valid).
/// </summary>
[Flags]
internal enum LicenseFlags
{
    Valid = 0,
    DebuggerDetected = 0x1,
    Expired = 0x2,
    EvaluationExpired = 0x4,
    InstancesExceeded = 0x8,
    UsageDaysExceeded = 0x10,
    MachineCodeInvalid = 0x20,
    RuntimeExceeded = 0x40,
    SignatureInvalid = 0x80,
    SupportExpired = 0x100
}
