/// <summary>
/// Cast straight to System.Windows.Forms.MessageBoxButtons, so the values are the same.
/// </summary>
internal enum DialogButtons
{
    OK = 0,
    OKCancel = 1,
    AbortRetryIgnore = 2,
    YesNoCancel = 3,
    YesNo = 4,
    RetryCancel = 5
}
