/*
 * Shows a modal about dialog with the product name, icon, version text and licensee details.
 * InitializeComponent builds a fixed layout whose label texts are format templates. OnLoad copies
 * those templates into fields, applies the one-time retailer layout, subscribes to license changes
 * and calls UpdateView. UpdateView reruns the four Configure methods; each reads GetInfo() again
 * and formats from the saved templates, so the view can be refreshed each time the license
 * settings raise their change event.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Lorvirix.Windows.Forms
{
  /// <summary>
  /// Dialog that lists product and license data; open it through ShowView so an owner form is
  /// picked.
  /// </summary>
  [System.Reflection.Obfuscation(StripAfterObfuscation = false)]
  internal class AboutView : ProductForm
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label licenseeSerialNumberLabel;
    private System.Windows.Forms.Label licenseeAddressInfoLabel;
    private System.Windows.Forms.Label licenseeStreetInfoLabel;
    private System.Windows.Forms.Label licenseeCompanyNameLabel;
    private System.Windows.Forms.Label licensedToLabel;
    private System.Windows.Forms.Label licenseeNameInfoLabel;
    private System.Windows.Forms.Label licenseeEmailLabel;
    private System.Windows.Forms.Label licenseeRetailerNameLabel;
    private System.Windows.Forms.Label licenseeLicensesLabel;
    private System.Windows.Forms.Label licenseeLicensePeriodLabel;
    private System.Windows.Forms.Label licenseeSupportUpdateInfoLabel;
    private System.Windows.Forms.PictureBox lorvirixLogoPictureBox;
    private System.Windows.Forms.Button acceptButton;
    private System.Windows.Forms.LinkLabel linkLabel;
    private System.Windows.Forms.Label productInfoLabel;
    private System.Windows.Forms.Label productNameLabel;
    private System.Windows.Forms.PictureBox productIconPictureBox;
    private System.Windows.Forms.TableLayoutPanel licenseeTableLayoutPanel;
    private System.Windows.Forms.Panel topPanel;
    private System.Windows.Forms.Label licenseInfoLabel;
    private System.Windows.Forms.Label partnerLabel;
    /// <summary>
    /// Original label templates, captured in OnLoad, because the Configure methods overwrite each
    /// label's Text with formatted output and a later refresh still needs the placeholders.
    /// </summary>
    private string licensePeriodText;
    private string licenseRetailerNameText;
    private string licenseSerialNumberText;
    private string licenseSupportUpdateInfoText;
    private string licensesText;
    private string licensedToText;
    private string productInfoText;

    public AboutView()
    {
      InitializeComponent();
    }

    protected override void Dispose(Boolean disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The licensee table has 15 rows: rows 4, 7 and 12 are fixed 10-pixel spacers, the serial
    /// number sits in row 13, and row 14 takes the leftover height.
    /// </summary>
    private void InitializeComponent()
    {
      System.Resources.ResourceManager resources = ResourceLookup.GetResourceManager<AboutView>(DefaultPaths.GetResourcePath());
      this.licenseeSerialNumberLabel = new System.Windows.Forms.Label();
      this.licenseeAddressInfoLabel = new System.Windows.Forms.Label();
      this.licenseeStreetInfoLabel = new System.Windows.Forms.Label();
      this.licenseeCompanyNameLabel = new System.Windows.Forms.Label();
      this.licensedToLabel = new System.Windows.Forms.Label();
      this.licenseeNameInfoLabel = new System.Windows.Forms.Label();
      this.licenseeEmailLabel = new System.Windows.Forms.Label();
      this.licenseeRetailerNameLabel = new System.Windows.Forms.Label();
      this.licenseeLicensesLabel = new System.Windows.Forms.Label();
      this.licenseeLicensePeriodLabel = new System.Windows.Forms.Label();
      this.licenseeSupportUpdateInfoLabel = new System.Windows.Forms.Label();
      this.lorvirixLogoPictureBox = new System.Windows.Forms.PictureBox();
      this.acceptButton = new System.Windows.Forms.Button();
      this.linkLabel = new System.Windows.Forms.LinkLabel();
      this.productInfoLabel = new System.Windows.Forms.Label();
      this.productNameLabel = new System.Windows.Forms.Label();
      this.productIconPictureBox = new System.Windows.Forms.PictureBox();
      this.licenseeTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.topPanel = new System.Windows.Forms.Panel();
      this.licenseInfoLabel = new System.Windows.Forms.Label();
      this.partnerLabel = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.lorvirixLogoPictureBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.productIconPictureBox)).BeginInit();
      this.licenseeTableLayoutPanel.SuspendLayout();
      this.topPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // licenseeSerialNumberLabel
      // 
      this.licenseeSerialNumberLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.licenseeSerialNumberLabel.AutoSize = true;
      this.licenseeSerialNumberLabel.Location = new System.Drawing.Point(3, 163);
      this.licenseeSerialNumberLabel.Name = "licenseeSerialNumberLabel";
      this.licenseeSerialNumberLabel.Size = new System.Drawing.Size(97, 13);
      this.licenseeSerialNumberLabel.TabIndex = 10;
      this.licenseeSerialNumberLabel.Text = "Seriennummer: {0}";
      this.licenseeSerialNumberLabel.UseMnemonic = false;
      // 
      // licenseeAddressInfoLabel
      // 
      this.licenseeAddressInfoLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.licenseeAddressInfoLabel.AutoSize = true;
      this.licenseeAddressInfoLabel.Location = new System.Drawing.Point(3, 42);
      this.licenseeAddressInfoLabel.Name = "licenseeAddressInfoLabel";
      this.licenseeAddressInfoLabel.Size = new System.Drawing.Size(177, 13);
      this.licenseeAddressInfoLabel.TabIndex = 3;
      this.licenseeAddressInfoLabel.Text = "<{0} ><{1}><{2}.><{3} ><{4}><{5} {6}>";
      this.licenseeAddressInfoLabel.UseMnemonic = false;
      // 
      // licenseeStreetInfoLabel
      // 
      this.licenseeStreetInfoLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.licenseeStreetInfoLabel.AutoSize = true;
      this.licenseeStreetInfoLabel.Location = new System.Drawing.Point(3, 29);
      this.licenseeStreetInfoLabel.Name = "licenseeStreetInfoLabel";
      this.licenseeStreetInfoLabel.Size = new System.Drawing.Size(140, 13);
      this.licenseeStreetInfoLabel.TabIndex = 2;
      this.licenseeStreetInfoLabel.Text = "<{0} ><{1}><{2}> <{3}><{4}>";
      this.licenseeStreetInfoLabel.UseMnemonic = false;
      // 
      // licenseeCompanyNameLabel
      // 
      this.licenseeCompanyNameLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.licenseeCompanyNameLabel.AutoSize = true;
      this.licenseeCompanyNameLabel.Location = new System.Drawing.Point(3, 16);
      this.licenseeCompanyNameLabel.Name = "licenseeCompanyNameLabel";
      this.licenseeCompanyNameLabel.Size = new System.Drawing.Size(84, 13);
      this.licenseeCompanyNameLabel.TabIndex = 1;
      this.licenseeCompanyNameLabel.Text = "<{0} ><{1}><{2}>";
      this.licenseeCompanyNameLabel.UseMnemonic = false;
      // 
      // licensedToLabel
      // 
      this.licensedToLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.licensedToLabel.AutoSize = true;
      this.licensedToLabel.Location = new System.Drawing.Point(3, 0);
      this.licensedToLabel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
      this.licensedToLabel.Name = "licensedToLabel";
      this.licensedToLabel.Size = new System.Drawing.Size(100, 13);
      this.licensedToLabel.TabIndex = 0;
      this.licensedToLabel.Text = "Lizensiert an {0}";
      this.licensedToLabel.UseMnemonic = false;
      // 
      // licenseeNameInfoLabel
      // 
      this.licenseeNameInfoLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.licenseeNameInfoLabel.AutoSize = true;
      this.licenseeNameInfoLabel.Location = new System.Drawing.Point(3, 65);
      this.licenseeNameInfoLabel.Name = "licenseeNameInfoLabel";
      this.licenseeNameInfoLabel.Size = new System.Drawing.Size(110, 13);
      this.licenseeNameInfoLabel.TabIndex = 4;
      this.licenseeNameInfoLabel.Text = "<{0} ><{1}>";
      this.licenseeNameInfoLabel.UseMnemonic = false;
      // 
      // licenseeEmailLabel
      // 
      this.licenseeEmailLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.licenseeEmailLabel.AutoSize = true;
      this.licenseeEmailLabel.Location = new System.Drawing.Point(3, 78);
      this.licenseeEmailLabel.Name = "licenseeEmailLabel";
      this.licenseeEmailLabel.Size = new System.Drawing.Size(34, 13);
      this.licenseeEmailLabel.TabIndex = 5;
      this.licenseeEmailLabel.Text = "<{0}>";
      this.licenseeEmailLabel.UseMnemonic = false;
      // 
      // licenseeRetailerNameLabel
      // 
      this.licenseeRetailerNameLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.licenseeRetailerNameLabel.AutoSize = true;
      this.licenseeRetailerNameLabel.Location = new System.Drawing.Point(3, 101);
      this.licenseeRetailerNameLabel.Name = "licenseeRetailerNameLabel";
      this.licenseeRetailerNameLabel.Size = new System.Drawing.Size(64, 13);
      this.licenseeRetailerNameLabel.TabIndex = 6;
      this.licenseeRetailerNameLabel.Text = "Händler: {0}";
      this.licenseeRetailerNameLabel.UseMnemonic = false;
      // 
      // licenseeLicensesLabel
      // 
      this.licenseeLicensesLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.licenseeLicensesLabel.AutoSize = true;
      this.licenseeLicensesLabel.Location = new System.Drawing.Point(3, 114);
      this.licenseeLicensesLabel.Name = "licenseeLicensesLabel";
      this.licenseeLicensesLabel.Size = new System.Drawing.Size(67, 13);
      this.licenseeLicensesLabel.TabIndex = 7;
      this.licenseeLicensesLabel.Text = "Plätze: {0}";
      this.licenseeLicensesLabel.UseMnemonic = false;
      // 
      // licenseeLicensePeriodLabel
      // 
      this.licenseeLicensePeriodLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.licenseeLicensePeriodLabel.AutoSize = true;
      this.licenseeLicensePeriodLabel.Location = new System.Drawing.Point(3, 127);
      this.licenseeLicensePeriodLabel.Name = "licenseeLicensePeriodLabel";
      this.licenseeLicensePeriodLabel.Size = new System.Drawing.Size(125, 13);
      this.licenseeLicensePeriodLabel.TabIndex = 8;
      this.licenseeLicensePeriodLabel.Text = "Demonstrationsphase: {0}";
      this.licenseeLicensePeriodLabel.UseMnemonic = false;
      // 
      // licenseeSupportUpdateInfoLabel
      // 
      this.licenseeSupportUpdateInfoLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.licenseeSupportUpdateInfoLabel.AutoSize = true;
      this.licenseeSupportUpdateInfoLabel.Location = new System.Drawing.Point(3, 140);
      this.licenseeSupportUpdateInfoLabel.Name = "licenseeSupportUpdateInfoLabel";
      this.licenseeSupportUpdateInfoLabel.Size = new System.Drawing.Size(147, 13);
      this.licenseeSupportUpdateInfoLabel.TabIndex = 9;
      this.licenseeSupportUpdateInfoLabel.Text = "Support/Update bis {0}...";
      this.licenseeSupportUpdateInfoLabel.UseMnemonic = false;
      // 
      // lorvirixLogoPictureBox
      // 
      this.lorvirixLogoPictureBox.Image = global::Lorvirix.Windows.Forms.AboutViewResources.Lorvirix;
      this.lorvirixLogoPictureBox.Location = new System.Drawing.Point(12, 212);
      this.lorvirixLogoPictureBox.Name = "lorvirixLogoPictureBox";
      this.lorvirixLogoPictureBox.Size = new System.Drawing.Size(251, 63);
      this.lorvirixLogoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
      this.lorvirixLogoPictureBox.TabIndex = 12;
      this.lorvirixLogoPictureBox.TabStop = false;
      // 
      // acceptButton
      // 
      this.acceptButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.acceptButton.Location = new System.Drawing.Point(497, 281);
      this.acceptButton.Name = "acceptButton";
      this.acceptButton.Size = new System.Drawing.Size(75, 23);
      this.acceptButton.TabIndex = 11;
      this.acceptButton.Text = "Ok";
      this.acceptButton.UseVisualStyleBackColor = true;
      // 
      // linkLabel
      // 
      this.linkLabel.ActiveLinkColor = System.Drawing.SystemColors.ActiveCaption;
      this.linkLabel.AutoSize = true;
      this.linkLabel.Location = new System.Drawing.Point(12, 160);
      this.linkLabel.Name = "linkLabel";
      this.linkLabel.Size = new System.Drawing.Size(90, 13);
      this.linkLabel.TabIndex = 10;
      this.linkLabel.TabStop = true;
      this.linkLabel.Text = "www.lorvirix.de";
      this.linkLabel.Tag = "http://www.lorvirix.de";
      this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(HandleLinkLabelLinkClicked);
      // 
      // productInfoLabel
      // 
      this.productInfoLabel.Location = new System.Drawing.Point(12, 95);
      this.productInfoLabel.Name = "productInfoLabel";
      this.productInfoLabel.Size = new System.Drawing.Size(275, 55);
      this.productInfoLabel.TabIndex = 9;
      this.productInfoLabel.Text = "<{0} ><{1}><{2}>\r\n<Lorvirix Automation GmbH & Co. KG\r\n<Robert-Bosch-Straße 8­10\r\n" +
    "<72296 Schopfloch";
      this.productInfoLabel.UseMnemonic = false;
      // 
      // productNameLabel
      // 
      this.productNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.productNameLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(85)))), ((int)(((byte)(85)))), ((int)(((byte)(85)))));
      this.productNameLabel.Location = new System.Drawing.Point(57, 11);
      this.productNameLabel.Name = "productNameLabel";
      this.productNameLabel.Size = new System.Drawing.Size(305, 46);
      this.productNameLabel.TabIndex = 1;
      this.productNameLabel.Text = "Produktname";
      this.productNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.productNameLabel.UseMnemonic = false;
      // 
      // productIconPictureBox
      // 
      this.productIconPictureBox.Location = new System.Drawing.Point(20, 20);
      this.productIconPictureBox.MaximumSize = new System.Drawing.Size(32, 32);
      this.productIconPictureBox.MinimumSize = new System.Drawing.Size(32, 32);
      this.productIconPictureBox.Name = "productIconPictureBox";
      this.productIconPictureBox.Size = new System.Drawing.Size(32, 32);
      this.productIconPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.productIconPictureBox.TabIndex = 4;
      this.productIconPictureBox.TabStop = false;
      // 
      // licenseeTableLayoutPanel
      // 
      this.licenseeTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.licenseeTableLayoutPanel.ColumnCount = 1;
      this.licenseeTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.licenseeTableLayoutPanel.Controls.Add(this.licenseeSerialNumberLabel, 0, 13);
      this.licenseeTableLayoutPanel.Controls.Add(this.licenseeAddressInfoLabel, 0, 3);
      this.licenseeTableLayoutPanel.Controls.Add(this.licenseeStreetInfoLabel, 0, 2);
      this.licenseeTableLayoutPanel.Controls.Add(this.licenseeCompanyNameLabel, 0, 1);
      this.licenseeTableLayoutPanel.Controls.Add(this.licensedToLabel, 0, 0);
      this.licenseeTableLayoutPanel.Controls.Add(this.licenseeNameInfoLabel, 0, 5);
      this.licenseeTableLayoutPanel.Controls.Add(this.licenseeEmailLabel, 0, 6);
      this.licenseeTableLayoutPanel.Controls.Add(this.licenseeRetailerNameLabel, 0, 8);
      this.licenseeTableLayoutPanel.Controls.Add(this.licenseeLicensesLabel, 0, 9);
      this.licenseeTableLayoutPanel.Controls.Add(this.licenseeLicensePeriodLabel, 0, 10);
      this.licenseeTableLayoutPanel.Controls.Add(this.licenseeSupportUpdateInfoLabel, 0, 11);
      this.licenseeTableLayoutPanel.Location = new System.Drawing.Point(297, 95);
      this.licenseeTableLayoutPanel.Name = "licenseeTableLayoutPanel";
      this.licenseeTableLayoutPanel.RowCount = 15;
      this.licenseeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.licenseeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.licenseeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.licenseeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.licenseeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.licenseeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.licenseeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.licenseeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.licenseeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.licenseeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.licenseeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.licenseeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.licenseeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.licenseeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.licenseeTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.licenseeTableLayoutPanel.Size = new System.Drawing.Size(275, 180);
      this.licenseeTableLayoutPanel.TabIndex = 13;
      // 
      // topPanel
      // 
      this.topPanel.BackColor = System.Drawing.Color.White;
      this.topPanel.Controls.Add(this.productNameLabel);
      this.topPanel.Controls.Add(this.productIconPictureBox);
      this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
      this.topPanel.Location = new System.Drawing.Point(1, 1);
      this.topPanel.Name = "topPanel";
      this.topPanel.Size = new System.Drawing.Size(582, 72);
      this.topPanel.TabIndex = 8;
      // 
      // licenseInfoLabel
      // 
      this.licenseInfoLabel.AutoEllipsis = true;
      this.licenseInfoLabel.Location = new System.Drawing.Point(355, 31);
      this.licenseInfoLabel.Name = "licenseInfoLabel";
      this.licenseInfoLabel.Size = new System.Drawing.Size(275, 178);
      this.licenseInfoLabel.TabIndex = 14;
      this.licenseInfoLabel.Text = resources.GetString("License");
      this.licenseInfoLabel.UseMnemonic = false;
      // 
      // partnerLabel
      // 
      this.partnerLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.partnerLabel.AutoSize = true;
      this.partnerLabel.Location = new System.Drawing.Point(12, 176);
      this.partnerLabel.Name = "partnerLabel";
      this.partnerLabel.Size = new System.Drawing.Size(0, 13);
      this.partnerLabel.TabIndex = 15;
      this.partnerLabel.UseMnemonic = false;
      // 
      // AboutView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240))))); 
      this.ClientSize = new System.Drawing.Size(584, 311);
      this.Controls.Add(this.partnerLabel);
      this.Controls.Add(this.licenseInfoLabel);
      this.Controls.Add(this.lorvirixLogoPictureBox);
      this.Controls.Add(this.acceptButton);
      this.Controls.Add(this.linkLabel);
      this.Controls.Add(this.productInfoLabel);
      this.Controls.Add(this.licenseeTableLayoutPanel);
      this.Controls.Add(this.topPanel);
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AboutView";
      this.Padding = new System.Windows.Forms.Padding(1);
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Info über {0}";
      ((System.ComponentModel.ISupportInitialize)(this.lorvirixLogoPictureBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.productIconPictureBox)).EndInit();
      this.licenseeTableLayoutPanel.ResumeLayout(false);
      this.licenseeTableLayoutPanel.PerformLayout();
      this.topPanel.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    public void ShowView()
    {
      // The owner is the first visible open form, otherwise the first open form; with no open
      // forms it stays null.
      Form owner = null;
      var forms = Application.OpenForms.Cast<Form>();
      if (forms.Any())
      {
        owner = forms.FirstOrDefault(f => f.Visible) ?? forms.FirstOrDefault();
      }
      ShowView(owner);
    }

    /// <summary>
    /// A null owner falls back to the parameterless ShowDialog, so the dialog still opens when no
    /// other form exists.
    /// </summary>
    public void ShowView(IWin32Window owner)
    {
      if (owner is null)
      {
        ShowDialog();
      }
      else
      {
        ShowDialog(owner);
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      // The templates must be captured before UpdateView runs, since the first pass replaces these
      // texts with formatted values.
      this.licensedToText = this.licensedToLabel.Text;
      this.licensePeriodText = this.licenseeLicensePeriodLabel.Text;
      this.licenseRetailerNameText = this.licenseeRetailerNameLabel.Text;
      this.licenseSerialNumberText = this.licenseeSerialNumberLabel.Text;
      this.licenseSupportUpdateInfoText = this.licenseeSupportUpdateInfoLabel.Text;
      this.licensesText = this.licenseeLicensesLabel.Text;
      this.productInfoText = this.productInfoLabel.Text;

      // When GetInfo() returns null, the product name argument is null and its placeholder formats
      // as empty.
      this.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, this.Text, this.GetInfo()?.GetProductName());
      this.partnerLabel.Text = this.GetInfo()?.GetDescription();
      // This runs once here rather than in UpdateView, because it swaps two controls' positions
      // and a second call would swap them back.
      this.ConfigureProductRetailerView();

      var license = this.GetInfo()?.GetSettings();
      if (license != null)
      {
        license.AddChanged(this.HandleLicenseChanged);
        // Removing the handler on close stops the settings object from calling UpdateView on a
        // closed form.
        this.FormClosed += (sender, args) => license.RemoveChanged(this.HandleLicenseChanged);
      }

      this.UpdateView();
    }

    /// <summary>
    /// A null context hides the icon and moves the name label to the icon's left edge (20), closing
    /// the gap; an Icon becomes a bitmap, an Image is used as is, and any other type leaves the
    /// picture box unchanged.
    /// </summary>
    private void ConfigureProductIconView()
    {
      var productIcon = this.GetInfo()?.GetContext();
      if (productIcon is null)
      {
        this.productIconPictureBox.Visible = false;
        this.productNameLabel.Left = this.productIconPictureBox.Left;
        return;
      }

      if (productIcon is Icon icon)
      {
        this.productIconPictureBox.Image = icon.ToBitmap();
        return;
      }

      if (productIcon is Image image)
      {
        this.productIconPictureBox.Image = image;
        return;
      }
    }

    private void ConfigureProductInfoView()
    {
      // Each pass formats from the captured template. Limited mode swaps in a shorter template
      // before formatting. Both templates take the same four arguments: name, license name,
      // version and year.
      this.productInfoLabel.Text = this.productInfoText;
      if (this.GetInfo()?.GetOptions() == AboutOptions.Limited)
      {
        this.productInfoLabel.Text = "{0} <{1}>" + Environment.NewLine + "<Lorvirix Automation GmbH & Co. KG>" + Environment.NewLine + "<{2}>" + Environment.NewLine + "<{3}>";
      }

      var license = this.GetInfo()?.GetSettings();
      if (license is null)
      {
        this.productInfoLabel.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, this.productInfoLabel.Text, this.GetInfo()?.GetProductName(), String.Empty, this.GetInfo()?.GetFileVersion(), DateTime.Now.Year);
      }
      else
      {
        this.productInfoLabel.Text = String.Format(this.productInfoLabel.Text, this.GetInfo()?.GetProductName(), license.GetLicenseName(), this.GetInfo()?.GetFileVersion(), DateTime.Now.Year);
      }
    }

    /// <summary>
    /// Without license settings, the free-text license label moves to the table's position, (297,
    /// 95), and replaces the hidden table; otherwise the table rows are filled from the active
    /// license and licensee data.
    /// </summary>
    private void ConfigureProductLicenseView()
    {
      var license = this.GetInfo()?.GetSettings();
      if (license is null)
      {
        this.licenseInfoLabel.Left = this.licenseeTableLayoutPanel.Left;
        this.licenseInfoLabel.Top = this.licenseeTableLayoutPanel.Top;
        this.licenseeTableLayoutPanel.Visible = false;
        this.licenseInfoLabel.Visible = true;
        this.licensedToLabel.Text = String.Format(this.licensedToText, Localizer.GetString("UnlicensedCopyLabel.Text", null));
        return;
      }

      this.licenseInfoLabel.Visible = false;
      this.licensedToLabel.Visible = true;

      // Only the exact License type counts as protected; evaluation sources are matched by
      // type-name suffix, and any other source hides the line.
      var typeName = license.GetActiveSource().GetType();
      if (typeName == typeof(License))
      {
        this.licensedToLabel.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, this.licensedToText, Localizer.GetString("ProtectedCopyLabel.Text", null));
      }
      else if (typeName.Name.EndsWith("EvaluationLicenseeInfo"))
      {
        this.licensedToLabel.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, this.licensedToText, Localizer.GetString("EvaluationCopyLabel.Text", null));
      }
      else
      {
        this.licensedToLabel.Visible = false;
      }

      var licensee = license.GetLicenseInfo();
      this.licenseeCompanyNameLabel.Text = licensee.GetProductVersion();
      this.licenseeStreetInfoLabel.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", licensee.GetNotes(), licensee.GetLicenseType());
      if (String.IsNullOrEmpty(licensee.GetContactName()))
      {
        this.licenseeAddressInfoLabel.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", licensee.GetLicenseId(), licensee.GetLicenseeName());
      }
      else
      {
        this.licenseeAddressInfoLabel.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, "<{0}><{1}><{2}>", licensee.GetLicenseId(), licensee.GetLicenseeName(), licensee.GetContactName());
      }
      this.licenseeNameInfoLabel.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", licensee.GetPhone(), licensee.GetAddress());
      this.licenseeEmailLabel.Text = licensee.GetEmail();
      this.licenseeRetailerNameLabel.Visible = !String.IsNullOrEmpty(licensee.GetWebsite());
      this.licenseeRetailerNameLabel.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, this.licenseRetailerNameText, licensee.GetWebsite());
      this.licenseeLicensesLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, this.licensesText, license.GetCheckInterval());

      // Unregistered licenses show the localized verified text; registered ones show a number
      // instead.
      var licenseTrialPeriodRemainingDays = (Object)Localizer.GetString("LicenseIsVerifiedLabel.Text", null);
      if (license.IsRegistered())
      {
        // If the UsageDaysExceeded bit is set in the status flags, 0 is shown; otherwise
        // GetRegionCode() plus one, so a value of 4 displays as 5.
        licenseTrialPeriodRemainingDays = (license.GetStatus() & LicenseFlags.UsageDaysExceeded) == LicenseFlags.UsageDaysExceeded ? 0 : license.GetRegionCode() + 1;
      }
      this.licenseeLicensePeriodLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, this.licensePeriodText, licenseTrialPeriodRemainingDays);

      // Visibility and text are set independently, so a hidden label still holds current text.
      this.licenseeSupportUpdateInfoLabel.Visible = license.IsAssemblyTrusted();
      this.licenseeSupportUpdateInfoLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, this.licenseSupportUpdateInfoText, license.GetServerTime().ToShortDateString());

      // The serial number row is hidden when the product key is null or empty.
      this.licenseeSerialNumberLabel.Visible = !String.IsNullOrEmpty(license.GetProductKey());
      this.licenseeSerialNumberLabel.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, this.licenseSerialNumberText, license.GetProductKey());
    }

    /// <summary>
    /// A null product name hides the header label and leaves its text unchanged.
    /// </summary>
    private void ConfigureProductNameView()
    {
      var productName = this.GetInfo()?.GetProductName();
      if (productName is null)
      {
        this.productNameLabel.Visible = false;
        return;
      }
      this.productNameLabel.Text = productName;
    }

    /// <summary>
    /// In limited mode the logo and link are hidden. Otherwise the info text and logo exchange
    /// their Top values: with the designer values, info moves from 95 to 212 and the logo from 212
    /// to 95.
    /// </summary>
    private void ConfigureProductRetailerView()
    {
      if (this.GetInfo()?.GetOptions() == AboutOptions.Limited)
      {
        this.lorvirixLogoPictureBox.Visible = false;
        this.linkLabel.Visible = false;
        return;
      }

      var infoLabelTop = this.productInfoLabel.Top;
      this.productInfoLabel.Top = this.lorvirixLogoPictureBox.Top;
      this.lorvirixLogoPictureBox.Top = infoLabelTop;
      this.lorvirixLogoPictureBox.Visible = true;
    }

    /// <summary>
    /// Invoke runs UpdateView on the form's thread, since the change event may be raised on another
    /// thread. InvalidOperationException, which also covers a disposed form, is ignored so that a
    /// notification arriving during or after close does nothing.
    /// </summary>
    private void HandleLicenseChanged(Object sender, EventArgs e)
    {
      try
      {
        this.Invoke(new Action(this.UpdateView));
      }
      catch (InvalidOperationException) { }
    }

    /// <summary>
    /// The link target is read from the control's Tag; shell execution hands it to the system's
    /// default handler.
    /// </summary>
    private void HandleLinkLabelLinkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
    {
      if (sender is LinkLabel linkLabel)
      {
        if (linkLabel.Tag is String path)
        {
          System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
        }
      }
    }

    /// <summary>
    /// Name and icon are set before the info and license sections; each method re-reads GetInfo(),
    /// so it returns the current state on every call.
    /// </summary>
    private void UpdateView()
    {
      this.ConfigureProductIconView();
      this.ConfigureProductNameView();
      this.ConfigureProductInfoView();
      this.ConfigureProductLicenseView();
    }
  }
}
