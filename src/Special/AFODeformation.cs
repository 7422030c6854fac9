/*
 * Windows Forms modifier agent that deforms a mesh by moving an apex node and its edge nodes, each
 * of which carries profile children. SavePresetString writes the control settings, the workpiece's
 * three reference foot points, the apex and one block per leaf edge as invariant-culture text.
 * LoadPresetString reads that text back and fits it to the current foot in one of three ways: by
 * translation, by axis scaling, or by mapping the preset's reference triangle onto the current
 * one. In wrapped mode, positions are saved in unwrapped form with a normal, and on load they are
 * re-anchored to the snap mesh by a raycast or a shrinkwrap. Loading runs between SetSilent and
 * PopSilent, then refreshes the controls and the preview.
 */
#region Using directives

using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;

using QuaviRio.Topology;
using QuaviRio.Utility;
using QuaviRio.Utility.Controls;
using QuaviRio.Modification;

using System;
using System.IO;
using System.Linq;using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

#endregion

namespace QuaviRio.Special
{
	[ModifierAgent("AFODeform")]
	public partial class AFODeformation : Form, IModifierAgent
	{
		#region Fields

		private bool suppressEvents;
		private Type modifierType;
		/// <summary>
		/// Chooses which variant block SavePresetString writes; only Displacement and Shrinkwrap
		/// are handled there.
		/// </summary>
		private Variants currentVariant;

		private MainForm mainForm;
		private MyViewportLayout viewport;
		private WorkPiece piece;
		private Mesh originalMesh;

		public Joint ApexJoint;
		private Mesh snapMesh;

		public Color ApexColor;
		public Color MidColorA;
		public Color MidColorE;
		public Color EdgeColor;

		public Layer layer;
		public string layerName;
		public int deformAttempts;

		private bool pendingUpdate;
		private bool pendingRebuild;

		/// <summary>
		/// Saved as DefPlane in Displacement presets; LoadPresetString negates its X when the
		/// preset's side differs from the workset's.
		/// </summary>
		private Vector3D defPlaneNormal;
		private Vector3D upDirection;
		private Vector3D sideDirection;
		private Plane basePlane;

		private Shrinkwrapper shrinkwrapper;
		private Shrinkwrapper secondaryShrinkwrapper;
		private Mesh unwrappedMesh;
		private Mesh shrunkenMesh;
		private Vector3D[] vertexNormals;
		private TubeWrapping tubeWrapping;

		public ApexNode ApexNode;
		public List<EdgeNode> EdgeNodes;
		private List<Node> allNodes;
		private Dictionary<PointNode, Point3D> nodeStartPositions;
		private Dictionary<ProfileNode, double> profileStartValues;
		private Point3D[] originalVertices;
		private TopologyData topology;
		private readonly Curve outlineCurve;

		private Shrinkwrapper previewShrinkwrapper;
		private Mesh previewMesh;
		private double[] vertexWeights;
		private double[] vertexOffsets;
		private double backOffset;
		private RswModifierData shrinkwrapData;
		private Shrinkwrapper planarShrinkwrapper;
		private InteractionState interactionState;

		private bool hasSnapTarget;
		private Point3D snapPoint;
		private Plane snapPlane;
		private Point3D dragOrigin;
		private Vector3D dragNormal;
		private Plane dragPlane;
		private Plane viewPlane;
		private double dragDistance;

		private System.Windows.Forms.Timer dynamicTimer;
		private bool isSelecting;
		private bool isMouseDown;
		private Rectangle selectionRectangle;
		private MouseButtons pressedButton;
		private Node hoveredNode;
		private bool isHovering;
		private Dictionary<Keys, Action> keyDictionary;

		private double referenceHeight;
		private Point3D guidePoint1;
		private Point3D guidePoint2;
		private Point3D guidePoint3;
		private Point3D guidePoint4;
		private Point3D guidePoint5;
		private Point3D guidePoint6;
		private Point3D guidePoint7;
		private Point3D guidePoint8;
		private Curve guideCurve1;
		private Curve guideCurve2;
		private Curve guideCurve3;
		private Curve guideCurve4;
		private Curve[] edgeCurves;
		private Curve[] profileCurves;
		private Curve[] previewCurves;
		private Mesh resultMesh;

