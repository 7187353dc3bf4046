using System;

internal static partial class LicenseExtensions
{
    private sealed partial class NoteBox
    {
        /// <summary>
        /// Writes the banner to the console; the text already carries its own line breaks.
        /// </summary>
        public void Write()
        {
            Console.Write(this.Message);
        }
    }

    private sealed partial class DialogText
    {
        /// <summary>
        /// Shows the notice through the system message box; on other platforms nothing is shown.
        /// </summary>
        public void Show()
        {
            ShowMessageBox(this.Title, this.Body);
        }
    }
}
