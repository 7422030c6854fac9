/*
 * Hosts the fit-tuning dialog's logic: it copies the host form's FullContactSettings into the
 * track bars, up-downs and check boxes, and writes every control edit back before asking HostForm
 * to re-fade. It also keeps a preset list built from XML files in PresetsFolder, which a
 * FileSystemWatcher refreshes on the UI thread. Selecting a preset replaces Settings, reloads the
 * controls, re-fades and reapplies the region shrinkwrap. The suspend flag keeps control events
 * from writing half-loaded values back into Settings while LoadSettingsToUI runs. Track bars hold
 * hundredths of their setting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using QuaviRio.Data;
using QuaviRio.Modification;
using QuaviRio.Utility;

namespace QuaviRio.Special
{

    public partial class TweakFitForm : IModifierStackCallback
    {
        #region Fit Preset Utils

        /// <summary>
        /// The form stays disabled while the host fits, so no control can change Settings mid-run.
        /// Afterwards, UpdateFading copies the current control values into Settings and re-fades.
        /// </summary>
        public async Task PerformFitting() {
            Enabled = false;
            await HostForm.PerformFitting(false);
            UpdateFading();
            Enabled = true;
        }

        private async void autoFitButton_Click(object sender, EventArgs e)
        {
            await PerformFitting();
        }

        /// <summary>
        /// UpdateFading copies every control into Settings. Without suspend, the first SetUpDownInt
        /// would fire ValueChanged, and the old maxFitTrack value would overwrite Settings.MaxFit
        /// before that track is loaded. Track values must fit each track's Minimum..Maximum range.
        /// </summary>
        void LoadSettingsToUI()
        {
            suspend = true;
            SetTrackBarDouble(fadeStartTrack, Settings.FadeStart);
            SetTrackBarDouble(fadeStopTrack, Settings.FadeStopOffset);
            SetTrackBarDouble(maxFitTrack, Settings.MaxFit);
            SetUpDownInt(fillStepsUpDown, Settings.FillSteps);
            SetUpDownInt(smoothStepsUpDown, Settings.SmoothSteps);
            tightEdgeCheckBox.Checked = Settings.TightEdge;
            contourFittingCheckBox.Checked = Settings.ContourFitting;
            SyncTrackBarsToTextBoxes();
            suspend = false;
        }

        /// <summary>
        /// The folder must exist before the watcher and GetFiles use it. PresetName is set after
        /// the rebuild so its setter can rewrite item 0 with the stored name.
        /// </summary>
        void EnsurePresetFolder()
        {
            Directory.CreateDirectory(PresetsFolder);
            StartPresetWatcher();
            RefreshPresetList();
            PresetName = Settings.PresetName;
            LoadSettingsToUI();
        }

        private void presetComboBox_TextChanged(object sender, EventArgs e)
        {
            // The combo is a DropDownList, so this checks the selected item's text against the
            // characters the platform forbids in file names.
            savePresetButton.Enabled = presetComboBox.Text.Intersect(Path.GetInvalidFileNameChars()).Count() == 0;
        }

        /// <summary>
        /// The chosen file may lie outside PresetsFolder. SavePreset takes the preset name from its
        /// file name either way.
        /// </summary>
        private void savePresetBtn_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog())
            {
                dialog.Title = StringTable.StringTable.Get(20792);
                dialog.OverwritePrompt = true;
                dialog.CheckPathExists = true;
                dialog.AddExtension = true;
                dialog.Filter = PresetsFilter;
                dialog.InitialDirectory = PresetsFolder;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    SavePreset(dialog.FileName);
                }
            }
        }

        string GetPresetPath(string name)
        {
            return Path.Combine(PresetsFolder, name + StringTable.StringTable.Get(4286));
        }

        /// <summary>
        /// The watcher is created once. SynchronizingObject marshals its events onto the form's
        /// thread, because RefreshPresetList touches the combo box. Any create, change, delete or
        /// rename triggers a full rebuild, including saves made by this form.
        /// </summary>
        void StartPresetWatcher()
        {
            if (presetWatcher == null)
            {
                presetWatcher = new FileSystemWatcher(PresetsFolder);
                presetWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
                presetWatcher.SynchronizingObject = this;
                presetWatcher.Changed += presetWatcher_Changed;
                presetWatcher.Created += presetWatcher_Changed;
                presetWatcher.Deleted += presetWatcher_Changed;
                presetWatcher.Renamed += presetWatcher_Changed;
                presetWatcher.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// Item 0 is the prefix plus the current PresetName, and item 1 is the entry that resets to
        /// defaults. One item per matching file (name without extension) follows. The selection
        /// handler is detached so that Clear and reselecting item 0 don't load a preset.
        /// </summary>
        void RefreshPresetList()
        {
            presetComboBox.SelectedIndexChanged -= presetComboBox_SelectedIndexChanged;
            presetComboBox.Items.Clear();
            presetComboBox.Items.Add(StringTable.StringTable.Get(20724) + PresetName);
            presetComboBox.Items.Add(StringTable.StringTable.Get(9428));
            foreach (string file in Directory.GetFiles(PresetsFolder, StringTable.StringTable.Get(12510)))
            {
                presetComboBox.Items.Add(Path.GetFileNameWithoutExtension(file));
            }
            if (PresetName != null && presetComboBox.Items.Count > 0)
            {
                presetComboBox.SelectedIndex = 0;
            }
            presetComboBox.SelectedIndexChanged += presetComboBox_SelectedIndexChanged;
        }

        private void presetWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            RefreshPresetList();
        }

        /// <summary>
        /// Item 0 is ignored, because it only names what is already loaded. Setting PresetName
        /// reselects item 0, which re-enters this handler and returns at the prefix check; the
        /// local text keeps the chosen name. UpdateFading then reads the controls back, so values
        /// round to hundredths: a FadeStart of 0.456 becomes 0.46.
        /// </summary>
        private async void presetComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            string text = presetComboBox.Text;
            if (text.StartsWith(StringTable.StringTable.Get(20724)))
            {
                return;
            }
            PresetName = text;
            if (text.Equals(StringTable.StringTable.Get(9428)))
            {
                Settings = new FullContactSettings();
            }
            else
            {
                LoadPreset(GetPresetPath(PresetName));
            }
            LoadSettingsToUI();
            UpdateFading();
            await ApplyRegionShrinkwrap();
        }

        void LoadPreset(string path)
        {
            // Replaces the host's settings object outright, so any earlier reference to the old
            // object no longer reflects the form.
            Settings = Utils.ReadFromXmlFile<FullContactSettings>(path);
        }

        void SavePreset(string path)
        {
            // The name is set first so item 0 shows it. The write then triggers the watcher, which
            // rebuilds the list.
            PresetName = Path.GetFileNameWithoutExtension(path);
            Utils.WriteToXmlFile<FullContactSettings>(path, Settings);
        }

        private void openPresetFolderBtn_Click(object sender, EventArgs e)
        {
            if (Directory.Exists(PresetsFolder))
            {
                // Starts an external process with the folder path as its argument, only when the
                // folder exists.
                Process.Start(StringTable.StringTable.Get(20830), PresetsFolder);
            }
        }

        #endregion


        #region ISpecialForm & Modifier Methods

        public void SpecialInit() 
        {

        }

        /// <summary>
        /// Runs when the form opens. Settings are cloned first so Cancel can restore them. Controls
        /// are loaded before any fitting, because PerformFitting ends in UpdateFading, which reads
        /// them. Fitting runs only when no shrinkwrapped result exists; otherwise the existing
        /// result is just re-faded.
        /// </summary>
        async void ISpecialForm.SpecialStart()
        {  
            // clone settings for abort
            backupSettings = QuaviRio.Utility.Extensions.cc(Settings);

            SetUImode();
            EnsurePresetFolder();
            if (HostForm.Pfd?.Reference_Basic == null)
            {
                throw new InvalidOperationException(StringTable.StringTable.Get(33814));
            }
            if (HostForm.Pfd.Shrinkwrapped == null)
            {
                await PerformFitting();
            } else {
                UpdateFading();
            }
            await ApplyRegionShrinkwrap();
        }

        public void SpecialStop(bool apply)
        {

        }

        /// <summary>
        /// These IModifierAgent entry points all throw. The form does its work through SpecialStart
        /// and its own handlers instead.
        /// </summary>
        public Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            throw new NotSupportedException();
        }

        public void BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            throw new NotSupportedException();
        }

        public void ConfirmEdit()
        {
            throw new NotSupportedException();
        }

        public void CancelEdit()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region PerfectFit: UI Spot Fixing

        /// <summary>
        /// Shows the raw track value in hundredths plus a suffix. Update() repaints at once, so the
        /// text keeps pace while the thumb is dragged.
        /// </summary>
        void SyncTrackBarsToTextBoxes()
        {
            fadeStartTextBox.Text = fadeStartTrack.Value + StringTable.StringTable.Get(20786);
            fadeStopTextBox.Text = fadeStopTrack.Value + StringTable.StringTable.Get(20786);
            maxFitTextBox.Text = maxFitTrack.Value + StringTable.StringTable.Get(20786);
            fadeStartTextBox.Update();
            fadeStopTextBox.Update();
            maxFitTextBox.Update();
        }

        /// <summary>
        /// With no shrinkwrapped result, Settings is left unchanged. Otherwise every control is
        /// copied in and the host re-fades; fadeStopTrack's range of -50..50 becomes -0.5..0.5.
        /// </summary>
        public void UpdateFading()
        {
            if (HostForm.Pfd.Shrinkwrapped == null)
            {
                return;
            }
            Settings.MaxFit = GetTrackBarDouble(maxFitTrack);
            Settings.FadeStart = GetTrackBarDouble(fadeStartTrack);
            Settings.FadeStopOffset = GetTrackBarDouble(fadeStopTrack);
            Settings.FillSteps = GetUpDownInt(fillStepsUpDown);
            Settings.SmoothSteps = GetUpDownInt(smoothStepsUpDown);
            Settings.TightEdge = tightEdgeCheckBox.Checked;
            Settings.ContourFitting = contourFittingCheckBox.Checked;
            HostForm.FadeFitting();
        }

        /// <summary>
        /// The current insole mesh becomes the stack's unmodified base before the stack is
        /// recomputed. Only then is the special mode closed with apply set to true.
        /// </summary>
        private async void ok_Click(object sender, EventArgs e)
        {
            HostForm.insole.ModifierStack.UnmodifiedMesh = new QuaviRio.Utility.Data.CompressedMesh(HostForm.insole.Mesh, false, false);
            await HostForm.insole.ModifierStack.UpdateAll();
            HostForm.StopSpecial(true);
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            // Puts the clone from SpecialStart back into the host.
            Settings = backupSettings;
            HostForm.StopSpecial(false);
        }

        /// <summary>
        /// Wired to fadeStartTrack; track2 serves maxFitTrack and track3 serves fadeStopTrack. Only
        /// user scrolling raises Scroll, so the text boxes are synced here and in LoadSettingsToUI.
        /// </summary>
        private void track1_Scroll(object sender, EventArgs e)
        {
            if (suspend)
            {
                return;
            }
            SyncTrackBarsToTextBoxes();
            UpdateFading();
        }

        private void track2_Scroll(object sender, EventArgs e)
        {
            if (suspend)
            {
                return;
            }
            SyncTrackBarsToTextBoxes();
            UpdateFading();
        }

        private void track3_Scroll(object sender, EventArgs e)
        {
            if (suspend)
            {
                return;
            }
            SyncTrackBarsToTextBoxes();
            UpdateFading();
        }

        /// <summary>
        /// Up-downs have no text box to sync; they only re-fade.
        /// </summary>
        private void fillSteps_ValueChanged(object sender, EventArgs e)
        {
            if (suspend)
            {
                return;
            }
            UpdateFading();
        }

        private void smoothSteps_ValueChanged(object sender, EventArgs e)
        {
            if (suspend)
            {
                return;
            }
            UpdateFading();
        }

        #endregion

        #region Miscellaneous Unused UI Bindings

        public void vp_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            
        }

        public void vp_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            
        }

        public void vp_MouseMove(object sender, MouseEventArgs e)
        {
            
        }

        public void vp_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            
        }

        public void vp_KeyDown(object sender, KeyEventArgs e)
        {
            
        }

        #endregion


        #region Static Methods

        /// <summary>
        /// The decimal-to-int cast truncates toward zero.
        /// </summary>
        public static int GetUpDownInt(NumericUpDown c) => (int)c.Value;
        public static void SetUpDownInt(NumericUpDown c, int v) => c.Value = (decimal)v;

        /// <summary>
        /// A track value of 73 gives 0.73. Setting rounds half to even, so 0.125 gives 12.5 and
        /// then 12.
        /// </summary>
        public static double GetTrackBarDouble(TrackBar c) => c.Value / 100d;
        public static void SetTrackBarDouble(TrackBar c, double v) => c.Value = (int)Math.Round(v * 100);

        #endregion

        /// <summary>
        /// Handles tightEdgeCheckBox.CheckedChanged, so toggling tight edge re-fades unless a load
        /// is in progress.
        /// </summary>
        private void track1_ValueChanged(object sender, EventArgs e)
        {
            if (suspend)
            {
                return;
            }
            UpdateFading();
        }

        /// <summary>
        /// Handles contourFittingCheckBox.CheckedChanged. That box has AutoCheck off and is flipped
        /// in contoursOnlyCB_Click, which does its own refresh.
        /// </summary>
        private void track2_ValueChanged(object sender, EventArgs e)
        {
            var tmp = suspend;
        }
    }
}
