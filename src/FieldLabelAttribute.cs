using System;

/// <summary>
/// The label shown for an enum field; EnumField reads it as the field's display name.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
internal sealed class FieldLabelAttribute : Attribute
{
    private readonly string label;

    public FieldLabelAttribute(string label)
    {
        this.label = label;
    }

    public string Value() => this.label;
}
