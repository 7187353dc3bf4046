/*
 * xUnit tests that drive the OpcWatch main window through MainWindowHost against one shared
 * StandInServer. They cover the certificate prompts, failed connects, refresh, and a setting
 * changed while connected. Each test writes a projects file whose four certificate stores lie in
 * its own temporary folder, opens the window on that file, and connects by expanding a project or
 * by clicking a toolbar button. Message box answers are queued through Dialogs.AnswerMessageBox
 * before the action that raises the box, and every later outcome is polled with
 * StandInServer.WaitUntil. The helpers read controls, and the window's m_openClients map, by name
 * inside host.Invoke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using Opc.UaFx.Client;
using OpcWatch;
using Xunit;

/// <summary>
/// xUnit builds one StandInServer for the whole class and a new instance of this class for each
/// test. Dispose below therefore removes only that test's certificate folder, while the server
/// keeps running for the next test.
/// </summary>
public class ConnectionTests : IClassFixture<StandInServer>, IDisposable
{
    private readonly StandInServer server;

    // Each test keeps its certificate stores here, so no test sees a certificate another trusted.
    private readonly string pki = Path.Combine(Path.GetTempPath(), "OpcWatchTests-" + Guid.NewGuid().ToString("N"));

    public ConnectionTests(StandInServer server)
    {
        this.server = server;
    }

    public void Dispose()
    {
        // The folder exists only once ProjectsFile has run. The recursive delete also removes the
        // store folders the window created inside it.
        if (Directory.Exists(this.pki))
        {
            Directory.Delete(this.pki, true);
        }
    }

    /// <summary>
    /// A projects file with the projects' four certificate stores in this test's folder.
    /// </summary>
    private string ProjectsFile(bool autoAccept, params string[] addresses)
    {
        Directory.CreateDirectory(this.pki);
        string file = Path.Combine(this.pki, "projects.xml");
        // Every project in the file gets the same four store paths. In a two-project test, a
        // certificate trusted or rejected through one project lands in the stores the other
        // project uses.
        string stores = "<CertificateStores>"
            + "<AppCertificateStorePath>" + Path.Combine(this.pki, "own") + "</AppCertificateStorePath>"
            + "<RejectedCertificateStorePath>" + Path.Combine(this.pki, "rejected") + "</RejectedCertificateStorePath>"
            + "<TrustedIssuerCertificatesPath>" + Path.Combine(this.pki, "issuers") + "</TrustedIssuerCertificatesPath>"
            + "<TrustedPeerCertificatesPath>" + Path.Combine(this.pki, "trusted") + "</TrustedPeerCertificatesPath>"
            + "</CertificateStores>";
        // For example, ProjectsFile(false, a, a) writes two WatchProject elements with address a
        // and AutoAcceptUntrustedCertificates false. The tests that pass true answer no
        // certificate box.
        File.WriteAllText(file, "<ArrayOfWatchProject>" + string.Concat(addresses.Select(address =>
            "<WatchProject><ServerAddress>" + address + "</ServerAddress><AutoAcceptUntrustedCertificates>"
            + (autoAccept ? "true" : "false") + "</AutoAcceptUntrustedCertificates>" + stores + "</WatchProject>"))
            + "</ArrayOfWatchProject>");
        return file;
    }

    private string[] StoreFiles(string store)
    {
        string path = Path.Combine(this.pki, store);
        // A store folder that does not exist yet counts as empty, so WaitUntil can poll before the
        // window has written any certificate; only .der files are counted.
        return Directory.Exists(path) ? Directory.GetFiles(path, "*.der") : new string[0];
    }

    private static TreeNode Project(MainWindowHost host, int index = 0)
    {
        // Project nodes form the tree's top level, in the order of the projects file.
        return host.Invoke(() => host.Get<TreeView>("nodeTree").Nodes[index]);
    }

    private static bool HasRootFolders(MainWindowHost host, TreeNode project)
    {
        // True only when the project's children are exactly Objects, Types and Views, in any
        // order. It is false while the project has any other children or none.
        return host.Invoke(() => project.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t).SequenceEqual(new[] { "Objects", "Types", "Views" }));
    }

    private static OpcClient Client(MainWindowHost host, TreeNode project)
    {
        // Reads the window's private m_openClients map, keyed by the WatchProject held in the tree
        // node's Tag. The indexer throws KeyNotFoundException for a project that has no entry yet.
        return host.Invoke(() => host.Get<Dictionary<WatchProject, WatchSession>>("m_openClients")[(WatchProject)project.Tag].GetClient());
    }

    private static OpcClientState State(MainWindowHost host, TreeNode project)
    {
        // Only the client lookup runs inside host.Invoke; State is read from the returned client
        // outside it.
        return Client(host, project).State;
    }

    private static string Status(MainWindowHost host)
    {
        return host.Invoke(() => host.Get<ToolStripStatusLabel>("statusLabel").Text);
    }

    /// <summary>
    /// Waits for a failed connect's end: the error path writes the message into the status bar
    /// and puts the window into the disconnected state, the project collapsed.
    /// </summary>
    private static void AssertFailed(MainWindowHost host, TreeNode project, string message)
    {
        // C# evaluates the arguments in order, so the failure message is the status text read
        // after WaitUntil returned. It shows what the bar held instead of the expected message.
        Assert.True(StandInServer.WaitUntil(() => Status(host).Contains(message)), Status(host));
        Assert.Equal(OpcClientState.Disconnected, State(host, project));
        // The connect button must be enabled again and the project collapsed; both are read in one
        // Invoke call.
        Assert.True(host.Invoke(() => host.Get<ToolStripButton>("connectButton").Enabled && !project.IsExpanded));
    }

    [Fact]
    public void CertificateTrustedOnSecondYesAndDisconnectCollapses()
    {
        using (MainWindowHost host = new MainWindowHost(this.ProjectsFile(false, this.server.Address)))
        {
            TreeNode project = Project(host);
            // Both answers are queued before Expand starts the connect. The first .Result blocks
            // inside the task, so the second answer is queued only after the first box has been
            // answered. Each result is the text of the box it answered.
            Task<string[]> prompts = Task.Run(() => new[] { Dialogs.AnswerMessageBox(DialogResult.Yes).Result, Dialogs.AnswerMessageBox(DialogResult.Yes).Result });
            host.Invoke(() => project.Expand());

            // The first box is the accept question. The second asks whether to trust the peer,
            // with the server address formatted into its text.
            Assert.Contains(Icons.AcceptCertificateQuestion(), prompts.Result[0]);
            Assert.Equal(string.Format(Icons.TrustPeerQuestion(), this.server.Address), prompts.Result[1]);
            // Yes to the second question stores one .der file in the trusted store, possibly after
            // the box has closed, hence the poll.
            Assert.True(StandInServer.WaitUntil(() => this.StoreFiles("trusted").Length == 1));
            string trusted = this.StoreFiles("trusted")[0];
            // The 40 characters after the first '[' in the stored file's name must appear in the
            // first prompt's text. This ties the stored file to the box the user accepted.
            Assert.Contains(trusted.Substring(trusted.IndexOf('[') + 1, 40), prompts.Result[0]);
            Assert.True(StandInServer.WaitUntil(() => HasRootFolders(host, project)));

            host.Click("disconnectButton");
            // Disconnect has to end the client and also collapse the project node; the poll waits
            // for both.
            Assert.True(StandInServer.WaitUntil(() => State(host, project) == OpcClientState.Disconnected && !host.Invoke(() => project.IsExpanded)));

            // The trusted peer store now holds the certificate: no prompt blocks the next connect.
            host.Click("connectButton");
            Assert.True(StandInServer.WaitUntil(() => State(host, project) == OpcClientState.Connected && HasRootFolders(host, project)));

            // A session whose client has disconnected connects again.
            host.Click("disconnectButton");
            Assert.True(StandInServer.WaitUntil(() => State(host, project) == OpcClientState.Disconnected));
            // StartConnect is called on the same WatchSession taken from m_openClients rather than
            // through connectButton. That existing session object, not a new one, must connect
            // again.
            host.Invoke(() => host.Get<Dictionary<WatchProject, WatchSession>>("m_openClients")[(WatchProject)project.Tag].StartConnect());
            Assert.True(StandInServer.WaitUntil(() => State(host, project) == OpcClientState.Connected));
        }
    }

    [Fact]
    public void CertificatePromptServesTheConnectingProjectWhenAnotherIsSelected()
    {
        using (MainWindowHost host = new MainWindowHost(this.ProjectsFile(false, this.server.Address, this.server.Address)))
        {
            TreeNode connecting = Project(host, 0);
            TreeNode other = Project(host, 1);
            // Yes accepts the certificate for this connect, and No declines to trust the peer.
            Task<string[]> prompts = Task.Run(() => new[] { Dialogs.AnswerMessageBox(DialogResult.Yes).Result, Dialogs.AnswerMessageBox(DialogResult.No).Result });
            // The user selects the other, never connected project while the first one connects.
            host.Invoke(() =>
            {
                connecting.Expand();
                // The selection moves to the second project in the same Invoke call that starts
                // the connect, before either box is answered.
                host.Get<TreeView>("nodeTree").SelectedNode = other;
            });

            // The trust question must still be asked, with the server address, while the other
            // project is selected. The connecting project, not the selected one, must then load
            // its root folders.
            Assert.Equal(string.Format(Icons.TrustPeerQuestion(), this.server.Address), prompts.Result[1]);
            Assert.True(StandInServer.WaitUntil(() => HasRootFolders(host, connecting)));
        }
    }

    [Fact]
    public void CertificateAcceptedOnceThenRefusedFailsTheConnect()
    {
        using (MainWindowHost host = new MainWindowHost(this.ProjectsFile(false, this.server.Address)))
        {
            TreeNode project = Project(host);
            Task<string[]> prompts = Task.Run(() => new[] { Dialogs.AnswerMessageBox(DialogResult.Yes).Result, Dialogs.AnswerMessageBox(DialogResult.No).Result });
            host.Invoke(() => project.Expand());
            // Both answers are awaited before the tree is checked. The certificate was accepted
            // for this connect only, so the trusted store stays empty.
            prompts.Wait();
            Assert.True(StandInServer.WaitUntil(() => HasRootFolders(host, project)));
            Assert.Empty(this.StoreFiles("trusted"));

            host.Click("disconnectButton");
            Assert.True(StandInServer.WaitUntil(() => State(host, project) == OpcClientState.Disconnected));
            // Queued before the click: the certificate is still untrusted, so the accept question
            // comes again, and No refuses it.
            Task<string> prompt = Dialogs.AnswerMessageBox(DialogResult.No);
            host.Click("connectButton");
            Assert.Contains(Icons.AcceptCertificateQuestion(), prompt.Result);

            // A refused certificate fails the connect with "(Untrusted)" in the status bar and
            // leaves exactly one certificate file in the rejected store.
            AssertFailed(host, project, "(Untrusted)");
            Assert.Single(this.StoreFiles("rejected"));
        }
    }

    [Fact]
    public void PortWithoutServerEndsDisconnected()
    {
        // Port 0 lets the system pick a free loopback port. Stopping the listener at once leaves
        // that port with nothing listening, so the connect to it fails.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string address = "opc.tcp://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
        listener.Stop();
        // autoAccept is true, so no certificate box is involved. The failure message in the status
        // bar must contain the address that was tried.
        using (MainWindowHost host = new MainWindowHost(this.ProjectsFile(true, address)))
        {
            TreeNode project = Project(host);
            host.Invoke(() => project.Expand());
            AssertFailed(host, project, address);
        }
    }

    [Fact]
    public void RefreshReloadsEveryConnectedProject()
    {
        using (MainWindowHost host = new MainWindowHost(this.ProjectsFile(true, this.server.Address, this.server.Address)))
        {
            TreeNode[] projects = { Project(host, 0), Project(host, 1) };
            foreach (TreeNode project in projects)
            {
                // Projects connect one after the other; each is waited for before the next one
                // expands.
                host.Invoke(() => project.Expand());
                Assert.True(StandInServer.WaitUntil(() => HasRootFolders(host, project)));
            }
            // Keeps the first child node object of each project. After the refresh, each project
            // must again have three children whose first one is a different node object, which
            // shows the folders were reloaded rather than kept.
            TreeNode[] before = host.Invoke(() => projects.Select(p => p.Nodes[0]).ToArray());

            host.Click("refreshButton");
            Assert.True(StandInServer.WaitUntil(() => host.Invoke(() => projects.All(p => p.Nodes.Count == 3 && !before.Contains(p.Nodes[0])))));
        }
    }

    [Fact]
    public void SettingChangedWhileConnectedAsksAndAppliesAtTheNextConnect()
    {
        using (MainWindowHost host = new MainWindowHost(this.ProjectsFile(true, this.server.Address, this.server.Address)))
        {
            // Only the second project is connected. The first stays unconnected and serves only to
            // make its address the last edit.
            TreeNode project = Project(host, 1);
            host.Invoke(() => project.Expand());
            Assert.True(StandInServer.WaitUntil(() => HasRootFolders(host, project)));

            // The last edit was another project's address; the grid then selects the Name row of
            // this project by itself, and No must leave that row as it showed.
            host.Invoke(() => host.Get<TreeView>("nodeTree").SelectedNode = Project(host, 0));
            ProjectTests.Edit(host, "ServerAddress", "opc.tcp://localhost:4840/");
            host.Invoke(() => host.Get<TreeView>("nodeTree").SelectedNode = project);
            // Editing a setting of the connected project raises a question. No is queued before
            // the edit and awaited after it.
            Task<string> no = Dialogs.AnswerMessageBox(DialogResult.No);
            ProjectTests.Edit(host, "Name", "Watcher");
            no.Wait();
            // No leaves ApplicationName at "OPC Watch". The projects file sets no application
            // name, so this is the value the project started with.
            Assert.Equal("OPC Watch", ((WatchProject)project.Tag).ApplicationName);

            no = Dialogs.AnswerMessageBox(DialogResult.No);
            ProjectTests.Edit(host, "Session Name", "renamed");
            no.Wait();
            // No to the session name keeps it empty, since the projects file gives none, and the
            // client stays connected.
            Assert.Equal(string.Empty, ((WatchProject)project.Tag).SessionName);
            Assert.Equal(OpcClientState.Connected, State(host, project));

            // The question box reloads the grid, which selects the Name row again by itself.
            no = Dialogs.AnswerMessageBox(DialogResult.No);
            ProjectTests.Edit(host, "Name", "Watcher");
            no.Wait();
            Assert.Equal("OPC Watch", ((WatchProject)project.Tag).ApplicationName);

            // Yes applies the new session name and disconnects the client. The next connect must
            // create a client that carries the new name.
            Task<string> yes = Dialogs.AnswerMessageBox(DialogResult.Yes);
            ProjectTests.Edit(host, "Session Name", "renamed");
            yes.Wait();
            Assert.Equal("renamed", ((WatchProject)project.Tag).SessionName);
            Assert.True(StandInServer.WaitUntil(() => State(host, project) == OpcClientState.Disconnected));

            host.Click("connectButton");
            Assert.True(StandInServer.WaitUntil(() => State(host, project) == OpcClientState.Connected));
            Assert.Equal("renamed", Client(host, project).SessionName);
        }
    }
}
