/*
 * Wraps an enum type T, reading its enum-typed fields by reflection once, in the constructor, into
 * a list that callers can fetch or enumerate. Enumeration is handed to a ListEnumerator built over
 * this instance.
 */
using System;
using System.Collections.Generic;

public sealed class EnumValues<T> : IEnumerable<T>
    where T : new()
{
    EnumFieldList<T> list;

    public EnumValues()
    {
        // Check if the type is actually an enum
        if (!typeof(T).IsEnum)
            throw new ArgumentException();

        list = new EnumFieldList<T>();

        // get each public static field of the enum.
        foreach( var field in typeof(T).GetFields())
        {
            // Only fields whose own type is an enum are kept, so other fields returned by
            // GetFields are skipped.
            if (field.FieldType.IsEnum)
            {
                list.Add(field);
            }
        }
    }

    public EnumFieldList<T> GetEnumFields()
    {
        // Callers share this list rather than getting a copy.
        return this.list;
    }

    public string GetTypeName()
    {
        return typeof(T).Name;
    }


    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public IEnumerator<T> GetEnumerator()
    {
        return new ListEnumerator<T>(this);
    }
}
