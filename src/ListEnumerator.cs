/*
 * Enumerates the Value of each field in an EnumValues list, in list order, by advancing an index
 * that starts at -1 before the first MoveNext.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class ListEnumerator<T> : IEnumerator<T>
    where T : new()
{
    private T current;

    private EnumValues<T> collection;
    private int index;

    public ListEnumerator(EnumValues<T> collection)
    {
        Guard.RequireNotNull(collection, nameof(collection), false);

        this.collection = collection;
        this.index = -1;
    }

    public T Current => this.current;

    object IEnumerator.Current => this.current;

    public EnumValues<T> GetList() => this.collection;

    public void Dispose()
    {
        this.OnDisposing(true);

        System.GC.SuppressFinalize(this);
    }

    public bool MoveNext()
    {
        this.index = this.index + 1;

        // The field list is fetched again on every step, so its current count bounds the walk.
        if (this.index >= this.collection.GetEnumFields().Count)
            return false;

        this.current = this.collection.GetEnumFields()[this.index].Value;

        return true;
    }

    public void Reset()
    {
        // Current keeps the last value until the next successful MoveNext.
        this.index = -1;
    }

    protected void OnDisposing(bool disposing)
    {
    }
}
