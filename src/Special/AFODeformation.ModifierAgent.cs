/*
 * Implements a foot-deformation editor form that also acts as a modifier agent. The file keeps its
 * drawn entities in step with its state through paired erase/draw helpers, places the apex node,
 * and builds a cage mesh that points are projected onto, unwrapping through a tube first when
 * IsReversed() holds. Interactive editing goes BeginEdit → UpdateCageAndDeform → ConfirmEdit or
 * CancelEdit, while Apply runs the same setup without showing the form. Fields such as shadowWrap,
 * cage, cageMesh, unwrappedMesh and vertexNormals are filled by CalculateCageAndDeform and read by
 * the projection helpers.
 */
using QuaviRio.Modification;
using static QuaviRio.Utility.Utils;
using QuaviRio.Utility;
using QuaviRio.Utility.Controls;
using QuaviRio.Utility.Data;
using QuaviRio.Topology;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Plane = devDept.Geometry.Plane;

namespace QuaviRio.Special
{
    public partial class AFODeformation : Form, IModifierAgent
    {
        /// <summary>
        /// Takes CurrentPlane(p)'s X axis and passes it through NormalTo with the tangent to get a
        /// new X axis. If that result is zero, the current plane is returned unchanged. Otherwise
        /// the plane is rebuilt at p with that normalized axis as X and tan × X as Y, so the
        /// tangent lies in the plane's normal direction frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Plane MakePlane(Point3D p, Vector3D tan)
        {
            var c = p;
            var t = tan;

            var z0 = CurrentPlane(p);
            var z = z0.AxisX.NormalTo(t);
            if (z.IsZero)
                return z0;
            z.Normalize();
            var y = t.Cross(z);
            return new Plane(c, z, y);
        }

        /// <summary>
        /// Needs shadowWrap and cage to be assigned. The search direction runs from wrap(p) toward
        /// wrap(p at y = 0), and NormalizedOrThrow throws if those two points coincide. On a cage
        /// hit it returns the hit point and the normal of triangle projectedFaceIndex in cageMesh.
        /// On a miss it returns the wrapped point at y = 30, the reversed direction, and false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool GetBoundingNormal(Point3D p, out Point3D bp, out Vector3D bn)
        {
            var wp = shadowWrap.WrapVertex(p);

            var wp0 = wp;
            var wp1 = shadowWrap.WrapVertex(p.With(y: 0));

            var wd = new Vector3D(wp0, wp1).NormalizedOrThrow();
            int projectedFaceIndex = 0;
            Point3D projectedPoint = null;
            bool projectedFlag = false;
            QuaviRio.Utility.Topology.Locus projectedLocus = default;
            var cagep = cage.Project3D(wp, wd, ref projectedFaceIndex, ref projectedPoint, ref projectedFlag, ref projectedLocus);
            if (cagep != null)
            {
                bp = cagep;
                bn = cageMesh.GetTriangleNormal(projectedFaceIndex);
                return true;
            }
            
            bp = shadowWrap.WrapVertex(p.With(y: 30));
            bn = -1 * wd;
            return false;
        }

        /// <summary>
        /// Apex first, then edge nodes in list order; the result is a fresh read-only list, so
        /// later changes to EdgeNodes do not show up in it.
        /// </summary>
        ReadOnlyCollection<PointNode> AllPointNodes() =>
            Concat<PointNode>(new[] { ApexNode }, EdgeNodes).ToList().AsReadOnly();

