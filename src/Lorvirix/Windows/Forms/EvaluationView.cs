/*
 * Shows a borderless, modal evaluation notice that closes itself five seconds after loading.
 * OnLoad fills in the product icon, the product name and the remaining-days text from GetInfo(),
 * then starts the timer whose tick closes the form. ShowView picks an owner window before showing
 * the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Lorvirix.Windows.Forms
{
    [Obfuscation(StripAfterObfuscation = false)]
    class EvaluationView : ProductForm
    {
        private IContainer components;
        private Label infoLabel;
        private PictureBox warningPictureBox;
        private Label titleLabel;
        private Timer closeTimer;
        private PictureBox productIconPictureBox;
        private Label productNameLabel;
        private Panel topPanel;

        public EvaluationView()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = ResourceLookup.GetResourceManager<EvaluationView>(DefaultPaths.GetResourcePath());
            components = new Container();
            infoLabel = new Label();
            warningPictureBox = new PictureBox();
            titleLabel = new Label();
            closeTimer = new Timer(components);
            productIconPictureBox = new PictureBox();
            productNameLabel = new Label();
            topPanel = new Panel();
            ((ISupportInitialize)warningPictureBox).BeginInit();
            ((ISupportInitialize)productIconPictureBox).BeginInit();
            topPanel.SuspendLayout();
            SuspendLayout();
            // 
            // infoLabel
            // 
            infoLabel.AutoSize = true;
            infoLabel.Location = new Point(62, 130);
            infoLabel.Name = "infoLabel";
            infoLabel.Size = new Size(356, 65);
            infoLabel.TabIndex = 2;
            infoLabel.Text = resources.GetString("infoLabel.Text");
            infoLabel.UseMnemonic = false;
            // 
            // warningPictureBox
            // 
            warningPictureBox.Image = EvaluationViewResources.Warning;
            warningPictureBox.Location = new Point(21, 91);
            warningPictureBox.Name = "warningPictureBox";
            warningPictureBox.Size = new Size(32, 32);
            warningPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            warningPictureBox.TabIndex = 5;
            warningPictureBox.TabStop = false;
            // 
            // titleLabel
            // 
            titleLabel.AutoSize = true;
            titleLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            titleLabel.Location = new Point(62, 97);
            titleLabel.Name = "titleLabel";
            titleLabel.Size = new Size(130, 20);
            titleLabel.TabIndex = 6;
            titleLabel.Text = "Evaluation mode";
            titleLabel.UseMnemonic = false;
            // 
            // closeTimer
            // 
            closeTimer.Interval = 5000;
            closeTimer.Tick += HandleCloseTimerTick;
            // 
            // productIconPictureBox
            // 
            productIconPictureBox.Location = new Point(20, 20);
            productIconPictureBox.Name = "productIconPictureBox";
            productIconPictureBox.Size = new Size(32, 32);
            productIconPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            productIconPictureBox.TabIndex = 4;
            productIconPictureBox.TabStop = false;
            // 
            // productNameLabel
            // 
            productNameLabel.Font = new Font("Microsoft Sans Serif", 20.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            productNameLabel.ForeColor = Color.FromArgb(85, 85, 85);
            productNameLabel.Location = new Point(57, 11);
            productNameLabel.Name = "productNameLabel";
            productNameLabel.Size = new Size(305, 46);
            productNameLabel.TabIndex = 1;
            productNameLabel.Text = "S.A.F.E. OPC Watch";
            productNameLabel.TextAlign = ContentAlignment.MiddleLeft;
            productNameLabel.UseMnemonic = false;
            // 
            // topPanel
            // 
            topPanel.BackColor = Color.White;
            topPanel.Controls.Add(productNameLabel);
            topPanel.Controls.Add(productIconPictureBox);
            topPanel.Dock = DockStyle.Top;
            topPanel.Location = new Point(1, 1);
            topPanel.Name = "topPanel";
            topPanel.Size = new Size(498, 72);
            topPanel.TabIndex = 0;
            // 
            // EvaluationView
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.FromArgb(240, 240, 240);
            ClientSize = new Size(500, 250);
            Controls.Add(titleLabel);
            Controls.Add(warningPictureBox);
            Controls.Add(infoLabel);
            Controls.Add(topPanel);
            Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "EvaluationView";
            Padding = new Padding(1);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "EvaluationView";
            ((ISupportInitialize)warningPictureBox).EndInit();
            ((ISupportInitialize)productIconPictureBox).EndInit();
            topPanel.ResumeLayout(false);
            topPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Shows this form as a modal dialog locatied acrros an open application view.
        /// </summary>
        public void ShowView()
        {
            // The owner is the first open form implementing IMainForm, then any open form, and
            // otherwise none.
            var owner = (from form in Application.OpenForms.Cast<Form>() where form is ApplicationForms.IMainForm select form).FirstOrDefault();
            if (owner == null) owner = Application.OpenForms.Cast<Form>().FirstOrDefault();
            ShowView(owner);
        }

        /// <summary>
        /// Shows this form as a modal dialog relative to the specified owner.
        /// </summary>
        public void ShowView(IWin32Window owner)
        {
            // With no owner the dialog still opens modally, just without an owner window.
            if (owner == null) ShowDialog(); else ShowDialog(owner);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            var productIcon = GetInfo()?.GetContext();
            if (productIcon is Icon icon) productIconPictureBox.Image = icon.ToBitmap();
            else if (productIcon is Image productImage) productIconPictureBox.Image = productImage;
            productNameLabel.Text = GetInfo()?.GetProductName();
            var licenseManager = GetInfo()?.GetSettings();
            if (licenseManager != null)
            {
                // When the UsageDaysExceeded flag is set this is 0; otherwise it is
                // GetRegionCode() plus one, so a value of 4 shows 5.
                var remainingDays = (licenseManager.GetStatus() & LicenseFlags.UsageDaysExceeded) == LicenseFlags.UsageDaysExceeded ? 0 : licenseManager.GetRegionCode() + 1;
                // The text loaded from resources serves as a format string that takes this single
                // number.
                infoLabel.Text = FileLocator.Format(infoLabel.Text, new object[] { remainingDays });
            }
            // The countdown begins on load, so the dialog closes about five seconds after it
            // appears.
            closeTimer.Start();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // Using Width-1 and Height-1 keeps the one-pixel frame inside the form, and the form's
            // Padding of 1 keeps child controls off that frame.
            e.Graphics.DrawRectangle(Pens.DarkGray, 0, 0, Width - 1, Height - 1);
        }

        private void HandleCloseTimerTick(object sender, EventArgs e)
        {
            // Closing the form ends the blocking ShowDialog call in ShowView.
            Close();
        }
    }
}
