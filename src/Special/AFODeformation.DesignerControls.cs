using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using QuaviRio.Modification;
using QuaviRio.Topology;
using QuaviRio.Utility;
using QuaviRio.Utility.Controls;
using Point = System.Drawing.Point;

namespace QuaviRio.Special
{
	/// <summary>
	/// The members of AFODeformation that its other parts call and no part declared. The parts are
	/// versions of one class, so where a name stands for a field another part already holds it is
	/// that field under a second name.
	/// </summary>
	public partial class AFODeformation
	{
		/// <summary> The registry creates agents without arguments; this is the displacement variant. </summary>
		public AFODeformation() : this(typeof(AFODeformation))
		{
		}

		public ModifierFlags Flags => ModifierFlags.None;

		#region Designer controls (AFODeformation.Designer.cs builds them)

		private System.Windows.Forms.Timer TimerDefault;
		private CheckBox constraintCheckBox1, constraintCheckBox2, constraintCheckBox3;
		private RadioButton modeRadioButton1, modeRadioButton2, modeRadioButton3;
		private Button commandButton;
		private Label percentLabel1, percentLabel2;
		private BetterNumericUpDown percentUpDown;
		private FlowLayoutPanel smoothingPanel;
		private CheckBox smoothingCheckBox;
		private BetterNumericUpDown breakDistanceUpDown;
		private Label breakDistanceLabel;
		private BetterGroupBox modeGroupBox;
		private BetterGroupBox offsetGroupBox;
		private Label offsetLabel1, offsetLabel2, offsetLabel3;
		private BetterNumericUpDown offsetUpDown1, offsetUpDown2, offsetUpDown3;
		private Button presetButton1, presetButton2;
		private FlowLayoutPanel mainFlowPanel;
		private CheckBox optionCheckBox1, optionCheckBox2;
		private Panel percentPanel;
		private Panel buttonPanel;

		/// <summary> Points the designer fields of the other version (AFODeformation.cs) at the built controls. </summary>
		private void BindDesignerFields()
		{
			planarOptionACheckBox = constraintCheckBox1;
			planarOptionBCheckBox = constraintCheckBox2;
			planarOptionCCheckBox = constraintCheckBox3;
			planeXNumeric = offsetUpDown1;
			planeYNumeric = offsetUpDown2;
			planeZNumeric = offsetUpDown3;
			planeXLabel = offsetLabel1;
			planeYLabel = offsetLabel2;
			planeZLabel = offsetLabel3;
			updateTimer = TimerDefault;
			translateRadio = modeRadioButton1;
			scaleRadio = modeRadioButton2;
			projectRadio = modeRadioButton3;
			advancedDeformCheckBox = smoothingCheckBox;
			lodFactorLabel = breakDistanceLabel;
			lodFactorNumeric = breakDistanceUpDown;
			presetModePanel = smoothingPanel;
			optionsPanel = mainFlowPanel;
			backOffsetLabel = percentLabel1;
			backOffsetUnitLabel = percentLabel2;
			backOffsetNumeric = percentUpDown;
			topPanel = percentPanel;
			bottomPanel = buttonPanel;
			wrappedModeCheckBox = optionCheckBox1;
			autoUpdateCheckBox = optionCheckBox2;
		}

		// The same controls under the names the other parts use.
		CheckBox ChkX => constraintCheckBox1;
		CheckBox ChkY => constraintCheckBox2;
		CheckBox ChkZ => constraintCheckBox3;
		CheckBox x_deformations => constraintCheckBox1;
		CheckBox y_deformations => constraintCheckBox2;
		CheckBox z_deformations => constraintCheckBox3;
		BetterNumericUpDown NudX => offsetUpDown1;
		BetterNumericUpDown NudY => offsetUpDown2;
		BetterNumericUpDown NudZ => offsetUpDown3;
		BetterNumericUpDown numSpl => offsetUpDown1;
		BetterNumericUpDown numSpm => offsetUpDown2;
		BetterNumericUpDown numSpt => offsetUpDown3;
		CheckBox solutionModeDisplacement => smoothingCheckBox;
		BetterNumericUpDown solutionSteps => breakDistanceUpDown;
		BetterNumericUpDown epsilonInput => percentUpDown;
		CheckBox wrappedDeformation => optionCheckBox1;
		CheckBox solutionModeCaching => optionCheckBox2;
		CheckBox chkShowCage => optionCheckBox2;
		CascadingFilePicker presetSelector => presetFilePicker;
		Control groupBoxRestoreRegion => offsetGroupBox;
		Control pnlRevert => smoothingPanel;
		Control groupShrinkwrap => percentPanel;
		Control txtVarOffset => cancelButton;
		Control TrimBox => okButton;
		System.Windows.Forms.Timer timerSliderChanged;

