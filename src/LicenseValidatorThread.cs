using System;
using System.Collections.Generic;
using Lorvirix.Licensing;

/// <summary>
/// Represents a <see cref="Tuple{T1, T2}" />.
/// </summary>
/// <typeparam name="T0">Type of the first element in the tuple.</typeparam>
/// <typeparam name="T1">Type of the second element in the tuple.</typeparam>
sealed class Pair<T0, T1>
{
    /// <summary>
    /// Hidden from the debugger's variable view; the values are read through First and Second or
    /// ToString.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 _item0;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 _item1;

    /// <summary>
    /// Initializes a new instance of the <see cref="Pair{T0, T1}"/> class.
    /// </summary>
    /// <param name="item0">The item0.</param>
    /// <param name="item1">The item1.</param>
    [System.Diagnostics.DebuggerHiddenAttribute]
    public Pair(T0 item0, T1 item1)
    {
        _item0 = item0;
        _item1 = item1;
    }

    /// <summary>
    /// Gets the value of <see cref="_item0"/>.
    /// </summary>
    public T0 First() => _item0;

    /// <summary>
    /// Gets the value of <see cref="_item1"/>.
    /// </summary>
    public T1 Second() => _item1;


    /// <summary>
    /// Equalses the specified object value.
    /// </summary>
    /// <param name="objValue">The object value.</param>
    /// <returns>
    ///   <c>true</c> if they are equal; otherwise, <c>false</c>.
    /// </returns>
    [System.Diagnostics.DebuggerHiddenAttribute]
    public override bool Equals(object objValue) =>
        objValue is Pair<T0, T1> pair &&
        EqualityComparer<T0>.Default.Equals(_item0, pair._item0) &&
        EqualityComparer<T1>.Default.Equals(_item1, pair._item1);

    /// <summary>
    /// Gets the hash code.
    /// </summary>
    /// <returns>The hash code.</returns>
    [System.Diagnostics.DebuggerHiddenAttribute]
    public override int GetHashCode()
    {
        // The hash mixes a per-type seed with both items using the multiplier -1521134295, and
        // unchecked lets the products wrap instead of throwing on overflow.
        return unchecked(1205989239 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(_item0) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(_item1));
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents this instance.
    /// </summary>
    /// <returns>The string version.</returns>
    [System.Diagnostics.DebuggerHiddenAttribute]
    public override string ToString() =>
        string.Format(null, "({0}, {1})", _item0?.ToString(), _item1?.ToString());
}


/// <summary>
/// Represents a <see cref="Tuple{T1, T2}" />.
/// </summary>
/// <typeparam name="T0">Type of the first element in the tuple.</typeparam>
/// <typeparam name="T1">Type of the second element in the tuple.</typeparam>
sealed class Couple<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 _item0;

    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 _item1;

    /// <summary>
    /// Initializes a new instance of the <see cref="Couple{T0, T1}"/> class.
    /// </summary>
    /// <param name="item0">The item0.</param>
    /// <param name="item1">The item1.</param>
    [System.Diagnostics.DebuggerHiddenAttribute]
    public Couple(T0 item0, T1 item1)
    {
        _item0 = item0;
        _item1 = item1;
    }

    /// <summary>
    /// Gets the value of <see cref="_item0"/>.
    /// </summary>
    public T0 Left() => _item0;

    /// <summary>
    /// Gets the value of <see cref="_item1"/>.
    /// </summary>
    public T1 Right() => _item1;


    /// <summary>
    /// Equalses the specified object value.
    /// </summary>
    /// <param name="objValue">The object value.</param>
    /// <returns>
    ///   <c>true</c> if they are equal; otherwise, <c>false</c>.
    /// </returns>
    [System.Diagnostics.DebuggerHiddenAttribute]
    public override bool Equals(object objValue) =>
        objValue is Couple<T0, T1> pair &&
        EqualityComparer<T0>.Default.Equals(_item0, pair._item0) &&
        EqualityComparer<T1>.Default.Equals(_item1, pair._item1);

    /// <summary>
    /// Gets the hash code.
    /// </summary>
    /// <returns>The hash code.</returns>
    [System.Diagnostics.DebuggerHiddenAttribute]
    public override int GetHashCode()
    {
        // The seed differs from Pair's, so a Couple and a Pair holding the same items usually hash
        // differently; they also never compare equal, since Equals checks the exact type.
        return unchecked(1886693603 * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(_item0) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(_item1));
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents this instance.
    /// </summary>
    /// <returns>The string version.</returns>
    [System.Diagnostics.DebuggerHiddenAttribute]
    public override string ToString() =>
        string.Format(null, "({0}, {1})", _item0?.ToString(), _item1?.ToString());
}


/// <summary>
/// Determines the validation outcome of a <see cref="LicenseManager" />
/// and creates the matching messages and exceptions.
/// </summary>
class LicenseExceptionFactory
{
    #region Fields

    private readonly ExceptionFactory _formatError;

    private static readonly LicenseExceptionFactory _default;

    #endregion

    #region Constructor

    /// <summary>
    /// The shared default instance has no callback, so its CreateException always builds the
    /// default LicenseException.
    /// </summary>
    static LicenseExceptionFactory() =>
        _default = new LicenseExceptionFactory();


