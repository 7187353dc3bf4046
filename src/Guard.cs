/*
 * Argument checks that throw the matching ArgumentException type when a value is null, an empty
 * string, or outside a range.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;

internal static class Guard
{
    [DebuggerStepThrough()]
    public static void RequireNotNull(object value, string name, bool checkItems)
    {
        if (value == null)
            throw new ArgumentNullException(name);

        // With checkItems, each element of an enumerable is checked one level deep. A null element
        // at index 1 of "items" throws with the parameter name "items[1]". A string is enumerable
        // too, but its chars are never null.
        if (checkItems)
        {
            var enumerable = value as IEnumerable;
            if (enumerable != null)
            {
                int i = 0;
                foreach (var item in enumerable)
                {
                    var itemName = string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", name, i++);
                    RequireNotNull(item, itemName, false);
                }
            }
        }
    }

    [DebuggerStepThrough()]
    public static void RequireNonEmpty(string value, string name)
    {
        RequireNotNull(value, name, false);
        // Whitespace-only strings pass; only length zero is rejected, once null has been ruled out
        // above.
        if (value.Length == 0)
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, Lorvirix.GuardResources.StringIsEmpty, name), name);
    }

    public static void RequireInRange(IComparable value, string name, object minimum, object maximum)
    {
        // Both bounds are inclusive. For built-in types such as int, the boxed bounds must have
        // the same type as value, or CompareTo throws ArgumentException. If minimum exceeds
        // maximum, every value fails.
        if (value.CompareTo(minimum) < 0 || value.CompareTo(maximum) > 0)
            throw new ArgumentOutOfRangeException(name);
    }

    public static void RequireInRange<T>(IComparable<T> value, string name, T minimum, T maximum)
    {
        if (value.CompareTo(minimum) < 0 || value.CompareTo(maximum) > 0)
            throw new ArgumentOutOfRangeException(name);
    }

    public static void RequireExclusiveRange<T>(IComparable<T> value, string name, T minimum, T maximum)
    {
        // Both bounds are excluded: for the range 1 to 5, the values 1 and 5 throw and only 2
        // through 4 pass.
        if (value.CompareTo(minimum) <= 0 || value.CompareTo(maximum) >= 0)
            throw new ArgumentOutOfRangeException(name);
    }

    /// <summary>
    /// Same check as RequireInRange&lt;T&gt;, with both ends allowed.
    /// </summary>
    public static void RequireInRangeInclusive<T>(IComparable<T> value, string name, T minimum, T maximum) => Guard.RequireInRange<T>(value, name, minimum, maximum);
}
