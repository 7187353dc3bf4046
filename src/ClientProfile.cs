using System;

/// <summary>
/// The customer record a license state is built for. The creation date stays null until it is
/// set (LicenseState.Create fills a missing one).
/// </summary>
internal sealed class ClientProfile
{
    private DateTime? createdAt;

    public DateTime? GetCreatedAt()
    {
        return this.createdAt;
    }

    public void SetCreatedAt(DateTime value)
    {
        this.createdAt = value;
    }
}
