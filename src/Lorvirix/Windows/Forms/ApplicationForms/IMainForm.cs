namespace Lorvirix.Windows.Forms.ApplicationForms
{
    /// <summary>
    /// Marks an application's main window; the library's dialogs prefer it as their owner.
    /// </summary>
    internal interface IMainForm
    {
    }
}