		private void OkButton_Click(object sender, EventArgs e) => BtnConfirm_Click(sender, e);
		private void CancelButton_Click(object sender, EventArgs e) => BtnCancel_Click(sender, e);
		private void ConstraintCheckBox_CheckedChanged(object sender, EventArgs e) => CheckBoxXYZ_CheckedChanged(sender, e);
		private void OffsetUpDown_ValueChanged(object sender, EventArgs e) => NudXYZ_ValueChanged(sender, e);
		private void CommandButton_Click(object sender, EventArgs e) => BtnMirror2_Click(sender, e);
		private void PresetButton1_Click(object sender, EventArgs e) => OpenPresetsFolder_Click(sender, e);
		private void PresetButton2_Click(object sender, EventArgs e) => SavePreset_Click(sender, e);
		private void PercentUpDown_ValueChanged(object sender, EventArgs e) => TxtXLocation_ValueChanged(sender, e);
		private void SmoothingCheckBox_CheckedChanged(object sender, EventArgs e) => TxtXLocation_ValueChanged(sender, e);
		// The smoothing passes changed, so the cached smoothed vertices go.
		private void BreakDistanceUpDown_ValueChanged(object sender, EventArgs e) => UdAngleLocation_ValueChanged(sender, e);
		private void OptionCheckBox1_CheckedChanged(object sender, EventArgs e) => UdHeightLocation_ValueChanged(sender, e);
		private void AFODeformation_FormClosing(object sender, FormClosingEventArgs e) => AFODeformation_FormClosing_1(sender, e);

		private void SliderChangedTimer_Tick(object sender, EventArgs e)
		{
			timerSliderChanged.Stop();
			UpdateCageAndDeform(true, true);
		}

		#endregion

		#region State under the names of the other parts

		Type type { set => modifierType = value; }
		Variants variant { get => currentVariant; set => currentVariant = value; }
		IModifierCallback modifier { get => callback; set => callback = value; }
		Stack<bool> stateStack { set => silentStack = value; }
		Stack<bool> SilentBackup => silentStack;
		bool Silenced { get => suppressEvents; set => suppressEvents = value; }
		List<Node> NormalNodes { set => allNodes = value; }
		Dictionary<PointNode, Point3D> replNodes { set => nodeStartPositions = value; }
		Dictionary<PointNode, Point3D> ReferencePositions => nodeStartPositions;
		Dictionary<ProfileNode, double> BandArcHeightMap { set => profileStartValues = value; }
		Dictionary<ProfileNode, double> ReferenceU => profileStartValues;

		// The tube the AFO is unwrapped around, and the cage in both spaces.
		TubeWrapping shadowWrap { get => tubeWrapping; set => tubeWrapping = value; }
		TubeWrapping TubeWrapping => tubeWrapping;
		Shrinkwrapper unwrappedCage { set => shrinkwrapper = value; }
		Shrinkwrapper Shrinkwrap => shrinkwrapper;
		Shrinkwrapper cage { get => secondaryShrinkwrapper; set => secondaryShrinkwrapper = value; }
		Mesh cageMesh;
		/// <summary> The mesh a wrapped-mode pick lands on. </summary>
		Mesh PickMesh { get => cageMesh; set { if (value == null) EraseEntity(cageMesh); cageMesh = value; } }
		Mesh WrappedEntity => cageMesh;

