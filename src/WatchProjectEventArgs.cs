using System;
using OpcWatch;

/// <summary>
/// Carries a project to be added to the tree.
/// </summary>
sealed class WatchProjectEventArgs : EventArgs
{
    private readonly WatchProject project;

    public WatchProjectEventArgs(WatchProject project)
    {
        this.project = project;
    }

    public WatchProject Project() => this.project;
}