		private IModifierCallback callback;
		private readonly string captionText;
		private readonly string statusText;
		private Stack<bool> silentStack;

		#endregion

		#region Designer fields

		private IContainer components;
		private Button okButton;
		private Button cancelButton;
		private Button resetButton;
		private Button previewButton;
		private BetterGroupBox planarGroupBox;
		private BetterGroupBox shrinkwrapGroupBox;
		private CheckBox planarOptionCCheckBox;
		private CheckBox planarOptionBCheckBox;
		private CheckBox planarOptionACheckBox;
		private BetterNumericUpDown planeXNumeric;
		private BetterNumericUpDown planeYNumeric;
		private BetterNumericUpDown planeZNumeric;
		private System.Windows.Forms.Timer updateTimer;
		private Button loadPresetButton;
		private System.Windows.Forms.Label planeXLabel;
		private System.Windows.Forms.Label planeYLabel;
		private System.Windows.Forms.Label planeZLabel;
		private RadioButton scaleRadio;
		private BetterGroupBox presetGroupBox;
		private System.Windows.Forms.ToolTip toolTip;
		private CheckBox advancedDeformCheckBox;
		private System.Windows.Forms.Label lodFactorLabel;
		private BetterNumericUpDown lodFactorNumeric;
		private FlowLayoutPanel presetModePanel;
		private CascadingFilePicker presetFilePicker;
		private RadioButton translateRadio;
		private System.Windows.Forms.Label backOffsetLabel;
		private System.Windows.Forms.Label backOffsetUnitLabel;
		private BetterNumericUpDown backOffsetNumeric;
		private RadioButton projectRadio;
		private FlowLayoutPanel optionsPanel;
		private System.Windows.Forms.Panel topPanel;
		private System.Windows.Forms.Panel bottomPanel;
		private CheckBox autoUpdateCheckBox;
		private CheckBox wrappedModeCheckBox;

		#endregion

		#region Presets

		public string PresetsFolder;
		public const string PresetsExtension = ".cmed";

		/// <summary>
		/// The extension fills both {0} slots, so the filter reads "(*.cmed)|*.cmed".
		/// </summary>
		public static readonly string PresetsFilter = "DUPS AFO preset files (*{0})|*{0}"
			.FormatInvariant(PresetsExtension);

