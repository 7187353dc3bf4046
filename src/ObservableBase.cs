using System;
using System.ComponentModel;
using System.Threading;

/// <summary>
/// A abstract base class that implements an observable object using standard INotifyPropertyChange interface.
/// Features calling property change events using the synchronization contexts used for data bindings.
/// </summary>
public abstract class ObservableBase : INotifyPropertyChanged, INotifyPropertyChanging
{
    private System.ComponentModel.ISynchronizeInvoke synchronizeInvoke;
    private EventHandler changed;

    /// <summary>
    /// Raised when a property on this object has a new value.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raised when a property on this object is about to have a new value.
    /// </summary>
    public event PropertyChangingEventHandler PropertyChanging;

    /// <summary>
    /// Adds a handler that is notified when this object has changed.
    /// </summary>
    /// <param name="handler">The handler to add.</param>
    public void AddChangedHandler(EventHandler handler)
    {
        // The handler list is swapped with compare-exchange, without a lock. If another thread
        // changed it between the read and the swap, the loop retries using the newer list.
        EventHandler localHandler = this.changed;
        EventHandler oldValue;
        do
        {
            oldValue = localHandler;
            // Delegates are immutable, so Combine builds a new list and the old one stays valid
            // for any thread still reading it.
            EventHandler newValue = (EventHandler)Delegate.Combine(oldValue, handler);
            localHandler = Interlocked.CompareExchange<EventHandler>(ref this.changed, newValue, oldValue);
        } while (localHandler != oldValue);
    }

    /// <summary>
    /// Removes a handler that is notified when this object has changed.
    /// </summary>
    /// <param name="handler">The handler to remove.</param>
    public void RemoveChangedHandler(EventHandler handler)
    {
        EventHandler localHandler = this.changed;
        EventHandler oldValue;
        do
        {
            oldValue = localHandler;
            // Removing a handler that was never added returns the list unchanged, so the loop ends
            // after one pass.
            EventHandler newValue = (EventHandler)Delegate.Remove(oldValue, handler);
            localHandler = Interlocked.CompareExchange<EventHandler>(ref this.changed, newValue, oldValue);
        } while (localHandler != oldValue);
    }

    /// <summary>
    /// Gets or sets the synchronization context invoker.
    /// </summary>
    [Browsable(false)]
    public System.ComponentModel.ISynchronizeInvoke SynchronizeInvoke
    {
        get
        {
            return this.synchronizeInvoke;
        }

        set
        {
            // Assigning the same invoker again raises no change notification.
            if (this.synchronizeInvoke != value)
            {
                this.synchronizeInvoke = value;
                this.OnChanged(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Invokes the given action synchronously using the configured synchronization context invoker.
    /// </summary>
    /// <param name="action">
    /// The action to be invoked synchronously.
    /// </param>
    protected void InvokeOnUIThread(Action action)
    {
        // With no invoker, or when already on the invoker's thread, the action runs directly. This
        // avoids a blocking marshal that could deadlock when already on that thread.
        if (this.synchronizeInvoke == null || !this.synchronizeInvoke.InvokeRequired)
        {
            action();
        }
        else
        {
            // Invoke is synchronous, so the caller waits until the handlers have finished on the
            // invoker's thread.
            this.synchronizeInvoke.Invoke(action, null);
        }
    }

    /// <summary>
    /// Raises the <see cref="ObservableBase.PropertyChanged"/> event
    /// using the configured <see cref="ObservableBase.SynchronizeInvoke"/>.
    /// </summary>
    /// <param name="e">
    /// The event arguments being passed to any event receivers.
    /// </param>
    protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        // The handler list is copied once, so a handler removed on another thread between the null
        // check and the call cannot cause a null reference.
        PropertyChangedEventHandler localHandler = this.PropertyChanged;
        if (localHandler != null)
        {
            this.InvokeOnUIThread(() => localHandler(this, e));
        }
    }

    /// <summary>
    /// Raises the <see cref="ObservableBase.PropertyChanging"/> event
    /// using the configured <see cref="ObservableBase.SynchronizeInvoke"/>.
    /// </summary>
    /// <param name="e">
    /// The event arguments being passed to any event receivers.
    /// </param>
    protected virtual void OnPropertyChanging(PropertyChangingEventArgs e)
    {
        // The same copy-then-check pattern as for PropertyChanged.
        PropertyChangingEventHandler localHandler = this.PropertyChanging;
        if (localHandler != null)
        {
            this.InvokeOnUIThread(() => localHandler(this, e));
        }
    }

    /// <summary>
    /// Notifies the registered changed handlers
    /// using the configured <see cref="ObservableBase.SynchronizeInvoke"/>.
    /// </summary>
    /// <param name="e">
    /// The event arguments being passed to any event receivers.
    /// </param>
    protected virtual void OnChanged(EventArgs e)
    {
        // The list is read once here. Handlers added after this point are not notified of this
        // change.
        var localHandler = this.changed;
        if (localHandler != null)
        {
            this.InvokeOnUIThread(() => localHandler(this, e));
        }
    }

    /// <summary>
    /// Raises the <see cref="ObservableBase.PropertyChanged"/> event 
    /// using the configured <see cref="ObservableBase.SynchronizeInvoke"/>.
    /// </summary>
    /// <param name="propertyName">
    /// The name of the property that got changed.
    /// </param>
    protected void RaisePropertyChanged(string propertyName)
    {
        // A null or empty name is passed on unchanged. Data binding treats that as all properties
        // having changed.
        this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Raises the <see cref="ObservableBase.PropertyChanging"/> event 
    /// using the configured <see cref="ObservableBase.SynchronizeInvoke"/>.
    /// </summary>
    /// <param name="propertyName">
    /// The name of the property that has not been changed yet.
    /// </param>
    protected void RaisePropertyChanging(string propertyName)
    {
        this.OnPropertyChanging(new PropertyChangingEventArgs(propertyName));
    }
}
