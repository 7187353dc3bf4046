using System.Windows.Forms;

internal sealed partial class HistoryView
{
    private System.ComponentModel.IContainer components = null;

    private ListView historyList;
    private ColumnHeader timestampColumn;
    private ColumnHeader valueColumn;
    private ColumnHeader statusColumn;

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
        this.historyList = new System.Windows.Forms.ListView();
        this.timestampColumn = new System.Windows.Forms.ColumnHeader();
        this.valueColumn = new System.Windows.Forms.ColumnHeader();
        this.statusColumn = new System.Windows.Forms.ColumnHeader();
        this.SuspendLayout();
        // 
        // historyList
        // 
        this.historyList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.timestampColumn,
        this.valueColumn,
        this.statusColumn});
        this.historyList.Dock = System.Windows.Forms.DockStyle.Fill;
        this.historyList.FullRowSelect = true;
        this.historyList.HideSelection = false;
        this.historyList.Name = "historyList";
        this.historyList.TabIndex = 0;
        this.historyList.UseCompatibleStateImageBehavior = false;
        this.historyList.View = System.Windows.Forms.View.Details;
        // 
        // timestampColumn
        // 
        this.timestampColumn.Text = "Timestamp";
        this.timestampColumn.Width = 160;
        // 
        // valueColumn
        // 
        this.valueColumn.Text = "Value";
        this.valueColumn.Width = 200;
        // 
        // statusColumn
        // 
        this.statusColumn.Text = "Status";
        this.statusColumn.Width = 120;
        // 
        // HistoryView
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.historyList);
        this.Name = "HistoryView";
        this.Size = new System.Drawing.Size(500, 250);
        this.ResumeLayout(false);

    }
}