		// The weight mesh built from the cage surface, its shrinkwrapper and the weight per vertex.
		Mesh WeightMesh { get => previewMesh; set => previewMesh = value; }
		Shrinkwrapper WeightShrinkwrapper { get => previewShrinkwrapper; set => previewShrinkwrapper = value; }
		/// <summary> Smoothed vertices, kept until the cage or the smoothing passes change. </summary>
		Point3D[] smoothedVertices;
		Point3D[] AngleCache { set => smoothedVertices = value; }
		/// <summary> Set while the deformation must not run. </summary>
		bool deformSuspended;
		/// <summary> Set while the piece shows a deformation. </summary>
		bool deformationShown;
		bool pieceWasSelectable;
		bool isFlashing;

		/// <summary> Height above the piece at which the cage is drawn. </summary>
		Vector3D S_HullAxisTangent;
		Vector3D spos, tans;
		Plane stablePlane;
		Plane DragPlane => stablePlane;
		Curve startingFootCurve;
		/// <summary> The falloff from the edge (V = 0) to the apex (V = 1). </summary>
		Curve FalloffCurve => startingFootCurve;
		double scaleFactor;
		string loadedPresetData;
		RswModifierData inputDataBeforeEdit;
		double[] ogMetaWeights;
		double ogTargetWeight;

		// Displacement of the apex (the preset's DefPlane vector) and the drag that sets it.
		Vector3D DisplacementVector { get => defPlaneNormal; set => defPlaneNormal = value; }
		Vector3D mainDirection { set => DisplacementVector = value; }
		Vector3D displacementStart = new Vector3D(0, 0, 0);
		Vector3D DisplacementStart => displacementStart;
		Point3D displacementOrigin;
		Point3D DisplacementOrigin => displacementOrigin;
		Plane apexPlane;
		Plane ApexPlane => apexPlane;
		Plane PerpendicularPlane;
		Point3D mouseDownPoint;
		Point3D MouseDownPoint => mouseDownPoint;
		Vector3D mouseDownNormal;
		/// <summary> Mean apex-to-edge distance when a profile slide starts. </summary>
		double meanEdgeDistance;
		double RadiusZ => meanEdgeDistance;
		bool isMovingNodes;
		bool IsMovingNodes { get => isMovingNodes; set => isMovingNodes = value; }
		bool leftMousePressed;
		bool PressedMouseL => leftMousePressed;
		Node activeNode;
		Node ActiveNode { get => activeNode; set => activeNode = value; }
		List<Node> selectedNodes = new List<Node>();
		List<Node> SelectedNodes => selectedNodes;
		/// <summary> Step of the arrow-key nudges of the cage, in mm. </summary>
		double nudgeStep = 1;

		// Bounds rectangle: its corners and lines, and the corners when a scale drag starts.
		Curve boundX0, boundX1, boundZ0, boundZ1;
		Curve[] boundingCurves, renderedFoot, renderedHull;
		Mesh surf;
		Point3D boundCornerX0Z0, boundCornerX0Z1, boundCornerX1Z0, boundCornerX1Z1;
		Point3D startCornerX0Z0, startCornerX0Z1, startCornerX1Z0, startCornerX1Z1;
		Point3D CornerX0Z0 => startCornerX0Z0;
		Point3D CornerX0Z1 => startCornerX0Z1;
		Point3D CornerX1Z0 => startCornerX1Z0;
		Point3D CornerX1Z1 => startCornerX1Z1;
		Entity[] boundsTable => new Entity[] { boundX0, boundX1, boundZ0, boundZ1 }.Where(c => c != null).ToArray();
		Curve[] EdgeCurves { set => UpdateEntities(ref edgeCurves, value, 1, false); }
		Curve[] ProfileCurves { set => UpdateEntities(ref profileCurves, value, 1, false); }

		// Point capture of the apex (TrackingPointSL).
		enum State { None, CapturingPoint }
		State WorkflowState;
		Plane trackingPlane;
		Point3D trackedPoint;

		enum InteractionState { }

		#endregion

		#region Edit modes

