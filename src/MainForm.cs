/*
 * Lets the user export or upload the current insole or foot mesh, and builds grid polylines from a
 * point matrix for display. ExportFile and ExportInsolePreset both pick a file type from the save
 * dialog's filter index or from the typed extension, may require a vendor ID, and then call the
 * static ExportFiles. ExportFiles writes the mesh and an auxiliary JSON file and, for CMOA, packs
 * both into an encrypted zip. UploadInsole hands an upload unit to the viewport's background work,
 * and OnDropboxUploadCompleted reports the result when that unit finishes. All of them read shared
 * form state (workset, licForm, file_info), which must be set before they run.
 */
using QuaviRio.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Graphics;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using QuaviRio.Utility.Data;
using QuaviRio.Forms;
using static QuaviRio.Utility.Constants;
using static QuaviRio.Utility.SharedResources;
using Ionic.Zip;
using QuaviRio.Data;
using LogicNP.CryptoLicensing;
using QuaviRio.Topology;
using System.Threading.Tasks;
using static System.Math;
using U = QuaviRio.Utility.Utils;
using QuaviRio.Special;
using Point = System.Drawing.Point;

namespace QuaviRio
{
    public partial class MainForm : Form
    {
        #region keyboard actions
        private Dictionary<Keys, Action> keyActions;
        #endregion
        #region TexturesVariables
        public string projectedfilename;
        public Dictionary<string, MaterialTextureData> MaterialTextureDatas;

        public DragTextureModes DragTextureMode = DragTextureModes.RestoreToInitial;
        #endregion
        #region Global Variables
        #region new TexturesVariables
        private devDept.Geometry.Plane cuttingPlane;
        private Point dragStartPoint;
        private Point3D dragWorldPoint;
        public PerfectFitData Pfd;
        public TopologyData InsoleTopology;
        private List<Control> toolbarControls;
        private List<Control> sideControls;
        private ISpecialForm specialForm;
        #endregion
        public static MainForm Instance;
        public LicenseForm licForm;
        public WorkSet workset;
        public WorkPiece foot;
        public WorkPiece insole;
        [Obsolete("Do not touch")] private WorkPiece TestOnly_WorkPieceToHandleBy;

        // the modifiers string that we are currently working with
        public string SelectedModifiers;

        public FullContactSettings FullContactSettings = FullContactSettings.Default;
        public FileOpenForm fileOpen;
        public RTFLoaderForm rtfLoader;
        public InsoleReadWriteOption InsoleOptions = InsoleReadWriteOption.Default;
        public DropboxUtil m_DropboxUtil = new DropboxUtil();
        private ComponentResourceManager resourceManager = new ComponentResourceManager(typeof(MainForm));
        /// <summary>
        /// Each entry pairs the action taken with a delegate that reverses it; as a stack, the most
        /// recent action is undone first.
        /// </summary>
        private Stack<(Verb verb, Action undo)> undoStack = new Stack<(Verb, Action)>();
        private Control draggedControl;
        private Point dragStartPoint2 = new Point();
        private List<int> pickedFaceIndices = new List<int>();

        private int lastClickX;
        private int dotCount;

        private string engravingText;

        private bool allowImageRendering;
        public FileInfo file_info;
        #endregion //Global Variables

        #region Lights

        /// <summary>
        /// Two lights that share a Z of 2 but point from different directions.
        /// </summary>
        private LightSettings[] lightSettings = {
            new LightSettings(new Vector3D(-2, -2, 2))
            ,new LightSettings(new Vector3D(-2, 0, 2))
        };

        public VpLayer TempLayer = new VpLayer { Name = "1", Visible = false };
        public VpLayer DotsLayer = new VpLayer { Name = "Points", Visible = false };
        public VpLayer AFODeformationLayer = new VpLayer("AFO Deformed");
        public VpLayer HiddenLayer = new VpLayer { Name = "Hidden", Visible = false };
        private int activeLayerIndex;
        public ModifierStackForm ModifiersWin;
        private Point3D clickedPoint, dimEndPoint;
        private MyDim primaryDimension, heightDimension;
        private double lastZoom;
        private double rotateStep;
        private double rotationOffset;

        public RefPoint PointToSelect;
        private ImageSettingsForm imageSettingsForm;
        #endregion //lights

