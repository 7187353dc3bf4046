using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Opc.UaFx;
using Opc.UaFx.Client;
using OpcWatch;
using Xunit;

/// <summary>
/// The rules the Values jobs rest on: how array elements are written, when a selected node is
/// browsed again, and the order of a node's children.
/// </summary>
public class ModelRulesTests : IClassFixture<StandInServer>
{
    private readonly StandInServer server;

    public ModelRulesTests(StandInServer server)
    {
        this.server = server;
    }

    /// <summary>
    /// Elements and a plain variable in one batch: the changed elements go into one write of the
    /// whole array, sent after the plain variable, and each result comes back to its own row.
    /// </summary>
    [Fact]
    public void ElementsInOneBatchAreWrittenAsOneArrayAndResultsGoBackToTheirRows()
    {
        WatchProject project = new WatchProject { ServerAddress = this.server.Address, AutoAcceptUntrustedCertificates = true };
        OpcClient client = project.CreateClient();
        client.Connect();
        try
        {
            WatchSession session = new WatchSession(project, client);
            session.LoadRootItems();
            // Loaded as expanding Objects and Machine loads them.
            FileNodeViewModel objects = session.GetRootItems().Single(n => n.Name == "Objects");
            session.LoadChildren(objects);
            FileNodeViewModel machine = objects.Children.Single(n => n.Name == "Machine");
            session.LoadChildren(machine);
            FileNodeViewModel counter = machine.Children.Single(n => n.Name == "Counter");
            FileNodeViewModel[] elements = machine.Children.Single(n => n.Name == "Setpoints").Children.ToArray();
            int[] expected = elements.Select(e => (int)e.ValueSave).ToArray();
            expected[0] = 7;
            expected[3] = 9;
            elements[0].ValueSave = 7;
            elements[3].ValueSave = 9;
            // A string for an Int32 variable: the server refuses that write alone.
            counter.ValueSave = "text";
            elements[0].StatusCode = OpcStatusCode.Bad;

            session.WriteItems(new[] { elements[0], counter, elements[3] });

            Assert.Equal(expected, client.ReadNodes(new[] { new OpcReadNode(OpcNodeId.Parse("ns=2;s=Machine/Setpoints")) }).Single().Value);
            Assert.Equal(OpcStatusCode.Good, elements[0].StatusCode);
            Assert.Equal(OpcStatusCode.BadTypeMismatch, counter.StatusCode);
        }
        finally
        {
            client.Disconnect();
        }
    }

    /// <summary>
    /// A node whose children came from expanding it in the tree has rows without data types; when
    /// it is selected, it is browsed again so the rows get them. A node whose rows were all read is
    /// shown from the model as it is.
    /// </summary>
    [Fact]
    public void SelectingANodeWithUnreadChildrenReadsThemAgain()
    {
        using (MainWindowHost host = new MainWindowHost(MainWindowHost.WriteProjectsFile(this.server.Address)))
        {
            ValuesTests.Show(host, "Objects");
            host.Select("Objects", "Machine", "Counter");
            FileNodeViewModel counter = ValuesTests.Show(host, "Objects", "Machine", "Counter").Single();
            Assert.Equal(WatchNodeDataType.Int32, counter.DataType);
            FileNodeViewModel speed = counter.Parent.Children.Single(n => n.Name == "Speed");
            Assert.False(speed.NodeAttributesAlreadyRead);

            ValuesTests.Show(host, "Objects", "Machine");

            Assert.Equal(WatchNodeDataType.Double, speed.DataType);
            speed.DataType = WatchNodeDataType.Null;
            ValuesTests.Show(host, "Objects", "Machine", "Counter");
            ValuesTests.Show(host, "Objects", "Machine");
            Assert.Equal(WatchNodeDataType.Null, speed.DataType);
        }
    }

    /// <summary>
    /// Array elements sort by index, so "[10]" comes after "[9]", in the tree and in the grid.
    /// </summary>
    [Fact]
    public void ElementsAreOrderedByIndex()
    {
        OpcClient client = new OpcClient(new Uri(this.server.Address));
        client.Security.AutoAcceptUntrustedCertificates = true;
        client.Connect();
        client.WriteNodes(new[] { new OpcWriteNode(OpcNodeId.Parse("ns=2;s=Machine/Setpoints"), Enumerable.Range(0, 12).ToArray()) });
        client.Disconnect();
        using (MainWindowHost host = new MainWindowHost(MainWindowHost.WriteProjectsFile(this.server.Address)))
        {
            List<FileNodeViewModel> rows = ValuesTests.Show(host, "Objects", "Machine", "Setpoints");

            Assert.Equal(Enumerable.Range(0, 12).Select(i => "Setpoints[" + i + "]"), rows.Select(r => r.Name));
            Assert.Equal(rows.Select(r => r.Name), host.Invoke(() => host.Get<TreeView>("nodeTree").SelectedNode.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
        }
    }
}
