/*
 * Tests the Values page against the shared StandInServer: browsing, read, write, arrays, live
 * updates, method calls, copying node ids, file nodes and history. Each test opens its own
 * MainWindowHost from a projects file pointing at the server. Show reaches a node by selecting it
 * in the tree and waiting until the grid lists its rows, and the test then clicks toolbar or menu
 * items. Results are checked on the rows' FileNodeViewModel objects and on the server itself
 * through a separate OpcClient, which OnServer opens and closes for each check. Non-public fields
 * and handlers are reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Opc.UaFx;
using Opc.UaFx.Client;
using OpcWatch;
using Xunit;

/// <summary>
/// The Values page of a connected project, driven through the main
/// window's tree, buttons and menus. The tests share one server; each reads what it needs from the
/// server first, so their order does not matter.
/// </summary>
public class ValuesTests : IClassFixture<StandInServer>
{
    private readonly StandInServer server;

    public ValuesTests(StandInServer server)
    {
        this.server = server;
    }

    [Fact]
    public void BrowseLoadsSortedChildrenOnDemandWithARowEach()
    {
        using (MainWindowHost host = this.Open())
        {
            TreeNode objects = host.Select("Objects");
            TreeNode machine = WaitForNode(host, objects, "Machine");
            // Not yet expanded or selected: only the placeholder that gives the expand arrow.
            Assert.Null(host.Invoke(() => machine.Nodes.Cast<TreeNode>().Single().Tag));

            List<FileNodeViewModel> rows = Show(host, "Objects", "Machine");
            // The node is read again from the tree's selection, so the checks use the node that
            // Show selected.
            machine = host.Invoke(() => host.Get<TreeView>("nodeTree").SelectedNode);

            // The tree and the grid must both list the children in exactly this order.
            // Assert.Equal compares the sequences element by element.
            string[] expected = { "Add", "Reset", "Log", "Counter", "Mode", "Name", "Running", "Setpoints", "Settings", "Speed", "SerialNumber" };
            Assert.Equal(expected, host.Invoke(() => machine.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
            Assert.Equal(expected, rows.Select(r => r.Name));
            FileNodeViewModel counter = rows.Single(r => r.Name == "Counter");
            Assert.Equal(WatchNodeDataType.Int32, counter.DataType);
            // CurrentReadOrWrite here and CurrentRead for SerialNumber below are what separate a
            // writable row from a read-only one.
            Assert.Equal(OpcAccessLevel.CurrentReadOrWrite, counter.AccessLevel);
            Assert.Equal(OpcStatusCode.Good, counter.StatusCode);
            Assert.NotNull(counter.SourceTimestamp);
            Assert.NotNull(counter.ServerTimestamp);
            FileNodeViewModel serial = rows.Single(r => r.Name == "SerialNumber");
            Assert.Equal("M-0001", serial.Value);
            Assert.Equal(OpcAccessLevel.CurrentRead, serial.AccessLevel);
            Assert.Equal(WatchNodeDataType.Enumeration, rows.Single(r => r.Name == "Mode").DataType);
            Assert.Equal(WatchNodeDataType.ExtensionObject, rows.Single(r => r.Name == "Settings").DataType);
        }
    }

    [Fact]
    public void ReadTakesValuesStatusAndTimestampsFromTheServer()
    {
        using (MainWindowHost host = this.Open())
        {
            FileNodeViewModel counter = Show(host, "Objects", "Machine").Single(r => r.Name == "Counter");
            DateTime? before = counter.ServerTimestamp;
            // Random.Next with an exclusive upper bound gives a value from 1000 to 99999. The
            // server is therefore unlikely to hold it already, so equality proves a fresh read.
            int value = new Random().Next(1000, 100000);
            this.WriteOnServer("ns=2;s=Machine/Counter", value);
            // The short pause lets the server's clock move on, so the new ServerTimestamp is
            // strictly later than the old one.
            Thread.Sleep(20);

            host.Click("readButton");

            Assert.Equal(value, counter.ValueSave);
            Assert.Equal(OpcStatusCode.Good, counter.StatusCode);
            Assert.True(counter.ServerTimestamp > before);
            // An int formatted without a format string has no group separators, so a value such as
            // 12345 is copied as "12345".
            Assert.Equal(value.ToString(CultureInfo.CurrentCulture), CopyFromMenu(host, "Counter", "copyValueMenuItem"));
        }
    }

    [Fact]
    public void WritePutsTheRowsValueOnTheServerButNotAReadOnlyOne()
    {
        using (MainWindowHost host = this.Open())
        {
            List<FileNodeViewModel> rows = Show(host, "Objects", "Machine");
            FileNodeViewModel counter = rows.Single(r => r.Name == "Counter");
            FileNodeViewModel speed = rows.Single(r => r.Name == "Speed");
            int value = new Random().Next(1000, 100000);
            // The rows are bound to the grid, so their values are set on the window's thread, as
            // the grid's own edits would be.
            host.Invoke(() =>
            {
                counter.ValueSave = value;
                // Speed also gets a value, but the server must keep its own value and the row's
                // status must stay Good.
                speed.ValueSave = -1.0;
            });

            host.Click("writeButton");

            Assert.Equal(value, this.ReadOnServer("ns=2;s=Machine/Counter"));
            Assert.NotEqual(-1.0, this.ReadOnServer("ns=2;s=Machine/Speed"));
            // A write the server refused would have put its bad status on the row.
            Assert.Equal(OpcStatusCode.Good, speed.StatusCode);
        }
    }

    [Fact]
    public void ArrayShowsItsFirstElementsAndWritingOneWritesTheWholeArray()
    {
        using (MainWindowHost host = this.Open())
        {
            // Setting the limit on the first root's project caps the array at three rows.
            host.Invoke(() => ((WatchProject)host.Get<TreeView>("nodeTree").Nodes[0].Tag).MaxVirtualArrayItems = 3);
            // The array is read before the page opens, so the final comparison covers every
            // element, not just the three shown.
            int[] before = (int[])this.ReadOnServer("ns=2;s=Machine/Setpoints");

            List<FileNodeViewModel> rows = Show(host, "Objects", "Machine", "Setpoints");

            Assert.Equal(new[] { "Setpoints[0]", "Setpoints[1]", "Setpoints[2]" }, rows.Select(r => r.Name));
            Assert.Equal(before.Take(3).Cast<object>(), rows.Select(r => r.ValueSave));
            host.Invoke(() => rows[1].ValueSave = before[1] + 1);
            host.Click("writeButton");
            // Only element 1 changes. Comparing the whole array shows that every other element,
            // shown or not, was written back unchanged.
            before[1]++;
            Assert.Equal(before, this.ReadOnServer("ns=2;s=Machine/Setpoints"));
        }
    }

    [Fact]
    public void LiveUpdatesTheRowsUntilItIsTurnedOff()
    {
        using (MainWindowHost host = this.Open())
        {
            FileNodeViewModel speed = Show(host, "Objects", "Machine").Single(r => r.Name == "Speed");
            HashSet<object> seen = new HashSet<object>();

            host.Click("liveButton");
            // Count is checked only after a new value is added, so the wait ends as soon as the
            // third distinct value arrives, within the longer limit of 6000.
            Assert.True(StandInServer.WaitUntil(() => seen.Add(speed.ValueSave) && seen.Count == 3, 6000));

            host.Click("liveButton");
            // Turning live off enables the tree panel again. Waiting for that makes sure the value
            // is sampled only after the switch has finished.
            Assert.True(StandInServer.WaitUntil(() => host.Invoke(() => host.Get<Control>("treePanel").Enabled)));
            object last = speed.ValueSave;
            // While live, Speed kept changing, as the first half showed. An equal value after the
            // pause therefore means updates stopped.
            Thread.Sleep(2500);
            Assert.Equal(last, speed.ValueSave);
        }
    }

    [Fact]
    public void CallStartsAtDefaultsAndShowsTheServersOutputs()
    {
        using (MainWindowHost host = this.Open())
        {
            List<FileNodeViewModel> inputs = Show(host, "Objects", "Machine", "Add");
            Assert.Equal(new[] { "a", "b" }, inputs.Select(r => r.Name));
            // Every input row of Add starts at the int value 0.
            Assert.All(inputs, r => Assert.Equal(0, r.ValueSave));
            host.Invoke(() =>
            {
                inputs[0].ValueSave = 20;
                inputs[1].ValueSave = 22;
            });
            // The answering task is started before the click so the result window is caught as it
            // opens. Result blocks until its text is read, and 20 + 22 must come back as "42".
            Task<string> result = AnswerResultWindow();
            host.Click("callButton");
            Assert.Equal("42", result.Result);

            // Reset has no outputs: the message box comes, and the server did the call.
            List<FileNodeViewModel> reset = Show(host, "Objects", "Machine", "Reset");
            int value = new Random().Next(1000, 100000);
            // The server writes Reset's single input to Counter, so reading Counter afterwards
            // proves the call ran.
            host.Invoke(() => reset[0].ValueSave = value);
            Task<string> box = Dialogs.AnswerMessageBox(DialogResult.OK);
            host.Click("callButton");
            box.Wait();
            Assert.Equal(value, this.ReadOnServer("ns=2;s=Machine/Counter"));
        }
    }

    [Fact]
    public void CopyIdsPutsTheIdsOnTheClipboardOnePerLine()
    {
        using (MainWindowHost host = this.Open())
        {
            List<FileNodeViewModel> rows = Show(host, "Objects", "Machine");
            // With every row selected, the copy must give each NodeId in grid order, joined by
            // Environment.NewLine. Because StringSplitOptions.None keeps empty parts, a trailing
            // newline would make the sequences differ.
            host.Invoke(() => host.Get<DataGridView>("valuesGrid").SelectAll());

            host.Click("copyIdsButton");

            Assert.Equal(rows.Select(r => r.NodeId), Clipboard(host).Split(new[] { Environment.NewLine }, StringSplitOptions.None));
            Assert.Contains("ns=2;s=Machine/Speed", rows.Select(r => r.NodeId));
            Assert.Equal("ns=2;s=Machine/Counter", CopyFromMenu(host, "Counter", "copyIdMenuItem"));
        }
    }

    [Fact]
    public void FileNodeShowsItsContentReadsAgainAndSaves()
    {
        using (MainWindowHost host = this.Open())
        {
            Show(host, "Objects", "Machine", "Log");
            FileViewerControl viewer = host.Get<FileViewerControl>("fileViewer");
            TextBox content = Field<TextBox>(viewer, "contentTextBox");
            string text = null;
            // The lambda yields null until the viewer is visible, which keeps the wait polling
            // until the loaded content is shown.
            Assert.True(StandInServer.WaitUntil(() => (text = host.Invoke(() => viewer.Visible ? content.Text : null)) != null));
            Assert.StartsWith("Machine log", text);
            Assert.Contains("tool changed", text);

            FileNodeViewModel log = viewer.GetNode();
            // The combo index is cast from FileViewMode.Hex, so this relies on the list following
            // the enum's order.
            host.Invoke(() => Field<ToolStripComboBox>(viewer, "modeList").SelectedIndex = (int)FileViewMode.Hex);
            // Each hex line holds an eight-digit offset, sixteen byte values and then the same
            // bytes as text.
            Assert.StartsWith("00000000  4D 61 63 68 69 6E 65 20 6C 6F 67 0A 32 30 32 34  Machine log.2024", host.Invoke(() => content.Text));

            // FileData is emptied first, so the equality below holds only if the refresh fetched
            // the bytes again.
            log.FileData = new byte[0];
            host.Invoke(() => Field<ToolStripItem>(viewer, "refreshCommand").PerformClick());
            // The fetched bytes, decoded as UTF-8, must give the same text that was shown before.
            Assert.Equal(text, Encoding.UTF8.GetString(log.FileData));

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            try
            {
                Task dialog = Dialogs.AcceptFileDialog(file);
                host.Invoke(() => Field<ToolStripItem>(viewer, "saveCommand").PerformClick());
                dialog.Wait();
                Assert.Equal(text, File.ReadAllText(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }

    [Fact]
    public void HistoryListsThePastValuesWithTimestampsAndStatus()
    {
        using (MainWindowHost host = this.Open())
        {
            // The pause lets the server gather past Speed values before the page asks for them,
            // since at least two entries are required.
            Thread.Sleep(2000);
            Show(host, "Objects", "Machine", "Speed");
            HistoryView view = host.Get<HistoryView>("historyView");
            ListView list = Field<ListView>(view, "historyList");
            string[][] items = null;
            Assert.True(StandInServer.WaitUntil(() => (items = host.Invoke(() => view.Visible
                ? list.Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray()
                : null)) != null));

            Assert.True(items.Length >= 2);
            // The columns are time, value and status, parsed in the current culture. The times
            // must already be in ascending order.
            DateTime[] times = items.Select(i => DateTime.Parse(i[0], CultureInfo.CurrentCulture)).ToArray();
            Assert.Equal(times.OrderBy(t => t), times);
            // Every past Speed value must lie between 30 and 70 inclusive.
            Assert.All(items, i => Assert.InRange(double.Parse(i[1], CultureInfo.CurrentCulture), 30.0, 70.0));
            Assert.All(items, i => Assert.Equal("Good", i[2]));
        }
    }

    private MainWindowHost Open()
    {
        return new MainWindowHost(MainWindowHost.WriteProjectsFile(this.server.Address));
    }

    /// <summary>
    /// Selects the node as the user does and waits until the grid shows its rows: its children, or
    /// the node itself when it has none.
    /// </summary>
    internal static List<FileNodeViewModel> Show(MainWindowHost host, params string[] path)
    {
        // The selected node's Tag is the model whose Children the grid must match.
        FileNodeViewModel node = (FileNodeViewModel)host.Select(path).Tag;
        List<FileNodeViewModel> rows = null;
        // The wait ends only when the rows are present, they equal the node's children in order
        // (or the node alone when it has none), and the tree panel is enabled again.
        Assert.True(StandInServer.WaitUntil(() =>
        {
            rows = host.Invoke(() => host.Get<DataGridView>("valuesGrid").Rows.Cast<DataGridViewRow>().Select(r => (FileNodeViewModel)r.DataBoundItem).ToList());
            // The grid is cleared while the node loads; its children are complete once it shows them.
            return rows.Count != 0 && rows.SequenceEqual(node.Children.Count == 0 ? new List<FileNodeViewModel> { node } : node.Children)
                && host.Invoke(() => host.Get<Control>("treePanel").Enabled);
        }));
        return rows;
    }

    private static TreeNode WaitForNode(MainWindowHost host, TreeNode parent, string text)
    {
        TreeNode node = null;
        // FirstOrDefault yields null until a child with that text has loaded, which keeps the wait
        // polling.
        Assert.True(StandInServer.WaitUntil(() => (node = host.Invoke(() => parent.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == text))) != null));
        return node;
    }

    /// <summary>
    /// Right-clicks the child of Machine in the tree (expanded as the user does first) and clicks
    /// the menu item; the clipboard's text.
    /// </summary>
    private static string CopyFromMenu(MainWindowHost host, string child, string menuItem)
    {
        TreeNode node = host.Select("Objects", "Machine", child);
        // Calls the window's non-public handler with right-button event arguments, so the node
        // menu opens for this node as a real right click would.
        host.Invoke(() => typeof(MainWindow).GetMethod("OnTreeNodeMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(host.Form, new object[] { host.Get<TreeView>("nodeTree"), new TreeNodeMouseClickEventArgs(node, MouseButtons.Right, 1, 0, 0) }));
        host.Click(menuItem);
        host.Invoke(() => host.Get<ContextMenuStrip>("nodeMenu").Close());
        return Clipboard(host);
    }

    // The clipboard is read on the window's STA thread.
    private static string Clipboard(MainWindowHost host)
    {
        return host.Invoke(() => System.Windows.Forms.Clipboard.GetText());
    }

    /// <summary>
    /// Reads the text of the next call result window and closes it.
    /// </summary>
    private static Task<string> AnswerResultWindow()
    {
        return Task.Run(() =>
        {
            string text = null;
            Assert.True(StandInServer.WaitUntil(() =>
            {
                // The list changes while the UI thread opens the window.
                try
                {
                    // OpenForms is copied with ToArray, and InvalidOperationException is caught. A
                    // form that opens or closes during the check then just means trying again.
                    return Application.OpenForms.Cast<Form>().ToArray().Any(form => !(form is MainWindow) && (bool)form.Invoke((Func<bool>)(() =>
                    {
                        // The result window is the first visible form, other than MainWindow, that
                        // has a TextBox. Its text is read and the form is closed on that form's
                        // own thread.
                        TextBox box = form.Controls.OfType<TextBox>().FirstOrDefault();
                        if (box == null || !form.Visible)
                        {
                            return false;
                        }
                        text = box.Text;
                        form.Close();
                        return true;
                    })));
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
            }));
            return text;
        });
    }

    private static T Field<T>(object owner, string name)
    {
        // Only non-public instance fields are searched. A wrong name makes GetField return null,
        // and the call then throws.
        return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }

    // The server's own value, read by a client of the test's own.
    private object ReadOnServer(string nodeId)
    {
        return this.OnServer(client => client.ReadNodes(new[] { new OpcReadNode(OpcNodeId.Parse(nodeId)) }).Single().Value);
    }

    private void WriteOnServer(string nodeId, object value)
    {
        this.OnServer(client => client.WriteNodes(new[] { new OpcWriteNode(OpcNodeId.Parse(nodeId), value) }));
    }

    private object OnServer(Func<OpcClient, object> action)
    {
        // A new client is made for every call. It connects, runs the action, and is always
        // disconnected in finally, even when the action throws.
        OpcClient client = new OpcClient(new Uri(this.server.Address));
        // The test's own client accepts the server's certificate without checking a trust store.
        client.Security.AutoAcceptUntrustedCertificates = true;
        client.Connect();
        try
        {
            return action(client);
        }
        finally
        {
            client.Disconnect();
        }
    }
}
