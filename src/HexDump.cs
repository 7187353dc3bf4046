using System.Text;

internal static class HexDump
{
    /// <summary>
    /// One line per 16 bytes: the offset, the bytes in hex and the bytes as text, with a dot for
    /// each byte that is not printable ASCII. Example: "00000000  41 42 ...  AB".
    /// </summary>
    public static string ToHexDump(byte[] data)
    {
        StringBuilder builder = new StringBuilder();
        for (int offset = 0; offset < data.Length; offset += 16)
        {
            builder.Append(offset.ToString("X8")).Append("  ");
            for (int i = offset; i < offset + 16; i++)
            {
                // A short last line is padded, so its text column lines up with the lines above.
                builder.Append(i < data.Length ? data[i].ToString("X2") + " " : "   ");
            }
            builder.Append(' ');
            for (int i = offset; i < offset + 16 && i < data.Length; i++)
            {
                builder.Append(data[i] >= 0x20 && data[i] < 0x7F ? (char)data[i] : '.');
            }
            builder.AppendLine();
        }
        return builder.ToString();
    }
}
