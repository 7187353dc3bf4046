using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

/// <summary>
/// The license source kept in a license file (the database). A license code or license name is
/// taken only when its signature verifies against a signing key the source holds. The source
/// holds no key (GetKeyParts is empty, and nothing adds one), so every code and every name is
/// refused: no license is ever in force and the license data stays empty.
/// </summary>
internal sealed class License : LicenseBase
{
    private readonly int productCode;
    private readonly byte[] guid;
    private readonly string databaseName;
    // The data of the license in force. It would come from a verified code; none verifies.
    private readonly LicenseInfo data = new DictionaryLicense(new Dictionary<string, string>());

    /// <summary>
    /// The product code and guid identify the product to an elevated relaunch; the database is
    /// the license file, or null when the source has none.
    /// </summary>
    public License(int productCode, byte[] guid, string databaseName)
    {
        Guard.RequireNotNull(guid, nameof(guid), false);
        this.productCode = productCode;
        this.guid = guid;
        this.databaseName = databaseName;
    }

    public int GetProductCode()
    {
        return this.productCode;
    }

    public byte[] GetGuid()
    {
        return this.guid;
    }

    public string GetDatabaseName()
    {
        return this.databaseName;
    }

    public string GetName()
    {
        return this.data.GetLicenseeName();
    }

    public string GetDescription()
    {
        return this.data.GetLicenseType();
    }

    /// <summary>
    /// Checks a license code. No held key can verify its signature, so the result always carries
    /// SignatureInvalid. Applying a refused code throws, so a caller never counts it as applied.
    /// </summary>
    public LicenseFlags SetLicenseCode(string code, bool apply = false)
    {
        LicenseFlags status = this.GetStatus() | LicenseFlags.SignatureInvalid;
        if (apply)
        {
            throw new LicenseException(typeof(License), this);
        }
        return status;
    }

    /// <summary>
    /// Checks a license name, and with validateOnly false stores it once it verifies. A name is
    /// verified like a code, so without a held key every name is Rejected and nothing is stored.
    /// </summary>
    public ValidationOutcome SetValue(string name, bool validateOnly = true)
    {
        Guard.RequireNotNull(name, nameof(name), false);
        return ValidationOutcome.Rejected;
    }

    /// <summary>
    /// Stored license information can be removed when the license file exists.
    /// </summary>
    public bool IsRemovable()
    {
        return this.databaseName != null && File.Exists(this.databaseName);
    }

    public void RemoveLicenseInformation()
    {
        if (this.databaseName != null)
        {
            File.Delete(this.databaseName);
        }
    }

    /// <summary>
    /// Tells the manager that the license in memory is gone, so it selects its source again. No
    /// license is held in memory (none verifies), so there is nothing else to drop.
    /// </summary>
    public void ResetLicenseInfo()
    {
        this.OnInvalidated(EventArgs.Empty);
    }

    /// <summary>
    /// Called after another process changed the stored license: the source refreshes and tells
    /// the manager, which selects its source again and raises Changed.
    /// </summary>
    public void ReloadLicenseInfo()
    {
        this.Refresh();
        this.OnValidated(EventArgs.Empty);
    }

    public void Clear()
    {
        this.ResetLicenseInfo();
    }

    public void Reset()
    {
        this.ReloadLicenseInfo();
    }

    /// <summary>
    /// No verified code is in force, so the source's status always carries SignatureInvalid and
    /// the source never counts as valid.
    /// </summary>
    public override LicenseFlags GetStatus()
    {
        return base.GetStatus() | LicenseFlags.SignatureInvalid;
    }

    public override long GetLicenseId()
    {
        long id;
        if (long.TryParse(this.data.GetLicenseId(), out id))
        {
            return id;
        }
        return 0;
    }

    /// <summary>
    /// Without a license in force the product runs as an evaluation.
    /// </summary>
    public override bool RequiresEvaluation()
    {
        return this.GetLicenseId() == 0;
    }

    public override string GetProductName()
    {
        return this.data.GetProductName();
    }

    /// <summary>
    /// MinValue: no license names a support end date.
    /// </summary>
    public override DateTime GetExpirationDate()
    {
        return DateTime.MinValue;
    }

    public override LicenseInfo GetLicenseData()
    {
        return this.data;
    }

    /// <summary>
    /// The signing keys codes are verified against. No key is built into this program.
    /// </summary>
    public override IEnumerable<byte[]> GetKeyParts()
    {
        return Array.Empty<byte[]>();
    }

    /// <summary>
    /// No verified license binds this machine.
    /// </summary>
    public override bool IsMachineCodeValid()
    {
        return false;
    }
}
