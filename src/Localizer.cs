using System.Globalization;
using System.Resources;
using Lorvirix.Windows.Forms;

/// <summary>
/// Texts for the user interface. The library's texts are written in English and this build
/// carries no other language, so a text is its own translation. Named texts come from the view
/// resources; the About view is the only view that asks for them, so they are kept in its
/// resources.
/// </summary>
internal static class Localizer
{
    private static ResourceManager resources;

    /// <summary>
    /// Returns the text for the culture (the current UI culture when null). Every text is
    /// English, the only language there is, so it comes back unchanged.
    /// </summary>
    public static string Translate(string text, CultureInfo culture)
    {
        return text;
    }

    /// <summary>
    /// Reads the named text for the culture (the current UI culture when null); null when the
    /// resources do not hold the name.
    /// </summary>
    public static string GetString(string key, CultureInfo culture)
    {
        if (resources == null)
        {
            resources = ResourceLookup.GetResourceManager<AboutView>(DefaultPaths.GetResourcePath());
        }
        return resources.GetString(key, culture);
    }
}
