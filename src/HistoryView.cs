using System;
using System.Windows.Forms;
using Opc.UaFx;

/// <summary>
/// Lists the past values the server keeps of one variable, oldest first.
/// </summary>
internal sealed partial class HistoryView : UserControl
{
    public HistoryView()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Reads the node's whole history from the server; null clears the list. A failed read shows
    /// its message in place of the values.
    /// </summary>
    public void SetQuery(FileNodeViewModel node)
    {
        this.historyList.BeginUpdate();
        try
        {
            this.historyList.Items.Clear();
            if (node == null)
            {
                return;
            }

            foreach (OpcValue value in node.Node.Context.Client.ReadNodeHistory(node.Node.NodeId, null, null))
            {
                this.historyList.Items.Add(new ListViewItem(new string[]
                {
                    Convert.ToString(value.SourceTimestamp),
                    FileNodeViewModel.FormatValue(value.Value),
                    FileNodeViewModel.GetStatusDescription(value.Status),
                }));
            }
        }
        catch (Exception x)
        {
            this.historyList.Items.Add("Failed to read history. " + x.Message);
        }
        finally
        {
            this.historyList.EndUpdate();
        }
    }
}
