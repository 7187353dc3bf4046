using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Opc.UaFx;
using Opc.UaFx.Client;
using Xunit;

public class TypeSystemTests : IClassFixture<StandInServer>
{
    private const string NothingCopied = "nothing copied";

    private static readonly string MachineNodeSet = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Machine.NodeSet2.xml");

    private readonly StandInServer server;

    public TypeSystemTests(StandInServer server)
    {
        this.server = server;
    }

    /// <summary>
    /// Each kind of node goes to its own generator; the code names the type's fields or
    /// the method's arguments and calls the method on its owner.
    /// </summary>
    [Theory]
    [InlineData("Objects/Machine/Settings", "public class MachineSettings", "public double MaxSpeed { get; set; }", "public string Label { get; set; }", "public bool Enabled { get; set; }")]
    [InlineData("Types/DataTypes/BaseDataType/Enumeration/MachineMode", "public enum MachineMode", "Stopped = 0,", "Running = 1,", "Maintenance = 2,")]
    [InlineData("Types/ObjectTypes/BaseObjectType/MachineType", "public class MachineType", "public double Speed { get; set; }", "public void Reset(int counter)", "Client.CallMethod(OpcNodeId.Parse(NodeId), OpcNodeId.Parse(\"ns=2;i=1003\"), counter);")]
    [InlineData("Objects/Machine/Add", "public static void Add(OpcClient client, int a, int b, out int sum)", "object[] outputs = client.CallMethod(OpcNodeId.Parse(\"ns=2;s=Machine\"), OpcNodeId.Parse(\"ns=2;s=Machine/Add\"), a, b);", "sum = (int)outputs[0];")]
    public void CopyCodePutsTheNodesCSharpOnTheClipboard(string path, params string[] lines)
    {
        using (MainWindowHost host = new MainWindowHost(MainWindowHost.WriteProjectsFile(this.server.Address)))
        {
            string code = CopyCode(host, path.Split('/'));

            foreach (string line in lines)
            {
                Assert.Contains(line, code.Split('\n').Select(l => l.Trim()));
            }
        }
    }

    /// <summary>
    /// A built-in type such as Int32 has no code of its own: the clipboard keeps what it held.
    /// </summary>
    [Fact]
    public void CopyCodeOfABuiltInTypeLeavesTheClipboard()
    {
        using (MainWindowHost host = new MainWindowHost(MainWindowHost.WriteProjectsFile(this.server.Address)))
        {
            Assert.Equal(NothingCopied, CopyCode(host, "Objects", "Machine", "Counter"));
        }
    }

    /// <summary>
    /// The save dialog's extension picks the format by a hidden text; with it empty every
    /// name ends with it, so the node set is written whatever the user types.
    /// </summary>
    [Fact]
    public void ExportWritesTheServersTypeSystemAsANodeSet()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
        try
        {
            using (MainWindowHost host = new MainWindowHost(MainWindowHost.WriteProjectsFile(this.server.Address)))
            {
                host.Select("Objects");
                RightClick(host, host.Invoke(() => host.Get<TreeView>("nodeTree").Nodes[0]));
                Task answer = Dialogs.AcceptFileDialog(file);
                host.Click("exportMenuItem");
                answer.Wait();
            }

            AssertSameTypes(OpcNodeSet.Load(MachineNodeSet), OpcNodeSet.Load(file));
        }
        finally
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// The loaded node set is written again with its data types and type items.
    /// </summary>
    [Fact]
    public void ConvertWritesTheNodeSetAgain()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        try
        {
            using (MainWindowHost host = new MainWindowHost())
            {
                Task answers = Dialogs.AcceptFileDialog(MachineNodeSet).ContinueWith(open => Dialogs.AcceptFileDialog(file)).Unwrap();
                host.Click("convertButton");
                answers.Wait();
            }

            AssertSameTypes(OpcNodeSet.Load(MachineNodeSet), OpcNodeSet.Load(file));
        }
        finally
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// A node set without data types of its own, and a file that is no node set, end after the
    /// open dialog: no save dialog comes, so nothing is written.
    /// </summary>
    [Theory]
    [InlineData("<UANodeSet xmlns=\"http://opcfoundation.org/UA/2011/03/UANodeSet.xsd\"><NamespaceUris><Uri>urn:thing</Uri></NamespaceUris>"
        + "<UAObject NodeId=\"ns=1;i=1\" BrowseName=\"1:Thing\"><DisplayName>Thing</DisplayName></UAObject></UANodeSet>")]
    [InlineData("no node set")]
    public void ConvertOfAFileWithoutTypeSystemWritesNothing(string content)
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, content);
        try
        {
            using (MainWindowHost host = new MainWindowHost())
            {
                Task click = Task.Run(() => host.Click("convertButton"));
                Dialogs.AcceptFileDialog(file).Wait();
                bool ended = click.Wait(15000);
                if (!ended)
                {
                    // A save dialog came: it is answered, so that the window can close.
                    Dialogs.AcceptFileDialog(file + ".xml").Wait();
                }

                Assert.True(ended, "A save dialog came.");
            }
        }
        finally
        {
            File.Delete(file);
            File.Delete(file + ".xml");
        }
    }

    /// <summary>
    /// Opens the node's context menu as a right click does and clicks Copy Code; the clipboard's
    /// text, NothingCopied when the click put nothing there.
    /// </summary>
    private static string CopyCode(MainWindowHost host, params string[] path)
    {
        RightClick(host, host.Select(path));
        host.Invoke(() => Clipboard.SetText(NothingCopied));
        host.Click("copyCodeMenuItem");
        return host.Invoke(() => Clipboard.GetText());
    }

    private static void RightClick(MainWindowHost host, TreeNode node)
    {
        TreeView tree = host.Get<TreeView>("nodeTree");
        MethodInfo raise = typeof(TreeView).GetMethod("OnNodeMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
        host.Invoke(() => raise.Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Right, 1, 0, 0) }));
    }

    /// <summary>
    /// The written node set holds the source's own data types with the same fields, and its
    /// object type with the type's variable and method.
    /// </summary>
    private static void AssertSameTypes(OpcNodeSet expected, OpcNodeSet actual)
    {
        Func<OpcNodeSet, string[]> describe = nodeSet => nodeSet.GetDataTypeSystem().GetTypes().Where(type => !type.IsBuiltIn)
            .OrderBy(type => type.TypeId.ToString())
            .Select(type => type.TypeId + " " + type.Name.Value + " " + type.BaseTypeId + ": " + string.Join(", ", type.Fields.Select(field =>
                field.Name + " " + field.DataTypeId + " " + field.ValueRank + " " + field.Value + " " + field.Description)))
            .ToArray();
        Assert.Equal(describe(expected), describe(actual));
        Assert.Equal(2, describe(actual).Length);
        OpcNodeInfo machineType = actual.BrowseNode(OpcNodeId.Parse("ns=2;i=1001"));
        Assert.Equal(new[] { "Speed", "Reset" }, machineType.Children().Select(child => child.Name.Value));
    }
}
