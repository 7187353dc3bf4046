using System;
using System.IO;
using System.Linq;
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
            this.Form = new MainWindow(fileName);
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

    public MainWindow Form { get; private set; }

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
        FieldInfo field = typeof(MainWindow).GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        return (T)field.GetValue(this.Form);
    }

    /// <summary>
    /// Clicks a toolbar button or menu item as the user does.
    /// </summary>
    public void Click(string fieldName)
    {
        this.Invoke(() => this.Get<ToolStripItem>(fieldName).PerformClick());
    }

    /// <summary>
    /// A projects file, as the toolbar's Save writes it, with one project for the address that
    /// accepts the server's certificate without asking.
    /// </summary>
    public static string WriteProjectsFile(string address)
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "<ArrayOfWatchProject><WatchProject><ServerAddress>" + address
            + "</ServerAddress><AutoAcceptUntrustedCertificates>true</AutoAcceptUntrustedCertificates>"
            + "</WatchProject></ArrayOfWatchProject>");
        return file;
    }

    /// <summary>
    /// Expands the tree down the path of node texts below the first project, as the user does,
    /// waiting for each level to load (the first expand connects), and selects the last node.
    /// </summary>
    public TreeNode Select(params string[] path)
    {
        TreeNode node = this.Invoke(() => this.Get<TreeView>("nodeTree").Nodes[0]);
        foreach (string text in path)
        {
            TreeNode parent = node;
            this.Invoke(() => parent.Expand());
            if (!StandInServer.WaitUntil(() => (node = this.Invoke(() => parent.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == text))) != null))
            {
                throw new TimeoutException("No tree node " + text + " below " + parent.Text);
            }
        }
        TreeNode selected = node;
        this.Invoke(() => this.Get<TreeView>("nodeTree").SelectedNode = selected);
        return selected;
    }

    public void Dispose()
    {
        this.Invoke(() => this.Form.Close());
        this.thread.Join(10000);
    }
}
