using System;
using System.Globalization;
using System.IO;

/// <summary>
/// Resolves the names, paths and format texts handed to the library. Every member returns null
/// for what it cannot resolve, so callers can fall back with ??.
/// </summary>
internal static class FileLocator
{
    /// <summary>
    /// The value itself, or null when it is null or blank, so a blank name falls back to the
    /// caller's default.
    /// </summary>
    public static string NullIfBlank(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }
        return value;
    }

    /// <summary>
    /// The value with environment variables (%NAME%) expanded; null when it is null or blank.
    /// </summary>
    public static string Resolve(string value)
    {
        string text = NullIfBlank(value);
        if (text == null)
        {
            return null;
        }
        return Environment.ExpandEnvironmentVariables(text);
    }

    /// <summary>
    /// The full path of an existing file or directory; null when the path is blank or names
    /// nothing that exists.
    /// </summary>
    public static string ResolvePath(string path)
    {
        string text = Resolve(path);
        if (text == null)
        {
            return null;
        }
        string fullPath = Path.GetFullPath(text);
        if (File.Exists(fullPath) || Directory.Exists(fullPath))
        {
            return fullPath;
        }
        return null;
    }

    /// <summary>
    /// The full path of an existing file: the name as given (relative to the working directory),
    /// else the file of that name in the application's directory; null when neither exists.
    /// </summary>
    public static string ResolveFile(string name)
    {
        string text = Resolve(name);
        if (text == null)
        {
            return null;
        }
        string fullPath = Path.GetFullPath(text);
        if (File.Exists(fullPath))
        {
            return fullPath;
        }
        string local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(text));
        if (File.Exists(local))
        {
            return local;
        }
        return null;
    }

    /// <summary>
    /// Formats the text with the current culture; a null text stays null.
    /// </summary>
    public static string Format(string format, object[] args)
    {
        if (format == null)
        {
            return null;
        }
        return string.Format(CultureInfo.CurrentCulture, format, args);
    }
}
