using System;

/// <summary>
/// Holds the license status of its manager as of the last Refresh. The manager is reached
/// through a delegate, so the cache can be built inside the manager's own constructor.
/// </summary>
internal sealed class StatusCache
{
    private readonly Func<LicenseManager> owner;

    private LicenseFlags? status;

    public StatusCache(Func<LicenseManager> owner)
    {
        Guard.RequireNotNull(owner, nameof(owner), false);
        this.owner = owner;
    }

    /// <summary>
    /// Reads the status again. A manager without an active source (no sources at all) has no
    /// status, so the cache then holds none.
    /// </summary>
    public void Refresh()
    {
        LicenseManager manager = this.owner();
        if (manager.GetActiveSource() == null)
        {
            this.status = null;
            return;
        }
        this.status = manager.GetStatus();
    }
}
