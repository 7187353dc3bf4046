/// <summary>
/// Cast straight to System.Windows.Forms.MessageBoxIcon, so the values are the same.
/// </summary>
internal enum DialogIcon
{
    None = 0,
    Error = 0x10,
    Question = 0x20,
    Warning = 0x30,
    Information = 0x40
}
