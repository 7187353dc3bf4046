/*
 * Immutable two-value pair with structural equality. Equals and GetHashCode combine both
 * components through the default equality comparers, so equal pairs produce equal hashes and can
 * serve as dictionary or set keys.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Pair2<S, T>
{
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    readonly S _first;
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    readonly T _second;

    [DebuggerHidden]
    public Pair2(S first, T second)
    {
        _first = first;
        _second = second;
    }

    public S GetFirst()
    {
        return _first;
    }

    public T GetSecond()
    {
        return _second;
    }

    /// <summary>
    /// Only another Pair2 with the same type arguments can be equal; null and objects of other
    /// types return false.
    /// </summary>
    [DebuggerHidden]
    public override bool Equals(object o)
    {
        if (o is Pair2<S, T> other)
            return EqualityComparer<S>.Default.Equals(_first, other._first) &&
                EqualityComparer<T>.Default.Equals(_second, other._second);
        return false;
    }

    /// <summary>
    /// The first component's hash is added to the seed and multiplied before the second is added,
    /// so swapping the two components usually changes the result.
    /// </summary>
    [DebuggerHidden]
    public override int GetHashCode()
    {
        var hashCode = -100839908;
        hashCode = ( hashCode + EqualityComparer<S>.Default.GetHashCode(_first) ) * -1521134295;
        hashCode = hashCode + EqualityComparer<T>.Default.GetHashCode(_second);
        return hashCode;
    }


    [DebuggerHidden]
    public override string ToString()
    {
        // A null component is written as empty text between the parentheses.
        return $"( {_first?.ToString()}, {_second?.ToString()} )";
    }
}
