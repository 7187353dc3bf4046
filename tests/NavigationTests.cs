/*
 * Checks that double-clicking a row of the values grid moves the tree selection down to that row's
 * node, and that the parent button then moves it back up. The test runs against the shared
 * StandInServer fixture. It waits for the grid to fill, then raises the grid's own double-click
 * handler on the window's thread. Controls are always read through host.Invoke.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public class NavigationTests : IClassFixture<StandInServer>
{
    private readonly StandInServer server;

    public NavigationTests(StandInServer server)
    {
        this.server = server;
    }

    [Fact]
    public void GridRowDoubleClickSelectsItsNodeAndParentGoesBack()
    {
        string file = MainWindowHost.WriteProjectsFile(this.server.Address);
        try
        {
            using (MainWindowHost host = new MainWindowHost(file))
            {
                TreeNode objects = host.Select("Objects");
                TreeView tree = host.Get<TreeView>("nodeTree");
                DataGridView grid = host.Get<DataGridView>("valuesGrid");
                // -1 means not found yet. The lambda assigns row on every poll, so once the wait
                // succeeds row holds the Machine row's index.
                int row = -1;
                Assert.True(StandInServer.WaitUntil(() => (row = host.Invoke(() => grid.Rows.Cast<DataGridViewRow>()
                    .Where(r => ((FileNodeViewModel)r.DataBoundItem).Name == "Machine").Select(r => r.Index).DefaultIfEmpty(-1).First())) >= 0));

                // The user's double click on the row.
                host.Invoke(() => typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, row) }));
                Assert.Equal("Machine", host.Invoke(() => tree.SelectedNode.Text));
                Assert.Same(objects, host.Invoke(() => tree.SelectedNode.Parent));

                // The click waits until the button is enabled, so it is never sent while the
                // button may still be disabled.
                Assert.True(StandInServer.WaitUntil(() => host.Invoke(() => host.Get<ToolStripButton>("parentButton").Enabled)));
                host.Click("parentButton");
                Assert.Same(objects, host.Invoke(() => tree.SelectedNode));
            }
        }
        finally
        {
            // The file from WriteProjectsFile is deleted whether or not the asserts pass.
            File.Delete(file);
        }
    }
}