        /// <summary>
        /// Each bound setter copies the old curve's Selected flag onto the replacement before
        /// swapping, so rebuilding a bound keeps its selection state. Bounds are drawn on pass 1
        /// and stay selectable.
        /// </summary>
        public Curve BoundX0 { 
            get => boundX0; 
            set
            {
                if (boundX0 != null && value != null)
                    value.Selected = boundX0.Selected;
                UpdateEntity(ref boundX0, value, 1, true);
            }
        }
        public Curve BoundX1  { 
            get => boundX1;
            set
            {
                if (boundX1 != null && value != null)
                    value.Selected = boundX1.Selected;
                UpdateEntity(ref boundX1, value, 1, true);
            }
        }
        public Curve BoundZ0 { 
            get => boundZ0; 
            set
            {
                if (boundZ0 != null && value != null)
                    value.Selected = boundZ0.Selected;
                UpdateEntity(ref boundZ0, value, 1, true);
            }
        }
        public Curve BoundZ1 { 
            get => boundZ1; 
            set
            {
                if (boundZ1 != null && value != null)
                    value.Selected = boundZ1.Selected;
                UpdateEntity(ref boundZ1, value, 1, true);
            }
        }
        /// <summary>
        /// The whole array is replaced as a unit: every old curve is erased, then every new one is
        /// drawn as selectable.
        /// </summary>
        public Curve[] BoundingCurves { 
            get => boundingCurves; 
            set => UpdateEntities(ref boundingCurves, value, 1, true);
        }

        /// <summary>
        /// Display-only curves, drawn on pass 1 and not selectable.
        /// </summary>
        Curve[] RenderedFoot { 
            get => renderedFoot; 
            set => UpdateEntities(ref renderedFoot, value, 1, false); 
        }
        Curve[] RenderedHull {
            get => renderedHull;
            set => UpdateEntities(ref renderedHull, value, 1, false); 
        }

        /// <summary>
        /// The surface is always made non-selectable and given green at alpha 64 before drawing, so
        /// it renders semi-transparent whatever color it arrived with.
        /// </summary>
        public Mesh Surf { 
            get => surf; 
            set
            {
                if (value != null) {
                    value.Selectable = false;
                    value.SetColor(Color.FromArgb(64, Color.Green));
                }
                UpdateEntity(ref surf, value);
            }
        }

        /// <summary>
        /// Null is ignored. Otherwise the selectable flag and draw pass are set before the entity
        /// is added to the layer named by layerName.
        /// </summary>
        void DrawEntity(Entity r, int drawPass, bool selectable)
        {
            if (r != null)
            {
                r.Selectable = selectable;
                r.GetEntityInfo().DrawPass = drawPass;
                vp.Entities.Add(r, layerName);
            }
        }

        void EraseEntity(Entity r)
        {
            if (r != null)
            {
                vp.Entities.Remove(r);
            }
        }

        /// <summary>
        /// A null sequence is ignored, and null elements are skipped by the single-entity overload.
        /// </summary>
        void DrawEntity(IEnumerable<Entity> r, int drawPass, bool selectable)
        {
            if (r != null)
            {
                foreach (var ru in r)
                {
                    DrawEntity(ru, drawPass, selectable);
                }
            }
        }

        void EraseEntity(IEnumerable<Entity> r)
        {
            if (r != null)
            {
                foreach (var rr in r)
                {
                    EraseEntity(rr);
                }
            }
        }

        /// <summary>
        /// Erase runs before draw, which matters when the same instance appears in both arrays: it
        /// is removed and then added again. The reverse order would leave it removed. The field is
        /// assigned last, so it always points at what was just drawn.
        /// </summary>
        void UpdateEntities<T>(ref T[] r, T[] re, int drawPass = 1, bool selectable = false) where T : Entity
        {
            Entity[] old = r;
            EraseEntity(old);

            Entity[] ne = re;
            DrawEntity(ne, drawPass, selectable);
            r = re;
        }

        void UpdateEntity<T>(ref T r, T re, int drawPass = 1, bool selectable = false) where T : Entity
        {
            EraseEntity(r);
            DrawEntity(re, drawPass, selectable);
            r = re;
        }

