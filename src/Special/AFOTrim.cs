/*
 * Runs a tool window that lets the user place closed trim curves on a workpiece mesh, cuts the
 * mesh along them, and keeps only the chosen side of each cut. Setup must run first in every
 * session: it captures the workpiece, normalises its mesh through a HalfEdgeMesh, creates the
 * ThingController and loads regions from JSON. Perform then cuts a fresh copy of that input region
 * by region, fills Results and pushes the output mesh to the viewport. Apply does this once
 * without showing the form. BeginEdit shows the form and recomputes through the Debouncer whenever
 * a region changes, until Confirm or Cancel ends the session through Wrapup and Utils.Cleanup.
 */
using QuaviRio.Utility;
using QuaviRio.Utility.HalfEdgeMeshes;
using QuaviRio.Modification;
using QuaviRio.Entities;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using QuaviRio.Utility.Data;
using Newtonsoft.Json;

namespace QuaviRio.Special
{
    [ModifierAgent("AFOTrim")]
    public class AFOTrim : Form, IModifierAgent
    {
        /// <summary>
        /// Serialised state of the tool. IsRight records the side the regions were drawn for.
        /// LinkedTriangles holds the unmodified mesh's VertexIndices at save time; on load it is
        /// compared with the current mesh to decide whether control points can be placed again from
        /// their stored triangle locations.
        /// </summary>
        public class Parameters
        {
            public List<TrimRegion> TrimRegions;
            public string PresetName;
            public bool IsRight;
            public byte[] LinkedTriangles;

            /// <summary>
            /// Starts with an empty region list and preset name, so that a Parameters built in code
            /// can be enumerated right away.
            /// </summary>
            public Parameters()
            {
                TrimRegions = new List<TrimRegion>();
                PresetName = "";
            }
        }

        /// <summary>
        /// Attached to the Modifier on Apply or Confirm. It keeps the input mesh, the cut mesh
        /// before components are discarded, and the mapping between them; the final output mesh is
        /// not stored here.
        /// </summary>
        public class ModifierData
        {
            public Modifier Modifier;
            public HalfEdgeMesh HMeshIn;
            public HalfEdgeMesh HMeshRefined;
            public IndexMapping IndexMapping;

            public ModifierData(Modifier modifier)
            {
                Modifier = modifier;
            }
        }        

        #region Regions

        /// <summary>
        /// The grid binds to this interface, and its Type and Description are the only two columns
        /// shown.
        /// </summary>
        public interface IRegion
        {
            string Type { get; }
            string Description { get; set; }

            void TransformBy(Transformation xform);
            void Settle();
        }

