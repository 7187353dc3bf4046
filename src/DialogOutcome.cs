/// <summary>
/// MessageDialogs casts DialogResult straight to this type, so the values are those of
/// System.Windows.Forms.DialogResult.
/// </summary>
internal enum DialogOutcome
{
    None = 0,
    OK = 1,
    Cancel = 2,
    Abort = 3,
    Retry = 4,
    Ignore = 5,
    Yes = 6,
    No = 7
}