    /// <summary>
    /// Prevents a default instance of the <see cref="LicenseExceptionFactory"/> class from being created.
    /// </summary>
    LicenseExceptionFactory() : base() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="LicenseExceptionFactory" /> class 
    /// using an optional callback method to create an exception in case of invalid state of the license.
    /// </summary>
    /// <param name="formatError">The callback method to create an exception in case of invalid 
    /// state of the license.</param>
    public LicenseExceptionFactory(ExceptionFactory formatError)
        : this() =>
        _formatError = formatError;

    #endregion

    #region Static Methods
    /// <summary>
    /// Gets a default instance of the <see cref="LicenseExceptionFactory"/>
    /// class.
    /// </summary>
    /// <returns>The default instance of the <see cref="LicenseExceptionFactory"/>
    /// class.</returns>
    public static LicenseExceptionFactory Instance() => _default;

    /// <summary>
    /// Formats the default message for an invalid license.
    /// </summary>
    /// <param name="license">The license.</param>
    /// <param name="status">The status.</param>
    /// <returns>The formatted message.</returns>
    public static string GetMessage(LicenseManager license, ValidationOutcome status)
    {
        // Any status with no case below, including Valid and Unknown, falls back to the generic
        // invalid-license text.
        string errorDescWithoutLicensee = LicenseValidatorResources.LicenseIsInvalid;

        switch (status)
        {
            case ValidationOutcome.Expired:
                {
                    errorDescWithoutLicensee = LicenseValidatorResources.LicenseIsExpired;
                    break;
                }

            case ValidationOutcome.InEvaluation:
                {
                    errorDescWithoutLicensee = LicenseValidatorResources.LicenseIsExpired_InEvaluation;
                    break;
                }
            case ValidationOutcome.SupportExpired:
                {
                    errorDescWithoutLicensee = LicenseValidatorResources.LicenseSupportIsExpired;
                    break;
                }

            case ValidationOutcome.MachineCodeInvalid:
                {
                    errorDescWithoutLicensee = LicenseValidatorResources.LicenseIsInvalid_MachineCodeInvalid;
                    break;
                }
            case ValidationOutcome.RuntimeExceeded:
                {
                    errorDescWithoutLicensee = LicenseValidatorResources.LicenseIsInvalid_RuntimeExceeded;
                    break;
                }
            case ValidationOutcome.InstancesExceeded:
                {
                    errorDescWithoutLicensee = LicenseValidatorResources.LicenseIsInvalid_InstancesExceeded;
                    break;
                }
            case ValidationOutcome.FeatureMissing:
                {
                    errorDescWithoutLicensee = LicenseValidatorResources.LicenseFeatureIsMissing;
                    break;
                }
            case ValidationOutcome.OptionMissing:
                {
                    errorDescWithoutLicensee = LicenseValidatorResources.LicenseOptionIsMissing;
                    break;
                }
        }

        string licenseeStr = "licensee unknown";
        // Only a demo key changes the licensee text; all other keys report the licensee as
        // unknown.
        if (license.GetLicenseKey() == AboutOptions.Demo)
        {
            licenseeStr = "demo version";
        }
        // Format item {0} takes the owner name and {1} the licensee text, so every resource string
        // used above must accept these two positions; a placeholder above {1} throws
        // FormatException.
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, errorDescWithoutLicensee, license.GetOwnerName(), licenseeStr);
    }

    #endregion

    #region Instance Methods
    /// <summary>
    /// A non-null result from the callback wins; when no callback is set or it returns null, a
    /// LicenseException carrying the default message is built.
    /// </summary>
    public virtual Exception CreateException(LicenseManager license, ValidationOutcome status) =>
        _formatError?.Invoke(license, status) ??
        new System.ComponentModel.LicenseException(typeof(Nullable), null, GetMessage(license, status));


    /// <summary>
    /// The checks run in priority order and the first match decides: support expiry outranks
    /// revocation, and revocation outranks the flag checks.
    /// </summary>
    public virtual ValidationOutcome GetStatus(LicenseManager license)
    {
        ValidationOutcome licStatus = ValidationOutcome.Valid;
        if (license.IsSupportExpired())
        {
            licStatus = ValidationOutcome.SupportExpired;
        }
        else if (license.IsRevoked())
        {
            // A revoked license that also reports tampering is reported as the evaluation case
            // rather than as plain expiry.
            if (license.IsTampered())
            {
                licStatus = ValidationOutcome.InEvaluation;
            }
            else
            {
                licStatus = ValidationOutcome.Expired;
            }
        }
        else if (!license.IsOnline())
        {
            LicenseFlags licProblemFlags = license.GetStatus();
            // When several flags are set, only the first in this order is reported: machine code,
            // then runtime, then instances.
            if ((licProblemFlags & LicenseFlags.MachineCodeInvalid) == LicenseFlags.MachineCodeInvalid)
            {
                licStatus = ValidationOutcome.MachineCodeInvalid;
            }
            else if ((licProblemFlags & LicenseFlags.RuntimeExceeded) == LicenseFlags.RuntimeExceeded)
            {
                licStatus = ValidationOutcome.RuntimeExceeded;
            }
            else if ((licProblemFlags & LicenseFlags.InstancesExceeded) == LicenseFlags.InstancesExceeded)
            {
                licStatus = ValidationOutcome.InstancesExceeded;
            }
            else
            {
                // Not online with none of these flags set gives Unknown, not Valid.
                licStatus = ValidationOutcome.Unknown;
            }
        }

        return licStatus;
    }

    #endregion
}
