/// <summary>
/// Result of a license rule. LicenseManager.BuildException treats None as "no problem" and asks
/// the next rule, while the rules report a pass as Valid (LicenseExceptionFactory,
/// ValueMatchRule) or Success (LicenseRequirement); the three are therefore one value, so a
/// passing rule never produces an exception.
/// </summary>
internal enum ValidationOutcome
{
    None = 0,
    Valid = None,
    Success = None,
    Unknown,
    Rejected,
    FeatureMismatch,
    FeatureMissing,
    OptionMissing,
    Expired,
    InEvaluation,
    SupportExpired,
    MachineCodeInvalid,
    RuntimeExceeded,
    InstancesExceeded
}