		enum ModificationModes { Nothing, Deform, Scale, MoveNodes, SlideProfileNodes, UpdateDisplacementVector, Pick }

		/// <summary> The edit modes under the names of the mouse handlers in AFODeformation.ViewportInput.cs. </summary>
		static class EditMode
		{
			public const ModificationModes None = ModificationModes.Nothing;
			public const ModificationModes Pick = ModificationModes.Pick;
			public const ModificationModes MovePoint = ModificationModes.MoveNodes;
			public const ModificationModes Slide = ModificationModes.SlideProfileNodes;
			public const ModificationModes MoveBound = ModificationModes.Scale;
			public const ModificationModes DisplaceApex = ModificationModes.UpdateDisplacementVector;
		}

		ModificationModes ModificationMode;

		void UpdateDrag(Point p) => OnMouseMove(p);

		void AbortEdit() => CancelModification();

		/// <summary> Ends a drag; a click in pick mode puts a new edge node there. </summary>
		void EndDisplacingLoop(Point p)
		{
			if (ModificationMode != ModificationModes.Pick)
			{
				OnMouseUp(p);
				return;
			}
			ModificationMode = ModificationModes.Nothing;
			if (PointUnderCursor(p, out var point))
			{
				CreateEdgeNode(point);
				UpdateCageAndDeform(true, true);
			}
		}

		/// <summary> The cursor on the cage (wrapped mode, unwrapped result) or on the floor plane. </summary>
		bool PointUnderCursor(Point p, out Point3D point)
		{
			if (WrappedMode)
			{
				point = null;
				if (!mf.PointOnEntity(PickMesh, p, out var position, out Vector3D normal))
					return false;
				point = tubeWrapping.UnwrapVertex(position);
				return true;
			}
			return vp.ScreenToPlane(p, DragPlane, out point);
		}

		/// <summary> Nodes win over the bound lines: true with the node whose joint is under the cursor. </summary>
		bool CheckBoundsHandlingFirst(Point p, out Node node) => TryGetNodeUnderCursor(p, out node);

		void SelectInsertCtrlNode(Node node, bool multiselect, bool enforceSelect) => AddSelectedNode(node, multiselect, enforceSelect);

		void SelectNode(Node node, bool multiselect, bool enforceSelect) => AddSelectedNode(node, multiselect, enforceSelect);

		IEnumerable<PointNode> CageBorder() => AllPointNodes();

		IModifierAgent CurrentModification() => AsModifierAgent;

		IModifierAgent GetCurrentState() => AsModifierAgent;

		// Keys of vp_KeyDown.
		void throngWithMercy() => AbortEdit();

		void removeSelectedFromCage()
		{
			RemoveSelectedNodes();
			UpdateCageAndDeform(true, true);
		}

		void addBorderToCage()
		{
			AddAllPointNodesToSelection();
			vp.Entities.Regen();
			vp.Refresh();
		}

		/// <summary> R: the edge nodes turn about the apex with the mouse, from where they are now. </summary>
		void triggerRigidity()
		{
			var mouse = vp.PointToClient(Cursor.Position);
			PerpendicularPlane = new Plane(ApexJoint.Position, Vector3D.AxisY);
			if (!vp.ScreenToPlane(mouse, PerpendicularPlane, out var p))
				return;
			mouseDownPoint = p;
			nodeStartPositions.Clear();
			foreach (var n in AllPointNodes())
				nodeStartPositions[n] = n.Position.cc();
			ModificationMode = ModificationModes.Deform;
		}

		void registerControlPoint()
		{
			if (PointUnderCursor(vp.PointToClient(Cursor.Position), out var point))
			{
				CreateEdgeNode(point);
				UpdateCageAndDeform(true, true);
			}
		}

		void deleteLastCtrlPt()
		{
			var last = EdgeNodes.LastOrDefault();
			if (last == null)
				return;
			ClearSelection();
			AddSelectedNode(last, false);
			RemoveSelectedNodes();
			UpdateCageAndDeform(true, true);
		}

		void pickNextPointto() => ModificationMode = ModificationModes.Pick;