        /// <summary>
        /// Order matters here. Collections and the starting curve are created before
        /// InitializeComponent, the timer handler is attached after it, and mf and vp must be set
        /// before ResetMesh and InitApexNode run. An unsupported type throws only after that setup
        /// has completed.
        /// </summary>
        public AFODeformation(Type type)
        {
            ApexColor = Color.FromArgb(255, 0, 0);
            MidColorA = Color.FromArgb(0, 192, 0);
            MidColorE = Color.FromArgb(0, 192, 255);
            EdgeColor = Color.FromArgb(0, 0, 255);

            layerName = "GFA";
            spos = new Vector3D(0, 0, 0);
            tans = new Vector3D(0, 0, 0);
            S_HullAxisTangent = new Vector3D(0, 30, 0);

            EdgeNodes = new List<EdgeNode>();
            NormalNodes = new List<Node>();
            replNodes = new Dictionary<PointNode, Point3D>();
            BandArcHeightMap = new Dictionary<ProfileNode, double>();

            const int S_CageStartingFootCurveDegree = 3;
            // Four control points with degree 3 make a single cubic span, since a degree-d curve
            // needs d + 1 points.
            Point3D[] startingFootCurvePoints = new TupleP3[] { (0d, 0d), (1d, 0d), (2d, 1d), (3d, 1d) };
            startingFootCurve = new Curve(S_CageStartingFootCurveDegree, startingFootCurvePoints);
            timerSliderChanged = new System.Windows.Forms.Timer();
            scaleFactor = 1;
            stateStack = new Stack<bool>();

            InitializeComponent();
            BindDesignerFields();

            timerSliderChanged.Tick += SliderChangedTimer_Tick;

            // The XZ plane moved to y = 30. This is the same 30 used for the apex Y,
            // S_HullAxisTangent and the fallback in GetBoundingNormal.
            stablePlane = Plane.XZ;
            stablePlane.Translate(0, 30, 0);
            // Setting the limits to the decimal range stops these numeric controls from clamping
            // any typed value.
            numSpl.Minimum = numSpm.Minimum = numSpt.Minimum = decimal.MinValue;
            numSpl.Maximum = numSpm.Maximum = numSpt.Maximum = decimal.MaxValue;

            spos = new Vector3D(0, 0, 0);
            mf = MainForm.Instance;
            vp = mf.vp;
            ResetMesh();

            InitApexNode();

            this.type = type;

            // Only these two types are accepted, and each maps to one variant.
            var vs = new Dictionary<Type, Variants>
            {
                { typeof(AFODeformation), Variants.Displacement },
                { typeof(AFORegionShrinkwrap), Variants.Shrinkwrap }
            };
            if (!vs.TryGetValue(type, out var variant))
                throw new ArgumentOutOfRangeException(nameof(type));

            this.variant = variant;

            presetSelector.FilePickedFromMenu += PresetSelectorFilePickedFromMenu;
            PresetsFolder = ModifierAgents.GetAgentPresetsFolder(type);
            Text = ModifierAgents.GetDisplayName(type);
            // CreateDirectory does nothing if the folder already exists, so the preset picker
            // always has a root to browse.
            Directory.CreateDirectory(PresetsFolder);
            presetSelector.RootDirectory = PresetsFolder;

            groupBoxRestoreRegion.Visible = variant == Variants.Displacement;
            pnlRevert.Visible = variant == Variants.Displacement;
            groupShrinkwrap.Visible = variant == Variants.Shrinkwrap;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void PresetSelectorFilePickedFromMenu(object sender, CascadingFilePicker.FileItemEventArgs e)
        {
            LoadPresetFromFile(presetSelector.SelectedFile);
        }

        /// <summary>
        /// Mouse and key handlers are attached when the form is shown and detached when it is
        /// hidden. Because visibility alternates, the pairs balance and no handler is attached
        /// twice. Both paths regenerate and refresh the entities.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible)
            {
                mf.NoVerb();
                vp.MouseDown -= vp_MouseDown;
                vp.MouseMove -= vp_MouseMove;
                vp.MouseUp -= vp_MouseUp;
                vp.MouseWheel -= vp_MouseWheel;
                vp.KeyDown -= vp_KeyDown;
            }
            else
            {
                mf.InitVerb(Verb.AFODeform, null);
                vp.MouseDown += vp_MouseDown;
                vp.MouseMove += vp_MouseMove;
                vp.MouseUp += vp_MouseUp;
                vp.MouseWheel += vp_MouseWheel;
                vp.KeyDown += vp_KeyDown;
            }
            vp.Entities.Regen();
            vp.Refresh();
        }

