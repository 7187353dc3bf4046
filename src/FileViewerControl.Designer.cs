using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

internal sealed partial class FileViewerControl
{
    private System.ComponentModel.IContainer components = null;

    private global::System.Windows.Forms.TableLayoutPanel contentPanel;

    private ToolStrip commandBar;
    private ToolStripButton saveCommand;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripLabel modeLabel;
    private ToolStripComboBox modeList;
    private ToolStripButton refreshCommand;
    private TextBox contentTextBox;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.contentPanel = new System.Windows.Forms.TableLayoutPanel();
        this.commandBar = new System.Windows.Forms.ToolStrip();
        this.saveCommand = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.modeLabel = new System.Windows.Forms.ToolStripLabel();
        this.modeList = new System.Windows.Forms.ToolStripComboBox();
        this.refreshCommand = new System.Windows.Forms.ToolStripButton();
        this.contentTextBox = new System.Windows.Forms.TextBox();
        this.contentPanel.SuspendLayout();
        this.commandBar.SuspendLayout();
        this.SuspendLayout();
        // 
        // contentPanel
        // 
        this.contentPanel.ColumnCount = 1;
        this.contentPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.contentPanel.Controls.Add(this.commandBar, 0, 0);
        this.contentPanel.Controls.Add(this.contentTextBox, 0, 1);
        this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.contentPanel.Location = new System.Drawing.Point(0, 0);
        this.contentPanel.Name = "contentPanel";
        this.contentPanel.RowCount = 2;
        this.contentPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.contentPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.contentPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
        this.contentPanel.Size = new System.Drawing.Size(314, 238);
        this.contentPanel.TabIndex = 0;
        // 
        // commandBar
        // 
        this.commandBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.saveCommand,
        this.toolStripSeparator1,
        this.modeLabel,
        this.modeList,
        this.refreshCommand});
        this.commandBar.Location = new System.Drawing.Point(0, 0);
        this.commandBar.Name = "commandBar";
        this.commandBar.Size = new System.Drawing.Size(314, 25);
        this.commandBar.TabIndex = 0;
        this.commandBar.Text = "CommandBar";
        // 
        // saveCommand
        // 
        this.saveCommand.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.saveCommand.Image = Icons.GetSaveFileImage();
        this.saveCommand.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.saveCommand.Name = "saveCommand";
        this.saveCommand.Size = new System.Drawing.Size(23, 22);
        this.saveCommand.Text = "Save";
        this.saveCommand.Click += new System.EventHandler(this.command_Click);
        // 
        // toolStripSeparator1
        // 
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
        // 
        // modeLabel
        // 
        this.modeLabel.Name = "modeLabel";
        this.modeLabel.Size = new System.Drawing.Size(49, 22);
        this.modeLabel.Text = "FileMode";
        // 
        // modeList
        // 
        this.modeList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.modeList.Name = "modeList";
        this.modeList.Size = new System.Drawing.Size(121, 25);
        this.modeList.SelectedIndexChanged += new System.EventHandler(this.modeList_SelectedIndexChanged);
        // 
        // refreshCommand
        // 
        this.refreshCommand.Image = Icons.GetRefreshImage();
        this.refreshCommand.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.refreshCommand.Name = "refreshCommand";
        this.refreshCommand.Size = new System.Drawing.Size(63, 22);
        this.refreshCommand.Text = "Refresh";
        this.refreshCommand.ToolTipText = "Click to refresh file data";
        this.refreshCommand.Click += new System.EventHandler(this.command_Click);
        // 
        // contentTextBox
        // 
        this.contentTextBox.BackColor = System.Drawing.SystemColors.Window;
        this.contentTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
        this.contentTextBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        this.contentTextBox.Location = new System.Drawing.Point(3, 28);
        this.contentTextBox.Multiline = true;
        this.contentTextBox.Name = "contentTextBox";
        this.contentTextBox.ReadOnly = true;
        this.contentTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
        this.contentTextBox.Size = new System.Drawing.Size(308, 207);
        this.contentTextBox.TabIndex = 1;
        this.contentTextBox.WordWrap = false;
        // 
        // FileViewerControl
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.contentPanel);
        this.Name = "FileViewerControl";
        this.Size = new System.Drawing.Size(314, 238);
        this.contentPanel.ResumeLayout(false);
        this.contentPanel.PerformLayout();
        this.commandBar.ResumeLayout(false);
        this.commandBar.PerformLayout();
        this.ResumeLayout(false);

    }
}
