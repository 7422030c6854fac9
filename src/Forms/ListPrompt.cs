/*
 * Shows a message above a list of names in a fixed dialog, and the caller reads SelectedIndex once
 * it closes. OK is enabled only while an entry is selected. Double-clicking a selected entry
 * closes the dialog with OK. Enter presses OK and Escape presses Cancel.
 */
using System;
using System.Windows.Forms;

namespace QuaviRio.Forms
{
    /// <summary>
    /// Lets the user pick one of several names; SelectedIndex is the picked entry, -1 for none.
    /// </summary>
    public class ListPrompt : Form
    {
        private Label messageLabel;
        private ListBox itemsListBox;
        private Button okButton;
        private Button cancelButton;

        public int SelectedIndex => itemsListBox.SelectedIndex;

        public ListPrompt(string message, string caption, string[] items)
        {
            InitializeComponent();
            Text = caption;
            messageLabel.Text = message;
            itemsListBox.Items.AddRange(items);
            // The first entry starts selected, so a non-empty list can be confirmed at once; with
            // an empty list OK stays disabled.
            if (items.Length > 0)
                itemsListBox.SelectedIndex = 0;
            okButton.Enabled = itemsListBox.SelectedIndex >= 0;
        }

        private void itemsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            okButton.Enabled = itemsListBox.SelectedIndex >= 0;
        }

        private void itemsListBox_DoubleClick(object sender, EventArgs e)
        {
            if (itemsListBox.SelectedIndex >= 0)
                DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.messageLabel = new System.Windows.Forms.Label();
            this.itemsListBox = new System.Windows.Forms.ListBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new System.Drawing.Point(12, 9);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(360, 32);
            this.messageLabel.TabIndex = 0;
            // 
            // itemsListBox
            // 
            this.itemsListBox.FormattingEnabled = true;
            this.itemsListBox.Location = new System.Drawing.Point(12, 44);
            this.itemsListBox.Name = "itemsListBox";
            this.itemsListBox.Size = new System.Drawing.Size(360, 160);
            this.itemsListBox.TabIndex = 1;
            this.itemsListBox.SelectedIndexChanged += new System.EventHandler(this.itemsListBox_SelectedIndexChanged);
            this.itemsListBox.DoubleClick += new System.EventHandler(this.itemsListBox_DoubleClick);
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(216, 214);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(297, 214);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // ListPrompt
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 249);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.itemsListBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ListPrompt";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
