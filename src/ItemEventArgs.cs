using System.ComponentModel;

/// <summary>
/// Carries one node to the node-changed handlers; a handler that sets Handled marks the node.
/// </summary>
sealed class ItemEventArgs : HandledEventArgs
{
    private readonly FileNodeViewModel item;

    public ItemEventArgs(FileNodeViewModel item)
    {
        this.item = item;
    }

    public bool IsHandled() => this.Handled;
}