        /// <summary>
        /// When the foot has Mtp1, the apex starts at the midpoint of Mtp1 and Mtp5. Y is then
        /// forced to 30 and Z lowered by 20, so the fallback (0, 0, 20) becomes (0, 30, 0). The
        /// joint and the node share this position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitApexNode()
        {
            Point3D apexPos;
            if (mf.foot?.Points.Mtp1 != null)
                apexPos = (mf.foot.Points.Mtp1 + mf.foot.Points.Mtp5) / 2;
            else
                apexPos = new Point3D(0, 0, 20);
            apexPos.Y = 30;
            apexPos.Z -= 20;
            ApexJoint = new Joint(apexPos, 1.5, 1);
            ApexJoint.SetColor(ApexColor);
            ApexNode = new ApexNode(apexPos);
            UpdateNodeFeature(ApexNode, ApexJoint);
        }
        #region IModifierAgent implementation

        IModifierAgent AsModifierAgent => this;

        public string DisplayName { get; }
        public string SerializedName { get; }

        /// <summary>
        /// Valid only for the shrinkwrap variant. The getter creates and stores empty data when
        /// none exists, so callers never receive null. The cast throws if the modifier holds data
        /// of another type.
        /// </summary>
        RswModifierData shrinkwrapInputData
        {
            get
            {
                Assert(variant == Variants.Shrinkwrap);
                var data = (RswModifierData)modifier.ModifierData;
                if (data == null)
                {
                    modifier.ModifierData = data = new RswModifierData();
                }
                return data;
            }
            set
            {
                Assert(variant == Variants.Shrinkwrap);
                modifier.ModifierData = value;
            }
        }

        /// <summary>
        /// Builds the cage and the unwrapped meshes that later projection and deformation read,
        /// then computes per-vertex normals of OriginalMesh in both branches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void CalculateCageAndDeform()
        {
            if (IsReversed())
            {
                var ip = mf.insole;
                var mainDim = (ip.Points.Mtp5 + ip.Points.Mtp1) * 0.5;
                var backAnc = ip.Points.BackAnkle;
                var heel = ip.Points.Heel;
                var calf = ip.Points.Calf;

                // Worked example: with BackAnkle.Y = 50, dyf = 60 and zf = 70, so the island
                // starts at heel + (0, 90, 70). The wrap runs from the heel at calf height to 1.5
                // × the MTP midpoint at y = 10.
                var foreislandy = 30;
                var endY = 10;
                var dyf = backAnc.Y + 10;
                var zf = dyf + 10;
                var wrapStart = heel.With(y: calf.Y);
                var wrapEnd = (mainDim * 1.5).With(y: endY);
                var initialIslandf = heel + new Point3D(0, foreislandy + dyf, zf);
                var wrapOffset = new Point3D(0, 0, 0);

                shadowWrap = new TubeWrapping(wrapStart, wrapEnd, initialIslandf, wrapOffset, dyf,
                    0.5, -Math.PI / 2, 180 / Math.PI);

                var centerCurve = shadowWrap.CenterCurve;
                // The center curve is added directly to the entity collection, not through
                // DrawEntity, so it gets no layer name, draw pass or selectable setting.
                vp.Entities.Add(centerCurve);

                var pair = shadowWrap.UnwrapMesh(OriginalMesh);
                var unwrappedVertices = pair.Item1;
                var unwrappedTriangles = pair.Item2;

                unwrappedMesh = new Mesh(unwrappedVertices, unwrappedTriangles);

                // The cage comes from the first AFOTrim modifier's HMeshIn when one exists on the
                // stack, and from OriginalMesh otherwise.
                var zprof = Piece.ModifierStack?.GetModifierDatas<AFOTrim.ModifierData>().FirstOrDefault();
                cageMesh = zprof != null ? zprof.HMeshIn.ToMesh() : OriginalMesh;
                var all4 = shadowWrap.UnwrapMesh(cageMesh);
                var unwrappedVertices4 = all4.Item1;
                var unwrappedTriangles4 = all4.Item2;
                var unwrapMesh4 = new Mesh(unwrappedVertices4, unwrappedTriangles4);

                // cage works in world space while unwrappedCage works in the unwrapped space of
                // the same cage mesh.
                cage = new Shrinkwrapper(cageMesh, 2.0);
                unwrappedCage = new Shrinkwrapper(unwrapMesh4, 2.0);

                cageMesh.Visible = true;
                cageMesh.SetColor(Color.FromArgb(64, Piece.Mesh.Color));
                DrawEntity(cageMesh, 0, false);
                chkShowCage.Enabled = true;
                chkShowCage.Visible = true;
            }
            else
            {
                // Without reversal no tube wrap is built, and OriginalMesh itself is drawn hidden
                // as the cage. The cage toggle is disabled and hidden because there is nothing
                // separate to show.
                unwrappedMesh = OriginalMesh.cc();
                unwrappedCage = new Shrinkwrapper(unwrappedMesh, 2.0);
                cageMesh = OriginalMesh;
                cageMesh.Visible = false;
                DrawEntity(cageMesh, 0, false);
                chkShowCage.Enabled = false;
                chkShowCage.Visible = false;
            }

            var topology = new TopologyData(OriginalMesh, null, false);
            topology.CompileVertexNormals();
            vertexNormals = topology.VertexNormals.ToArray();
        }

