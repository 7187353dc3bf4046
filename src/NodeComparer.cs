using System;
using System.Collections.Generic;

/// <summary>
/// Orders a node's children by category in the order WatchNodeCategory declares them (folders
/// first, properties last), then by name; array elements come after the other children of the
/// same category, by index, so "[10]" does not sort before "[2]".
/// </summary>
internal sealed class NodeComparer : IComparer<FileNodeViewModel>
{
    public int Compare(FileNodeViewModel x, FileNodeViewModel y)
    {
        int result = x.Category.CompareTo(y.Category);
        if (result == 0)
        {
            result = x.IsVirtualArrayNode.CompareTo(y.IsVirtualArrayNode);
        }
        if (result == 0 && x.IsVirtualArrayNode)
        {
            result = x.ParentArrayIndex[0].CompareTo(y.ParentArrayIndex[0]);
        }
        if (result == 0)
        {
            result = string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
        }
        return result;
    }
}
