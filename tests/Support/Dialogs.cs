using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

/// <summary>
/// Answers the program's next modal dialog as the user would. A modal dialog blocks the thread that
/// shows it, so each answer waits on its own thread: start it before the click that opens the dialog,
/// then read its result. Under Mono a message box is a MessageBoxForm and a file dialog a
/// CommonDialog.DialogForm; both are in Application.OpenForms while open.
/// </summary>
internal static class Dialogs
{
    private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>
    /// Presses the answer's button (Yes, No, OK, Cancel...) in the next message box; the result is the box's text.
    /// </summary>
    public static Task<string> AnswerMessageBox(DialogResult answer)
    {
        return Task.Run(() =>
        {
            string text = null;
            WaitFor(form => form.GetType().Name == "MessageBoxForm", box =>
            {
                text = (string)box.GetType().GetField("msgbox_text", Private).GetValue(box);
                string name = answer == DialogResult.OK ? "OkClick" : answer + "Click";
                box.GetType().GetMethod(name, Private).Invoke(box, new object[] { box, EventArgs.Empty });
            });
            return text;
        });
    }

    /// <summary>
    /// Types the path into the next Open or Save file dialog and presses its Open/Save button.
    /// </summary>
    public static Task AcceptFileDialog(string path)
    {
        return Task.Run(() => WaitFor(form => form.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm", form =>
        {
            object dialog = form.GetType().GetField("owner", Private).GetValue(form);
            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(dialog)).Text = path;
            ((Button)typeof(FileDialog).GetField("openSaveButton", Private).GetValue(dialog)).PerformClick();
        }));
    }

    /// <summary>
    /// Waits for a shown, not yet answered form of the kind and answers it on its own thread.
    /// </summary>
    private static void WaitFor(Func<Form, bool> kind, Action<Form> answer)
    {
        bool answered = StandInServer.WaitUntil(() =>
        {
            // The list changes and a form closes while another thread looks at them.
            try
            {
                return Application.OpenForms.Cast<Form>().ToArray().Where(kind).Any(form => (bool)form.Invoke((Func<bool>)(() =>
                {
                    if (!form.Visible || form.DialogResult != DialogResult.None)
                    {
                        return false;
                    }
                    answer(form);
                    return true;
                })));
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        });
        if (!answered)
        {
            throw new TimeoutException("No dialog came.");
        }
    }
}
