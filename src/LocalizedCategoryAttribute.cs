/*
 * Category attribute that translates its category name through Localizer when the name is read.
 */
using System;
using System.ComponentModel;

[AttributeUsage(AttributeTargets.All)]
sealed class LocalizedCategoryAttribute : CategoryAttribute
{
    // Methods
    protected override string GetLocalizedString(string value)
    {
        return Localizer.Translate(value, null);
    }
}