        #region Controls
        private IContainer components;
        private CheckBox mirrorCheckBox2;
        private Button button_openfile;
        private Button button_moldGeneration;
        private Button exportButton;
        private Button button_perfectfit;
        public MyViewportLayout Viewport;
        private Button button_moveforward;
        private Button button_moveleft;
        private Button button_moveright;
        private Button bottomViewButton;
        private Button rotateLeftButton;
        private Button rotateRightButton;
        private Button button_zoomfit;
        private Button button_tiltleft;
        private Button button_tiltright;
        private Button button_widen;
        private Button button_lengthen;
        private CheckBox footMeshCheckBox;
        private Panel leftPanel;
        private ToolTip hintToolTip;
        private Button button_heeladjust;
        private Button markButton;
        private Button button_thicken;
        private Button button_leftview;
        private Button button_rightview;
        private Button button_bottomview;
        private Button button_rearview;
        private Button button_topview;
        private Button button_frontview;
        private Panel bottomPanel;
        private ContextMenuStrip exportContextMenu;
        private ToolStripMenuItem exportMenuItem;
        private ToolStripMenuItem uploadMenuItem;
        private Panel rightPanel;
        private CheckBox optionsCheckBox;
        private CheckBox mirrorCheckBox;
        private Label statusLabel;
        private Button button_tweakfit;
        private FlowLayoutPanel topFlowPanel;
        private FlowLayoutPanel middleFlowPanel;
        private FlowLayoutPanel bottomFlowPanel;
        private Button button_deform;
        public CheckBox checkBox_ShowRtf;
        private Label infoLabel;
        private Button button_skiving;
        private Button button_smooth;
        private Button button_twist;
        private CheckBox previewCheckBox;
        private PictureBox pictureBox_info;
        public CheckBox ImageSettingsButton;
        private Label titleLabel;
        private CheckBox perspectiveCheckBox;
        private CheckBox animateCheckBox;
        private CheckBox ViewFitCheckBox;
        private Button addPointButton;
        private ToolStripMenuItem insoleExportMenuItem;
        private Button button_setting;
        private Button importButton;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem viewMenuItem;
        private Panel buttonPanel;
        private TableLayoutPanel layoutTable;
        private FlowLayoutPanel actionFlowPanel;
        private Panel canvasPanel;
        private ToolStripMenuItem presetMenuItem;
        private ToolStripMenuItem insolePresetMenuItem;
        private Label hintLabel;
        private CheckBox GridYCheckBox;
        private CheckBox GridZCheckBox;
        private ToolStripMenuItem scanMenuItem;
        private bool isLoaded;
        private TaskCompletionSource<bool> fittingCompletion;
        #endregion

        #region Private Functions
        private EntityList CreateGridPaths(Point3D[,] matrix, int start_i, int start_j, Color color_u, Color color_v)
        {
            int bounds0 = matrix.GetLength(0);
            int bounds1 = matrix.GetLength(1);
            // A negative start index means that direction wraps: it starts at 0 and each path in
            // it is closed by repeating its first point.
            bool isModU = start_i < 0;
            bool isModV = start_j < 0;
            int _i = isModU ? 0 : start_i;
            int _j = isModV ? 0 : start_j;
            // A non-negative start trims that many rows from both ends. With 10 rows and start 2
            // this gives indices 2..7 (6 points). A start above half the size makes the count
            // negative, and Enumerable.Range then throws.
            int res_u = bounds0 - 2 * _i;
            int res_v = bounds1 - 2 * _j;

            var _is = Enumerable.Range(_i, res_u);
            var _js = Enumerable.Range(_j, res_v);

            var el = new EntityList();
            // Paths that run along j, one per row i, get color_v. The second loop builds paths
            // along i, one per column j, and gives them color_u.
            foreach (var i in _is)
            {
                // One extra slot holds the closing copy of the first point when j wraps.
                var points = new Point3D[isModV ? res_v + 1 : res_v];
                foreach (var j in _js)
                    points[j - _j] = matrix[i, j].cc();
                if (isModV)
                    points[res_v] = points[0].cc();
                var line = new LinearPath(points);
                el.Add(line, 0, color_v);
            }

            foreach (var j in _js)
            {
                var points = new Point3D[isModU ? res_u + 1 : res_u];
                foreach (var i in _is)
                    points[i - _i] = matrix[i, j].cc();
                if (isModU)
                    points[res_u] = points[0].cc();
                var line = new LinearPath(points);
                el.Add(line, 0, color_u);
            }

            return el;
        }

