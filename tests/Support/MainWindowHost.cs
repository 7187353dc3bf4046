using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Runs the program's main window on its own UI thread, as Program.Main does, so that the tests
/// drive it through its own controls and handlers.
/// </summary>
internal sealed class MainWindowHost : IDisposable
{
    private readonly Thread thread;

    public MainWindowHost(string fileName = null)
    {
        ManualResetEvent shown = new ManualResetEvent(false);
        this.thread = new Thread(() =>
        {
            this.Form = new MainForm2(fileName);
            this.Form.Shown += (sender, e) => shown.Set();
            Application.Run(this.Form);
        });
        this.thread.SetApartmentState(ApartmentState.STA);
        this.thread.IsBackground = true;
        this.thread.Start();
        if (!shown.WaitOne(30000))
        {
            throw new TimeoutException("The main window did not open.");
        }
    }

    public MainForm2 Form { get; private set; }

    /// <summary>
    /// Runs the action on the UI thread and waits for it.
    /// </summary>
    public T Invoke<T>(Func<T> action)
    {
        return (T)this.Form.Invoke(action);
    }

    public void Invoke(Action action)
    {
        this.Form.Invoke(action);
    }

    /// <summary>
    /// A control or other field of the main window by its field name.
    /// </summary>
    public T Get<T>(string fieldName)
    {
        FieldInfo field = typeof(MainForm2).GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        return (T)field.GetValue(this.Form);
    }

    /// <summary>
    /// Clicks a toolbar button or menu item as the user does.
    /// </summary>
    public void Click(string fieldName)
    {
        this.Invoke(() => this.Get<ToolStripItem>(fieldName).PerformClick());
    }

    public void Dispose()
    {
        this.Invoke(() => this.Form.Close());
        this.thread.Join(10000);
    }
}
