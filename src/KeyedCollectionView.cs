/*
 * Wraps a KeyedCollection as a read-only list view. Reads such as count, index and key lookup,
 * containment, index search, copying and enumeration pass straight through to the wrapped
 * collection. Every mutating member of IList, IList<T> and ICollection<T>, including both indexer
 * setters, throws NotSupportedException. The view keeps only a reference, so changes made to the
 * underlying collection elsewhere show through it. The non-generic members cast their object or
 * Array arguments to TItem or TItem[] before delegating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

sealed partial class KeyedCollectionView<TKey, TItem> : IList<TItem>, ICollection<TItem>, IEnumerable<TItem>, IEnumerable, IList, ICollection
{
    /// <summary>
    /// Set in the constructor; every read below is delegated to it.
    /// </summary>
    private KeyedCollection<TKey, TItem> collection;

    public KeyedCollectionView(KeyedCollection<TKey, TItem> collection)
    {
        Guard.RequireNotNull(collection, Strings.Get(0x2f728bd6), false);
        this.collection = collection;
    }

    public IEqualityComparer<TKey> GetComparer()
    {
        // Returns the comparer the wrapped collection uses for key lookups, such as those done by
        // ContainsKey and GetByKey.
        return this.collection.Comparer;
    }

    public int Count
    {
        get
        {
            // The count is live, so it reflects additions or removals made directly on the wrapped
            // collection.
            return this.collection.Count;
        }
    }

    bool ICollection<TItem>.IsReadOnly
    {
        get
        {
            return IsReadOnlyValue();
        }
    }

    bool ICollection.IsSynchronized
    {
        get
        {
            return IsSynchronizedValue();
        }
    }

    object ICollection.SyncRoot
    {
        get
        {
            return GetSyncRoot();
        }
    }

    bool IList.IsFixedSize
    {
        get
        {
            return IsFixedSizeValue();
        }
    }

    bool IList.IsReadOnly
    {
        get
        {
            return IsReadOnlyValue();
        }
    }

    /// <summary>
    /// True because every member of the view that could add or remove items throws.
    /// </summary>
    public bool IsFixedSizeValue()
    {
        return true;
    }

    public bool IsReadOnlyValue()
    {
        return true;
    }

    object IList.this[int index]
    {
        get
        {
            return this[index];
        }
        set
        {
            throw new NotSupportedException(Strings.Get(0x2f728be7));
        }
    }

    TItem IList<TItem>.this[int index]
    {
        get
        {
            return this[index];
        }
        set
        {
            throw new NotSupportedException(Strings.Get(0x2f728be7));
        }
    }

    /// <summary>
    /// This indexer is get-only; the explicit interface indexers have setters, but those throw.
    /// </summary>
    public TItem this[int index]
    {
        [DebuggerHidden]
        get
        {
            return this.collection[index];
        }
    }

    public TItem GetByKey(TKey key)
    {
        // KeyedCollection's key indexer throws KeyNotFoundException for a missing key, so call
        // ContainsKey first when absence is expected.
        return this.collection[key];
    }

    public bool ContainsKey(TKey key)
    {
        // Tests for a key, while Contains(TItem) tests for an item.
        return this.collection.Contains(key);
    }

    public bool Contains(TItem item)
    {
        return this.collection.Contains(item);
    }

    [DebuggerHidden]
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    int IList.Add(object value)
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }

    /// <summary>
    /// The cast throws InvalidCastException when value is not a TItem, rather than returning false.
    /// </summary>
    bool IList.Contains(object value)
    {
        return Contains((TItem)value);
    }

    void IList.Clear()
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }

    int IList.IndexOf(object value)
    {
        // Same cast as IList.Contains, so a value that is not a TItem throws InvalidCastException
        // instead of yielding -1.
        return IndexOf((TItem)value);
    }

    public int IndexOf(TItem item)
    {
        // Linear search using item equality; returns -1 when the item is absent.
        return this.collection.IndexOf(item);
    }

    void IList.Insert(int index, object value)
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }

    void IList.Remove(object value)
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }

    void IList.RemoveAt(int index)
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }

    public void CopyTo(TItem[] array, int arrayIndex)
    {
        // Copies in current collection order starting at arrayIndex; the array needs room for
        // Count items from that index.
        this.collection.CopyTo(array, arrayIndex);
    }

    void ICollection<TItem>.Add(TItem item)
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }

    void ICollection<TItem>.Clear()
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }

    bool ICollection<TItem>.Remove(TItem item)
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }

    /// <summary>
    /// Only a TItem[] is accepted; any other array type fails at this cast.
    /// </summary>
    void ICollection.CopyTo(Array array, int arrayIndex)
    {
        CopyTo((TItem[])array, arrayIndex);
    }

    [DebuggerHidden]
    public IEnumerator<TItem> GetEnumerator()
    {
        // Enumerates the live collection, so modifying it during enumeration invalidates this
        // enumerator.
        return this.collection.GetEnumerator();
    }

    void IList<TItem>.Insert(int index, TItem item)
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }

    void IList<TItem>.RemoveAt(int index)
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }
}
