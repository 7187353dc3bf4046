/*
 * Event data that holds a reference to a list of file node view models.
 */
using System;
using System.Collections.Generic;

sealed class ItemsEventArgs : EventArgs
{
    private List<FileNodeViewModel> items;

    // Methods
    public ItemsEventArgs(List<FileNodeViewModel> items)
    {
        this.items = items;
    }
}
