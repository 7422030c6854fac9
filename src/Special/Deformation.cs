/*
 * Hosts a dialog that deforms a mesh and keeps its helper geometry in the viewport in step with
 * its fields. Point clouds, curve arrays and meshes are swapped through setters that take the old
 * entity out of the viewport and add the new one, using two helpers that run on the viewport's
 * thread. Presets are plain text made of blocks ended by "===" lines. A saved preset holds the
 * three foot reference points, mode flags, the apex position, settings for the active variant and
 * the edge nodes with their children. Loading maps the saved reference triangle onto the current
 * one and moves the nodes by a transformation chosen from the checked mode radio.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;
using devDept.Geometry;
using System.Diagnostics;
using System.Threading;
using System.IO;
using QuaviRio.Modification;
using QuaviRio.Utility;
using QuaviRio.Utility.Controls;
using QuaviRio.Special;
using devDept.Eyeshot.Translators;
using QuaviRio.Topology;

namespace QuaviRio.Special
{
    [ModifierAgent("Deform", AlternativeNames = new[] { "Deformation" })]
    public partial class Deformation : Form, IModifierAgent, ISpecialForm
    {
        // Set for the length of LoadPresetString and cleared before its final preview refresh, so
        // other code can tell a preset load from user edits.
        private bool isLoadingPreset;
        private Type agentType;
        private Variants variant;
        public string PresetsFolder;

        public const string PresetsExtension = ".cmed";
        public static readonly string PresetsFilter;

        private MainForm hostForm;
        private MyViewportLayout viewportLayout;
        private Mesh originalMeshBacking;

        public Joint Apex;
        public Color ApexColor;
        public Color MidColorA;
        public Color MidColorE;
        public Color EdgeColor;

        public Layer layer;
        public string layerName;
        public int deformAttempts;

        private bool deformLocked;
        private bool hasDeformedVertices;

        /// <summary> Returns the index of layer with name <paramref name="layerName"/> in the layer collection. </summary>
        public int GetLayerIndex() => ((ViewportLayout)Viewport).Layers.IndexOf(layerName);

        /// <summary> Tworzy nowy layer albo znajduje istniejący i cache'uje go w polu {@link #layer}. </summary>
        private void EnsureLayer()
        {
            // Reuses an existing layer of that name so repeated calls never add duplicates; either
            // branch leaves the field pointing at the layer in the collection.
            int i = ((ViewportLayout)Viewport).Layers.IndexOf(layerName);
            if (i != -1)
            {
                layer = ((ViewportLayout)Viewport).Layers[i];
            }
            else
            {
                // A missing layer is created visible and blue and added to the viewport's
                // collection.
                layer = new Layer(layerName)
                {
                    Visible = true,
                    Color = Color.Blue
                };
                ((ViewportLayout)Viewport).Layers.Add(layer);
            }
        }

        // The old cloud is taken out of the viewport before the field changes, so at most one
        // primary cloud is shown; setting null only removes it.
        public PointCloud PrimaryPointCloud
        {
            get { return primaryPointCloud; }
            set
            {
                if (primaryPointCloud != null)
                {
                    RemoveFromViewport(primaryPointCloud);
                }
                primaryPointCloud = value;
                if (value != null)
                {
                    AddToViewport(primaryPointCloud);
                }
            }
        }
        public PointCloud SecondaryPointCloud
        {
            get { return secondaryPointCloud; }
            set
            {
                if (secondaryPointCloud != null)
                {
                    RemoveFromViewport(secondaryPointCloud);
                }
                secondaryPointCloud = value;
                if (value != null)
                {
                    AddToViewport(secondaryPointCloud);
                }
            }
        }
        // Exposed through Get/Set methods rather than a property; the setter removes every
        // non-null curve of the old array and adds every non-null curve of the new one, skipping
        // null slots.
        private Curve[] GetLeftCurves()
        {
            return leftCurves;
        }
        private void SetLeftCurves(Curve[] value)
        {
            if (leftCurves != null)
            {
                for (int i = 0; i < leftCurves.Length; ++i)
                {
                    if (leftCurves[i] != null)
                    {
                        RemoveFromViewport(leftCurves[i]);
                    }
                }
            }
            leftCurves = value;
            if (leftCurves != null)
            {
                for (int i = 0; i < leftCurves.Length; ++i)
                {
                    if (leftCurves[i] != null)
                    {
                        AddToViewport(leftCurves[i]);
                    }
                }
            }
        }
        private Curve[] GetRightCurves()
        {
            return rightCurves;
        }
        private void SetRightCurves(Curve[] value)
        {
            if (rightCurves != null)
            {
                for (int i = 0; i < rightCurves.Length; ++i)
                {
                    if (rightCurves[i] != null)
                    {
                        RemoveFromViewport(rightCurves[i]);
                    }
                }
            }
            rightCurves = value;
            if (rightCurves != null)
            {
                for (int i = 0; i < rightCurves.Length; ++i)
                {
                    if (rightCurves[i] != null)
                    {
                        AddToViewport(rightCurves[i]);
                    }
                }
            }
        }
        // An assigned surface is made non-selectable and tinted green with alpha 64 of 255, so it
        // stays see-through and cannot be picked in the viewport.
        public Mesh Surf
        {
            get { return surfaceMesh; }
            set
            {
                if (surfaceMesh != null)
                {
                    RemoveFromViewport(surfaceMesh);
                }
                surfaceMesh = value;
                if (value != null)
                {
                    surfaceMesh.Selectable = false;
                    surfaceMesh.SetColor(Color.FromArgb(64, Color.Green));
                    AddToViewport(surfaceMesh);
                }
            }
        }
        public Mesh Box
        {
            get { return boxMesh; }
            set
            {
                if (boxMesh != null)
                {
                    RemoveFromViewport(boxMesh);
                }
                boxMesh = value;
                if (value != null)
                {
                    AddToViewport(boxMesh);
                }
            }
        }
        private Line cageEdge1, cageEdge2, cageEdge3;
        private Line bottomGuideLine;
        private WorkPiece workPiece;
        // Unlike the display setters above, assigning a piece only stores it and touches no
        // viewport entity.
        public WorkPiece Piece
        {
            get => workPiece;
            set
            {
                workPiece = value;
            }
        }
        
        private IModifierCallback callback;
        private readonly string defaultTitle;
        private readonly string serializedNameValue;
        
        private RswModifierData rswData;
        private MouseButtons mouseDownButtons;
        private MouseButtons mouseUpButtons;
        private bool isDraggingHandles;
        private bool isDraggingFloor;
        private Point3D cursorPoint;
        public ApexNode ApexNode;
        public List<EdgeNode> EdgeNodes;
        private Point3D[] cageVertices;
        private TopologyData topology;
        private SortedSet<int>[] smoothingNeighbors;

        public string SavePresetString()
        {
            // Reads Apex.Position before the writer is created, so a null Apex throws before any
            // text is built.
            _ = Apex.Position;

            List<Joint> edges = SortedEdges();

            var mt1 = HostForm.foot[RefPoint.Mtp1];
            var mt5 = HostForm.foot[RefPoint.Mtp5];
            var heel = HostForm.foot[RefPoint.Heel];

            using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
            {
                sw.Write("type:");
                // Booleans are written by TextWriter as "True" or "False", so the first line reads
                // like "type:Immutable: True, Custom: False, Right: False".
                sw.Write("Immutable: "); sw.Write(firstModeRadio.Checked);
                sw.Write(", Custom: "); sw.Write(apexRadioButton.Checked);
                sw.Write(", Right: "); sw.WriteLine(HostForm.workset.IsRight);
                // The three reference points are saved so LoadPresetString can map them onto the
                // current foot's points.
                WritePoint(sw, "FP1", mt1, false);
                WritePoint(sw, "FP5", mt5, false);
                WritePoint(sw, "Calc", heel, false);
                sw.WriteLine("===");

                sw.Write("Debug: "); sw.Write(enabledCheck.Checked);
                sw.Write(", KClusterCount: "); sw.Write((int)attemptsUpDown.Value);
                sw.WriteLine("===");

                sw.Write("Apex position: ");
                WritePoint(sw, "Apex.Position", Apex.Position, true);
                sw.WriteLine("===");

                // Only the block for the active variant is written; any variant other than
                // Displacement or Shrinkwrap throws, and nothing is returned.
                if (variant == Variants.Displacement)
                {
                    sw.Write("Offset: ");
                    WritePoint(sw, "OnlyOffset", displacement, true);

                    sw.Write(", Soft: "); sw.Write(firstFlagBox.Checked); sw.Write(", Lat: "); sw.Write(lockCheckBox.Checked); sw.Write(", Med: "); sw.Write(optionCheckA.Checked);
                    sw.WriteLine("===");
                }
                else if (variant == Variants.Shrinkwrap)
                {
                    sw.Write("NSWRadius: ");
                    sw.Write(offsetUpDown.Value);
                    sw.WriteLine("===");
                }
                else
                    throw new InvalidOperationException();

                // Edges come in SortedEdges order, and each joint's EntityData must be an EdgeNode
                // or the cast throws.
                foreach (var node in edges)
                {
                    var d = (EdgeNode)node.EntityData;

                    sw.Write("Edge position: ");
                    WritePoint(sw, "Apex.Position", d.Position, true);
                    sw.Write(", w: "); sw.Write(d.W);

                    sw.Write(", Count: "); sw.Write(d.Children.Length); sw.Write(", Y U W");
                    sw.WriteLine();
                    // Each child goes on its own line as three space-separated values, in the
                    // order U, Y, W as written below.
                    foreach (var h in d.Children)
                    {
                        sw.Write(h.U); sw.Write(' '); sw.Write(h.Y); sw.Write(' '); sw.Write(h.W); sw.WriteLine();
                    }
                    sw.WriteLine("===");
                }

                return sw.ToString();
            }
        }

        public void LoadPresetString(string data)
        {
            isLoadingPreset = true;

            // Empty data skips parsing and applies the defaults; isLoadingPreset is still set and
            // cleared around it.
            if (data.IsNullOrEmpty())
            {
                ApplyPresetDefaults();
            }
            else
            {
                // Preview and deformation are reset before parsing, so the loaded nodes start from
                // an undeformed state.
                UpdatePreview();
                ResetDeformation();

                // Clears the mode radios to translate mode; after LoadSettings, whichever of
                // apexRadioButton or firstModeRadio is checked selects the transformation below.
                translateRadioButton.Checked = true;
                firstModeRadio.Checked = false;
                apexRadioButton.Checked = false;

                var thisIsRight = HostForm.workset.IsRight;
                Point3D mt1 = HostForm.foot[RefPoint.Mtp1].cc(), mt5 = HostForm.foot[RefPoint.Mtp5].cc(), heel = HostForm.foot[RefPoint.Heel].cc();

                var readIsRight = false;
                Point3D mt1Old = null, mt5Old = null, heelOld = null;
                LoadSettings(data, out readIsRight, out mt1Old, out mt5Old, out heelOld);

                string title = "Deformation";
                string msgf = "Failed to read MT1, MT5 or Heel";
                var readOld = new[] { mt1Old, mt5Old, heelOld };
                var curNew = new[] { mt1, mt5, heel };

                // A null among the saved or current reference points only shows a message; nodes
                // and displacement are left untransformed.
                if (readOld.Contains(null))
                {
                    MessageBox.Show(msgf + "in loaded preset (missing from preset file?).", title);
                }
                else if (curNew.Contains(null))
                {
                    MessageBox.Show(msgf + " in workspace initializing anatomy ring (check left foot workspace).", title);
                }
                else
                {
                    Transformation transformation;
                    // Maps the saved triangle (MT1, MT5, heel) onto the current one; this map is
                    // used directly in the fallback mode and only moves the apex in apex mode.
                    var basisMap = Utils.MapBetweenTriangles(readOld, curNew, true);

                    if (apexRadioButton.Checked)
                    {
                        // Apex mode moves every node by one translation, from the saved apex
                        // position to where the triangle map sends it, so node shapes keep their
                        // form.
                        Point3D oldC = ((ApexNode)Apex.EntityData).Position;
                        Point3D newC = basisMap * oldC;

                        transformation = new Translation(new Vector3D(oldC, newC));

                        // When the saved foot side differs from the workspace side, the translated
                        // nodes are also mirrored in the plane through the new apex with normal X.
                        if (readIsRight != thisIsRight)
                            transformation = new Mirror(new Plane(newC, Vector3D.AxisX)) * transformation;
                    }
                    else if (firstModeRadio.Checked)
                    {
                        // Scales X by the ratio of MT1-MT5 X spans and Z by the ratio of MT1+MT5 Z
                        // sums, leaving Y at 1; e.g. new X 100 and 20 against saved 90 and 10
                        // gives 80/80 = 1.
                        var scaleX = (mt1.X - mt5.X) / (mt1Old.X - mt5Old.X);
                        var scaleZ = (mt1.Z + mt5.Z) / (mt1Old.Z + mt5Old.Z);
                        transformation = new Scaling(scaleX, 1, scaleZ);
                    }
                    else
                    {
                        transformation = basisMap;
                    }

                    TransformNodes(transformation);

                    // The displacement vector is not moved by TransformNodes, so only its X sign
                    // is flipped when the side differs, after the nodes are placed.
                    if (readIsRight != thisIsRight)
                        displacement.X *= -1;

                    UpdateDisplacementControls();
                }
            }
            // Cleared before the last UpdatePreview, so that refresh runs as a normal update on
            // both the empty and the parsed path.
            isLoadingPreset = false;

            UpdatePreview();
        }

        public MainForm HostForm
        {
            get { return this.hostForm; }
            set { this.hostForm = value; }
        }

        public MyViewportLayout Viewport
        {
            get { return this.viewportLayout; }
            set { this.viewportLayout = value; }
        }

        public Mesh OriginalMesh
        {
            get { return this.originalMeshBacking; }
            set { this.originalMeshBacking = value; }
        }

        // Backing fields for the display properties above; assigning them directly bypasses the
        // viewport add and remove.
        private PointCloud primaryPointCloud;
        private PointCloud secondaryPointCloud;
        private Mesh surfaceMesh;
        private Curve[] leftCurves;
        private Curve[] rightCurves;
        private Mesh boxMesh;

        // Saved with presets only for the Displacement variant, and its X is negated when a preset
        // from the other foot side is loaded.
        private Vector3D displacement;
        private Vector3D normalVector;
        private Plane dragPlane, floorPlane;

        private Point3D dragPoint, pressPoint;
        
        private bool applyBufferedPositions;

        private List<Joint> selectedJoints;
        private List<Point3D> sampledPoints, controlPoints;
        private List<Joint> anchorJoints;
        private List<Point3D> selectedPositions;

        private Point3D handleStartA, handleStartB;
        private bool handlesMoved;

        private double[] displacementValues;
        private double displacementScale;

        // Every viewport add and remove by the setters above goes through these two helpers, so
        // calls from other threads are passed to InvokeAsRequired.
        private void AddToViewport(Entity entity)
        {
            Viewport.InvokeAsRequired(() => { Viewport.Entities.Add(entity); });
        }

        private void RemoveFromViewport(Entity entity)
        {
            Viewport.InvokeAsRequired(() => Viewport.Entities.Remove(entity));
        }

        // Designer-created controls; several are read directly by SavePresetString, so renaming or
        // removing them changes the preset text.
        private IContainer components;
        private Button okButton;
        private Button cancButton;
        private Button saveButton;
        private Button cancelButton;
        private BetterGroupBox modeGroupBox;
        private BetterGroupBox displacementGroup;
        private CheckBox optionCheckA;
        private CheckBox lockCheckBox;
        private CheckBox firstFlagBox;
        private BetterNumericUpDown amountUpDown;
        private BetterNumericUpDown stiffnessUpDown;
        private BetterNumericUpDown iterationsUpDown;
        private System.Windows.Forms.Timer updateTimer;
        private Button browseButton;
        private Label apexLabel;
        private Label amountLabel;
        private Label stiffnessLabel;
        private RadioButton firstModeRadio;
        private BetterGroupBox variantGroupBox;
        private ToolTip tooltip;
        private CheckBox enabledCheck;
        private Label attemptsLabel;
        private BetterNumericUpDown attemptsUpDown;
        private FlowLayoutPanel displacementPanel;
        private CascadingFilePicker presetPicker;
        private RadioButton apexRadioButton;
        private Label offsetLabel;
        private Label iterationsLabel;
        private BetterNumericUpDown offsetUpDown;
        private RadioButton translateRadioButton;
        private FlowLayoutPanel variantPanel;
        private Panel leftPanel;
        private Panel rightPanel;
    }
}
