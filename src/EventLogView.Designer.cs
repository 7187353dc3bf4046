using System.Windows.Forms;

internal sealed partial class EventLogView
{
    private System.ComponentModel.IContainer components = null;

    private TableLayoutPanel contentPanel;
    private TextBox addressBox;
    private Button openButton;
    private ListBox logList;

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
        this.addressBox = new System.Windows.Forms.TextBox();
        this.openButton = new System.Windows.Forms.Button();
        this.logList = new System.Windows.Forms.ListBox();
        this.contentPanel.SuspendLayout();
        this.SuspendLayout();
        // 
        // contentPanel
        // 
        this.contentPanel.ColumnCount = 2;
        this.contentPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.contentPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.contentPanel.Controls.Add(this.addressBox, 0, 0);
        this.contentPanel.Controls.Add(this.openButton, 1, 0);
        this.contentPanel.Controls.Add(this.logList, 0, 1);
        this.contentPanel.SetColumnSpan(this.logList, 2);
        this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.contentPanel.Location = new System.Drawing.Point(0, 0);
        this.contentPanel.Name = "contentPanel";
        this.contentPanel.RowCount = 2;
        this.contentPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.contentPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        this.contentPanel.Size = new System.Drawing.Size(400, 300);
        this.contentPanel.TabIndex = 0;
        // 
        // addressBox
        // 
        this.addressBox.Dock = System.Windows.Forms.DockStyle.Fill;
        this.addressBox.Name = "addressBox";
        this.addressBox.TabIndex = 0;
        // 
        // openButton
        // 
        this.openButton.AutoSize = true;
        this.openButton.Name = "openButton";
        this.openButton.TabIndex = 1;
        this.openButton.Text = "Open";
        this.openButton.UseVisualStyleBackColor = true;
        this.openButton.Click += new System.EventHandler(this.openButton_Click);
        // 
        // logList
        // 
        this.logList.Dock = System.Windows.Forms.DockStyle.Fill;
        this.logList.IntegralHeight = false;
        this.logList.Name = "logList";
        this.logList.TabIndex = 2;
        // 
        // EventLogView
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.contentPanel);
        this.Name = "EventLogView";
        this.Size = new System.Drawing.Size(400, 300);
        this.contentPanel.ResumeLayout(false);
        this.contentPanel.PerformLayout();
        this.ResumeLayout(false);

    }
}