		void discardActivePicking()
		{
			if (ModificationMode == ModificationModes.Pick)
				ModificationMode = ModificationModes.Nothing;
		}

		#endregion

		#region Cage

		/// <summary> The named forms of UpdateCageAndDeform: each flag that asks for a full update rebuilds the cage accurately and deforms. </summary>
		void UpdateCageAndDeform(bool force = false, bool immediateRender = false, bool calculateDomainAndCage = false,
			bool renderAfterUpdate = false, bool setFlag = false, bool enforceRebuild = false)
		{
			UpdateCageAndDeform(force || calculateDomainAndCage || enforceRebuild, true);
			if (immediateRender || renderAfterUpdate || setFlag)
			{
				vp.Entities.Regen();
				vp.Refresh();
			}
		}

		/// <summary> Works in the host form (and its viewport) that the stack passes. </summary>
		void UseHost(MainForm host)
		{
			mf = host;
			vp = host.vp;
		}

		/// <summary>
		/// What an edit needs before the editor shows: the piece, a copy of its mesh, the cage and
		/// the modifier's preset; the shrinkwrap variant keeps the data that a cancel puts back.
		/// </summary>
		void PrepareEdit(WorkPiece piece, IModifierCallback callback, string serializedParams)
		{
			Piece = piece;
			modifier = callback;
			OriginalMesh = Piece.Mesh.cc();
			ResetMesh();
			layer.Visible = true;
			if (!vp.Entities.Contains(ApexJoint))
				DrawEntity(ApexJoint, 1, true);
			if (variant == Variants.Shrinkwrap)
			{
				inputDataBeforeEdit = (RswModifierData)shrinkwrapInputData.Clone();
				ogMetaWeights = mf.Pfd.RswMetaWeights;
				ogTargetWeight = mf.Pfd.RswTargetWeight;
			}
			CalculateCageAndDeform();
			LoadPresetString(serializedParams, out _);
		}

		/// <summary> Starts from the piece's current mesh: fresh layer, no displacement, snap target and caches. </summary>
		void ResetMesh()
		{
			EnsureLayer();
			defPlaneNormal = new Vector3D(0, 0, 0);
			snapMesh = OriginalMesh;
			deformationShown = false;
			smoothedVertices = null;
			topology = null;
		}

		/// <summary> The piece is an AFO worked around its tube (wrapped mode). </summary>
		bool IsReversed() => WrappedMode;

		/// <summary> Hides the edge nodes once the edit or the apply is over (BeginEdit shows them). </summary>
		void ShowVisibility()
		{
			foreach (var edge in EdgeNodes)
				edge.EntitiesAreVisible = false;
			vp.Entities.Regen();
			vp.Invalidate();
		}

		void UpdateNodeFeature(Node node, Joint joint) => SetEntityData(node, joint);

		/// <summary> The frame at a point: the tube's in wrapped mode, else one parallel to the floor. </summary>
		Plane CurrentPlane(Point3D p) => WrappedMode ? GetWrappedPlane(p) : new Plane(p, Vector3D.AxisX, Vector3D.AxisZ);

		List<EdgeNode> CollectNodes() => GetSortedEdgeNodes();

		List<EdgeNode> GetLeafs() => GetSortedEdgeNodes();

		Curve CreateBoundLine(Point3D from, Point3D to) => makeLine(from, to);

		/// <summary> Where a node's line is drawn: unwrapped in wrapped mode (makeLine wraps it), else at cage height. </summary>
		Point3D LinePoint(PointNode node) => WrappedMode ? node.Position : node.Position + S_HullAxisTangent;

		/// <summary> The closed ring through the edge nodes. </summary>
		Curve[] TopCurves()
		{
			var edges = CollectNodes();
			return edges.Select((e, i) => makeLine(LinePoint(e), LinePoint(edges[(i + 1) % edges.Count]))).ToArray();
		}

		/// <summary> A line from every edge node to the apex. </summary>
		Curve[] TransitionCurves() => CollectNodes().Select(e => makeLine(LinePoint(e), LinePoint(ApexNode))).ToArray();

