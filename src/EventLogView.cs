using System;
using System.Windows.Forms;
using OpcWatch;

/// <summary>
/// The Events page: a server address typed here opens a new project through OpenProject, and the
/// log below has one line per project opened this way and per address refused.
/// </summary>
internal sealed partial class EventLogView : UserControl
{
    private event EventHandler<WatchProjectEventArgs> OpenProject;

    public EventLogView()
    {
        this.InitializeComponent();
    }

    public void SubscribeOpenProject(EventHandler<WatchProjectEventArgs> handler)
    {
        this.OpenProject += handler;
    }

    /// <summary>
    /// The project's ServerAddress setter decides what is an OPC UA server address; its message
    /// goes into the log when it refuses one.
    /// </summary>
    private void openButton_Click(object sender, EventArgs e)
    {
        WatchProject project = new WatchProject();
        try
        {
            project.ServerAddress = this.addressBox.Text;
        }
        catch (Exception x)
        {
            this.logList.Items.Add("Refused " + this.addressBox.Text + ": " + x.Message);
            return;
        }

        this.OpenProject?.Invoke(this, new WatchProjectEventArgs(project));
        this.logList.Items.Add("Opened " + project);
    }
}
