/*
 * Two sealed, immutable pair classes with value equality. Pair7 and Tuple2 have the same shape:
 * two readonly fields set once in the constructor, hidden from the debugger's field view and
 * exposed through getters. Equality compares each field with EqualityComparer.Default, so two
 * nulls match. The classes differ only in their hash seed, and a Pair7 never equals a Tuple2
 * holding the same values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Pair7<T1, T2>
{

    #region Constructors

    [DebuggerHidden()]
    public Pair7( T1 first, T2 second )
    {
        _first = first;
        _second = second;
    }

    #endregion

    #region Anonymous-Type members

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private readonly T1 _first;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private readonly T2 _second;

    #endregion

    #region Instance members

    public T1 GetFirst() => _first;

    public T2 GetSecond() => _second;

    [DebuggerHidden()]
    public override bool Equals( object obj )
    {

        // The type pattern fails on null and on any other type, including a pair with other type
        // arguments.
        return
            ( obj is Pair7<T1, T2> item) &&
            ( EqualityComparer<T1>.Default.Equals( _first, item._first ) ) &&
            ( EqualityComparer<T2>.Default.Equals( _second, item._second ) );
    }

    [DebuggerHidden()]
    public override int GetHashCode()
    {
        // The first field's hash is added to the seed and multiplied, then the second's is added,
        // so swapping the fields changes the result; overflow wraps unless built with overflow
        // checking.
        int hashCode = -141799263;
        // EqualityComparer.Default gives 0 for a null field, so hashing a null field does not
        // throw.
        hashCode = ( hashCode + EqualityComparer<T1>.Default.GetHashCode( _first ) ) * -1521134295;
        return hashCode + EqualityComparer<T2>.Default.GetHashCode( _second );
    }

    [DebuggerHidden()]
    public override string ToString()
    {
        // A null provider makes string.Format use the current culture.
        IFormatProvider provider = null;
        // Doubled braces print as literal braces, giving text like {First = 3, Second = abc}.
        string format = "{{First = {0}, Second = {1}}}";
        // A null field becomes a null entry, which string.Format prints as empty text, as in
        // {First = , Second = 2}.
        object[] values = new object[] { _first?.ToString(), _second?.ToString() };
        return string.Format( provider, format, values );
    }

    #endregion

}

internal sealed class Tuple2<T1, T2>
{

    #region Constructors

    [DebuggerHidden()]
    public Tuple2( T1 first, T2 second )
    {
        _first = first;
        _second = second;
    }

    #endregion

    #region Anonymous-Type members

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private readonly T1 _first;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    private readonly T2 _second;

    #endregion

    #region Instance members

    public T1 GetFirst() => _first;

    public T2 GetSecond() => _second;

    [DebuggerHidden()]
    public override bool Equals( object obj )
    {

        return
            ( obj is Tuple2<T1, T2> item) &&
            ( EqualityComparer<T1>.Default.Equals( _first, item._first ) ) &&
            ( EqualityComparer<T2>.Default.Equals( _second, item._second ) );
    }

    [DebuggerHidden()]
    public override int GetHashCode()
    {
        // Same combination as Pair7 but with another seed, so equal values in the two classes need
        // not share a hash.
        int hashCode = -1115992854;
        hashCode = ( hashCode + EqualityComparer<T1>.Default.GetHashCode( _first ) ) * -1521134295;
        return hashCode + EqualityComparer<T2>.Default.GetHashCode( _second );
    }

    [DebuggerHidden()]
    public override string ToString()
    {
        IFormatProvider provider = null;
        string format = "{{First = {0}, Second = {1}}}";
        object[] values = new object[] { _first?.ToString(), _second?.ToString() };
        return string.Format( provider, format, values );
    }

    #endregion

}