		/// <summary>
		/// Writes header flags, the reference points, the advanced options and the apex, then the
		/// variant block, then a Chain block for each leaf edge with its profiles' U, Y and W.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string SavePresetString()
		{
			// Reading the position first makes a null ApexJoint fail before any text is written.
			_ = ApexJoint.Position;

			var edges = GetLeafs();

			var mtp1cc = mf.foot.Points.Mtp1;
			var mtp5cc = mf.foot.Points.Mtp5;
			var heelcc = mf.foot.Points.Heel;

			// The invariant culture keeps decimal separators the same on every locale, so presets
			// move between machines.
			using (var w = new StringWriter(CultureInfo.InvariantCulture))
			{
				w.Write("#AFO Preset file");

				// Keys are written as they stand: f8t carries the scale option and defwhenScaled
				// the translate option, so the triangle-mapping option is implied when both are
				// False.
				w.Write("\nf8t: {0}", scaleRadio.Checked);
				w.Write("\ndefwhenScaled: {0}", translateRadio.Checked);
				w.Write("\nzRight: {0}", mf.workset.IsRight);

				// These three points are what LoadPresetString maps from when fitting the preset
				// to another foot.
				SavePointNode("Mtp1cc", mtp1cc, false, w);
				SavePointNode("Mtp5cc", mtp5cc, false, w);
				SavePointNode("Heelcc", heelcc, false, w);

				w.WriteLine("\n");
				w.Write("\nAdvanced:");
				w.Write("\nAdvancedMode: {0}", WrappedMode);
				w.Write("\nAdvancedDefMode: {0}", advancedDeformCheckBox.Checked);
				w.Write("\nAdvancedLodFactor: {0}", (int) lodFactorNumeric.Value);
				w.WriteLine("\n");

				w.Write("\nApex:");
				if (WrappedMode)
				{
					// The unwrapped apex is saved with a normal so that loading can cast a ray
					// back onto the mesh.
					UnwrapPosition(ApexNode.Position, out var apex, out var apexNormal);
					SavePointNode("ApexPos", apex, true, w);
					SavePointNode("ApexNormal", apexNormal, true, w);
				}
				else
				{
					SavePointNode("ApexPos", ApexNode.Position, true, w);
				}

				w.WriteLine("\n");

				// Any other variant throws InvalidOperationException, and the partly written text
				// is discarded with the writer.
				switch (currentVariant)
				{
					case Variants.Displacement:
						w.Write("\nSO_Planar:");
						SavePointNode("DefPlane", defPlaneNormal, true, w);
						// The three planar flags share one line in the order A, B, C.
						w.Write("\n {0} {1} {2}", planarOptionACheckBox.Checked, planarOptionBCheckBox.Checked, planarOptionCCheckBox.Checked);
						w.WriteLine("\n");
						break;
					case Variants.Shrinkwrap:
						w.Write("\nShrinkwrap:");
						w.Write("\nBackOffset: {0}", backOffsetNumeric.Value);
						w.WriteLine("\n");
						break;
					default:
						throw new InvalidOperationException();
				}

				foreach (var c in edges)
				{
					w.Write("\nChain:");

					// Both branches use the key ApexPos; wrapped mode stores the joint's position
					// instead of the node's.
					if (WrappedMode)
						SavePointNode("ApexPos", c.Joint.Position, true, w);
					else
						SavePointNode("ApexPos", c.Position, true, w);

					w.Write("\n EntityW: {0}", c.W);
					// The token after the count and the two delimiter lines around the profiles
					// are written verbatim.
					w.Write("\n ProfileCount: {0} {1}", c.Children.Length, "%+w+%");
					w.Write("\n!+^++++");

					foreach (var profile in c.Children)
						w.Write("\n []++ {0} {1} {2}", profile.U, profile.Y, profile.W);

					w.Write("\n!++vv");

					w.WriteLine("\n");
				}

				return w.ToString();
			}
		}

