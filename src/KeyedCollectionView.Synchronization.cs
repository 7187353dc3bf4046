using System.Collections;

sealed partial class KeyedCollectionView<TKey, TItem>
{
    /// <summary>
    /// The view adds no locking of its own, so it reports what the wrapped collection reports.
    /// </summary>
    public bool IsSynchronizedValue()
    {
        return ((ICollection)this.collection).IsSynchronized;
    }

    /// <summary>
    /// Locking on the view locks the wrapped collection, the object every read goes to.
    /// </summary>
    public object GetSyncRoot()
    {
        return ((ICollection)this.collection).SyncRoot;
    }
}
