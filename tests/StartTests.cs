/*
 * Starts the main window on a hand-written projects file holding two WatchProject elements. It
 * checks that the tree shows one root per project, in file order, each text containing its server
 * address. The temporary file is deleted in finally whatever the outcome.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartWithProjectsFileShowsItsProjectsInTheTree()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file,
            "<ArrayOfWatchProject><WatchProject><ServerAddress>opc.tcp://127.0.0.1:4841/</ServerAddress></WatchProject>" +
            "<WatchProject><ServerAddress>opc.tcp://127.0.0.1:4842/</ServerAddress></WatchProject></ArrayOfWatchProject>");
        try
        {
            using (MainWindowHost host = new MainWindowHost(file))
            {
                string[] texts = host.Invoke(() => host.Get<TreeView>("nodeTree").Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());

                Assert.Equal(2, texts.Length);
                Assert.Contains("opc.tcp://127.0.0.1:4841/", texts[0]);
                Assert.Contains("opc.tcp://127.0.0.1:4842/", texts[1]);
            }
        }
        finally
        {
            File.Delete(file);
        }
    }
}
