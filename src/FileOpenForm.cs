/*
 * Lets the user pick a foot or insole mesh, previews it in an Eyeshot viewport and gathers the
 * options that MainForm reads back through the public getters once the dialog ends with OK.
 * Browsing runs MainForm.LoadMeshFile, places the mesh as the viewport's first entity, looks for
 * aux data beside the file and then rebuilds the insole preset list, which depends on whether the
 * input is an image. Choosing a preset loads that preset's aux data and reshapes the
 * length-scaling and foot-insert controls. Two folder watchers keep the preset lists current.
 * Properties.Settings.Default carries choices from one showing to the next, since a user close
 * only hides the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using QuaviRio.Data;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using Ionic.Zip;
using Newtonsoft.Json;
using Point = System.Drawing.Point;

namespace QuaviRio
{
    public class FileOpenForm : Form
    {
        /// <summary>
        /// Folder of full-contact preset files. UpdateFullContactPresets lists every .xml file here
        /// by its name without extension, and CreateWatcher creates the folder if it is missing.
        /// </summary>
        public static readonly string FullContactFolder = Path.Combine(Utils.AppData, "Backup");
        public const string FullContactExt = ".xml";
        /// <summary>
        /// Open-dialog filter text with the extension filled into both slots, giving "Backup soubor
        /// (*.xml)|*.xml".
        /// </summary>
        public static readonly string FullContactFilter = string.Format("Backup soubor (*{0})|*{0}", FullContactExt);
        
        /// <summary>
        /// Root of the insole preset tree. UpdateInsolePresets searches it recursively, and the Id
        /// of a file preset is its path relative to this folder.
        /// </summary>
        public static readonly string InsoleFolder = Path.Combine(Utils.AppData, "InsoleArchive");
        public static readonly string InsoleFilter = string.Format("Backup soubor (*{0})|*{0}", FullContactExt);

        public string file_ext;

	    /// <summary>
	    /// Reprezentace vnitřní struktury načteného auxilliary souboru.
	    /// Nastavuje <see cref="LoadAuxData"/>. Pokud je null, aux soubor
	    /// se nepodařilo načíst (např. neexistuje nebo je špatně zformátován).
	    /// </summary>
	    public InsoleAuxData AuxData;

        /// <summary>
        /// Data načteného presetu vnitřního dílu, pokud byl vybrán archivní
        /// díl.
        /// </summary>
        public InsoleAuxData InsolePresetAuxData;

	    /// <summary>
	    /// Zde se uloží výjimka, která nastala při čtení auxilliary souboru.
	    /// </summary>
	    public Exception AuxError;

	    /// <summary>
	    /// When true, the next showing partially resets the inputs and clears the saved modifier
	    /// selection. FileOpenForm_Shown sets it back to false, so later showings keep the previous
	    /// entries until a caller sets it again.
	    /// </summary>
	    public bool ClearOnOpen;

	    /// <summary>
	    /// Typ CAD souboru do MainForm
	    /// </summary>
	    private FileType cadFileType;

	    /// <summary>
	    /// Guards the one-time setup in OnLoad: the preset watchers, the combo contents and the
	    /// restored version and unit.
	    /// </summary>
	    private bool isLoaded;

	    /// <summary>
	    /// Default version, used when the stored setting does not parse and when the Clear button
	    /// resets comboBox_Fc.
	    /// </summary>
	    private E_PerfectFitVersion perfectFitVersion = E_PerfectFitVersion.FC2;
	    /// <summary>
	    /// Lower-case extension of the last browsed file, empty until a file is chosen. IsImage
	    /// reads it, and through IsImage so do the unit controls and the preset filtering.
	    /// </summary>
	    private string m_file_ext = string.Empty;
	    /// <summary>
	    /// Maps each unit radio button to its unit. The constructor builds the reverse map from it,
	    /// so both maps must stay one-to-one.
	    /// </summary>
	    private Dictionary<RadioButton, LUnit> unit_button_mapping;
	    private Dictionary<LUnit, RadioButton> button_unit_mapping;
	    /// <summary>
	    /// Path and visibility of MainForm's rtf loader, captured on show so FileOpenForm_Hidden
	    /// can restore them when the dialog ends without OK.
	    /// </summary>
	    private string extHandlerPreviousFileName;
	    private bool rtfLoaderWasVisible;
	    /// <summary>
	    /// Last non-empty full-contact preset name the user picked. It is reapplied whenever the
	    /// folder watcher rebuilds the list.
	    /// </summary>
	    private string lastFullContactPreset;
	    /// <summary>
	    /// Each watcher is created once and kept for the life of the form. Its events arrive on the
	    /// UI thread through SynchronizingObject.
	    /// </summary>
	    private FileSystemWatcher fullContactWatcher;
	    private FileSystemWatcher insoleWatcher;
	    /// <summary>
	    /// Set by the insole watcher. The list is rebuilt lazily the next time the preset combo
	    /// drops down, not on every file event.
	    /// </summary>
	    private bool insolesDirty;
	    /// <summary>
	    /// True while UpdateInsolePresets restores the saved selection. This lets the selection
	    /// handler refresh the controls without overwriting them with the preset's defaults.
	    /// </summary>
	    private bool restoringInsolePreset;

	    /// <summary>
	    /// Both flags read the kind of the loaded aux data, not the selected tab. Both are false
	    /// when no aux data was found.
	    /// </summary>
	    public bool AuxIsInsole
	    {
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    get
		    {
		        return AuxData != null && AuxData.FileKind == FileKind.Insole;
		    }
	    }

	    public bool AuxIsFoot
	    {
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    get
		    {
		        return AuxData != null && AuxData.FileKind == FileKind.Foot;
		    }
	    }

	    /// <summary>
	    /// The owner must be the MainForm. Any other owner makes the cast throw, and with no owner
	    /// the callers dereference null.
	    /// </summary>
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private MainForm GetMainForm()
	    {
		    return (MainForm) Owner;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
        public FileOpenForm()
        {
            // Designer code runs first so the radio buttons exist before the mappings below
            // capture them.
            InitializeComponent();
            ClearOnOpen = true;

            // Activates the viewport control with the shared product key before any entity is
            // added.
            viewportLayout1.Unlock(SharedKeyStrings.EyeshotProductActivationKey);

            Utils.UseSystemFont(this);

            unit_button_mapping = new Dictionary<RadioButton, LUnit>()
            {
                { radioButton_Automatic, LUnit.UNKNOWN },
                { radioButton_Inch, LUnit.INCH },
                { radioButton_MM, LUnit.MM },
                { radioButton_CM, LUnit.CM },
                { radioButton_M, LUnit.M },
                { radioButton_FromImage, LUnit.FROM_IMAGE }
            };
            // Reverse lookup, used to check the button for a stored unit. Add would throw on a
            // duplicate unit, and the six distinct entries above avoid that.
            button_unit_mapping = new Dictionary<LUnit, RadioButton>();
            foreach (var (button, unit) in unit_button_mapping)
            {
                button_unit_mapping.Add(unit, button);
            }
            // Overrides the 5000 ms set in InitializeComponent, so tooltips stay up for the
            // longest delay the control allows.
            toolTip.AutoPopDelay = 32767;
        }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A user close only hides the form, so the instance and its inputs live on for the
            // next open. Other close reasons proceed normally. A modal dialog is only hidden by
            // its close anyway (Mono reports ending it by DialogResult as a user close).
            if (e.CloseReason == CloseReason.UserClosing && !Modal)
            {
                e.Cancel = true;
                Hide();
            }
        }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    protected override void OnHandleCreated(EventArgs e)
	    {
		    var obDesignMode = DesignMode;
		    base.OnHandleCreated(e);
	    }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnLoad(EventArgs e)
        {
            // Design-time hosting skips everything below, because it needs settings, MainForm and
            // the preset folders.
            base.OnLoad(e);
            if (DesignMode)
            {
                return;
            }

            // Hooks FileOpenForm_Shown and FileOpenForm_Hidden to each show and hide of this form.
            this.MyOnShowHide(FileOpenForm_Shown, FileOpenForm_Hidden);
            
            if (!isLoaded)
            {
                isLoaded = true;

                // Both preset inits create their folder watchers and fill their combos before any
                // selection is restored.
                InitFullContactPresets();
                InitInsolePresets();
                comboBox_Fbck.SelectedIndex = 0;

                LUnit unit;
                E_PerfectFitVersion pfv;
                // Falls back to the field default when the stored text is not an enum member, for
                // example an empty setting.
                if (!Enum.TryParse(
                    Properties.Settings.Default.PerfectFitVersion,
                    out pfv))
                {
                    pfv = this.perfectFitVersion;
                }
                // Builds one display item per enum value. comboBox_Fc is bound to this array, so
                // its SelectedValue is the enum value itself.
                PerfectFitVersionInfo[] pfvis = ((E_PerfectFitVersion[]) Enum.GetValues(typeof(E_PerfectFitVersion))).Select(
                    a => new PerfectFitVersionInfo(a)).ToArray();
                comboBox_Fc.DataSource = pfvis;
                comboBox_Fc.ValueMember = nameof(PerfectFitVersionInfo.Value);
                comboBox_Fc.DisplayMember = nameof(PerfectFitVersionInfo.DisplayName);
                // The handler is attached before the value is set, so restoring the saved version
                // runs UpdateFootInsertControls, which also writes the version back to settings.
                comboBox_Fc.SelectedIndexChanged += OnPerfectFitVersionChanged;
                // Binding the data source selects index 0. Clearing the selection first makes the
                // next assignment a real change even when the saved version is the first item, so
                // the handler fires.
                comboBox_Fc.SelectedIndex = -1;
                comboBox_Fc.SelectedValue = pfv;

                // The stored integer must be one of the six mapped units. Any other value makes
                // the dictionary lookup throw.
                unit = (LUnit)Properties.Settings.Default.InputUnit;
                button_unit_mapping[unit].Checked = true;
            }
        }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void FileOpenForm_Shown(object a, EventArgs b)
	    {
		    // Records the rtf loader's current file and visibility before browsing can change
		    // them.
		    extHandlerPreviousFileName = GetMainForm().rtfLoader.rtfFilePath;
		    rtfLoaderWasVisible = GetMainForm().rtfLoader.Visible;
            
		    // An empty rectangle means no bounds were ever saved, and the designer size stays.
		    // Saved bounds are clamped to the MainForm's screen and the minimum size, so the
		    // window opens within that screen.
		    var bounds = Properties.Settings.Default.Bounds_FileOpenForm;
		    if (bounds != Rectangle.Empty)
		    {
			    Rectangle screenBounds = Screen.FromControl(MainForm.Instance).Bounds;
			    bounds = Utils.ClampRectangle(bounds, MinimumSize, screenBounds);
			    Bounds = bounds;
		    }

		    // The stored modifiers are cleared before Deserialize below runs, so a cleared form
		    // also starts with an empty modifier picker.
		    if (ClearOnOpen)
		    {
			    ClearOnOpen = false;
			    ResetInputs(false);
			    Properties.Settings.Default.SelectedModifiers = "";
		    }

		    // Focus starts on Browse, the first step of the flow.
		    button_Browse.Select();

		    modifierPicker1.Deserialize(Properties.Settings.Default.SelectedModifiers);
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void FileOpenForm_Hidden(object a, EventArgs b)
	    {
		    // Without OK, the rtf loader that BrowseButton_Click pointed at the new file is sent
		    // back to the previous one.
		    if (DialogResult != DialogResult.OK)
		    {
			    GetMainForm().InitRtfLoader(extHandlerPreviousFileName, false);
		    }

		    // Hides the rtf panel again if it was hidden before the dialog opened, whatever the
		    // result.
		    if (!rtfLoaderWasVisible)
		    {
			    GetMainForm().checkBox_ShowRtf.Checked = false;
		    }

		    // The bounds go into settings in memory. They are written to disk on the next Save
		    // call, as in SuccButton_Click.
		    Properties.Settings.Default.Bounds_FileOpenForm = Bounds;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
        private void SuccButton_Click(object sender, EventArgs e)
        {
            // The checks run in order and stop at the first failure, leaving the dialog open. They
            // require a file, then a side, then a positive shoe size when an image is scaled from
            // it.
            if(textBox_Filename.Text.Length == 0)
            {
                MessageBox.Show(SharedResources.Message_PleaseSelectAFileToOpen, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            if(!radioButton_Left.Checked && !radioButton_Right.Checked)
            {
                MessageBox.Show(SharedResources.Message_PleaseSelectLeftOrRightFoot, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            if (IsImage() && radioButton_FromImage.Checked && numericUpDown_ShoeSize.Value <= 0)
            {
                MessageBox.Show(SharedResources.Message_PleaseEnterValidShoeSizeValue, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // Passing false stores the radio choice itself, even FROM_IMAGE, rather than the image
            // override GetInputUnit applies by default.
            Properties.Settings.Default.SelectedModifiers = modifierPicker1.Serialize();
            Properties.Settings.Default.InputUnit = (int) GetInputUnit(false);
            Properties.Settings.Default.Save();
            // Setting DialogResult ends a modal ShowDialog. FileOpenForm_Hidden then keeps the new
            // rtf file.
            DialogResult = DialogResult.OK;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearButton_Click(object sender, EventArgs e)
        {
            ResetInputs(true);
        }

        /// <summary>
        /// Matched against the lower-cased extension in IsImage. An image takes the shoe-size path
        /// instead of unit scaling.
        /// </summary>
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif" };
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BrowseButton_Click(object a, EventArgs b)
        {
            using(var dialog = new OpenFileDialog())
            {
                // The same array feeds the filter string and the index lookup below, so their
                // order must match.
                var importableTypes = FileTypes.All.Where(r => r.ImportAllowed).ToArray();
                dialog.Filter = MainForm.GetFileFormatFilter(importableTypes, true);
                
                dialog.Multiselect = false;

                dialog.DereferenceLinks = false;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string sFilename = dialog.FileName;

                    m_file_ext = Path.GetExtension(sFilename).ToLower();

                    FileType fileType = null;
                    // FilterIndex is 1-based and offset by 2, so index 2 means importableTypes[0]
                    // and index 1 falls through to the lookup by extension. A type picked by
                    // filter is used only if it lists the file's extension.
                    if (dialog.FilterIndex > 1)
                    {
                        var filterType = importableTypes[dialog.FilterIndex - 2];
                        if (filterType.Extensions.Contains(m_file_ext)) cadFileType = fileType = filterType;
                    }
                    // Otherwise the first importable type registered for the extension wins. If
                    // there is none, the file is rejected.
                    if (fileType == null && FileTypes.ByExtension.TryGetValue(m_file_ext, out var fileTypes))
                    {
                        cadFileType = fileType = fileTypes.Intersect(importableTypes).FirstOrDefault();
                    }
                    // m_file_ext and cadFileType already describe the new file here, even when
                    // that file is then rejected or fails to load.
                    if (fileType == null)
                    {
                        MessageBox.Show(SharedResources.Message_UnsupportedFileExtension,
                            SharedResources.Caption_LoadingFile, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                    // The preview and the filename box are cleared before loading, so a null mesh
                    // or a load error leaves both empty.
                    viewportLayout1.Clear();
                    textBox_Filename.Text = "";
                    Mesh mesh;
                    InsoleAuxData loadedAuxData;
                    string insoleDlteznzValue;

                    try
                    {
                        mesh = MainForm.LoadMeshFile(sFilename, fileType, viewportLayout1, out loadedAuxData,
                            out insoleDlteznzValue);
                        // A null mesh ends the handler here without showing a message.
                        if (mesh == null)
                        {
                            return;
                        }
                    }
                    catch (InvalidOperationException exc)
                    {
                        // Only InvalidOperationException is shown to the user. Any other exception
                        // leaves the handler.
                        MessageBox.Show(exc.Message, SharedResources.Caption_LoadingFile, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }

                    AddMeshToViewportLayout(mesh);

                    // When the load also returns an inner name, it is appended as a path segment:
                    // "C:\scans\a.zip" and "in.stl" give "C:\scans\a.zip\in.stl". LoadAuxData
                    // later derives its sibling paths from this text.
                    string dlteznrFilenameReplacement = insoleDlteznzValue != null
                        ? Path.Combine(sFilename, insoleDlteznzValue)
                        : sFilename;
                    
                    textBox_Filename.Text = dlteznrFilenameReplacement;
                    // The text is never empty here. The caret goes near the end and the box
                    // scrolls, so the file name shows rather than the start of a long path.
                    textBox_Filename.Select(dlteznrFilenameReplacement.Length - 1, 0);
                    textBox_Filename.ScrollToCaret();
                    
                    // Passing the loaded aux data skips the sibling-file search, and null triggers
                    // it.
                    LoadAuxData(loadedAuxData);

                    // The preset list depends on IsImage, so it is rebuilt after m_file_ext
                    // changes.
                    UpdateInsolePresets(true);

                    // Foot aux data opens the foot tab and insole aux data opens the insole tab.
                    // Without aux data the tab stays as it was.
                    if (AuxIsFoot)
                    {
                        tabControl_mainTabSelect.SelectedTab = tabPage2;
                    }
                    else if (AuxIsInsole)
                    {
                        tabControl_mainTabSelect.SelectedTab = tabPage3;
                    }

                    // Automatický výběr pravé/levé nohy
                    string sFilenameWithoutExtension = Path.GetFileNameWithoutExtension(dlteznrFilenameReplacement).ToLower();
                    // Aux metrics decide the side first. Otherwise "_me" marks left and "_pa"
                    // marks right, without regard to case. A name holding both picks left, and a
                    // name with neither keeps the current side.
                    AuxMetrics auxMetrics = AuxData?.Metrics;
                    if (auxMetrics != null)
                    {
                        if (auxMetrics.IsRight)
                        {
                            radioButton_Right.Checked = true;
                        }
                        else
                        {
                            radioButton_Left.Checked = true;
                        }
                    }
                    else if (sFilenameWithoutExtension.Contains("_me"))
                    {
                        radioButton_Left.Checked = true;
                    }
                    else if (sFilenameWithoutExtension.Contains("_pa"))
                    {
                        radioButton_Right.Checked = true;
                    }

                    // Images take their scale from the image, so the unit choice and version are
                    // locked. Other files re-check the stored unit and unlock both.
                    if (IsImage())
                    {
                        groupBox1.Enabled = false;
                        comboBox_Fc.Enabled = false;
                    }
                    else
                    {
                        LUnit unit = (LUnit) Properties.Settings.Default.InputUnit;
                        button_unit_mapping[unit].Checked = true;

                        groupBox1.Enabled = true;
                        comboBox_Fc.Enabled = true;
                    }
                    
                    // Redraw - vypis nazvu souboru v mainform
                    Invalidate();
                    Update();

                    // The rtf loader now points at the new file. FileOpenForm_Hidden reverts it if
                    // the dialog is cancelled.
                    GetMainForm().InitRtfLoader(dialog.FileName, true);
                }
                dialog.Dispose();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddMeshToViewportLayout(Mesh mesh)
        {
            // The viewport was cleared before loading, so this mesh becomes entity 0, which
            // GetMeshAndMaterials reads back.
            viewportLayout1.Entities.Add(mesh, 0, Color.Green);
            
            viewportLayout1.Entities.UpdateBoundingBox();
            viewportLayout1.Rendered.ShowInternalWires = false;
            viewportLayout1.Rendered.ShowEdges = false;
            viewportLayout1.Rendered.SilhouettesDrawingMode = devDept.Eyeshot.silhouettesDrawingType.Never;
            viewportLayout1.Rotate.RotationCenter = devDept.Eyeshot.rotationCenterType.Point;
            viewportLayout1.Zoom.ZoomStyle = devDept.Eyeshot.zoomStyleType.AtCursorLocation;
            viewportLayout1.AnimateCamera = false;

            // V následujícím kroku jsou výpočty, které by normálně dělal viewportLayout1.SetView(), ale u tohoto
            // kódu nechceme používat jeho animační vlastnosti
            var boxMin = mesh.BoxMin;
            // The view target is the bounding-box centre and the fit size is its diagonal. For
            // example, min (0,0,0) and max (100,300,60) give centre (50,150,30) and a diagonal of
            // about 321.9.
            var point3d = mesh.BoxMax;
            var point3d2 = (boxMin + point3d) / 2.0;
            var dist = new Vector3D(boxMin, point3d).Length;
            ApplyInitialView(point3d2, dist);
        }

        private void ApplyInitialView(Point3D point3d2, double dist)
        {
            // Camera distance that fits the diagonal into the field of view: d = dist /
            // (2·tan(fov/2)). With fov 50° and a diagonal of 321.9, 2·tan 25° ≈ 0.933 and d ≈ 345.
            var radians = viewportLayout1.Camera.AngleOfView * Math.PI / 180.0;
            
            var num = 2.0 * Math.Tan(radians / 2.0);
            var d = dist / num;

            // Fixed oblique orientation built as a product of three axis rotations. Changing the
            // order of the factors changes the view.
            var q = new Quaternion(Vector3D.AxisY, 25.0)
                * new Quaternion(Vector3D.AxisZ, -45.0)
                * new Quaternion(Vector3D.AxisX, 90.0);

            // Rotation then pivots around the mesh centre, which matches the Point rotation centre
            // set above.
            viewportLayout1.Rotate.Center = point3d2;

            viewportLayout1.SetView(q, point3d2, d, 1.0);
            viewportLayout1.Refresh();
        }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void TextBox_Filename_TextChanged(object a, EventArgs b)
	    {
	    }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FileType GetMeshFileType()
        {
            return cadFileType;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadAuxData(InsoleAuxData auxData)
	    {
		    // Without loaded aux data, looks beside the mesh for a file with the same stem,
		    // preferring .json over .xml. For example, "C:\scans\foot.stl" tries
		    // "C:\scans\foot.json" and then "C:\scans\foot.xml". Both fields are cleared first, so
		    // a miss leaves AuxData null and no error.
		    if (auxData == null)
		    {
			    AuxData = null;
			    AuxError = null;

			    var meshFilename = textBox_Filename.Text;
			    string basePath = null;
			    bool isValidStemPath = false;
			    // The search is skipped if a malformed path makes the Path calls throw, or if the
			    // parent is not a real directory, such as an archive path with an inner name.
			    try
			    {
				    string dirName = Path.GetDirectoryName(meshFilename);
				    string fileNameWithoutExt = Path.GetFileNameWithoutExtension(meshFilename);
				    basePath = dirName + Path.DirectorySeparatorChar + fileNameWithoutExt;
				    isValidStemPath = Directory.Exists(dirName);
			    }
			    catch
			    {
				    isValidStemPath = false;
			    }

			    if (isValidStemPath)
			    {
				    string insolePath = basePath + ".json";
				    string footPath = basePath + ".xml";
				    if (File.Exists(insolePath))
				    {
					    try
					    {
						    AuxData = InsoleAuxData.FromJsonFile(insolePath);
					    }
					    catch (JsonException exc)
					    {
						    // The parse error is kept in AuxError for callers. Only this exception
						    // type is caught here, and others propagate.
						    AuxError = exc;
						    AuxData = null;
					    }
				    }
				    else if (File.Exists(footPath))
				    {
					    AuxMetrics metrics = null;
					    try
					    {
						    // The XML file is read as metrics and wrapped in new aux data with
						    // FileKind set to Insole.
						    metrics = Utils.ReadFromXmlFile<AuxMetrics>(footPath);
						    AuxData = new InsoleAuxData
						    {
							    FileKind = FileKind.Insole,
							    Metrics = metrics
						    };
					    }
					    catch (InvalidOperationException exc)
					    {
						    // The read error is kept in AuxError. Exceptions of other types
						    // propagate.
						    AuxError = exc;
						    AuxData = null;
					    }
				    }
			    }
		    }
		    else
		    {
			    AuxData = auxData;
		    }

		    // The indicator label shows yes in green only for insole aux data, and no in red
		    // otherwise.
		    var isInsole = AuxData != null && AuxData.FileKind == FileKind.Insole;

		    SetIndicatorLabel(label_Ufc, isInsole);
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private static void SetIndicatorLabel(Label a, bool b)
	    {
		    a.Text = b ? SharedResources.BaseSettingsForm_BaseFcSettings_Yes : SharedResources.Global_No;
		    a.ForeColor = b ? Color.Green : Color.Red;
	    }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TextBox_Filename_KeyPress(object a, KeyPressEventArgs b)
        {
            // Prevence pipnutí
            if (b.KeyChar == '\r')
            {
                b.Handled = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetInputs(bool fullReset)
        {
            /*
             * Hodnoty, kterým se nastaví default v ClearButton_Click
             */
            if (fullReset)
            {
                // Only the Clear button path resets the presets, the full-contact preset, the
                // version and the aux-save box. Setting the preset index fires its selection
                // handler, and the assignment throws if the preset combo holds no items.
                comboBox_Preset.SelectedIndex = 0;
                comboBox_Fcbk.SelectedIndex = 0;
                comboBox_Fc.SelectedValue = perfectFitVersion;
                checkBox_SaveCIM.Checked = true;
            }
            /*
             * Hodnoty, kterým se nastaví default vždy
             */
            {
                comboBox_Fbck.SelectedIndex = 0;
            }

            // Manual metatarsal location does not survive a reset. It falls back to the manual
            // length-scaling option, while other scaling choices stay.
            if (radioButton_MetatarsalManualLocation.Checked)
            {
                radioButton_LengthScalingManual.Checked = true;
            }

            textBox_Filename.Text = "";
            checkBox_DontSpanHeelCup.Checked = false;

            radioButton_StandardArch.Checked = true;

            // Both sides are unchecked, so SuccButton_Click asks for a side unless browsing
            // detects one.
            radioButton_Left.Checked = false;
            radioButton_Right.Checked = false;

            f_extraArchHeight.Text = "";
            viewportLayout1.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMetatarsalLocation(double z)
        {
            // Takes effect only in one of the two metatarsal modes, then switches to manual
            // location and rounds to two decimals, so 12.3456 becomes 12.35. The value must fit
            // the numeric control's range or the assignment throws.
            if (radioButton_LengthScalingManual.Checked || radioButton_MetatarsalManualLocation.Checked)
            {
                radioButton_MetatarsalManualLocation.Checked = true;
                numericNohaUmisteniMetatarzalu.Value = decimal.Round((decimal) z, 2);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsInsole()
	    {
		    // Based on the selected tab, which the user can change, not on the kind of the aux
		    // data.
		    return (object)tabControl_mainTabSelect.SelectedTab == (object)tabPage3;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsFoot()
        {
            return (object)tabControl_mainTabSelect.SelectedTab == (object)tabPage2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public InsoleAuxData GetAuxDataOrNull()
	    {
		    // Aux data is passed on only while the save box is checked.
		    if (checkBox_SaveCIM.Checked && AuxData != null)
		    {
			    return AuxData;
		    }

		    return null;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public Mesh GetMeshAndMaterials(out IEnumerable<(string name, Material material)> materials)
	    {
		    // Entity 0 is the mesh placed by AddMeshToViewportLayout, so this needs a successfully
		    // browsed file.
		    materials = viewportLayout1.Materials.KeyValueSelect((a, b) => (a, b.cc()));
		    return (Mesh) viewportLayout1.Entities[0].cc();
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public string GetFileName()
	    {
		    return textBox_Filename.Text;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public string GetFileExtension()
	    {
		    return m_file_ext;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public bool IsImage()
	    {
		    // The comparison ignores case. The empty extension before any browse never counts as
		    // an image.
		    return ImageExtensions.Contains(m_file_ext.ToLower());
	    }

	    /// <summary>
	    /// Vrátí jednotky zadané uživatelem.
	    /// </summary>
	    /// <param name="unknownIfImage">
	    /// Indikuje, zda se má u obrázku vrátit <see cref="LUnit.FROM_IMAGE"/>.
	    /// </param>
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public LUnit GetInputUnit(bool unknownIfImage = true)
	    {
		    // By default an image reports FROM_IMAGE whatever the radios show.
		    if (unknownIfImage && IsImage())
		    {
			    return LUnit.FROM_IMAGE;
		    }

		    LUnit invalid = LUnit.UNKNOWN;
		    RadioButton[] checkedButtons = unit_button_mapping.Keys.Where(a => a.Checked)
			    .ToArray();
		    // Exactly one checked button is expected. Otherwise Automatic is checked and UNKNOWN
		    // returned, so the UI and the result agree.
		    if (checkedButtons.Length == 1)
		    {
			    return unit_button_mapping[checkedButtons[0]];
		    }
		    else
		    {
			    button_unit_mapping[invalid].Checked = true;
			    return invalid;
		    }
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public double GetScaleFactor()
	    {
		    // Factor from the checked explicit unit to centimetres. With Automatic or From image
		    // checked, the result is -1, which marks that no explicit unit is set.
		    LUnit target = LUnit.CM;
		    LUnit unit = radioButton_Inch.Checked ? LUnit.INCH
			    : radioButton_MM.Checked ? LUnit.MM
			    : radioButton_M.Checked ? LUnit.M
			    : radioButton_CM.Checked ? LUnit.CM
			    : LUnit.UNKNOWN;

		    if (unit == LUnit.UNKNOWN)
		    {
			    return -1;
		    }

		    return Utils.GetUnitScaleFactor(unit, target);
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public E_PerfectFitVersion GetPerfectFitVersion()
	    {
		    // The combo is bound to enum values, so the cast holds while an item is selected. With
		    // no selection SelectedValue is null and the unboxing cast throws.
		    return (E_PerfectFitVersion)comboBox_Fc.SelectedValue;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public bool IsMetatarsalLocationManual()
	    {
		    return radioButton_MetatarsalManualLocation.Checked;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public double? GetMetatarsalLocationOrNull()
	    {
		    // Null unless manual metatarsal location is checked.
		    if (IsMetatarsalLocationManual())
		    {
			    return (double) numericNohaUmisteniMetatarzalu.Value;
		    }
		    else
		    {
			    return null;
		    }
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    internal bool IsCustomArchChecked()
	    {
		    return radioButton_CustomArch.Checked;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    internal double GetStandardArchHeight()
        {
            // Returns the fixed value 50 whatever the controls show.
            const double DEFAULT_SKIP_QUANTILE = 50;
            return DEFAULT_SKIP_QUANTILE;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetExtraArchHeight()
        {
            // An empty box means 0. Otherwise the text is parsed with invariant culture, and
            // NumericTextBox_KeyPress limits it to digits, one dot and a leading minus.
            if (f_extraArchHeight.Text.Length > 0)
            {
                return Utils.ParseInvariant(f_extraArchHeight.Text);
            }
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFootType()
        {
            // Right whenever Left is unchecked. SuccButton_Click ensures one side is checked
            // before OK.
            return (radioButton_Left.Checked ? SharedConstants.FootTypeLeft : SharedConstants.FootTypeRight);
        }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private InsolePresetItem GetSelectedPreset()
	    {
		    // Null when nothing is selected or the selected item is not a preset item.
		    if (comboBox_Preset.SelectedIndex == -1)
		    {
			    return null;
		    }

		    return comboBox_Preset.SelectedItem as InsolePresetItem;
	    }
	    
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public string GetCustomInsoleFileName()
	    {
            // File presets only, returning the preset's file path. Built-ins and no selection give
            // null.
            if (GetSelectedPreset()?.IsBuiltIn() == false)
            {
				return GetSelectedPreset().GetFilePath();
            }
            return null;
	    }
	    
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public double? GetShoeSize()
	    {
		    // Null unless shoe-size scaling is checked.
		    if (radioButton_ShoeSize.Checked)
		    {
			    return (double) numericUpDown_ShoeSize.Value;
		    }
		    else
		    {
			    return null;
		    }
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public InsoleAuxData GetInsolePresetAuxData()
	    {
		    // Throws when no preset is selected. Returns null for a built-in or for a preset whose
		    // aux data cannot be loaded.
		    var preset = GetSelectedPreset();
		    if (preset == null)
		    {
				throw new InvalidOperationException();
		    }

		    if (preset.TryLoadAuxData(out var data))
		    {
			    return data;
		    }

		    return null;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public InsolePreset.LengthScalingMode GetLengthScalingMode()
	    {
		    // Both metatarsal radios map to MetatarsalLocation. With none of the three checked,
		    // this throws.
		    if (radioButton_LengthScalingManual.Checked || radioButton_MetatarsalManualLocation.Checked)
            {
                return InsolePreset.LengthScalingMode.MetatarsalLocation;
            }
		    else if (radioButton_ShoeSize.Checked)
            {
                return InsolePreset.LengthScalingMode.ShoeSize;
            }
            else
            {
                throw new InvalidOperationException();
            }
	    }
	    
	    [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetArchiveInsole()
        {
            // Built-ins only. Their stored path is the built-in name itself, such as "BuiltIn1".
            if (GetSelectedPreset()?.IsBuiltIn() == true)
            {
				return GetSelectedPreset().GetFilePath();
            }
            return null;
        }
	    
	    [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetArchiveInsoleSuffixes()
        {
            // Built-in suffix code made of the footbed, heel-cup and side codes in that order. For
            // example, footbed index 1 with the heel-cup box checked starts "L10S".
            if (GetSelectedPreset()?.IsBuiltIn() == true)
            {
				return GetFootbedSuffix() + GetHeelCupSuffix() + GetSideSuffix() + "";
            }
            return null;
        }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private string GetFootbedSuffix()
	    {
		    // Index 0, no selection (-1) and any index above 3 all give "RIG".
		    switch (comboBox_Fbck.SelectedIndex) {
            case 1:
                return "L10";
            case 2:
                return "L20";
            case 3:
                return "IIA";
            default:
                return "RIG";
            }
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private string GetHeelCupSuffix()
	    {
		    // "S" when the heel-cup box is checked, "N" otherwise.
		    return checkBox_DontSpanHeelCup.Checked ? "S" : "N";
	    }
	    
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private string GetSideSuffix()
	    {
		    string side = "";
		    return "" +
		           (side == "Left" ? "Y" : "N") +
		           (side == "Both" ? "Y" : "N") +
		           (side == "None" ? "Y" : "N") +
		           (side == "Right" ? "Y" : "N") +
		           (side == "All" ? "Y" : "N");
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void UnusedHandler(object a, EventArgs b)
	    {
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void NumericTextBox_KeyPress(object a, KeyPressEventArgs b)
	    {
		    // Shared key filter, which the designer wires only to TextBox controls.
		    TextBox textBox = a as TextBox;

		    switch (b.KeyChar)
		    {
			    // Comma and dot both become a dot. Rejection is decided from the current text
			    // before the swap, so a second separator is dropped.
			    case '.':
			    case ',':
				    b.Handled = textBox.Text.Contains(".");
				    b.KeyChar = '.';
				    break;
			    // Enter is swallowed, as in the filename box.
			    case '\r':
				    b.Handled = true;
				    break;
			    // Minus is accepted only into an empty box, so it can only lead the number.
			    case '-':
				    b.Handled = textBox.Text.Length > 0;
				    break;
			    default:
				    // Digits and control keys such as Backspace pass, and everything else is
				    // rejected.
				    b.Handled = !(char.IsDigit(b.KeyChar) || char.IsControl(b.KeyChar));
				    break;
		    }
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void OnPerfectFitVersionChanged(object a, EventArgs b)
	    {
		    UpdateFootInsertControls();
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void UpdateFootInsertControls()
	    {
		    // Does nothing while the form is hidden. The next version or preset change updates the
		    // controls.
		    if (!Visible)
		    {
			    return;
		    }

		    var footbedControls = new Control[]
		    {
			    panel_Fbck, comboBox_Fbck
		    };
		    var heelCupControls = new Control[]
		    {
			    panel_Fbcktl, checkBox_DontSpanHeelCup
		    };
		    var extraArchControls = new Control[]
		    {
			    panel_extraArch, f_extraArchHeight
		    };
		    var fullContactControls = new Control[]
		    {
			    label_Fcbk, comboBox_Fcbk
		    };

		    // Saves the version to settings, then applies these rules: the footbed choice shows
		    // only for built-in presets, the heel-cup option only for built-ins at version number
		    // 2 or lower, extra arch height only at version number 2, and the full-contact preset
		    // is enabled only at version number 3.
		    if (comboBox_Fc.SelectedIndex != -1)
		    {
			    if (comboBox_Fc.SelectedValue is E_PerfectFitVersion pfv)
			    {
				    Properties.Settings.Default.PerfectFitVersion = pfv.ToString();

				    // The enum's numeric value drives the rules below, so renumbering the enum
				    // changes which controls appear.
				    int versionNumber = (int) pfv;

				    SuspendLayout();

					var archivePreset = GetSelectedPreset()?.IsBuiltIn() == true;

					foreach (Control control in footbedControls)
					{
						control.Visible = archivePreset;
					}
                    foreach (Control control in heelCupControls)
                    {
	                    control.Visible = versionNumber <= 2 & archivePreset;
                    }
                    foreach (Control control in extraArchControls)
                    {
	                    control.Visible = versionNumber == 2;
                    }
                    foreach (Control control in fullContactControls)
                    {
                        control.Enabled = versionNumber == 3;
                    }

                    // Arch options are disabled for image input.
                    groupBoxInsoleCreator.Enabled = !IsImage();
				    ResumeLayout(true);
			    }
		    }
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void tabControl_mainTabSelect_SelectedIndexChanged(object a, EventArgs b)
	    {
	    }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitFullContactPresets()
        {
            if (fullContactWatcher == null)
            {
                // The watcher is created once. The list is then filled and the saved preset name
                // restored, falling back to the "<žádný>" entry at index 0.
                fullContactWatcher = CreateWatcher(FullContactFolder, OnFullContactFolderChanged);
            }

            UpdateFullContactPresets();

            string presetName = Properties.Settings.Default.FullContactPreset;
            if (presetName != null && comboBox_Fcbk.Items.Contains(presetName))
            {
                comboBox_Fcbk.SelectedItem = presetName;
            }
            else
            {
                comboBox_Fcbk.SelectedIndex = 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetFullContactPresetPath(string a)
	    {
		    // Maps a preset name to its file, so "Sport" becomes FullContactFolder\Sport.xml.
		    return Path.Combine(FullContactFolder, a + ".xml");
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void UpdateFullContactPresets()
        {
            var comboBox = comboBox_Fcbk;
            string folder = FullContactFolder;
            string m_FullContactExt = ".xml";
            EventHandler handler = comboBox_Fcbk_SelectedIndexChanged;

            // The selection handler is detached while the items are replaced, so clearing the list
            // does not overwrite lastFullContactPreset. It is reattached after the previous choice
            // is restored by text.
            comboBox.SelectedIndexChanged -= handler;

            comboBox.Items.Clear();
            // Placeholder at index 0. LoadFullContactPreset recognises it by its leading "<".
            comboBox.Items.Add("<žádný>");
            foreach (var file in Directory.GetFiles(folder, "*" + m_FullContactExt))
            {
                var preset = Path.GetFileNameWithoutExtension(file);
                comboBox.Items.Add(preset);
            }

            if (lastFullContactPreset != null)
            {
                // Reselects the last picked name if it still exists after the rebuild.
                comboBox.Text = lastFullContactPreset;
            }

            comboBox.SelectedIndexChanged += handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFullContactFolderChanged(object a, FileSystemEventArgs b)
        {
            UpdateFullContactPresets();
        }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void comboBox_Fcbk_SelectedIndexChanged(object a, EventArgs b)
	    {
		    // Only non-empty names are remembered, so a cleared list does not erase the last
		    // choice.
		    string text = comboBox_Fcbk.Text;
		    if (text != null && text != "")
		    {
			    lastFullContactPreset = comboBox_Fcbk.Text;
		    }
	    }

        /// <summary>
        /// Loads (if predefined) a presets from disk
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
	    public FullContactSettings LoadFullContactPreset()
	    {
		    FullContactSettings settings;
		    string text1 = comboBox_Fcbk.Text;
		    // A name starting with "<" means no preset and gives default settings. Any other name
		    // is read from its XML file, and read errors propagate. The chosen name is stored in
		    // settings either way.
		    if (text1.StartsWith("<"))
		    {
			    settings = new FullContactSettings();
			    settings.PresetName = "<žádný>";
		    }
		    else
		    {
			    settings = ReadFullContactSettings(GetFullContactPresetPath(text1));
			    settings.PresetName = text1;
		    }

		    Properties.Settings.Default.FullContactPreset = text1;
		    return settings;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private FullContactSettings ReadFullContactSettings(string a)
	    {
		    return Utils.ReadFromXmlFile<FullContactSettings>(a);
	    }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitInsolePresets()
        {
            if (insoleWatcher == null)
            {
                insoleWatcher = CreateWatcher(InsoleFolder, OnInsoleFolderChanged);
            }

            // Display and value members are set before items are added, so preset items show their
            // DisplayName.
            comboBox_Preset.ValueMember = nameof(InsolePresetItem.Id);
            comboBox_Preset.DisplayMember = nameof(InsolePresetItem.DisplayName);
            UpdateInsolePresets(true);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnInsoleFolderChanged(object a, FileSystemEventArgs b)
        {
	        // Only marks the list stale. comboBox_Preset_DropDown rebuilds it when the user next
	        // opens the list.
	        insolesDirty = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void comboBox_Preset_DropDown(object a, EventArgs b)
        {
	        // Rebuilds the list only if the folder changed since the last rebuild.
	        if (insolesDirty)
	        {
		        UpdateInsolePresets(true);
	        }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateInsolePresets(bool restoreSelection)
        {
            // Clears the stale flag first. The handler is detached and drawing paused while the
            // items are replaced.
            insolesDirty = false;
            var comboBox = comboBox_Preset;
            comboBox.SelectedIndexChanged -= comboBox_Preset_SelectedIndexChanged;
            comboBox.BeginUpdate();
            comboBox.Items.Clear();

            // Built-in archive presets appear only for non-image input, and only when MainForm
            // finds the insole archive.
            if (!IsImage() && MainForm.TryGetInsoleArchivePath(out var archivePath))
            {
	            comboBox.Items.Add(InsolePresetItem.CreateBuiltIn("BuiltIn1"));
	            comboBox.Items.Add(InsolePresetItem.CreateBuiltIn("BuiltIn2"));
	            comboBox.Items.Add(InsolePresetItem.CreateBuiltIn("BuiltIn3"));
	            comboBox.Items.Add(InsolePresetItem.CreateBuiltIn("BuiltIn4"));
            }

	        var files = new List<string>();
	        // Recursive scan. STL files count only when they have a sibling .json or .xml aux
	        // file, and CMOA archives always count.
	        foreach (var fileName in Directory.EnumerateFiles(InsoleFolder, "*", SearchOption.AllDirectories))
	        {
		        var ext = Path.GetExtension(fileName).ToLower();
		        if (FileTypes.STL.Extensions.Contains(ext))
		        {
			        if (File.Exists(Path.ChangeExtension(fileName, ".json"))
	                    || File.Exists(Path.ChangeExtension(fileName, ".xml")))
	                {
		                files.Add(fileName);
	                }
		        }
		        else if (FileTypes.CMOA.Extensions.Contains(ext))
		        {
			        files.Add(fileName);
		        }
	        }

	        foreach (var file in files)
	        {
		        // Every aux file is read on each rebuild. For image input, only presets whose aux
		        // data allows shoe-size scaling are offered.
		        var item = InsolePresetItem.CreateFromFile(file);
		        var supportsShoeSize = item.TryLoadAuxData(out var auxData) && auxData.InsolePresetOptions.HasShoeSize;
		        if (IsImage())
		        {
			        if (supportsShoeSize)
			        {
				        comboBox.Items.Add(item);
			        }
		        }
		        else
		        {
			        comboBox.Items.Add(item);
		        }
	        }

	        comboBox.EndUpdate();
	        comboBox.SelectedIndexChanged += comboBox_Preset_SelectedIndexChanged;

	        // Restores the saved Id, or else selects the first item. Math.Min(0, Count - 1) gives
	        // 0 for 5 items and -1, no selection, for an empty list. The flag stops the handler
	        // from applying preset defaults during this restore.
	        if (restoreSelection)
	        {
		        restoringInsolePreset = true;
		        string presetId = Properties.Settings.Default.InsolePreset;
		        var index = comboBox.Items.Cast<InsolePresetItem>().FindZeroBasedIndex(item => item.Id == presetId);
		        comboBox.SelectedIndex = index != -1 ? index : Math.Min(0, comboBox.Items.Count - 1);
		        restoringInsolePreset = false;
	        }
        }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void comboBox_Preset_SelectedIndexChanged(object a, EventArgs b)
	    {
            // Persists the Id, refreshes the foot-insert controls and caches the preset's aux
            // data, which is null for built-ins or when none loads. It then reshapes the scaling
            // controls, applying preset defaults only for user choices.
            var preset = GetSelectedPreset();
            if (preset != null)
            {
                Properties.Settings.Default.InsolePreset = preset.Id;
                
                UpdateFootInsertControls();

                preset.TryLoadAuxData(out var auxData);
                InsolePresetAuxData = auxData;
                
                UpdateLengthScalingControls(!restoringInsolePreset);
            }
        }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void UpdateLengthScalingControls(bool applyPresetDefaults)
	    {
		    // Missing aux data or options fall back to default options.
		    var insoleOptions = InsolePresetAuxData?.InsolePresetOptions ?? new InsolePreset.InsolePresetOptions();
		    
		    tableLayoutPanel10.SuspendDrawing();
		    tableLayoutPanel10.SuspendLayout();

		    var fromImage = radioButton_FromImage.Checked;

		    // Shoe-size scaling is possible when the preset supports it or the scale comes from an
		    // image. Metatarsal scaling needs a metatarsal preset and no image scaling.
		    var calcFromShoeSize = insoleOptions.HasShoeSize | fromImage;
		    var calcFromMetatarsalLocation = insoleOptions.LengthScaling ==
		                                     InsolePreset.LengthScalingMode.MetatarsalLocation;

			var supportsMetatarsalCalc = !fromImage & calcFromMetatarsalLocation;
		    // Every child is first made enabled and visible, and the specific Enabled flags are
		    // set further down.
		    foreach (var control in tableLayoutPanel10.Controls.OfType<Control>())
		    {
			    control.Enabled = true;
			    control.Visible = true;
		    }

		    // With defaults, the preset's preferred mode is checked and its shoe-size range
		    // applied. Without a range the limits are 0 to unlimited, and the control clamps its
		    // Value into the new limits.
		    if (applyPresetDefaults)
		    {
			    if (insoleOptions.LengthScaling == InsolePreset.LengthScalingMode.ShoeSize | fromImage)
			    {
				    radioButton_ShoeSize.Checked = true;
			    }
			    else if (insoleOptions.LengthScaling == InsolePreset.LengthScalingMode.MetatarsalLocation)
			    {
				    radioButton_LengthScalingManual.Checked = true;
			    }

			    if (insoleOptions.HasShoeSizeRange)
			    {
				    numericUpDown_ShoeSize.Maximum = (decimal) insoleOptions.ShoeSizeMax;
				    numericUpDown_ShoeSize.Minimum = (decimal) insoleOptions.ShoeSizeMin;
			    }
			    else
			    {
				    numericUpDown_ShoeSize.Maximum = decimal.MaxValue;
				    numericUpDown_ShoeSize.Minimum = 0;
			    }
		    }
		    else if (!supportsMetatarsalCalc && radioButton_LengthScalingManual.Checked)
	        {
		        // Without defaults, a checked option that has just become unsupported is swapped.
		        // For example, turning From image on while manual scaling is checked moves to shoe
		        // size.
		        radioButton_ShoeSize.Checked = true;
	        }
	        else if (!calcFromShoeSize && radioButton_ShoeSize.Checked)
	        {
		        radioButton_LengthScalingManual.Checked = true;
	        }

		    // These flags are set after the radio changes, so the enabled state matches the final
		    // choice.
		    radioButton_LengthScalingManual.Enabled = supportsMetatarsalCalc;
		    radioButton_ShoeSize.Enabled = calcFromShoeSize;
		    numericUpDown_ShoeSize.Enabled = calcFromShoeSize;
		    radioButton_MetatarsalManualLocation.Enabled = calcFromMetatarsalLocation;
		    numericNohaUmisteniMetatarzalu.Enabled = calcFromMetatarsalLocation;

		    tableLayoutPanel10.ResumeLayout(true);
		    tableLayoutPanel10.ResumeDrawing();
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private FileSystemWatcher CreateWatcher(
		    string folder, FileSystemEventHandler changedEventHandler)
	    {
		    // The folder is created first because the watcher constructor rejects a missing
		    // directory.
		    Directory.CreateDirectory(folder);
		    // SynchronizingObject marshals the events to this form's thread. Only name changes and
		    // writes are watched.
		    var fsw = new FileSystemWatcher(folder)
		    {
			    NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite,
			    SynchronizingObject = this,
			    EnableRaisingEvents = true
		    };
		    // All four events go to one handler. Renamed arguments derive from
		    // FileSystemEventArgs, so they fit its signature.
		    fsw.Changed += (a, b) => changedEventHandler(a, b);
		    fsw.Created += (a, b) => changedEventHandler(a, b);
		    fsw.Deleted += (a, b) => changedEventHandler(a, b);
		    fsw.Renamed += (a, b) => changedEventHandler(a, b);

		    return fsw;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public (bool retriangulate, double factor) GetRetriangulate()
	    {
		    // Unchecked gives (false, 1.0). Checked parses the factor text and falls back to 1.0
		    // on any parse error.
		    if (checkBoxRetri.Checked)
		    {
			    double factor;
			    try
			    {
				    factor = Utils.ParseInvariant(RetriangulateFactor.Text);
			    }
			    catch
			    {
				    factor = 1.0;
			    }
                return (true, factor);
            }
            else
            {
	            return (false, 1.0);
            }
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void checkBoxRetri_CheckedChanged(object a, EventArgs b)
	    {
		    // The label and the factor box follow the check box.
		    labelRetriFactor.Enabled =
			    RetriangulateFactor.Enabled =
				    checkBoxRetri.Checked;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void radioButton_MetatarsalManualLocation_CheckedChanged(object a, EventArgs b)
	    {
		    numericNohaUmisteniMetatarzalu.Enabled = radioButton_MetatarsalManualLocation.Checked;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void radioButton_ShoeSize_CheckedChanged(object a, EventArgs b)
	    {
		    numericUpDown_ShoeSize.Enabled = radioButton_ShoeSize.Checked;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private void radioButton_FromImage_CheckedChanged(object a, EventArgs b)
	    {
		    // Runs on both check and uncheck. Defaults are not reapplied; only unsupported choices
		    // are swapped.
		    UpdateLengthScalingControls(false);
	    }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns the tooltip.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Combo item for one insole preset: either a built-in archive entry stored by name, or a
        /// file under InsoleFolder. DisplayName and Id are fixed at construction, and settings
        /// store the Id to restore the selection.
        /// </summary>
        private class InsolePresetItem
        {
            private bool isBuiltIn;
            private string filePath;

            public string DisplayName { get; set; }

            public string Id { get; set; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool IsBuiltIn()
            {
                return isBuiltIn;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetBuiltIn(bool value)
            {
                isBuiltIn = value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetFilePath()
            {
                return filePath;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetFilePath(string value)
            {
                filePath = value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private InsolePresetItem(string path, bool builtIn)
            {
                SetBuiltIn(builtIn);
                SetFilePath(path);
                if (builtIn)
                {
                    // Built-ins show a localized name when the resources have one and the raw name
                    // otherwise. Their Id gets a "*" prefix, as in "*BuiltIn1".
                    string localizedName = SharedResources.ResourceManager.GetString("InsolePresetBuiltIn_" + path);
                    DisplayName = "[Archive] " + (localizedName ?? path);
                    Id = "*" + path;
                    return;
                }
                DisplayName = Path.GetFileNameWithoutExtension(path);
                // A file Id is the path relative to InsoleFolder, with +1 dropping the separator,
                // so InsoleFolder\sub\a.stl gives "sub\a.stl". The path must lie under
                // InsoleFolder.
                Id = path.Substring(InsoleFolder.Length + 1);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static InsolePresetItem CreateBuiltIn(string name)
            {
                return new InsolePresetItem(name, true);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static InsolePresetItem CreateFromFile(string path)
            {
                return new InsolePresetItem(path, false);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool TryLoadAuxData(out InsoleAuxData auxData)
            {
                // Returns true only with non-null aux data, whose options are then never null.
                auxData = null;
                if (TryGetAuxFilePath(out string auxPath))
                {
                    string ext = Path.GetExtension(auxPath).ToLower();
                    if (ext == ".json")
                    {
                        // JSON errors here are not caught and reach the caller.
                        auxData = InsoleAuxData.FromJsonFile(auxPath);
                    }
                    else if (ext == ".xml")
                    {
                        try
                        {
                            // XML aux is read as metrics and wrapped as insole data. Any failure
                            // leaves auxData null.
                            AuxMetrics metrics = Utils.ReadFromXmlFile<AuxMetrics>(auxPath);
                            auxData = new InsoleAuxData();
                            auxData.FileKind = FileKind.Insole;
                            auxData.Metrics = metrics;
                        }
                        catch
                        {
                            auxData = null;
                        }
                    }
                    else if (FileTypes.CMOA.Extensions.Contains(ext))
                    {
                        // The single .json entry of an archive is extracted into a fixed temp
                        // folder, which is emptied first and deleted in finally even when
                        // extraction or parsing throws. Those exceptions still reach the caller.
                        string tempDir = Path.Combine(Path.GetTempPath(), "InsolePresetExtract");
                        try
                        {
                            MainForm.CreateAndEmptyDir(tempDir);
                            string entryName = "";
                            using (ZipFile zip = ZipFile.Read(GetFilePath()))
                            {
                                zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                                // The archive password comes from a shared constant and is set
                                // before any entry is extracted.
                                zip.Password = ArchiveCredentials.TextConstants.PrimaryText;
                                zip.StatusMessageTextWriter = Console.Out;
                                // Single throws unless exactly one entry name ends with ".json".
                                ZipEntry entry = zip.Entries.Single(e => e.FileName.EndsWith(".json"));
                                entryName = entry.FileName;
                                entry.Extract(tempDir);
                            }
                            auxData = InsoleAuxData.FromJsonFile(Path.Combine(tempDir, entryName));
                        }
                        finally
                        {
                            MainForm.DeleteDir(tempDir);
                        }
                    }

                    if (auxData != null)
                    {
                        // Missing options are replaced with defaults so callers can read them
                        // without a null check.
                        if (auxData.InsolePresetOptions == null)
                        {
                            auxData.InsolePresetOptions = new InsolePreset.InsolePresetOptions();
                        }
                        return true;
                    }
                }
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool TryGetAuxFilePath(out string auxPath)
            {
                auxPath = null;
                // Built-ins have no aux file here, and a CMOA archive is its own aux source.
                // Otherwise a sibling .json is preferred over .xml, so "sub\a.stl" maps to
                // "sub\a.json".
                if (IsBuiltIn())
                {
                    return false;
                }

                string basePath = Path.ChangeExtension(GetFilePath(), null);
                string ext = Path.GetExtension(GetFilePath()).ToLower();
                if (FileTypes.CMOA.Extensions.Contains(ext))
                {
                    auxPath = GetFilePath();
                    return true;
                }

                foreach (string auxExt in new[] { ".json", ".xml" })
                {
                    string candidate = basePath + auxExt;
                    if (File.Exists(basePath + auxExt))
                    {
                        auxPath = candidate;
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Designer layout. It builds the controls, applies localized resources and wires the event
        /// handlers. comboBox_Preset starts with four resource strings that UpdateInsolePresets
        /// replaces. Automatic units, manual length scaling, standard arch and the aux-save box
        /// start checked, the filename box is read-only, and the 5000 ms tooltip delay is
        /// overridden in the constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FileOpenForm));
            devDept.Eyeshot.CancelToolBarButton cancelToolBarButton1 = new devDept.Eyeshot.CancelToolBarButton("Cancel", devDept.Eyeshot.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.ProgressBar progressBar1 = new devDept.Eyeshot.ProgressBar(devDept.Eyeshot.ProgressBar.styleType.Circular, 0, "Idle", Color.Black, Color.Transparent, Color.Green, 1D, true, cancelToolBarButton1, false);
            devDept.Eyeshot.DisplayModeSettingsRendered displayModeSettingsRendered1 = new devDept.Eyeshot.DisplayModeSettingsRendered(true, devDept.Eyeshot.edgeColorMethodType.SingleColor, Color.Black, 1F, 2F, devDept.Eyeshot.silhouettesDrawingType.LastFrame, false, devDept.Graphics.shadowType.Realistic, null, false, false, 0.3F, devDept.Graphics.realisticShadowQualityType.High);
            devDept.Eyeshot.ShortcutKeysSettings shortcutKeysSettings1 = new devDept.Eyeshot.ShortcutKeysSettings(Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.Escape, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None, Keys.None);
            devDept.Graphics.BackgroundSettings backgroundSettings1 = new devDept.Graphics.BackgroundSettings(devDept.Graphics.backgroundStyleType.LinearGradient, SystemColors.Window, Color.DodgerBlue, SystemColors.ControlLight, 0.75D, null, devDept.Graphics.colorThemeType.Auto, 0.3D);
            devDept.Eyeshot.Camera camera1 = new devDept.Eyeshot.Camera(new Point3D(0D, 0D, 50D), 600D, new Quaternion(0.08682408883346517D, 0.15038373318043533D, 0.492403876506104D, 0.8528685319524434D), devDept.Graphics.projectionType.Perspective, 50D, 1.4499999783082953D, false, 0.001D);
            devDept.Eyeshot.HomeToolBarButton homeToolBarButton1 = new devDept.Eyeshot.HomeToolBarButton("Home", devDept.Eyeshot.ToolBarButton.styleType.PushButton, true, true);
            devDept.Eyeshot.MagnifyingGlassToolBarButton magnifyingGlassToolBarButton1 = new devDept.Eyeshot.MagnifyingGlassToolBarButton("Magnifying Glass", devDept.Eyeshot.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.ZoomWindowToolBarButton zoomWindowToolBarButton1 = new devDept.Eyeshot.ZoomWindowToolBarButton("Zoom Window", devDept.Eyeshot.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.ZoomToolBarButton zoomToolBarButton1 = new devDept.Eyeshot.ZoomToolBarButton("Zoom", devDept.Eyeshot.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.PanToolBarButton panToolBarButton1 = new devDept.Eyeshot.PanToolBarButton("Pan", devDept.Eyeshot.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.RotateToolBarButton rotateToolBarButton1 = new devDept.Eyeshot.RotateToolBarButton("Rotate", devDept.Eyeshot.ToolBarButton.styleType.ToggleButton, true, true);
            devDept.Eyeshot.ZoomFitToolBarButton zoomFitToolBarButton1 = new devDept.Eyeshot.ZoomFitToolBarButton("Zoom Fit", devDept.Eyeshot.ToolBarButton.styleType.PushButton, true, true);
            devDept.Eyeshot.ToolBar toolBar1 = new devDept.Eyeshot.ToolBar(devDept.Eyeshot.ToolBar.positionType.HorizontalTopCenter, false, new devDept.Eyeshot.ToolBarButton[] { homeToolBarButton1, magnifyingGlassToolBarButton1, zoomWindowToolBarButton1, zoomToolBarButton1, panToolBarButton1, rotateToolBarButton1, zoomFitToolBarButton1 });
            devDept.Eyeshot.Grid grid1 = new devDept.Eyeshot.Grid(new Point3D(-100D, -100D, 0D), new Point3D(100D, 100D, 0D), 5D, new Plane(new Point3D(0D, 0D, 0D), new Vector3D(0D, 0D, 1D)), Color.FromArgb(127, 128, 128, 128), Color.FromArgb(127, 32, 32, 32), Color.FromArgb(127, 32, 32, 32), false, false, false, false, 10, 100, 5, Color.FromArgb(127, 90, 90, 90), Color.Transparent, false);
            devDept.Eyeshot.RotateSettings rotateSettings1 = new devDept.Eyeshot.RotateSettings(new devDept.Eyeshot.MouseButton(devDept.Eyeshot.mouseButtonsZPR.Middle, devDept.Eyeshot.modifierKeys.None), 10D, true, 1D, devDept.Eyeshot.rotationType.Trackball, devDept.Eyeshot.rotationCenterType.ViewportCenter, new Point3D(0D, 0D, 0D), false);
            devDept.Eyeshot.ZoomSettings zoomSettings1 = new devDept.Eyeshot.ZoomSettings(new devDept.Eyeshot.MouseButton(devDept.Eyeshot.mouseButtonsZPR.Middle, devDept.Eyeshot.modifierKeys.Shift), 25, true, devDept.Eyeshot.zoomStyleType.AtCursorLocation, false, 1D, Color.Empty, devDept.Eyeshot.Camera.perspectiveFitType.Accurate, false, 10, true);
            devDept.Eyeshot.PanSettings panSettings1 = new devDept.Eyeshot.PanSettings(new devDept.Eyeshot.MouseButton(devDept.Eyeshot.mouseButtonsZPR.Middle, devDept.Eyeshot.modifierKeys.Ctrl), 25, false);
            devDept.Eyeshot.NavigationSettings navigationSettings1 = new devDept.Eyeshot.NavigationSettings(devDept.Eyeshot.Camera.navigationType.Examine, new devDept.Eyeshot.MouseButton(devDept.Eyeshot.mouseButtonsZPR.Left, devDept.Eyeshot.modifierKeys.None), new Point3D(-1000D, -1000D, -1000D), new Point3D(1000D, 1000D, 1000D), 8D, 50D, 50D);
            devDept.Eyeshot.Viewport.SavedViewsManager savedViewsManager1 = new devDept.Eyeshot.Viewport.SavedViewsManager(8);
            devDept.Eyeshot.Viewport viewport1 = new devDept.Eyeshot.Viewport(new Point(0, 0), new Size(244, 145), backgroundSettings1, camera1, new devDept.Eyeshot.ToolBar[] { toolBar1 }, devDept.Eyeshot.displayType.Rendered, true, false, false, false, new devDept.Eyeshot.Grid[] { grid1 }, false, rotateSettings1, zoomSettings1, panSettings1, navigationSettings1, savedViewsManager1, devDept.Eyeshot.viewType.Trimetric);
            devDept.Eyeshot.CoordinateSystemIcon coordinateSystemIcon1 = new devDept.Eyeshot.CoordinateSystemIcon(Color.Black, Color.FromArgb(80, 80, 80), Color.FromArgb(80, 80, 80), Color.OrangeRed, "Origin", "X", "Y", "Z", false, devDept.Eyeshot.coordinateSystemPositionType.BottomLeft, 37, false);
            devDept.Eyeshot.OriginSymbol originSymbol1 = new devDept.Eyeshot.OriginSymbol(10, devDept.Eyeshot.originSymbolStyleType.Ball, Color.Black, Color.Red, Color.Green, Color.Blue, "Origin", "X", "Y", "Z", false, null, false);
            devDept.Eyeshot.ViewCubeIcon viewCubeIcon1 = new devDept.Eyeshot.ViewCubeIcon(devDept.Eyeshot.coordinateSystemPositionType.TopRight, false, Color.FromArgb(255, 20, 147), true, "FRONT", "BACK", "LEFT", "RIGHT", "TOP", "BOTTOM", Color.FromArgb(240, 77, 77, 77), Color.FromArgb(240, 77, 77, 77), Color.FromArgb(240, 77, 77, 77), Color.FromArgb(240, 77, 77, 77), Color.FromArgb(240, 77, 77, 77), Color.FromArgb(240, 77, 77, 77), 'S', 'N', 'W', 'E', true, Color.White, Color.Black, 120, true, true, null, null, null, null, null, null, false);
            splitContainer1 = new SplitContainer();
            tableLayoutPanel_Settings = new TableLayoutPanel();
            groupBoxInsoleCreator = new BetterGroupBox();
            flowLayoutPanel_Arch = new FlowLayoutPanel();
            radioButton_StandardArch = new RadioButton();
            radioButton_CustomArch = new RadioButton();
            groupBox_Presets = new BetterGroupBox();
            tableLayoutPanel_Presets = new TableLayoutPanel();
            label_Preset = new Label();
            label_Fcbk = new Label();
            label_Fc = new Label();
            comboBox_Fcbk = new ComboBox();
            comboBox_Fc = new ComboBox();
            comboBox_Preset = new ComboBox();
            groupBox_FootInsert = new BetterGroupBox();
            panel_Fbck = new Panel();
            comboBox_Fbck = new ComboBox();
            label_Fbck = new Label();
            panel_extraArch = new Panel();
            label_extraArchHeight = new Label();
            f_extraArchHeight = new TextBox();
            panel_Fbcktl = new Panel();
            checkBox_DontSpanHeelCup = new CheckBox();
            groupBox_LengthScaling = new BetterGroupBox();
            tableLayoutPanel10 = new TableLayoutPanel();
            numericNohaUmisteniMetatarzalu = new BetterNumericUpDown();
            radioButton_MetatarsalManualLocation = new RadioButton();
            radioButton_ShoeSize = new RadioButton();
            radioButton_LengthScalingManual = new RadioButton();
            numericUpDown_ShoeSize = new BetterNumericUpDown();
            modifierPicker1 = new QuaviRio.UserControls.ModifierPicker();
            SuccButton = new Button();
            button_Browse = new Button();
            textBox_Filename = new TextBox();
            tabControl_mainTabSelect = new TabControl();
            tabPage2 = new TabPage();
            tabPage3 = new TabPage();
            panel_Insole = new Panel();
            label_Ufc = new Label();
            label_UfcCaption = new Label();
            checkBox_SaveCIM = new CheckBox();
            ClearButton = new Button();
            toolTip = new ToolTip(components);
            checkBoxRetri = new CheckBox();
            labelRetriFactor = new Label();
            radioButton_FromImage = new RadioButton();
            viewportLayout1 = new devDept.Eyeshot.ViewportLayout();
            tableLayoutPanel_Aux = new TableLayoutPanel();
            tableLayoutPanel_Bottom = new TableLayoutPanel();
            groupBox1 = new BetterGroupBox();
            flowLayoutPanel_Units = new FlowLayoutPanel();
            radioButton_Automatic = new RadioButton();
            radioButton_CM = new RadioButton();
            radioButton_MM = new RadioButton();
            radioButton_Inch = new RadioButton();
            radioButton_M = new RadioButton();
            groupBox_FootSide = new BetterGroupBox();
            radioButton_Left = new RadioButton();
            radioButton_Right = new RadioButton();
            panel_Aux = new Panel();
            groupBox_Retri = new BetterGroupBox();
            panel_Retri = new Panel();
            RetriangulateFactor = new TextBox();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            tableLayoutPanel_Settings.SuspendLayout();
            groupBoxInsoleCreator.SuspendLayout();
            flowLayoutPanel_Arch.SuspendLayout();
            groupBox_Presets.SuspendLayout();
            tableLayoutPanel_Presets.SuspendLayout();
            groupBox_FootInsert.SuspendLayout();
            panel_Fbck.SuspendLayout();
            panel_extraArch.SuspendLayout();
            panel_Fbcktl.SuspendLayout();
            groupBox_LengthScaling.SuspendLayout();
            tableLayoutPanel10.SuspendLayout();
            ((ISupportInitialize)numericNohaUmisteniMetatarzalu).BeginInit();
            ((ISupportInitialize)numericUpDown_ShoeSize).BeginInit();
            tabControl_mainTabSelect.SuspendLayout();
            tabPage2.SuspendLayout();
            tabPage3.SuspendLayout();
            ((ISupportInitialize)viewportLayout1).BeginInit();
            tableLayoutPanel_Aux.SuspendLayout();
            tableLayoutPanel_Bottom.SuspendLayout();
            groupBox1.SuspendLayout();
            flowLayoutPanel_Units.SuspendLayout();
            groupBox_FootSide.SuspendLayout();
            panel_Aux.SuspendLayout();
            groupBox_Retri.SuspendLayout();
            panel_Retri.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(splitContainer1, "splitContainer1");
            splitContainer1.FixedPanel = FixedPanel.Panel1;
            splitContainer1.Name = "splitContainer1";
            resources.ApplyResources(splitContainer1.Panel1, "splitContainer1.Panel1");
            splitContainer1.Panel1.Controls.Add(tableLayoutPanel_Settings);
            splitContainer1.Panel2.Controls.Add(modifierPicker1);
            // 
            // tableLayoutPanel_Settings
            // 
            resources.ApplyResources(tableLayoutPanel_Settings, "tableLayoutPanel_Settings");
            tableLayoutPanel_Settings.Controls.Add(groupBoxInsoleCreator, 0, 1);
            tableLayoutPanel_Settings.Controls.Add(groupBox_Presets, 0, 0);
            tableLayoutPanel_Settings.Controls.Add(groupBox_FootInsert, 0, 3);
            tableLayoutPanel_Settings.Controls.Add(groupBox_LengthScaling, 0, 2);
            tableLayoutPanel_Settings.Name = "tableLayoutPanel_Settings";
            // 
            // groupBoxInsoleCreator
            // 
            resources.ApplyResources(groupBoxInsoleCreator, "groupBoxInsoleCreator");
            groupBoxInsoleCreator.Controls.Add(flowLayoutPanel_Arch);
            groupBoxInsoleCreator.Name = "groupBoxInsoleCreator";
            groupBoxInsoleCreator.TabStop = false;
            // 
            // flowLayoutPanel_Arch
            // 
            resources.ApplyResources(flowLayoutPanel_Arch, "flowLayoutPanel_Arch");
            flowLayoutPanel_Arch.Controls.Add(radioButton_StandardArch);
            flowLayoutPanel_Arch.Controls.Add(radioButton_CustomArch);
            flowLayoutPanel_Arch.Name = "flowLayoutPanel_Arch";
            // 
            // radioButton_StandardArch
            // 
            resources.ApplyResources(radioButton_StandardArch, "radioButton_StandardArch");
            radioButton_StandardArch.Checked = true;
            radioButton_StandardArch.Name = "radioButton_StandardArch";
            radioButton_StandardArch.TabStop = true;
            radioButton_StandardArch.UseVisualStyleBackColor = true;
            // 
            // radioButton_CustomArch
            // 
            resources.ApplyResources(radioButton_CustomArch, "radioButton_CustomArch");
            radioButton_CustomArch.Name = "radioButton_CustomArch";
            radioButton_CustomArch.UseVisualStyleBackColor = true;
            // 
            // groupBox_Presets
            // 
            resources.ApplyResources(groupBox_Presets, "groupBox_Presets");
            groupBox_Presets.Controls.Add(tableLayoutPanel_Presets);
            groupBox_Presets.Name = "groupBox_Presets";
            groupBox_Presets.TabStop = false;
            // 
            // tableLayoutPanel_Presets
            // 
            resources.ApplyResources(tableLayoutPanel_Presets, "tableLayoutPanel_Presets");
            tableLayoutPanel_Presets.Controls.Add(label_Preset, 0, 1);
            tableLayoutPanel_Presets.Controls.Add(label_Fcbk, 0, 2);
            tableLayoutPanel_Presets.Controls.Add(label_Fc, 0, 0);
            tableLayoutPanel_Presets.Controls.Add(comboBox_Fcbk, 1, 2);
            tableLayoutPanel_Presets.Controls.Add(comboBox_Fc, 1, 0);
            tableLayoutPanel_Presets.Controls.Add(comboBox_Preset, 1, 1);
            tableLayoutPanel_Presets.Name = "tableLayoutPanel_Presets";
            // 
            // label_Preset
            // 
            resources.ApplyResources(label_Preset, "label_Preset");
            label_Preset.Name = "label_Preset";
            // 
            // label_Fcbk
            // 
            resources.ApplyResources(label_Fcbk, "label_Fcbk");
            label_Fcbk.Name = "label_Fcbk";
            // 
            // label_Fc
            // 
            resources.ApplyResources(label_Fc, "label_Fc");
            label_Fc.Name = "label_Fc";
            // 
            // comboBox_Fcbk
            // 
            resources.ApplyResources(comboBox_Fcbk, "comboBox_Fcbk");
            comboBox_Fcbk.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox_Fcbk.FormattingEnabled = true;
            comboBox_Fcbk.Name = "comboBox_Fcbk";
            // 
            // comboBox_Fc
            // 
            resources.ApplyResources(comboBox_Fc, "comboBox_Fc");
            comboBox_Fc.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox_Fc.FormattingEnabled = true;
            comboBox_Fc.Name = "comboBox_Fc";
            // 
            // comboBox_Preset
            // 
            resources.ApplyResources(comboBox_Preset, "comboBox_Preset");
            comboBox_Preset.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox_Preset.FormattingEnabled = true;
            comboBox_Preset.Items.AddRange(new object[] {
                resources.GetString("comboBox_Preset.Items"),
                resources.GetString("comboBox_Preset.Items1"),
                resources.GetString("comboBox_Preset.Items2"),
                resources.GetString("comboBox_Preset.Items3")});
            comboBox_Preset.Name = "comboBox_Preset";
            comboBox_Preset.DropDown += comboBox_Preset_DropDown;
            comboBox_Preset.SelectedIndexChanged += comboBox_Preset_SelectedIndexChanged;
            // 
            // groupBox_FootInsert
            // 
            groupBox_FootInsert.Controls.Add(panel_Fbck);
            groupBox_FootInsert.Controls.Add(panel_extraArch);
            groupBox_FootInsert.Controls.Add(panel_Fbcktl);
            resources.ApplyResources(groupBox_FootInsert, "groupBox_FootInsert");
            groupBox_FootInsert.Name = "groupBox_FootInsert";
            groupBox_FootInsert.TabStop = false;
            // 
            // panel_Fbck
            // 
            resources.ApplyResources(panel_Fbck, "panel_Fbck");
            panel_Fbck.Controls.Add(comboBox_Fbck);
            panel_Fbck.Controls.Add(label_Fbck);
            panel_Fbck.Name = "panel_Fbck";
            // 
            // comboBox_Fbck
            // 
            resources.ApplyResources(comboBox_Fbck, "comboBox_Fbck");
            comboBox_Fbck.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox_Fbck.FormattingEnabled = true;
            comboBox_Fbck.Items.AddRange(new object[] {
                resources.GetString("comboBox_Fbck.Items"),
                resources.GetString("comboBox_Fbck.Items1"),
                resources.GetString("comboBox_Fbck.Items2"),
                resources.GetString("comboBox_Fbck.Items3")});
            comboBox_Fbck.Name = "comboBox_Fbck";
            // 
            // label_Fbck
            // 
            resources.ApplyResources(label_Fbck, "label_Fbck");
            label_Fbck.Name = "label_Fbck";
            // 
            // panel_extraArch
            // 
            resources.ApplyResources(panel_extraArch, "panel_extraArch");
            panel_extraArch.Controls.Add(label_extraArchHeight);
            panel_extraArch.Controls.Add(f_extraArchHeight);
            panel_extraArch.Name = "panel_extraArch";
            // 
            // label_extraArchHeight
            // 
            resources.ApplyResources(label_extraArchHeight, "label_extraArchHeight");
            label_extraArchHeight.Name = "label_extraArchHeight";
            // 
            // f_extraArchHeight
            // 
            resources.ApplyResources(f_extraArchHeight, "f_extraArchHeight");
            f_extraArchHeight.Name = "f_extraArchHeight";
            f_extraArchHeight.KeyPress += NumericTextBox_KeyPress;
            // 
            // panel_Fbcktl
            // 
            resources.ApplyResources(panel_Fbcktl, "panel_Fbcktl");
            panel_Fbcktl.Controls.Add(checkBox_DontSpanHeelCup);
            panel_Fbcktl.Name = "panel_Fbcktl";
            // 
            // checkBox_DontSpanHeelCup
            // 
            resources.ApplyResources(checkBox_DontSpanHeelCup, "checkBox_DontSpanHeelCup");
            checkBox_DontSpanHeelCup.Name = "checkBox_DontSpanHeelCup";
            checkBox_DontSpanHeelCup.UseMnemonic = false;
            checkBox_DontSpanHeelCup.UseVisualStyleBackColor = true;
            // 
            // groupBox_LengthScaling
            // 
            resources.ApplyResources(groupBox_LengthScaling, "groupBox_LengthScaling");
            groupBox_LengthScaling.Controls.Add(tableLayoutPanel10);
            groupBox_LengthScaling.Name = "groupBox_LengthScaling";
            groupBox_LengthScaling.TabStop = false;
            // 
            // tableLayoutPanel10
            // 
            resources.ApplyResources(tableLayoutPanel10, "tableLayoutPanel10");
            tableLayoutPanel10.Controls.Add(numericNohaUmisteniMetatarzalu, 1, 2);
            tableLayoutPanel10.Controls.Add(radioButton_MetatarsalManualLocation, 0, 2);
            tableLayoutPanel10.Controls.Add(radioButton_ShoeSize, 0, 1);
            tableLayoutPanel10.Controls.Add(radioButton_LengthScalingManual, 0, 0);
            tableLayoutPanel10.Controls.Add(numericUpDown_ShoeSize, 1, 1);
            tableLayoutPanel10.Name = "tableLayoutPanel10";
            // 
            // numericNohaUmisteniMetatarzalu
            // 
            resources.ApplyResources(numericNohaUmisteniMetatarzalu, "numericNohaUmisteniMetatarzalu");
            numericNohaUmisteniMetatarzalu.Name = "numericNohaUmisteniMetatarzalu";
            // 
            // radioButton_MetatarsalManualLocation
            // 
            resources.ApplyResources(radioButton_MetatarsalManualLocation, "radioButton_MetatarsalManualLocation");
            radioButton_MetatarsalManualLocation.Name = "radioButton_MetatarsalManualLocation";
            radioButton_MetatarsalManualLocation.UseVisualStyleBackColor = true;
            radioButton_MetatarsalManualLocation.CheckedChanged += radioButton_MetatarsalManualLocation_CheckedChanged;
            // 
            // radioButton_ShoeSize
            // 
            resources.ApplyResources(radioButton_ShoeSize, "radioButton_ShoeSize");
            radioButton_ShoeSize.Name = "radioButton_ShoeSize";
            radioButton_ShoeSize.UseVisualStyleBackColor = true;
            radioButton_ShoeSize.CheckedChanged += radioButton_ShoeSize_CheckedChanged;
            // 
            // radioButton_LengthScalingManual
            // 
            resources.ApplyResources(radioButton_LengthScalingManual, "radioButton_LengthScalingManual");
            radioButton_LengthScalingManual.Checked = true;
            radioButton_LengthScalingManual.Name = "radioButton_LengthScalingManual";
            radioButton_LengthScalingManual.TabStop = true;
            radioButton_LengthScalingManual.UseVisualStyleBackColor = true;
            // 
            // numericUpDown_ShoeSize
            // 
            resources.ApplyResources(numericUpDown_ShoeSize, "numericUpDown_ShoeSize");
            numericUpDown_ShoeSize.Name = "numericUpDown_ShoeSize";
            // 
            // modifierPicker1
            // 
            resources.ApplyResources(modifierPicker1, "modifierPicker1");
            modifierPicker1.Name = "modifierPicker1";
            // 
            // SuccButton
            // 
            resources.ApplyResources(SuccButton, "SuccButton");
            SuccButton.Name = "SuccButton";
            SuccButton.UseVisualStyleBackColor = true;
            SuccButton.Click += SuccButton_Click;
            // 
            // button_Browse
            // 
            resources.ApplyResources(button_Browse, "button_Browse");
            button_Browse.Name = "button_Browse";
            button_Browse.UseVisualStyleBackColor = true;
            button_Browse.Click += BrowseButton_Click;
            // 
            // textBox_Filename
            // 
            resources.ApplyResources(textBox_Filename, "textBox_Filename");
            textBox_Filename.Name = "textBox_Filename";
            textBox_Filename.ReadOnly = true;
            textBox_Filename.TextChanged += TextBox_Filename_TextChanged;
            textBox_Filename.KeyPress += TextBox_Filename_KeyPress;
            // 
            // tabControl_mainTabSelect
            // 
            resources.ApplyResources(tabControl_mainTabSelect, "tabControl_mainTabSelect");
            tabControl_mainTabSelect.Controls.Add(tabPage2);
            tabControl_mainTabSelect.Controls.Add(tabPage3);
            tabControl_mainTabSelect.Multiline = true;
            tabControl_mainTabSelect.Name = "tabControl_mainTabSelect";
            tabControl_mainTabSelect.SelectedIndex = 0;
            tabControl_mainTabSelect.SelectedIndexChanged += tabControl_mainTabSelect_SelectedIndexChanged;
            // 
            // tabPage2
            // 
            tabPage2.BackColor = Color.Transparent;
            tabPage2.Controls.Add(splitContainer1);
            resources.ApplyResources(tabPage2, "tabPage2");
            tabPage2.Name = "tabPage2";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // tabPage3
            // 
            tabPage3.Controls.Add(panel_Insole);
            resources.ApplyResources(tabPage3, "tabPage3");
            tabPage3.Name = "tabPage3";
            tabPage3.UseVisualStyleBackColor = true;
            // 
            // panel_Insole
            // 
            resources.ApplyResources(panel_Insole, "panel_Insole");
            panel_Insole.Name = "panel_Insole";
            // 
            // label_Ufc
            // 
            resources.ApplyResources(label_Ufc, "label_Ufc");
            label_Ufc.ForeColor = Color.Red;
            label_Ufc.Name = "label_Ufc";
            // 
            // label_UfcCaption
            // 
            resources.ApplyResources(label_UfcCaption, "label_UfcCaption");
            label_UfcCaption.Name = "label_UfcCaption";
            // 
            // checkBox_SaveCIM
            // 
            resources.ApplyResources(checkBox_SaveCIM, "checkBox_SaveCIM");
            checkBox_SaveCIM.Checked = true;
            checkBox_SaveCIM.CheckState = CheckState.Checked;
            checkBox_SaveCIM.Name = "checkBox_SaveCIM";
            checkBox_SaveCIM.UseVisualStyleBackColor = true;
            // 
            // ClearButton
            // 
            resources.ApplyResources(ClearButton, "ClearButton");
            ClearButton.Name = "ClearButton";
            ClearButton.UseVisualStyleBackColor = true;
            ClearButton.Click += ClearButton_Click;
            // 
            // toolTip
            // 
            toolTip.AutoPopDelay = 5000;
            toolTip.InitialDelay = 500;
            toolTip.ReshowDelay = 100;
            // 
            // checkBoxRetri
            // 
            resources.ApplyResources(checkBoxRetri, "checkBoxRetri");
            checkBoxRetri.Name = "checkBoxRetri";
            toolTip.SetToolTip(checkBoxRetri, resources.GetString("checkBoxRetri.ToolTip"));
            checkBoxRetri.UseVisualStyleBackColor = true;
            checkBoxRetri.CheckedChanged += checkBoxRetri_CheckedChanged;
            // 
            // labelRetriFactor
            // 
            resources.ApplyResources(labelRetriFactor, "labelRetriFactor");
            labelRetriFactor.Name = "labelRetriFactor";
            toolTip.SetToolTip(labelRetriFactor, resources.GetString("labelRetriFactor.ToolTip"));
            // 
            // radioButton_FromImage
            // 
            resources.ApplyResources(radioButton_FromImage, "radioButton_FromImage");
            radioButton_FromImage.Name = "radioButton_FromImage";
            toolTip.SetToolTip(radioButton_FromImage, resources.GetString("radioButton_FromImage.ToolTip"));
            radioButton_FromImage.UseVisualStyleBackColor = true;
            radioButton_FromImage.CheckedChanged += radioButton_FromImage_CheckedChanged;
            // 
            // viewportLayout1
            // 
            resources.ApplyResources(viewportLayout1, "viewportLayout1");
            viewportLayout1.Cursor = Cursors.Default;
            viewportLayout1.Name = "viewportLayout1";
            viewportLayout1.ProgressBar = progressBar1;
            viewportLayout1.Rendered = displayModeSettingsRendered1;
            viewportLayout1.ShortcutKeys = shortcutKeysSettings1;
            viewportLayout1.ViewportBorder = new devDept.Eyeshot.BorderSettings(SystemColors.ButtonShadow, 0, true);
            coordinateSystemIcon1.LabelFont = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            viewport1.CoordinateSystemIcon = coordinateSystemIcon1;
            viewport1.Legends = new devDept.Eyeshot.Legend[0];
            originSymbol1.LabelFont = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            viewport1.OriginSymbol = originSymbol1;
            viewCubeIcon1.Font = null;
            viewCubeIcon1.InitialRotation = new Quaternion(0D, 0D, 0D, 1D);
            viewport1.ViewCubeIcon = viewCubeIcon1;
            viewportLayout1.Viewports.Add(viewport1);
            // 
            // tableLayoutPanel_Aux
            // 
            resources.ApplyResources(tableLayoutPanel_Aux, "tableLayoutPanel_Aux");
            tableLayoutPanel_Aux.Controls.Add(label_UfcCaption, 0, 0);
            tableLayoutPanel_Aux.Controls.Add(label_Ufc, 1, 0);
            tableLayoutPanel_Aux.Name = "tableLayoutPanel_Aux";
            // 
            // tableLayoutPanel_Bottom
            // 
            resources.ApplyResources(tableLayoutPanel_Bottom, "tableLayoutPanel_Bottom");
            tableLayoutPanel_Bottom.Controls.Add(groupBox1, 0, 0);
            tableLayoutPanel_Bottom.Controls.Add(groupBox_FootSide, 1, 0);
            tableLayoutPanel_Bottom.Controls.Add(panel_Aux, 0, 1);
            tableLayoutPanel_Bottom.Name = "tableLayoutPanel_Bottom";
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(flowLayoutPanel_Units);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // flowLayoutPanel_Units
            // 
            resources.ApplyResources(flowLayoutPanel_Units, "flowLayoutPanel_Units");
            flowLayoutPanel_Units.Controls.Add(radioButton_FromImage);
            flowLayoutPanel_Units.Controls.Add(radioButton_Automatic);
            flowLayoutPanel_Units.Controls.Add(radioButton_CM);
            flowLayoutPanel_Units.Controls.Add(radioButton_MM);
            flowLayoutPanel_Units.Controls.Add(radioButton_Inch);
            flowLayoutPanel_Units.Controls.Add(radioButton_M);
            flowLayoutPanel_Units.Name = "flowLayoutPanel_Units";
            // 
            // radioButton_Automatic
            // 
            resources.ApplyResources(radioButton_Automatic, "radioButton_Automatic");
            radioButton_Automatic.Checked = true;
            flowLayoutPanel_Units.SetFlowBreak(radioButton_Automatic, true);
            radioButton_Automatic.Name = "radioButton_Automatic";
            radioButton_Automatic.TabStop = true;
            radioButton_Automatic.UseVisualStyleBackColor = true;
            // 
            // radioButton_CM
            // 
            resources.ApplyResources(radioButton_CM, "radioButton_CM");
            radioButton_CM.Name = "radioButton_CM";
            radioButton_CM.UseVisualStyleBackColor = true;
            // 
            // radioButton_MM
            // 
            resources.ApplyResources(radioButton_MM, "radioButton_MM");
            radioButton_MM.Name = "radioButton_MM";
            radioButton_MM.UseVisualStyleBackColor = true;
            // 
            // radioButton_Inch
            // 
            resources.ApplyResources(radioButton_Inch, "radioButton_Inch");
            radioButton_Inch.Name = "radioButton_Inch";
            radioButton_Inch.UseVisualStyleBackColor = true;
            // 
            // radioButton_M
            // 
            resources.ApplyResources(radioButton_M, "radioButton_M");
            radioButton_M.Name = "radioButton_M";
            radioButton_M.UseVisualStyleBackColor = true;
            // 
            // groupBox_FootSide
            // 
            resources.ApplyResources(groupBox_FootSide, "groupBox_FootSide");
            groupBox_FootSide.Controls.Add(radioButton_Left);
            groupBox_FootSide.Controls.Add(radioButton_Right);
            groupBox_FootSide.Name = "groupBox_FootSide";
            groupBox_FootSide.TabStop = false;
            // 
            // radioButton_Left
            // 
            resources.ApplyResources(radioButton_Left, "radioButton_Left");
            radioButton_Left.Name = "radioButton_Left";
            radioButton_Left.UseVisualStyleBackColor = true;
            // 
            // radioButton_Right
            // 
            resources.ApplyResources(radioButton_Right, "radioButton_Right");
            radioButton_Right.Name = "radioButton_Right";
            radioButton_Right.UseVisualStyleBackColor = true;
            // 
            // panel_Aux
            // 
            resources.ApplyResources(panel_Aux, "panel_Aux");
            tableLayoutPanel_Bottom.SetColumnSpan(panel_Aux, 2);
            panel_Aux.Controls.Add(checkBox_SaveCIM);
            panel_Aux.Controls.Add(tableLayoutPanel_Aux);
            panel_Aux.Name = "panel_Aux";
            // 
            // groupBox_Retri
            // 
            resources.ApplyResources(groupBox_Retri, "groupBox_Retri");
            groupBox_Retri.BackColor = Color.Linen;
            groupBox_Retri.Controls.Add(panel_Retri);
            groupBox_Retri.Name = "groupBox_Retri";
            groupBox_Retri.TabStop = false;
            // 
            // panel_Retri
            // 
            resources.ApplyResources(panel_Retri, "panel_Retri");
            panel_Retri.Controls.Add(checkBoxRetri);
            panel_Retri.Controls.Add(labelRetriFactor);
            panel_Retri.Controls.Add(RetriangulateFactor);
            panel_Retri.Name = "panel_Retri";
            // 
            // RetriangulateFactor
            // 
            resources.ApplyResources(RetriangulateFactor, "RetriangulateFactor");
            RetriangulateFactor.Name = "RetriangulateFactor";
            RetriangulateFactor.KeyPress += NumericTextBox_KeyPress;
            // 
            // FileOpenForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(viewportLayout1);
            Controls.Add(ClearButton);
            Controls.Add(groupBox_Retri);
            Controls.Add(textBox_Filename);
            Controls.Add(button_Browse);
            Controls.Add(tabControl_mainTabSelect);
            Controls.Add(SuccButton);
            Controls.Add(tableLayoutPanel_Bottom);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FileOpenForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel1.PerformLayout();
            splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            tableLayoutPanel_Settings.ResumeLayout(false);
            tableLayoutPanel_Settings.PerformLayout();
            groupBoxInsoleCreator.ResumeLayout(false);
            groupBoxInsoleCreator.PerformLayout();
            flowLayoutPanel_Arch.ResumeLayout(false);
            flowLayoutPanel_Arch.PerformLayout();
            groupBox_Presets.ResumeLayout(false);
            groupBox_Presets.PerformLayout();
            tableLayoutPanel_Presets.ResumeLayout(false);
            tableLayoutPanel_Presets.PerformLayout();
            groupBox_FootInsert.ResumeLayout(false);
            groupBox_FootInsert.PerformLayout();
            panel_Fbck.ResumeLayout(false);
            panel_Fbck.PerformLayout();
            panel_extraArch.ResumeLayout(false);
            panel_extraArch.PerformLayout();
            panel_Fbcktl.ResumeLayout(false);
            panel_Fbcktl.PerformLayout();
            groupBox_LengthScaling.ResumeLayout(false);
            groupBox_LengthScaling.PerformLayout();
            tableLayoutPanel10.ResumeLayout(false);
            tableLayoutPanel10.PerformLayout();
            ((ISupportInitialize)numericNohaUmisteniMetatarzalu).EndInit();
            ((ISupportInitialize)numericUpDown_ShoeSize).EndInit();
            tabControl_mainTabSelect.ResumeLayout(false);
            tabPage2.ResumeLayout(false);
            tabPage3.ResumeLayout(false);
            ((ISupportInitialize)viewportLayout1).EndInit();
            tableLayoutPanel_Aux.ResumeLayout(false);
            tableLayoutPanel_Aux.PerformLayout();
            tableLayoutPanel_Bottom.ResumeLayout(false);
            tableLayoutPanel_Bottom.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            flowLayoutPanel_Units.ResumeLayout(false);
            flowLayoutPanel_Units.PerformLayout();
            groupBox_FootSide.ResumeLayout(false);
            groupBox_FootSide.PerformLayout();
            panel_Aux.ResumeLayout(false);
            panel_Aux.PerformLayout();
            groupBox_Retri.ResumeLayout(false);
            panel_Retri.ResumeLayout(false);
            panel_Retri.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Designer-created controls. components owns the tooltip and is disposed in Dispose.
        /// ClearButton, RetriangulateFactor and f_extraArchHeight are public, and the rest are
        /// private to the form.
        /// </summary>
        private IContainer components;
        private Button SuccButton;
        private RadioButton radioButton_Inch;
        private RadioButton radioButton_M;
        private RadioButton radioButton_MM;
        private RadioButton radioButton_CM;
        private BetterGroupBox groupBox1;
        private BetterGroupBox groupBox_FootSide;
        private RadioButton radioButton_Left;
        private RadioButton radioButton_Right;
        private Button button_Browse;
        private TextBox textBox_Filename;
        private CheckBox checkBox_DontSpanHeelCup;
        private TabControl tabControl_mainTabSelect;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private ComboBox comboBox_Preset;
        private Label label_Preset;
        public Button ClearButton;
        private ComboBox comboBox_Fc;
        private Label label_Fc;
        private Label label_Fcbk;
        private ComboBox comboBox_Fcbk;
        private RadioButton radioButton_Automatic;
        private CheckBox checkBox_SaveCIM;
        private Label label_Ufc;
        private Label label_UfcCaption;
        private Panel panel_Fbcktl;
        private BetterGroupBox groupBox_FootInsert;
        private Label labelRetriFactor;
        public TextBox RetriangulateFactor;
        private CheckBox checkBoxRetri;
        private ToolTip toolTip;
        private Panel panel_Retri;
        private Panel panel_Insole;
        private QuaviRio.UserControls.ModifierPicker modifierPicker1;
        private devDept.Eyeshot.ViewportLayout viewportLayout1;
        private TableLayoutPanel tableLayoutPanel_Bottom;
        private Panel panel_Aux;
        private TableLayoutPanel tableLayoutPanel_Aux;
        private TableLayoutPanel tableLayoutPanel_Presets;
        private BetterGroupBox groupBox_Retri;
        private BetterGroupBox groupBoxInsoleCreator;
        private BetterGroupBox groupBox_Presets;
        private TableLayoutPanel tableLayoutPanel_Settings;
        private Panel panel_extraArch;
        private Label label_extraArchHeight;
        public TextBox f_extraArchHeight;
        private Panel panel_Fbck;
        private ComboBox comboBox_Fbck;
        private Label label_Fbck;
        private RadioButton radioButton_CustomArch;
        private RadioButton radioButton_StandardArch;
        private SplitContainer splitContainer1;
        private BetterGroupBox groupBox_LengthScaling;
        private RadioButton radioButton_ShoeSize;
        private RadioButton radioButton_LengthScalingManual;
        private RadioButton radioButton_MetatarsalManualLocation;
        private BetterNumericUpDown numericNohaUmisteniMetatarzalu;
        private BetterNumericUpDown numericUpDown_ShoeSize;
        private TableLayoutPanel tableLayoutPanel10;
        private FlowLayoutPanel flowLayoutPanel_Arch;
        private FlowLayoutPanel flowLayoutPanel_Units;
        private RadioButton radioButton_FromImage;
    }
}