        /// <summary>
        /// The two UI blocks are marshalled with InvokeAsRequired, while UpdateCageAndDeform runs
        /// on the calling thread between them. pnlRevert visibility is recomputed from the piece
        /// here, overriding the constructor's variant-based setting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            UseHost(mf);
            PrepareEdit(piece, modifier, serializedParams);
            this.InvokeAsRequired(new Action(() => {
                foreach (var edgeNode in EdgeNodes)
                    edgeNode.EntitiesAreVisible = true;
                presetSelector.TextBoxText = modifier.Description;
                pnlRevert.Visible = Piece.NN.Boundary.Any();
            }));
            UpdateCageAndDeform(force: true, immediateRender: true);

            this.InvokeAsRequired(new Action(() => {
                Show(mf);
                Application.DoEvents();
            }));
        }

        /// <summary>
        ///  Assigns the command properties back to the modifier and closes the editor
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConfirmEdit()
        {
            string serializedParams = SavePresetString();
            if (presetSelector.TextBoxText != "")
            {
                modifier.Description = presetSelector.TextBoxText;
            }
            ShowVisibility();
            ResetPieceSelectable();
            mf.NoVerb();
            Hide();
            modifier.ConfirmedEdit(serializedParams);
        }

        /// <summary>
        /// Cancels property changes and closes the editor
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelEdit()
        {
            ShowVisibility();
            ResetPieceSelectable();
            mf.NoVerb();
            // Shrinkwrap edits write into live modifier data and mf.Pfd weights, so cancelling
            // must put back inputDataBeforeEdit, ogMetaWeights and ogTargetWeight.
            if (variant == Variants.Shrinkwrap)
            {
                shrinkwrapInputData = inputDataBeforeEdit;
                mf.Pfd.RswMetaWeights = ogMetaWeights;
                mf.Pfd.RswTargetWeight = ogTargetWeight;
            }
            Hide();
            modifier.CanceledEdit();
        }

        /// <summary>
        /// Runs the modifier without showing the form. The mesh is taken from Piece.Mesh.cc() into
        /// OriginalMesh and the layer is hidden. The apex joint is added only if not already
        /// present, so repeated calls do not draw it twice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public System.Threading.Tasks.Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            UseHost(mf);
            Piece = piece;
            OriginalMesh = Piece.Mesh.cc();
            this.modifier = modifier;
            loadedPresetData = null;
            ResetMesh();
            layer.Visible = false;
            if (!vp.Entities.Contains(ApexJoint))
            {
                DrawEntity(ApexJoint, 1, true);
            }
            CalculateCageAndDeform();
            // When no preset could be loaded from serializedParams, the current defaults are
            // serialized back onto the modifier, but only if it is a concrete Modifier.
            LoadPresetString(serializedParams, out var loadedPreset);
            UpdateCageAndDeform(force: true, immediateRender: true);
            if (!loadedPreset)
            {
                if (this.modifier is Modifier modifier0)
                {
                    var newSerializedParams = SavePresetString();
                    modifier0.SerializedParams = newSerializedParams;
                }
            }
            ShowVisibility();
            // All work is synchronous, so an already-completed task is returned.
            return System.Threading.Tasks.Task.FromResult(0);
        }
        #endregion
    }
}
