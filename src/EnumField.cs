using System;
using System.Reflection;

public class EnumField<T> where T : new()
{

    #region Constructors

    /// <summary>
    /// T must be an enum; the new() constraint alone does not enforce that, hence the runtime check
    /// below.
    /// </summary>
    protected internal EnumField( FieldInfo enumField )
    {
        Guard.RequireNotNull( enumField, nameof( enumField ), false );
        if( !typeof( T ).IsEnum ) { throw new ArgumentException( $"The '{nameof( T )}' has to be an Enum type." ); }
        _enumField = enumField;
        // Static enum fields ignore the instance argument, so any T instance works here.
        _value = (T)enumField.GetValue( new T() );
        FieldLabelAttribute attribute = enumField.GetCustomAttribute<FieldLabelAttribute>();
        // A FieldLabelAttribute overrides the display name; when that yields null, the field's own name
        // is used instead.
        if( attribute != null ) { _name = FileLocator.NullIfBlank( attribute.Value() ); }
        _name = _name ?? enumField.Name;
    }

    #endregion

    #region Instance members

    private readonly FieldInfo _enumField;

    public FieldInfo GetField() => _enumField;

    public virtual string FullName { get => $"{typeof( T ).Name}.{Name}"; }

    private readonly string _name;

    public virtual string Name { get => _name; }

    private readonly T _value;

    public T Value { get => _value; }

    /// <summary>
    /// List controls show an item through ToString, so a field shows its label, not the type name.
    /// </summary>
    public override string ToString() => Name;

    /// <summary>
    /// Returns the first declared field equal to the value, so aliased members resolve to the
    /// earlier one; returns null when no field matches, including for combined flag values.
    /// </summary>
    public static EnumField<T> FromValue( T value )
    {
        if( !( typeof( T ).IsEnum ) ) { throw new ArgumentException( $"The '{nameof( T )}' has to be an Enum type, '{typeof( T ).Name}' is not an Enum type." ); }
        foreach( FieldInfo fieldInfo in typeof( T ).GetFields() )
        {
            // GetFields also returns the instance value__ field, whose type is the underlying
            // integer, so it is skipped.
            if( !fieldInfo.FieldType.IsEnum ) continue;
            if( !Equals( ( (T)fieldInfo.GetValue( new T() ) ), value ) ) continue;
            return new EnumField<T>( fieldInfo );
        }
        return null;
    }

    #endregion

}
