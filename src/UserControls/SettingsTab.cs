/*
 * A WinForms settings page whose controls are bound to Settings.Default, so most edits land in the
 * application settings as soon as a bound property changes. InitializeComponent builds and lays
 * out the controls first. The constructor then fills the image-forward combo from EnumLocalizer,
 * binds the dome-height box, and fills the language combo from LanguageSetup. Event handlers are
 * attached only after each initial selection is made. Click handlers open folder and colour
 * dialogs and write the result back, and a language change is saved at once so the restart button
 * can apply it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using QuaviRio.Properties;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;

namespace QuaviRio.UserControls
{
    public class SettingsTab : UserControl
    {
        static CultureInfo invariantCulture = CultureInfo.InvariantCulture;

        private ComponentResourceManager resourceManager;
        private IContainer components;
        private BetterGroupBox groupBox_Scan;
        private Button button_BrowseOutputFolder;
        private Label label_Scan_Option2;
        private Label label_Scan_Option1;
        private Label label_ClinicID;
        private Label label_OutputFolder;
        private ComboBox comboBox_Scan_Option1;
        private ComboBox comboBox_Scan_Option2;
        private TextBox textBox_ClinicID;
        private TextBox textBox_OutputFolder;
        private Button button_TopColor;
        private Label label_TopColor;
        private BetterGroupBox groupBox_Colors;
        private Label label_BottomColor;
        private Button button_BottomColor;
        private TableLayoutPanel tableLayoutPanel_Colors;
        private BetterGroupBox groupBox_Clinic;
        private TableLayoutPanel tableLayoutPanel_Clinic;
        private CheckBox checkBox_ShowRtfOnFileOpen;
        private ToolTip tooltip;
        private BetterGroupBox groupBox_FileOpen;
        private BetterGroupBox groupBox_Image;
        private CheckBox checkBox_FlipLeftRight;
        private Panel panel_DomeHeight;
        private Label label_DomeHeight;
        private TextBox textbox_Scan_DomeHeight;
        private Panel panel_ImageForward;
        private ComboBox combobox_ImageForward;
        private Label label_ImageForward;
        private PictureBox pictureBox_Info;
        private Panel panel_OutputFolder;
        private Panel panel_Scan_Extra;
        private Label label_Scan_Extra;
        private TextBox textBox_Scan_Extra;
        private Panel panel_Scan_Option1;
        private Panel panel_Scan_Option2;
        private BetterGroupBox groupBox_Language;
        private Button button_Restart;
        private Panel panel_Language;
        private Label label_Language;
        private ComboBox Combobox_UILanguage;

        public SettingsTab()
        {
            resourceManager = new ComponentResourceManager(typeof(SettingsTab));
            InitializeComponent();

            List<NamedValue<Directions>> fiDirections = EnumLocalizer.GetNamedValues<Directions>();
            combobox_ImageForward.DataSource = fiDirections;
            combobox_ImageForward.DisplayMember = nameof(NamedValue.ValueToString);
            combobox_ImageForward.ValueMember = nameof(NamedValue.Value);
            // The stored setting is matched against each entry's ValueToString text. If nothing
            // matches, FindIndex gives -1 and the second entry (index 1) is selected instead.
            int fiIndex = fiDirections.FindIndex(x => x.ValueToString == Settings.Default.ImageSettings_ImageForward);
            if (fiIndex == -1) fiIndex = 1;
            combobox_ImageForward.SelectedIndex = fiIndex;
            // The handler is attached after SelectedIndex is set, so the initial selection does
            // not write back to the setting.
            combobox_ImageForward.SelectedIndexChanged += combobox_ImageForward_SelectedIndexChanged;

            textbox_Scan_DomeHeight.Text = null;
            // The box is cleared first, and the binding then supplies its text from
            // Settings.Default.Scan_DomeHeight.
            textbox_Scan_DomeHeight.DataBindings.Add(new MyBinding(nameof(TextBox.Text), Settings.Default, nameof(Settings.Default.Scan_DomeHeight), true, true));

            // prepare our above "language" combobox
            Combobox_UILanguage.Items.Clear();
            Combobox_UILanguage.DisplayMember = nameof(MyCultureInfo.DisplayName);
            Combobox_UILanguage.ValueMember = nameof(MyCultureInfo.Name);
            Combobox_UILanguage.Items.AddRange(LanguageSetup.SupportedCultures);
            // and get it to select the right one
            int iLanguageSelectedIndex = Array.IndexOf(LanguageSetup.SupportedLanguageCodes, Properties.Settings.Default.UILanguage);
            Combobox_UILanguage.SelectedIndex = iLanguageSelectedIndex;
            // The handler is attached only after the initial selection, so loading the page does
            // not save the setting again.
            Combobox_UILanguage.SelectedIndexChanged += Combobox_UILanguage_SelectedIndexChanged;
        }

        void combobox_ImageForward_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selection is stored through the combo's ValueMember. The constructor later reads
            // it back by comparing it with ValueToString.
            Properties.Settings.Default.ImageSettings_ImageForward = (string)combobox_ImageForward.SelectedValue;
        }

        void Combobox_UILanguage_DataBindingComplete(object sender, BindingCompleteEventArgs e)
        {
            // These 2 lines patch things up in English, which is the conversion that goes
            // wrong as it stands. It SHOULD be "object to control" but "debug assertion failed"
            // so we'll do this version instead which fixes the other end.
            // http://social.msdn.microsoft.com/Forums/en/csharpgeneral/thread/7d1b005e-993b-4af0-89fb-6a5cd1e9278d
            if (e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate && e.BindingCompleteState != BindingCompleteState.Success)
            {
                // When pushing the control's value into the setting fails, ReadValue reloads the
                // control from the setting. Clearing Cancel then keeps the binding from blocking
                // further input.
                e.Binding.ReadValue();
                e.Cancel = false;
            }
        }

        /// <summary>
        /// User has clicked Browse... for the output folder.
        /// </summary>
        void ButtonBrowseOutputFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();

            // If the saved folder exists, the dialog opens there. If it is missing, the user may
            // create it. If the user declines or creation throws, the dialog opens with no initial
            // path.
            string folder = Settings.Default.Scan_OutputFolder;
            try
            {
                if (Directory.Exists(folder)) dialog.SelectedPath = folder;
                else if (MessageBox.Show(string.Format(SharedResources.FormattedMessage_DirectoryDoesNotAppearToExistDoYouWishToCreateItNow, folder), "", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                    Directory.CreateDirectory(folder);
                    dialog.SelectedPath = folder;
                }
            }
            catch
            {
                //just don't set initial path; this try-catch mostly to handle bad exceptions from directory creation
            }
            // Only OK writes the setting. textBox_OutputFolder is bound to the same setting, so it
            // shows the new path.
            if (dialog.ShowDialog() == DialogResult.OK)
                Settings.Default.Scan_OutputFolder = dialog.SelectedPath;
        }

        private void ButtonSelectColor_Click(object sender, EventArgs e)
        {
            // Both colour buttons share this handler, and sender selects which one is edited.
            if (sender is Button button)
            {
                ColorDialog MyDialog = new ColorDialog();
                // Keeps the user from selecting a custom color.
                MyDialog.SolidColorOnly = true;
                //Allows user to select a fully custom colour which is best
                MyDialog.FullOpen = true;
                // Update the button color if the user clicks OK 
                MyDialog.Color = button.BackColor;
                if (MyDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // BackColor is bound to TopColor or BottomColor with OnPropertyChanged, so
                    // this assignment updates the setting. The viewport refresh follows so its
                    // repaint uses the new colour.
                    button.BackColor = MyDialog.Color;
                    MainForm.Instance.Viewport.Refresh();
                }
            }
        }

        private void TextBox_NumberValid_TextChanged(object sender, EventArgs e)
        {
            //the textbox is a number after a number is entered
            Control thisControl = sender as Control;
            // Once the text parses as a decimal (for example "12.5", but not "abc"), the handler
            // detaches itself and hides the tooltip. Later edits are no longer checked.
            if (decimal.TryParse(thisControl.Text, out decimal numberText))
            {
                thisControl.TextChanged -= TextBox_NumberValid_TextChanged;
                this.tooltip.Hide(thisControl);
            }
        }

        private void textBox_DomeHeight_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void textBox_DomeHeight_Validated(object sender, EventArgs e)
        {
        }

        private void textBox_OutputFolder_Validated(object sender, EventArgs e)
        {
        }

        private void RestartButton_Click(object sender, EventArgs e)
        {
            // Application.Restart starts a new instance, and Exit ends this process at once. The
            // new instance reads the UILanguage saved by the combo handler.
            Application.Restart();
            Environment.Exit(0);
        }

        private void Combobox_UILanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            string languageCode = ((MyCultureInfo)Combobox_UILanguage.SelectedItem).Name;
            Properties.Settings.Default.UILanguage = languageCode;
            // The setting is saved immediately rather than waiting for application exit, so a
            // restart sees the new code.
            Properties.Settings.Default.Save();
        }

        private void textBox_ClinicID_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control characters such as backspace are always allowed so the box stays editable.
            // Any other character listed in InvalidClinicIdChars is swallowed by setting Handled.
            if (!char.IsControl(e.KeyChar))
            {
                if (SharedKeyStrings.InvalidClinicIdChars.Contains(e.KeyChar)) e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The components container holds the tooltip, which is disposed with it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control, applies localized text and layout from the resources by control
        /// name, and binds several controls to Settings.Default with OnPropertyChanged. Layout is
        /// suspended on every container during setup and resumed at the end, to avoid repeated
        /// relayouts while children are added. The image-forward combo's resource items are placed
        /// here before the constructor assigns its DataSource.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsTab));
            this.tooltip = new ToolTip(this.components);
            this.pictureBox_Info = new PictureBox();
            this.groupBox_Language = new BetterGroupBox();
            this.button_Restart = new Button();
            this.panel_Language = new Panel();
            this.Combobox_UILanguage = new ComboBox();
            this.label_Language = new Label();
            this.groupBox_Image = new BetterGroupBox();
            this.panel_DomeHeight = new Panel();
            this.label_DomeHeight = new Label();
            this.textbox_Scan_DomeHeight = new TextBox();
            this.panel_ImageForward = new Panel();
            this.combobox_ImageForward = new ComboBox();
            this.label_ImageForward = new Label();
            this.checkBox_FlipLeftRight = new CheckBox();
            this.groupBox_Clinic = new BetterGroupBox();
            this.tableLayoutPanel_Clinic = new TableLayoutPanel();
            this.textBox_ClinicID = new TextBox();
            this.label_ClinicID = new Label();
            this.groupBox_Colors = new BetterGroupBox();
            this.tableLayoutPanel_Colors = new TableLayoutPanel();
            this.button_BottomColor = new Button();
            this.label_BottomColor = new Label();
            this.label_TopColor = new Label();
            this.button_TopColor = new Button();
            this.groupBox_FileOpen = new BetterGroupBox();
            this.checkBox_ShowRtfOnFileOpen = new CheckBox();
            this.groupBox_Scan = new BetterGroupBox();
            this.panel_OutputFolder = new Panel();
            this.label_OutputFolder = new Label();
            this.button_BrowseOutputFolder = new Button();
            this.textBox_OutputFolder = new TextBox();
            this.panel_Scan_Extra = new Panel();
            this.label_Scan_Extra = new Label();
            this.textBox_Scan_Extra = new TextBox();
            this.panel_Scan_Option1 = new Panel();
            this.comboBox_Scan_Option1 = new ComboBox();
            this.label_Scan_Option1 = new Label();
            this.panel_Scan_Option2 = new Panel();
            this.label_Scan_Option2 = new Label();
            this.comboBox_Scan_Option2 = new ComboBox();
            ((ISupportInitialize)this.pictureBox_Info).BeginInit();
            this.groupBox_Language.SuspendLayout();
            this.panel_Language.SuspendLayout();
            this.groupBox_Image.SuspendLayout();
            this.panel_DomeHeight.SuspendLayout();
            this.panel_ImageForward.SuspendLayout();
            this.groupBox_Clinic.SuspendLayout();
            this.tableLayoutPanel_Clinic.SuspendLayout();
            this.groupBox_Colors.SuspendLayout();
            this.tableLayoutPanel_Colors.SuspendLayout();
            this.groupBox_FileOpen.SuspendLayout();
            this.groupBox_Scan.SuspendLayout();
            this.panel_OutputFolder.SuspendLayout();
            this.panel_Scan_Extra.SuspendLayout();
            this.panel_Scan_Option1.SuspendLayout();
            this.panel_Scan_Option2.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox_Info
            // 
            resources.ApplyResources(this.pictureBox_Info, nameof(pictureBox_Info));
            this.pictureBox_Info.Image = Resources.info;
            this.pictureBox_Info.Name = nameof(pictureBox_Info);
            this.pictureBox_Info.TabStop = false;
            this.tooltip.SetToolTip(this.pictureBox_Info, resources.GetString(nameof(pictureBox_Info) + ".ToolTip"));
            // 
            // groupBox_Language
            // 
            resources.ApplyResources(this.groupBox_Language, nameof(groupBox_Language));
            this.groupBox_Language.Controls.Add(this.button_Restart);
            this.groupBox_Language.Controls.Add(this.panel_Language);
            this.groupBox_Language.Name = nameof(groupBox_Language);
            this.groupBox_Language.TabStop = false;
            // 
            // button_Restart
            // 
            resources.ApplyResources(this.button_Restart, nameof(button_Restart));
            this.button_Restart.Name = nameof(button_Restart);
            this.button_Restart.UseVisualStyleBackColor = true;
            this.button_Restart.Click += new EventHandler(this.RestartButton_Click);
            // 
            // panel_Language
            // 
            resources.ApplyResources(this.panel_Language, nameof(panel_Language));
            this.panel_Language.Controls.Add(this.Combobox_UILanguage);
            this.panel_Language.Controls.Add(this.label_Language);
            this.panel_Language.Name = nameof(panel_Language);
            // 
            // Combobox_UILanguage
            // 
            resources.ApplyResources(this.Combobox_UILanguage, nameof(Combobox_UILanguage));
            this.Combobox_UILanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.Combobox_UILanguage.FormattingEnabled = true;
            this.Combobox_UILanguage.Name = nameof(Combobox_UILanguage);
            // 
            // label_Language
            // 
            resources.ApplyResources(this.label_Language, nameof(label_Language));
            this.label_Language.Name = nameof(label_Language);
            // 
            // groupBox_Image
            // 
            this.groupBox_Image.Controls.Add(this.pictureBox_Info);
            this.groupBox_Image.Controls.Add(this.panel_DomeHeight);
            this.groupBox_Image.Controls.Add(this.panel_ImageForward);
            this.groupBox_Image.Controls.Add(this.checkBox_FlipLeftRight);
            resources.ApplyResources(this.groupBox_Image, nameof(groupBox_Image));
            this.groupBox_Image.Name = nameof(groupBox_Image);
            this.groupBox_Image.TabStop = false;
            // 
            // panel_DomeHeight
            // 
            this.panel_DomeHeight.Controls.Add(this.label_DomeHeight);
            this.panel_DomeHeight.Controls.Add(this.textbox_Scan_DomeHeight);
            resources.ApplyResources(this.panel_DomeHeight, nameof(panel_DomeHeight));
            this.panel_DomeHeight.Name = nameof(panel_DomeHeight);
            // 
            // label_DomeHeight
            // 
            resources.ApplyResources(this.label_DomeHeight, nameof(label_DomeHeight));
            this.label_DomeHeight.Name = nameof(label_DomeHeight);
            // 
            // textbox_Scan_DomeHeight
            // 
            resources.ApplyResources(this.textbox_Scan_DomeHeight, nameof(textbox_Scan_DomeHeight));
            this.textbox_Scan_DomeHeight.Name = nameof(textbox_Scan_DomeHeight);
            this.textbox_Scan_DomeHeight.Validating += new CancelEventHandler(this.textBox_DomeHeight_Validating);
            this.textbox_Scan_DomeHeight.Validated += new EventHandler(this.textBox_DomeHeight_Validated);
            // 
            // panel_ImageForward
            // 
            this.panel_ImageForward.Controls.Add(this.combobox_ImageForward);
            this.panel_ImageForward.Controls.Add(this.label_ImageForward);
            resources.ApplyResources(this.panel_ImageForward, nameof(panel_ImageForward));
            this.panel_ImageForward.Name = nameof(panel_ImageForward);
            // 
            // combobox_ImageForward
            // 
            resources.ApplyResources(this.combobox_ImageForward, nameof(combobox_ImageForward));
            this.combobox_ImageForward.DisplayMember = nameof(NamedValue.ValueToString);
            this.combobox_ImageForward.DropDownStyle = ComboBoxStyle.DropDownList;
            this.combobox_ImageForward.FormattingEnabled = true;
            this.combobox_ImageForward.Items.AddRange(new object[] {
                resources.GetString(nameof(combobox_ImageForward) + ".Items"),
                resources.GetString(nameof(combobox_ImageForward) + ".Items1"),
                resources.GetString(nameof(combobox_ImageForward) + ".Items2"),
                resources.GetString(nameof(combobox_ImageForward) + ".Items3")});
            this.combobox_ImageForward.Name = nameof(combobox_ImageForward);
            this.combobox_ImageForward.Text = Settings.Default.ImageSettings_ImageForward;
            this.combobox_ImageForward.ValueMember = nameof(NamedValue.Value);
            // 
            // label_ImageForward
            // 
            resources.ApplyResources(this.label_ImageForward, nameof(label_ImageForward));
            this.label_ImageForward.Name = nameof(label_ImageForward);
            // 
            // checkBox_FlipLeftRight
            // 
            resources.ApplyResources(this.checkBox_FlipLeftRight, nameof(checkBox_FlipLeftRight));
            this.checkBox_FlipLeftRight.Checked = Settings.Default.ImageSettings_FlipLeftRight;
            this.checkBox_FlipLeftRight.DataBindings.Add(new Binding(nameof(CheckBox.Checked), Settings.Default, nameof(Settings.Default.ImageSettings_FlipLeftRight), true, DataSourceUpdateMode.OnPropertyChanged));
            this.checkBox_FlipLeftRight.Name = nameof(checkBox_FlipLeftRight);
            this.checkBox_FlipLeftRight.UseVisualStyleBackColor = true;
            // 
            // groupBox_Clinic
            // 
            this.groupBox_Clinic.Controls.Add(this.tableLayoutPanel_Clinic);
            resources.ApplyResources(this.groupBox_Clinic, nameof(groupBox_Clinic));
            this.groupBox_Clinic.Name = nameof(groupBox_Clinic);
            this.groupBox_Clinic.TabStop = false;
            // 
            // tableLayoutPanel_Clinic
            // 
            resources.ApplyResources(this.tableLayoutPanel_Clinic, nameof(tableLayoutPanel_Clinic));
            this.tableLayoutPanel_Clinic.Controls.Add(this.textBox_ClinicID, 1, 0);
            this.tableLayoutPanel_Clinic.Controls.Add(this.label_ClinicID, 0, 0);
            this.tableLayoutPanel_Clinic.Name = nameof(tableLayoutPanel_Clinic);
            // 
            // textBox_ClinicID
            // 
            this.textBox_ClinicID.DataBindings.Add(new Binding(nameof(TextBox.Text), Settings.Default, nameof(Settings.Default.ClinicID), true, DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.textBox_ClinicID, nameof(textBox_ClinicID));
            this.textBox_ClinicID.Name = nameof(textBox_ClinicID);
            this.textBox_ClinicID.Text = Settings.Default.ClinicID;
            this.textBox_ClinicID.KeyPress += new KeyPressEventHandler(this.textBox_ClinicID_KeyPress);
            // 
            // label_ClinicID
            // 
            resources.ApplyResources(this.label_ClinicID, nameof(label_ClinicID));
            this.label_ClinicID.Name = nameof(label_ClinicID);
            // 
            // groupBox_Colors
            // 
            this.groupBox_Colors.Controls.Add(this.tableLayoutPanel_Colors);
            resources.ApplyResources(this.groupBox_Colors, nameof(groupBox_Colors));
            this.groupBox_Colors.Name = nameof(groupBox_Colors);
            this.groupBox_Colors.TabStop = false;
            // 
            // tableLayoutPanel_Colors
            // 
            resources.ApplyResources(this.tableLayoutPanel_Colors, nameof(tableLayoutPanel_Colors));
            this.tableLayoutPanel_Colors.Controls.Add(this.button_BottomColor, 1, 1);
            this.tableLayoutPanel_Colors.Controls.Add(this.label_BottomColor, 0, 1);
            this.tableLayoutPanel_Colors.Controls.Add(this.label_TopColor, 0, 0);
            this.tableLayoutPanel_Colors.Controls.Add(this.button_TopColor, 1, 0);
            this.tableLayoutPanel_Colors.Name = nameof(tableLayoutPanel_Colors);
            // 
            // button_BottomColor
            // 
            this.button_BottomColor.BackColor = Settings.Default.BottomColor;
            this.button_BottomColor.DataBindings.Add(new Binding(nameof(Button.BackColor), Settings.Default, nameof(Settings.Default.BottomColor), true, DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.button_BottomColor, nameof(button_BottomColor));
            this.button_BottomColor.Name = nameof(button_BottomColor);
            this.button_BottomColor.UseVisualStyleBackColor = false;
            this.button_BottomColor.Click += new EventHandler(this.ButtonSelectColor_Click);
            // 
            // label_BottomColor
            // 
            resources.ApplyResources(this.label_BottomColor, nameof(label_BottomColor));
            this.label_BottomColor.Name = nameof(label_BottomColor);
            // 
            // label_TopColor
            // 
            resources.ApplyResources(this.label_TopColor, nameof(label_TopColor));
            this.label_TopColor.Name = nameof(label_TopColor);
            // 
            // button_TopColor
            // 
            this.button_TopColor.BackColor = Settings.Default.TopColor;
            this.button_TopColor.DataBindings.Add(new Binding(nameof(Button.BackColor), Settings.Default, nameof(Settings.Default.TopColor), true, DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.button_TopColor, nameof(button_TopColor));
            this.button_TopColor.ForeColor = Color.Black;
            this.button_TopColor.Name = nameof(button_TopColor);
            this.button_TopColor.UseVisualStyleBackColor = false;
            this.button_TopColor.Click += new EventHandler(this.ButtonSelectColor_Click);
            // 
            // groupBox_FileOpen
            // 
            resources.ApplyResources(this.groupBox_FileOpen, nameof(groupBox_FileOpen));
            this.groupBox_FileOpen.Controls.Add(this.checkBox_ShowRtfOnFileOpen);
            this.groupBox_FileOpen.Name = nameof(groupBox_FileOpen);
            this.groupBox_FileOpen.TabStop = false;
            // 
            // checkBox_ShowRtfOnFileOpen
            // 
            resources.ApplyResources(this.checkBox_ShowRtfOnFileOpen, nameof(checkBox_ShowRtfOnFileOpen));
            this.checkBox_ShowRtfOnFileOpen.Checked = Settings.Default.ShowRtfOnFileOpen;
            this.checkBox_ShowRtfOnFileOpen.CheckState = CheckState.Checked;
            this.checkBox_ShowRtfOnFileOpen.DataBindings.Add(new Binding(nameof(CheckBox.Checked), Settings.Default, nameof(Settings.Default.ShowRtfOnFileOpen), true, DataSourceUpdateMode.OnPropertyChanged));
            this.checkBox_ShowRtfOnFileOpen.Name = nameof(checkBox_ShowRtfOnFileOpen);
            this.checkBox_ShowRtfOnFileOpen.UseVisualStyleBackColor = true;
            // 
            // groupBox_Scan
            // 
            this.groupBox_Scan.Controls.Add(this.panel_OutputFolder);
            this.groupBox_Scan.Controls.Add(this.panel_Scan_Extra);
            this.groupBox_Scan.Controls.Add(this.panel_Scan_Option1);
            this.groupBox_Scan.Controls.Add(this.panel_Scan_Option2);
            resources.ApplyResources(this.groupBox_Scan, nameof(groupBox_Scan));
            this.groupBox_Scan.Name = nameof(groupBox_Scan);
            this.groupBox_Scan.TabStop = false;
            // 
            // panel_OutputFolder
            // 
            this.panel_OutputFolder.Controls.Add(this.label_OutputFolder);
            this.panel_OutputFolder.Controls.Add(this.button_BrowseOutputFolder);
            this.panel_OutputFolder.Controls.Add(this.textBox_OutputFolder);
            resources.ApplyResources(this.panel_OutputFolder, nameof(panel_OutputFolder));
            this.panel_OutputFolder.Name = nameof(panel_OutputFolder);
            // 
            // label_OutputFolder
            // 
            resources.ApplyResources(this.label_OutputFolder, nameof(label_OutputFolder));
            this.label_OutputFolder.Name = nameof(label_OutputFolder);
            // 
            // button_BrowseOutputFolder
            // 
            resources.ApplyResources(this.button_BrowseOutputFolder, nameof(button_BrowseOutputFolder));
            this.button_BrowseOutputFolder.Name = nameof(button_BrowseOutputFolder);
            this.button_BrowseOutputFolder.UseVisualStyleBackColor = true;
            this.button_BrowseOutputFolder.Click += new EventHandler(this.ButtonBrowseOutputFolder_Click);
            // 
            // textBox_OutputFolder
            // 
            resources.ApplyResources(this.textBox_OutputFolder, nameof(textBox_OutputFolder));
            this.textBox_OutputFolder.DataBindings.Add(new Binding(nameof(TextBox.Text), Settings.Default, nameof(Settings.Default.Scan_OutputFolder), true, DataSourceUpdateMode.OnPropertyChanged));
            this.textBox_OutputFolder.Name = nameof(textBox_OutputFolder);
            this.textBox_OutputFolder.Text = Settings.Default.Scan_OutputFolder;
            // 
            // panel_Scan_Extra
            // 
            this.panel_Scan_Extra.Controls.Add(this.label_Scan_Extra);
            this.panel_Scan_Extra.Controls.Add(this.textBox_Scan_Extra);
            resources.ApplyResources(this.panel_Scan_Extra, nameof(panel_Scan_Extra));
            this.panel_Scan_Extra.Name = nameof(panel_Scan_Extra);
            // 
            // label_Scan_Extra
            // 
            resources.ApplyResources(this.label_Scan_Extra, nameof(label_Scan_Extra));
            this.label_Scan_Extra.Name = nameof(label_Scan_Extra);
            // 
            // textBox_Scan_Extra
            // 
            resources.ApplyResources(this.textBox_Scan_Extra, nameof(textBox_Scan_Extra));
            this.textBox_Scan_Extra.Name = nameof(textBox_Scan_Extra);
            this.textBox_Scan_Extra.Validating += new CancelEventHandler(this.textBox_DomeHeight_Validating);
            this.textBox_Scan_Extra.Validated += new EventHandler(this.textBox_OutputFolder_Validated);
            // 
            // panel_Scan_Option1
            // 
            this.panel_Scan_Option1.Controls.Add(this.comboBox_Scan_Option1);
            this.panel_Scan_Option1.Controls.Add(this.label_Scan_Option1);
            resources.ApplyResources(this.panel_Scan_Option1, nameof(panel_Scan_Option1));
            this.panel_Scan_Option1.Name = nameof(panel_Scan_Option1);
            // 
            // comboBox_Scan_Option1
            // 
            resources.ApplyResources(this.comboBox_Scan_Option1, nameof(comboBox_Scan_Option1));
            this.comboBox_Scan_Option1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_Scan_Option1.FormattingEnabled = true;
            this.comboBox_Scan_Option1.Name = nameof(comboBox_Scan_Option1);
            // 
            // label_Scan_Option1
            // 
            resources.ApplyResources(this.label_Scan_Option1, nameof(label_Scan_Option1));
            this.label_Scan_Option1.Name = nameof(label_Scan_Option1);
            // 
            // panel_Scan_Option2
            // 
            this.panel_Scan_Option2.Controls.Add(this.label_Scan_Option2);
            this.panel_Scan_Option2.Controls.Add(this.comboBox_Scan_Option2);
            resources.ApplyResources(this.panel_Scan_Option2, nameof(panel_Scan_Option2));
            this.panel_Scan_Option2.Name = nameof(panel_Scan_Option2);
            // 
            // label_Scan_Option2
            // 
            resources.ApplyResources(this.label_Scan_Option2, nameof(label_Scan_Option2));
            this.label_Scan_Option2.Name = nameof(label_Scan_Option2);
            // 
            // comboBox_Scan_Option2
            // 
            resources.ApplyResources(this.comboBox_Scan_Option2, nameof(comboBox_Scan_Option2));
            this.comboBox_Scan_Option2.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_Scan_Option2.FormattingEnabled = true;
            this.comboBox_Scan_Option2.Name = nameof(comboBox_Scan_Option2);
            // 
            // SettingsTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox_Language);
            this.Controls.Add(this.groupBox_Image);
            this.Controls.Add(this.groupBox_Clinic);
            this.Controls.Add(this.groupBox_Colors);
            this.Controls.Add(this.groupBox_FileOpen);
            this.Controls.Add(this.groupBox_Scan);
            this.Name = nameof(SettingsTab);
            ((ISupportInitialize)this.pictureBox_Info).EndInit();
            this.groupBox_Language.ResumeLayout(false);
            this.groupBox_Language.PerformLayout();
            this.panel_Language.ResumeLayout(false);
            this.panel_Language.PerformLayout();
            this.groupBox_Image.ResumeLayout(false);
            this.groupBox_Image.PerformLayout();
            this.panel_DomeHeight.ResumeLayout(false);
            this.panel_DomeHeight.PerformLayout();
            this.panel_ImageForward.ResumeLayout(false);
            this.panel_ImageForward.PerformLayout();
            this.groupBox_Clinic.ResumeLayout(false);
            this.tableLayoutPanel_Clinic.ResumeLayout(false);
            this.tableLayoutPanel_Clinic.PerformLayout();
            this.groupBox_Colors.ResumeLayout(false);
            this.tableLayoutPanel_Colors.ResumeLayout(false);
            this.tableLayoutPanel_Colors.PerformLayout();
            this.groupBox_FileOpen.ResumeLayout(false);
            this.groupBox_FileOpen.PerformLayout();
            this.groupBox_Scan.ResumeLayout(false);
            this.panel_OutputFolder.ResumeLayout(false);
            this.panel_OutputFolder.PerformLayout();
            this.panel_Scan_Extra.ResumeLayout(false);
            this.panel_Scan_Extra.PerformLayout();
            this.panel_Scan_Option1.ResumeLayout(false);
            this.panel_Scan_Option1.PerformLayout();
            this.panel_Scan_Option2.ResumeLayout(false);
            this.panel_Scan_Option2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
