/*
 * Lowers part of a mesh onto a tilted cutting plane and blends the edge with a circular fade,
 * inside a tool window that edits the parameters. The host either calls Apply, which runs once
 * without any UI, or BeginEdit, which also adds pivot labels and a layer and shows the form. Both
 * paths find the two pivots, load the JSON parameters and call UpdateMesh. The five parameters
 * live in the form's controls, and SkiveParams reads and writes them directly, so JSON load and
 * save go through the controls. Outside loading, changing a control or dragging the pivot label
 * re-runs UpdateMesh, which rebuilds Piece.Mesh's vertices from OriginalMesh.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using QuaviRio.Modification;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Labels;
using devDept.Geometry;
using static QuaviRio.Utility.Extensions;
using static QuaviRio.Utility.Utils;
using devDept.Eyeshot;
using devDept.Graphics;
using Label = devDept.Eyeshot.Labels.Label;
using Point = System.Drawing.Point;

namespace QuaviRio.Special
{
    [ModifierAgent("Skive")]
    public class Skive : Form, ISpecialForm, IModifierAgent
    {
        #region Properties

        public MainForm HostForm { get; set; }

        public MyViewportLayout Viewport { get; set; }

        public Mesh OriginalMesh { get; set; }

        public WorkPiece Piece { get; set; }

        /// <summary>
        /// Replaced by CreateLayer on each start. ConfirmEdit, CancelEdit and SpecialStop remove it
        /// by layerName, not through this field.
        /// </summary>
        public Layer layer;

        public String layerName = "Skive";

        public int GetLayerIndex()
        {
            return Viewport.Layers.IndexOf(layerName);
        }

        /// <summary>
        /// Removes any layer already registered under layerName before adding a new one, so `layer`
        /// always refers to the instance that is in the viewport.
        /// </summary>
        void CreateLayer()
        {
            if (Viewport.Layers.IndexOf(layerName) != -1)
            {
                Viewport.Layers.Remove(layerName);
            }
            layer = new Layer(layerName);
            Viewport.Layers.Add(layer);
        }
        #endregion

        /// <summary>
        /// Plane that PointOnFloor casts screen points onto; SpecialStart resets it to XZ.
        /// </summary>
        public Plane Floor = Plane.XZ;

        /// <summary>
        /// Set by InitPivotLocations and moved by dragging labelA; only the one picked by the side
        /// setting is used at a time.
        /// </summary>
        public Point3D MedialPivot;

        public Point3D LateralPivot;

        /// <summary>
        /// Chooses between the two stored pivots from the medial radio button. UpdateMesh,
        /// UpdateLabels and InitLabels all read it, so switching sides moves both the cut and the
        /// labels.
        /// </summary>
        public Point3D Pivot
        {
            get
            {
                return cfg.IsMedial ? MedialPivot : LateralPivot;
            }
        }

        /// <summary>
        /// The pivot raised along Y by the depth control, e.g. depth 4 gives Pivot + (0,4,0).
        /// UpdateMesh's cutting plane passes through this same point, and labelB is drawn there.
        /// </summary>
        public Point3D PivotDisplaced
        {
            get
            {
                return Pivot + Vector3D.AxisY * (double)depthUpDown.Value;
            }
        }

        public SkiveParams cfg;

        /// <summary>
        /// Degrees to radians through double, e.g. 45 gives about 0.785.
        /// </summary>
        public static double InRadians(decimal degrees)
        {
            return (double)degrees * Math.PI / 180.0;
        }

        public Skive()
        {
            // Must exist before anything can call AddLabel or ClearLabels.
            labelList = new List<Label>();

            InitializeComponent();

            // SkiveParams writes default values into the controls, which fires
            // parameter_ValueChanged. The flag makes that handler return before it reaches
            // HostForm and Piece, which are still null.
            savedParams = true;
            cfg = new SkiveParams(this);
            savedParams = false;

            var cs = new NumericUpDown[]
            {
                rollUpDown, pitchUpDown, depthUpDown, fadeUpDown
            };
            foreach (var c in cs)
            {
                // Every numeric control gets the shared wheel handler.
                c.MouseWheel += Utils.ScrollFix;
            }
        }

        IModifierCallback modifier;
        /// <summary>
        /// A close from the title bar is turned into a cancel, so the form is only hidden and can
        /// be shown again by the next BeginEdit.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                (this as IModifierAgent).CancelEdit();
            }
        }

        ModifierFlags IModifierAgent.Flags
        {
            get => ModifierFlags.None;
        }

        /// <summary>
        /// Non-interactive path: no viewport, labels or layer are set up. OriginalMesh is
        /// Piece.Mesh itself here, and UpdateMesh skips the viewport refresh while the form is
        /// hidden. The returned task is already complete.
        /// </summary>
        Task IModifierAgent.Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            this.HostForm = mf;
            Piece = piece;
            this.modifier = modifier;
            OriginalMesh = Piece.Mesh;
            InitPivotLocations();
            LoadPresetString(serializedParams);
            UpdateMesh();

            return Task.FromResult(0);
        }

        /// <summary>
        /// Order matters: Viewport is needed by InitLabels and CreateLayer, and the pivots must
        /// exist before InitLabels reads Pivot. Parameters are loaded before the first UpdateMesh.
        /// </summary>
        void IModifierAgent.BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            this.HostForm = mf;
            Owner = mf;
            Viewport = mf.Viewport;

            this.modifier = modifier;

            Piece = piece;
            // Captured before any edit. Pivot search, mouse picking and every UpdateMesh read this
            // mesh, so repeated updates start from the same vertices.
            OriginalMesh = Piece.Mesh.cc();

            InitPivotLocations();

            InitLabels();
            CreateLayer();

            LoadPresetString(serializedParams);
            UpdateMesh();

            mf.InitVerb(Verb.Special, null);
            mf.UpdateViewport();
            Show();
        }

        /// <summary>
        /// Passes the current parameters as JSON to the callback. The modified mesh remains in
        /// Piece.
        /// </summary>
        void IModifierAgent.ConfirmEdit()
        {
            modifier.ConfirmedEdit(SavePresetString());
            ClearLabels();
            Viewport.Layers.Remove(layerName);
            Hide();
        }

        void IModifierAgent.CancelEdit()
        {
            modifier.CanceledEdit();
            ClearLabels();
            Viewport.Layers.Remove(layerName);
            Hide();
        }

        /// <summary>
        /// True while code sets control values in bulk. parameter_ValueChanged then returns early,
        /// so one load causes no mesh rebuild per property.
        /// </summary>
        bool savedParams;

        /// <summary>
        /// One UpdateMesh call is expected afterwards, as Apply and BeginEdit do.
        /// </summary>
        public void LoadPresetString(string s)
        {
            savedParams = true;
            cfg.LoadJson(s);
            savedParams = false;
        }

        public string SavePresetString()
        {
            return cfg.SaveJson();
        }

        public void SpecialInit()
        {
        }

        /// <summary>
        /// Same setup as BeginEdit minus the parameter load, driven through HostForm.
        /// </summary>
        public void SpecialStart()
        {
            Floor = Plane.XZ;
            CreateLayer();
            HostForm.InitVerb(Verb.Special, null);
            InitPivotLocations();
            InitLabels();
            UpdateMesh();
            HostForm.UpdateViewport();
        }

        /// <summary>
        /// Clears the current block selection and removes this tool's layer and labels.
        /// </summary>
        public void SpecialStop(bool apply)
        {
            HostForm.NoVerb();
            Viewport.Entities.SetCurrent((BlockReference)null, true);
            Viewport.Layers.Remove(layerName);
            ClearLabels();
        }

        #region Labels


        /// <summary>
        /// Tracks only the labels this form added, so ClearLabels leaves other viewport labels
        /// untouched.
        /// </summary>
        List<Label> labelList;

        public void AddLabel(Label lbl)
        {
            labelList.Add(lbl);
            Viewport.Labels.Add(lbl);
        }

        public void ClearLabels()
        {
            foreach (var l in labelList)
            {
                Viewport.Labels.Remove(l);
            }
            labelList.Clear();
        }

        public ImageOnly labelA, labelB;

        /// <summary>
        /// labelA is an opaque 13-pixel knob at the pivot and is the one the user can drag. labelB
        /// is a half-transparent 9-pixel ring at PivotDisplaced.
        /// </summary>
        public void InitLabels()
        {
            var knob = GetKnobBitmap(13, Argb(255,0,0,0), Argb(255,64,64,255));
            var ring = GetKnobBitmap(9, Argb(127,0,0,0), Argb(127,200,200,200));
            var A = Pivot;
            var B = PivotDisplaced;
            labelA = new ImageOnly(A, knob);
            labelA.Alignment = ContentAlignment.MiddleCenter;
            AddLabel(labelA);
            labelB = new ImageOnly(B, ring);
            labelB.Alignment = ContentAlignment.MiddleCenter;
            AddLabel(labelB);
            Viewport.WriteDepthForTransparents = true;
            Viewport.ShowLabels = true;
        }

        public Bitmap GetKnobBitmap(int size, Color lineColor, Color fillColor)
        {
            var B = new Bitmap(size, size);
            Graphics G = Graphics.FromImage(B);
            G.SmoothingMode = SmoothingMode.AntiAlias;
            var F = new SolidBrush(fillColor);
            var P = new Pen(lineColor, 1);
            // The box is one pixel smaller than the bitmap, e.g. 0..12 for size 13, so the 1-pixel
            // outline is not clipped at the right and bottom edges.
            var R = new RectangleF(0, 0, size - 1, size - 1);
            G.FillEllipse(F, R);
            G.DrawEllipse(P, R);
            return B;
        }

        #endregion

        /// <summary>
        /// Non-null only between a left press on labelA and the next left release.
        /// </summary>
        Label draggedLabel;

        #region Events

        /// <summary>
        /// When a text field has focus, the first click only moves focus to the button, which makes
        /// a NumericUpDown commit its typed value. Confirming needs a later click.
        /// </summary>
        void okButton_Click(object sender, EventArgs e)
        {
            if (QuaviRio.Utility.Extensions.FocusIsTextInput(this))
            {
                okButton.Focus();
            }
            else
            {
                (this as IModifierAgent).ConfirmEdit();
            }
        }

        void cancelButton_Click(object sender, EventArgs e)
        {
            if (QuaviRio.Utility.Extensions.FocusIsTextInput(this))
            {
                cancelButton.Focus();
            }
            else
            {
                (this as IModifierAgent).CancelEdit();
            }
        }

        /// <summary>
        /// Starts a drag only when the left button hits labelA.
        /// </summary>
        public void vp_MouseDown(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Special)
            {
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                Viewport.Labels.ClearSelection();
                var i = Viewport.GetLabelUnderMouseCursor(e.Location);
                if (i > -1)
                {
                    var lbl = Viewport.Labels[i];
                    if (lbl == labelA)
                    {
                        draggedLabel = lbl;
                        lbl.Selected = true;

                        // OnScreenPosition's Y counts up from the viewport bottom, so it is
                        // flipped against the viewport height, e.g. height 600 and s.Y 100 put the
                        // cursor 500 pixels below the viewport's top. The cursor is then hidden
                        // until MouseUp.
                        var s = lbl.OnScreenPosition;
                        const int yOffset = 0;
                        var p = Viewport.PointToScreen(new Point(0, 0));
                        var vpHeight = Viewport.Height;
                        double x = s.X + p.X;
                        double y = p.Y + vpHeight - s.Y - yOffset;
                        Cursor.Hide();
                        Cursor.Position = new Point((int)x, (int)y);
                    }
                }
                Viewport.Refresh();
            }
        }

        /// <summary>
        /// Shows the cursor again only if a drag was active, which balances the Cursor.Hide in
        /// MouseDown.
        /// </summary>
        public void vp_MouseUp(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Special)
            {
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                Viewport.Labels.ClearSelection();
                if (draggedLabel != null)
                {
                    draggedLabel = null;
                    Cursor.Show();
                }
            }
        }

        /// <summary>
        /// While dragging, each move re-picks a point on OriginalMesh. Moves that miss the mesh
        /// leave the pivot where it is. A hit moves the active pivot and both labels and rebuilds
        /// the mesh.
        /// </summary>
        public void vp_MouseMove(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Special)
            {
                return;
            }
            if (e.Button == MouseButtons.Left && draggedLabel != null)
            {
                Point3D P;
                Vector3D N;
                if (HostForm.PointOnEntity(OriginalMesh, e.Location, out P, out N))
                {
                    draggedLabel.AnchorPoint = P;
                    if (cfg.IsMedial)
                    {
                        MedialPivot = P;
                    }
                    else
                    {
                        LateralPivot = P;
                    }
                    Viewport.Labels.Regen();
                    UpdateLabels();
                    UpdateMesh();
                }
            }
        }

        public void vp_MouseWheel(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Special)
            {
                return;
            }
        }

        public void vp_KeyDown(object sender, KeyEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Special)
            {
                return;
            }
        }

        /// <summary>
        /// Swallows Enter so the key press goes no further.
        /// </summary>
        void upDown_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Enter)
            {
                e.SuppressKeyPress = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs for every numeric and radio control. Moving the labels first keeps them in step
        /// with the new pivot and depth.
        /// </summary>
        void parameter_ValueChanged(object sender, EventArgs e)
        {
            if (savedParams)
            {
                return;
            }
            UpdateLabels();
            UpdateMesh();
        }
        #endregion

        #region Utils

        /// <summary>
        /// Keeps the RGB of the mesh color and replaces only alpha (0 to 255).
        /// </summary>
        public void SetInsoleAlpha(int value)
        {
            Piece.Mesh.Color = Color.FromArgb(value, Piece.Mesh.Color);
            Piece.Mesh.Selectable = false;
        }

        public bool PointOnFloor(Point location, out Point3D P)
        {
            return Viewport.ScreenToPlane(location, Floor, out P);
        }

        /// <summary>
        /// C must have at least as many entries as V; vertex i gets color i.
        /// </summary>
        public static PointRGB[] ColorVertices(Point3D[] V, Color[] C)
        {
            var res = new PointRGB[V.Length];
            foreach (var (P, i) in V.WithIndex())
            {
                res[i] = new PointRGB(P.X, P.Y, P.Z, C[i]);
            }
            return res;
        }
        #endregion

        /// <summary>
        /// Cuts OriginalMesh with a plane through the heel facing Z and takes the X range of the
        /// section, then puts the pivots at one and two thirds across it. For example, X from 0 to
        /// 90 gives 30 and 60; on a right foot the medial pivot is at 60, on a left foot at 30.
        /// Both points are then dropped onto the mesh along Y.
        /// </summary>
        public void InitPivotLocations()
        {
            var heel = HostForm.foot[RefPoint.Heel].cc();
            var plane = new Plane(heel, Vector3D.AxisZ);
            var sections = OriginalMesh.Section(plane, 0.0);
            if (sections.Length == 0)
            {
                // There are no section points to take a width from, so pivot search stops here.
                throw new InvalidOperationException();
            }
            var V = new List<Point3D>();
            foreach (var ent in sections)
            {
                var path = (LinearPath)ent;
                V.AddRange(path.Vertices);
            }
            var (P, Q) = GetBoundingBox(V);
            var width = Q.X - P.X;
            var A = P.X + width / 3;
            var B = P.X + 2 * width / 3;
            var (M, L) = HostForm.workset.IsRight ? (B, A) : (A, B);
            MedialPivot = ProjectOntoMesh(heel.With(x: M));
            LateralPivot = ProjectOntoMesh(heel.With(x: L));
        }

        public void UpdateLabels()
        {
            labelA.AnchorPoint = Pivot;
            labelB.AnchorPoint = PivotDisplaced;
        }

        /// <summary>
        /// Builds the cutting plane from pivot, depth, roll and pitch. Each vertex below deepestY
        /// in Z that lies within beginSubFade of the plane is moved. Vertices up to d1 go to a
        /// fixed offset from the plane, and those between d1 and beginSubFade go onto a circular
        /// arc of radius fadef.
        /// </summary>
        public void UpdateMesh()
        {
            var pivot = this.Pivot;
            var xaxis = Vector3D.AxisX;
            // Roll direction flips with foot side and with medial or lateral: right medial +1,
            // right lateral -1, left medial -1, left lateral +1.
            var side = !HostForm.workset.IsRight ^ !cfg.IsMedial ? -1 : +1;
            var sideAxis = side * Vector3D.AxisZ;
            var roll = InRadians(cfg.RollDegrees);
            var pitch = InRadians(cfg.PitchDegrees);
            var skf = (double)cfg.SkiveDepth;
            var fadef = (double)cfg.FadeDepth;
            var rollRot = new Rotation(roll, sideAxis);
            // Y is rolled about Z and then pitched about X to get the plane normal.
            var planeNormal = new Rotation(pitch, xaxis) * rollRot * Vector3D.AxisY;
            var surfacePlane = new Plane(pivot + Vector3D.AxisY * skf, planeNormal);
            // Only vertices whose Z is below the mean of the heel and fifth metatarsal Z values
            // are changed.
            var deepestY = (HostForm.foot[RefPoint.Heel].Z + HostForm.foot[RefPoint.Mtp5].Z) / 2.0;

            // With fadef 2: d1 = -0.828, d2 = 2, beginSubFade = 0.586. At distance d1 the arc
            // gives offset 0, which matches the flat case, d2 - fadef = 0. At 0.586 it gives 2 -
            // sqrt(4 - 2) = 0.586, which leaves the point unmoved with slope 1. So the arc joins
            // both sides without a step or a kink.
            var d1 = fadef * (1 - Math.Sqrt(2));
            var d2 = fadef;

            var beginSubFade = fadef * (1 - Math.Sqrt(0.5)); // cos(45)

            var pivotDist = surfacePlane.DistanceTo(pivot);

            // Shifts d1, d2 and beginSubFade by the same k. The arc keeps radius fadef and slides
            // along the normal, and the flat offset becomes -k.
            if (d1 < pivotDist)
            {
                var t = (pivotDist + d2 + d1) / 2.0;
                var z = (fadef * fadef - (pivotDist + d2) * (pivotDist + d2) - d1 * d1) / 2.0;
                var k = t - Math.Sqrt((t * t) + z) - pivotDist;
                d1 -= k;
                beginSubFade -= k;
                d2 -= k;
            }

            // Offset from the plane for a vertex at distance dist: the circle of radius fadef
            // centred at (d1, d2).
            double sqrtfunc(double dist)
            {
                return d2 - Math.Sqrt(fadef * fadef - (dist - d1) * (dist - d1));
            }

            var vec = OriginalMesh.Vertices;
            var newvec = vec.ccItems();
            foreach (var (P, i) in vec.WithIndex())
            {
                if (P.Z >= deepestY)
                {
                    continue;
                }
                var projectDist = surfacePlane.DistanceTo(P);
                // At or beyond the fade start the vertex is left as copied.
                if (projectDist >= beginSubFade)
                {
                    continue;
                }
                var proj = surfacePlane.PointAt(surfacePlane.Project(P));
                if (projectDist > d1)
                {
                    var k = sqrtfunc(projectDist);
                    newvec[i] = proj + planeNormal * k;
                }
                else
                {
                    // Vertices at or below d1 all go to the same flat offset.
                    newvec[i] = proj + planeNormal * (d2 - fadef);
                }
            }
            Piece.Mesh.Vertices = newvec;
            // Apply runs while the form is hidden and skips this refresh.
            if (this.Visible)
            {
                HostForm.UpdateViewport();
            }
        }

        #region Json Parameter Save/Load

        /// <summary>
        /// Writes the current JSON to a user-chosen file. Presets default to
        /// AppData/user/modifiers/&lt;modifier name&gt;/presets, and the folder is created if it is
        /// missing.
        /// </summary>
        void saveAsPresetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var modifiername = ModifierAgents.GetName(this.GetType());
            string path = Path.Combine(AppData, "user", "modifiers", modifiername, "presets");
            Directory.CreateDirectory(path);
            using (var dlg = new SaveFileDialog()
            {
                Filter = "Preset as json|*.json",
                InitialDirectory = path,
                Title = "Save Modifier Preset",
            })
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    var s = SavePresetString();
                    File.WriteAllText(dlg.FileName, s);
                }
            }
        }

        #endregion

        /// <summary>
        /// Opens the menu beside the button's right edge, level with its top.
        /// </summary>
        void menuButton_Click(object sender, EventArgs e)
        {
            contextMenuStrip1.Show(menuButton, new Point(menuButton.Width, 0));
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.NumericUpDown rollUpDown;
        private System.Windows.Forms.Label rollLabel;
        private System.Windows.Forms.Panel rollPanel;
        private System.Windows.Forms.Panel pitchPanel;
        private System.Windows.Forms.NumericUpDown pitchUpDown;
        private System.Windows.Forms.Label pitchLabel;
        private System.Windows.Forms.Panel depthPanel;
        private System.Windows.Forms.NumericUpDown depthUpDown;
        private System.Windows.Forms.Label depthLabel;
        private System.Windows.Forms.Panel fadePanel;
        private System.Windows.Forms.NumericUpDown fadeUpDown;
        private System.Windows.Forms.Label fadeLabel;
        private System.Windows.Forms.RadioButton medialRadioButton;
        private System.Windows.Forms.RadioButton lateralRadioButton;
        private System.Windows.Forms.Label sideLabel;
        private System.Windows.Forms.Panel sidePanel;
        private System.Windows.Forms.Button menuButton;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem saveAsPresetToolStripMenuItem;

        /// <summary>
        /// components holds the timer, tooltip and context menu, which are disposed with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Skive));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.rollUpDown = new System.Windows.Forms.NumericUpDown();
            this.rollLabel = new System.Windows.Forms.Label();
            this.rollPanel = new System.Windows.Forms.Panel();
            this.pitchPanel = new System.Windows.Forms.Panel();
            this.pitchLabel = new System.Windows.Forms.Label();
            this.pitchUpDown = new System.Windows.Forms.NumericUpDown();
            this.depthPanel = new System.Windows.Forms.Panel();
            this.depthLabel = new System.Windows.Forms.Label();
            this.depthUpDown = new System.Windows.Forms.NumericUpDown();
            this.fadePanel = new System.Windows.Forms.Panel();
            this.fadeLabel = new System.Windows.Forms.Label();
            this.fadeUpDown = new System.Windows.Forms.NumericUpDown();
            this.medialRadioButton = new System.Windows.Forms.RadioButton();
            this.lateralRadioButton = new System.Windows.Forms.RadioButton();
            this.sideLabel = new System.Windows.Forms.Label();
            this.sidePanel = new System.Windows.Forms.Panel();
            this.menuButton = new System.Windows.Forms.Button();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.saveAsPresetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.rollUpDown)).BeginInit();
            this.rollPanel.SuspendLayout();
            this.pitchPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pitchUpDown)).BeginInit();
            this.depthPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.depthUpDown)).BeginInit();
            this.fadePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fadeUpDown)).BeginInit();
            this.sidePanel.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "eMN56j22kt");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "eMN56j22kt";
            this.toolTip.SetToolTip(this.cancelButton, resources.GetString("eMN56j22kt.ToolTip"));
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "nTg5qfneyU");
            this.okButton.Name = "nTg5qfneyU";
            this.toolTip.SetToolTip(this.okButton, resources.GetString("nTg5qfneyU.ToolTip"));
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // timer
            // 
            this.timer.Interval = 16;
            // 
            // rollUpDown
            // 
            resources.ApplyResources(this.rollUpDown, "cW55h68cal");
            this.rollUpDown.Maximum = new decimal(new int[] {
            45,
            0,
            0,
            0});
            this.rollUpDown.Name = "cW55h68cal";
            this.toolTip.SetToolTip(this.rollUpDown, resources.GetString("cW55h68cal.ToolTip"));
            this.rollUpDown.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.rollUpDown.ValueChanged += new System.EventHandler(this.parameter_ValueChanged);
            // 
            // rollLabel
            // 
            resources.ApplyResources(this.rollLabel, "PSM5U7SoXH");
            this.rollLabel.Name = "PSM5U7SoXH";
            this.toolTip.SetToolTip(this.rollLabel, resources.GetString("PSM5U7SoXH.ToolTip"));
            // 
            // rollPanel
            // 
            resources.ApplyResources(this.rollPanel, "AVl58V2mXF");
            this.rollPanel.Controls.Add(this.rollLabel);
            this.rollPanel.Controls.Add(this.rollUpDown);
            this.rollPanel.Name = "AVl58V2mXF";
            this.toolTip.SetToolTip(this.rollPanel, resources.GetString("AVl58V2mXF.ToolTip"));
            // 
            // pitchPanel
            // 
            resources.ApplyResources(this.pitchPanel, "QXS55ekmdp");
            this.pitchPanel.Controls.Add(this.pitchLabel);
            this.pitchPanel.Controls.Add(this.pitchUpDown);
            this.pitchPanel.Name = "QXS55ekmdp";
            this.toolTip.SetToolTip(this.pitchPanel, resources.GetString("QXS55ekmdp.ToolTip"));
            // 
            // pitchLabel
            // 
            resources.ApplyResources(this.pitchLabel, "fDc5Nj3Bvv");
            this.pitchLabel.Name = "fDc5Nj3Bvv";
            this.toolTip.SetToolTip(this.pitchLabel, resources.GetString("fDc5Nj3Bvv.ToolTip"));
            // 
            // pitchUpDown
            // 
            resources.ApplyResources(this.pitchUpDown, "ESa5Ighpy6");
            this.pitchUpDown.Maximum = new decimal(new int[] {
            45,
            0,
            0,
            0});
            this.pitchUpDown.Minimum = new decimal(new int[] {
            45,
            0,
            0,
            -2147483648});
            this.pitchUpDown.Name = "ESa5Ighpy6";
            this.toolTip.SetToolTip(this.pitchUpDown, resources.GetString("ESa5Ighpy6.ToolTip"));
            this.pitchUpDown.ValueChanged += new System.EventHandler(this.parameter_ValueChanged);
            // 
            // depthPanel
            // 
            resources.ApplyResources(this.depthPanel, "Djc595eKas");
            this.depthPanel.Controls.Add(this.depthLabel);
            this.depthPanel.Controls.Add(this.depthUpDown);
            this.depthPanel.Name = "Djc595eKas";
            this.toolTip.SetToolTip(this.depthPanel, resources.GetString("Djc595eKas.ToolTip"));
            // 
            // depthLabel
            // 
            resources.ApplyResources(this.depthLabel, "jmL5Vydvyd");
            this.depthLabel.Name = "jmL5Vydvyd";
            this.toolTip.SetToolTip(this.depthLabel, resources.GetString("jmL5Vydvyd.ToolTip"));
            // 
            // depthUpDown
            // 
            resources.ApplyResources(this.depthUpDown, "au65EuZ74g");
            this.depthUpDown.DecimalPlaces = 1;
            this.depthUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.depthUpDown.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.depthUpDown.Minimum = new decimal(new int[] {
            20,
            0,
            0,
            -2147483648});
            this.depthUpDown.Name = "au65EuZ74g";
            this.toolTip.SetToolTip(this.depthUpDown, resources.GetString("au65EuZ74g.ToolTip"));
            this.depthUpDown.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
            this.depthUpDown.ValueChanged += new System.EventHandler(this.parameter_ValueChanged);
            // 
            // fadePanel
            // 
            resources.ApplyResources(this.fadePanel, "yUe5kwCfJN");
            this.fadePanel.Controls.Add(this.fadeLabel);
            this.fadePanel.Controls.Add(this.fadeUpDown);
            this.fadePanel.Name = "yUe5kwCfJN";
            this.toolTip.SetToolTip(this.fadePanel, resources.GetString("yUe5kwCfJN.ToolTip"));
            // 
            // fadeLabel
            // 
            resources.ApplyResources(this.fadeLabel, "Nao5yxeBFE");
            this.fadeLabel.Name = "Nao5yxeBFE";
            this.toolTip.SetToolTip(this.fadeLabel, resources.GetString("Nao5yxeBFE.ToolTip"));
            // 
            // fadeUpDown
            // 
            resources.ApplyResources(this.fadeUpDown, "IKw5r3JXpa");
            this.fadeUpDown.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.fadeUpDown.Name = "IKw5r3JXpa";
            this.toolTip.SetToolTip(this.fadeUpDown, resources.GetString("IKw5r3JXpa.ToolTip"));
            this.fadeUpDown.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.fadeUpDown.ValueChanged += new System.EventHandler(this.parameter_ValueChanged);
            // 
            // medialRadioButton
            // 
            resources.ApplyResources(this.medialRadioButton, "AeS5pgK6Vu");
            this.medialRadioButton.Checked = true;
            this.medialRadioButton.Name = "AeS5pgK6Vu";
            this.medialRadioButton.TabStop = true;
            this.toolTip.SetToolTip(this.medialRadioButton, resources.GetString("AeS5pgK6Vu.ToolTip"));
            this.medialRadioButton.UseVisualStyleBackColor = true;
            this.medialRadioButton.CheckedChanged += new System.EventHandler(this.parameter_ValueChanged);
            // 
            // lateralRadioButton
            // 
            resources.ApplyResources(this.lateralRadioButton, "eiR5oqsa36");
            this.lateralRadioButton.Name = "eiR5oqsa36";
            this.toolTip.SetToolTip(this.lateralRadioButton, resources.GetString("eiR5oqsa36.ToolTip"));
            this.lateralRadioButton.UseVisualStyleBackColor = true;
            this.lateralRadioButton.CheckedChanged += new System.EventHandler(this.parameter_ValueChanged);
            // 
            // sideLabel
            // 
            resources.ApplyResources(this.sideLabel, "AEd5jOrbVw");
            this.sideLabel.Name = "AEd5jOrbVw";
            this.toolTip.SetToolTip(this.sideLabel, resources.GetString("AEd5jOrbVw.ToolTip"));
            // 
            // sidePanel
            // 
            resources.ApplyResources(this.sidePanel, "KUd5atGQJj");
            this.sidePanel.Controls.Add(this.sideLabel);
            this.sidePanel.Controls.Add(this.medialRadioButton);
            this.sidePanel.Controls.Add(this.lateralRadioButton);
            this.sidePanel.Name = "KUd5atGQJj";
            this.toolTip.SetToolTip(this.sidePanel, resources.GetString("KUd5atGQJj.ToolTip"));
            // 
            // menuButton
            // 
            resources.ApplyResources(this.menuButton, "hqY5AbIs98");
            this.menuButton.Name = "hqY5AbIs98";
            this.toolTip.SetToolTip(this.menuButton, resources.GetString("hqY5AbIs98.ToolTip"));
            this.menuButton.UseVisualStyleBackColor = true;
            this.menuButton.Click += new System.EventHandler(this.menuButton_Click);
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveAsPresetToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.toolTip.SetToolTip(this.contextMenuStrip1, resources.GetString("contextMenuStrip1.ToolTip"));
            // 
            // saveAsPresetToolStripMenuItem
            // 
            resources.ApplyResources(this.saveAsPresetToolStripMenuItem, "saveAsPresetToolStripMenuItem");
            this.saveAsPresetToolStripMenuItem.Name = "saveAsPresetToolStripMenuItem";
            this.saveAsPresetToolStripMenuItem.Click += new System.EventHandler(this.saveAsPresetToolStripMenuItem_Click);
            // 
            // Skive
            // 
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.okButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.sidePanel);
            this.Controls.Add(this.fadePanel);
            this.Controls.Add(this.pitchPanel);
            this.Controls.Add(this.depthPanel);
            this.Controls.Add(this.rollPanel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.menuButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Skive";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            ((System.ComponentModel.ISupportInitialize)(this.rollUpDown)).EndInit();
            this.rollPanel.ResumeLayout(false);
            this.rollPanel.PerformLayout();
            this.pitchPanel.ResumeLayout(false);
            this.pitchPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pitchUpDown)).EndInit();
            this.depthPanel.ResumeLayout(false);
            this.depthPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.depthUpDown)).EndInit();
            this.fadePanel.ResumeLayout(false);
            this.fadePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fadeUpDown)).EndInit();
            this.sidePanel.ResumeLayout(false);
            this.sidePanel.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// These ISpecialForm members forward to the Form's own Visible, Show and Hide.
        /// </summary>
        bool ISpecialForm.Visible
        {
            get => Visible;
            set => Visible = value;
        }

        void ISpecialForm.Show(IWin32Window owner)
        {
            Show(owner);
        }

        void ISpecialForm.Hide()
        {
            Hide();
        }

        /// <summary>
        /// Casts a 40-unit segment along Y, centred on P, against OriginalMesh and returns the
        /// first hit from FindClosestTriangle. It throws when nothing is hit within 20 units above
        /// or below.
        /// </summary>
        Point3D ProjectOntoMesh(Point3D P)
        {
            var length = 20;
            var segment = new Segment3D(P - Vector3D.AxisY * length, P + Vector3D.AxisY * length);
            var u = OriginalMesh.FindClosestTriangle(new Identity(), segment);
            if (u.Count == 0)
            {
                throw new InvalidOperationException();
            }
            return u[0].IntersectionPoint;
        }

        /// <summary>
        /// Serializable view of the controls. Each property reads or writes a control directly, so
        /// setting one fires parameter_ValueChanged unless savedParams is set. NumericUpDown
        /// setters throw for values outside the control's range, e.g. roll above 45.
        /// </summary>
        public class SkiveParams
        {
            Skive owner;

            public decimal RollDegrees
            {
                get => owner.rollUpDown.Value;
                set => owner.rollUpDown.Value = value;
            }

            public decimal PitchDegrees
            {
                get => owner.pitchUpDown.Value;
                set => owner.pitchUpDown.Value = value;
            }

            public decimal SkiveDepth
            {
                get => owner.depthUpDown.Value;
                set => owner.depthUpDown.Value = value;
            }

            public decimal FadeDepth
            {
                get => owner.fadeUpDown.Value;
                set => owner.fadeUpDown.Value = value;
            }

            /// <summary>
            /// The getter reads only the medial button, so false still holds when setting it leaves
            /// neither radio button checked.
            /// </summary>
            public bool IsMedial
            {
                get => owner.medialRadioButton.Checked;
                set => owner.medialRadioButton.Checked = value;
            }

            public SkiveParams(Skive owner)
            {
                this.owner = owner;
                LoadDefaultValues();
            }

            public void LoadDefaultValues()
            {
                RollDegrees = 15;
                PitchDegrees = 0;
                FadeDepth = 2;
                SkiveDepth = 4;
                IsMedial = true;
            }

            /// <summary>
            /// Defaults are applied first, so keys missing from the JSON fall back to them. An
            /// empty or null string yields just the defaults.
            /// </summary>
            public void LoadJson(string json)
            {
                LoadDefaultValues();
                if (!QuaviRio.Utility.Extensions.IsNullOrEmpty(json))
                {
                    JsonConvert.PopulateObject(json, this);
                }
            }

            /// <summary>
            /// Json.NET writes only the public properties, so the private owner field is left out.
            /// </summary>
            public string SaveJson()
            {
                return JsonConvert.SerializeObject(this);
            }
        }
    }
}
