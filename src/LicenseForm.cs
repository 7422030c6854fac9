/*
 * Checks the application's license and, when no saved license passes, asks the user for a key in a
 * modal dialog. CreateLicense sets up the CryptoLicense object and calls EnsureLicensed, which
 * tries the saved files first, then the key dialog, and exits the application if both fail. Two
 * files in the application data folder are shared: the proto file holds the key as entered, and
 * the activated file is written when a status comes back Valid. Every read loads into the single
 * license field, so each read replaces the code the previous one left there.
 */
using System;
using System.Windows.Forms;
using System.IO;
using LogicNP.CryptoLicensing;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using IO = System.IO;

namespace QuaviRio
{
	/// <summary>
	/// Summary description for LicenseForm.
	/// </summary>
	public class LicenseForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Assigned as the ValidationKey in CreateLicense, so every signature check in
		/// ReadLicenseCodeFrom depends on it.
		/// </summary>
		public static string LicenseValidationKey = StringTables.StringLookup.FWl1mr5TH8(13506);

		private static string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
		public string RegistrySubKey = "Software\\QuaviRio\\DbfAndExcel";
		/// <summary>
		/// ValidateCurrentLicense may rename this file to ProtoLicenseFile when that one is absent.
		/// </summary>
		public string ActivatedLicenseFile = Path.Combine(appDataFolder, StringTables.StringLookup.FWl1mr5TH8(12794));
		public string ProtoLicenseFile = Path.Combine(appDataFolder, StringTables.StringLookup.FWl1mr5TH8(12826));
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseForm));
		/// <summary>
		/// Shared by all methods below; each file read or dialog entry overwrites its LicenseCode,
		/// so later Status and ID checks see only the most recent code.
		/// </summary>
		internal CryptoLicense license;

		private System.Windows.Forms.Label lbl_Caption;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label machineCodeLabel;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button copyButton;
		public System.Windows.Forms.TextBox licenseKeyTextBox;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelTestVersion;

		public LicenseForm()
		{
			InitializeComponent();
			this.Text = PublisherSpecific.ApplicationTitle_Design;
			Icon = PublisherSpecific.Icon_Design;

			Utils.UseSystemFont(this);
		}

		public void CreateLicense()
		{
			license = new CryptoLicense();
			license.ValidationKey = LicenseValidationKey;
			license.LicenseServiceURL = StringTables.StringLookup.FWl1mr5TH8(12876);
			// With storage mode None, the code is kept on disk only through this class's own file
			// writes.
			license.StorageMode = (LicenseStorageMode.None);
			// Shown so the user can copy it with copyButton.
			machineCodeLabel.Text = license.GetLocalMachineCodeAsString();

			// Runs after ValidationKey and LicenseServiceURL are set, because the checks read
			// license.Status.
			EnsureLicensed();
		}

		/// <summary>
		/// Loads the file's first line as the license code and returns true only if the signature
		/// validates and, when expectedLicenseId is given, the ID matches. A missing file or any
		/// exception gives false, while license keeps any code already assigned before the failure.
		/// </summary>
		bool ReadLicenseCodeFrom(string filePath, long? expectedLicenseId = null)
		{
			try
			{
				using var readStream = IO.File.OpenText(filePath);
				license.LicenseCode = readStream.ReadLine();

				if (!license.ValidateSignature())
				{
					return false;
				}

				// Example: with expectedLicenseId 42 and a file whose license ID is 7, a good
				// signature still gives false.
				return expectedLicenseId == null || license.ID == expectedLicenseId;
			}
			catch
			{
				return false;
			}
		}

		void WriteLicenseCodeTo(string filePath)
		{
			// Writes with no trailing newline; ReadLicenseCodeFrom reads it back with ReadLine.
			IO.File.WriteAllText(filePath, license.LicenseCode);
		}

		bool IsExpandDeveloper()
		{
			// The second argument is used when the field is absent; only a case-insensitive match
			// counts.
			string value = license.GetUserDataFieldValue(StringTables.StringLookup.FWl1mr5TH8(12946), StringTables.StringLookup.FWl1mr5TH8(13022));
			return value is not null &&
				value.Equals(StringTables.StringLookup.FWl1mr5TH8(13028), StringComparison.OrdinalIgnoreCase);
		}

		void OnValidationSucceeded(long licenseId)
		{
			// The reload replaces the license code, so after this call license holds the proto
			// code, whether or not the reset runs.
			if (ReadLicenseCodeFrom(ProtoLicenseFile, licenseId) && IsExpandDeveloper())
			{
				license.ResetEvaluationInfo();
				WriteLicenseCodeTo(ProtoLicenseFile);
			}
		}

		// This method will check to see if a license already exists for this trial user. If not, it will alert them and close the app.
		internal bool EnsureLicensed()
		{
			// Saved files are tried first; the key dialog appears only when they fail.
			if (ValidateCurrentLicense())
			{
				return true;
			}

			if (ConfirmFreshLicense())
			{
				return true;
			}

			// Otherwise exit
			Application.Exit();
			return false;
		}

		bool ValidateCurrentLicense()
		{
			{   // Migrate from the previous "activated" license filename to the new "proto" one
				// Moves only when the proto file is missing, so an existing proto file is never
				// overwritten.
				if (File.Exists(ActivatedLicenseFile) && !File.Exists(ProtoLicenseFile))
				{
					File.Move(ActivatedLicenseFile, ProtoLicenseFile);
				}
			}

			// The proto file must validate; its ID then pins which activated file is accepted.
			if (!ReadLicenseCodeFrom(ProtoLicenseFile))
			{
				return Denied();
			}
			long licenseId = license.ID;

			// After this read, license holds the activated code, and the Status checks below apply
			// to it.
			bool hasActivatedLicense = ReadLicenseCodeFrom(ActivatedLicenseFile, licenseId);
			if (!hasActivatedLicense)
			{
				// No matching activated file: reload the proto code and try to activate it, which
				// writes the activated file if the status is Valid.
				return ReloadAndActivate();
			}

			if (license.Status == LicenseStatus.Valid)
			{
				OnValidationSucceeded(licenseId);
				// Only the path with an existing valid activated file processes the uploads
				// backlog.
				MainForm.Instance.ProcessUploadsBacklog();
				return Granted();
			}

			if (license.Status == LicenseStatus.ServiceNotificationFailed)
			{
				license.GetStatusException(LicenseStatus.ServiceNotificationFailed);
				return ReloadAndActivate();
			}

			return Denied();

			bool ReloadAndActivate()
			{
				// Reload is needed because the activated read may have left a different code in
				// license.
				if (!ReadLicenseCodeFrom(ProtoLicenseFile, licenseId))
				{
					return Denied();
				}

				if (!ValidateAndAttemptActivateLicense())
				{
					return Denied();
				}

				return Granted();
			}
		}

		internal static bool Granted() => true;

		internal static bool Denied() => false;

		/// <summary>
		/// Reads Status of the current code; Valid writes the activated file and returns true.
		/// Otherwise it builds a message from the status exceptions; a service or activation
		/// failure with usage days left and no date rollback warns and returns true, and every
		/// other case shows an error and returns false.
		/// </summary>
		bool ValidateAndAttemptActivateLicense()
		{
			LicenseStatus status = license.Status;

			if (status == LicenseStatus.Valid)
			{
				WriteLicenseCodeTo(ActivatedLicenseFile);

				OnValidationSucceeded(license.ID);
				return true;
			}

			bool hasGracePeriodTotal = Utility.Extensions.HasAny(status, LicenseStatus.ServiceNotificationFailed | LicenseStatus.ActivationFailed);
			Exception unresolvedStatusError = hasGracePeriodTotal ? license.GetStatusException(LicenseStatus.ActivationFailed) : null;
			Exception gracePeriodExceededError = license.GetStatusException(LicenseStatus.ServiceNotificationFailed);
			// Usage days count only when a maximum is set and the current count is below
			// short.MaxValue.
			bool hasAllotedDays = license.HasMaxUsageDays && license.CurrentUsageDays < short.MaxValue;
			bool hasGraceDaysRemaining = hasAllotedDays && !Utility.Extensions.Has(status, LicenseStatus.DateRollbackDetected);

			string joinNonEmpty(string separator, params string[] parts) => Utils.JoinNonEmpty(separator, parts);

			// The header appears only when a service notification or activation failure flag is
			// set.
			string header = hasGracePeriodTotal ? SharedResources.Message_LicenseServiceActivationFailed : "",
				details = "",
				graceTotalInformation = "";

			if (unresolvedStatusError is not null)
			{
				details = details + unresolvedStatusError.Message +
					" (" + unresolvedStatusError.GetType().FullName + ")\r\n";
			}

			if (gracePeriodExceededError is not null)
			{
				details = details + "\r\n" + gracePeriodExceededError.Message +
					" (" + gracePeriodExceededError.GetType().FullName + ")\r\n";
			}

			MessageBoxIcon icon = MessageBoxIcon.Error;
			string caption = SharedResources.Caption_LicenseValidation;

			// Example: ActivationFailed with a usage day limit and no rollback shows the remaining
			// days as a warning and returns true; the same status with DateRollbackDetected shows
			// the exceeded text and returns false.
			if (hasGracePeriodTotal && hasAllotedDays)
			{
				if (hasGraceDaysRemaining)
				{
					graceTotalInformation = string.Format(SharedResources.FormattedMessage_GracePeriodDaysRemaining, license.RemainingUsageDays);
					icon = MessageBoxIcon.Warning;
					IndicateWarningAndInvalidation();
					return true;
				}
				else
				{
					graceTotalInformation = SharedResources.Message_GracePeriodExceeded;
				}
			}
			else
			{
				// Without a grace period the raw status is appended so the error shows it.
				details = joinNonEmpty("\r\n", details, $"License Status: {status}");
			}

			IndicateWarningAndInvalidation();
			return false;

			// Joins header, details and grace text, skipping empty parts; it reads the locals as
			// they stand when called, so each caller sets them first.
			void IndicateWarningAndInvalidation()
			{
				string message = header;
				message = joinNonEmpty("\r\n", message, details);  // original exceptions from validation check
				message = joinNonEmpty("\r\n\r\n", message, graceTotalInformation); // information about the grace period

				MessageBox.Show(message, caption, MessageBoxButtons.OK, icon);
			}
		}

		private bool ConfirmFreshLicense()
		{
			// Cleared so an earlier entry is not resubmitted.
			licenseKeyTextBox.Text = "";

			if (ShowDialog() == DialogResult.OK)
			{
				license.LicenseCode = licenseKeyTextBox.Text;
				// The proto file is written before validation, so even a key that fails replaces
				// the saved proto file.
				WriteLicenseCodeTo(ProtoLicenseFile);

				if (ValidateAndAttemptActivateLicense())
				{
					return true;
				}

				ShowLicenseInvalidMessage(license);
			}
			return false;
		}

		public void ShowLicenseInvalidMessage(CryptoLicense license)
		{
			MessageBox.Show(SharedResources.Message_InvalidLicense, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Shows the licence service connection state in the caption's colour: green when
		/// color_not_black is set, black otherwise.
		/// </summary>
		internal void ChangeConnectionStatus(bool color_not_black)
		{
			lbl_Caption.ForeColor = color_not_black ? System.Drawing.Color.Green : System.Drawing.Color.Black;
		}

		private void copyButton_Click(object sender, EventArgs e)
		{
			// Copies the machine code for sending with a license request.
			Clipboard.SetText(machineCodeLabel.Text);
		}

		private void OnButtonOkClick(object sender, System.EventArgs e)
		{
			// At least two characters are needed; otherwise the dialog stays open with a prompt.
			if ( licenseKeyTextBox.Text.Length > 1 )
			{
				this.DialogResult = DialogResult.OK;
			}
			else
				MessageBox.Show(SharedResources.Message_PleaseEnterLicenseKey, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void OnButtonCancelClick(object sender, System.EventArgs e)
		{
			// Closing with Cancel makes ConfirmFreshLicense return false, so EnsureLicensed exits
			// the application.
			this.DialogResult = DialogResult.Cancel;
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// The local resources variable here shadows the field of the same name.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseForm));
			lbl_Caption = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			machineCodeLabel = new System.Windows.Forms.Label();
			licenseKeyTextBox = new System.Windows.Forms.TextBox();
			buttonOk = new System.Windows.Forms.Button();
			buttonCancel = new System.Windows.Forms.Button();
			copyButton = new System.Windows.Forms.Button();
			toolTip1 = new System.Windows.Forms.ToolTip(components);
			panel1 = new System.Windows.Forms.Panel();
			labelTestVersion = new System.Windows.Forms.Label();
			panel1.SuspendLayout();
			SuspendLayout();

			resources.ApplyResources(lbl_Caption, "lbl_Caption");
			lbl_Caption.Name = "lbl_Caption";

			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";

			resources.ApplyResources(machineCodeLabel, "machineCodeLabel");
			machineCodeLabel.Name = "machineCodeLabel";
			toolTip1.SetToolTip(machineCodeLabel, resources.GetString("machineCodeLabel.ToolTip"));
			
			resources.ApplyResources(licenseKeyTextBox, "licenseKeyTextBox");
			licenseKeyTextBox.Name = "licenseKeyTextBox";
			toolTip1.SetToolTip(licenseKeyTextBox, resources.GetString("licenseKeyTextBox.ToolTip"));
			
			resources.ApplyResources(buttonOk, "buttonOk");
			buttonOk.Name = "buttonOk";
			buttonOk.UseVisualStyleBackColor = true;
			buttonOk.Click += new System.EventHandler(OnButtonOkClick);
			
			resources.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			buttonCancel.Name = "buttonCancel";
			toolTip1.SetToolTip(buttonCancel, resources.GetString("buttonCancel.ToolTip"));
			buttonCancel.UseVisualStyleBackColor = true;
			buttonCancel.Click += new System.EventHandler(this.OnButtonCancelClick);
			
			resources.ApplyResources(copyButton, "copyButton");
			copyButton.BackgroundImage = global::QuaviRio.Properties.Resources.copy;
			copyButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(128, 128, 255);
			copyButton.Name = "copyButton";
			copyButton.Tag = "Copy_Machine_Code";
			toolTip1.SetToolTip(copyButton, resources.GetString("copyButton.ToolTip"));
			copyButton.UseVisualStyleBackColor = true;
			copyButton.Click += new System.EventHandler(copyButton_Click);

			resources.ApplyResources(panel1, "panel1");
			panel1.Controls.Add(labelTestVersion);
			panel1.Name = "panel1";

			resources.ApplyResources(labelTestVersion, "labelTestVersion");
			labelTestVersion.Name = "labelTestVersion";

			AcceptButton = buttonOk;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = buttonCancel;
			Controls.Add(panel1);
			Controls.Add(copyButton);
			Controls.Add(buttonCancel);
			Controls.Add(buttonOk);
			Controls.Add(licenseKeyTextBox);
			Controls.Add(machineCodeLabel);
			Controls.Add(label1);
			Controls.Add(lbl_Caption);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "LicenseForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			toolTip1.SetToolTip(this, resources.GetString("this.ToolTip"));
			panel1.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion
	}
}