		/// <summary>
		/// Loads a preset.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadPresetString(string data, out bool wasNative)
		{
			const string sCaption = "DUPS - Laste forinnstilling";

			// The finally block pairs this with PopSilent on every exit, including the early
			// return and the MissingInfo throw.
			SetSilent(true);
			wasNative = true;

			// Only this exception type is caught below and shown to the user; any other exception
			// propagates once finally has run.
			void MissingInfo(string msg) => throw new MissingInfoException(msg);

			try
			{
				/// Initialization
				Transformation transform = null;

				// Runs before the empty check, so empty data still clears the preview and, through
				// finally, refreshes it.
				ClearPreview();
				if (data.IsNullOrEmpty())
					return;

				var zRight = mf.workset.IsRight;

				var cMtp1 = mf.foot.Points.Mtp1.cc();
				var cMtp5 = mf.foot.Points.Mtp5.cc();
				var cHeel = mf.foot.Points.Heel.cc();

				var parser = new PresetParser(this, data);
				parser.Parse();

				if (parser.ApexPosition == null)
					MissingInfo("Mangler referansepunkt for prosjeksjonsmatrise (ApexPos)");

				var listMtp1 = new[]{parser.Mtp1, parser.Mtp5, parser.Heel};
				var listCmtp = new[]{cMtp1, cMtp5, cHeel};

				// Compared before the null checks: true only when all three preset points equal
				// the current ones under ==, as when a preset is reloaded on the workpiece it was
				// saved from.
				wasNative = listMtp1.Zip(listCmtp, (p, q) => p == q).All(same => same);

				if (listMtp1.Contains(null))
					MissingInfo("Mangler referansepunkt punkt i forinnstillingen.");
				if (listCmtp.Contains(null))
					MissingInfo("WorkPiece mangler punkt for prosjeksjonsmatrise.");

				// Maps the preset's Mtp1/Mtp5/Heel triangle onto the current one; used directly in
				// the third mode and for the apex target in translate mode.
				var projMatrix = Utils.MapBetweenTriangles(listMtp1, listCmtp, true);

				/// Matrix
				PointNode[] nodes;
				Point3D[] pts;
				if (translateRadio.Checked)
				{
					// The translation moves the current apex onto its projected image, and the
					// same shift is applied to the preset points below.
					var origApex = ((ApexNode) ApexJoint.EntityData).Position;
					var projectedApex = projMatrix*origApex;

					var tfm = new Translation(new Vector3D(origApex, projectedApex));

					transform = tfm;

					if (parser.IsRight != zRight)
					{
						// Mirror through the YZ plane at the projected apex, applied after the
						// translation.
						var mMirror = new Mirror(new Plane(projectedApex, Vector3D.AxisX));
						transform = mMirror*transform;
					}
				}
				else if (scaleRadio.Checked)
				{
					// The X scale is the ratio of the Mtp1–Mtp5 X spans, e.g. a current span of 90
					// against a preset span of 100 gives 0.9; equal preset X values give an
					// infinite or NaN factor, not an exception.
					var sx = (cMtp1.X - cMtp5.X)/(parser.Mtp1.X - parser.Mtp5.X);
					var sz = (cMtp1.Z + cMtp5.Z)/(parser.Mtp1.Z + parser.Mtp5.Z);
					transform = new Scaling(sx, 1.0, sz);
				}
				else
				{
					transform = projMatrix;
				}

				// Nodes and points pair by index: the apex first, then the edge nodes with the
				// edge points in parser order.
				nodes = Utils.Concat<PointNode>(new[] {ApexNode}, parser.EdgeNodes).ToArray();
				pts = Utils.Concat<Point3D>(new[] {parser.ApexPosition}, parser.EdgePoints).ToArray();

				if (WrappedMode)
				{
					var sx1 = transform.ScaleFactorX;
					var sy1 = transform.ScaleFactorY;
					var sz1 = transform.ScaleFactorZ;

					// For a pure scaling (sx, sy, sz) this makes all three factors sz, e.g. (0.9,
					// 1, 1.1) becomes a uniform 1.1.
					var inverseScale = new Scaling(sz1/sx1, sz1/sy1, 1.0);
					transform = inverseScale*transform;

					var pos3d = transform*parser.ApexPosition;
					var ev3d = parser.ApexNormal;
					// A null test on the normal; a preset without ApexNormal is placed by
					// transform alone, as in the unwrapped branch.
					if ((Point3D) ev3d == null)
					{
						foreach (var tpl in nodes.Zipper(pts))
						{
							var node = tpl.Item1;
							var pt = tpl.Item2;

							node.Position = transform*pt;
						}
					}
					else
					{
						Plane sPlane = null;

						// this is the same as planar mode, modified for this context and
						// without snapping logic
						if (RaycastMesh(snapMesh, pos3d, -40.0*ev3d, out var rOrig, out Vector3D rNormal))
						{
							sPlane = new Plane(rOrig, ev3d);
						}
						else
						{
							var apexPlane = new Plane(pos3d, ev3d);

							// On a miss, the apex is shrinkwrapped in unwrapped space and wrapped
							// back, and the transform is prefixed with an alignment from the apex
							// plane to the hit triangle's plane.
							var unwrappedPos = tubeWrapping.UnwrapVertex(pos3d);
							var ign1 = 0;
							Point3D ign2 = null;
							var shrunkenUnrotated = shrinkwrapper.ShrinkwrapInY(unwrappedPos, out ign1, out ign2);

							if (shrunkenUnrotated != null)
							{
								var shrunken = tubeWrapping.WrapVertex(shrunkenUnrotated);

								var sNormal = OriginalMesh.GetTriangleNormal(ign1);
								sPlane = new Plane(shrunken, sNormal);

								var align = new Align3D(apexPlane, sPlane);
								transform = align*transform;
							}
						}

						// If the shrinkwrap returned null, sPlane stays null here.
						var projectedPts = pts.Select(p => transform*p).ToArray();
						SnapProjectedEdgePoints(nodes, projectedPts, sPlane);
					}
				}
				else
				{
					foreach (var tpl in nodes.Zipper(pts))
					{
						var node = tpl.Item1;
						var pt = tpl.Item2;

						node.Position = transform*pt;
					}
				}

				// Runs after positioning in every mode, so only the plane normal gets this side
				// correction.
				if (parser.IsRight != zRight)
				{
					defPlaneNormal.X *= -1;
				}
			}
			catch (MissingInfoException ex)
			{
				// A failed load counts as native.
				wasNative = true;

				MessageBox.Show(ex.Message, sCaption);
			}
			finally
			{
				// Silent mode is popped before the controls and preview refresh, so both refreshes
				// run after success, the early return and failure alike.
				PopSilent();
				UpdateDisplacementControls();
				RefreshPreview();
			}
		}