		void ShowCurves(Curve[] curves) => EdgeCurves = curves;

		void ShowTransitionCurves(Curve[] curves) => ProfileCurves = curves;

		void DeleteFromNodeList(Node node)
		{
			selectedNodes.Remove(node);
			ClearEntityData(node);
		}

		/// <summary> A deformation is due while one is shown or the displacement is not zero. </summary>
		bool NeedsDeformation() => deformationShown || !DisplacementVector.IsZero;

		RswModifierData GetCallback() => shrinkwrapInputData;

		/// <summary> Weight of a cage surface sample: the falloff curve at its V. </summary>
		double GetEntrance(PointUv uvPoint) => getCollapse(uvPoint);

		double VertexEntrance(int index) => cachedLength(index);

		void DeformCage(Transformation t) => Mirror(t);

		/// <summary> Removes every edge node and the preview geometry before a preset brings its own. </summary>
		void ClearPreview()
		{
			ClearSelection();
			foreach (var edge in EdgeNodes.ToArray())
			{
				foreach (var child in edge.Children)
					EraseEntity(child.Joint);
				EraseEntity(edge.Joint);
			}
			EdgeNodes.Clear();
			ShowCurves(Array.Empty<Curve>());
			ShowTransitionCurves(Array.Empty<Curve>());
			Surf = null;
		}

		/// <summary> Puts the joints of nodes a preset made into the viewport, then redraws. </summary>
		void RefreshPreview()
		{
			foreach (var edge in EdgeNodes)
				foreach (var joint in new[] { edge.Joint }.Concat(edge.Children.Select(c => c.Joint)))
					if (joint != null && !vp.Entities.Contains(joint))
						DrawEntity(joint, 1, true);
			vp.Entities.Regen();
			vp.Invalidate();
		}

		void ResetBounds() => UpdateBoundingRectangle();

		/// <summary> Clears the cage and puts the default ring of edge nodes around the apex. </summary>
		void ResetControlVectors()
		{
			ClearPreview();
			InitializeControlPoints();
		}

		/// <summary>
		/// With no edge nodes yet, puts eight around the apex: 25 mm away, or 60 degrees either side
		/// on the tube in wrapped mode.
		/// </summary>
		void InitializeControlPoints()
		{
			if (EdgeNodes.Count > 0)
				return;
			var c = ApexNode.Position;
			for (int i = 0; i < 8; i++)
			{
				var a = 2 * Math.PI * i / 8;
				var p = WrappedMode
					? new Point3D(c.X + 60 * Math.Sin(a), 0, c.Z + 25 * Math.Cos(a))
					: new Point3D(c.X + 25 * Math.Sin(a), 0, c.Z + 25 * Math.Cos(a));
				CreateEdgeNode(p);
			}
			RefreshPreview();
		}

		void MoveApex(Point3D position) => ApexNode.Position = position;

		/// <summary> A plane through the point facing the camera, for sliding profile nodes. </summary>
		Plane FindMeanPlaneFromPoint(Point3D p) => new Plane(p, vp.Camera.ViewNormal);

		void ChangeJointSize(Joint joint, double scale, bool redraw)
		{
			joint.Radius = 1.5 * scale;
			if (redraw)
				vp.Invalidate();
		}

		#endregion

		#region Wrapped frames

		/// <summary> The wrapped surface point over an unwrapped position, and the surface normal there. </summary>
		void GetSurfaceFrame(Point3D unwrapped, out Point3D origin, out Vector3D normal)
		{
			var p = Shrinkwrap.ShrinkwrapInY(unwrapped) ?? unwrapped.With(y: 30);
			origin = TubeWrapping.WrapVertex(p);
			normal = GetWrappedPlane(origin).AxisZ;
		}

		void GetWrappedFrame(Point3D unwrapped, out Point3D origin, out Vector3D normal) => GetSurfaceFrame(unwrapped, out origin, out normal);

		void UnwrapPosition(Point3D unwrapped, out Point3D origin, out Vector3D normal) => GetSurfaceFrame(unwrapped, out origin, out normal);

