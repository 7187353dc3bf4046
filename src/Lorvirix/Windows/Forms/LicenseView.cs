/*
 * Shows a borderless modal dialog where the user enters a license code, sees it checked while
 * typing, applies or removes it, and copies the machine code to the Clipboard. Every handler looks
 * up the first License among the license manager's read-only sources and works on it. UpdateView
 * rebuilds the status texts from the manager's flags and dates after construction, after loading
 * and after any click that does not close the view. Applying and removing run in-process when
 * elevated, and otherwise relaunch the current executable elevated with arguments. A close goes
 * through only after a click on accept or cancel has set canCloseView.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Lorvirix.Windows.Forms
{
	[System.Reflection.Obfuscation(StripAfterObfuscation = false)]
	internal class LicenseView : ProductForm
	{
		private System.ComponentModel.IContainer components;
		private PictureBox productIconPictureBox;
		private Label productNameLabel;
		private Label infoLabel;
		private Label registrationInfoLabel;
		private Label licenseCodeLabel;
		private TextBox licenseCodeValueTextBox;
		private PictureBox statusPictureBox;
		private Button cancelButton;
		private Button acceptButton;
		private Button removeLicenseButton;
		private Button copyMachineCodeButton;

		#region <<Construction>>

		/// <summary>
		/// The designer puts the valid image in Image and the invalid one in InitialImage. The
		/// constructor keeps both, then starts in the invalid state with accept disabled until
		/// HandleViewChanged sees a code whose signature passes.
		/// </summary>
		public LicenseView()
		{
			this.InitializeComponent();

			this.completeImage = this.statusPictureBox.Image;
			this.incompleteImage = this.statusPictureBox.InitialImage;

			this.Text = "License Registration";

			this.acceptButton.Enabled = false;
			this.statusPictureBox.Image = this.incompleteImage;

			this.UpdateView();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
				this.components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// The text box, all four buttons and the form itself send their events to three shared
		/// handlers, so HandleViewClick tells them apart by sender.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceLookup.GetResourceManager<LicenseView>(DefaultPaths.GetResourcePath());
			this.productNameLabel = new System.Windows.Forms.Label();
			this.infoLabel = new System.Windows.Forms.Label();
			this.registrationInfoLabel = new System.Windows.Forms.Label();
			this.licenseCodeLabel = new System.Windows.Forms.Label();
			this.licenseCodeValueTextBox = new System.Windows.Forms.TextBox();
			this.statusPictureBox = new System.Windows.Forms.PictureBox();
			this.productIconPictureBox = new System.Windows.Forms.PictureBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.acceptButton = new System.Windows.Forms.Button();
			this.removeLicenseButton = new System.Windows.Forms.Button();
			this.copyMachineCodeButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.statusPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.productIconPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// productNameLabel
			// 
			this.productNameLabel.AutoEllipsis = true;
			this.productNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F);
			this.productNameLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(85)))), ((int)(((byte)(85)))), ((int)(((byte)(85)))));
			this.productNameLabel.Location = new System.Drawing.Point(74, 28);
			this.productNameLabel.Name = "productNameLabel";
			this.productNameLabel.Size = new System.Drawing.Size(342, 46);
			this.productNameLabel.TabIndex = 0;
			this.productNameLabel.Text = "Product Name";
			this.productNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.productNameLabel.UseMnemonic = false;
			// 
			// infoLabel
			// 
			this.infoLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.infoLabel.AutoSize = false;
			this.infoLabel.Location = new System.Drawing.Point(33, 86);
			this.infoLabel.Name = "infoLabel";
			this.infoLabel.Size = new System.Drawing.Size(350, 29);
			this.infoLabel.TabIndex = 1;
			this.infoLabel.Text = "Info";
			this.infoLabel.UseMnemonic = false;
			// 
			// registrationInfoLabel
			// 
			this.registrationInfoLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.registrationInfoLabel.AutoEllipsis = true;
			this.registrationInfoLabel.Location = new System.Drawing.Point(33, 115);
			this.registrationInfoLabel.Name = "registrationInfoLabel";
			this.registrationInfoLabel.Size = new System.Drawing.Size(401, 30);
			this.registrationInfoLabel.TabIndex = 2;
			this.registrationInfoLabel.Text = "Registration";
			this.registrationInfoLabel.UseMnemonic = false;
			// 
			// licenseCodeLabel
			// 
			this.licenseCodeLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.licenseCodeLabel.AutoSize = true;
			this.licenseCodeLabel.Location = new System.Drawing.Point(33, 143);
			this.licenseCodeLabel.Name = "licenseCodeLabel";
			this.licenseCodeLabel.Size = new System.Drawing.Size(77, 13);
			this.licenseCodeLabel.TabIndex = 3;
			this.licenseCodeLabel.Text = "License code:";
			// 
			// licenseCodeValueTextBox
			// 
			this.licenseCodeValueTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.licenseCodeValueTextBox.Location = new System.Drawing.Point(36, 161);
			this.licenseCodeValueTextBox.Multiline = true;
			this.licenseCodeValueTextBox.Name = "licenseCodeValueTextBox";
			this.licenseCodeValueTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.licenseCodeValueTextBox.Size = new System.Drawing.Size(360, 57);
			this.licenseCodeValueTextBox.TabIndex = 3;
			this.licenseCodeValueTextBox.TextChanged += new System.EventHandler(this.HandleViewChanged);
			this.licenseCodeValueTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HandleTextBoxKeyDown);
			// 
			// statusPictureBox
			// 
			this.statusPictureBox.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.statusPictureBox.Image = global::Lorvirix.Windows.Forms.LicenseViewResources.LicenseStatusValid;
			this.statusPictureBox.InitialImage = global::Lorvirix.Windows.Forms.LicenseViewResources.LicenseStatusInvalid;
			this.statusPictureBox.Location = new System.Drawing.Point(402, 173);
			this.statusPictureBox.Name = "statusPictureBox";
			this.statusPictureBox.Size = new System.Drawing.Size(32, 32);
			this.statusPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.statusPictureBox.TabIndex = 6;
			this.statusPictureBox.TabStop = false;
			// 
			// productIconPictureBox
			// 
			this.productIconPictureBox.Location = new System.Drawing.Point(36, 36);
			this.productIconPictureBox.MaximumSize = new System.Drawing.Size(32, 32);
			this.productIconPictureBox.MinimumSize = new System.Drawing.Size(32, 32);
			this.productIconPictureBox.Name = "productIconPictureBox";
			this.productIconPictureBox.Size = new System.Drawing.Size(32, 32);
			this.productIconPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.productIconPictureBox.TabIndex = 0;
			this.productIconPictureBox.TabStop = false;
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(359, 275);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.HandleViewClick);
			// 
			// acceptButton
			// 
			this.acceptButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.acceptButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.acceptButton.Location = new System.Drawing.Point(278, 275);
			this.acceptButton.Name = "acceptButton";
			this.acceptButton.Size = new System.Drawing.Size(75, 23);
			this.acceptButton.TabIndex = 4;
			this.acceptButton.Text = "Apply";
			this.acceptButton.UseVisualStyleBackColor = true;
			this.acceptButton.Click += new System.EventHandler(this.HandleViewClick);
			// 
			// removeLicenseButton
			// 
			this.removeLicenseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.removeLicenseButton.Location = new System.Drawing.Point(36, 224);
			this.removeLicenseButton.Name = "removeLicenseButton";
			this.removeLicenseButton.Size = new System.Drawing.Size(122, 23);
			this.removeLicenseButton.TabIndex = 7;
			this.removeLicenseButton.Text = "Remove license";
			this.removeLicenseButton.UseVisualStyleBackColor = true;
			this.removeLicenseButton.Click += new System.EventHandler(this.HandleViewClick);
			// 
			// copyMachineCodeButton
			// 
			this.copyMachineCodeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.copyMachineCodeButton.Location = new System.Drawing.Point(36, 275);
			this.copyMachineCodeButton.Name = "copyMachineCodeButton";
			this.copyMachineCodeButton.Size = new System.Drawing.Size(146, 23);
			this.copyMachineCodeButton.TabIndex = 8;
			this.copyMachineCodeButton.Text = "Copy machine code";
			this.copyMachineCodeButton.UseVisualStyleBackColor = true;
			this.copyMachineCodeButton.Click += new System.EventHandler(this.HandleViewClick);
			// 
			// LicenseView
			// 
			this.AcceptButton = this.acceptButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(460, 310);
			this.ControlBox = false;
			this.Controls.Add(this.copyMachineCodeButton);
			this.Controls.Add(this.removeLicenseButton);
			this.Controls.Add(this.acceptButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.statusPictureBox);
			this.Controls.Add(this.licenseCodeValueTextBox);
			this.Controls.Add(this.licenseCodeLabel);
			this.Controls.Add(this.registrationInfoLabel);
			this.Controls.Add(this.infoLabel);
			this.Controls.Add(this.productNameLabel);
			this.Controls.Add(this.productIconPictureBox);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MinimizeBox = false;
			this.Name = "LicenseView";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "LicenseView";
			this.Click += new System.EventHandler(this.HandleViewClick);
			((System.ComponentModel.ISupportInitialize)(this.statusPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.productIconPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		/// <summary>
		/// Picks an owner for the centred dialog: the focused MDI container if there is one, else
		/// the first open form. The owner stays null when no forms are open.
		/// </summary>
		public bool ShowView()
		{
			Form ownerForm = null;
			IEnumerable<Form> openForms = Application.OpenForms.Cast<Form>();
			if (openForms.Any())
			{
				ownerForm = openForms.FirstOrDefault(form => form.IsMdiContainer && form.ContainsFocus) ?? openForms.FirstOrDefault();
			}

			return this.ShowView(ownerForm);
		}

		/// <summary>
		/// Returns true only for DialogResult.OK, which the accept button sets; cancel, Escape and
		/// any other result give false.
		/// </summary>
		public bool ShowView(IWin32Window owner)
		{
			if (owner == null)
				return this.ShowDialog() == DialogResult.OK;
			else
				return this.ShowDialog(owner) == DialogResult.OK;
		}

		#region <<Event handling>>

		#region <<Override>>

		/// <summary>
		/// Cancels the close unless HandleViewClick has just set canCloseView, so a failed apply
		/// keeps the dialog open even though the accept button carries DialogResult.OK.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = !this.canCloseView;

			base.OnClosing(e);
		}

		/// <summary>
		/// The context object may be an Icon, which is converted to a bitmap, or an Image, which is
		/// used as is. Any other value leaves the icon box empty.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			object image = this.GetInfo()?.GetContext();
			if (image is Icon icon)
				this.productIconPictureBox.Image = icon.ToBitmap();
			else if (image is Image bitmap)
				this.productIconPictureBox.Image = bitmap;
			this.productNameLabel.Text = this.GetInfo()?.GetProductName();
			ButtonExtensions.SetShieldIcon(this.removeLicenseButton, true);
			ButtonExtensions.SetShieldIcon(this.acceptButton, true);

			this.UpdateView();
		}

		/// <summary>
		/// Because the form has no border style, it draws its own one-pixel frame. Width - 1 keeps
		/// the right edge inside the form, e.g. a 460-wide form gets x from 0 to 459.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			
			e.Graphics.DrawRectangle(Pens.DarkGray, 0, 0, this.Width - 1, this.Height - 1);
		}

		#endregion

		/// <summary>
		/// Returns true only when the code was stored, either directly through SetLicenseCode in an
		/// elevated process or by an elevated relaunch that reports success. A missing manager or
		/// license, or an exception that passes the filter and is swallowed, yields false.
		/// </summary>
		private bool ApplyLicense(string licenseCodeValue)
		{
			bool success = false;
			License license = null;

			LicenseManager manager = this.GetInfo()?.GetSettings();
			if (manager != null)
            {
				license = manager.GetReadOnlySources().OfType<License>().FirstOrDefault();
            }

			if (license != null)
            {
				if (LicenseEnvironment.IsElevated())
                {
					try
					{
						license.SetLicenseCode(licenseCodeValue, true);
						success = true;
					}
					catch (Exception e) when (ExceptionExtensions.FailFastOnOutOfMemory(e))
					{
						// ignore
					}
                }
				else
                {
					// Each argument is a switch, its value and a trailing dash. The GUID is sent
					// as Base64, a null code becomes empty, and double quotes are removed from the
					// code.
					var arguments = new List<string>
					{
						Strings.Get(796037308),
						"-p " + license.GetProductCode().ToString() + "-",
						"-g " + Convert.ToBase64String(license.GetGuid()) + "-",
						"-c " + (licenseCodeValue ?? string.Empty).Replace("\"", string.Empty) + "-"
					};

					if (license.GetDatabaseName() != null)
					{
						arguments.Add("-d " + license.GetDatabaseName() + "-");
					}

					string fileName;
					using (Process process = Process.GetCurrentProcess())
						fileName = process.MainModule.FileName;

					// After the elevated run succeeds, the license info is reloaded in this
					// process.
					if (ProcessLauncher.RunElevated(fileName, arguments))
                    {
						success = true;
						license.ReloadLicenseInfo();
					}
				}
			}

			return success;
		}

		/// <summary>
		/// Ctrl+A selects the whole license code in the multiline box.
		/// </summary>
		private void HandleTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			TextBox textBox = sender as TextBox;
			if (textBox != null)
			{
				if (e.Control & (e.KeyCode == Keys.A))
					textBox.SelectAll();
			}
		}

		/// <summary>
		/// Rechecks the code on every text change. The single-argument SetLicenseCode returns
		/// flags, and the code counts as valid unless SignatureInvalid is among them. A missing
		/// manager or license counts as invalid, and other senders are ignored.
		/// </summary>
		private void HandleViewChanged(object sender, EventArgs e)
		{
			if (sender == this.licenseCodeValueTextBox)
			{
				bool valid = false;

				LicenseManager manager = this.GetInfo()?.GetSettings();
				License license = null;
				if (manager != null)
                {
					license = manager.GetReadOnlySources().OfType<License>().FirstOrDefault();
				}
				if (license != null)
				{
					valid = (license.SetLicenseCode(this.licenseCodeValueTextBox.Text) & LicenseFlags.SignatureInvalid) != LicenseFlags.SignatureInvalid;
				}

				if (valid)
					this.statusPictureBox.Image = this.completeImage;
				else
					this.statusPictureBox.Image = this.incompleteImage;

				this.acceptButton.Enabled = valid;
			}
		}

		/// <summary>
		/// Any sender other than accept or cancel, including a click on the form background, clears
		/// canCloseView, so the handler ends with UpdateView. Accept stays open only when
		/// ApplyLicense fails; with no license it closes without applying.
		/// </summary>
		private void HandleViewClick(object sender, EventArgs e)
		{
			LicenseManager manager = this.GetInfo()?.GetSettings();
			License license = null;
			if (manager != null)
			{
				license = manager.GetReadOnlySources().OfType<License>().FirstOrDefault();
			}

			// The only closing actions (besides a possible forced close from outside) are "apply" and "cancel".
			this.canCloseView = (sender == this.acceptButton) || (sender == this.cancelButton);

			// If collecting the machine code throws, an error is shown and the handler returns at
			// once, skipping both Close and UpdateView.
			if (sender == this.copyMachineCodeButton)
			{
				if (license != null)
				{
					using (WaitCursor.Begin(this.copyMachineCodeButton))
					{
						string machineCode;
						try
						{
							machineCode = license.GetMachineCodeBase64();
						}
						catch (Exception ex) when (ExceptionExtensions.FailFastOnOutOfMemory(ex))
						{
							MessageBox.Show(Localizer.Translate("Machine code could not be collected. ", null) + Environment.NewLine + ex.Message, ApplicationPathProvider.GetApplicationName() ?? this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}

						// Tries up to 51 times (n from 0 to 50) and sleeps 20 ms after each of the
						// first 50 failures, which is about one second of waiting before the error
						// is shown.
						for (int n = 0; ; n++)
						{
							try
							{
								Clipboard.SetText(machineCode);
								break;
							}
							catch (Exception ex) when (ExceptionExtensions.FailFastOnOutOfMemory(ex))
							{
								if (n >= 50)
								{
									MessageBox.Show(Localizer.Translate("Copying the machine code to the Clipboard failed. ", null) + Environment.NewLine + ex.Message, ApplicationPathProvider.GetApplicationName() ?? this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
									return;
								}
								else
									// If the machine code cannot be placed in the Clipboard for what reasons ever, restart the attempt after a short sleep.
									System.Threading.Thread.Sleep(20);
							}
						}
					}

					MessageBox.Show(Localizer.Translate("The machine code has been copied to the Clipboard.", null), ApplicationPathProvider.GetApplicationName() ?? this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			else if (sender == this.removeLicenseButton)
			{
				if (license != null)
				{
					// The result of RemoveLicense is not used here; the UpdateView that follows
					// shows whatever state results.
					if (MessageBox.Show(Localizer.Translate("Do you really want to remove the current license?", null), ApplicationPathProvider.GetApplicationName() ?? this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
						using (WaitCursor.Begin(this.removeLicenseButton))
							this.RemoveLicense();
				}
			}
			else if ((sender == this.acceptButton) && (license != null))
			{
				// canCloseView takes the result of ApplyLicense, so a failed apply refreshes the
				// view instead of closing it.
				using (WaitCursor.Begin(this.acceptButton))
					this.canCloseView = this.ApplyLicense(this.licenseCodeValueTextBox.Text);
			}

			if (this.canCloseView)
				this.Close();
			else
				this.UpdateView();
		}

		/// <summary>
		/// Follows the same pattern as ApplyLicense: RemoveLicenseInformation in-process when
		/// elevated, otherwise an elevated relaunch with a fixed argument set. ResetLicenseInfo
		/// runs only after success on either path.
		/// </summary>
		private bool RemoveLicense()
		{
			bool success = false;
			License license = null;

			LicenseManager manager = this.GetInfo()?.GetSettings();
			if (manager != null)
			{
				license = manager.GetReadOnlySources().OfType<License>().FirstOrDefault();
			}

			if (license != null)
            {
				if (LicenseEnvironment.IsElevated())
				{
					try
					{
						license.RemoveLicenseInformation();
						success = true;
					}
					catch (Exception e) when (ExceptionExtensions.FailFastOnOutOfMemory(e))
					{
						// ignore
					}
					if (success)
					{
						license.ResetLicenseInfo();
					}
				}
				else
				{
					var arguments = new string[]
					{
						Strings.Get(796037308),
						"-p " + license.GetProductCode().ToString() + "-",
						"-g " + Convert.ToBase64String(license.GetGuid()) + "-",
						"-l" // Local file = license key only
					};

					string fileName;
					using (Process process = Process.GetCurrentProcess())
						fileName = process.MainModule.FileName;

					if (ProcessLauncher.RunElevated(fileName, arguments))
                    {
						success = true;
						license.ResetLicenseInfo();
					}
				}
			}

			return success;
		}

		#endregion

		#region <<Lifetime>>

		/// <summary>
		/// Both images are taken from the designer's Image and InitialImage in the constructor, and
		/// HandleViewChanged swaps them into the status box.
		/// </summary>
		private readonly Image completeImage;
		private readonly Image incompleteImage;
		/// <summary>
		/// Written on every HandleViewClick and read by OnClosing. It is false until a click sets
		/// it, so a close request before any click is cancelled.
		/// </summary>
		private bool canCloseView;
		/// <summary>
		/// Captured on the first UpdateView so later updates translate from the designer's template
		/// rather than from text already replaced.
		/// </summary>
		private string standardRegistrationInfoText;

		#endregion

		#region <<View>>

		/// <summary>
		/// With no manager, only the remove button is updated, and it ends up disabled.
		/// transgressed records whether any limit is broken, and it turns the info text dark red.
		/// </summary>
		private void UpdateView()
		{
			LicenseManager manager = this.GetInfo()?.GetSettings();
			License license = null;
			if (manager != null)
            {
				license = manager.GetReadOnlySources().OfType<License>().FirstOrDefault();
				LicenseInfo detail = manager.GetLicenseInfo();

				if (this.standardRegistrationInfoText == null)
					this.standardRegistrationInfoText = this.registrationInfoLabel.Text;
				string registrationText = Localizer.Translate(this.standardRegistrationInfoText, null);
				MessageBuilder message;
				bool usageDaysExceeded = manager.IsRegistered() && (manager.GetStatus() & LicenseFlags.UsageDaysExceeded) == LicenseFlags.UsageDaysExceeded;
				bool expired = manager.IsLicensed() && (manager.GetStatus() & LicenseFlags.Expired) == LicenseFlags.Expired;
				int remainingDays = 0;
				DateTime dueDate = DateTime.MaxValue;
				bool transgressed = false;

				// When the product is neither registered, in evaluation nor licensed, fixed texts
				// are used, and the registration text depends on whether both phone and address
				// are present. Expired support replaces both texts.
				if (!manager.IsRegistered() && !manager.IsEvaluation() && !manager.IsLicensed())
				{
					message.Message = Localizer.Translate(Strings.Get(796037597), null);
					if (string.IsNullOrEmpty(detail.GetPhone()) || string.IsNullOrEmpty(detail.GetAddress()))
						registrationText = Localizer.Translate(Strings.Get(796044827), null);
					else
						registrationText = Localizer.Translate(Strings.Get(796044874), null);

					if (manager.IsSupportExpired())
					{
						transgressed = true;
						message.Message = Localizer.Translate(Strings.Get(796044913), null);
						registrationText = Localizer.Translate(Strings.Get(796044998), null);
					}
				}
				else
				{
					message.Message = null;
					SentenceState state;
					state.HasContent = false;
					state.FirstSentence = Localizer.Translate(Strings.Get(796045082), null);
					state.Separator = Localizer.Translate(Strings.Get(796045097), null);

					// The due date is the earlier of the issue date (when licensed) and today plus
					// GetRegionCode() + 1 days (when registered). For example, registered only
					// with GetRegionCode() returning 13 gives today + 14, so remainingDays is 14.
					// A past date gives a negative count, which picks the 30-days-or-fewer
					// sentence.
					if (manager.IsRegistered() || manager.IsLicensed())
					{
						DateTime now = DateTime.Now;

						DateTime due = DateTime.MaxValue;
						DateTime sinceLicense = new DateTime(due.Ticks, DateTimeKind.Local);
						if (manager.IsLicensed())
						{
							due = manager.GetIssueDate();
							due = due.ToLocalTime();
							sinceLicense = due.Date;
						}
						if (manager.IsRegistered())
						{
							due = now.Date;
							DateTime sinceLicensePeriod = due.AddDays(manager.GetRegionCode() + 1);
							if (sinceLicensePeriod < sinceLicense)
								sinceLicense = sinceLicensePeriod;
						}

						TimeSpan timeSpan = sinceLicense.Date - now.Date;
						remainingDays = (int)(timeSpan.Ticks / TimeSpan.TicksPerDay);
						dueDate = sinceLicense;

						if (expired | usageDaysExceeded)
						{
							transgressed = true;
							Append(Localizer.Translate(Strings.Get(796045116), null), ref message, ref state);
						}
						else if (remainingDays > 30)
						{
							Append(Localizer.Translate(Strings.Get(796045131), null), ref message, ref state);
						}
						else
						{
							Append(Localizer.Translate(Strings.Get(796045137), null), ref message, ref state);
						}
					}

					if (manager.IsEvaluation())
					{
						// When runtime is exceeded and nothing was transgressive before,
						// HasContent is cleared. Append then restarts the message with
						// FirstSentence and drops the sentences already gathered.
						if ((manager.GetStatus() & LicenseFlags.RuntimeExceeded) == LicenseFlags.RuntimeExceeded)
						{
							if (!transgressed)
								state.HasContent = false;
							transgressed = true;
							Append(Localizer.Translate(Strings.Get(796045198), null), ref message, ref state);
						}
						else if (!transgressed)
							Append(Localizer.Translate("You are licensed for a limited execution time.", null), ref message, ref state);
					}

					if (manager.IsSupportExpired())
					{
						// When an earlier part already marked a violation, the middle piece of the
						// support text is left out.
						bool parentheticalized = transgressed;
						transgressed = true;
						message.Message += Localizer.Translate(Strings.Get(796045249) + (parentheticalized ? string.Empty : Strings.Get(796045270)) + Strings.Get(796045293), null);
					}

					// The newline is appended even when no sentence was added, since += treats a
					// null message as empty.
					message.Message += Environment.NewLine;
				}

				// These two checks overwrite the whole message rather than append to it. The
				// machine-code check runs last, so its text wins when both flags are set.
				if ((manager.GetStatus() & LicenseFlags.InstancesExceeded) == LicenseFlags.InstancesExceeded)
				{
					transgressed = true;
					message.Message = Localizer.Translate("This instance is not licensed since the maximum amount of applicatin instances has been exceeded.", null);
				}

				if ((manager.GetStatus() & LicenseFlags.MachineCodeInvalid) == LicenseFlags.MachineCodeInvalid)
                {
					transgressed = true;
					message.Message = Localizer.Translate("This machine is not licensed since the license has been assigned to another machine.", null);
				}

				// The trial text is used only when nothing else marked a violation.
				if (!manager.IsUsable() && !transgressed)
				{
					transgressed = true;
					message.Message = Localizer.Translate("This is trial software. Thus you can evaluate all of the features it provides free of charge but you have to purchase a license in order to use it unrestrictedly.", null);
				}

				// The values are passed in the order remaining days, seat count, short due date.
				// Without a registered or licensed state, remainingDays stays 0 and dueDate stays
				// DateTime.MaxValue.
				this.infoLabel.Text = FileLocator.Format(message.Message, new object[] { remainingDays, manager.GetSeatCount(), dueDate.ToShortDateString() });
				this.infoLabel.ForeColor = transgressed ? Color.FromArgb(180, 0, 0) : SystemColors.ControlText;

				// Registration texts receive phone, address and the local expiry date, in that
				// order.
				this.registrationInfoLabel.Text = FileLocator.Format(registrationText, new object[] { detail.GetPhone(), detail.GetAddress(), manager.GetExpiryDate().ToLocalTime().ToShortDateString() });
			}

			this.removeLicenseButton.Enabled = (license != null) && license.IsRemovable();
		}

		/// <summary>
		/// The first call overwrites the message with FirstSentence and adds the sentence; later
		/// calls add Separator and then the sentence. For sentences A and B the result is
		/// FirstSentence + A + Separator + B.
		/// </summary>
		private static void Append(string sentence, ref MessageBuilder builder, ref SentenceState state)
        {
			if (state.HasContent)
				builder.Message += state.Separator;
			else
				builder.Message = state.FirstSentence;
			builder.Message += sentence;

			state.HasContent = true;
		}

		#endregion

		/// <summary>
		/// Keeps the message in a struct field so it can be passed by ref to Append together with
		/// the sentence state.
		/// </summary>
		private struct MessageBuilder
		{
			public string Message;
		}

		private struct SentenceState
		{
			public bool HasContent;
			public string Separator;
			public string FirstSentence;
		}
	}
}
