/*
 * Immutable two-part holder with value equality. Only another Twin<T0, T1> with the same type
 * arguments and matching parts, by default comparers, is equal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Twin<T0, T1>
{

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 first;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 second;

    [DebuggerHidden()]
    public Twin(T0 first, T1 second)
    {
        this.first = first;
        this.second = second;
    }

    public T0 GetFirst() => this.first;

    public T1 GetSecond() => this.second;

    [DebuggerHidden()]
    public override bool Equals(object obj)
    {
        // Duo and Pair5 instances never match here, even with identical values, because the cast
        // yields null.
        Twin<T0, T1> other = obj as Twin<T0, T1>;
        if (other == null)
            return false;
        if (EqualityComparer<T0>.Default.Equals(first, other.first))
            return EqualityComparer<T1>.Default.Equals(second, other.second);
        return false;
    }

    [DebuggerHidden()]
    public override int GetHashCode() => (1370817186 + EqualityComparer<T0>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);

    [DebuggerHidden()]
    public override string ToString() => string.Format((IFormatProvider)null, "{{ Item1 = {0}, Item2 = {1} }}", first != null ? first.ToString() : null, second != null ? second.ToString() : null);
}
