/// <summary>
/// The program's string table. Its texts are not part of this source, so every id reads as an
/// empty text; callers keep their ids.
/// </summary>
internal static class Strings
{
    public static string UnexpectedCredentials => string.Empty;

    public static string Get(int id)
    {
        return string.Empty;
    }
}
