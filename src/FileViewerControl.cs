/*
 * Shows the contents of an OPC file node as a hex dump or as UTF-8 text, and lets the user reread
 * it from the server or save it to disk. The view model holds the bytes and the chosen mode.
 * SetNode and the mode list write to the model, and UpdateFileView repaints the text box and
 * buttons from it. Refresh stores newly read bytes in the model, while Save reads the file again
 * and writes those bytes straight to disk.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Opc.UaFx.Client;
using OpcWatch;

internal sealed partial class FileViewerControl : UserControl
{
    private FileNodeViewModel view;

    public FileViewerControl()
    {
        this.InitializeComponent();

        var modes = new EnumValues<FileViewMode>().GetEnumFields();

        foreach (EnumField<FileViewMode> item in modes)
            this.modeList.Items.Add(item);

        // This raises SelectedIndexChanged, which does nothing yet because no node is set.
        this.modeList.SelectedItem = modes[0];
    }

    public FileNodeViewModel GetNode() => this.view;

    public void SetNode(FileNodeViewModel value)
    {
        // Reference comparison: passing the current model again skips the repaint.
        if (this.view == value)
            return;

        this.view = value;

        this.UpdateFileView();
    }

    private void modeList_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (this.view != null && sender == this.modeList)
        {
            var item = (EnumField<FileViewMode>)this.modeList.SelectedItem;

            this.view.FileViewMode = item.Value;

            this.UpdateFileView();
        }
    }

    private void command_Click(object sender, EventArgs e)
    {
        if (sender == this.refreshCommand)
            this.RefreshFileData();
        else if (sender == this.saveCommand)
            this.SaveFileAs();
    }

    private void RefreshFileData()
    {
        this.Cursor = Cursors.WaitCursor;

        try
        {
            this.view.FileData = this.ReadFileData();

            this.UpdateFileView();
            return;
        }
        catch (Exception x)
        {
            // UpdateFileView paints in dark red from the stored data, and then the message below
            // replaces that text.
            this.UpdateFileView(x);
            this.contentTextBox.Text = "Failed to read file data. " + x.Message;
        }
        finally
        {
            this.Cursor = null;
        }
    }

    private byte[] ReadFileData()
    {
        return OpcFile.ReadAllBytes(this.view.Node.Context.Client, this.view.Node.NodeId);
    }

    private void SaveFileAs()
    {
        using var dialog = new SaveFileDialog
        {
            AutoUpgradeEnabled = true,
            FileName = this.view.Name,
            Filter = "All files (*.*)|*.*",
            OverwritePrompt = true,
            Title = "Save",
        };

        if (dialog.ShowDialog() == DialogResult.OK)
        {
            this.Cursor = Cursors.WaitCursor;

            try
            {
                // Reads fresh bytes instead of using the stored FileData, and leaves the model
                // unchanged.
                File.WriteAllBytes(dialog.FileName, this.ReadFileData());
            }
            catch (Exception x)
            {
                // Errors from both the server read and the disk write land here and are only
                // reported.
                MessageBox.Show("Failed to save OPC file. " + x.Message, "Save", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                this.Cursor = null;
            }
        }
    }

    private void UpdateFileView() => this.UpdateFileView(null);

    private void UpdateFileView(Exception error)
    {
        if (error != null)
        {
            this.contentTextBox.ForeColor = Color.DarkRed;
        }
        else
        {
            this.contentTextBox.ForeColor = this.ForeColor;
        }

        if (this.view == null)
        {
            this.saveCommand.Enabled = false;
            this.refreshCommand.Enabled = false;

            this.contentTextBox.Text = string.Empty;

            return;
        }

        this.saveCommand.Enabled = true;
        this.refreshCommand.Enabled = true;
        // The enum value is used as the list index, so the enum's values must match the order of
        // GetEnumFields. If the index changes, the handler writes the same mode back and repaints
        // once more.
        this.modeList.SelectedIndex = (int)this.view.FileViewMode;

        if (this.view.FileViewMode == FileViewMode.Hex)
        {
            this.contentTextBox.Text = HexDump.ToHexDump(this.view.FileData);
        }
        else
        {
            // Invalid UTF-8 sequences show as replacement characters instead of throwing.
            this.contentTextBox.Text = Encoding.UTF8.GetString(this.view.FileData);
        }
    }
}
