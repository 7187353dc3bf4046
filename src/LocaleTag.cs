using System.Globalization;

/// <summary>
/// Names the culture a license manager reports in. ToString gives the culture name.
/// </summary>
internal sealed class LocaleTag
{
    private static readonly LocaleTag defaultTag = new LocaleTag(CultureInfo.CurrentUICulture.Name);

    private readonly string name;

    private LocaleTag(string name)
    {
        this.name = name;
    }

    /// <summary>
    /// The user interface culture of the process when the type is first used; license sources
    /// report it unless they name another.
    /// </summary>
    public static LocaleTag Default
    {
        get
        {
            return defaultTag;
        }
    }

    public override string ToString()
    {
        return this.name;
    }
}