        public void testing()
        {
            // Builds a 16×4 test matrix. Row i is at angle i·2π/16, so i = 4 gives π/2 and the
            // direction (0,1). Column j scales that direction by heights[j] and sets Z to
            // hs_distances[j], so i = 4, j = 2 gives (0,2,0). Column 0 has radius 0, so all 16
            // points of that column coincide at (0,0,1).
            int[] verts = Enumerable.Range(0, 16).ToArray();
            double[] heights = { 0, 1, 2, 3 };
            double[] hs_distances = { 1, 1, 0, 0 };

            int nV = verts.Length;
            int nH = heights.Length;
            var rotorz = new Point3D[nV, nH];

            for (int i = 0; i < nV; i++)
            {
                double angle = verts[i] * 2 * PI / nV;
                var rotor = new Point3D(Cos(angle), Sin(angle));
                for (int j = 0; j < nH; j++)
                {
                    var rotorz_el = heights[j] * rotor;
                    rotorz_el.Z = hs_distances[j];
                    rotorz[i, j] = rotorz_el;
                }
            }

            int divisions = 3;
            var stow1 = new Stopwatch();
            stow1.Start();
            int iter = 100;
            // Builds the subdivision mesh 100 times and prints the average time in milliseconds.
            // It then builds one more to display.
            for (int i = 0; i < iter; i++)
                new SubDivMesh(rotorz, divisions, smoothNormals: true);
            stow1.Stop();
            Console.WriteLine("----> mesh time is {0} ms", stow1.Elapsed.TotalMilliseconds / iter);
            var subdiv = new SubDivMesh(rotorz, divisions, smoothNormals: true);
            // A start_i of -1 closes each ring around the 16 angles, while the height direction
            // stays open.
            var lines = CreateGridPaths(rotorz, -1, 0, Color.Blue, Color.Blue);
            Viewport.Entities.AddRange(lines);
            var mesh = subdiv.GetMesh();
            Viewport.Entities.Add(mesh, 0, Color.Violet);
            perspectiveCheckBox.Checked = true;
            Viewport.SetView(viewType.Top, true, false);
            Viewport.Refresh();
        }
        #endregion //Private Functions

        #region InsoleView
        private void ShowExportMenu()
        {
            Button btnContext = exportButton;

            //menu RC export to posible file format options
            bool bCMOA_is_allowed = FileTypes.CMOA.ExportAllowed;
            bool bSTL_is_allowed = FileTypes.STL.ExportAllowed;

            // The export entries appear only if STL or CMOA export is allowed. The two insole
            // entries also need the insole to be the active piece.
            exportMenuItem.Visible = bCMOA_is_allowed || bSTL_is_allowed;
            insolePresetMenuItem.Visible = (bCMOA_is_allowed || bSTL_is_allowed)
                && ActivePiece == insole;

            insoleExportMenuItem.Visible = (bCMOA_is_allowed || bSTL_is_allowed)
                && ActivePiece == insole;
            uploadMenuItem.Visible = !IsFeaturePresent(OurFeatures.NoUpload);

            // Opens the menu at the button's right edge, level with its top.
            exportContextMenu.Show(btnContext, btnContext.Width, 0);
        }