		/// <summary> The tube frame at a surface point, oriented so that its normal is the given one. </summary>
		Plane CreateFramePlane(Point3D origin, Vector3D normal)
		{
			var plane = GetWrappedPlane(origin);
			return plane.AxisZ * normal < 0 ? new Plane(origin, plane.AxisY, plane.AxisX) : plane;
		}

		Plane CreateWrappedPlane(Point3D origin, Vector3D normal) => CreateFramePlane(origin, normal);

		void SetWrappedPositions(PointNode[] nodes, Point3D[] wrapped, Plane plane) => slideCoordinates(nodes, wrapped, plane);

		/// <summary> Places nodes at wrapped points: slid onto the cage, or straight unwrapped without a plane. </summary>
		void SnapProjectedEdgePoints(PointNode[] nodes, Point3D[] wrapped, Plane plane)
		{
			if (plane != null)
			{
				slideCoordinates(nodes, wrapped, plane);
				return;
			}
			for (int i = 0; i < nodes.Length; i++)
				nodes[i].Position = tubeWrapping.UnwrapVertex(wrapped[i]);
		}

		bool RaycastMesh(Mesh mesh, Point3D point, Vector3D ray, out Point3D position, out Vector3D normal) =>
			HitTest(mesh, point, ray, out position, out normal);

		#endregion

		#region Apex point capture

		void HideMouseArrow() => Cursor.Hide();

		void StopWorkflow()
		{
			WorkflowState = State.None;
			Cursor.Show();
		}

		/// <summary> Moves the apex to the captured point and ends the capture. </summary>
		void AdjustingHead()
		{
			if (WorkflowState == State.CapturingPoint && trackedPoint != null)
				MoveApex(WrappedMode ? tubeWrapping.UnwrapVertex(trackedPoint) : trackedPoint);
			StopWorkflow();
		}

		void UpdateForcedDimensions() => UpdateBoundingRectangle();

		#endregion

		#region Presets

		private struct SerializationState
		{
			public StringWriter Writer;
		}

		private struct JointInfo
		{
			public Point3D Center;
		}

		/// <summary> Texts of the preset writer. </summary>
		private static class Resources
		{
			public const string PointArgumentNameCannotBeNull = "point";
			public const string SerializedPoint = "{0}, {1}, {2}";
		}

		/// <summary> Writes one point of a preset on a line of its own. </summary>
		void SavePointNode(string label, Point3D point, bool throwIfNull, StringWriter writer)
		{
			if (point == null && !throwIfNull)
				return;
			writer.Write("\n");
			var state = new SerializationState { Writer = writer };
			WritePoint(label, point, throwIfNull, ref state);
		}

		/// <summary> A 2D point written as a tuple, for the starting foot curve. </summary>
		private class TupleP3 : Point3D
		{
			public TupleP3(double x, double y) : base(x, y, 0)
			{
			}

			public static implicit operator TupleP3((double X, double Y) t) => new TupleP3(t.X, t.Y);
		}

		public partial class PresetParser
		{


			bool ToBool(string s) => ParseBool(s);
			int ToInt(string s) => ParseInt(s);
			decimal ToDecimal(string s) => ParseDecimal(s);
			Point3D Point() => ParsePoint3D();
			Vector3D Vector() => ParseVector3D();
			// A key followed by "+" opens a block of its own; one followed by "=" has a value.
			void UnknownKey(string key) => ParseLine2(key);
			void UnknownValue(string key) => ParseLine(key);
			ParsePresetException WrongWord(int index, string[] expected) => QuotedExpectedException(index, expected);
			ParsePresetException WrongFormat(int index, string[] expected) => ExpectedException(index, expected);
		}

		#endregion
	}

	/// <summary> AFODeformation in its shrinkwrap variant. </summary>
	[ModifierAgent("AFORegionShrinkwrap")]
	public class AFORegionShrinkwrap : AFODeformation
	{
		public AFORegionShrinkwrap() : base(typeof(AFORegionShrinkwrap))
		{
		}
	}
}
