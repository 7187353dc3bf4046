using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The fields of an enum in declaration order, each with its value and display name.
/// </summary>
public sealed class EnumFieldList<T> : List<EnumField<T>>
    where T : new()
{
    public void Add(FieldInfo field)
    {
        base.Add(new EnumField<T>(field));
    }
}
