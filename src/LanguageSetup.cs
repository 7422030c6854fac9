/*
 * Lets the user choose the UI language from a fixed list of culture codes, saves the choice in
 * application settings and applies it to the current thread's UI culture. TryLoadLanguage applies
 * a saved code and returns false when that code is not in the list. The form fills its combo box
 * with MyCultureInfo objects shown by NativeName, and OK stores the chosen culture's Name, which
 * TryLoadLanguage later reads back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace QuaviRio {
  public class LanguageSetup : Form {
    /// <summary>
    /// After sorting, "" (the invariant culture) comes first, so it is what the constructor
    /// preselects at index 0.
    /// </summary>
    public static string[] SupportedLanguageCodes = new [] {
      "",
      "da",
      "en-US",
      "nb"
    }.OrderBy (l => l).ToArray ();

    public static CultureInfo[] SupportedCultures = SupportedLanguageCodes.Select (l => new MyCultureInfo (l)).ToArray ();

    private IContainer components;
    private Button okButton;
    private ComboBox cbLanguage;
    private Label languageLabel;
    private ImageList imageList;
    private Panel languagePanel;
    private FlowLayoutPanel flowLayoutPanel;

    public static bool TryLoadLanguage() {
      // An unset (null) setting becomes "", which is in the list, so the method then returns true
      // with the invariant culture.
      var existingLanguageCode = Properties.Settings.Default.UILanguage ?? "";
      if (SupportedLanguageCodes.Contains (existingLanguageCode)) {
        var newCode = existingLanguageCode == "" ? "" : existingLanguageCode;
        Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo (newCode);
        return true;
      }
      else
        return false;
    }

    public LanguageSetup() {
      InitializeComponent();
      Text = Utility.Data.PublisherSpecific.ApplicationTitle_Design;
      Icon = Utility.Data.PublisherSpecific.Icon_Design;

      cbLanguage.Items.Clear ();
      cbLanguage.DisplayMember = "NativeName";
      cbLanguage.ValueMember = "Name";
      cbLanguage.Items.AddRange ((object[])SupportedCultures);
      cbLanguage.SelectedIndex = 0;
    }

    private void okButton_Click (object sender, EventArgs e) {
      // The invariant culture's Name is "", so that choice is saved as "" and is accepted again by
      // TryLoadLanguage.
      var selectedCode = ((CultureInfo)cbLanguage.SelectedItem).Name;
      Properties.Settings.Default.UILanguage = selectedCode;
      Properties.Settings.Default.Save ();
      Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo (selectedCode);
      // Overrides the Cancel result configured on okButton so the dialog reports OK.
      DialogResult = DialogResult.OK;
      Close ();
    }

    protected override void Dispose (bool disposing) {
      if (disposing && components != null) {
        components.Dispose ();
      }
      base.Dispose (disposing);
    }

    private void InitializeComponent() {
      components = new Container ();
      var resources = new ComponentResourceManager (typeof (LanguageSetup));
      okButton = new Button ();
      cbLanguage = new ComboBox ();
      languageLabel = new Label ();
      imageList = new ImageList (components);
      languagePanel = new Panel ();
      flowLayoutPanel = new FlowLayoutPanel ();
      languagePanel.SuspendLayout ();
      SuspendLayout ();
      //
      // okButton
      //
      resources.ApplyResources (okButton, "okButton");
      okButton.DialogResult = DialogResult.Cancel;
      okButton.Name = "okButton";
      okButton.UseVisualStyleBackColor = true;
      okButton.Click += new EventHandler (okButton_Click);
      //
      // cbLanguage
      //
      resources.ApplyResources (cbLanguage, "cbLanguage");
      cbLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
      cbLanguage.FormattingEnabled = true;
      cbLanguage.Name = "cbLanguage";
      //
      // languageLabel
      //
      resources.ApplyResources (languageLabel, "languageLabel");
      languageLabel.Name = "languageLabel";
      //
      // imageList
      //
      imageList.ColorDepth = ColorDepth.Depth8Bit;
      resources.ApplyResources (imageList, "imageList");
      imageList.TransparentColor = Color.Transparent;
      //
      // languagePanel
      //
      resources.ApplyResources (languagePanel, "languagePanel");
      languagePanel.Controls.Add (cbLanguage);
      languagePanel.Controls.Add (languageLabel);
      languagePanel.Name = "languagePanel";
      //
      // flowLayoutPanel
      //
      resources.ApplyResources (flowLayoutPanel, "flowLayoutPanel");
      flowLayoutPanel.Name = "flowLayoutPanel";
      //
      // LanguageSetup
      //
      AcceptButton = okButton;
      resources.ApplyResources (this, "$this");
      Controls.Add (flowLayoutPanel);
      Controls.Add (languagePanel);
      Controls.Add (okButton);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "LanguageSetup";
      SizeGripStyle = SizeGripStyle.Hide;
      languagePanel.ResumeLayout (false);
      languagePanel.PerformLayout ();
      ResumeLayout (false);
      PerformLayout ();
    }
  }
}
