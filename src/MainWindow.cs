/*
 * Drives the main window of a tool that browses and watches OPC UA servers through one or more
 * projects, each paired in m_openClients with a WatchSession once it has been connected. Selecting
 * or expanding a tree node starts a worker thread that browses and reads under the session's sync
 * root. The worker then posts a completion back to the UI thread with BeginInvoke, where the tree
 * and the values grid are filled. Session connect, disconnect, error and item-change events also
 * arrive off the UI thread and are marshalled the same way, with item changes coalesced into
 * timer-driven grid repaints. The window also saves and loads project lists as XML, exports a
 * server's or a node set file's type system, and copies node ids, values or generated code to the
 * clipboard.
 */
using Opc.UaFx;
using Opc.UaFx.Client;
using OpcWatch;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

internal sealed partial class MainWindow : Form
{
    /// <summary>
    /// The project of the tree branch last selected or connected, paired with its session. The
    /// session is null while that project has never been connected. Most toolbar handlers act on
    /// this pair.
    /// </summary>
    private KeyValuePair<WatchProject, WatchSession> m_openClient;
    /// <summary>
    /// Every open project, keyed by the project object. AddProject stores a null session, and
    /// Connect replaces it with a new WatchSession each time, so a value can be null, disconnected
    /// or live.
    /// </summary>
    private Dictionary<WatchProject, WatchSession> m_openClients;
    /// <summary>
    /// True from the first item change of a burst until a timer tick finds no newer change; guarded
    /// by m_lock.
    /// </summary>
    private bool m_refreshScheduled;
    /// <summary>
    /// Set by item changes that arrive while a refresh is already scheduled, telling the next tick
    /// to keep the timer running; guarded by m_lock.
    /// </summary>
    private bool m_changedSinceTick;
    /// <summary>
    /// The property grid's internal view object, fetched by reflection in the constructor; null
    /// when that lookup fails.
    /// </summary>
    private readonly object m_gridView;
    /// <summary>
    /// Reflected method on m_gridView that ResetPropertyGridScroll calls with 0; null when it was
    /// not found, which turns that call into a no-op.
    /// </summary>
    private readonly MethodInfo m_scrollMethod;
    /// <summary>
    /// Reflected method on m_gridView that OnFormLoad calls with 205; null when it was not found.
    /// </summary>
    private readonly MethodInfo m_splitterMethod;
    /// <summary>
    /// Backing delegate for the node-changed handlers, read by OnNodeChanged and swapped atomically
    /// by the add and remove methods.
    /// </summary>
    private EventHandler<ItemEventArgs> m_nodeChanged;
    private IContainer components;
    private BindingSource bindingSource;
    private DataGridViewTextBoxColumn extraColumn1;
    private DataGridViewTextBoxColumn extraColumn2;
    private DataGridViewTextBoxColumn extraColumn3;
    private DataGridViewTextBoxColumn extraColumn4;
    private DataGridViewTextBoxColumn extraColumn5;
    private DataGridViewTextBoxColumn extraColumn6;
    private DataGridViewImageColumn extraImageColumn1;
    private DataGridViewTextBoxColumn extraColumn7;
    private DataGridViewTextBoxColumn extraColumn8;
    private DataGridViewTextBoxColumn extraColumn9;
    private DataGridViewTextBoxColumn extraColumn10;
    private DataGridViewTextBoxColumn extraColumn11;
    private DataGridViewTextBoxColumn extraColumn12;
    private ImageList treeImages;
    private DataGridViewTextBoxColumn extraColumn13;
    private DataGridViewTextBoxColumn extraColumn14;
    private DataGridViewTextBoxColumn extraColumn15;
    private DataGridViewTextBoxColumn extraColumn16;
    private DataGridViewTextBoxColumn extraColumn17;
    private ToolStripButton refreshButton;
    private Label treeCaptionLabel;
    private Panel contentPanel;
    private PropertyGrid propertyGrid;
    private ToolStripButton newProjectButton;
    private ToolStripButton closeProjectButton;
    private ToolStrip valuesToolStrip;
    private ToolStripButton readButton;
    private ToolStripButton writeButton;
    private ToolStripButton liveButton;
    private ToolStripButton callButton;
    private ToolStripButton parentButton;
    private ToolStripLabel pathLabel;
    private ToolStrip propertiesToolStrip;
    private ToolStripLabel projectNameLabel;
    private ToolStripLabel policyLabel;
    private ToolStripButton connectButton;
    private ToolStripButton disconnectButton;
    private ToolStripSeparator projectSeparator;
    protected TabControl mainTabs;
    protected ToolStrip mainToolStrip;
    protected ToolStripStatusLabel statusLabel;
    public SplitContainer mainSplit;
    protected TreeView nodeTree;
    protected TableLayoutPanel treePanel;
    private TabPage eventsPage;
    private TabPage projectPage;
    private TabPage valuesPage;
    protected TableLayoutPanel valuesPanel;
    protected TableLayoutPanel propertiesPanel;
    protected ToolStripButton saveButton;
    protected ToolStripButton openButton;
    protected EventLogView eventLog;
    protected ToolStripButton copyButton;
    private ToolStripButton copyIdsButton;
    private ToolStripSeparator valuesSeparator1;
    private ToolStripSeparator valuesSeparator2;
    private DataGridViewImageColumn extraImageColumn2;
    private DataGridViewTextBoxColumn extraColumn18;
    private DataGridViewTextBoxColumn extraColumn19;
    private DataGridViewTextBoxColumn extraColumn20;
    private DataGridViewTextBoxColumn extraColumn21;
    private DataGridViewTextBoxColumn extraColumn22;
    private PictureBox loadingPicture;
    private Panel valuesContainer;
    private SplitContainer valuesSplit;
    private FileViewerControl fileViewer;
    private HistoryView historyView;
    private System.Windows.Forms.Timer refreshTimer;
    private DoubleBufferedGrid valuesGrid;
    private DataGridViewImageColumn gridImageColumn;
    private DataGridViewTextBoxColumn gridColumn1;
    private DataGridViewTextBoxColumn gridColumn2;
    private DataGridViewTextBoxColumn gridColumn3;
    private DataGridViewTextBoxColumn gridColumn4;
    private DataGridViewTextBoxColumn gridColumn5;
    private DataGridViewTextBoxColumn gridColumn6;
    private DataGridViewTextBoxColumn gridColumn7;
    private DataGridViewTextBoxColumn gridColumn8;
    private DataGridViewTextBoxColumn gridColumn9;
    private DataGridViewTextBoxColumn gridColumn10;
    private ContextMenuStrip nodeMenu;
    private ToolStripMenuItem copyIdMenuItem;
    private ToolStripMenuItem copyValueMenuItem;
    private ToolStripSeparator menuSeparator;
    private ToolStripMenuItem copyCodeMenuItem;
    private ToolStripMenuItem exportMenuItem;
    private ToolStripButton convertButton;
    /// <summary>
    /// Guards m_refreshScheduled and m_changedSinceTick between session threads and the UI thread.
    /// </summary>
    private readonly object m_lock = new object();
    /// <summary>
    /// The property value the selected grid row showed before an edit, which OnPropertyValueChanged
    /// puts back when the user declines the change.
    /// </summary>
    private object m_shownValue;

