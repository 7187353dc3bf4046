using Opc.UaFx.Client;
using OpcWatch;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

internal sealed partial class MainWindow : Form
{
    private sealed partial class CachedDelegates
    {
        /// <summary>
        /// A child whose attributes were never read makes the selected node browse again, so the
        /// grid never shows a row without its value, status and data type.
        /// </summary>
        internal bool FilterNode(FileNodeViewModel node)
        {
            return !node.NodeAttributesAlreadyRead;
        }

        internal int GetCellSortKey(DataGridViewCell cell)
        {
            return cell.RowIndex;
        }

        /// <summary>
        /// The tree has no check boxes; a node that a node-changed handler marked (TreeNode.Checked,
        /// see FillTreeNode) shows in bold instead.
        /// </summary>
        internal void DrawTreeNode(object sender, DrawTreeNodeEventArgs e)
        {
            TreeView tree = (TreeView)sender;
            Font font = e.Node.NodeFont ?? tree.Font;
            Font boldFont = e.Node.Checked ? new Font(font, FontStyle.Bold) : null;
            bool selected = (e.State & TreeNodeStates.Selected) != 0;
            if (selected)
            {
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
            }
            TextRenderer.DrawText(e.Graphics, e.Node.Text, boldFont ?? font, e.Bounds.Location, selected ? SystemColors.HighlightText : tree.ForeColor, TextFormatFlags.NoPrefix);
            boldFont?.Dispose();
        }
    }

    private sealed partial class LiveUpdateWorker
    {
        /// <summary>
        /// Runs on a worker thread. Live on subscribes the node's items, live off removes the
        /// subscription; either way FinishLiveUpdate enables again what OnLiveCheckedChanged
        /// disabled, also after an error, so the form never stays disabled.
        /// </summary>
        internal void RunLiveUpdate()
        {
            try
            {
                WatchSession session = owner.m_openClient.Value;
                if (liveUpdate)
                {
                    session.SubscribeItem(node);
                }
                else
                {
                    // SubscribeItem takes the sync root itself; UnsubscribeAll does not.
                    lock (session.GetSyncRoot())
                    {
                        session.UnsubscribeAll();
                    }
                }
            }
            catch (Exception ex)
            {
                owner.ShowError(ex, false);
            }
            owner.BeginInvoke(completion ?? (completion = new Action(FinishLiveUpdate)));
        }

        private void FinishLiveUpdate()
        {
            thread.Join();
            owner.mainTabs.Enabled = true;
            owner.mainToolStrip.Enabled = true;
            owner.treePanel.Enabled = true;
        }
    }

    private sealed partial class SessionConnectedState
    {
        /// <summary>
        /// Runs on the UI thread once the session is connected: shows the connected state and
        /// starts the refresh that loads the project's root items, puts them under its tree node
        /// and lists them in the grid (the expand that started the connect was cancelled).
        /// </summary>
        internal void Apply()
        {
            owner.ShowConnectedState();
            owner.RefreshSession(session);
        }
    }

    private sealed partial class ExpandWorker
    {
        /// <summary>
        /// Runs on a worker thread. The children are loaded under the session sync root; the tree
        /// node is filled and expanded afterwards on the UI thread by FinishExpand, which gets the
        /// fill action through an ExpandCompletion.
        /// </summary>
        internal void RunExpand()
        {
            try
            {
                ExpandCompletion completion = new ExpandCompletion();
                completion.expandWorker = this;
                lock (session.GetSyncRoot())
                {
                    // A double click selects and expands at once; the browse the selection started
                    // may have loaded the children while this thread waited for the lock.
                    if (!node.NodesAlreadyBrowsed)
                    {
                        Action refresh;
                        owner.LoadChildren(session, eventArgs.Node, node, out refresh);
                        Volatile.Write(ref completion.refresh, refresh);
                        node.NodesAlreadyBrowsed = true;
                    }
                }
                owner.BeginInvoke(new Action<ExpandCompletion>(FinishExpand), completion);
            }
            catch (Exception ex)
            {
                // Like a failed browse, a failed expand disconnects a connected session.
                owner.ShowError(ex, true);
            }
        }

        /// <summary>
        /// The tree node expanded with only its placeholder; filling it replaces that, so it is
        /// expanded again to show the children. Without a fill action (the children were loaded
        /// by another browse) the node is filled from the model.
        /// </summary>
        private void FinishExpand(ExpandCompletion completion)
        {
            completion.expandWorker.worker.Join();
            Action refresh = Volatile.Read(ref completion.refresh) as Action;
            if (refresh != null)
            {
                refresh.Invoke();
            }
            else
            {
                owner.FillTreeNode(eventArgs.Node, node.Children);
            }
            eventArgs.Node.Expand();
        }
    }

    private sealed partial class SessionDisconnectState
    {
        /// <summary>
        /// Runs on the UI thread once the session is disconnected. The buttons and pages show the
        /// selected project, so they change only when that is the disconnected one; its tree node
        /// collapses in any case.
        /// </summary>
        internal void Apply()
        {
            if (owner.m_openClient.Key == session.Key)
            {
                owner.ShowDisconnectedState();
            }
            owner.FindProjectNode(session)?.Collapse();
        }
    }

    private sealed partial class NodeSelectState
    {
        /// <summary>
        /// Shows the node on the Values page: its rows in the grid and, below the grid, the file
        /// viewer for a file node or the history view for a historizing variable. ShowNode hides
        /// both first (BeginLoading), so they are set up after it.
        /// </summary>
        internal void ShowSelectedNode()
        {
            owner.ShowNode(owner.GetSession(eventArgs.Node), node);
            owner.parentButton.Enabled = eventArgs.Node.Parent != null;
            owner.mainTabs.SelectedTab = owner.valuesPage;
            Control view = null;
            if (node.Category == WatchNodeCategory.File)
            {
                // The viewer shows FileData, so a file is read once when first shown; its Refresh
                // command reads it again.
                if (node.FileData == null)
                {
                    try
                    {
                        node.FileData = OpcFile.ReadAllBytes(node.Node.Context.Client, node.Node.NodeId);
                    }
                    catch (Exception ex)
                    {
                        owner.ShowError(ex, false);
                        return;
                    }
                }
                owner.fileViewer.SetNode(node);
                view = owner.fileViewer;
            }
            else if (node.Node is OpcVariableNodeInfo variable && variable.IsHistorizing)
            {
                owner.historyView.SetQuery(node);
                view = owner.historyView;
            }
            if (view != null)
            {
                view.Dock = DockStyle.Fill;
                view.Visible = true;
                owner.valuesSplit.Panel2Collapsed = false;
            }
        }
    }
}
