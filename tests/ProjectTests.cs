/*
 * Tests the Project page: creating, editing, closing, saving and reopening projects, and opening
 * one from the Events page. Edit reaches the PropertyGrid's internal text box and entry method by
 * reflection, so a value takes the same path as a typed one, including a setter that refuses it.
 * Saving and opening each start a Dialogs task before the click, so the file dialog gets an
 * answer, and wait on that task after the click.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using OpcWatch;
using Xunit;

public class ProjectTests
{
    /// <summary>
    /// Sets a row of the Project page's property grid (found by its label, nested rows included) to
    /// the text, as the user's Enter in the row's text box does. A question the program asks on the
    /// change blocks this call until it is answered; a value the setter refuses Mono's grid drops
    /// without a message.
    /// </summary>
    internal static void Edit(MainWindowHost host, string label, string text)
    {
        host.Invoke(() =>
        {
            PropertyGrid grid = host.Get<PropertyGrid>("propertyGrid");
            // The selected item may be a nested row, so the loop climbs to the root and the whole
            // tree of rows is searched by label.
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            GridItem item = Find(root, label);
            grid.SelectedGridItem = item;
            // PropertyGridView, grid_textbox and TrySetEntry are found by name through reflection.
            // If one is missing, the lookup returns null and the edit throws a
            // NullReferenceException.
            Control view = Descendants(grid).First(c => c.GetType().Name == "PropertyGridView");
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            object box = view.GetType().GetField("grid_textbox", flags).GetValue(view);
            // DeclaredOnly limits the lookup to properties declared on the text box's own type, so
            // an inherited Text is not matched as well.
            box.GetType().GetProperty("Text", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).SetValue(box, text);
            // Committing through TrySetEntry runs the property's setter, the same as pressing
            // Enter. A refused value therefore leaves the property unchanged.
            view.GetType().GetMethod("TrySetEntry", flags).Invoke(view, new object[] { item, text });
        });
    }

    private static IEnumerable<Control> Descendants(Control parent)
    {
        // Visits controls depth-first, each control before its own children. The recursion is as
        // deep as the controls are nested.
        return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
    }

    private static GridItem Find(GridItem parent, string label)
    {
        foreach (GridItem child in parent.GridItems)
        {
            // Depth-first preorder, so the first match wins and a later duplicate label is never
            // reached. The result is null when no row has the label.
            GridItem found = child.Label == label ? child : Find(child, label);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    private static string[] TreeTexts(MainWindowHost host)
    {
        return host.Invoke(() => host.Get<TreeView>("nodeTree").Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
    }

    [Fact]
    public void NewProjectIsEditedInThePropertyGridAndRemoved()
    {
        using (MainWindowHost host = new MainWindowHost())
        {
            host.Click("newProjectButton");
            // A new project gets a numbered session name and the default address. The tree text
            // joins the two with " - ".
            Assert.Matches(@"^Session \d+ - opc\.tcp://127\.0\.0\.1:4840/$", Assert.Single(TreeTexts(host)));
            // The project object is kept so later asserts read the setter's result directly rather
            // than through the grid.
            WatchProject project = host.Invoke(() => (WatchProject)host.Get<PropertyGrid>("propertyGrid").SelectedObject);

            Edit(host, "ServerAddress", "opc.tcp://127.0.0.1:4999/");
            Assert.Equal("opc.tcp://127.0.0.1:4999/", project.ServerAddress);
            Assert.EndsWith(" - opc.tcp://127.0.0.1:4999/", Assert.Single(TreeTexts(host)));

            // Not an OPC UA scheme: the setter refuses it and the address stays. (Mono's grid drops
            // the setter's message; the Events page test sees it.)
            Edit(host, "ServerAddress", "ftp://127.0.0.1/");
            Assert.Equal("opc.tcp://127.0.0.1:4999/", project.ServerAddress);
            Assert.EndsWith(" - opc.tcp://127.0.0.1:4999/", Assert.Single(TreeTexts(host)));

            host.Click("closeProjectButton");
            Assert.Empty(TreeTexts(host));
            Assert.Null(host.Invoke(() => host.Get<PropertyGrid>("propertyGrid").SelectedObject));
        }
    }

    [Fact]
    public void SavedProjectsOpenAgainWithTheirSettings()
    {
        // A GUID file name keeps runs from colliding. The finally block deletes the file even when
        // an assertion fails.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        try
        {
            using (MainWindowHost host = new MainWindowHost())
            {
                host.Click("newProjectButton");
                Edit(host, "ServerAddress", "opc.tcp://127.0.0.1:4998/");
                Edit(host, "Session Name", "first");
                host.Click("newProjectButton");
                // The second project keeps the default address, which the reopen checks as 4840,
                // and changes only its array limit.
                Edit(host, "Max Virtual Array Items", "7");

                // The answering task is started before the click so it is already waiting when the
                // dialog appears. Wait then makes sure the dialog was answered.
                Task saved = Dialogs.AcceptFileDialog(file);
                host.Click("saveButton");
                saved.Wait();
            }
            // Projects are written in tree order, so written[0] is the first project.
            XElement[] written = XDocument.Load(file).Root.Elements("WatchProject").ToArray();
            Assert.Equal(2, written.Length);
            Assert.Equal("opc.tcp://127.0.0.1:4998/", (string)written[0].Element("ServerAddress"));

            using (MainWindowHost host = new MainWindowHost())
            {
                Task opened = Dialogs.AcceptFileDialog(file);
                host.Click("openButton");
                opened.Wait();

                // Each tree root's Tag holds its WatchProject. The roots are read in order to
                // compare with what was saved.
                WatchProject[] projects = host.Invoke(() => host.Get<TreeView>("nodeTree").Nodes.Cast<TreeNode>().Select(n => (WatchProject)n.Tag).ToArray());
                Assert.Equal(2, projects.Length);
                Assert.Equal("opc.tcp://127.0.0.1:4998/", projects[0].ServerAddress);
                Assert.Equal("first", projects[0].SessionName);
                Assert.Equal("opc.tcp://127.0.0.1:4840/", projects[1].ServerAddress);
                Assert.Equal(7, projects[1].MaxVirtualArrayItems);
            }
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void EventsPageOpensAProjectAndLogsARefusedAddress()
    {
        using (MainWindowHost host = new MainWindowHost())
        {
            EventLogView page = host.Get<EventLogView>("eventLog");
            host.Invoke(() => host.Get<TabControl>("mainTabs").SelectedTab = host.Get<TabPage>("eventsPage"));
            TextBox address = (TextBox)page.Controls.Find("addressBox", true).Single();
            Button open = (Button)page.Controls.Find("openButton", true).Single();
            ListBox log = (ListBox)page.Controls.Find("logList", true).Single();

            // An address without an OPC UA scheme adds no project. The refusal appears as the
            // first log entry, with the reason after the refused text.
            host.Invoke(() => { address.Text = "no address"; open.PerformClick(); });
            Assert.Empty(TreeTexts(host));
            Assert.Equal("Refused no address: The specified URI does not contain a valid OPC UA server address.", host.Invoke(() => (string)log.Items[0]));

            // A valid opc.tcp address opens a project whose tree text ends with that address.
            host.Invoke(() => { address.Text = "opc.tcp://127.0.0.1:4997/"; open.PerformClick(); });
            Assert.EndsWith(" - opc.tcp://127.0.0.1:4997/", Assert.Single(TreeTexts(host)));
        }
    }
}
