using System.Collections.Generic;

using System.ComponentModel;

using System.Globalization;

using System.Windows.Forms.Design;



/// <summary>

/// A type converter performing string conversions using custom names and mappings.

/// </summary>

/// <typeparam name="T">The underlying enumeration type.</typeparam>

public sealed class NamedValueConverter<T> : StringConverter where T : new()

{

    /// <summary>

    /// Initializes a new instance of the <see cref="NamedValueConverter{T}"/> class.

    /// </summary>

    public NamedValueConverter()

    {

        // Maps each display name to its value. It is filled once in the constructor and never
        // changed afterwards.
        this.strings = new Dictionary<string, T>();

        // Maps each value back to its display name, the reverse of the strings dictionary.
        this.values = new Dictionary<T, string>();



        // Each field name becomes a key in one dictionary and its value a key in the other, so
        // both directions are looked up by hash. A duplicate name or a duplicate value makes Add
        // throw and the converter cannot be built.
        foreach (var mapping in new EnumValues<T>().GetEnumFields())

        {

            this.strings.Add(mapping.Name, mapping.Value);

            this.values.Add(mapping.Value, mapping.Name);

        }

    }



    /// <summary>

    /// Gets a value indicating whether this converter can convert an object in the given source type to

    /// the native type of the converter.

    /// </summary>

    /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>

    /// <param name="sourceType">A <see cref="System.Type"/> that represents the type you want to convert from.</param>

    /// <returns><c>true</c> if this converter can perform the conversion; otherwise, <c>false</c>.</returns>

    public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)

    {

        // Only strings are accepted as input, because the converter works through a list of names
        // picked in a property editor.
        return sourceType == typeof(string);

    }



    /// <summary>

    /// Converts the given string to the native type of the converter using the specified culture information.

    /// </summary>

    /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>

    /// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>

    /// <param name="value">The <see cref="string"/> to convert.</param>

    /// <returns>An <see cref="object"/> that represents the converted value.</returns>

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)

    {

        // The cast is direct, so a value that is not a string throws InvalidCastException.
        // CanConvertFrom only reports string as a source type.
        string text = (string)value;



        // A name not in the map, such as a misspelled one, falls through to the StringConverter
        // base.
        if (this.strings.ContainsKey(text))

        {

            return this.strings[text];

        }



        return base.ConvertFrom(context, culture, value);

    }



    /// <summary>

    /// Converts the given value object to the specified type using the specified context and culture information.

    /// </summary>

    /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>

    /// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>

    /// <param name="value">The <see cref="object"/> to convert.</param>

    /// <param name="destinationType">The <see cref="System.Type"/> to convert the <paramref name="value"/> parameter to.</param>

    /// <returns>An <see cref="object"/> that represents the converted value.</returns>

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)

    {

        // Only string targets go through the name map. Any other destination type is left to the
        // base implementation.
        if (destinationType == typeof(string))

        {

            // Converting from a string returns the exact same string.

            if (value is string)

            {

                return (string)value;

            }



            // Attempt to convert the underlying value to its string representation.

            // If there's no entry, skip to the default implementation.

            T typedValue = (T)value;



            // A value with no mapped name, such as a combination of flags, gets the base string
            // conversion instead of a name.
            if (this.values.ContainsKey(typedValue))

            {

                return this.values[typedValue];

            }

        }



        return base.ConvertTo(context, culture, value, destinationType);

    }



    /// <summary>

    /// Returns a collection of standard string values for a data type using the specified context.

    /// </summary>

    /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>

    /// <returns>A collection of standard string values for a data type.</returns>

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)

    {

        // The editor drop-down lists exactly the names found in the constructor, in the
        // dictionary's enumeration order.
        return new StandardValuesCollection(this.strings.Keys);

    }



    /// <summary>

    /// Returns whether the collection of standard values returned from

    /// <see cref="StringConverter.GetStandardValues(ITypeDescriptorContext)"/> is an exclusive list.

    /// </summary>

    /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>

    /// <returns><c>true</c> because the list of values is exclusive; otherwise, <c>false</c>.</returns>

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)

    {

        // Exclusive means the editor offers only the listed names and does not accept free text.
        return true;

    }



    /// <summary>

    /// Returns whether this object supports a standard set of values that can be picked from a list

    /// using the specified context.

    /// </summary>

    /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>

    /// <returns><c>true</c> if <see cref="StringConverter.GetStandardValues(ITypeDescriptorContext)"/>

    /// should be called to find a common set of values the object supports; otherwise, <c>false</c>.</returns>

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)

    {

        return true;

    }



    /// <summary>

    /// Determines whether the specified value is a standard value.

    /// </summary>

    /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>

    /// <param name="value">The <see cref="object" /> to test for validity.</param>

    /// <returns><c>true</c> if the specified value is valid for this object. Otherwise, <c>false</c>.</returns>

    public override bool IsValid(ITypeDescriptorContext context, object value)

    {

        // A typed value is looked up among the values, a name among the names; null and any other
        // object are not valid.
        if (value is T)
        {
            return this.values.ContainsKey((T)value);
        }
        return value is string && this.strings.ContainsKey((string)value);

    }



    private Dictionary<string, T> strings;

    private Dictionary<T, string> values;

}
