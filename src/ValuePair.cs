/*
 * Immutable pair of two values, compared component by component through the default equality
 * comparers, with a hash built the same way so that it agrees with Equals.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class ValuePair<S, T>
{
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    readonly S _first;
    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    readonly T _second;

    [DebuggerHidden]
    public ValuePair(S first, T second)
    {
        _first = first;
        _second = second;
    }

    public S GetFirstItem()
    {
        return _first;
    }

    public T GetSecondItem()
    {
        return _second;
    }

    /// <summary>
    /// Matches only another ValuePair with identical type arguments, with each component compared
    /// by EqualityComparer&lt;T&gt;.Default.
    /// </summary>
    [DebuggerHidden]
    public override bool Equals(object o)
    {
        if (o is ValuePair<S, T> other)
            return EqualityComparer<S>.Default.Equals(_first, other._first) &&
                EqualityComparer<T>.Default.Equals(_second, other._second);
        return false;
    }

    /// <summary>
    /// Weights the first component by the multiplier before the second is added, so pairs such as
    /// (a, b) and (b, a) usually hash apart.
    /// </summary>
    [DebuggerHidden]
    public override int GetHashCode()
    {
        var hashCode = -2110375613;
        hashCode = ( hashCode + EqualityComparer<S>.Default.GetHashCode(_first) ) * -1521134295;
        hashCode = hashCode + EqualityComparer<T>.Default.GetHashCode(_second);
        return hashCode;
    }


    [DebuggerHidden]
    public override string ToString()
    {
        // The ?. calls turn a null component into empty text instead of throwing.
        return $"( {_first?.ToString()}, {_second?.ToString()} )";
    }
}