		#endregion

		#region Design

		private bool AutoUpdate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => autoUpdateCheckBox.Checked;
		}

		private bool IsAfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => mf.workset.IsAFO;
		}

		/// <summary>
		/// True only for AFO worksets; the setter stores false for non-AFO worksets whatever value
		/// is given.
		/// </summary>
		bool WrappedMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => IsAfo && wrappedModeCheckBox.Checked;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => wrappedModeCheckBox.Checked = IsAfo && value;
		}

		#endregion

		#region Properties

		public MainForm mf
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => mainForm;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => mainForm = value;
		}

		public MyViewportLayout vp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => viewport;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => viewport = value;
		}

		public WorkPiece Piece
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => piece;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => piece = value;
		}

		public Mesh OriginalMesh
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => originalMesh;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => originalMesh = value;
		}

		#endregion

		#region Layer

		/// <summary>
		/// Returns -1 when no layer has this name, the value EnsureLayer tests for.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetLayerIndex()
		{
			return vp.Layers.IndexOf(layerName);
		}

		/// <summary>
		/// Reuses the layer named layerName if present, otherwise adds a visible blue one, so
		/// repeated calls never add duplicates.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EnsureLayer()
		{
			var index = vp.Layers.IndexOf(layerName);
			if (index != -1)
			{
				layer = vp.Layers[index];
				return;
			}

			layer = new Layer(layerName);
			layer.Visible = true;
			layer.Color = Color.Blue;
			vp.Layers.Add(layer);
		}

		#endregion

		#region Wrapping

		/// <summary>
		/// Unwraps the point, zeroes its unwrapped Y and wraps that base back, together with a copy
		/// one unit higher in Z; the two wrapped points give the axis direction at that height. The
		/// radial runs from the base to the point. The plane at the point spans the axis and the
		/// cross of radial with axis.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Plane GetWrappedPlane(Point3D point)
		{
			var unwrapped = tubeWrapping.UnwrapVertex(point);
			var baseUnwrapped = new Point3D(unwrapped.X, 0.0, unwrapped.Z);
			var aboveUnwrapped = new Point3D(unwrapped.X, 0.0, unwrapped.Z + 1.0);

			var baseWrapped = tubeWrapping.WrapVertex(baseUnwrapped);
			var aboveWrapped = tubeWrapping.WrapVertex(aboveUnwrapped);

			var axis = new Vector3D(baseWrapped, aboveWrapped).NormalizedOrThrow();
			var radial = new Vector3D(baseWrapped, point);

			// When the point coincides with its base, the camera's view normal with its axis
			// component removed serves as the radial; this throws if the view looks along the
			// axis.
			if (!radial.Normalize())
			{
				var viewNormal = vp.Camera.ViewNormal;
				radial = (viewNormal - viewNormal*axis*axis).NormalizedOrThrow();
			}

			var side = QuaviRio.Utility.Extensions.Cross(radial, axis).NormalizedOrThrow();
			return new Plane(point, axis, side);
		}

		#endregion
	}
}
