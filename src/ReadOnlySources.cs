using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// Read-only view of a license manager's sources. It wraps the manager's list, so a source
/// added there shows through, while callers cannot change the list.
/// </summary>
internal sealed class ReadOnlySources : ReadOnlyCollection<LicenseBase>
{
    public ReadOnlySources(IList<LicenseBase> list) : base(list)
    {
    }
}
