/*
 * Declares the form's state and its region-shrinkwrap workflow. Settings passes straight through
 * to HostForm.FullContactSettings, so HostForm must be assigned before anything reads Settings.
 * The region's serialized parameters live in Settings, and a Modifier of type RegionShrinkwrap is
 * created lazily from them. Editing disables the form until the IModifierStackCallback confirm or
 * cancel call re-enables it. SetUImode derives button captions and enabled states from whether
 * those parameters are non-empty.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;

using QuaviRio.Data;
using QuaviRio.Modification;
using QuaviRio.Utility;

namespace QuaviRio.Special
{
    [ModifierAgent("PerfectFit")]
    public partial class TweakFitForm : Form, ISpecialForm, IModifierAgent
    {
        /// <summary>
        /// Also adopts the host's viewport and makes the host the owner, so the dialog stays above
        /// it.
        /// </summary>
        public MainForm HostForm { get => hostForm; set { hostForm = value; Viewport = hostForm.Viewport; Owner = hostForm; } }
        public MyViewportLayout Viewport { get => viewport; set => viewport = value; }

        public Mesh OriginalMesh { get => originalMesh; set => originalMesh = value; }
        public Mesh TargetMesh { get => targetMesh; set => targetMesh = value; }
        public WorkPiece Piece { get => piece; set => piece = value; }
        public IModifierCallback modifier;

        public ModifierFlags Flags => ModifierFlags.None;

        public FullContactSettings Settings { get => HostForm.FullContactSettings; set => HostForm.FullContactSettings = value; }
        /// <summary>
        /// Once the combo holds the prefixed current-settings entry at index 0, the setter rewrites
        /// that caption and selects it. Before the list exists, only the field changes.
        /// </summary>
        string PresetName { get => presetName; set { presetName = value; if (presetComboBox.Items.Count > 0 && ((string)presetComboBox.Items[0]).StartsWith(StringTable.StringTable.Get(20724))) { presetComboBox.Items[0] = (StringTable.StringTable.Get(20724) + value); presetComboBox.SelectedIndex = 0; } } }

        /// <summary>
        /// A subfolder of the per-user application-data folder.
        /// </summary>
        public static readonly string PresetsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringTable.StringTable.Get(12382));
        public const string PresetsExt = ".xml";
        /// <summary>
        /// The file pattern inserted here is the same one RefreshPresetList passes to GetFiles.
        /// </summary>
        public static readonly string PresetsFilter = string.Format(StringTable.StringTable.Get(12450), StringTable.StringTable.Get(12510));
        /// <summary>
        /// While true, control event handlers return early so programmatic loads don't write back
        /// into Settings.
        /// </summary>
        bool suspend;
        private string presetName;
        readonly string displayName;
        private ComponentResourceManager resourceManager;
        private MainForm hostForm;
        private MyViewportLayout viewport;
        private Mesh originalMesh;
        private Mesh targetMesh;
        private WorkPiece piece;

        public string DisplayName => displayName;
        public string SerializedName => StringTable.StringTable.Get(20732);

        public TweakFitForm() : base()
        {
            resourceManager = new ComponentResourceManager(typeof(TweakFitForm));
            InitializeComponent();
            // The first part of the '|' separated resource string is used here. SetUImode later
            // picks between the parts.
            editRegionButton.Text = resourceManager.GetString(StringTable.StringTable.Get(20752)).Split('|')[0];
        }

        /// <summary>
        /// Tests whether the stored parameter string is non-empty, not whether regionModifier
        /// exists.
        /// </summary>
        bool HasRegionShrinkwrap => !QuaviRio.Utility.Extensions.IsNullOrEmpty(RegionShrinkwrapParams);
        FileSystemWatcher presetWatcher;
        FullContactSettings backupSettings;

        bool HasRegionModifier => regionModifier != null;
        string RegionShrinkwrapParams { get => Settings.RegionShrinkwrapParams; set => Settings.RegionShrinkwrapParams = value; }
        /// <summary>
        /// The check box has AutoCheck off, so this setter is what keeps it in step with Settings.
        /// </summary>
        bool RegionShrinkwrapEnabled { get => Settings.RegionShrinkwrapEnabled; set { Settings.RegionShrinkwrapEnabled = value; regionEnabledCheckBox.Checked = value; } }
        Modifier regionModifier;

        /// <summary>
        /// With captions "A|B", a missing region shows B and an existing one shows A; a single
        /// caption is used in both cases. With no region, the enabled flag is also forced off.
        /// </summary>
        void SetUImode()
        {
            Utils.Assert(!InvokeRequired);
            var captions = resourceManager.GetString(StringTable.StringTable.Get(20752)).Split('|');
            editRegionButton.Text = HasRegionShrinkwrap || captions.Length == 1 ? captions[0] : captions[1];
            deleteRegionButton.Enabled = HasRegionShrinkwrap;
            regionEnabledCheckBox.Enabled = HasRegionShrinkwrap;
            if (!HasRegionShrinkwrap)
            {
                RegionShrinkwrapEnabled = false;
            }
        }

        void editRegionButton_Click(object sender, EventArgs e)
        {
            BeginEditingRegionShrinkwrap();
        }

        void deleteRegionButton_Click(object sender, EventArgs e)
        {
            DeleteRegionShrinkwrap();
        }

        /// <summary>
        /// AutoCheck is off, so the click flips the value through the property, which also updates
        /// the box.
        /// </summary>
        private void regionEnabledCheckBox_Click(object sender, EventArgs e)
        {
            RegionShrinkwrapEnabled = !RegionShrinkwrapEnabled;
            UpdateFading();
        }

        /// <summary>
        /// With a region present, the region modifier is reapplied; without one, the host just
        /// re-fades.
        /// </summary>
        private async void contoursOnlyCB_Click(object sender, EventArgs e)
        {
            Utils.Assert(!InvokeRequired);
            contourFittingCheckBox.Checked = Settings.ContourFitting = !Settings.ContourFitting;
            if (HasRegionShrinkwrap)
            {
                await ApplyRegionShrinkwrap();
            }
            else
            {
                UpdateFading();
            }
        }

        /// <summary>
        /// The modifier instance is reused, and only its parameters are refreshed from Settings,
        /// for example after a preset load.
        /// </summary>
        void EditRegionShrinkwrap()
        {
            Utils.Assert(!InvokeRequired);
            if (regionModifier == null)
            {
                regionModifier = new Modifier(this, typeof(RegionShrinkwrap), RegionShrinkwrapParams);
            }
            else
            {
                regionModifier.SerializedParams = RegionShrinkwrapParams;
            }
            SetUImode();
        }
        void DeleteRegionShrinkwrap()
        {
            Utils.Assert(!InvokeRequired);
            // The empty string makes HasRegionShrinkwrap false. The host's region weights are
            // cleared too before re-fading.
            RegionShrinkwrapParams = "";
            regionModifier = null;
            HostForm.Pfd.RswMetaWeights = null;
            UpdateFading();
            SetUImode();
        }

        /// <summary>
        /// Resyncs the modifier with the stored parameters first, then applies it only if they are
        /// non-empty.
        /// </summary>
        async Task ApplyRegionShrinkwrap()
        {
            EditRegionShrinkwrap();
            regionEnabledCheckBox.Checked = RegionShrinkwrapEnabled;
            if (HasRegionShrinkwrap)
            {
                await regionModifier.Apply(this);
            }
        }

        /// <summary>
        /// The region is switched on before editing. The form stays disabled until ConfirmedEdit or
        /// CanceledEdit runs.
        /// </summary>
        void BeginEditingRegionShrinkwrap() 
        {
            Utils.Assert(!InvokeRequired);
            EditRegionShrinkwrap();
            RegionShrinkwrapEnabled = true;
            Enabled = false;
            regionModifier.BeginEdit(this);
        }

        void IModifierStackCallback.ConfirmedEdit(Modifier modifier)
        {
            Utils.Assert(!InvokeRequired);
            // Copies the edited parameters back into Settings, so presets and later applies see
            // them.
            Settings.RegionShrinkwrapParams = regionModifier.SerializedParams;
            SetUImode();
            Enabled = true;
        }

        /// <summary>
        /// The stored parameters are left untouched. Re-fading redraws from the current settings.
        /// </summary>
        void IModifierStackCallback.CanceledEdit(Modifier modifier)
        {
            Utils.Assert(!InvokeRequired);
            UpdateFading();
            SetUImode();
            Enabled = true;
        }


        #region Method containing hideous autogenerated instructions

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// maxFitTrack and fadeStartTrack run 0..100 with a default of 50, meaning 0.50.
        /// fadeStopTrack runs -50..50, and both up-downs run 0..50.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(TweakFitForm));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.fillStepsLabel = new System.Windows.Forms.Label();
            this.smoothStepsLabel = new System.Windows.Forms.Label();
            this.tightEdgeCheckBox = new System.Windows.Forms.CheckBox();
            this.contourFittingCheckBox = new System.Windows.Forms.CheckBox();
            this.autoFitButton = new System.Windows.Forms.Button();
            this.stepsPanel = new System.Windows.Forms.Panel();
            this.fillStepsUpDown = new BetterNumericUpDown();
            this.smoothStepsUpDown = new BetterNumericUpDown();
            this.optionsPanel = new System.Windows.Forms.Panel();
            this.regionGroupBox = new QuaviRio.Utility.BetterGroupBox();
            this.regionEnabledCheckBox = new System.Windows.Forms.CheckBox();
            this.deleteRegionButton = new System.Windows.Forms.Button();
            this.editRegionButton = new System.Windows.Forms.Button();
            this.presetGroupBox = new QuaviRio.Utility.BetterGroupBox();
            this.presetComboBox = new System.Windows.Forms.ComboBox();
            this.openPresetFolderButton = new System.Windows.Forms.Button();
            this.savePresetButton = new System.Windows.Forms.Button();
            this.maxFitGroupBox = new QuaviRio.Utility.BetterGroupBox();
            this.maxFitTextBox = new System.Windows.Forms.TextBox();
            this.maxFitTrack = new System.Windows.Forms.TrackBar();
            this.fadeGroupBox = new QuaviRio.Utility.BetterGroupBox();
            this.fadeTable = new System.Windows.Forms.TableLayoutPanel();
            this.fadeStopTrack = new System.Windows.Forms.TrackBar();
            this.fadeStartTrack = new System.Windows.Forms.TrackBar();
            this.fadeStopTextBox = new System.Windows.Forms.TextBox();
            this.fadeStopLabel = new System.Windows.Forms.Label();
            this.fadeStartTextBox = new System.Windows.Forms.TextBox();
            this.fadeStartLabel = new System.Windows.Forms.Label();
            this.stepsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fillStepsUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.smoothStepsUpDown)).BeginInit();
            this.optionsPanel.SuspendLayout();
            this.regionGroupBox.SuspendLayout();
            this.presetGroupBox.SuspendLayout();
            this.maxFitGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maxFitTrack)).BeginInit();
            this.fadeGroupBox.SuspendLayout();
            this.fadeTable.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fadeStopTrack)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fadeStartTrack)).BeginInit();
            this.SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, StringTable.StringTable.Get(20858));
            this.okButton.Name = StringTable.StringTable.Get(20858);
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.ok_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, StringTable.StringTable.Get(4804));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = StringTable.StringTable.Get(4804);
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancel_Click);
            // 
            // fillStepsLabel
            // 
            resources.ApplyResources(this.fillStepsLabel, StringTable.StringTable.Get(16420));
            this.fillStepsLabel.Name = StringTable.StringTable.Get(16420);
            // 
            // smoothStepsLabel
            // 
            resources.ApplyResources(this.smoothStepsLabel, StringTable.StringTable.Get(17014));
            this.smoothStepsLabel.Name = StringTable.StringTable.Get(17014);
            // 
            // tightEdgeCheckBox
            // 
            resources.ApplyResources(this.tightEdgeCheckBox, StringTable.StringTable.Get(20866));
            this.tightEdgeCheckBox.Name = StringTable.StringTable.Get(20866);
            this.tightEdgeCheckBox.UseVisualStyleBackColor = true;
            this.tightEdgeCheckBox.CheckedChanged += new System.EventHandler(this.track1_ValueChanged);
            // 
            // contourFittingCheckBox
            // 
            this.contourFittingCheckBox.AutoCheck = false;
            resources.ApplyResources(this.contourFittingCheckBox, StringTable.StringTable.Get(20888));
            this.contourFittingCheckBox.Name = StringTable.StringTable.Get(20888);
            this.contourFittingCheckBox.UseVisualStyleBackColor = true;
            this.contourFittingCheckBox.CheckedChanged += new System.EventHandler(this.track2_ValueChanged);
            this.contourFittingCheckBox.Click += new System.EventHandler(this.contoursOnlyCB_Click);
            // 
            // autoFitButton
            // 
            resources.ApplyResources(this.autoFitButton, StringTable.StringTable.Get(20918));
            this.autoFitButton.Name = StringTable.StringTable.Get(20918);
            this.autoFitButton.Click += new System.EventHandler(this.autoFitButton_Click);
            // 
            // stepsPanel
            // 
            resources.ApplyResources(this.stepsPanel, StringTable.StringTable.Get(1272));
            this.stepsPanel.Controls.Add(this.fillStepsLabel);
            this.stepsPanel.Controls.Add(this.fillStepsUpDown);
            this.stepsPanel.Controls.Add(this.smoothStepsUpDown);
            this.stepsPanel.Controls.Add(this.smoothStepsLabel);
            this.stepsPanel.Name = StringTable.StringTable.Get(1272);
            // 
            // fillStepsUpDown
            // 
            resources.ApplyResources(this.fillStepsUpDown, StringTable.StringTable.Get(20946));
            this.fillStepsUpDown.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.fillStepsUpDown.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.fillStepsUpDown.Name = StringTable.StringTable.Get(20946);
            this.fillStepsUpDown.ValueChanged += new System.EventHandler(this.fillSteps_ValueChanged);
            // 
            // smoothStepsUpDown
            // 
            resources.ApplyResources(this.smoothStepsUpDown, StringTable.StringTable.Get(20968));
            this.smoothStepsUpDown.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.smoothStepsUpDown.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.smoothStepsUpDown.Name = StringTable.StringTable.Get(20968);
            this.smoothStepsUpDown.ValueChanged += new System.EventHandler(this.smoothSteps_ValueChanged);
            // 
            // optionsPanel
            // 
            resources.ApplyResources(this.optionsPanel, StringTable.StringTable.Get(11494));
            this.optionsPanel.Controls.Add(this.tightEdgeCheckBox);
            this.optionsPanel.Controls.Add(this.contourFittingCheckBox);
            this.optionsPanel.Name = StringTable.StringTable.Get(11494);
            // 
            // regionGroupBox
            // 
            resources.ApplyResources(this.regionGroupBox, StringTable.StringTable.Get(20994));
            this.regionGroupBox.Controls.Add(this.regionEnabledCheckBox);
            this.regionGroupBox.Controls.Add(this.deleteRegionButton);
            this.regionGroupBox.Controls.Add(this.editRegionButton);
            this.regionGroupBox.Name = StringTable.StringTable.Get(20994);
            this.regionGroupBox.TabStop = false;
            // 
            // regionEnabledCheckBox
            // 
            this.regionEnabledCheckBox.AutoCheck = false;
            resources.ApplyResources(this.regionEnabledCheckBox, StringTable.StringTable.Get(21026));
            this.regionEnabledCheckBox.Name = StringTable.StringTable.Get(21026);
            this.regionEnabledCheckBox.UseVisualStyleBackColor = true;
            this.regionEnabledCheckBox.Click += new System.EventHandler(this.regionEnabledCheckBox_Click);
            // 
            // deleteRegionButton
            // 
            resources.ApplyResources(this.deleteRegionButton, StringTable.StringTable.Get(21054));
            this.deleteRegionButton.Name = StringTable.StringTable.Get(21054);
            this.deleteRegionButton.Click += new System.EventHandler(this.deleteRegionButton_Click);
            // 
            // editRegionButton
            // 
            resources.ApplyResources(this.editRegionButton, StringTable.StringTable.Get(21082));
            this.editRegionButton.Name = StringTable.StringTable.Get(21082);
            this.editRegionButton.Click += new System.EventHandler(this.editRegionButton_Click);
            // 
            // presetGroupBox
            // 
            resources.ApplyResources(this.presetGroupBox, StringTable.StringTable.Get(16758));
            this.presetGroupBox.Controls.Add(this.presetComboBox);
            this.presetGroupBox.Controls.Add(this.openPresetFolderButton);
            this.presetGroupBox.Controls.Add(this.savePresetButton);
            this.presetGroupBox.Name = StringTable.StringTable.Get(16758);
            this.presetGroupBox.TabStop = false;
            // 
            // presetComboBox
            // 
            resources.ApplyResources(this.presetComboBox, StringTable.StringTable.Get(21106));
            this.presetComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.presetComboBox.FormattingEnabled = true;
            this.presetComboBox.Name = StringTable.StringTable.Get(21106);
            // 
            // openPresetFolderButton
            // 
            resources.ApplyResources(this.openPresetFolderButton, StringTable.StringTable.Get(21124));
            this.openPresetFolderButton.Name = StringTable.StringTable.Get(21124);
            this.openPresetFolderButton.UseVisualStyleBackColor = true;
            this.openPresetFolderButton.Click += new System.EventHandler(this.openPresetFolderBtn_Click);
            // 
            // savePresetButton
            // 
            resources.ApplyResources(this.savePresetButton, StringTable.StringTable.Get(21152));
            this.savePresetButton.Name = StringTable.StringTable.Get(21152);
            this.savePresetButton.UseVisualStyleBackColor = true;
            this.savePresetButton.Click += new System.EventHandler(this.savePresetBtn_Click);
            // 
            // maxFitGroupBox
            // 
            resources.ApplyResources(this.maxFitGroupBox, StringTable.StringTable.Get(16568));
            this.maxFitGroupBox.Controls.Add(this.maxFitTextBox);
            this.maxFitGroupBox.Controls.Add(this.maxFitTrack);
            this.maxFitGroupBox.Name = StringTable.StringTable.Get(16568);
            this.maxFitGroupBox.TabStop = false;
            // 
            // maxFitTextBox
            // 
            resources.ApplyResources(this.maxFitTextBox, StringTable.StringTable.Get(21188));
            this.maxFitTextBox.Name = StringTable.StringTable.Get(21188);
            this.maxFitTextBox.ReadOnly = true;
            // 
            // maxFitTrack
            // 
            resources.ApplyResources(this.maxFitTrack, StringTable.StringTable.Get(21212));
            this.maxFitTrack.LargeChange = 10;
            this.maxFitTrack.Maximum = 100;
            this.maxFitTrack.Name = StringTable.StringTable.Get(21212);
            this.maxFitTrack.TickFrequency = 25;
            this.maxFitTrack.Value = 50;
            this.maxFitTrack.Scroll += new System.EventHandler(this.track2_Scroll);
            // 
            // fadeGroupBox
            // 
            resources.ApplyResources(this.fadeGroupBox, StringTable.StringTable.Get(16646));
            this.fadeGroupBox.Controls.Add(this.fadeTable);
            this.fadeGroupBox.Name = StringTable.StringTable.Get(16646);
            this.fadeGroupBox.TabStop = false;
            // 
            // fadeTable
            // 
            resources.ApplyResources(this.fadeTable, StringTable.StringTable.Get(11902));
            this.fadeTable.Controls.Add(this.fadeStopTrack, 1, 1);
            this.fadeTable.Controls.Add(this.fadeStartTrack, 1, 0);
            this.fadeTable.Controls.Add(this.fadeStopTextBox, 2, 1);
            this.fadeTable.Controls.Add(this.fadeStopLabel, 0, 1);
            this.fadeTable.Controls.Add(this.fadeStartTextBox, 2, 0);
            this.fadeTable.Controls.Add(this.fadeStartLabel, 0, 0);
            this.fadeTable.Name = StringTable.StringTable.Get(11902);
            // 
            // fadeStopTrack
            // 
            resources.ApplyResources(this.fadeStopTrack, StringTable.StringTable.Get(21228));
            this.fadeStopTrack.LargeChange = 10;
            this.fadeStopTrack.Maximum = 50;
            this.fadeStopTrack.Minimum = -50;
            this.fadeStopTrack.Name = StringTable.StringTable.Get(21228);
            this.fadeStopTrack.TickFrequency = 25;
            this.fadeStopTrack.Scroll += new System.EventHandler(this.track3_Scroll);
            // 
            // fadeStartTrack
            // 
            resources.ApplyResources(this.fadeStartTrack, StringTable.StringTable.Get(21260));
            this.fadeStartTrack.LargeChange = 10;
            this.fadeStartTrack.Maximum = 100;
            this.fadeStartTrack.Name = StringTable.StringTable.Get(21260);
            this.fadeStartTrack.TickFrequency = 25;
            this.fadeStartTrack.Value = 50;
            this.fadeStartTrack.Scroll += new System.EventHandler(this.track1_Scroll);
            // 
            // fadeStopTextBox
            // 
            resources.ApplyResources(this.fadeStopTextBox, StringTable.StringTable.Get(21282));
            this.fadeStopTextBox.Name = StringTable.StringTable.Get(21282);
            this.fadeStopTextBox.ReadOnly = true;
            // 
            // fadeStopLabel
            // 
            resources.ApplyResources(this.fadeStopLabel, StringTable.StringTable.Get(21322));
            this.fadeStopLabel.Name = StringTable.StringTable.Get(21322);
            // 
            // fadeStartTextBox
            // 
            resources.ApplyResources(this.fadeStartTextBox, StringTable.StringTable.Get(21340));
            this.fadeStartTextBox.Name = StringTable.StringTable.Get(21340);
            this.fadeStartTextBox.ReadOnly = true;
            // 
            // fadeStartLabel
            // 
            resources.ApplyResources(this.fadeStartLabel, StringTable.StringTable.Get(21370));
            this.fadeStartLabel.Name = StringTable.StringTable.Get(21370);
            // 
            // TweakFitForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, StringTable.StringTable.Get(1324));
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.optionsPanel);
            this.Controls.Add(this.stepsPanel);
            this.Controls.Add(this.regionGroupBox);
            this.Controls.Add(this.autoFitButton);
            this.Controls.Add(this.presetGroupBox);
            this.Controls.Add(this.maxFitGroupBox);
            this.Controls.Add(this.fadeGroupBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringTable.StringTable.Get(21388);
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.stepsPanel.ResumeLayout(false);
            this.stepsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fillStepsUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.smoothStepsUpDown)).EndInit();
            this.optionsPanel.ResumeLayout(false);
            this.optionsPanel.PerformLayout();
            this.regionGroupBox.ResumeLayout(false);
            this.regionGroupBox.PerformLayout();
            this.presetGroupBox.ResumeLayout(false);
            this.presetGroupBox.PerformLayout();
            this.maxFitGroupBox.ResumeLayout(false);
            this.maxFitGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maxFitTrack)).EndInit();
            this.fadeGroupBox.ResumeLayout(false);
            this.fadeTable.ResumeLayout(false);
            this.fadeTable.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fadeStopTrack)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fadeStartTrack)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TrackBar fadeStartTrack;
        private System.Windows.Forms.Label fillStepsLabel;
        private System.Windows.Forms.Label smoothStepsLabel;
        private System.Windows.Forms.CheckBox tightEdgeCheckBox;
        private System.Windows.Forms.CheckBox contourFittingCheckBox;
        private System.Windows.Forms.Button autoFitButton;
        private System.Windows.Forms.Panel stepsPanel;
        private BetterNumericUpDown fillStepsUpDown;
        private BetterNumericUpDown smoothStepsUpDown;
        private System.Windows.Forms.Panel optionsPanel;
        private BetterGroupBox regionGroupBox;
        private System.Windows.Forms.Button editRegionButton;
        private BetterGroupBox presetGroupBox;
        private System.Windows.Forms.ComboBox presetComboBox;
        private System.Windows.Forms.Button openPresetFolderButton;
        private System.Windows.Forms.Button savePresetButton;
        private BetterGroupBox maxFitGroupBox;
        private System.Windows.Forms.TextBox maxFitTextBox;
        private System.Windows.Forms.TrackBar maxFitTrack;
        private BetterGroupBox fadeGroupBox;
        private System.Windows.Forms.TableLayoutPanel fadeTable;
        private System.Windows.Forms.TrackBar fadeStopTrack;
        private System.Windows.Forms.TextBox fadeStopTextBox;
        private System.Windows.Forms.Label fadeStopLabel;
        private System.Windows.Forms.TextBox fadeStartTextBox;
        private System.Windows.Forms.Label fadeStartLabel;
        private System.Windows.Forms.Button deleteRegionButton;
        private System.Windows.Forms.CheckBox regionEnabledCheckBox;

        #endregion
    }
}
