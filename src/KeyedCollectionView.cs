using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

sealed partial class KeyedCollectionView<T0, T1> : IList<T1>, ICollection<T1>, IEnumerable<T1>, IEnumerable, IList, ICollection
{
    /// <summary>
    /// Every read is forwarded to this collection, so changes made to it show through the view at
    /// once.
    /// </summary>
    private KeyedCollection<T0, T1> collection;

    public KeyedCollectionView(KeyedCollection<T0, T1> collection)
    {
        // A null collection is rejected here, so later members never check for it.
        Guard.RequireNotNull(collection, Strings.Get(0x2f728bd6), false);
        this.collection = collection;
    }

    public IEqualityComparer<T0> GetComparer()
    {
        return this.collection.Comparer;
    }

    public int Count
    {
        get
        {
            return this.collection.Count;
        }
    }

    bool ICollection<T1>.IsReadOnly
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
    /// Fixed size and read-only are always true: every mutating member throws
    /// NotSupportedException.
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

    T1 IList<T1>.this[int index]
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
    /// Only a getter is public; the interface setters throw, so items are never replaced through
    /// the view.
    /// </summary>
    public T1 this[int index]
    {
        [DebuggerHidden]
        get
        {
            return this.collection[index];
        }
    }

    /// <summary>
    /// Follows KeyedCollection lookup, which throws KeyNotFoundException when the key is absent.
    /// </summary>
    public T1 GetByKey(T0 key)
    {
        return this.collection[key];
    }

    public bool ContainsKey(T0 key)
    {
        return this.collection.Contains(key);
    }

    public bool Contains(T1 item)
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
    /// The cast throws InvalidCastException when value is not a T1, rather than returning false.
    /// </summary>
    bool IList.Contains(object value)
    {
        return Contains((T1)value);
    }

    void IList.Clear()
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }

    /// <summary>
    /// Same cast rule as Contains; a value of another type throws instead of yielding -1.
    /// </summary>
    int IList.IndexOf(object value)
    {
        return IndexOf((T1)value);
    }

    public int IndexOf(T1 item)
    {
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

    public void CopyTo(T1[] array, int arrayIndex)
    {
        this.collection.CopyTo(array, arrayIndex);
    }

    void ICollection<T1>.Add(T1 item)
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }

    void ICollection<T1>.Clear()
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }

    bool ICollection<T1>.Remove(T1 item)
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }

    /// <summary>
    /// Only a T1[] is accepted; any other array type fails at this cast.
    /// </summary>
    void ICollection.CopyTo(Array array, int arrayIndex)
    {
        CopyTo((T1[])array, arrayIndex);
    }

    /// <summary>
    /// Enumerates the live collection, so changing it during enumeration makes the enumerator
    /// throw.
    /// </summary>
    [DebuggerHidden]
    public IEnumerator<T1> GetEnumerator()
    {
        return this.collection.GetEnumerator();
    }

    void IList<T1>.Insert(int index, T1 item)
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }

    void IList<T1>.RemoveAt(int index)
    {
        throw new NotSupportedException(Strings.Get(0x2f728be7));
    }
}
