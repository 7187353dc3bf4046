/// <summary>
/// Cast straight to System.Windows.Forms.MessageBoxDefaultButton, so the values are the same.
/// </summary>
internal enum DialogDefaultButton
{
    Button1 = 0,
    Button2 = 0x100,
    Button3 = 0x200
}
