/*
 * Asks for one line of text under a caption and a message, starting from a default value, and
 * hands back the text through Value. The constructor, both rule setters and each text change
 * re-run UpdateOkButton, which enables OK from IsValid; okButton_Click checks IsValid again before
 * closing with OK. Validation and Value both read GetEnteredValue, so trimming applies to the
 * length check as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QuaviRio
{
    /// <summary>
    /// Asks for one line of text. OK is enabled only while the text is at least
    /// MinimumTextLength long and holds none of InvalidChars.
    /// </summary>
    public class InputBoxForm : Form
    {
        private Label messageLabel;
        private TextBox valueTextBox;
        private Button okButton;
        private Button cancelButton;

        /// <summary>When set, the text is returned as typed; otherwise it is trimmed.</summary>
        public bool isText;

        private IEnumerable<char> invalidChars = new char[0];
        public IEnumerable<char> InvalidChars
        {
            // A null list counts as no forbidden characters.
            set { invalidChars = value ?? new char[0]; UpdateOkButton(); }
        }

        private int minimumTextLength;
        public int MinimumTextLength
        {
            get => minimumTextLength;
            set { minimumTextLength = value; UpdateOkButton(); }
        }

        public string Value => GetEnteredValue();

        public InputBoxForm(string caption, string message) : this(caption, message, "")
        {
        }

        public InputBoxForm(string caption, string message, string defaultValue)
        {
            InitializeComponent();
            Text = caption;
            messageLabel.Text = message;
            valueTextBox.Text = defaultValue ?? "";
            UpdateOkButton();
        }

        public string GetEnteredValue() => isText ? valueTextBox.Text : valueTextBox.Text.Trim();

        private bool IsValid()
        {
            string value = GetEnteredValue();
            // Example: with MinimumTextLength 3, "  ab  " trims to "ab" (length 2) and fails; with
            // isText set, all 6 characters count and it passes.
            return value.Length >= MinimumTextLength && !value.Any(c => invalidChars.Contains(c));
        }

        private void UpdateOkButton()
        {
            if (okButton != null)
                okButton.Enabled = IsValid();
        }

        private void valueTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateOkButton();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (IsValid())
                DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.messageLabel = new System.Windows.Forms.Label();
            this.valueTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new System.Drawing.Point(12, 9);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(360, 48);
            this.messageLabel.TabIndex = 0;
            // 
            // valueTextBox
            // 
            this.valueTextBox.Location = new System.Drawing.Point(12, 62);
            this.valueTextBox.Name = "valueTextBox";
            this.valueTextBox.Size = new System.Drawing.Size(360, 20);
            this.valueTextBox.TabIndex = 1;
            this.valueTextBox.TextChanged += new System.EventHandler(this.valueTextBox_TextChanged);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(216, 94);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(297, 94);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // InputBoxForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 129);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.valueTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InputBoxForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