        private void ExportFile(bool asPositive = false)
        {
            if (!licForm.EnsureLicensed())
                return;

            var fileTypes = FileTypes.All.Where(x => x.ExportAllowed).ToArray();

            // FilterIndex is 1-based. It defaults to 1 and moves to STL's position + 1 when STL is
            // among the allowed types. With allowed types [CMOA, STL], the index becomes 2.
            int index = 1; // default export to STL
            var stlTypes = (new List<FileType> { FileTypes.STL }).Select(x => Array.IndexOf(fileTypes, x)).Where(_ => _ > -1);
            if (stlTypes.Any())
                index = stlTypes.First() + 1;

            string defName = Path.GetFileNameWithoutExtension(file_info.Name);
            // Appends the CMOA suffix to the suggested name unless the name already contains it.
            if (!defName.Contains(CmaosParameters.Filename))
                defName += CmaosParameters.Filename;

            var sfd = new SaveFileDialog();
            sfd.Title = DialogTitle_SaveFile;
            sfd.Filter = GetFileFormatFilter(fileTypes, includeAllAsFirstEntry: false);
            sfd.FilterIndex = index;
            sfd.RestoreDirectory = true;
            sfd.FileName = defName;
            sfd.OverwritePrompt = true;
            sfd.CheckPathExists = true;
            try
            {
                if (sfd.ShowDialog() != DialogResult.OK)
                    return;

                string caption = Caption_ExportingFile;
                string filePath = sfd.FileName;
                string fileName = Path.GetFileNameWithoutExtension(filePath);
                string fileExt = Path.GetExtension(filePath).ToLower();

                FileType fileType = null;
                // If a filter was chosen, its type is used only when the typed extension belongs
                // to it. A mismatch leaves fileType null and ends with the unsupported-extension
                // message.
                if (sfd.FilterIndex >= 1)
                {
                    var fileType_ = fileTypes[sfd.FilterIndex - 1];
                    if (fileType_.Extensions.Contains(fileExt))
                        fileType = fileType_;
                }
                else
                {
                    // Otherwise the extension is looked up among all types, and the first one that
                    // is also export-allowed is used.
                    FileTypes.ByExtension.TryGetValue(fileExt, out var byExtension);
                    var list = byExtension
                        .Intersect(fileTypes)
                        .ToList();
                    if (list.Any())
                        fileType = list.First();
                }

                if (fileType == null)
                {
                    MessageBox.Show(Message_UnsupportedFileExtension, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // A vendor ID is needed unless the LocalExport feature is present. If none is
                // obtained, a message is shown and nothing is written.
                bool needClinicId = !IsFeaturePresent(OurFeatures.LocalExport);
                string vendorId = null;

                if (needClinicId && !GetClinicID(out vendorId))
                {
                    MessageBox.Show("Файл не прошел проверку на анти-пиратство. " +
                        "Номер вендора необходим для осуществления учета." +
                        "Пожалуйста, свяжитесь с вашим вендором.", caption,
                        MessageBoxButtons.OK, MessageBoxIcon.None);
                    return;
                }

                string error = ExportFiles(this, filePath, fileType, asPositive: asPositive);
                // The export is counted against the vendor only when an ID was needed and
                // ExportFiles returned an empty error string.
                if (needClinicId && error == "")
                {
                    string add1 = CmaosParameters.Filename;
                    string add2 = $"_{vendorId}_" + CmaosParameters.Filename;

                    string name = fileName;
                    // Builds the counted name. It cuts the file name at its last underscore, drops
                    // a trailing CMOA suffix, and appends "_<vendor>_" plus the suffix. With
                    // "foot_2" and vendor 42, this gives "foot_42_" followed by the suffix.
                    int locunderscores = name.LastIndexOf("_");
                    if (locunderscores != -1)
                        name = name.Remove(locunderscores);

                    if (name.EndsWith(add1))
                        name = name.Remove(name.LastIndexOf(add1));

                    name += add2;

                    Service_IncrementVendorUploads(name);
                }

                if (error.Equals(""))
                    MessageBox.Show(string.Format(FormattedMessage_FileExportedTo, filePath), caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    MessageBox.Show(Message_ErrorWhileExporting, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs on every early return inside the try, so the dialog is always disposed.
                sfd.Dispose();
            }
        }

        private void UploadInsole()
        {
            string vendorId;
            // Without a vendor ID the upload is cancelled before any license check.
            if (!GetClinicID(out vendorId))
            {
                MessageBox.Show(Message_UploadWasCanceled, Caption_Uploading);
                return;
            }
            var nameNoExtension = Path.GetFileNameWithoutExtension(file_info.Name);
            var clinicOrVendorId = "";
            if (workset.IsFlipped)
                clinicOrVendorId += "_Ambi";
            clinicOrVendorId += $"_{vendorId}_{CmaosParameters.Filename}";
            if (licForm.EnsureLicensed())
            {
                m_DropboxUtil.InitQuaviRioDropBox(nameNoExtension + clinicOrVendorId);
                // The handler is attached before StartWork so that the completion of this work
                // unit is not missed.
                Viewport.WorkCompleted += OnDropboxUploadCompleted;
                Viewport.StartWork(m_DropboxUtil);
            }
        }

        private void OnDropboxUploadCompleted(object sender, WorkCompletedEventArgs e)
        {
            // WorkCompleted can fire for other work units, so only the completion of m_DropboxUtil
            // is handled here.
            if (e.WorkUnit == m_DropboxUtil)
            {
                // Detaching here keeps repeated uploads from stacking handlers, since each
                // UploadInsole call attaches one again.
                Viewport.WorkCompleted -= OnDropboxUploadCompleted;
                var li = licForm.license;
                var dbu = m_DropboxUtil;
                // An empty ErrorString means success. Anything else is shown as an error and also
                // added to the viewport's info text.
                if (dbu.ErrorString == "")
                {
                    // The upload is counted only while the license status is Valid.
                    if (li.Status == LicenseStatus.Valid)
                        Service_IncrementVendorUploads(dbu.UploadName);
                    string msg = ScanMessage_UploadCompleted + " (" + dbu.UploadName;
                    MessageBox.Show(msg, Caption_Uploading, MessageBoxButtons.OK);
                    Viewport.info_text.Add(msg);
                }
                else
                {
                    string msg = Message_ErrorColon + dbu.ErrorString;
                    MessageBox.Show(msg, Caption_Uploading, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Viewport.info_text.Add(msg);
                }
                Viewport.Refresh();
            }
        }

        private void ExportInsolePreset()
        {
            if (!licForm.EnsureLicensed())
                return;

            string caption = Caption_ExportingFile;
            // Only STL and CMOA can be chosen here, so the filter index maps into this shorter
            // list rather than into FileTypes.All.
            var fileTypes = new[] { FileTypes.STL, FileTypes.CMOA }.Where(x => x.ExportAllowed).ToArray();

            using (CreateInsolePreset cs = new CreateInsolePreset())
            using (var sfd = new SaveFileDialog())
            {
                // The preset options dialog comes first. Cancelling it ends the export with no
                // message.
                if (cs.ShowDialog(this) == DialogResult.OK)
                {
                    sfd.Title = DialogTitle_SaveInsolePreset;
                    sfd.Filter = GetFileFormatFilter(fileTypes, includeAllAsFirstEntry: false);
                    sfd.OverwritePrompt = true;
                    sfd.CheckPathExists = true;
                    // The dialog starts in the application data folder under Data/Insole/Rx, which
                    // is created first so the dialog can open it.
                    sfd.InitialDirectory = Path.Combine(U.AppData, "Data", "Insole", "Rx");
                    Directory.CreateDirectory(sfd.InitialDirectory);
                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        string filePath = sfd.FileName;
                        string fileName = Path.GetFileNameWithoutExtension(filePath);
                        string fileExt = Path.GetExtension(filePath).ToLower();

                        FileType fileType = null;
                        if (sfd.FilterIndex >= 1)
                        {
                            var fileType_ = fileTypes[sfd.FilterIndex - 1];
                            if (fileType_.Extensions.Contains(fileExt))
                                fileType = fileType_;
                        }
                        else
                        {
                            FileTypes.ByExtension.TryGetValue(fileExt, out var byExtension);
                            var list = byExtension
                                .Intersect(fileTypes)
                                .ToList();
                            if (list.Any())
                                fileType = list.First();
                        }

                        if (fileType == null)
                        {
                            MessageBox.Show(Message_UnsupportedFileExtension, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        var insolePresetOptions = cs.InsolePresetOptions;

                        // ExportFiles invokes this after PopulateAuxData, so the chosen preset
                        // options are written into the JSON file.
                        Action<InsoleAuxData> action =
                            auxData => auxData.InsolePresetOptions = insolePresetOptions;

                        bool needClinicId = !IsFeaturePresent(OurFeatures.LocalExport);
                        string vendorId = null;

                        if (needClinicId && !GetClinicID(out vendorId))
                        {
                            MessageBox.Show("Файл не прошел проверку на анти-пиратство. " +
                                "Номер вендора необходим для осуществления учета." +
                                "Пожалуйста, свяжитесь с вашим вендором.", caption,
                                MessageBoxButtons.OK, MessageBoxIcon.None);
                            return;
                        }

                        string error = ExportFiles(this, filePath, fileType, action);
                        if (needClinicId && error == "")
                        {
                            // Unlike ExportFile, the counted name is the plain file name plus the
                            // vendor part, without trimming at underscores.
                            Service_IncrementVendorUploads(fileName + $"_{vendorId}_" + CmaosParameters.Filename);
                        }

                        if (error.Equals(""))
                            MessageBox.Show(string.Format(FormattedMessage_FileExportedTo, filePath), caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        else
                            MessageBox.Show(Message_ErrorWhileExporting, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string on success or the exception message on failure. Callers test for
        /// "" to decide which message to show.
        /// </summary>
        public static string ExportFiles(MainForm mf, string filePath, FileType fileType,
            Action<InsoleAuxData> setAdditionalSettings = null, bool asPositive = false)
        {
            MyViewportLayout v = mf.Viewport;
            string error = "";

            string directory = Path.GetDirectoryName(filePath);
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            string fileExt = Path.GetExtension(filePath);

            string tempDir = null;

            // For plain formats, the auxiliary JSON file sits next to the output file and shares
            // its base name.
            string auxFilePath = Path.Combine(directory, fileName + QuaviRio.Utility.JsonExt.Filename);

            string actualPath = filePath;

            // For CMOA, the mesh and JSON are written into a temporary folder and then zipped into
            // filePath. The mesh file name takes the CMOA suffix.
            if (fileType == FileTypes.CMOA)
            {
                tempDir = Path.Combine(Path.GetTempPath(), "__Shoes_C337da__");
                actualPath = Path.Combine(tempDir, fileName + CmaosParameters.Filename);
                auxFilePath = Path.Combine(tempDir, fileName + QuaviRio.Utility.JsonExt.Filename);
            }
            try
            {
                Directory.CreateDirectory(directory);
                CreateAndEmptyDir(tempDir);

                var ri = mf.workset.Insole;
                var foot = mf.workset.Foot;

                // Uses the insole mesh when it has more than 10 vertices and the foot mesh
                // otherwise. A null insole makes the comparison false, so the foot mesh is used.
                var resMesh = (ri?.Mesh.Vertices.Length > 10 ? ri : foot).Mesh.cc();

                // With asPositive set, the chosen mesh is extruded upward with
                // TrimLineTool.ExtrudeUp before writing.
                if (asPositive)
                    resMesh = TrimLineTool.ExtrudeUp(resMesh);

                // The mesh stays in the viewport and selected only while WriteMeshFile runs. It is
                // then removed and the selection cleared, so the scene is left as it was.
                v.Entities.Add(resMesh);

                resMesh.Selected = true;
                error = ExportUtil.WriteMeshFile(v, actualPath, true, false);
                v.Entities.Remove(resMesh);
                v.Entities.ClearSelection();

                var auxData = new InsoleAuxData();
                PopulateAuxData(mf, auxData);

                // Runs after PopulateAuxData, so caller settings can overwrite the populated
                // values.
                setAdditionalSettings?.Invoke(auxData);

                auxData.WriteToJsonFile(auxFilePath);

                // Every file in the temporary folder is added at the archive root and encrypted
                // with AES-256 under the password from ArchiveCredentials.
                if (fileType == FileTypes.CMOA)
                    using (var zip = new ZipFile())
                    {
                        zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                        zip.Password = ArchiveCredentials.TextConstants.PrimaryText;
                        zip.StatusMessageTextWriter = Console.Out;
                        var names = Directory.EnumerateFiles(tempDir);
                        zip.AddFiles(names, "");
                        zip.Save(filePath);
                    }
            }
            catch (Exception e)
            {
                DeleteDir(tempDir);
                // The exception message becomes the return value, so the caller also reports a
                // failure after this dialog.
                error = e.Message;
                MessageBox.Show("При сохранении произошла ошибка" + e);
            }
            finally
            {
                // The temporary folder is removed whether the export succeeded or failed.
                DeleteDir(tempDir);
            }

            return error;
        }
        #endregion InsoleView
    }
}