        /// <summary>
        /// Opt-in serialisation: at this level only Description is written to JSON.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public abstract class CurveRegion : CurveThing, IRegion
        {
            public abstract string Type { get; }

            [JsonProperty]
            public string Description
            {
                get => _description;
                set => _description = value;
            }
            string _description;

            protected CurveRegion()
            {
                _description = "";
            }
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class TrimRegion : CurveRegion, IRegion
        {
            /// <summary>
            /// This "Trim" string is the text shown in the grid's Type column.
            /// </summary>
            public override string Type => "Trim";
        }


        #endregion

        /// <summary>
        /// A pair of 2D UV points. SetUVHPoints expects an array of at least two points and reads
        /// only the first two.
        /// </summary>
        public class LineData
        {
            public Point2D StartUV;
            public Point2D EndUV;

            public Point3D[] GetUVHPoints()
            {
                return new Point3D[] { StartUV.ToPoint3D(), EndUV.ToPoint3D() };
            }

            public void SetUVHPoints(Point3D[] pts)
            {
                StartUV = ((Point2D)pts[0]).ToPoint2D();
                EndUV = ((Point2D)pts[1]).ToPoint2D();
            }

            public LineData()
            {
            }

            public LineData(Point2D start, Point2D end) : this()
            {
                StartUV = start;
                EndUV = end;
            }
        }

        /// <summary>
        /// These fields are assigned in Setup for each editing session.
        /// </summary>
        [CleanupAttribute]
        MainForm Mf;
        [CleanupAttribute]
        MyViewportLayout Vp;
        [CleanupAttribute]
        IModifierCallback ModifierCallback;
        [CleanupAttribute]
        WorkPiece WorkPiece;
        [CleanupAttribute]
        private Mesh MeshPre;

        /// <summary>
        /// Re-entrancy guard. While it is set, the grid selection handler and the active-thing
        /// handler return early, so programmatic table updates do not feed back into the
        /// ThingController.
        /// </summary>
        public Silencer Silent;

        public ModifierFlags Flags => ModifierFlags.None;

        Parameters _parameters;
        /// <summary>
        /// The region picked in the grid. It decides which part buttons are visible, and it is the
        /// target of the invert and remove actions.
        /// </summary>
        IRegion _selected;

        static ColorSet ThingColors = new ColorSet
        {
            Neutral = System.Drawing.Color.FromArgb(255, 0, 0, 0),
            Hot = System.Drawing.Color.FromArgb(255, 40, 100, 180),
            Active = System.Drawing.Color.FromArgb(255, 100, 180, 255),
            Selected = System.Drawing.Color.FromArgb(255, 255, 255, 0)
        };

        /// <summary>
        /// Setup fills HMeshIn and MeshIn, and Perform fills the rest. Because Results is a struct
        /// field, its members are assigned in place.
        /// </summary>
        struct ResultMeshes
        {
            public HalfEdgeMesh HMeshIn;      // Copy of the input mesh
            public HalfEdgeMesh HMeshRefined; // Trimmed mesh before the discarded parts are removed
            public HalfEdgeMesh HMeshOut;     // Trimmed mesh with only the kept parts
            public Mesh MeshIn;               // Same as HMeshIn, but in eyeshot format
            public IndexMapping IndexMapping; // IndexMapping between refined and output triangles
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        [CleanupAttribute]
        ResultMeshes Results;

        private System.ComponentModel.IContainer components;
        private Button button7;
        private DataGridView dataGridView1;
        private BetterGroupBox betterGroupBox1;
        private Button downloadPart;
        private Button uploadPart;
        private Button ToLeftBtn;
        private Button ToRightBtn;
        private Debouncer Deb;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem toolStripMenuItem1;
        private Button button8;
        [CleanupAttribute]
        private ThingController Thingc;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AFOTrim()
        {
            Silent = new Silencer();
            InitializeComponent();
            var grid = dataGridView1;
            // Columns are built by hand with auto-generation off, so the BindingList<IRegion>
            // shows only Type and Description.
            grid.AutoGenerateColumns = false;
            grid.Columns.Clear();
            var typeColumn = new DataGridViewTextBoxColumn { Name = nameof(IRegion.Type), DataPropertyName = nameof(IRegion.Type) };
            var descriptionColumn = new DataGridViewTextBoxColumn { Name = nameof(IRegion.Description), DataPropertyName = nameof(IRegion.Description), AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill };
            grid.Columns.Add(typeColumn);
            grid.Columns.Add(descriptionColumn);
            grid.DataSource = null;
            Deb = new Debouncer(this);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.button7 = new System.Windows.Forms.Button();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.betterGroupBox1 = new QuaviRio.Utility.BetterGroupBox();
            this.uploadPart = new System.Windows.Forms.Button();
            this.downloadPart = new System.Windows.Forms.Button();
            this.ToLeftBtn = new System.Windows.Forms.Button();
            this.ToRightBtn = new System.Windows.Forms.Button();
            this.button8 = new System.Windows.Forms.Button();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.betterGroupBox1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button7
            // 
            this.button7.Location = new System.Drawing.Point(12, 27);
            this.button7.Name = "button7";
            this.button7.Size = new System.Drawing.Size(103, 23);
            this.button7.TabIndex = 0;
            this.button7.Text = "Add Trim Region";
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(12, 60);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(253, 150);
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            this.dataGridView1.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataGridView1_UserDeletedRow);
            this.dataGridView1.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.dataGridView1_UserDeletingRow);
            // 
            // betterGroupBox1
            // 
            this.betterGroupBox1.Controls.Add(this.uploadPart);
            this.betterGroupBox1.Controls.Add(this.downloadPart);
            this.betterGroupBox1.Location = new System.Drawing.Point(12, 216);
            this.betterGroupBox1.Name = "betterGroupBox1";
            this.betterGroupBox1.Size = new System.Drawing.Size(253, 62);
            this.betterGroupBox1.TabIndex = 2;
            this.betterGroupBox1.TabStop = false;
            this.betterGroupBox1.Text = "Trim Mesh";
            // 
            // uploadPart
            // 
            this.uploadPart.Location = new System.Drawing.Point(172, 22);
            this.uploadPart.Name = "uploadPart";
            this.uploadPart.Size = new System.Drawing.Size(75, 23);
            this.uploadPart.TabIndex = 1;
            this.uploadPart.Text = "Upload";
            this.uploadPart.UseVisualStyleBackColor = true;
            this.uploadPart.Click += new System.EventHandler(this.uploadPart_Click);
            // 
            // downloadPart
            // 
            this.downloadPart.Location = new System.Drawing.Point(6, 22);
            this.downloadPart.Name = "downloadPart";
            this.downloadPart.Size = new System.Drawing.Size(75, 23);
            this.downloadPart.TabIndex = 0;
            this.downloadPart.Text = "Download";
            this.downloadPart.UseVisualStyleBackColor = true;
            this.downloadPart.Click += new System.EventHandler(this.downloadPart_Click);
            // 
            // ToLeftBtn
            // 
            this.ToLeftBtn.Location = new System.Drawing.Point(103, 297);
            this.ToLeftBtn.Name = "ToLeftBtn";
            this.ToLeftBtn.Size = new System.Drawing.Size(75, 23);
            this.ToLeftBtn.TabIndex = 3;
            this.ToLeftBtn.Text = "Confirm";
            this.ToLeftBtn.UseVisualStyleBackColor = true;
            this.ToLeftBtn.Click += new System.EventHandler(this.ToLeftBtn_Click);
            // 
            // ToRightBtn
            // 
            this.ToRightBtn.Location = new System.Drawing.Point(184, 297);
            this.ToRightBtn.Name = "ToRightBtn";
            this.ToRightBtn.Size = new System.Drawing.Size(75, 23);
            this.ToRightBtn.TabIndex = 4;
            this.ToRightBtn.Text = "Cancel";
            this.ToRightBtn.UseVisualStyleBackColor = true;
            this.ToRightBtn.Click += new System.EventHandler(this.ToRightBtn_Click);
            // 
            // button8
            // 
            this.button8.Location = new System.Drawing.Point(18, 297);
            this.button8.Name = "button8";
            this.button8.Size = new System.Drawing.Size(32, 23);
            this.button8.TabIndex = 6;
            this.button8.Text = "...";
            this.button8.UseVisualStyleBackColor = true;
            this.button8.Click += new System.EventHandler(this.button8_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(122, 26);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(121, 22);
            this.toolStripMenuItem1.Text = "Save Preset";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.button2_Click);
            // 
            // AFOTrim
            // 
            this.ClientSize = new System.Drawing.Size(277, 341);
            this.Controls.Add(this.button8);
            this.Controls.Add(this.ToRightBtn);
            this.Controls.Add(this.ToLeftBtn);
            this.Controls.Add(this.betterGroupBox1);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.button7);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "AFOTrim";
            this.Text = "Trim Orthosis";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.betterGroupBox1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Setup(MainForm mf, IModifierCallback modCallback, WorkPiece wp, string serializedParams)
        {
            // The silencer is reset so that a session that ended mid-update does not leave
            // handlers muted.
            Silent.Reset();

            Mf = mf;
            Vp = mf.vp;
            ModifierCallback = modCallback;
            WorkPiece = wp;
            // The original mesh is kept so that Cancel can put it back unchanged.
            MeshPre = wp.Mesh;
            _parameters = new Parameters();

            // Mesh triangles must be manifold, this ensures that
            HalfEdgeMesh hmInit = new HalfEdgeMesh(MeshPre.cc());
            // The round trip through HalfEdgeMesh produces the input that every cut starts from.
            Mesh meshInit = hmInit.ToMesh();

            meshInit.UpdateBoundingBox(null);
            Results.HMeshIn = hmInit;
            Results.MeshIn = meshInit;

            // A new controller is built for each session, and Wrapup disposes it. It must exist
            // before DeserializeParams adds regions to it.
            Thingc = new ThingController(Vp, Deb);
            Thingc.ThingChanged += OnThingChanged;
            Thingc.ActiveThingChanged += OnActiveRegionChanged;
            Thingc.DeletingThing += OnDeletingThing;

            DeserializeParams(serializedParams);
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeserializeParams(string serializedParams)
        {
            // Null or empty JSON makes DeserializeObject return null, which falls back to fresh
            // Parameters with no regions.
            _parameters = JsonConvert.DeserializeObject<Parameters>(serializedParams) ?? new Parameters();
            Mesh mesh = Results.MeshIn;
            var isAFO = Mf.workset.IsAFO;
            // The regions are mirrored in X when the stored side differs from the current one. For
            // example, IsRight=false stored with a right-side workset gives Scaling(-1,1,1);
            // matching sides give the identity scaling.
            var shouldMirrorXForTrimRegions = _parameters.IsRight != Mf.workset.IsRight;
            var mirror = new Scaling(shouldMirrorXForTrimRegions ? -1 : 1, 1, 1);
            // Control points are moved to their stored triangle locations only when the saved
            // triangle data matches the current mesh, after mirroring where needed.
            var shouldUpdatePositions = TriangleIndicesMatch(shouldMirrorXForTrimRegions);
            foreach (var r in _parameters.TrimRegions)
            {
                r.TransformBy(mirror);
                if (shouldUpdatePositions)
                {
                    foreach (var cp in r.ControlPoints)
                        cp.UpdatePositionFromTriangleLocation(mesh);
                }
            }
            // The current side is recorded, so the next serialisation will not mirror these
            // regions again.
            _parameters.IsRight = Mf.workset.IsRight;
            // Regions are loaded while silenced, so neither grid selection events nor active-thing
            // events fire during the rebuild.
            using (Silent.Set)
            {
                Thingc.Clear();
                foreach (var r in _parameters.TrimRegions)
                {
                    Thingc.Add(r);
                }
                UpdateRTable();
                dataGridView1.ClearSelection();
            }
        }

        /// <summary>
        /// Produces the JSON used for Confirm, Apply and preset saving. It also changes the
        /// regions: each is switched to UV serialisation, re-projected onto MeshIn and settled
        /// before being written, and LinkedTriangles is refreshed from the current unmodified mesh.
        /// </summary>
        string GetUniqueSerializedParams()
        {
            Mesh mesh = Results.MeshIn;
            _parameters.LinkedTriangles = WorkPiece.ModifierStack.UnmodifiedMesh.VertexIndices;  // Fresh triangle indices
            foreach (var r in _parameters.TrimRegions)
            {
                r._SerializeUV = true;
                r.UpdateControlPointPositions(mesh);
                r.Settle();
            }
            return JsonConvert.SerializeObject(_parameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdatePBHRegion(bool enqueue = true)
        {
            // Queues a recomputation under the CalculateMesh key instead of running Perform at
            // once.
            Deb.EnqueueAsync(nameof(CalculateMesh), CalculateMesh);
        }

        #region Public methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Perform()
        {
            // Regions are applied in list order, and each one sees the mesh left by the cuts
            // before it. Only closed regions whose control points updated actually cut. For
            // example, with three regions where the second is open, only the first and third cut,
            // and tidsGrossTrims ends up with two triangle ids. With no regions at all, the output
            // is a plain copy of the input.
            if (_parameters.TrimRegions.Any())
            {
                var hmOut = Results.HMeshIn.DeepCopy();
                hmOut.MarkTrianglesAsAncestors();
                var meshCurrentOut = Results.MeshIn.cc();
                var tidsGrossTrims = new List<int>();
                foreach (var (r, i) in _parameters.TrimRegions.WithIndex())
                {
                    // The region's input and output both start as the current mesh. An open region
                    // or a failed region therefore keeps showing the mesh it was given.
                    r.MeshIn = r.MeshOut = meshCurrentOut;
                    HalfEdgeMesh hmAfterPrevious = null;
                    try
                    {
                        var didUpdate = r.UpdateControlPointPositions(meshCurrentOut);
                        r.UpdateEntities();
                        if (r.IsClosed && didUpdate)
                        {
                            // The pre-cut mesh is kept and the cut works on a deep copy. If
                            // SetupForTrim throws, the catch below restores the earlier mesh.
                            hmAfterPrevious = hmOut;
                            hmOut = hmAfterPrevious.DeepCopy();
                            var (hmAfter, tidp, tidn1, tidn2) = HalfEdgeMesh.SetupForTrim(Utils.BuildPLine(r, hmOut));

                            // Pick the part that is to be kept and add to list
                            tidsGrossTrims.Add(r.IsInverted ? tidn1 : tidp);

                            // The cut mesh becomes the input for the next region.
                            meshCurrentOut = r.MeshOut = hmOut.ToMesh();
                        }
                    }
                    catch (Exception)
                    {
                        if (hmAfterPrevious != null)
                            hmOut = hmAfterPrevious;
                    }
                }

                // If any trims were made, keep only the components holding the chosen triangles
                if (tidsGrossTrims.Any())
                {
                    // This copy is taken before smoothing and component removal, and it becomes
                    // HMeshRefined, which IndexMapping refers to.
                    var hmBeforeRemoveGross = hmOut.DeepCopy();
                    hmOut.SmoothTrimlines(10, 1);
                    var (im, treeRootTid) = hmOut.KeepComponentsOfTriangles(tidsGrossTrims);
                    Results.IndexMapping = im;
                    Results.HMeshRefined = hmBeforeRemoveGross;
                    Results.HMeshOut = hmOut;
                }
                else
                {
                    // With no successful cut the refined and output meshes are the same object and
                    // the index mapping is cleared.
                    Results.HMeshRefined = Results.HMeshOut = hmOut;
                    Results.IndexMapping = null;
                }
            }
            else
            {
                // Refined and output are the same copy, and there is no mapping.
                Results.HMeshRefined = Results.HMeshOut = Results.HMeshIn.DeepCopy();
                Results.IndexMapping = null;
            }
            // Perform can run from the debouncer's queue, so the viewport update is marshalled
            // onto the form's thread.
            this.InvokeAsRequired(new Action(WrappedCallback1));
        }

        /// <summary>
        /// Non-interactive path: set up, cut, store the parameters and ModifierData, then clean up
        /// without showing the form. It returns an already-completed task.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public System.Threading.Tasks.Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            Setup(mf, modifier, piece, serializedParams);
            Perform();
            if (modifier is Modifier m)
            {
                var param = GetUniqueSerializedParams();
                m.SerializedParams = param;
                m.ModifierData = new ModifierData(m)
                {
                    HMeshIn = Results.HMeshIn,
                    HMeshRefined = Results.HMeshRefined,
                    IndexMapping = Results.IndexMapping
                };
            }
            Wrapup(false);
            Utils.Cleanup(this);
            return System.Threading.Tasks.Task.FromResult(0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            Setup(mf, modifier, piece, serializedParams);
            // The first computation is queued before the form appears, so the viewport shows the
            // current trim.
            UpdatePBHRegion(false);
            Show(mf);
            EnableInput();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConfirmEdit()
        {
            // Confirming goes through the debouncer, so it runs in order with queued work.
            Deb.EnqueueSync(WrappedCallback2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelEdit()
        {
            // Canceling is queued in the same way, after any pending work.
            Deb.EnqueueSync(WrappedCallback3);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Wrapup(bool isEdit)
        {
            // The viewport is refreshed only if emptying the temp layer changed the entity count.
            var cnt = Vp.Entities.Count;
            Mf.TempLayer.Empty();
            Mf.TempLayer.Layer.Visible = false;
            if (Vp.Entities.Count != cnt)
                Vp.Refresh();
            Thingc.Dispose();
            // Only an interactive session has input hooks to remove and a visible form to hide.
            if (isEdit)
            {
                DisableInput();
                Hide();
            }
        }
        #endregion

        #region Handler
        [MethodImpl(MethodImplOptions.NoInlining)]
        void EnableInput()
        {
            // Pushes the trim verb, then subscribes the same five viewport handlers that
            // DisableInput removes, so the two calls must stay paired.
            Mf.InitVerb(Verb.TrimOrthosis);
            Vp.MouseDown += Vp_MouseDown;
            Vp.MouseUp += Vp_MouseUp;
            Vp.MouseMove += Vp_MouseMove;
            Vp.MouseWheel += Vp_MouseWheel;
            Vp.KeyDown += Vp_KeyDown;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void DisableInput()
        {
            Mf.NoVerb();
            Vp.MouseDown -= Vp_MouseDown;
            Vp.MouseUp -= Vp_MouseUp;
            Vp.MouseMove -= Vp_MouseMove;
            Vp.MouseWheel -= Vp_MouseWheel;
            Vp.KeyDown -= Vp_KeyDown;
        }

        /// <summary>
        /// Viewport handlers act only while the trim verb is on top, so a verb pushed over it keeps
        /// the input.
        /// </summary>
        bool IsVerbActive
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Mf.TopVerb == Verb.TrimOrthosis; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Vp_KeyDown(object sender, KeyEventArgs e)
        {
            if (!IsVerbActive)
                return;
            Deb.EnqueueSync(wrappedCallback4);
            void wrappedCallback4()
            {
                try
                {
                    var keyData = e.KeyData;
                }
                catch (InvalidOperationException)
                {
                }
                var handled = e.Handled;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Vp_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves are ignored when the verb is inactive or when Utils.IsHotBlocked reports true
            // for this form.
            if (!IsVerbActive || Utils.IsHotBlocked(this))
                return;
            var action = Vp.ActionMode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Vp_MouseDown(object sender, MouseEventArgs e)
        {
            // Button presses are filtered with the same two checks as mouse moves.
            if (!IsVerbActive || Utils.IsHotBlocked(this))
                return;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Vp_MouseUp(object sender, MouseEventArgs e)
        {
            // Button releases are checked against the verb only.
            if (!IsVerbActive)
                return;

            var action = Vp.ActionMode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Vp_MouseWheel(object sender, MouseEventArgs e)
        {
            // The wheel handler only reads the verb state.
            var _ = IsVerbActive;
        }
        #endregion

        #region Buttons
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void button2_Click(object sender, EventArgs e)
        {
            // Handles the "Save Preset" menu item. The presets folder is created if needed.
            // Canceling the dialog writes nothing, but choosing a file also re-projects and
            // settles the regions through GetUniqueSerializedParams.
            SaveFileDialog sfd = new SaveFileDialog();

            var shortName = ModifierAgents.GetShortName(GetType());
            var defaultFolder = ModifierAgents.GetAgentPresetsFolder(GetType());
            Directory.CreateDirectory(defaultFolder);
            sfd.Filter = "Text Files; *.json | *.*";
            sfd.InitialDirectory = defaultFolder;
            sfd.Title = "Save preset";
            using (sfd)
            {
                if (sfd.ShowDialog() != DialogResult.OK)
                    return;
                var aps = GetUniqueSerializedParams();
                File.WriteAllText(sfd.FileName, aps);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void downloadPart_Click(object sender, EventArgs e)
        {
            // Handles the "Download" button. It flips IsInverted on the selected region, so
            // Perform keeps the other side of that cut, and then queues a recomputation. Nothing
            // happens when no region is selected.
            var region = _selected;
            if (region is CurveThing pbh)
            {
                Deb.EnqueueSync(wrappedCallback5);
                void wrappedCallback5()
                {
                    pbh.IsInverted = !pbh.IsInverted;
                }
                UpdatePBHRegion(false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void uploadPart_Click(object sender, EventArgs e)
        {
            // Handles the "Upload" button. It removes the selected region through FromUV, then
            // recomputes without that cut.
            Deb.EnqueueSync(RemoveSelectedRegion);
            UpdatePBHRegion(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToLeftBtn_Click(object sender, EventArgs e)
        {
            // Focus is moved off the grid onto the button before confirming.
            ToLeftBtn.Focus();
            ConfirmEdit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToRightBtn_Click(object sender, EventArgs e)
        {
            ToRightBtn.Focus();
            CancelEdit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void button7_Click(object sender, EventArgs e)
        {
            // Handles the "Add Trim Region" button. The region is created through the debouncer.
            Deb.EnqueueSync(AddTrimRegion);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void button8_Click(object sender, EventArgs e)
        {
            // Opens the preset menu at the right edge of the "..." button (offset Width, 0).
            contextMenuStrip1.Show(button8, new System.Drawing.Point(button8.Width, 0));
        }

        #endregion

        #region Data Handling
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddTrimRegion()
        {
            // The new region is drawn on the mesh left by the last region, or on a copy of the
            // input when there is none. Perform later resets both meshes for every region.
            var newPBHRegion = new TrimRegion();
            var last = _parameters.TrimRegions.LastOrDefault();
            var mesh = last?.MeshOut ?? Results.MeshIn.cc();
            newPBHRegion.MeshIn = newPBHRegion.MeshOut = mesh;
            _parameters.TrimRegions.Add(newPBHRegion);
            // The table is refreshed while silenced, and the new region is then made active
            // through the controller.
            using (Silent.Set)
            {
                UpdateRTable();
                dataGridView1.ClearSelection();
            }
            Thingc.AddAndActivate(newPBHRegion);
            Vp.Entities.Regen();
            Vp.Refresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateRTable()
        {
            // Clearing DataSource first forces a full rebind. The BindingList wraps a new list, so
            // edits the grid makes do not touch _parameters.TrimRegions directly.
            dataGridView1.DataSource = null;
            var sources = _parameters.TrimRegions.Select(a => (IRegion)a).ToList();
            dataGridView1.DataSource = new BindingList<IRegion>(sources);
            dataGridView1.Refresh();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            // Ignored while a programmatic update is in progress.
            if (Silent.IsSet)
                return;
            // Only the first selected row is used. Making it active is silenced so that
            // OnActiveRegionChanged does not answer back.
            var selectedRegs = dataGridView1.SelectedRows.Cast<DataGridViewRow>().Select(a => (IRegion)a.DataBoundItem).ToList();
            if (selectedRegs.Any())
            {
                var reg = selectedRegs[0];
                using (Silent.Set)
                    Thingc.TrySetActiveThing(reg as CurveThing, true);
                Vp.Entities.Regen();
                Vp.Refresh();
                _selected = reg;
            }
            else
            {
                _selected = null;
            }

            var pbh = _selected;
            uploadPart.Visible = pbh != null;
            // Every TrimRegion is a CurveThing, so for trim rows both buttons appear together.
            downloadPart.Visible = pbh is CurveThing t;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void dataGridView1_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void dataGridView1_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
        {
            // The grid removes the row from its own bound copy. The region itself is removed from
            // the parameters and the controller later, on the debouncer, before the recomputation.
            var reg = (TrimRegion)e.Row.DataBoundItem;
            Deb.EnqueueSync(wrappedCallback7);
            void wrappedCallback7()
            {
                var t = reg;
                if (t != null)
                {
                    if (reg != null)
                        _parameters.TrimRegions.Remove(reg);
                    Thingc.Remove(t);
                }
                UpdatePBHRegion(false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void RemoveSelectedRegion()
        {
            // Does nothing when no region is selected, because FromUV returns false for null.
            FromUV(_selected);
        }
        #endregion

        #region Thing Management
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDeletingThing(object sender, ThingController.ThingEventArgs e)
        {
            // Covers deletions that start in the controller rather than in the grid. A
            // recomputation is queued only when the deleted thing was a region.
            if (FromUV(e.Thing as IRegion))
            {
                UpdatePBHRegion(false);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnActiveRegionChanged(object sender, ThingController.ThingEventArgs e)
        {
            if (Silent.IsSet)
                return;
            // Mirrors the controller's active thing into the grid by matching references. If no
            // row holds it, the grid selection is cleared.
            bool foundIt = false;
            foreach (DataGridViewRow regrow in dataGridView1.Rows)
            {
                if (regrow.DataBoundItem == e.Thing)
                {
                    regrow.Selected = true;
                    foundIt = true;
                    break;
                }
            }
            if (!foundIt)
                dataGridView1.ClearSelection();
            dataGridView1.Refresh();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnThingChanged(object sender, ThingController.ThingEventArgs e)
        {
            // Any edit to a region's curve queues a recomputation.
            UpdatePBHRegion();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool FromUV(IRegion reg)
        {
            if (reg is CurveThing)
            {
                if (reg is TrimRegion pbh)
                    _parameters.TrimRegions.Remove(pbh);
                Thingc.Remove((CurveThing)reg);
                UpdateRTable();
                return true;
            }

            return false;
        }
        #endregion



        // Sometimes we must perform this helper callback on the same thread, hence the InvokeAsRequired
        // Anything that touches the viewport needs to use InvokeAsRequired
        [MethodImpl(MethodImplOptions.NoInlining)]
        void WrappedCallback1()
        {
            // Live entities are updated before the workpiece mesh is replaced.
            foreach (var t in Thingc.Things)
            {
                t.UpdateLiveEntities();
            }
            // Apply the changes
            var mesh = Results.HMeshOut.ToMesh();
            // The new mesh takes over the current mesh's attributes before it replaces it on the
            // workpiece.
            mesh.CopyAttributes(WorkPiece.Mesh);
            WorkPiece.Mesh = mesh;
            // The ghost shows the active region's input mesh, that is, the mesh before its cut. It
            // is null when no region is active.
            Thingc.Entities.GhostMesh = Thingc.ActiveThing?.MeshIn;

            Mf.UpdateViewport();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WrappedCallback2()
        {
            // Parameters are serialised before Wrapup disposes the controller. Cleanup comes last
            // because every step before it reads Results, WorkPiece or ModifierCallback.
            var param = GetUniqueSerializedParams();
            Wrapup(true);
            if (ModifierCallback is Modifier m)
            {
                m.ModifierData = new ModifierData(m)
                {
                    HMeshIn = Results.HMeshIn,
                    HMeshRefined = Results.HMeshRefined,
                    IndexMapping = Results.IndexMapping
                };
            }
            ModifierCallback.ConfirmedEdit(param);
            Utils.Cleanup(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WrappedCallback3()
        {
            // Puts back the mesh captured in Setup, undoing any preview cuts.
            WorkPiece.Mesh = MeshPre;
            Wrapup(true);
            ModifierCallback.CanceledEdit();

            Utils.Cleanup(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool TriangleIndicesMatch(bool isMirrored)
        {
            // Returns false when there is no stored triangle data, so control points keep their
            // stored positions.
            if (_parameters.LinkedTriangles.IsNullOrEmpty())
                return false;
            var previouslyLinkedTriangles = CompressedMesh.DecodeTriangles(Utils.Unzip(_parameters.LinkedTriangles));
            var currentTriangles = WorkPiece.ModifierStack.UnmodifiedMesh.GetTriangles();
            // When the regions were mirrored, the current triangles are flipped before comparison.
            if (isMirrored)
                Utils.FlipTriangles(currentTriangles);
            return Utils.AreTriangleArraysEquivalent(currentTriangles, previouslyLinkedTriangles);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void CalculateMesh()
        {
            // The debounced target queued by UpdatePBHRegion. It only delegates to Perform.
            Perform();
        }
    }
}
