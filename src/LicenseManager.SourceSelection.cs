using System;

internal sealed partial class LicenseManager
{
    /// <summary>
    /// The source with the latest GetMinDate among those neither expired nor invalid becomes the
    /// active one; equal dates keep the first. When every source fails, the same choice is made
    /// among all sources, so the manager reports on the best it has and its flags tell why it
    /// fails. With no sources the result is null.
    /// </summary>
    private LicenseBase SelectCurrentSource()
    {
        Func<LicenseBase, LicenseBase, LicenseBase> newer = (source, chosen) => (chosen == null || chosen.GetMinDate() < source.GetMinDate()) ? source : chosen;
        LicenseBase selected = this.Aggregate(newer, null, false, false, false);
        if (selected == null)
        {
            selected = this.Aggregate(newer, null, false, true, true);
        }
        return selected;
    }

    private sealed partial class InstanceHolder
    {
        /// <summary>
        /// The shared default factory: the exception the default rule builds, with the message
        /// for the outcome.
        /// </summary>
        public Exception Create(LicenseManager manager, ValidationOutcome outcome)
        {
            return LicenseExceptionFactory.Instance().CreateException(manager, outcome);
        }
    }
}