    /// <summary>
    /// Builds the controls first, then hooks tree drawing, the event log's open requests and the
    /// grid selection tracking before any project can be added.
    /// </summary>
    public MainWindow(string fileName)
    {
        InitializeComponent();
        // Overrides the line color that InitializeComponent set.
        propertyGrid.LineColor = SystemColors.InactiveBorder;
        m_openClients = new Dictionary<WatchProject, WatchSession>();
        SetupTreeDrawing();
        eventLog.SubscribeOpenProject(new EventHandler<WatchProjectEventArgs>(OnOpenProject));
        // Mono's grid reports the new value as OldValue, so the value the row showed when selected
        // is kept for putting it back.
        propertyGrid.SelectedGridItemChanged += (sender, e) => m_shownValue = e.NewSelection?.Value;
        // Fetches a non-public view object from the PropertyGrid and two methods on it, by names
        // from the string table. Any failure is swallowed and leaves the fields null, which
        // OnFormLoad and ResetPropertyGridScroll check before use.
        try
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo getGridView = typeof(PropertyGrid).GetMethod(Strings.Get(796054848), flags);
            m_gridView = getGridView.Invoke(propertyGrid, null);
            m_scrollMethod = m_gridView.GetType().GetMethod(Strings.Get(796054886), flags);
            m_splitterMethod = m_gridView.GetType().GetMethod(Strings.Get(796054896), flags);
        }
        catch (Exception)
        {
        }
        if (fileName != null)
        {
            // A file name given at start is imported as a project list only after every handler
            // above is in place.
            ImportProjects(fileName);
        }
    }

    /// <summary>
    /// Adds a handler without a lock. It combines against a snapshot and retries with
    /// CompareExchange until no other thread has swapped the delegate in between, so two concurrent
    /// adds cannot lose one another.
    /// </summary>
    protected void AddNodeChangedHandler(EventHandler<ItemEventArgs> handler)
    {
        EventHandler<ItemEventArgs> current = m_nodeChanged;
        EventHandler<ItemEventArgs> expected;
        do
        {
            expected = current;
            EventHandler<ItemEventArgs> updated = (EventHandler<ItemEventArgs>)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref m_nodeChanged, updated, expected);
        }
        while (current != expected);
    }

    /// <summary>
    /// Mirror of AddNodeChangedHandler using Delegate.Remove. Removing a handler that is not
    /// present leaves the delegate unchanged, so the exchange succeeds and the loop ends after one
    /// pass.
    /// </summary>
    protected void RemoveNodeChangedHandler(EventHandler<ItemEventArgs> handler)
    {
        EventHandler<ItemEventArgs> current = m_nodeChanged;
        EventHandler<ItemEventArgs> expected;
        do
        {
            expected = current;
            EventHandler<ItemEventArgs> updated = (EventHandler<ItemEventArgs>)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref m_nodeChanged, updated, expected);
        }
        while (current != expected);
    }

    /// <summary>
    /// FillTreeNode raises this once per new tree node. A handler may mark the args handled, which
    /// checks that tree node.
    /// </summary>
    protected void OnNodeChanged(ItemEventArgs e)
    {
        m_nodeChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Disconnects each session that exists. Projects that were never connected have a null entry
    /// and are skipped.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        foreach (WatchSession session in m_openClients.Values)
        {
            if (session != null)
            {
                session.Disconnect();
            }
        }
    }

    /// <summary>
    /// Shows a status message, then wraps the client's data type system in a TypeSystemExport named
    /// after the server. With includeNodes, the type items the client lists are gathered as well,
    /// which file export uses. The clipboard code paths pass false and get the type system only.
    /// </summary>
    private TypeSystemExport CreateExport(OpcClient client, bool includeNodes)
    {
        statusLabel.Text = Strings.Get(796054941);
        string name = client.UsedEndpoint.Server.Name.Value;
        if (includeNodes)
        {
            TypeSystemExport.TypeItem[] items = TypeSystemExport.TypeItem.GetAll(client).ToArray();
            return new TypeSystemExport(name, NodeSetSource.ClientServer, client.GetDataTypeSystem(), items);
        }
        return new TypeSystemExport(name, NodeSetSource.ClientServer, client.GetDataTypeSystem());
    }

    /// <summary>
    /// Same as the client overload but for a loaded node set. It always gathers the node set's type
    /// items and names the export after the node set.
    /// </summary>
    private TypeSystemExport CreateExport(OpcNodeSet nodeSet)
    {
        statusLabel.Text = Strings.Get(796054941);
        TypeSystemExport.TypeItem[] items = TypeSystemExport.TypeItem.GetAll(nodeSet).ToArray();
        return new TypeSystemExport(nodeSet.Name, NodeSetSource.OpcNodeSet, nodeSet.GetDataTypeSystem(), items);
    }

    /// <summary>
    /// Finds the data type to generate code for. A variable contributes its DataType, a type node
    /// counts only when its category is DataType, and anything else ends with a status message. The
    /// type is then looked up in the live client's data type system by node id, and the generated
    /// text goes to the clipboard or the status line says why not.
    /// </summary>
    private void CopyDataType(WatchProject project, FileNodeViewModel node)
    {
        OpcTypeNodeInfo dataType = null;
        OpcVariableNodeInfo variable = node.Node as OpcVariableNodeInfo;
        if (variable != null)
        {
            dataType = variable.DataType;
        }
        else
        {
            OpcTypeNodeInfo typeNode = node.Node as OpcTypeNodeInfo;
            if (typeNode != null && typeNode.Category == OpcNodeCategory.DataType)
            {
                dataType = typeNode;
            }
        }
        if (dataType == null)
        {
            statusLabel.Text = Strings.Get(796054967);
            return;
        }
        WatchSession session;
        // Exceptions from GetClient and GetType lie outside the inner try and propagate to
        // OnCopyCodeClick, which shows them in a message box.
        if (m_openClients.TryGetValue(project, out session))
        {
            OpcClient client = session.GetClient();
            // GetType returns null when the server's type system does not describe this data type,
            // which stops here with a status message.
            OpcDataTypeInfo type = client.GetDataTypeSystem().GetType(dataType.NodeId);
            if (type == null)
            {
                statusLabel.Text = Strings.Get(796054995);
                return;
            }
            try
            {
                string text = CreateExport(client, false).GenerateForDataType(type);
                // A null result means the generator produced no code for this type, so the status
                // line names the type and the clipboard is left alone.
                if (text == null)
                {
                    statusLabel.Text = Strings.Get(796054022) + type.Name.Value + Strings.Get(796054046);
                }
                else
                {
                    Clipboard.SetText(text);
                    statusLabel.Text = Strings.Get(796054108) + type.Name.Value + Strings.Get(796054115);
                }
            }
            catch (Exception ex)
            {
                statusLabel.Text = Strings.Get(796054156) + ex.Message;
            }
        }
        else
        {
            statusLabel.Text = Strings.Get(796054184);
        }
    }

    /// <summary>
    /// Accepts only type nodes of category ObjectType and generates code for them through an export
    /// built from the project's live client. Success puts the text on the clipboard, and the status
    /// line names the type whether or not code came back.
    /// </summary>
    private void CopyObjectType(WatchProject project, FileNodeViewModel node)
    {
        OpcTypeNodeInfo objectType = null;
        OpcTypeNodeInfo typeNode = node.Node as OpcTypeNodeInfo;
        if (typeNode != null && typeNode.Category == OpcNodeCategory.ObjectType)
        {
            objectType = typeNode;
        }
        if (objectType == null)
        {
            statusLabel.Text = Strings.Get(796054228);
            return;
        }
        WatchSession session;
        if (m_openClients.TryGetValue(project, out session))
        {
            OpcClient client = session.GetClient();
            try
            {
                string text = CreateExport(client, false).GenerateForObjectType(objectType);
                if (text == null)
                {
                    statusLabel.Text = Strings.Get(796054022) + objectType.Name.Value + Strings.Get(796054286);
                }
                else
                {
                    Clipboard.SetText(text);
                    statusLabel.Text = Strings.Get(796054324) + objectType.Name.Value + Strings.Get(796054115);
                }
            }
            catch (Exception ex)
            {
                statusLabel.Text = Strings.Get(796054361) + ex.Message;
            }
        }
        else
        {
            statusLabel.Text = Strings.Get(796054387);
        }
    }

    /// <summary>
    /// Generates code for a method node, passing the parent tree item's node along with the method.
    /// The result goes to the clipboard, and failures end as status text.
    /// </summary>
    private void CopyMethod(WatchProject project, FileNodeViewModel node)
    {
        OpcMethodNodeInfo method = node.Node as OpcMethodNodeInfo;
        if (method == null)
        {
            statusLabel.Text = Strings.Get(796054461);
            return;
        }
        WatchSession session;
        if (m_openClients.TryGetValue(project, out session))
        {
            OpcClient client = session.GetClient();
            try
            {
                string text = CreateExport(client, false).GenerateForMethod(node.Parent.Node, method);
                if (text == null)
                {
                    statusLabel.Text = Strings.Get(796054022) + method.Name.Value + Strings.Get(796054491);
                }
                else
                {
                    Clipboard.SetText(text);
                    statusLabel.Text = Strings.Get(796053535) + method.Name.Value + Strings.Get(796054115);
                }
            }
            catch (Exception ex)
            {
                statusLabel.Text = Strings.Get(796053540) + ex.Message;
            }
        }
        else
        {
            statusLabel.Text = Strings.Get(796053570);
        }
    }

    /// <summary>
    /// Exports the connected project's full type system to a file whose extension picks the format.
    /// The node set extension gives SaveAsOpcNodeSet and the spreadsheet extension gives
    /// SaveAsSpreadsheet. A name ending in neither writes nothing and leaves the status at the
    /// saving message. A project without an entry in m_openClients returns before any dialog opens.
    /// </summary>
    private void ExportToFile(WatchProject project)
    {
        WatchSession session;
        if (!m_openClients.TryGetValue(project, out session))
        {
            return;
        }
        OpcClient client = session.GetClient();
        using (SaveFileDialog saveFileDialog = new SaveFileDialog())
        {
            saveFileDialog.Title = Strings.Get(796053616);
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.AddExtension = true;
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.DefaultExt = Strings.Get(796056407);
            saveFileDialog.ValidateNames = true;
            saveFileDialog.Filter = Strings.Get(796053659);
            saveFileDialog.FilterIndex = 0;
            saveFileDialog.FileName = TypeSystemExport.GetOpcNodeSetName(client);
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            string fileName = saveFileDialog.FileName;
            statusLabel.Text = Strings.Get(796053714) + fileName + Strings.Get(796053729);
            // Refreshing the status strip paints the message now, since the export that follows
            // runs on the UI thread and would hold back the repaint until it finished.
            statusLabel.Owner.Refresh();
            try
            {
                // includeNodes is true here, unlike the clipboard paths, so the file gets the type
                // items as well as the type system.
                TypeSystemExport export = CreateExport(client, true);
                if (fileName.EndsWith(Strings.Get(796056407), StringComparison.OrdinalIgnoreCase))
                {
                    export.SaveAsOpcNodeSet(saveFileDialog.FileName);
                    statusLabel.Text = Strings.Get(796053748) + fileName + Strings.Get(796053780);
                }
                else if (fileName.EndsWith(Strings.Get(796053805), StringComparison.OrdinalIgnoreCase))
                {
                    export.SaveAsSpreadsheet(saveFileDialog.FileName);
                    statusLabel.Text = Strings.Get(796053795) + fileName + Strings.Get(796053780);
                }
            }
            catch
            {
                // Sets a failure status and rethrows, so OnExportClick shows the error in a
                // message box.
                statusLabel.Text = Strings.Get(796053831);
                throw;
            }
        }
    }

    private void OnAboutClick(object sender, EventArgs e)
    {
        AboutDialogs.ShowAbout(null, Text, Icon, AboutOptions.None, null, null);
    }

    private void OnNewProjectClick(object sender, EventArgs e)
    {
        // Adds a default WatchProject, unconnected, with its own tree node.
        AddProject(new WatchProject());
    }

    /// <summary>
    /// Runs on every check change of the live button, so it both starts and stops live mode. Read
    /// and write are disabled while live, the button image swaps, and the current session is
    /// switched with SetActive. When the selected tree node holds a browse item, the main parts are
    /// disabled and a LiveUpdateWorker thread starts for that item with the new checked state.
    /// </summary>
    private void OnLiveCheckedChanged(object sender, EventArgs e)
    {
        LiveUpdateWorker liveWorker = new LiveUpdateWorker();
        liveWorker.owner = this;
        readButton.Enabled = !liveButton.Checked;
        writeButton.Enabled = !liveButton.Checked;
        if (liveButton.Checked)
        {
            liveButton.Image = (Image)Icons.TrafficRed();
        }
        else
        {
            liveButton.Image = (Image)Icons.TrafficGreen();
        }
        // SetActive is skipped when the current project has no session yet.
        if (m_openClient.Value != null)
        {
            m_openClient.Value.SetActive(liveButton.Checked);
        }
        liveWorker.node = nodeTree.SelectedNode.Tag as FileNodeViewModel;
        if (liveWorker.node != null)
        {
            mainTabs.Enabled = false;
            mainToolStrip.Enabled = false;
            treePanel.Enabled = false;
            liveWorker.liveUpdate = liveButton.Checked;
            liveWorker.thread = null;
            liveWorker.thread = new Thread(new ThreadStart(liveWorker.RunLiveUpdate));
            liveWorker.thread.Start();
        }
    }

    /// <summary>
    /// The event log view raises this with a project to open, and that project is added like a new
    /// one.
    /// </summary>
    private void OnOpenProject(object sender, WatchProjectEventArgs e)
    {
        AddProject(e.Project());
    }

    /// <summary>
    /// Connects the current project. Connection errors are shown with disconnectAfter true.
    /// </summary>
    private void OnConnectClick(object sender, EventArgs e)
    {
        try
        {
            Connect(m_openClient.Key);
        }
        catch (Exception ex)
        {
            ShowError(ex, true);
        }
    }

    /// <summary>
    /// Calls the selected method node through the current session and shows its outputs. For
    /// example, with two results each line starts with an index prefix from the string table
    /// formatted with i and ends with a line break. A single result is shown bare, without prefix
    /// or break. Null or empty results give a message box instead of the dialog.
    /// </summary>
    private void OnCallClick(object sender, EventArgs e)
    {
        try
        {
            FileNodeViewModel node = (FileNodeViewModel)nodeTree.SelectedNode.Tag;
            object[] results = m_openClient.Value.CallMethod(node);
            if (results != null && results.Length != 0)
            {
                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 0; i < results.Length; i++)
                {
                    object value = results[i];
                    if (results.Length > 1)
                    {
                        stringBuilder.AppendFormat(Strings.Get(796053863), i);
                    }
                    stringBuilder.Append(FileNodeViewModel.FormatValue(value));
                    if (results.Length > 1)
                    {
                        stringBuilder.AppendLine();
                    }
                }
                using Form form = new Form
                {
                    StartPosition = FormStartPosition.CenterParent
                };
                form.Text = Strings.Get(796053880) + node.Name;
                form.Size = new Size(450, 300);
                // The text box is attached through its Parent property, so the discarded reference
                // is enough: the form shows it and disposes it with itself.
                _ = new TextBox
                {
                    ReadOnly = true,
                    Multiline = true,
                    ScrollBars = ScrollBars.Vertical,
                    Parent = form,
                    Dock = DockStyle.Fill,
                    Text = stringBuilder.ToString()
                };
                form.ShowDialog(this);
            }
            else
            {
                MessageBox.Show(this, Strings.Get(796053894), node.Name, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        catch (Exception ex)
        {
            ShowError(ex, false);
        }
    }

    /// <summary>
    /// Only starts the disconnect. The session's disconnecting and disconnected events then update
    /// the UI.
    /// </summary>
    private void OnDisconnectClick(object sender, EventArgs e)
    {
        m_openClient.Value.Disconnect();
    }

    /// <summary>
    /// Moves the selection one level up. A project node has no parent, so nothing happens there.
    /// Setting SelectedNode raises AfterSelect, which reloads the grid.
    /// </summary>
    private void OnParentClick(object sender, EventArgs e)
    {
        if (nodeTree.SelectedNode.Parent != null)
        {
            nodeTree.SelectedNode = nodeTree.SelectedNode.Parent;
        }
    }

    /// <summary>
    /// Uses the tuple that OnTreeNodeMouseClick stored in the menu tag. Method nodes are tested by
    /// type first, then object types, then variables and data types; other categories do nothing.
    /// Any exception from the copy helpers ends in a message box.
    /// </summary>
    private void OnCopyCodeClick(object sender, EventArgs e)
    {
        if (nodeMenu.Tag is ValueTuple<WatchProject, FileNodeViewModel> target)
        {
            OpcNodeInfo node = target.Item2.Node;
            try
            {
                OpcNodeCategory category = node.Category;
                if (node is OpcMethodNodeInfo)
                {
                    CopyMethod(target.Item1, target.Item2);
                }
                else if (category == OpcNodeCategory.ObjectType)
                {
                    CopyObjectType(target.Item1, target.Item2);
                }
                else if (category == OpcNodeCategory.Variable || category == OpcNodeCategory.DataType)
                {
                    CopyDataType(target.Item1, target.Item2);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Strings.Get(796053904) + ex.Message, Strings.Get(796053961), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }
    }

    /// <summary>
    /// The menu tag is a WatchProject only when the right click was on a project node, and the item
    /// is enabled only for a connected one. Errors from ExportToFile, including its rethrown one,
    /// end in a message box.
    /// </summary>
    private void OnExportClick(object sender, EventArgs e)
    {
        WatchProject watchProject = nodeMenu.Tag as WatchProject;
        if (watchProject == null)
        {
            return;
        }
        try
        {
            ExportToFile(watchProject);
        }
        catch (Exception ex)
        {
            MessageBox.Show(string.Concat(Strings.Get(796053969), ex.Message), Strings.Get(796061192), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
    }

    /// <summary>
    /// Converts a node set file into a node set or spreadsheet export without any server
    /// connection. The suggested output name is the input file's base name plus a suffix from the
    /// string table, and the extension chosen picks the format as in ExportToFile. Errors are
    /// reported in the status line only and are not rethrown.
    /// </summary>
    private void OnConvertNodeSetClick(object sender, EventArgs e)
    {
        string nodeSetName;
        OpcNodeSet opcNodeSet;
        if (!OpenNodeSet(out nodeSetName, out opcNodeSet))
        {
            return;
        }
        using (SaveFileDialog saveFileDialog = new SaveFileDialog())
        {
            saveFileDialog.Title = Strings.Get(796053616);
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.AddExtension = true;
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.DefaultExt = Strings.Get(796056407);
            saveFileDialog.ValidateNames = true;
            saveFileDialog.Filter = Strings.Get(796053659);
            saveFileDialog.FilterIndex = 0;
            saveFileDialog.FileName = nodeSetName + Strings.Get(796061205);
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            string fileName = saveFileDialog.FileName;
            statusLabel.Text = Strings.Get(796053714) + fileName + Strings.Get(796053729);
            statusLabel.Owner.Refresh();
            try
            {
                TypeSystemExport export = CreateExport(opcNodeSet);
                if (fileName.EndsWith(Strings.Get(796056407), StringComparison.OrdinalIgnoreCase))
                {
                    export.SaveAsOpcNodeSet(saveFileDialog.FileName);
                    statusLabel.Text = Strings.Get(796053748) + fileName + Strings.Get(796053780);
                }
                else if (fileName.EndsWith(Strings.Get(796053805), StringComparison.OrdinalIgnoreCase))
                {
                    export.SaveAsSpreadsheet(saveFileDialog.FileName);
                    statusLabel.Text = Strings.Get(796053795) + fileName + Strings.Get(796053780);
                }
            }
            catch (Exception ex)
            {
                statusLabel.Text = Strings.Get(796061225) + ex.Message + Strings.Get(796061255);
            }
        }
    }

    /// <summary>
    /// Asks for a node set file and loads it. It returns true only when a file was chosen, loaded
    /// without error and has a data type system. On cancel, a load failure or a missing type
    /// system, nodeSet ends null and the status line says why. nodeSetName is set as soon as a file
    /// is chosen, even if loading then fails.
    /// </summary>
    private bool OpenNodeSet(out string nodeSetName, out OpcNodeSet nodeSet)
    {
        nodeSetName = null;
        nodeSet = null;
        using (OpenFileDialog openFileDialog = new OpenFileDialog())
        {
            openFileDialog.AddExtension = true;
            openFileDialog.AutoUpgradeEnabled = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.DefaultExt = Strings.Get(796061279);
            openFileDialog.Filter = Strings.Get(796061266);
            openFileDialog.Title = Strings.Get(796061297);
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                string fileName = openFileDialog.FileName;
                nodeSetName = Path.GetFileNameWithoutExtension(fileName);
                statusLabel.Text = Strings.Get(796061340) + fileName + Strings.Get(796053729);
                statusLabel.Owner.Refresh();
                try
                {
                    nodeSet = OpcNodeSet.Load(fileName);
                    statusLabel.Text = Strings.Get(796061356) + nodeSetName + Strings.Get(796061372);
                    // A node set without a data type system is rejected here, since CreateExport
                    // builds the export from it.
                    if (nodeSet.GetDataTypeSystem() == null)
                    {
                        statusLabel.Text = Strings.Get(796054022) + nodeSetName + Strings.Get(796061388);
                        nodeSet = null;
                    }
                }
                catch (Exception ex)
                {
                    statusLabel.Text = Strings.Get(796061416) + ex.Message + Strings.Get(796061255);
                    nodeSet = null;
                }
            }
        }
        return nodeSet != null;
    }

    /// <summary>
    /// Once the form has loaded, sets the property grid's splitter through the reflected method
    /// with 205. Any failure is ignored, so the default split stays.
    /// </summary>
    private void OnFormLoad(object sender, EventArgs e)
    {
        try
        {
            if (m_splitterMethod != null)
            {
                m_splitterMethod.Invoke(m_gridView, new object[] { 205 });
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Session events come from the session's threads, so each of these handlers only posts the UI
    /// update with BeginInvoke and returns.
    /// </summary>
    private void OnSessionConnecting(object sender, EventArgs e)
    {
        BeginInvoke(new Action(ApplyConnecting));
    }

    /// <summary>
    /// The pair comes from SessionHandlers, which captured it at Connect time. The posted state
    /// therefore carries the session that raised the event even if another project is current by
    /// now.
    /// </summary>
    private void OnSessionReady(object sender, EventArgs e, KeyValuePair<WatchProject, WatchSession> session)
    {
        SessionConnectedState state = new SessionConnectedState();
        state.owner = this;
        state.session = session;
        BeginInvoke(new Action(state.Apply));
    }

    private void OnSessionDisconnecting(object sender, EventArgs e)
    {
        BeginInvoke(new Action(ApplyDisconnecting));
    }

    /// <summary>
    /// As in OnSessionReady, the pair captured at Connect time is passed on to the posted state.
    /// </summary>
    private void OnSessionClosed(object sender, EventArgs e, KeyValuePair<WatchProject, WatchSession> session)
    {
        SessionDisconnectState state = new SessionDisconnectState();
        state.owner = this;
        state.session = session;
        BeginInvoke(new Action(state.Apply));
    }

    /// <summary>
    /// ShowError marshals to the UI thread itself. It gets disconnectAfter false, so a session
    /// error alone does not disconnect.
    /// </summary>
    private void OnSessionError(object sender, System.IO.ErrorEventArgs e)
    {
        ShowError(e.GetException(), false);
    }

    /// <summary>
    /// Called from session threads, so the flag pair is guarded by m_lock. Only the first change in
    /// a burst schedules the refresh timer through BeginInvoke; later changes only set
    /// m_changedSinceTick, so many item updates collapse into one grid repaint per timer tick.
    /// </summary>
    private void OnItemsChanged(object sender, ItemsEventArgs e)
    {
        lock (m_lock)
        {
            if (m_refreshScheduled)
            {
                m_changedSinceTick = true;
                return;
            }
            m_refreshScheduled = true;
            // BeginInvoke returns at once, so the lock is held only briefly, and the timer is
            // switched on by the UI thread that owns it.
            BeginInvoke(new Action(StartRefreshTimer));
        }
    }

    /// <summary>
    /// Repaints on each tick and decides whether to go on. For example, if three changes arrive
    /// before a tick, the first sets m_refreshScheduled and the other two set m_changedSinceTick.
    /// Tick one repaints, sees the flag, clears it and keeps the timer. Tick two repaints, finds no
    /// change, stops the timer and clears m_refreshScheduled, so the next change starts a new
    /// burst. The interval is never set, so the Windows Forms default of 100 ms applies.
    /// </summary>
    private void OnRefreshTimerTick(object sender, EventArgs e)
    {
        // The repaint happens before the lock is taken, so painting does not hold up session
        // threads waiting in OnItemsChanged.
        valuesGrid.Refresh();
        lock (m_lock)
        {
            if (m_changedSinceTick)
            {
                m_changedSinceTick = false;
                return;
            }
            m_refreshScheduled = false;
            refreshTimer.Enabled = false;
        }
    }

    /// <summary>
    /// Row index -1 is the column header and is ignored. Otherwise the row's item is searched in
    /// the loaded tree by node id and selected, and AfterSelect then shows it in the grid.
    /// </summary>
    private void OnGridCellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
        if (e.RowIndex != -1)
        {
            FileNodeViewModel browseNode = (FileNodeViewModel)valuesGrid.Rows[e.RowIndex].DataBoundItem;
            SelectTreeNode(nodeTree.Nodes, browseNode);
        }
    }

    private void OnGridCellFocusChanged(object sender, DataGridViewCellEventArgs e)
    {
    }

    /// <summary>
    /// Uses the same extension and filter as OnSaveClick, and the chosen file is imported as a
    /// project list.
    /// </summary>
    private void OnOpenClick(object sender, EventArgs e)
    {
        using OpenFileDialog openFileDialog = new OpenFileDialog();
        openFileDialog.AddExtension = true;
        openFileDialog.AutoUpgradeEnabled = true;
        openFileDialog.CheckFileExists = true;
        openFileDialog.DefaultExt = Strings.Get(796061448);
        openFileDialog.Filter = Strings.Get(796061469);
        openFileDialog.Title = Strings.Get(796061488);
        if (openFileDialog.ShowDialog() == DialogResult.OK)
        {
            ImportProjects(openFileDialog.FileName);
        }
    }

    /// <summary>
    /// Deserializes the whole file into a list before adding any project, so a file that does not
    /// parse adds nothing. Each project read is then added as a new, unconnected tree entry. Any
    /// failure is shown without disconnecting.
    /// </summary>
    private void ImportProjects(string fileName)
    {
        try
        {
            List<WatchProject> projects;
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<WatchProject>), new Type[]
            {
                typeof(WatchProject)
            });
            using (XmlReader reader = XDocument.Load(fileName).CreateReader())
            {
                projects = (List<WatchProject>)xmlSerializer.Deserialize(reader);
            }
            foreach (WatchProject item in projects)
            {
                AddProject(item);
            }
        }
        catch (Exception ex)
        {
            ShowError(ex, false);
        }
    }

    /// <summary>
    /// Closes the current project. A connected or reconnected session is disconnected first, then
    /// the project leaves both m_openClients and the tree. When none remain, the close and connect
    /// buttons, the property grid and the labels are reset, since no project is left to fill them.
    /// </summary>
    private void OnCloseProjectClick(object sender, EventArgs e)
    {
        if (m_openClient.Value != null && m_openClient.Value.GetClient() != null)
        {
            if (m_openClient.Value.GetClient().State == OpcClientState.Connected || m_openClient.Value.GetClient().State == OpcClientState.Reconnected)
            {
                m_openClient.Value.Disconnect();
            }
        }
        m_openClients.Remove(m_openClient.Key);
        nodeTree.Nodes.Remove(FindProjectNode(m_openClient));
        if (m_openClients.Count == 0)
        {
            closeProjectButton.Enabled = false;
            connectButton.Enabled = false;
            propertyGrid.SelectedObject = null;
            projectNameLabel.Text = Strings.Get(796061535);
            policyLabel.Text = string.Empty;
        }
    }

    /// <summary>
    /// Refreshes each session whose client is connected or reconnected, each on its own worker
    /// thread through RefreshSession. Projects without a live session are skipped.
    /// </summary>
    private void OnRefreshClick(object sender, EventArgs e)
    {
        foreach (KeyValuePair<WatchProject, WatchSession> item in m_openClients)
        {
            if (item.Value == null)
            {
                continue;
            }
            if (item.Value.GetClient() != null)
            {
                if (item.Value.GetClient().State == OpcClientState.Connected || item.Value.GetClient().State == OpcClientState.Reconnected)
                {
                    RefreshSession(item);
                }
            }
        }
    }

    /// <summary>
    /// Reads under the session sync root so no background browse or subscribe runs at the same
    /// time. The grid is bound either to a list or to a single node, and both cases are handled.
    /// Redraw is held off until all values are in, and turned on again after an error too.
    /// </summary>
    private void OnReadClick(object sender, EventArgs e)
    {
        ControlExtensions.SuspendRedraw(valuesGrid);
        try
        {
            lock (m_openClient.Value.GetSyncRoot())
            {
                if (bindingSource.DataSource is BindingList<FileNodeViewModel>)
                {
                    m_openClient.Value.ReadItems((IEnumerable<FileNodeViewModel>)(BindingList<FileNodeViewModel>)bindingSource.DataSource);
                }
                else
                {
                    m_openClient.Value.ReadItems(new FileNodeViewModel[] { (FileNodeViewModel)bindingSource.DataSource });
                }
            }
            valuesGrid.Refresh();
        }
        catch (Exception ex)
        {
            ShowError(ex, false);
        }
        finally
        {
            ControlExtensions.ResumeRedraw(valuesGrid);
        }
    }

    /// <summary>
    /// Writes the keys of m_openClients as a List&lt;WatchProject&gt; in the same serializer shape
    /// that ImportProjects reads, so a saved file loads back. Sessions are not saved, so every
    /// project comes back unconnected.
    /// </summary>
    private void OnSaveClick(object sender, EventArgs e)
    {
        try
        {
            using SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.AddExtension = true;
            saveFileDialog.AutoUpgradeEnabled = true;
            saveFileDialog.DefaultExt = Strings.Get(796061448);
            saveFileDialog.FileName = Strings.Get(796061538);
            saveFileDialog.Filter = Strings.Get(796061469);
            saveFileDialog.OverwritePrompt = true;
            saveFileDialog.Title = Strings.Get(796061552);
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The XML is built in an XDocument first and saved only after serialization has
                // finished, so a serializer error leaves no partial file behind.
                XDocument xDocument = new XDocument();
                List<WatchProject> projects = new List<WatchProject>();
                foreach (KeyValuePair<WatchProject, WatchSession> item in m_openClients)
                {
                    projects.Add(item.Key);
                }
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<WatchProject>), new Type[]
                {
                    typeof(WatchProject)
                });
                using (XmlWriter writer = xDocument.CreateWriter())
                {
                    xmlSerializer.Serialize(writer, projects);
                }
                xDocument.Save(saveFileDialog.FileName);
            }
        }
        catch (Exception ex)
        {
            ShowError(ex, false);
        }
    }

    /// <summary>
    /// Edits to a project whose client is not disconnected ask for confirmation first. Declining
    /// puts m_shownValue back on the first property carrying the edited row's label in the project,
    /// its UserIdentity, its CertificateStores and its Policy. Accepting disconnects, and the next
    /// Connect builds a new client from the changed project. In either case, the labels and the
    /// project's tree node text are then refreshed from the project.
    /// </summary>
    private void OnPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
    {
        // The default OpcClientState value is treated like Disconnected, and no question is asked.
        if (m_openClient.Value != null && m_openClient.Value.GetClient() != null && m_openClient.Value.GetClient().State != OpcClientState.Disconnected && m_openClient.Value.GetClient().State != default(OpcClientState))
        {
            if (MessageBox.Show(Strings.Get(796061599), Strings.Get(796060703), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
            {
                foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(propertyGrid.SelectedObject))
                {
                    if (propertyDescriptor.DisplayName == e.ChangedItem.Label)
                    {
                        propertyDescriptor.SetValue(propertyGrid.SelectedObject, m_shownValue);
                        break;
                    }
                }
                foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(typeof(UserIdentity)))
                {
                    if (propertyDescriptor.DisplayName == e.ChangedItem.Label)
                    {
                        propertyDescriptor.SetValue(((WatchProject)propertyGrid.SelectedObject).UserIdentity, m_shownValue);
                        break;
                    }
                }
                foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(typeof(CertificateStores)))
                {
                    if (propertyDescriptor.DisplayName == e.ChangedItem.Label)
                    {
                        propertyDescriptor.SetValue(((WatchProject)propertyGrid.SelectedObject).CertificateStores, m_shownValue);
                        break;
                    }
                }
                foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(typeof(SecurityPolicy)))
                {
                    if (propertyDescriptor.DisplayName == e.ChangedItem.Label)
                    {
                        propertyDescriptor.SetValue(((WatchProject)propertyGrid.SelectedObject).Policy, m_shownValue);
                        break;
                    }
                }
                propertyGrid.Refresh();
            }
            else
            {
                m_openClient.Value.Disconnect();
            }
        }
        // The question box reloads the grid, which selects its default row again without the event.
        m_shownValue = propertyGrid.SelectedGridItem?.Value;
        projectNameLabel.Text = ((WatchProject)propertyGrid.SelectedObject).ToString();
        policyLabel.Text = ((WatchProject)propertyGrid.SelectedObject).GetPolicyString();
        // FindProjectNode compares only the key, so a null session in the pair is enough.
        TreeNode treeNode = FindProjectNode(new KeyValuePair<WatchProject, WatchSession>((WatchProject)propertyGrid.SelectedObject, null));
        if (treeNode != null)
        {
            treeNode.Text = ((WatchProject)propertyGrid.SelectedObject).ToString();
        }
    }

    /// <summary>
    /// Loads the tree lazily. A browse item does work only on its first expand: an item whose
    /// children were never browsed gets an ExpandWorker thread, and one browsed earlier gets its
    /// cached children as tree nodes at once. For a project node without a live session, the click
    /// connects instead and the expand is cancelled, since there are no children to show yet.
    /// </summary>
    private void OnTreeBeforeExpand(object sender, TreeViewCancelEventArgs e)
    {
        ExpandWorker expand = new ExpandWorker();
        expand.owner = this;
        expand.eventArgs = e;
        expand.node = expand.eventArgs.Node.Tag as FileNodeViewModel;
        if (expand.node != null)
        {
            if (!expand.node.TreeViewItemsAlreadyAdded)
            {
                // The flag is set before the thread starts, so a second expand while browsing does
                // not start another worker.
                expand.node.TreeViewItemsAlreadyAdded = true;
                if (!expand.node.NodesAlreadyBrowsed)
                {
                    expand.session = GetSession(expand.eventArgs.Node);
                    expand.worker = null;
                    expand.worker = new Thread(new ThreadStart(expand.RunExpand));
                    expand.worker.Start();
                    return;
                }
                FillTreeNode(expand.eventArgs.Node, expand.node.Children);
            }
        }
        else
        {
            WatchProject watchProject = expand.eventArgs.Node.Tag as WatchProject;
            if (watchProject != null)
            {
                // Each project tree node was added through AddProject, so the indexer finds its
                // entry, though the value may still be null.
                WatchSession session = m_openClients[watchProject];
                if (session == null || session.GetClient() == null || session.GetClient().State == OpcClientState.Disconnected || session.GetClient().State == default(OpcClientState))
                {
                    nodeTree.SelectedNode = expand.eventArgs.Node;
                    try
                    {
                        Connect(watchProject);
                    }
                    catch (Exception ex)
                    {
                        ShowError(ex, true);
                    }
                    expand.eventArgs.Cancel = true;
                }
            }
        }
    }

    /// <summary>
    /// Runs on every selection change. It resets the connect buttons, makes the node's root project
    /// current and updates the connection state, then prepares the values tab. Browse items whose
    /// children and attributes are loaded are shown at once, and others are loaded by a
    /// BrowseWorker. Project nodes show the server's root items when connected, or the project page
    /// when not. Finally, the property grid shows the current project.
    /// </summary>
    private void OnTreeAfterSelect(object sender, TreeViewEventArgs e)
    {
        NodeSelectState state = new NodeSelectState();
        state.owner = this;
        state.eventArgs = e;
        state.tree = sender as TreeView;
        if (state.eventArgs.Node == null)
        {
            return;
        }
        disconnectButton.Enabled = false;
        disconnectButton.Visible = false;
        connectButton.Visible = true;
        // Keeps the selected image equal to the normal image, so selecting a node does not swap
        // its icon.
        state.eventArgs.Node.SelectedImageIndex = state.eventArgs.Node.ImageIndex;
        if (state.eventArgs.Node.Tag == null)
        {
            return;
        }
        if (SelectProject(state.eventArgs.Node))
        {
            UpdateConnectionState();
        }
        state.node = state.eventArgs.Node.Tag as FileNodeViewModel;
        if (state.node != null)
        {
            valuesSeparator1.Visible = true;
            copyIdsButton.Visible = true;
            valuesSeparator2.Visible = true;
            if (state.node.Category == WatchNodeCategory.Method)
            {
                readButton.Visible = false;
                writeButton.Visible = false;
                liveButton.Visible = false;
                callButton.Visible = true;
            }
            else
            {
                readButton.Visible = true;
                writeButton.Visible = true;
                liveButton.Visible = true;
                callButton.Visible = false;
            }
            // The item is shown without a worker only when browsing and attribute reading are both
            // done and no child matches the cached node filter. Otherwise a browse runs again,
            // even for items seen before.
            if (state.node.NodesAlreadyBrowsed && state.node.NodeAttributesAlreadyRead
                && !state.node.Children.Any(CachedDelegates.NodeFilter ?? (CachedDelegates.NodeFilter = new Func<FileNodeViewModel, bool>(CachedDelegates.Instance.FilterNode))))
            {
                state.ShowSelectedNode();
            }
            else
            {
                BrowseWorker browse = new BrowseWorker();
                browse.selectState = state;
                // BeginLoading clears the grid and shows the loading picture before the thread
                // starts, so no old rows stay visible while it runs.
                BeginLoading();
                browse.session = GetSession(browse.selectState.eventArgs.Node);
                browse.worker = null;
                browse.worker = new Thread(new ThreadStart(browse.RunBrowse));
                browse.worker.Start();
            }
        }
        else if (state.eventArgs.Node.Tag is WatchProject)
        {
            if (m_openClient.Value != null && m_openClient.Value.GetClient() != null
                && (m_openClient.Value.GetClient().State == OpcClientState.Connected || m_openClient.Value.GetClient().State == OpcClientState.Reconnected))
            {
                liveButton.Visible = true;
                writeButton.Visible = true;
                readButton.Visible = true;
                callButton.Visible = false;
                valuesSeparator1.Visible = true;
                copyIdsButton.Visible = true;
                valuesSeparator2.Visible = true;
                valuesSplit.Panel2Collapsed = true;
                fileViewer.Visible = false;
                fileViewer.Dock = DockStyle.None;
                historyView.Visible = false;
                historyView.Dock = DockStyle.None;
                BeginLoading();
                // A holder item with no node of its own carries the root items as children, so
                // ShowNode binds them as a list of rows.
                FileNodeViewModel rootHolder = new FileNodeViewModel();
                rootHolder.Children.AddRange(m_openClient.Value.GetRootItems());
                if (rootHolder.Children.Count != 0)
                {
                    ShowNode(m_openClient.Value, rootHolder);
                }
            }
            else
            {
                // Without a live session, the value buttons are hidden, the grid is emptied and
                // the project page is shown, since there is nothing to browse.
                liveButton.Visible = false;
                writeButton.Visible = false;
                readButton.Visible = false;
                callButton.Visible = false;
                parentButton.Enabled = false;
                connectButton.Enabled = true;
                valuesSeparator1.Visible = false;
                copyIdsButton.Visible = false;
                valuesSeparator2.Visible = false;
                valuesSplit.Panel2Collapsed = true;
                fileViewer.Visible = false;
                fileViewer.Dock = DockStyle.None;
                historyView.Visible = false;
                historyView.Dock = DockStyle.None;
                bindingSource.DataSource = null;
                mainTabs.SelectedTab = projectPage;
            }
        }
        // The property grid shows the current project rather than the selected item.
        propertyGrid.SelectedObject = m_openClient.Key;
        propertyGrid.ExpandAllGridItems();
        // Mono's grid selects a row of the new object without SelectedGridItemChanged.
        m_shownValue = propertyGrid.SelectedGridItem?.Value;
        // Scrolls the property grid view back to row 0 through the reflected method, when it was
        // found.
        ResetPropertyGridScroll();
        projectNameLabel.Text = m_openClient.Key.ToString();
        policyLabel.Text = m_openClient.Key.GetPolicyString();
    }

    /// <summary>
    /// Handles only right clicks. The clicked node is selected first, which runs AfterSelect. The
    /// menu items are then enabled for the node's kind, and the target is stored in nodeMenu.Tag.
    /// Browse items store a (project, item) tuple, with the project found by walking up to the root
    /// node; project nodes store the project itself.
    /// </summary>
    private void OnTreeNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
    {
        if (e.Button != MouseButtons.Right)
        {
            return;
        }
        nodeTree.SelectedNode = e.Node;
        FileNodeViewModel item = e.Node.Tag as FileNodeViewModel;
        if (item != null)
        {
            TreeNode rootNode = e.Node;
            while (rootNode.Parent != null)
            {
                rootNode = rootNode.Parent;
            }
            OpcNodeInfo info = item.Node;
            copyIdMenuItem.Enabled = true;
            // Only variables have a value to copy.
            copyValueMenuItem.Enabled = info is OpcVariableNodeInfo;
            bool canCopyCode;
            if (info is OpcVariableNodeInfo || info is OpcMethodNodeInfo)
            {
                canCopyCode = true;
            }
            else if (info is OpcTypeNodeInfo)
            {
                // Code can be generated for variables, methods and type nodes of the DataType or
                // ObjectType category; any other node gets a disabled entry.
                canCopyCode = info.Category == OpcNodeCategory.DataType || info.Category == OpcNodeCategory.ObjectType;
            }
            else
            {
                canCopyCode = false;
            }
            copyCodeMenuItem.Enabled = canCopyCode;
            exportMenuItem.Enabled = false;
            nodeMenu.Tag = new ValueTuple<WatchProject, FileNodeViewModel>(rootNode.Tag as WatchProject, item);
        }
        else
        {
            WatchProject watchProject = e.Node.Tag as WatchProject;
            if (watchProject != null)
            {
                copyIdMenuItem.Enabled = false;
                copyValueMenuItem.Enabled = false;
                copyCodeMenuItem.Enabled = false;
                WatchSession session;
                if (m_openClients.TryGetValue(watchProject, out session))
                {
                    OpcClientState? clientState = session?.GetClient()?.State;
                    // Export needs a connected client. A project whose session is null yields a
                    // null state, so the item stays disabled.
                    exportMenuItem.Enabled = clientState == OpcClientState.Connected || clientState == OpcClientState.Reconnected;
                }
                else
                {
                    exportMenuItem.Enabled = false;
                }
                nodeMenu.Tag = watchProject;
            }
        }
        nodeMenu.Show(nodeTree, e.Location);
    }

    /// <summary>
    /// Writes the grid's items through the current session under its sync root, mirroring
    /// OnReadClick. The bound source is either a list of items or a single item.
    /// </summary>
    private void OnWriteClick(object sender, EventArgs e)
    {
        lock (m_openClient.Value.GetSyncRoot())
        {
            if (bindingSource.DataSource is BindingList<FileNodeViewModel>)
            {
                m_openClient.Value.WriteItems((IList<FileNodeViewModel>)(BindingList<FileNodeViewModel>)bindingSource.DataSource);
            }
            else
            {
                m_openClient.Value.WriteItems(new FileNodeViewModel[] { (FileNodeViewModel)bindingSource.DataSource });
            }
        }
    }

    /// <summary>
    /// Registers the project with a null session and adds its tree node with a single placeholder
    /// child. The placeholder gives the node an expand button before anything is browsed, and
    /// expanding it then connects through OnTreeBeforeExpand. Selecting the new last node runs
    /// AfterSelect for it.
    /// </summary>
    private void AddProject(WatchProject project)
    {
        m_openClients.Add(project, null);
        TreeNode projectNode = new TreeNode(project.ToString());
        projectNode.ImageIndex = 8;
        projectNode.Tag = project;
        // The placeholder text uses the same string-table entry as the connecting status in
        // ApplyConnecting.
        TreeNode placeholder = new TreeNode(Strings.Get(796054582));
        placeholder.ImageIndex = 0;
        projectNode.Nodes.Add(placeholder);
        nodeTree.Nodes.Add(projectNode);
        nodeTree.SelectedNode = nodeTree.Nodes[nodeTree.Nodes.Count - 1];
        closeProjectButton.Enabled = true;
    }

    /// <summary>
    /// Replaces the tree node's children with one tree node per item. It iterates over a copy of
    /// the list, and items without a node are skipped. Each new node raises OnNodeChanged and is
    /// checked when a handler marks the args handled.
    /// </summary>
    private void FillTreeNode(TreeNode parent, List<FileNodeViewModel> items)
    {
        parent.Nodes.Clear();
        foreach (FileNodeViewModel item in new List<FileNodeViewModel>(items))
        {
            if (item.Node == null)
            {
                continue;
            }
            TreeNode treeNode = item.CreateTreeNode();
            ItemEventArgs args = new ItemEventArgs(item);
            OnNodeChanged(args);
            treeNode.Checked = args.IsHandled();
            parent.Nodes.Add(treeNode);
        }
    }

    /// <summary>
    /// Builds a fresh session from a new client made by the project, makes it current and stores it
    /// over any earlier entry. Every handler is attached before StartConnect, so no event of the
    /// connect is missed. The certificate handler is attached to the client itself, and
    /// OnCertificateValidationFailed relies on that client being the sender.
    /// </summary>
    private void Connect(WatchProject project)
    {
        SessionHandlers handlers = new SessionHandlers();
        handlers.owner = this;
        WatchSession session = new WatchSession(project, project.CreateClient());
        handlers.session = m_openClient = new KeyValuePair<WatchProject, WatchSession>(project, session);
        m_openClients[project] = session;
        session.SubscribeConnecting(new EventHandler(OnSessionConnecting));
        session.SubscribeConnected(new EventHandler(handlers.HandleSessionConnected));
        session.SubscribeDisconnecting(new EventHandler(OnSessionDisconnecting));
        session.SubscribeDisconnected(new EventHandler(handlers.HandleSessionDisconnected));
        session.AddErrorHandler(new EventHandler<System.IO.ErrorEventArgs>(OnSessionError));
        session.AddWatchChangedHandler(new EventHandler<ItemsEventArgs>(OnItemsChanged));
        session.GetClient().CertificateValidationFailed += new OpcCertificateValidationFailedEventHandler(OnCertificateValidationFailed);
        session.StartConnect();
    }

    /// <summary>
    /// Array overload that forwards to the enumerable version.
    /// </summary>
    private void CopyNodeIds(FileNodeViewModel[] items)
    {
        CopyNodeIds((IEnumerable<FileNodeViewModel>)items);
    }

    /// <summary>
    /// Joins node ids with line breaks, with none after the last. For example, ids a and b give
    /// "a", a newline, then "b". An empty sequence leaves the clipboard and the status untouched.
    /// </summary>
    private void CopyNodeIds(IEnumerable<FileNodeViewModel> items)
    {
        if (!items.Any())
        {
            return;
        }
        StringBuilder stringBuilder = new StringBuilder();
        foreach (FileNodeViewModel item in items)
        {
            if (stringBuilder.Length != 0)
            {
                stringBuilder.AppendLine();
            }
            stringBuilder.Append(item.NodeId);
        }
        Clipboard.SetText(stringBuilder.ToString());
        statusLabel.Text = Strings.Get(796060708);
    }

    private void CopyValues(FileNodeViewModel[] items)
    {
        CopyValues((IEnumerable<FileNodeViewModel>)items);
    }

    /// <summary>
    /// Joins values with line breaks, and a null value appends nothing. A separator is added only
    /// once the text is non-empty, so leading empty values vanish: values null and 7 give just "7".
    /// When the result is empty, the clipboard is cleared instead, since Clipboard.SetText rejects
    /// empty text.
    /// </summary>
    private void CopyValues(IEnumerable<FileNodeViewModel> items)
    {
        if (!items.Any())
        {
            return;
        }
        StringBuilder stringBuilder = new StringBuilder();
        foreach (FileNodeViewModel item in items)
        {
            if (stringBuilder.Length != 0)
            {
                stringBuilder.AppendLine();
            }
            stringBuilder.Append(item.Value);
        }
        if (stringBuilder.Length == 0)
        {
            Clipboard.Clear();
            return;
        }
        Clipboard.SetText(stringBuilder.ToString());
        statusLabel.Text = Strings.Get(796060737);
    }

    /// <summary>
    /// Looks only at top-level nodes and compares each tag with the project by reference. Returns
    /// null when the project has no node.
    /// </summary>
    private TreeNode FindProjectNode(KeyValuePair<WatchProject, WatchSession> nodeData)
    {
        foreach (TreeNode treeNode in nodeTree.Nodes)
        {
            if (treeNode.Tag == nodeData.Key)
            {
                return treeNode;
            }
        }
        return null;
    }

    /// <summary>
    /// Picks the source in this order: whole selected rows, then selected cells, then the tree's
    /// selected node.
    /// </summary>
    private void OnCopyIdsClick(object sender, EventArgs e)
    {
        List<FileNodeViewModel> items = new List<FileNodeViewModel>();
        DataGridViewSelectedRowCollection selectedRows = valuesGrid.SelectedRows;
        DataGridViewSelectedCellCollection selectedCells = valuesGrid.SelectedCells;
        if (selectedRows.Count != 0)
        {
            foreach (DataGridViewRow row in selectedRows)
            {
                items.Add((FileNodeViewModel)row.DataBoundItem);
            }
        }
        else if (selectedCells.Count != 0)
        {
            // Cells are taken in the order of the cached sort key, so the ids come out in that
            // order rather than in click order.
            foreach (DataGridViewCell cell in selectedCells.Cast<DataGridViewCell>().OrderBy(CachedDelegates.CellRowSortKey ?? (CachedDelegates.CellRowSortKey = new Func<DataGridViewCell, int>(CachedDelegates.Instance.GetCellSortKey))))
            {
                FileNodeViewModel item = (FileNodeViewModel)valuesGrid.Rows[cell.RowIndex].DataBoundItem;
                // Each item is added once, so three selected cells of one row copy a single id.
                if (!items.Contains(item))
                {
                    items.Add(item);
                }
            }
        }
        else
        {
            TreeNode selectedNode = nodeTree.SelectedNode;
            if (selectedNode != null)
            {
                items.Add((FileNodeViewModel)selectedNode.Tag);
            }
        }
        CopyNodeIds(items);
    }

    private void OnCopyIdMenuClick(object sender, EventArgs e)
    {
        if (nodeMenu.Tag is ValueTuple<WatchProject, FileNodeViewModel> target)
        {
            CopyNodeIds(new FileNodeViewModel[] { target.Item2 });
        }
    }

    private void OnCopyValueMenuClick(object sender, EventArgs e)
    {
        if (nodeMenu.Tag is ValueTuple<WatchProject, FileNodeViewModel> target)
        {
            CopyValues(new FileNodeViewModel[] { target.Item2 });
        }
    }

    /// <summary>
    /// Splits a distinguished name on the separator from the string table, drops empty parts, and
    /// writes each part on its own prefixed line.
    /// </summary>
    private void AppendNameLines(StringBuilder stringBuilder, string name)
    {
        foreach (string line in name.Split(new string[] { Strings.Get(796051867) }, StringSplitOptions.RemoveEmptyEntries))
        {
            stringBuilder.AppendLine(Strings.Get(796060793) + line);
        }
    }

    /// <summary>
    /// Builds the text of the certificate prompt. Results marked by showCertificateDetails also list
    /// the subject, issuer and thumbprint. The URI, host name and time results list the values that
    /// failed the check instead. The closing question is always added.
    /// </summary>
    private string GetCertificateMessage(X509Certificate2 certificate, OpcCertificateValidationResult result)
    {
        StringBuilder stringBuilder = new StringBuilder();
        bool showCertificateDetails = false;
        if (result == OpcCertificateValidationResult.Invalid)
        {
            stringBuilder.AppendLine(Icons.CertificateInvalid());
            showCertificateDetails = true;
        }
        else if (result == OpcCertificateValidationResult.Untrusted)
        {
            stringBuilder.AppendLine(Icons.CertificateUntrusted());
            showCertificateDetails = true;
        }
        else if (result == OpcCertificateValidationResult.ChainIncomplete)
        {
            stringBuilder.AppendLine(Icons.CertificateChainIncomplete());
            showCertificateDetails = true;
        }
        else if (result == OpcCertificateValidationResult.UriInvalid)
        {
            stringBuilder.AppendLine(Icons.CertificateUriInvalid());
            // For a URI failure, the application URI read from the certificate is listed instead
            // of the certificate details.
            stringBuilder.AppendLine(Strings.Get(796060811) + Opc.Ua.Utils.GetApplicationUriFromCertificate(certificate) + Strings.Get(796054022));
            stringBuilder.AppendLine();
        }
        else if (result == OpcCertificateValidationResult.HostNameInvalid)
        {
            stringBuilder.AppendLine(Icons.CertificateHostNameInvalid());
            // For a host name failure, every domain found in the certificate is listed, joined by
            // the same separator AppendNameLines splits on.
            IList<string> domainsFromCertficate = Opc.Ua.Utils.GetDomainsFromCertficate(certificate);
            stringBuilder.AppendLine(Strings.Get(796060826) + string.Join(Strings.Get(796051867), domainsFromCertficate) + Strings.Get(796054022));
            stringBuilder.AppendLine();
        }
        else if (result == OpcCertificateValidationResult.UseNotAllowed)
        {
            stringBuilder.AppendLine(Icons.CertificateUseNotAllowed());
            showCertificateDetails = true;
        }
        else if (result == OpcCertificateValidationResult.RevocationUnknown)
        {
            stringBuilder.AppendLine(Icons.CertificateRevocationUnknown());
        }
        else if (result == OpcCertificateValidationResult.Revoked)
        {
            stringBuilder.AppendLine(Icons.CertificateRevoked());
        }
        else if (result == OpcCertificateValidationResult.TimeInvalid)
        {
            stringBuilder.AppendLine(Icons.CertificateTimeInvalid());
            // Time failures list both validity bounds; the issuer's time case below does the same
            // with this certificate's bounds.
            stringBuilder.AppendLine(string.Format(Strings.Get(796060843), certificate.NotBefore));
            stringBuilder.AppendLine(string.Format(Strings.Get(796060848), certificate.NotAfter));
            stringBuilder.AppendLine();
        }
        else if (result == OpcCertificateValidationResult.IssuerUseNotAllowed)
        {
            stringBuilder.AppendLine(Icons.CertificateIssuerUseNotAllowed());
            showCertificateDetails = true;
        }
        else if (result == OpcCertificateValidationResult.IssuerRevocationUnknown)
        {
            stringBuilder.AppendLine(Icons.CertificateIssuerRevocationUnknown());
        }
        else if (result == OpcCertificateValidationResult.IssuerRevoked)
        {
            stringBuilder.AppendLine(Icons.CertificateIssuerRevoked());
        }
        else if (result == OpcCertificateValidationResult.IssuerTimeInvalid)
        {
            stringBuilder.AppendLine(Icons.CertificateIssuerTimeInvalid());
            stringBuilder.AppendLine(string.Format(Strings.Get(796060843), certificate.NotBefore));
            stringBuilder.AppendLine(string.Format(Strings.Get(796060848), certificate.NotAfter));
            stringBuilder.AppendLine();
        }
        if (showCertificateDetails)
        {
            stringBuilder.AppendLine();
            stringBuilder.AppendLine(Strings.Get(796060888));
            AppendNameLines(stringBuilder, certificate.SubjectName.Name);
            stringBuilder.AppendLine();
            stringBuilder.AppendLine(Strings.Get(796060902));
            AppendNameLines(stringBuilder, certificate.IssuerName.Name);
            stringBuilder.AppendLine();
            stringBuilder.Append(Strings.Get(796060919));
            stringBuilder.AppendLine(certificate.Thumbprint);
            stringBuilder.AppendLine();
        }
        stringBuilder.AppendLine(Icons.AcceptCertificateQuestion());
        return stringBuilder.ToString();
    }

    /// <summary>
    /// A certificate already in the client's trusted peer store is accepted without asking.
    /// Otherwise, the prompt text is built here and the dialogs run on the UI thread through
    /// Invoke, which blocks until the user answers. This means Accept is decided before this
    /// handler returns to the client.
    /// </summary>
    private void OnCertificateValidationFailed(object sender, OpcCertificateValidationFailedEventArgs e)
    {
        CertificatePrompt prompt = new CertificatePrompt();
        prompt.owner = this;
        prompt.validationArgs = e;
        // The client that raised the event, since the user may have selected another project since
        // Connect.
        prompt.client = (OpcClient)sender;
        prompt.trustedStore = prompt.client.CertificateStores.TrustedPeerStore;
        prompt.isTrusted = prompt.trustedStore.Contains(prompt.validationArgs.Certificate);
        if (prompt.isTrusted)
        {
            prompt.validationArgs.Accept = true;
            return;
        }
        // answer starts as No until Prompt stores the user's reply.
        prompt.answer = DialogResult.No;
        prompt.message = GetCertificateMessage(prompt.validationArgs.Certificate, prompt.validationArgs.Result);
        Invoke(new Action(prompt.Prompt));
    }

    /// <summary>
    /// Browses the item's children through the session on the calling worker thread. The children
    /// are sorted with NodeComparer, except under methods, where they keep the order LoadChildren
    /// gave. The method hands back an action that fills the tree node, because the tree must be
    /// changed on the UI thread, and CompletionWorker runs it there.
    /// </summary>
    private void LoadChildren(WatchSession session, TreeNode node, FileNodeViewModel nodeData, out Action nextAction)
    {
        ChildRefresher refresher = new ChildRefresher();
        refresher.owner = this;
        refresher.node = node;
        refresher.target = nodeData;
        session.LoadChildren(refresher.target);
        if (refresher.target.Category != WatchNodeCategory.Method)
        {
            refresher.target.Children.Sort(new NodeComparer());
        }
        nextAction = new Action(refresher.RefreshChildren);
    }

    /// <summary>
    /// Reloads the session's root items on a worker thread. BeginLoading runs first on the UI
    /// thread to show the loading picture, and SessionRefreshWorker rebuilds the project's branch
    /// when the load is done.
    /// </summary>
    private void RefreshSession(KeyValuePair<WatchProject, WatchSession> nodeData)
    {
        SessionRefreshWorker refresh = new SessionRefreshWorker();
        refresh.session = nodeData;
        refresh.owner = this;
        BeginLoading();
        refresh.worker = null;
        refresh.worker = new Thread(new ThreadStart(refresh.RunRefresh));
        refresh.worker.Start();
    }

    /// <summary>
    /// Binds an item to the values grid. A method with no children binds nothing, an item with no
    /// children binds itself as the single row, and otherwise a BindingList over its Children list
    /// gives one row per child. In live mode, a LoadWorker thread subscribes the item while the
    /// main parts are disabled. The path label is then built from the selected tree node up to its
    /// root.
    /// </summary>
    private void ShowNode(WatchSession session, FileNodeViewModel node)
    {
        LoadWorker loader = new LoadWorker();
        loader.session = session;
        loader.node = node;
        loader.owner = this;
        try
        {
            // With no project in the tree there is nothing to show, and this returns before
            // BeginLoading, leaving the grid as it was.
            if (nodeTree.Nodes.Count == 0)
            {
                return;
            }
            BeginLoading();
            if (loader.node.Category == WatchNodeCategory.Method && (loader.node.Children == null || loader.node.Children.Count == 0))
            {
                bindingSource.DataSource = null;
            }
            else
            {
                if (loader.node.Children == null || loader.node.Children.Count == 0)
                {
                    bindingSource.DataSource = loader.node;
                }
                else
                {
                    bindingSource.DataSource = new BindingList<FileNodeViewModel>(loader.node.Children);
                }
                if (liveButton.Checked)
                {
                    mainTabs.Enabled = false;
                    mainToolStrip.Enabled = false;
                    treePanel.Enabled = false;
                    loader.worker = null;
                    loader.worker = new Thread(new ThreadStart(loader.RunLoad));
                    loader.worker.Start();
                }
            }
            if (nodeTree.SelectedNode != null)
            {
                TreeNode treeNode = nodeTree.SelectedNode;
                string path = treeNode.Text;
                while (treeNode.Parent != null)
                {
                    treeNode = treeNode.Parent;
                    // Texts are prepended while walking up. For example, root "P", child "A" and
                    // selected "B" give "P", separator, "A", separator, "B", with the separator
                    // taken from the string table.
                    path = treeNode.Text + Strings.Get(796060929) + path;
                }
                pathLabel.Text = path;
            }
            else
            {
                pathLabel.Text = Strings.Get(796060929);
            }
            // EndLoading runs here even while a live subscribe is still going; the main parts stay
            // disabled until LoadWorker.FinishLoad.
            EndLoading();
        }
        catch (Exception ex)
        {
            ShowError(ex, true);
        }
    }

    /// <summary>
    /// Walks up to the root tree node and makes its project current, together with the session
    /// stored for it. Returns false when the root carries no project.
    /// </summary>
    private bool SelectProject(TreeNode treeNode)
    {
        TreeNode root = treeNode;
        while (root.Parent != null)
        {
            root = root.Parent;
        }
        WatchProject project = root.Tag as WatchProject;
        if (project == null)
        {
            return false;
        }
        m_openClient = new KeyValuePair<WatchProject, WatchSession>(project, m_openClients[project]);
        return true;
    }

    /// <summary>
    /// Same walk as SelectProject, but without changing m_openClient. Returns null when the root
    /// carries no project, and also when the project was never connected.
    /// </summary>
    private WatchSession GetSession(TreeNode treeNode)
    {
        TreeNode root = treeNode;
        while (root.Parent != null)
        {
            root = root.Parent;
        }
        WatchProject project = root.Tag as WatchProject;
        if (project == null)
        {
            return null;
        }
        return m_openClients[project];
    }

    /// <summary>
    /// Searches the whole tree, depth first, for the first node with the same node id and selects
    /// it; true when one was found. Only already loaded tree nodes are found; a node whose children
    /// were never added cannot be reached.
    /// </summary>
    private bool SelectTreeNode(TreeNodeCollection nodes, FileNodeViewModel target)
    {
        if (target.Node == null)
        {
            return false;
        }
        foreach (TreeNode treeNode in nodes)
        {
            FileNodeViewModel watchNode = treeNode.Tag as FileNodeViewModel;
            // Matching uses the node id value, so when two tree items refer to the same server
            // node, the first in depth-first order wins.
            if (watchNode != null && object.Equals(watchNode.Node.NodeId.Value, target.Node.NodeId.Value))
            {
                nodeTree.SelectedNode = treeNode;
                return true;
            }
            // A match below ends the whole search, not only this level.
            if (SelectTreeNode(treeNode.Nodes, target))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Turns off the tree, values and properties panels and the main toolbar together;
    /// EnableControls turns on exactly these four.
    /// </summary>
    private void DisableControls()
    {
        treePanel.Enabled = false;
        valuesPanel.Enabled = false;
        propertiesPanel.Enabled = false;
        mainToolStrip.Enabled = false;
    }

    private void EnableControls()
    {
        treePanel.Enabled = true;
        valuesPanel.Enabled = true;
        propertiesPanel.Enabled = true;
        mainToolStrip.Enabled = true;
    }

    /// <summary>
    /// Clears the grid, shows the loading picture, disables the value buttons, and hides and
    /// empties the file and history views with the lower split pane collapsed. EndLoading undoes
    /// the button and picture part only; the views stay hidden until something shows them again.
    /// </summary>
    private void BeginLoading()
    {
        bindingSource.DataSource = null;
        loadingPicture.Visible = true;
        liveButton.Enabled = false;
        writeButton.Enabled = false;
        readButton.Enabled = false;
        callButton.Enabled = false;
        copyIdsButton.Enabled = false;
        pathLabel.Text = Strings.Get(796060953);
        fileViewer.Visible = false;
        fileViewer.Dock = DockStyle.None;
        fileViewer.SetNode(null);
        historyView.Visible = false;
        historyView.Dock = DockStyle.None;
        historyView.SetQuery(null);
        valuesSplit.Panel2Collapsed = true;
    }

    /// <summary>
    /// Read and write stay disabled in live mode, matching OnLiveCheckedChanged.
    /// </summary>
    private void EndLoading()
    {
        valuesGrid.Enabled = true;
        liveButton.Enabled = true;
        loadingPicture.Visible = false;
        writeButton.Enabled = !liveButton.Checked;
        readButton.Enabled = !liveButton.Checked;
        callButton.Enabled = true;
        copyIdsButton.Enabled = true;
    }

    /// <summary>
    /// Runs EndLoading, then adjusts the connect and refresh buttons. When the current session is
    /// not connected or reconnected, the project node collapses and refresh is disabled; otherwise
    /// disconnect and refresh are enabled. After either branch, connect is hidden, disconnect is
    /// shown, and the value buttons stay disabled until a node is shown.
    /// </summary>
    private void ShowConnectedState()
    {
        EndLoading();
        if (m_openClient.Value == null || m_openClient.Value.GetClient() == null
            || (m_openClient.Value.GetClient().State != OpcClientState.Connected && m_openClient.Value.GetClient().State != OpcClientState.Reconnected))
        {
            FindProjectNode(m_openClient)?.Collapse();
            disconnectButton.Enabled = false;
            disconnectButton.Visible = false;
            connectButton.Visible = true;
            refreshButton.Enabled = false;
        }
        else
        {
            disconnectButton.Enabled = true;
            refreshButton.Enabled = true;
        }
        connectButton.Enabled = false;
        connectButton.Visible = false;
        disconnectButton.Visible = true;
        liveButton.Enabled = false;
        writeButton.Enabled = false;
        readButton.Enabled = false;
        callButton.Enabled = false;
        copyIdsButton.Enabled = false;
        pathLabel.Text = string.Empty;
    }

    /// <summary>
    /// Runs EndLoading and clears the grid. When the current session is not live, the project node
    /// collapses and connect and refresh are enabled. After either branch, the disconnect button is
    /// hidden, connect is shown, the value and parent buttons are disabled, and the project page is
    /// selected.
    /// </summary>
    private void ShowDisconnectedState()
    {
        EndLoading();
        if (m_openClient.Value == null || m_openClient.Value.GetClient() == null
            || (m_openClient.Value.GetClient().State != OpcClientState.Connected && m_openClient.Value.GetClient().State != OpcClientState.Reconnected))
        {
            FindProjectNode(m_openClient)?.Collapse();
            connectButton.Enabled = true;
            refreshButton.Enabled = true;
        }
        else
        {
            connectButton.Enabled = false;
            connectButton.Visible = false;
            disconnectButton.Visible = true;
            refreshButton.Enabled = false;
        }
        bindingSource.DataSource = null;
        disconnectButton.Enabled = false;
        disconnectButton.Visible = false;
        connectButton.Visible = true;
        parentButton.Enabled = false;
        liveButton.Enabled = false;
        writeButton.Enabled = false;
        readButton.Enabled = false;
        callButton.Enabled = false;
        mainTabs.SelectedTab = projectPage;
        pathLabel.Text = string.Empty;
        statusLabel.Text = Strings.Get(796060967);
    }

    /// <summary>
    /// Connecting and Reconnecting count as connected here, so the UI does not fall back to the
    /// disconnected layout while a connection is still being set up.
    /// </summary>
    private void UpdateConnectionState()
    {
        if (m_openClient.Value == null || m_openClient.Value.GetClient() == null
            || (m_openClient.Value.GetClient().State != OpcClientState.Connected
                && m_openClient.Value.GetClient().State != OpcClientState.Connecting
                && m_openClient.Value.GetClient().State != OpcClientState.Reconnecting
                && m_openClient.Value.GetClient().State != OpcClientState.Reconnected))
        {
            ShowDisconnectedState();
            return;
        }
        ShowConnectedState();
    }

    /// <summary>
    /// Can be called from any thread. Off the UI thread it uses Invoke, which blocks the caller
    /// until the error dialog closes; on it, the dialog runs directly. disconnectAfter lets the
    /// reporter also disconnect a live session.
    /// </summary>
    protected void ShowError(Exception error, bool disconnectAfter)
    {
        ErrorReporter reporter = new ErrorReporter();
        reporter.owner = this;
        reporter.disconnectAfter = disconnectAfter;
        reporter.error = error;
        Action action = new Action(reporter.ShowErrorDialog);
        if (InvokeRequired)
        {
            Invoke(action);
            return;
        }
        action.Invoke();
    }

    /// <summary>
    /// Owner-draws node text with a handler created once and kept in CachedDelegates, so the same
    /// delegate instance is reused.
    /// </summary>
    private void SetupTreeDrawing()
    {
        nodeTree.DrawMode = TreeViewDrawMode.OwnerDrawText;
        nodeTree.DrawNode += CachedDelegates.OwnerDrawHandler ?? (CachedDelegates.OwnerDrawHandler = new DrawTreeNodeEventHandler(CachedDelegates.Instance.DrawTreeNode));
    }

    /// <summary>
    /// Binding errors from the grid are shown in a message box titled with the window text plus a
    /// string-table suffix.
    /// </summary>
    private void OnGridDataError(object sender, DataGridViewDataErrorEventArgs e)
    {
        MessageBox.Show(this, e.Exception.Message, Text + Strings.Get(796060979), MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }

    /// <summary>
    /// Scrolls the property grid view to 0 through the reflected method when it was found; failures
    /// are ignored.
    /// </summary>
    private void ResetPropertyGridScroll()
    {
        try
        {
            if (m_scrollMethod != null)
            {
                m_scrollMethod.Invoke(m_gridView, new object[] { 0 });
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Disposes components, the container that InitializeComponent hands the image list, binding
    /// source, timer and context menu.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates every control, lays them out with layout suspended, and wires the event handlers.
    /// The values grid binds to bindingSource with AutoGenerateColumns off, so only its eleven
    /// listed columns appear. The refresh timer gets only a Tick handler here; OnItemsChanged and
    /// OnRefreshTimerTick switch it on and off.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        StatusStrip statusStrip;
        ToolStrip treeToolStrip;
        ComponentResourceManager resources = new ComponentResourceManager(typeof(MainWindow));
        DataGridViewCellStyle alternatingRowStyle = new DataGridViewCellStyle();
        DataGridViewCellStyle imageCellStyle = new DataGridViewCellStyle();
        statusLabel = new ToolStripStatusLabel();
        newProjectButton = new ToolStripButton();
        closeProjectButton = new ToolStripButton();
        refreshButton = new ToolStripButton();
        projectSeparator = new ToolStripSeparator();
        connectButton = new ToolStripButton();
        disconnectButton = new ToolStripButton();
        mainToolStrip = new ToolStrip();
        copyButton = new ToolStripButton();
        convertButton = new ToolStripButton();
        openButton = new ToolStripButton();
        saveButton = new ToolStripButton();
        treeImages = new ImageList(components);
        extraColumn1 = new DataGridViewTextBoxColumn();
        extraColumn2 = new DataGridViewTextBoxColumn();
        extraColumn3 = new DataGridViewTextBoxColumn();
        extraColumn4 = new DataGridViewTextBoxColumn();
        extraColumn5 = new DataGridViewTextBoxColumn();
        extraColumn6 = new DataGridViewTextBoxColumn();
        extraColumn7 = new DataGridViewTextBoxColumn();
        extraColumn8 = new DataGridViewTextBoxColumn();
        extraColumn9 = new DataGridViewTextBoxColumn();
        extraColumn10 = new DataGridViewTextBoxColumn();
        extraColumn11 = new DataGridViewTextBoxColumn();
        extraColumn12 = new DataGridViewTextBoxColumn();
        extraColumn13 = new DataGridViewTextBoxColumn();
        extraColumn14 = new DataGridViewTextBoxColumn();
        extraColumn15 = new DataGridViewTextBoxColumn();
        extraColumn16 = new DataGridViewTextBoxColumn();
        extraColumn17 = new DataGridViewTextBoxColumn();
        mainSplit = new SplitContainer();
        treePanel = new TableLayoutPanel();
        treeCaptionLabel = new Label();
        nodeTree = new TreeView();
        contentPanel = new Panel();
        mainTabs = new TabControl();
        projectPage = new TabPage();
        propertiesPanel = new TableLayoutPanel();
        propertyGrid = new PropertyGrid();
        propertiesToolStrip = new ToolStrip();
        projectNameLabel = new ToolStripLabel();
        policyLabel = new ToolStripLabel();
        valuesPage = new TabPage();
        valuesPanel = new TableLayoutPanel();
        valuesContainer = new Panel();
        loadingPicture = new PictureBox();
        valuesSplit = new SplitContainer();
        valuesGrid = new DoubleBufferedGrid();
        gridImageColumn = new DataGridViewImageColumn();
        gridColumn1 = new DataGridViewTextBoxColumn();
        gridColumn2 = new DataGridViewTextBoxColumn();
        gridColumn3 = new DataGridViewTextBoxColumn();
        gridColumn4 = new DataGridViewTextBoxColumn();
        gridColumn5 = new DataGridViewTextBoxColumn();
        gridColumn6 = new DataGridViewTextBoxColumn();
        gridColumn7 = new DataGridViewTextBoxColumn();
        gridColumn8 = new DataGridViewTextBoxColumn();
        gridColumn9 = new DataGridViewTextBoxColumn();
        gridColumn10 = new DataGridViewTextBoxColumn();
        bindingSource = new BindingSource(components);
        historyView = new HistoryView();
        fileViewer = new FileViewerControl();
        valuesToolStrip = new ToolStrip();
        readButton = new ToolStripButton();
        writeButton = new ToolStripButton();
        liveButton = new ToolStripButton();
        callButton = new ToolStripButton();
        valuesSeparator1 = new ToolStripSeparator();
        copyIdsButton = new ToolStripButton();
        valuesSeparator2 = new ToolStripSeparator();
        parentButton = new ToolStripButton();
        pathLabel = new ToolStripLabel();
        eventsPage = new TabPage();
        eventLog = new EventLogView();
        extraColumn18 = new DataGridViewTextBoxColumn();
        extraColumn19 = new DataGridViewTextBoxColumn();
        extraColumn20 = new DataGridViewTextBoxColumn();
        extraColumn21 = new DataGridViewTextBoxColumn();
        extraColumn22 = new DataGridViewTextBoxColumn();
        refreshTimer = new System.Windows.Forms.Timer(components);
        extraImageColumn1 = new DataGridViewImageColumn();
        extraImageColumn2 = new DataGridViewImageColumn();
        nodeMenu = new ContextMenuStrip(components);
        copyIdMenuItem = new ToolStripMenuItem();
        copyValueMenuItem = new ToolStripMenuItem();
        menuSeparator = new ToolStripSeparator();
        copyCodeMenuItem = new ToolStripMenuItem();
        exportMenuItem = new ToolStripMenuItem();
        statusStrip = new StatusStrip();
        treeToolStrip = new ToolStrip();
        statusStrip.SuspendLayout();
        treeToolStrip.SuspendLayout();
        mainToolStrip.SuspendLayout();
        ((ISupportInitialize)mainSplit).BeginInit();
        mainSplit.Panel1.SuspendLayout();
        mainSplit.Panel2.SuspendLayout();
        mainSplit.SuspendLayout();
        treePanel.SuspendLayout();
        contentPanel.SuspendLayout();
        mainTabs.SuspendLayout();
        projectPage.SuspendLayout();
        propertiesPanel.SuspendLayout();
        propertiesToolStrip.SuspendLayout();
        valuesPage.SuspendLayout();
        valuesPanel.SuspendLayout();
        valuesContainer.SuspendLayout();
        ((ISupportInitialize)loadingPicture).BeginInit();
        ((ISupportInitialize)valuesSplit).BeginInit();
        valuesSplit.Panel1.SuspendLayout();
        valuesSplit.Panel2.SuspendLayout();
        valuesSplit.SuspendLayout();
        ((ISupportInitialize)valuesGrid).BeginInit();
        ((ISupportInitialize)bindingSource).BeginInit();
        valuesToolStrip.SuspendLayout();
        eventsPage.SuspendLayout();
        nodeMenu.SuspendLayout();
        SuspendLayout();
        statusStrip.Items.AddRange(new ToolStripItem[] { statusLabel });
        statusStrip.Location = new Point(0, 434);
        statusStrip.Name = Strings.Get(796060994);
        statusStrip.Size = new Size(941, 22);
        statusStrip.TabIndex = 2;
        statusStrip.Text = Strings.Get(796060994);
        statusLabel.Name = Strings.Get(796061008);
        statusLabel.Size = new Size(39, 17);
        statusLabel.Text = Strings.Get(796061041);
        treeToolStrip.GripStyle = ToolStripGripStyle.Hidden;
        treeToolStrip.Items.AddRange(new ToolStripItem[] { newProjectButton, closeProjectButton, refreshButton, projectSeparator, connectButton, disconnectButton });
        treeToolStrip.Location = new Point(3, 23);
        treeToolStrip.Name = Strings.Get(796061061);
        treeToolStrip.Size = new Size(276, 25);
        treeToolStrip.TabIndex = 7;
        treeToolStrip.Text = Strings.Get(796050626);
        newProjectButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        newProjectButton.Image = (Image)Icons.AddProject();
        newProjectButton.ImageAlign = ContentAlignment.MiddleLeft;
        newProjectButton.ImageTransparentColor = Color.Magenta;
        newProjectButton.Name = Strings.Get(796061102);
        newProjectButton.Size = new Size(23, 22);
        newProjectButton.Text = Strings.Get(796061112);
        newProjectButton.Click += new EventHandler(OnNewProjectClick);
        closeProjectButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        closeProjectButton.Enabled = false;
        closeProjectButton.Image = (Image)Icons.Remove();
        closeProjectButton.ImageAlign = ContentAlignment.MiddleLeft;
        closeProjectButton.ImageTransparentColor = Color.Magenta;
        closeProjectButton.Name = Strings.Get(796061134);
        closeProjectButton.Size = new Size(23, 22);
        closeProjectButton.Text = Strings.Get(796061143);
        closeProjectButton.Click += new EventHandler(OnCloseProjectClick);
        refreshButton.Alignment = ToolStripItemAlignment.Right;
        refreshButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        refreshButton.Enabled = false;
        refreshButton.Image = (Image)Icons.Refresh();
        refreshButton.ImageTransparentColor = Color.Magenta;
        refreshButton.Name = Strings.Get(796061160);
        refreshButton.Size = new Size(23, 22);
        refreshButton.Text = Strings.Get(796060170);
        refreshButton.Click += new EventHandler(OnRefreshClick);
        projectSeparator.Name = Strings.Get(796055685);
        projectSeparator.Size = new Size(6, 25);
        connectButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        connectButton.Enabled = false;
        connectButton.Image = (Image)Icons.Connect();
        connectButton.ImageTransparentColor = Color.Magenta;
        connectButton.Name = Strings.Get(796060188);
        connectButton.Size = new Size(23, 22);
        connectButton.Text = Strings.Get(796060200);
        connectButton.Click += new EventHandler(OnConnectClick);
        disconnectButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        disconnectButton.Enabled = false;
        disconnectButton.Image = (Image)resources.GetObject(Strings.Get(796060218));
        disconnectButton.ImageTransparentColor = Color.Magenta;
        disconnectButton.Name = Strings.Get(796060255);
        disconnectButton.Size = new Size(23, 22);
        disconnectButton.Text = Strings.Get(796060262);
        disconnectButton.Visible = false;
        disconnectButton.Click += new EventHandler(OnDisconnectClick);
        mainToolStrip.BackgroundImage = (Image)Icons.ToolbarBackground();
        mainToolStrip.BackgroundImageLayout = ImageLayout.Center;
        mainToolStrip.GripMargin = new Padding(0);
        mainToolStrip.GripStyle = ToolStripGripStyle.Hidden;
        mainToolStrip.Items.AddRange(new ToolStripItem[] { copyButton, convertButton, openButton, saveButton });
        mainToolStrip.Location = new Point(0, 0);
        mainToolStrip.Name = Strings.Get(796060279);
        mainToolStrip.Padding = new Padding(0);
        mainToolStrip.Size = new Size(941, 25);
        mainToolStrip.TabIndex = 8;
        mainToolStrip.Text = Strings.Get(796050626);
        copyButton.Alignment = ToolStripItemAlignment.Right;
        copyButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        copyButton.Image = (Image)Icons.About();
        copyButton.ImageTransparentColor = Color.Magenta;
        copyButton.Name = Strings.Get(796060292);
        copyButton.Size = new Size(23, 22);
        copyButton.Text = Strings.Get(796060331);
        copyButton.Click += new EventHandler(OnAboutClick);
        convertButton.Alignment = ToolStripItemAlignment.Right;
        convertButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        convertButton.Image = (Image)Icons.NodeSet();
        convertButton.ImageTransparentColor = Color.Magenta;
        convertButton.Name = Strings.Get(796060351);
        convertButton.Size = new Size(23, 22);
        convertButton.Text = Strings.Get(796060369);
        convertButton.Click += new EventHandler(OnConvertNodeSetClick);
        openButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        openButton.Image = (Image)Icons.Open();
        openButton.ImageTransparentColor = Color.Magenta;
        openButton.Name = Strings.Get(796060431);
        openButton.Size = new Size(23, 22);
        openButton.Text = Strings.Get(796061488);
        openButton.Click += new EventHandler(OnOpenClick);
        saveButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        saveButton.Image = (Image)Icons.Save();
        saveButton.ImageTransparentColor = Color.Magenta;
        saveButton.Name = Strings.Get(796060460);
        saveButton.Size = new Size(23, 22);
        saveButton.Text = Strings.Get(796061552);
        saveButton.Click += new EventHandler(OnSaveClick);
        treeImages.ImageStream = (ImageListStreamer)resources.GetObject(Strings.Get(796060493));
        // The image stream's art is not part of this source; blank tree images stand in for it.
        treeImages.Images.AddStrip(Icons.TreeImages());
        treeImages.TransparentColor = Color.Transparent;
        treeImages.Images.SetKeyName(0, Strings.Get(796060519));
        treeImages.Images.SetKeyName(1, Strings.Get(796060534));
        treeImages.Images.SetKeyName(2, Strings.Get(796060547));
        treeImages.Images.SetKeyName(3, Strings.Get(796060588));
        treeImages.Images.SetKeyName(4, Strings.Get(796060603));
        treeImages.Images.SetKeyName(5, Strings.Get(796060614));
        treeImages.Images.SetKeyName(6, Strings.Get(796060631));
        treeImages.Images.SetKeyName(7, Strings.Get(796060647));
        treeImages.Images.SetKeyName(8, Strings.Get(796059657));
        treeImages.Images.SetKeyName(9, Strings.Get(796059686));
        treeImages.Images.SetKeyName(10, Strings.Get(796059726));
        treeImages.Images.SetKeyName(11, Strings.Get(796059737));
        treeImages.Images.SetKeyName(12, Strings.Get(796059753));
        treeImages.Images.SetKeyName(13, Strings.Get(796059768));
        treeImages.Images.SetKeyName(14, Strings.Get(796059785));
        treeImages.Images.SetKeyName(15, Strings.Get(796059796));
        treeImages.Images.SetKeyName(16, Strings.Get(796059808));
        extraColumn1.DataPropertyName = Strings.Get(796055327);
        extraColumn1.HeaderText = Strings.Get(796059851);
        extraColumn1.Name = Strings.Get(796059870);
        extraColumn2.DataPropertyName = Strings.Get(796055327);
        extraColumn2.HeaderText = Strings.Get(796055327);
        extraColumn2.Name = Strings.Get(796059903);
        extraColumn3.DataPropertyName = Strings.Get(796055327);
        extraColumn3.HeaderText = Strings.Get(796055327);
        extraColumn3.Name = Strings.Get(796059932);
        extraColumn4.DataPropertyName = Strings.Get(796055327);
        extraColumn4.HeaderText = Strings.Get(796055327);
        extraColumn4.Name = Strings.Get(796059965);
        extraColumn5.DataPropertyName = Strings.Get(796055327);
        extraColumn5.HeaderText = Strings.Get(796055327);
        extraColumn5.Name = Strings.Get(796059994);
        extraColumn6.DataPropertyName = Strings.Get(796055327);
        extraColumn6.HeaderText = Strings.Get(796055327);
        extraColumn6.Name = Strings.Get(796060027);
        extraColumn7.DataPropertyName = Strings.Get(796060056);
        extraColumn7.HeaderText = Strings.Get(796060056);
        extraColumn7.Name = Strings.Get(796060079);
        extraColumn8.DataPropertyName = Strings.Get(796060056);
        extraColumn8.HeaderText = Strings.Get(796060056);
        extraColumn8.Name = Strings.Get(796060108);
        extraColumn9.DataPropertyName = Strings.Get(796060056);
        extraColumn9.HeaderText = Strings.Get(796060056);
        extraColumn9.Name = Strings.Get(796060141);
        extraColumn9.ReadOnly = true;
        extraColumn10.DataPropertyName = Strings.Get(796060056);
        extraColumn10.HeaderText = Strings.Get(796060056);
        extraColumn10.Name = Strings.Get(796059147);
        extraColumn10.ReadOnly = true;
        extraColumn11.DataPropertyName = Strings.Get(796060056);
        extraColumn11.HeaderText = Strings.Get(796060056);
        extraColumn11.Name = Strings.Get(796059177);
        extraColumn11.ReadOnly = true;
        extraColumn12.DataPropertyName = Strings.Get(796060056);
        extraColumn12.HeaderText = Strings.Get(796060056);
        extraColumn12.Name = Strings.Get(796059207);
        extraColumn12.ReadOnly = true;
        extraColumn13.DataPropertyName = Strings.Get(796060056);
        extraColumn13.HeaderText = Strings.Get(796060056);
        extraColumn13.Name = Strings.Get(796059237);
        extraColumn13.ReadOnly = true;
        extraColumn14.DataPropertyName = Strings.Get(796060056);
        extraColumn14.HeaderText = Strings.Get(796060056);
        extraColumn14.Name = Strings.Get(796059267);
        extraColumn14.ReadOnly = true;
        extraColumn15.DataPropertyName = Strings.Get(796060056);
        extraColumn15.HeaderText = Strings.Get(796060056);
        extraColumn15.Name = Strings.Get(796059297);
        extraColumn15.ReadOnly = true;
        extraColumn16.DataPropertyName = Strings.Get(796060056);
        extraColumn16.HeaderText = Strings.Get(796060056);
        extraColumn16.Name = Strings.Get(796059359);
        extraColumn16.ReadOnly = true;
        extraColumn17.DataPropertyName = Strings.Get(796060056);
        extraColumn17.HeaderText = Strings.Get(796060056);
        extraColumn17.Name = Strings.Get(796059389);
        extraColumn17.ReadOnly = true;
        mainSplit.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        mainSplit.FixedPanel = FixedPanel.Panel1;
        mainSplit.Location = new Point(0, 28);
        mainSplit.Name = Strings.Get(796059418);
        mainSplit.Panel1.Controls.Add(treePanel);
        mainSplit.Panel2.Controls.Add(contentPanel);
        mainSplit.Size = new Size(941, 406);
        mainSplit.SplitterDistance = 279;
        mainSplit.TabIndex = 3;
        treePanel.ColumnCount = 1;
        treePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
        treePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20f));
        treePanel.Controls.Add(treeToolStrip, 0, 1);
        treePanel.Controls.Add(treeCaptionLabel, 0, 0);
        treePanel.Controls.Add(nodeTree, 0, 2);
        treePanel.Dock = DockStyle.Fill;
        treePanel.Location = new Point(0, 0);
        treePanel.Margin = new Padding(0);
        treePanel.Name = Strings.Get(796059431);
        treePanel.Padding = new Padding(3, 3, 0, 3);
        treePanel.RowCount = 2;
        treePanel.RowStyles.Add(new RowStyle());
        treePanel.RowStyles.Add(new RowStyle());
        treePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
        treePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
        treePanel.Size = new Size(279, 406);
        treePanel.TabIndex = 2;
        treeCaptionLabel.AutoSize = true;
        treeCaptionLabel.BackColor = SystemColors.ActiveCaption;
        treeCaptionLabel.Dock = DockStyle.Fill;
        treeCaptionLabel.ForeColor = SystemColors.ActiveCaptionText;
        treeCaptionLabel.Location = new Point(3, 3);
        treeCaptionLabel.Margin = new Padding(0);
        treeCaptionLabel.MaximumSize = new Size(0, 20);
        treeCaptionLabel.MinimumSize = new Size(0, 20);
        treeCaptionLabel.Name = Strings.Get(796059460);
        treeCaptionLabel.Padding = new Padding(3, 0, 0, 0);
        treeCaptionLabel.Size = new Size(276, 20);
        treeCaptionLabel.TabIndex = 5;
        treeCaptionLabel.Text = Strings.Get(796059502);
        treeCaptionLabel.TextAlign = ContentAlignment.MiddleLeft;
        nodeTree.Dock = DockStyle.Fill;
        nodeTree.ImageIndex = 0;
        nodeTree.ImageList = treeImages;
        nodeTree.ImeMode = ImeMode.NoControl;
        nodeTree.Location = new Point(3, 48);
        nodeTree.Margin = new Padding(0);
        nodeTree.Name = Strings.Get(796059515);
        nodeTree.SelectedImageIndex = 0;
        nodeTree.ShowLines = false;
        nodeTree.Size = new Size(276, 355);
        nodeTree.TabIndex = 6;
        nodeTree.BeforeExpand += new TreeViewCancelEventHandler(OnTreeBeforeExpand);
        nodeTree.AfterSelect += new TreeViewEventHandler(OnTreeAfterSelect);
        nodeTree.NodeMouseClick += new TreeNodeMouseClickEventHandler(OnTreeNodeMouseClick);
        contentPanel.Controls.Add(mainTabs);
        contentPanel.Dock = DockStyle.Fill;
        contentPanel.Location = new Point(0, 0);
        contentPanel.Margin = new Padding(0);
        contentPanel.Name = Strings.Get(796059520);
        contentPanel.Size = new Size(658, 406);
        contentPanel.TabIndex = 4;
        mainTabs.Controls.Add(projectPage);
        mainTabs.Controls.Add(valuesPage);
        mainTabs.Controls.Add(eventsPage);
        mainTabs.Dock = DockStyle.Fill;
        mainTabs.Location = new Point(0, 0);
        mainTabs.Margin = new Padding(0);
        mainTabs.Name = Strings.Get(796059558);
        mainTabs.Padding = new Point(0, 0);
        // Mono makes a tab as high as its caption, and the captions come from the string table; a
        // set height keeps the tabs visible and clickable.
        mainTabs.ItemSize = new Size(0, 18);
        mainTabs.SelectedIndex = 0;
        mainTabs.Size = new Size(658, 406);
        mainTabs.TabIndex = 7;
        projectPage.Controls.Add(propertiesPanel);
        projectPage.Location = new Point(4, 22);
        projectPage.Margin = new Padding(0);
        projectPage.Name = Strings.Get(796059575);
        projectPage.Size = new Size(650, 380);
        projectPage.TabIndex = 1;
        projectPage.Text = Strings.Get(796059610);
        projectPage.UseVisualStyleBackColor = true;
        propertiesPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        propertiesPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        propertiesPanel.ColumnCount = 1;
        propertiesPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
        propertiesPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20f));
        propertiesPanel.Controls.Add(propertyGrid, 0, 1);
        propertiesPanel.Controls.Add(propertiesToolStrip, 0, 1);
        propertiesPanel.Location = new Point(-3, -3);
        propertiesPanel.Margin = new Padding(0);
        propertiesPanel.Name = Strings.Get(796059622);
        propertiesPanel.RowCount = 2;
        propertiesPanel.RowStyles.Add(new RowStyle());
        propertiesPanel.RowStyles.Add(new RowStyle());
        propertiesPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
        propertiesPanel.Size = new Size(652, 383);
        propertiesPanel.TabIndex = 4;
        propertyGrid.CategoryForeColor = SystemColors.InactiveCaptionText;
        propertyGrid.Dock = DockStyle.Fill;
        propertyGrid.LineColor = SystemColors.ControlDark;
        propertyGrid.Location = new Point(0, 25);
        propertyGrid.Margin = new Padding(0);
        propertyGrid.Name = Strings.Get(796058626);
        propertyGrid.Size = new Size(652, 358);
        propertyGrid.TabIndex = 6;
        propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(OnPropertyValueChanged);
        propertiesToolStrip.GripStyle = ToolStripGripStyle.Hidden;
        propertiesToolStrip.Items.AddRange(new ToolStripItem[] { projectNameLabel, policyLabel });
        propertiesToolStrip.Location = new Point(0, 0);
        propertiesToolStrip.Name = Strings.Get(796058661);
        propertiesToolStrip.Padding = new Padding(3);
        propertiesToolStrip.Size = new Size(652, 25);
        propertiesToolStrip.TabIndex = 0;
        propertiesToolStrip.Text = Strings.Get(796050626);
        projectNameLabel.Name = Strings.Get(796058700);
        projectNameLabel.Size = new Size(12, 16);
        projectNameLabel.Text = Strings.Get(796060929);
        policyLabel.Name = Strings.Get(796058707);
        policyLabel.Size = new Size(15, 16);
        policyLabel.Text = Strings.Get(796058741);
        valuesPage.Controls.Add(valuesPanel);
        valuesPage.Location = new Point(4, 22);
        valuesPage.Name = Strings.Get(796058762);
        valuesPage.Size = new Size(650, 380);
        valuesPage.TabIndex = 2;
        valuesPage.Text = Strings.Get(796058775);
        valuesPage.UseVisualStyleBackColor = true;
        valuesPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        valuesPanel.BackColor = Color.Transparent;
        valuesPanel.ColumnCount = 1;
        valuesPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
        valuesPanel.Controls.Add(valuesContainer, 0, 1);
        valuesPanel.Controls.Add(valuesToolStrip, 0, 0);
        valuesPanel.Dock = DockStyle.Fill;
        valuesPanel.Location = new Point(0, 0);
        valuesPanel.Margin = new Padding(0);
        valuesPanel.Name = Strings.Get(796058793);
        valuesPanel.RowCount = 2;
        valuesPanel.RowStyles.Add(new RowStyle());
        valuesPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
        valuesPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
        valuesPanel.Size = new Size(650, 380);
        valuesPanel.TabIndex = 5;
        valuesContainer.Controls.Add(loadingPicture);
        valuesContainer.Controls.Add(valuesSplit);
        valuesContainer.Dock = DockStyle.Fill;
        valuesContainer.Location = new Point(0, 29);
        valuesContainer.Margin = new Padding(0);
        valuesContainer.Name = Strings.Get(796058827);
        valuesContainer.Size = new Size(650, 351);
        valuesContainer.TabIndex = 6;
        loadingPicture.Anchor = AnchorStyles.None;
        loadingPicture.BackColor = SystemColors.Control;
        loadingPicture.Image = (Image)Icons.Loading();
        loadingPicture.Location = new Point(293, 98);
        loadingPicture.Name = Strings.Get(796058858);
        loadingPicture.Size = new Size(66, 66);
        loadingPicture.TabIndex = 9;
        loadingPicture.TabStop = false;
        loadingPicture.Visible = false;
        valuesSplit.Dock = DockStyle.Fill;
        valuesSplit.Location = new Point(0, 0);
        valuesSplit.Name = Strings.Get(796058892);
        valuesSplit.Orientation = Orientation.Horizontal;
        valuesSplit.Panel1.Controls.Add(valuesGrid);
        valuesSplit.Panel2.Controls.Add(historyView);
        valuesSplit.Panel2.Controls.Add(fileViewer);
        valuesSplit.Size = new Size(650, 351);
        valuesSplit.SplitterDistance = 194;
        valuesSplit.TabIndex = 10;
        valuesGrid.AllowUserToAddRows = false;
        valuesGrid.AllowUserToDeleteRows = false;
        valuesGrid.AllowUserToResizeRows = false;
        alternatingRowStyle.BackColor = SystemColors.GradientInactiveCaption;
        valuesGrid.AlternatingRowsDefaultCellStyle = alternatingRowStyle;
        valuesGrid.AutoGenerateColumns = false;
        valuesGrid.BackgroundColor = SystemColors.Control;
        valuesGrid.BorderStyle = BorderStyle.Fixed3D;
        valuesGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        valuesGrid.Columns.AddRange(new DataGridViewColumn[] { gridImageColumn, gridColumn1, gridColumn2, gridColumn3, gridColumn4, gridColumn5, gridColumn6, gridColumn7, gridColumn8, gridColumn9, gridColumn10 });
        valuesGrid.DataSource = bindingSource;
        valuesGrid.Dock = DockStyle.Fill;
        valuesGrid.SetDoubleBuffered(true);
        valuesGrid.EditMode = DataGridViewEditMode.EditOnEnter;
        valuesGrid.Location = new Point(0, 0);
        valuesGrid.Margin = new Padding(0);
        valuesGrid.Name = Strings.Get(796058896);
        valuesGrid.RowHeadersVisible = false;
        valuesGrid.SelectionMode = DataGridViewSelectionMode.CellSelect;
        valuesGrid.ShowCellErrors = false;
        valuesGrid.Size = new Size(650, 194);
        valuesGrid.TabIndex = 8;
        valuesGrid.CellDoubleClick += new DataGridViewCellEventHandler(OnGridCellDoubleClick);
        valuesGrid.CellEnter += new DataGridViewCellEventHandler(OnGridCellFocusChanged);
        valuesGrid.CellLeave += new DataGridViewCellEventHandler(OnGridCellFocusChanged);
        valuesGrid.DataError += new DataGridViewDataErrorEventHandler(OnGridDataError);
        gridImageColumn.DataPropertyName = Strings.Get(796058931);
        gridImageColumn.HeaderText = string.Empty;
        gridImageColumn.Name = Strings.Get(796058931);
        gridImageColumn.ReadOnly = true;
        gridImageColumn.Resizable = DataGridViewTriState.False;
        gridImageColumn.Width = 20;
        gridColumn1.DataPropertyName = Strings.Get(796059851);
        gridColumn1.HeaderText = Strings.Get(796059851);
        gridColumn1.Name = Strings.Get(796058951);
        gridColumn1.ReadOnly = true;
        gridColumn1.Width = 150;
        gridColumn2.DataPropertyName = Strings.Get(796055327);
        gridColumn2.HeaderText = Strings.Get(796055327);
        gridColumn2.Name = Strings.Get(796058981);
        gridColumn3.DataPropertyName = Strings.Get(796059011);
        gridColumn3.HeaderText = Strings.Get(796060056);
        gridColumn3.Name = Strings.Get(796060056);
        gridColumn3.ReadOnly = true;
        gridColumn4.DataPropertyName = Strings.Get(796059026);
        gridColumn4.HeaderText = Strings.Get(796059041);
        gridColumn4.Name = Strings.Get(796059026);
        gridColumn4.ReadOnly = true;
        gridColumn5.DataPropertyName = Strings.Get(796059057);
        gridColumn5.HeaderText = Strings.Get(796059102);
        gridColumn5.Name = Strings.Get(796059091);
        gridColumn5.ReadOnly = true;
        gridColumn6.DataPropertyName = Strings.Get(796059131);
        gridColumn6.HeaderText = Strings.Get(796058140);
        gridColumn6.Name = Strings.Get(796058151);
        gridColumn6.ReadOnly = true;
        gridColumn6.Width = 120;
        gridColumn7.DataPropertyName = Strings.Get(796058161);
        gridColumn7.HeaderText = Strings.Get(796055257);
        gridColumn7.Name = Strings.Get(796058194);
        gridColumn7.ReadOnly = true;
        gridColumn7.Width = 120;
        gridColumn8.DataPropertyName = Strings.Get(796058236);
        gridColumn8.HeaderText = Strings.Get(796058236);
        gridColumn8.Name = Strings.Get(796058236);
        gridColumn8.ReadOnly = true;
        gridColumn8.Width = 110;
        gridColumn9.DataPropertyName = Strings.Get(796051480);
        gridColumn9.HeaderText = Strings.Get(796051480);
        gridColumn9.Name = Strings.Get(796051480);
        gridColumn9.ReadOnly = true;
        gridColumn9.Width = 200;
        gridColumn10.DataPropertyName = Strings.Get(796058250);
        gridColumn10.HeaderText = Strings.Get(796058250);
        gridColumn10.Name = Strings.Get(796058250);
        gridColumn10.ReadOnly = true;
        bindingSource.DataSource = typeof(FileNodeViewModel);
        historyView.Location = new Point(168, 14);
        historyView.Name = Strings.Get(796058271);
        historyView.SetQuery(null);
        historyView.Size = new Size(630, 250);
        historyView.TabIndex = 1;
        fileViewer.Location = new Point(3, 14);
        fileViewer.Name = Strings.Get(796058285);
        fileViewer.SetNode(null);
        fileViewer.Size = new Size(150, 150);
        fileViewer.TabIndex = 0;
        valuesToolStrip.GripStyle = ToolStripGripStyle.Hidden;
        valuesToolStrip.Items.AddRange(new ToolStripItem[] { readButton, writeButton, liveButton, callButton, valuesSeparator1, copyIdsButton, valuesSeparator2, parentButton, pathLabel });
        valuesToolStrip.Location = new Point(0, 0);
        valuesToolStrip.Name = Strings.Get(796058300);
        valuesToolStrip.Padding = new Padding(3);
        valuesToolStrip.Size = new Size(650, 29);
        valuesToolStrip.TabIndex = 5;
        valuesToolStrip.Text = Strings.Get(796050626);
        readButton.Enabled = false;
        readButton.Image = (Image)Icons.Read();
        readButton.ImageTransparentColor = Color.Magenta;
        readButton.Name = Strings.Get(796058314);
        readButton.Size = new Size(53, 20);
        readButton.Text = Strings.Get(796058327);
        readButton.Click += new EventHandler(OnReadClick);
        writeButton.Enabled = false;
        writeButton.Image = (Image)Icons.Write();
        writeButton.ImageTransparentColor = Color.Magenta;
        writeButton.Name = Strings.Get(796058346);
        writeButton.Size = new Size(55, 20);
        writeButton.Text = Strings.Get(796058356);
        writeButton.Click += new EventHandler(OnWriteClick);
        liveButton.CheckOnClick = true;
        liveButton.Enabled = false;
        liveButton.Image = (Image)Icons.TrafficGreen();
        liveButton.ImageTransparentColor = Color.Magenta;
        liveButton.Name = Strings.Get(796058376);
        liveButton.Size = new Size(94, 20);
        liveButton.Text = Strings.Get(796058415);
        liveButton.CheckedChanged += new EventHandler(OnLiveCheckedChanged);
        callButton.Enabled = false;
        callButton.Image = (Image)Icons.Write();
        callButton.ImageAlign = ContentAlignment.MiddleLeft;
        callButton.ImageTransparentColor = Color.Magenta;
        callButton.Name = Strings.Get(796058429);
        callButton.Size = new Size(92, 20);
        callButton.Text = Strings.Get(796058436);
        callButton.Visible = false;
        callButton.Click += new EventHandler(OnCallClick);
        valuesSeparator1.Name = Strings.Get(796058450);
        valuesSeparator1.Size = new Size(6, 23);
        copyIdsButton.Enabled = false;
        copyIdsButton.Image = (Image)Icons.Copy();
        copyIdsButton.ImageTransparentColor = Color.Magenta;
        copyIdsButton.Name = Strings.Get(796058511);
        copyIdsButton.Size = new Size(101, 20);
        copyIdsButton.Text = Strings.Get(796058543);
        copyIdsButton.Click += new EventHandler(OnCopyIdsClick);
        valuesSeparator2.Name = Strings.Get(796058554);
        valuesSeparator2.Size = new Size(6, 23);
        parentButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
        parentButton.Enabled = false;
        parentButton.Image = (Image)Icons.GoUp();
        parentButton.ImageTransparentColor = Color.Magenta;
        parentButton.Name = Strings.Get(796058583);
        parentButton.Size = new Size(23, 20);
        parentButton.Text = Strings.Get(796058592);
        parentButton.Click += new EventHandler(OnParentClick);
        pathLabel.Name = Strings.Get(796058608);
        pathLabel.Size = new Size(0, 20);
        eventsPage.BackColor = Color.Transparent;
        eventsPage.Controls.Add(eventLog);
        eventsPage.Location = new Point(4, 22);
        eventsPage.Margin = new Padding(0);
        eventsPage.Name = Strings.Get(796057627);
        eventsPage.Size = new Size(650, 380);
        eventsPage.TabIndex = 0;
        eventsPage.Text = Strings.Get(796057636);
        eventLog.Dock = DockStyle.Fill;
        eventLog.Location = new Point(0, 0);
        eventLog.Name = Strings.Get(796049935);
        eventLog.Size = new Size(650, 380);
        eventLog.TabIndex = 0;
        extraColumn18.DataPropertyName = Strings.Get(796059851);
        extraColumn18.HeaderText = Strings.Get(796059851);
        extraColumn18.Name = Strings.Get(796057654);
        extraColumn19.DataPropertyName = Strings.Get(796059011);
        extraColumn19.HeaderText = Strings.Get(796060056);
        extraColumn19.Name = Strings.Get(796057682);
        extraColumn20.DataPropertyName = Strings.Get(796055327);
        extraColumn20.HeaderText = Strings.Get(796055327);
        extraColumn20.Name = Strings.Get(796057742);
        extraColumn21.DataPropertyName = Strings.Get(796051480);
        extraColumn21.HeaderText = Strings.Get(796051480);
        extraColumn21.Name = Strings.Get(796057771);
        extraColumn22.DataPropertyName = Strings.Get(796058236);
        extraColumn22.HeaderText = Strings.Get(796058236);
        extraColumn22.Name = Strings.Get(796057822);
        refreshTimer.Tick += new EventHandler(OnRefreshTimerTick);
        extraImageColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
        extraImageColumn1.DataPropertyName = Strings.Get(796057845);
        imageCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        extraImageColumn1.DefaultCellStyle = imageCellStyle;
        extraImageColumn1.HeaderText = string.Empty;
        extraImageColumn1.Name = Strings.Get(796057859);
        extraImageColumn1.ReadOnly = true;
        extraImageColumn1.Resizable = DataGridViewTriState.False;
        extraImageColumn1.SortMode = DataGridViewColumnSortMode.Automatic;
        extraImageColumn2.DataPropertyName = Strings.Get(796058931);
        extraImageColumn2.HeaderText = Strings.Get(796058931);
        extraImageColumn2.Name = Strings.Get(796057890);
        extraImageColumn2.ReadOnly = true;
        nodeMenu.Items.AddRange(new ToolStripItem[] { copyIdMenuItem, copyValueMenuItem, menuSeparator, copyCodeMenuItem, exportMenuItem });
        nodeMenu.Name = Strings.Get(796057921);
        nodeMenu.Size = new Size(166, 98);
        copyIdMenuItem.Image = (Image)Icons.Copy();
        copyIdMenuItem.Name = Strings.Get(796057956);
        copyIdMenuItem.Size = new Size(165, 22);
        copyIdMenuItem.Text = Strings.Get(796057986);
        copyIdMenuItem.Click += new EventHandler(OnCopyIdMenuClick);
        copyValueMenuItem.Image = (Image)Icons.CopyValue();
        copyValueMenuItem.Name = Strings.Get(796058030);
        copyValueMenuItem.Size = new Size(165, 22);
        copyValueMenuItem.Text = Strings.Get(796058059);
        copyValueMenuItem.Click += new EventHandler(OnCopyValueMenuClick);
        menuSeparator.Name = Strings.Get(796058066);
        menuSeparator.Size = new Size(162, 6);
        copyCodeMenuItem.Image = (Image)Icons.ExportCode();
        copyCodeMenuItem.Name = Strings.Get(796065284);
        copyCodeMenuItem.Size = new Size(165, 22);
        copyCodeMenuItem.Text = Strings.Get(796065312);
        copyCodeMenuItem.ToolTipText = Strings.Get(796065357);
        copyCodeMenuItem.Click += new EventHandler(OnCopyCodeClick);
        exportMenuItem.Image = (Image)Icons.Export();
        exportMenuItem.Name = Strings.Get(796065406);
        exportMenuItem.Size = new Size(165, 22);
        exportMenuItem.Text = Strings.Get(796065435);
        exportMenuItem.Click += new EventHandler(OnExportClick);
        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(941, 456);
        Controls.Add(mainToolStrip);
        Controls.Add(mainSplit);
        Controls.Add(statusStrip);
        Icon = (Icon)resources.GetObject(Strings.Get(796065442));
        MinimumSize = new Size(400, 250);
        Name = Strings.Get(796065459);
        StartPosition = FormStartPosition.CenterScreen;
        Text = Strings.Get(796065474);
        Load += new EventHandler(OnFormLoad);
        statusStrip.ResumeLayout(false);
        statusStrip.PerformLayout();
        treeToolStrip.ResumeLayout(false);
        treeToolStrip.PerformLayout();
        mainToolStrip.ResumeLayout(false);
        mainToolStrip.PerformLayout();
        mainSplit.Panel1.ResumeLayout(false);
        mainSplit.Panel2.ResumeLayout(false);
        ((ISupportInitialize)mainSplit).EndInit();
        mainSplit.ResumeLayout(false);
        treePanel.ResumeLayout(false);
        treePanel.PerformLayout();
        contentPanel.ResumeLayout(false);
        mainTabs.ResumeLayout(false);
        projectPage.ResumeLayout(false);
        propertiesPanel.ResumeLayout(false);
        propertiesPanel.PerformLayout();
        propertiesToolStrip.ResumeLayout(false);
        propertiesToolStrip.PerformLayout();
        valuesPage.ResumeLayout(false);
        valuesPanel.ResumeLayout(false);
        valuesPanel.PerformLayout();
        valuesContainer.ResumeLayout(false);
        ((ISupportInitialize)loadingPicture).EndInit();
        valuesSplit.Panel1.ResumeLayout(false);
        valuesSplit.Panel2.ResumeLayout(false);
        ((ISupportInitialize)valuesSplit).EndInit();
        valuesSplit.ResumeLayout(false);
        ((ISupportInitialize)valuesGrid).EndInit();
        ((ISupportInitialize)bindingSource).EndInit();
        valuesToolStrip.ResumeLayout(false);
        valuesToolStrip.PerformLayout();
        eventsPage.ResumeLayout(false);
        nodeMenu.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// Posted by OnSessionConnecting. Shows the connected button layout while the connection is
    /// being made and sets a status from the string table.
    /// </summary>
    private void ApplyConnecting()
    {
        ShowConnectedState();
        statusLabel.Text = Strings.Get(796054582);
    }

    /// <summary>
    /// Posted by OnSessionDisconnecting. Switches to the disconnected layout while the disconnect
    /// is still under way and sets a status from the string table.
    /// </summary>
    private void ApplyDisconnecting()
    {
        bindingSource.DataSource = null;
        ShowDisconnectedState();
        statusLabel.Text = Strings.Get(796065490);
    }

    /// <summary>
    /// Runs on the UI thread through BeginInvoke from OnItemsChanged, since the timer belongs to
    /// that thread.
    /// </summary>
    private void StartRefreshTimer()
    {
        refreshTimer.Enabled = true;
    }

    [Serializable]
    private sealed partial class CachedDelegates
    {
        /// <summary>
        /// Created on first use in OnTreeAfterSelect and kept for later calls.
        /// </summary>
        public static Func<FileNodeViewModel, bool> NodeFilter;
        /// <summary>
        /// Created on first use in OnCopyIdsClick and kept for later calls.
        /// </summary>
        public static Func<DataGridViewCell, int> CellRowSortKey;
        /// <summary>
        /// Created in SetupTreeDrawing and kept for later calls.
        /// </summary>
        public static DrawTreeNodeEventHandler OwnerDrawHandler;
        /// <summary>
        /// The single instance whose methods the cached delegates point to.
        /// </summary>
        public static readonly CachedDelegates Instance = new CachedDelegates();
    }

    /// <summary>
    /// Browse job for OnTreeAfterSelect. RunBrowse runs on its own thread and holds the session
    /// sync root while it browses children once and reads any missing attributes. It then posts a
    /// CompletionWorker to the UI thread.
    /// </summary>
    private sealed class BrowseWorker
    {
        public WatchSession session;
        public Thread worker;
        public NodeSelectState selectState;

        internal void RunBrowse()
        {
            try
            {
                CompletionWorker completionWorker = new CompletionWorker();
                completionWorker.browseWorker = this;
                completionWorker.completion = null;
                // Holding the sync root keeps this work apart from other reads, writes and browses
                // on the same session.
                lock (session.GetSyncRoot())
                {
                    if (!selectState.node.NodesAlreadyBrowsed)
                    {
                        Action refresh;
                        selectState.owner.LoadChildren(session, selectState.eventArgs.Node, selectState.node, out refresh);
                        // Volatile.Write publishes the action for the UI thread, which reads it
                        // with Volatile.Read. It stays null when the children were browsed earlier
                        // and the tree need not change.
                        Volatile.Write(ref completionWorker.completion, refresh);
                        selectState.node.NodesAlreadyBrowsed = true;
                    }
                    // Gathers the unread attributes of the item and its children into one list, so
                    // ReadAttributes is called once for all of them. For example, an item read
                    // earlier with 3 unread children gives a list of 3. The list stays null, and
                    // nothing is read, when everything is done.
                    List<FileNodeViewModel> pending = null;
                    if (!selectState.node.NodeAttributesAlreadyRead)
                    {
                        if (pending == null)
                        {
                            pending = new List<FileNodeViewModel>();
                        }
                        pending.Add(selectState.node);
                    }
                    foreach (FileNodeViewModel child in selectState.node.Children)
                    {
                        if (!child.NodeAttributesAlreadyRead)
                        {
                            if (pending == null)
                            {
                                pending = new List<FileNodeViewModel>();
                            }
                            pending.Add(child);
                        }
                    }
                    if (pending != null)
                    {
                        session.ReadAttributes(pending);
                        foreach (FileNodeViewModel item in pending)
                        {
                            // The flags are set only after ReadAttributes has returned, so a
                            // failed read leaves them unset for the next selection.
                            item.NodeAttributesAlreadyRead = true;
                        }
                    }
                }
                // BeginInvoke is the thread's last step, so the Join in RunCompletion waits only
                // for the thread to end.
                selectState.owner.BeginInvoke(new Action(completionWorker.RunCompletion));
            }
            catch (Exception ex)
            {
                // Errors are reported with disconnectAfter true, so a failed browse on a connected
                // session disconnects it.
                selectState.owner.ShowError(ex, true);
            }
        }
    }

    /// <summary>
    /// Error state that ShowError runs on the UI thread.
    /// </summary>
    private sealed class ErrorReporter
    {
        public MainWindow owner;
        public bool disconnectAfter;
        public Exception error;

        /// <summary>
        /// If disconnectAfter is true and the session is connected, it is disconnected, and the
        /// disconnect events update the UI. If there is no connection, the UI is put into the
        /// disconnected state right away.
        /// </summary>
        internal void ShowErrorDialog()
        {
            if (owner.m_openClient.Value != null && owner.m_openClient.Value.GetClient() != null
                && (owner.m_openClient.Value.GetClient().State == OpcClientState.Connected || owner.m_openClient.Value.GetClient().State == OpcClientState.Reconnected)
                && disconnectAfter)
            {
                owner.m_openClient.Value.Disconnect();
            }
            else if (owner.m_openClient.Value == null || owner.m_openClient.Value.GetClient() == null
                || (owner.m_openClient.Value.GetClient().State != OpcClientState.Connected && owner.m_openClient.Value.GetClient().State != OpcClientState.Reconnected))
            {
                owner.ShowDisconnectedState();
            }
            owner.statusLabel.Text = string.Concat(Strings.Get(796054594), error.Message);
            Console.WriteLine(error.StackTrace);
            // The dialog type is loaded from the Windows Forms assembly by a name from the string
            // table and built with a PropertyGrid argument. Its message and details are set
            // through properties whose names also come from the string table. The details join a
            // hint, a separator and the full exception text.
            string typeName = Strings.Get(796054612);
            Type dialogType = typeof(Form).Assembly.GetType(typeName);
            using Form dialog = (Form)Activator.CreateInstance(dialogType, new object[] { new PropertyGrid() });
            dialog.TopMost = true;
            dialog.Text = Strings.Get(796051748);
            dialogType.GetProperty(Strings.Get(796054681)).SetValue(dialog, error.Message, null);
            string hint = string.Empty;
            // One specific error message gets an extra hint before the details; other messages get
            // none.
            if (error.Message == Strings.Get(796054699))
            {
                hint = Strings.Get(796054760);
            }
            dialogType.GetProperty(Strings.Get(796054843)).SetValue(dialog, string.Concat(hint, Strings.Get(796054861), error.ToString()), null);
            dialog.ShowDialog();
        }
    }

    /// <summary>
    /// UI-thread half of BrowseWorker, posted once its thread has done its work.
    /// </summary>
    private sealed class CompletionWorker
    {
        public object completion;
        public BrowseWorker browseWorker;

        internal void RunCompletion()
        {
            // Join waits for the browse thread to end, so everything it wrote is complete before
            // the tree and grid use it.
            browseWorker.worker.Join();
            Action refresh = Volatile.Read(ref completion) as Action;
            if (refresh != null)
            {
                refresh.Invoke();
            }
            // The tree is filled either way, but the result is shown only if the user has not
            // selected another node in the meantime.
            if (browseWorker.selectState.tree.SelectedNode == browseWorker.selectState.eventArgs.Node)
            {
                browseWorker.selectState.ShowSelectedNode();
            }
        }
    }

    /// <summary>
    /// Captures the project and session pair when Connect subscribes, because the session events
    /// carry no such pair.
    /// </summary>
    private sealed class SessionHandlers
    {
        public MainWindow owner;
        public KeyValuePair<WatchProject, WatchSession> session;

        internal void HandleSessionConnected(object sender, EventArgs e)
        {
            owner.OnSessionReady(sender, e, session);
        }

        internal void HandleSessionDisconnected(object sender, EventArgs e)
        {
            owner.OnSessionClosed(sender, e, session);
        }
    }

    private sealed class ChildRefresher
    {
        public MainWindow owner;
        public TreeNode node;
        public FileNodeViewModel target;

        internal void RefreshChildren()
        {
            owner.FillTreeNode(node, target.Children);
            // The tree node now holds the children, so a later expand must not replace them.
            target.TreeViewItemsAlreadyAdded = true;
        }
    }

    /// <summary>
    /// State for one certificate prompt, filled in OnCertificateValidationFailed and run on the UI
    /// thread through Invoke.
    /// </summary>
    private sealed class CertificatePrompt
    {
        public MainWindow owner;
        public OpcCertificateValidationFailedEventArgs validationArgs;
        public bool isTrusted;
        public OpcClient client;
        public OpcCertificateStoreInfo trustedStore;
        public DialogResult answer;
        public string message;

        /// <summary>
        /// A first Yes accepts the certificate for this connection. A second Yes, to a question
        /// naming the endpoint URL, also adds it to the trusted peer store, so
        /// OnCertificateValidationFailed accepts it without asking next time. A No to the first
        /// question leaves Accept as it was.
        /// </summary>
        internal void Prompt()
        {
            answer = MessageBox.Show(owner, message, owner.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
            if (answer == DialogResult.Yes)
            {
                validationArgs.Accept = true;
                if (!isTrusted)
                {
                    message = string.Format(Icons.TrustPeerQuestion(), client.UsedEndpoint.Url);
                    answer = MessageBox.Show(owner, message, owner.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (answer == DialogResult.Yes)
                    {
                        trustedStore.Add(validationArgs.Certificate);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Root refresh job started by RefreshSession.
    /// </summary>
    private sealed class SessionRefreshWorker
    {
        public KeyValuePair<WatchProject, WatchSession> session;
        public MainWindow owner;
        public Thread worker;
        public Action completion;

        internal void RunRefresh()
        {
            try
            {
                lock (session.Value.GetSyncRoot())
                {
                    session.Value.LoadRootItems();
                }
                // The completion delegate is created once and reused if RunRefresh runs again.
                owner.BeginInvoke(completion ?? (completion = new Action(UpdateTree)));
            }
            catch (Exception ex)
            {
                // A failed load is reported with disconnectAfter true, so a live session is
                // disconnected.
                owner.ShowError(ex, true);
            }
        }

        /// <summary>
        /// Runs on the UI thread. After joining the worker, it turns the root items into tree nodes
        /// on a detached node, and those replace the project node's children before the node is
        /// expanded. The grid then shows the roots through a holder item, as OnTreeAfterSelect
        /// does.
        /// </summary>
        internal void UpdateTree()
        {
            worker.Join();
            TreeNode detachedNode = new TreeNode();
            if (session.Value.GetRootItems().Count != 0)
            {
                owner.FillTreeNode(detachedNode, session.Value.GetRootItems());
            }
            TreeNode projectNode = owner.FindProjectNode(session);
            if (projectNode != null)
            {
                projectNode.Nodes.Clear();
                foreach (TreeNode node in detachedNode.Nodes)
                {
                    projectNode.Nodes.Add(node);
                }
                projectNode.Expand();
            }
            owner.nodeTree.Focus();
            FileNodeViewModel rootHolder = new FileNodeViewModel();
            rootHolder.Children.AddRange(session.Value.GetRootItems());
            owner.ShowNode(session.Value, rootHolder);
        }
    }

    /// <summary>
    /// Live-mode subscribe job started by ShowNode.
    /// </summary>
    private sealed class LoadWorker
    {
        public WatchSession session;
        public FileNodeViewModel node;
        public MainWindow owner;
        public Thread worker;
        public Action completion;

        /// <summary>
        /// An exception from SubscribeItem is reported, and FinishLoad is posted after it too, so
        /// the form does not stay disabled.
        /// </summary>
        internal void RunLoad()
        {
            try
            {
                session.SubscribeItem(node);
            }
            catch (Exception ex)
            {
                owner.ShowError(ex, false);
            }
            // The completion delegate is created once and reused if RunLoad runs again.
            owner.BeginInvoke(completion ?? (completion = new Action(FinishLoad)));
        }

        /// <summary>
        /// Joins the finished thread, then re-enables the three parts that ShowNode disabled.
        /// </summary>
        internal void FinishLoad()
        {
            worker.Join();
            owner.mainTabs.Enabled = true;
            owner.mainToolStrip.Enabled = true;
            owner.treePanel.Enabled = true;
        }
    }

    private sealed partial class LiveUpdateWorker
    {
        /// <summary>
        /// Job state that OnLiveCheckedChanged fills before starting the thread.
        /// </summary>
        public MainWindow owner;
        public FileNodeViewModel node;
        /// <summary>
        /// The live button's checked state at the time the thread was started.
        /// </summary>
        public bool liveUpdate;
        public Thread thread;
        public Action completion;
    }

    private sealed partial class SessionConnectedState
    {
        /// <summary>
        /// Filled by OnSessionReady with the pair captured in SessionHandlers.
        /// </summary>
        public MainWindow owner;
        public KeyValuePair<WatchProject, WatchSession> session;
    }

    private sealed partial class ExpandWorker
    {
        /// <summary>
        /// Filled by OnTreeBeforeExpand with the item being expanded, the expand arguments and the
        /// session of the node's project.
        /// </summary>
        public FileNodeViewModel node;
        public MainWindow owner;
        public TreeViewCancelEventArgs eventArgs;
        public WatchSession session;
        public Thread worker;
    }

    private sealed partial class SessionDisconnectState
    {
        /// <summary>
        /// Filled by OnSessionClosed with the pair captured in SessionHandlers.
        /// </summary>
        public MainWindow owner;
        public KeyValuePair<WatchProject, WatchSession> session;
    }

    private sealed class ExpandCompletion
    {
        /// <summary>
        /// Holds a refresh object together with the ExpandWorker it belongs to.
        /// </summary>
        public object refresh;
        public ExpandWorker expandWorker;
    }

    private sealed partial class NodeSelectState
    {
        /// <summary>
        /// Filled by OnTreeAfterSelect. node is the selected browse item and stays null for project
        /// nodes.
        /// </summary>
        public MainWindow owner;
        public TreeViewEventArgs eventArgs;
        public TreeView tree;
        public FileNodeViewModel node;
    }
}
