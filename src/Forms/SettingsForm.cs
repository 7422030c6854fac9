/*
 * Hosts the settings page above a 40-pixel strip holding one Close button; as both AcceptButton
 * and CancelButton, it closes the window with DialogResult.OK on Enter or Esc.
 */
using System.Windows.Forms;
using QuaviRio.UserControls;

namespace QuaviRio.Forms
{
    /// <summary>
    /// The settings window: it hosts the SettingsTab page, whose controls write straight to
    /// Settings.Default; the caller saves the settings once the window closes.
    /// </summary>
    public class SettingsForm : Form
    {
        private SettingsTab settingsTab;
        private Panel buttonPanel;
        private Button closeButton;

        public SettingsForm()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.settingsTab = new QuaviRio.UserControls.SettingsTab();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.closeButton = new System.Windows.Forms.Button();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // settingsTab
            // 
            this.settingsTab.AutoScroll = true;
            this.settingsTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.settingsTab.Name = "settingsTab";
            this.settingsTab.TabIndex = 0;
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.closeButton);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(464, 40);
            this.buttonPanel.TabIndex = 1;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeButton.Location = new System.Drawing.Point(377, 8);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 0;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.closeButton;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(464, 630);
            this.Controls.Add(this.settingsTab);
            this.Controls.Add(this.buttonPanel);
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
