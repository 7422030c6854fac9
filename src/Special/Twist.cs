/*
 * Interactive and batch tool that twists a workpiece mesh about an axis running from under the
 * heel, at Z = 0, to a point between the first and fifth metatarsal landmarks. The whole mesh can
 * be rotated (wedge), or the rotation can be faded out along Z (posting). Parameters live in the
 * form's controls and are exposed as JSON properties. Apply runs the twist headless from stored
 * JSON. BeginEdit shows the form, where each control change goes through AnyFieldChanged into
 * TwistHeel, until ConfirmEdit or CancelEdit reports back through the modifier callback.
 */
namespace QuaviRio.Special
{
	using devDept.Eyeshot.Entities;
	using devDept.Geometry;
	using Newtonsoft.Json;
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using QuaviRio.Modification;
	using QuaviRio.Utility;
	using static QuaviRio.Utility.Extensions;

	/// <summary>
	/// Only the [JsonProperty] members are serialized, and each one reads and writes its UI control
	/// directly, so the controls are the single store of parameters.
	/// </summary>
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	[ModifierAgent(nameof(Twist))]
	public class Twist : Form, ISpecialForm, IModifierAgent
	{
		#region Constructor and Initialization

		MainForm hostForm;
		/// <summary>
		/// The setter also takes the host's viewport and makes the host the owner, so HostForm must
		/// be set before anything uses Viewport.
		/// </summary>
		public MainForm HostForm
		{
			get { return hostForm; }
			set
			{
				this.hostForm = value;
				this.Viewport = hostForm.Viewport;
				this.Owner = hostForm;
			}
		}

		MyViewportLayout viewport;
		public MyViewportLayout Viewport { get { return viewport; } set { viewport = value; } }

		/// <summary>
		/// TwistHeel always starts from these vertices, so repeated runs do not stack twists on top
		/// of each other.
		/// </summary>
		private Mesh originalMesh;
		public Mesh OriginalMesh { get { return originalMesh; } set { originalMesh = value; } }

		private WorkPiece piece;
		public WorkPiece Piece { get { return piece; } set { piece = value; } }

		/// <summary>
		/// Rotation axis drawn in the viewport while the form is visible, and null when it is not
		/// drawn.
		/// </summary>
		public Line axle;

		private Dictionary<WedgeType, RadioButton> variantRadios;
		private Dictionary<WedgeType, string> variantNames;
		private IModifierCallback modifierCallback;
		/// <summary>
		/// Cleared while code itself sets controls, so AnyFieldChanged neither recurses nor re-runs
		/// the twist mid-load.
		/// </summary>
		private bool doUpdates = true;

		[JsonProperty]
		double Elevation
		{
			get => (double)fieldHeight.Value;
			set => fieldHeight.Value = (decimal)value;
		}

		[JsonProperty]
		double Angle
		{
			// The control holds degrees within ±90, while the property works in radians, e.g. 15°
			// gives about 0.2618.
			get => (double)fieldAngle.Value * Math.PI / 180; 
			set => fieldAngle.Value = (decimal)(value / Math.PI * 180);
		}

		[JsonProperty]
		double DistalEndLaterality
		{
			// Track bar position over its maximum of 60, e.g. 30 gives 0.5; the setter rounds
			// back, so 0.5 gives 30.
			get => (double) uiSplit.Value / uiSplit.Maximum;
			set => uiSplit.Value = (int)Math.Round(value * uiSplit.Maximum);
		}

		public enum WedgeType { Wedge, ForefootPosting, RearfootPosting }

		[JsonProperty]
		WedgeType Variant
		{
			// Enumerate radio buttons and pick the one that's Checked
			get
			{
				foreach (var (type, radio) in this.variantRadios)
				{
					if (radio.Checked)
						return type;
				}
				// Falls back to Wedge when no radio is checked.
				return WedgeType.Wedge;
			}

			// Pick appropriate radio button and set it Checked
			set => GetValueOrDefault(this.variantRadios, value, uiModeWedge).Checked = true;
		}


		[JsonProperty]
		bool IsLateral
		{
			get => radioLateral.Checked;
			// Both radios sit in groupStance, so checking one unchecks the other.
			set => (value ? radioLateral : radioMedial).Checked = true;
		}

		public Twist()
		{
			InitializeComponent();

			// Fix scroll wheel eating up field values
			fieldHeight.MouseWheel += Utils.ScrollFix;
			uiSplit.MouseWheel += Utils.ScrollFix;
			fieldAngle.MouseWheel += Utils.ScrollFix;


			// Forefoot posting uses uiModeProximal and rearfoot posting uses uiModeDistal.
			variantRadios = new Dictionary<WedgeType, RadioButton>()
			{
				{WedgeType.ForefootPosting, uiModeProximal},
				{WedgeType.RearfootPosting, uiModeDistal},
				{WedgeType.Wedge, uiModeWedge},
			};
			variantNames = new Dictionary<WedgeType, string>()
			{
				{WedgeType.ForefootPosting, "Modifier_ForefootPosting_Name"},
				{WedgeType.RearfootPosting, "Modifier_RearfootPosting_Name"},
				{WedgeType.Wedge, "Modifier_Wedge_Name"},
			};
		}

		/// <summary>
		/// Each setter changes a control and fires AnyFieldChanged, so callers are expected to
		/// clear doUpdates first, as LoadParameters does.
		/// </summary>
		public void LoadDefaultValues()
		{
			Angle = 0;
			Elevation = 10;          // mm

			DistalEndLaterality = 0.5;
			Variant = WedgeType.Wedge;
			IsLateral = false;
		}

		#endregion
		#region IModifierAgent

		public ModifierFlags Flags => ModifierFlags.None;

		/// <summary>
		/// The form is never shown here, so TwistHeel skips drawing the axle and refreshing the
		/// viewport; the work is synchronous and returns a completed task.
		/// </summary>
		public Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
		{
			this.HostForm = mf; Piece = piece; modifierCallback = modifier;
			OriginalMesh = Piece.Mesh;
			LoadParameters(serializedParams);
			TwistHeel();
			UpdateDescription();
			return Task.FromResult(0);
		}

		/// <summary>
		/// The order matters: HostForm must be set before SpecialStart uses it, and Show comes
		/// before TwistHeel so Visible is true and the axle is drawn.
		/// </summary>
		public void BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
		{
			this.HostForm = mf; Piece = piece;
			OriginalMesh = Piece.Mesh.cc();
			modifierCallback = modifier;
			SpecialStart();
			LoadParameters(serializedParams);
			this.Show();
			TwistHeel();
		}

		/// <summary>
		/// The axle is removed before the parameters are serialized and handed to the callback.
		/// </summary>
		public void ConfirmEdit()
		{
			SpecialStop(true);
			UpdateDescription();
			modifierCallback.ConfirmedEdit(SerializeParameters());
			Hide();
		}

		public void CancelEdit()
		{
			SpecialStop(false);
			modifierCallback.CanceledEdit();
			Hide();
		}

		public void UpdateDescription()
		{
			// Stance text is left out below 0.01 rad (about 0.57°). For example, lateral at -10°
			// gives "Modifier_Wedge_Name 10.0° Modifier_Twist_Lateral".
			var stance = Math.Abs(Angle) < 0.01 ? "" : IsLateral ? "Modifier_Twist_Lateral" : "Modifier_Twist_Medial";
			var a = Math.Abs(Angle) * 180 / Math.PI;
			var description = $"{GetVariantName()} {a:F1}° {stance}";
			modifierCallback.Description = description;
		}

		#endregion
		#region Form management

		/// <summary>
		/// Defaults are loaded first, so keys missing from the JSON keep their default values;
		/// PopulateObject then goes through the property setters onto the controls.
		/// </summary>
		private void LoadParameters(string serializedParams)
		{
			doUpdates = false;

			LoadDefaultValues();
			if (!serializedParams.IsNullOrEmpty())
				JsonConvert.PopulateObject(serializedParams, this);

			// Keeps the sign convention that a lateral stance means a non-positive angle.
			if (IsLateral && Angle > 0)
				Angle *= -1;

			this.UpdateHeightDifferenceText();

			doUpdates = true;
		}

		string SerializeParameters()
		{
			return JsonConvert.SerializeObject(this);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Closing by the user counts as a cancel, and the form is hidden rather than disposed
			// so it can be reused.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				CancelEdit();
			}
			else base.OnFormClosing(e);
		}

		public void SpecialInit()
		{
		}

		public void SpecialStart()
		{
			HostForm.UpdateViewport(null, false);
			HostForm.makeGridVisible(1);

			Viewport.Entities.Regen();
			Viewport.Refresh();
		}

		public void SpecialStop(bool apply)
		{
			if (axle != null)
			{
				Viewport.Entities.Remove(axle);
				axle = null;
			}

			HostForm.makeGridVisible(3);
		}

		#endregion
		#region Buttons events
		private void uiConfirm_Click(object sender, EventArgs e)
		{
			// If a text field has focus, the first press only moves focus onto the button so the
			// field takes its typed value; a second press confirms.
			if (this.FocusIsTextInput())
			{
				uiConfirm.Focus();
				return;
			}
			ConfirmEdit();
		}

		private void uiCancel_Click(object sender, EventArgs e)
		{
			if (this.FocusIsTextInput())
			{
				uiCancel.Focus();
				return;
			}
			CancelEdit();
		}

		#endregion
		#region Mouse and keyboard events

		public void vp_MouseDown(object sender, MouseEventArgs e)
		{
		}

		public void vp_MouseUp(object sender, MouseEventArgs e)
		{
		}

		public void vp_MouseMove(object sender, MouseEventArgs e)
		{
		}

		public void vp_MouseWheel(object sender, MouseEventArgs e)
		{
		}

		public void vp_KeyDown(object sender, KeyEventArgs e)
		{
		}



		/// <summary>
		/// Swallows Return in the numeric fields so the key goes no further.
		/// </summary>
		private void field_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Return || e.KeyData == Keys.Return)
			{
				e.SuppressKeyPress = true;
				e.Handled = true;
			}
		}

		#endregion

		/// <summary>
		/// Medial–lateral (X) distance between Mtp1 and Mtp5 times sin(angle), e.g. 80 mm at 5°
		/// gives about 6.97 mm. Returns NaN when either landmark is missing.
		/// </summary>
		public double GetEquivalentHeightDifference()
		{
			if (Piece[RefPoint.Mtp1] == null || Piece[RefPoint.Mtp5] == null)
				return Double.NaN;

			double d = Math.Abs(Piece[RefPoint.Mtp1].X - Piece[RefPoint.Mtp5].X);
			return d * Math.Sin(Angle);
		}

		public void UpdateHeightDifferenceText()
		{
			// The absolute value is always shown with a plus sign, e.g. "+7.0".
			labelDevMLNr.Text = $"{Math.Abs(GetEquivalentHeightDifference()):+0.0;-0.0}";
		}

		/// <summary>
		/// Keeps the sign of the angle and the stance radios in agreement. Typing -5 while medial
		/// switches the stance to lateral, and picking the other stance negates the angle. Guards
		/// are cleared during these changes, and then the twist is re-run.
		/// </summary>
		public void AnyFieldChanged(object sender, EventArgs e)
		{
			if (!doUpdates) return;

			doUpdates = false;
			if (sender == fieldAngle)
			    UpdateHeightDifferenceText();

			if (Angle > 0 && IsLateral || Angle < 0 && !IsLateral)
			{
				if (sender == fieldAngle) IsLateral = !IsLateral;
				if (sender == radioLateral || sender == radioMedial) Angle *= -1;
			}

            doUpdates = true;
            TwistHeel();
        }

		private void ctxUserModSave_Click(object sender, EventArgs e)
		{
			var modName = ModifierAgents.GetName(GetType());
			// Builds the default folder for saved custom parameter files under the app data
			// folder.
			var path = Path.Combine(Utils.AppData, "Modifications", "Custom", modName + ".json");
			Directory.CreateDirectory(path);
			using (var dlg = new SaveFileDialog
			{
				Filter = "Prompt_SaveFileDialogFilter",
				InitialDirectory = path,
				Title = "Prompt_SaveModification"
			})
			{
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					var serializedParams = SerializeParameters();
					File.WriteAllText(dlg.FileName, serializedParams);
				}
			}
		}

		private void uiSave_Click(object sender, EventArgs e)
		{
			// Opens the save menu at the button's right edge.
			this.ctxSave.Show(uiSave, new System.Drawing.Point(uiSave.Width, 0));
		}

		#region Business logic

		/// <summary>
		/// Rebuilds Piece.Mesh from OriginalMesh using the current parameters and, when visible,
		/// draws the axis and refreshes the viewport.
		/// </summary>
		public void TwistHeel()
		{
			double a = this.Elevation;

			// Rotation angle
			double angle = this.Angle;

			// Mirror the rotation for a left foot
			angle *= HostForm.workset.IsRight ? 1 : -1;

			// Interpolation fraction between first and fifth metatarsal, 0..1
			double t = this.DistalEndLaterality;

			// Variant of the modification
			var var = Variant;

			// true = negative/lateral, false = positive/medial
			var isLateral = IsLateral;

			Point3D heel = cc(HostForm.foot[RefPoint.Heel]);
			Point3D postPoint = cc(HostForm.foot[RefPoint.Mtp5]);
			Point3D preWPPoint = cc(HostForm.foot[RefPoint.Mtp1]);
			// Lerp from Mtp1 toward Mtp5, e.g. t = 0.5 gives the midpoint.
			Point3D center = preWPPoint + (postPoint - preWPPoint) * t;

			// Heel landmark dropped to the Z = 0 plane.
			Point3D bottom = cc(heel);
			bottom.Z = 0;

			Point3D[] vertices = this.OriginalMesh.Vertices.ccItems();
			// Both axis ends shift along Y by the elevation, so the axis keeps its direction.
			bottom.Y += a;
			center.Y += a;

			double zInv = 1 / (postPoint.Z - bottom.Z);
			var axis = new Vector3D(bottom, center);
			axis.Normalize();
			// Zero translation makes the screw a pure rotation by angle about the axis through
			// bottom.
			DQuat q = DQuat.Screw(axis, bottom, angle, 0);

			// Draw axle
			if (Visible)
			{
				// Draw the rotation axle segment
				if (this.axle == null)
				{
					// The first visible run creates the line entity, and later runs just move its
					// ends.
					this.axle = new Line(bottom, center);
					this.axle.LineWeightMethod = colorMethodType.byLayer;
					this.axle.LineWeight = 3;
					Viewport.Entities.Add(axle, 0, Color.Blue);
				}
				else
				{
					axle.StartPoint = bottom;
					axle.EndPoint = center;
					Viewport.Entities.Regen();
				}
			}

			if (var == WedgeType.Wedge)
			{
				// Wedge applies the full rotation to every vertex.
				foreach (var (orig, i) in vertices.WithIndex())
					vertices[i] = q.ApplyTo(orig);
			}
			else
			{
				foreach (var (orig, i) in vertices.WithIndex())
				{
					// ratio = (center.Z − z) / Mtp5.Z, clamped to 0..1; with center.Z = Mtp5.Z =
					// 150, z = 75 gives 0.5, z ≤ 0 gives 1, and z ≥ 150 gives 0. Forefoot posting
					// reverses this.
					double ratio = (center.Z - orig.Z) * zInv;
					ratio = Utils.Clamp(ratio, 0, 1);
					if (Variant == WedgeType.ForefootPosting) ratio = 1 - ratio;

					// ratio is the per-vertex weight given to LinearBlend with the full rotation
					// q.
					var interp = DQuat.LinearBlend(ratio, q);
					vertices[i] = interp.ApplyTo(orig);
				}
			}

			this.Piece.Mesh.Vertices = vertices;
			// Normals are recomputed because the vertices moved.
			this.Piece.Mesh.UpdateNormals();

			if (Visible)
			{
				this.HostForm.UpdateViewport(null, false);
			}
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private IContainer components;
		private NumericUpDown fieldAngle;
		private Label labelHeight;
		private NumericUpDown fieldHeight;
		private Button uiCancel;
		private Button uiConfirm;
		private RadioButton uiModeDistal;
		private RadioButton uiModeProximal;
		private TrackBar uiSplit;
		private Label label10;
		private Panel panel1;
		private Panel panel4;
		private RadioButton uiModeWedge;
		private Label labelV;
		private RadioButton radioLateral;
		private RadioButton radioMedial;
		private Label labelDevMLNr;
		private Panel groupMode;
		private Panel groupStance;
		private BetterGroupBox groupDistalModParams;
		private BetterGroupBox groupStanceParams;
		private ToolTip toolTip;
		private ContextMenuStrip ctxSave;
		private ToolStripMenuItem ctxUserModSave;
		private Button uiSave;
		private FlowLayoutPanel flowLayoutPanel1;

		/// <summary>
		/// Wires every parameter control to AnyFieldChanged and sets the ranges: angle -90..90,
		/// height -300..300 with 10 as default, and split 0..60 starting at 30.
		/// </summary>
		void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager a = new ComponentResourceManager(typeof(Twist));
			fieldAngle = new NumericUpDown();
			labelHeight = new Label();
			fieldHeight = new NumericUpDown();
			uiCancel = new Button();
			uiConfirm = new Button();
			uiModeDistal = new RadioButton();
			uiModeProximal = new RadioButton();
			uiSplit = new TrackBar();
			label10 = new Label();
			panel1 = new Panel();
			panel4 = new Panel();
			uiModeWedge = new RadioButton();
			radioMedial = new RadioButton();
			radioLateral = new RadioButton();
			labelV = new Label();
			labelDevMLNr = new Label();
			groupMode = new Panel();
			groupStance = new Panel();
			groupDistalModParams = new BetterGroupBox();
			groupStanceParams = new BetterGroupBox();
			toolTip = new ToolTip(components);
			ctxSave = new ContextMenuStrip(components);
			ctxUserModSave = new ToolStripMenuItem();
			uiSave = new Button();
			flowLayoutPanel1 = new FlowLayoutPanel();
			((ISupportInitialize) (fieldAngle)).BeginInit();
			((ISupportInitialize) (fieldHeight)).BeginInit();
			((ISupportInitialize) (uiSplit)).BeginInit();
			panel1.SuspendLayout();
			panel4.SuspendLayout();
			groupMode.SuspendLayout();
			groupStance.SuspendLayout();
			((Control) (groupDistalModParams)).SuspendLayout();
			((Control) (groupStanceParams)).SuspendLayout();
			ctxSave.SuspendLayout();
			flowLayoutPanel1.SuspendLayout();
			SuspendLayout();
			// 
			// fieldAngle
			// 
			a.ApplyResources(fieldAngle, "fieldAngle");
			fieldAngle.Maximum = new decimal(new int[] {
            90,
            0,
            0,
            0});
			fieldAngle.Minimum = new decimal(new int[] {
            90,
            0,
            0,
            -2147483648});
			fieldAngle.Name = "fieldAngle";
			fieldAngle.ValueChanged += AnyFieldChanged;
			fieldAngle.KeyDown += field_KeyDown;
			// 
			// labelHeight
			// 
			a.ApplyResources(labelHeight, "Modifier_Twist_Height");
			labelHeight.Name = "Modifier_Twist_Height";
			// 
			// fieldHeight
			// 
			a.ApplyResources(fieldHeight, "fieldHeight");
			fieldHeight.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
			fieldHeight.Minimum = new decimal(new int[] {
            300,
            0,
            0,
            -2147483648});
			fieldHeight.Name = "fieldHeight";
			fieldHeight.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			fieldHeight.ValueChanged += AnyFieldChanged;
			fieldHeight.KeyDown += field_KeyDown;
			// 
			// uiCancel
			// 
			a.ApplyResources(uiCancel, "uiCancel");
			uiCancel.DialogResult = DialogResult.Cancel;
			uiCancel.Name = "uiCancel";
			uiCancel.UseVisualStyleBackColor = true;
			uiCancel.Click += uiCancel_Click;
			// 
			// uiConfirm
			// 
			a.ApplyResources(uiConfirm, "uiConfirm");
			uiConfirm.Name = "uiConfirm";
			uiConfirm.UseVisualStyleBackColor = true;
			uiConfirm.Click += uiConfirm_Click;
			// 
			// uiModeDistal
			// 
			a.ApplyResources(uiModeDistal, "uiModeDistal");
			uiModeDistal.Name = "uiModeDistal";
			uiModeDistal.UseVisualStyleBackColor = true;
			uiModeDistal.CheckedChanged += AnyFieldChanged;
			// 
			// uiModeProximal
			// 
			a.ApplyResources(uiModeProximal, "uiModeProximal");
			uiModeProximal.Name = "uiModeProximal";
			uiModeProximal.UseVisualStyleBackColor = true;
			uiModeProximal.CheckedChanged += AnyFieldChanged;
			// 
			// uiSplit
			// 
			a.ApplyResources(uiSplit, "uiSplit");
			uiSplit.LargeChange = 10;
			uiSplit.Maximum = 60;
			uiSplit.Name = "uiSplit";
			uiSplit.SmallChange = 5;
			uiSplit.TickFrequency = 10;
			uiSplit.TickStyle = TickStyle.None;
			uiSplit.Value = 30;
			uiSplit.ValueChanged += AnyFieldChanged;
			// 
			// label10
			// 
			a.ApplyResources(label10, "label10");
			label10.Name = "label10";
			// 
			// panel1
			// 
			a.ApplyResources(panel1, "panel1");
			panel1.Controls.Add(labelHeight);
			panel1.Controls.Add(fieldHeight);
			panel1.Name = "panel1";
			// 
			// panel4
			// 
			a.ApplyResources(panel4, "panel4");
			panel4.Controls.Add(label10);
			panel4.Controls.Add(uiSplit);
			panel4.Name = "panel4";
			// 
			// uiModeWedge
			// 
			a.ApplyResources(uiModeWedge, "uiModeWedge");
			uiModeWedge.Checked = true;
			uiModeWedge.Name = "uiModeWedge";
			uiModeWedge.TabStop = true;
			uiModeWedge.UseVisualStyleBackColor = true;
			uiModeWedge.CheckedChanged += AnyFieldChanged;
			// 
			// radioMedial
			// 
			a.ApplyResources(radioMedial, "radioMedial");
			radioMedial.Checked = true;
			radioMedial.Name = "radioMedial";
			radioMedial.TabStop = true;
			radioMedial.UseVisualStyleBackColor = true;
			radioMedial.CheckedChanged += AnyFieldChanged;
			// 
			// radioLateral
			// 
			a.ApplyResources(radioLateral, "radioLateral");
			radioLateral.Name = "radioLateral";
			radioLateral.UseVisualStyleBackColor = true;
			radioLateral.CheckedChanged += AnyFieldChanged;
			// 
			// labelV
			// 
			a.ApplyResources(labelV, "labelV");
			labelV.Name = "labelV";
			// 
			// labelDevMLNr
			// 
			a.ApplyResources(labelDevMLNr, "labelDevMLNr");
			labelDevMLNr.Name = "labelDevMLNr";
			toolTip.SetToolTip(labelDevMLNr, a.GetString("labelDevMLNr.ToolTip"));
			// 
			// groupMode
			// 
			a.ApplyResources(groupMode, "groupMode");
			groupMode.Controls.Add(uiModeDistal);
			groupMode.Controls.Add(uiModeWedge);
			groupMode.Controls.Add(uiModeProximal);
			groupMode.Name = "groupMode";
			// 
			// groupStance
			// 
			a.ApplyResources(groupStance, "groupStance");
			groupStance.Controls.Add(radioMedial);
			groupStance.Controls.Add(radioLateral);
			groupStance.Name = "groupStance";
			// 
			// groupDistalModParams
			// 
			a.ApplyResources(groupDistalModParams, "groupDistalModParams");
			((Control) (groupDistalModParams)).Controls.Add(groupMode);
			((Control) (groupDistalModParams)).Name = "groupDistalModParams";
			((GroupBox) groupDistalModParams).TabStop = false;
			// 
			// groupStanceParams
			// 
			a.ApplyResources(groupStanceParams, "groupStanceParams");
			((Control) (groupStanceParams)).Controls.Add(groupStance);
			((Control) (groupStanceParams)).Name = "groupStanceParams";
			((GroupBox) groupStanceParams).TabStop = false;
			// 
			// ctxSave
			// 
			ctxSave.Items.AddRange(new ToolStripItem[] {
            ctxUserModSave});
			ctxSave.Name = "ctxSave";
			a.ApplyResources(ctxSave, "ctxSave");
			// 
			// ctxUserModSave
			// 
			ctxUserModSave.Name = "ctxUserModSave";
			a.ApplyResources(ctxUserModSave, "ctxUserModSave");
			ctxUserModSave.Click += ctxUserModSave_Click;
			// 
			// uiSave
			// 
			a.ApplyResources(uiSave, "uiSave");
			uiSave.Name = "uiSave";
			uiSave.UseVisualStyleBackColor = true;
			uiSave.Click += uiSave_Click;
			// 
			// flowLayoutPanel1
			// 
			a.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
			flowLayoutPanel1.Controls.Add(groupDistalModParams);
			flowLayoutPanel1.Controls.Add(groupStanceParams);
			flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// Twist
			// 
			AcceptButton = uiConfirm;
			a.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			CancelButton = uiCancel;
			Controls.Add(flowLayoutPanel1);
			Controls.Add(uiSave);
			Controls.Add(panel1);
			Controls.Add(panel4);
			Controls.Add(labelDevMLNr);
			Controls.Add(labelV);
			Controls.Add(fieldAngle);
			Controls.Add(uiCancel);
			Controls.Add(uiConfirm);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "Twist";
			ShowIcon = false;
			ShowInTaskbar = false;
			SizeGripStyle = SizeGripStyle.Hide;
			((ISupportInitialize) (fieldAngle)).EndInit();
			((ISupportInitialize) (fieldHeight)).EndInit();
			((ISupportInitialize) (uiSplit)).EndInit();
			panel1.ResumeLayout(false);
			panel1.PerformLayout();
			panel4.ResumeLayout(false);
			panel4.PerformLayout();
			groupMode.ResumeLayout(false);
			groupMode.PerformLayout();
			groupStance.ResumeLayout(false);
			groupStance.PerformLayout();
			((Control) (groupDistalModParams)).ResumeLayout(false);
			((Control) (groupDistalModParams)).PerformLayout();
			((Control) (groupStanceParams)).ResumeLayout(false);
			((Control) (groupStanceParams)).PerformLayout();
			ctxSave.ResumeLayout(false);
			flowLayoutPanel1.ResumeLayout(false);
			flowLayoutPanel1.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
		#region IModifierAgent and Wedge

		/// <summary>
		/// Explicit interface members forward to the Form's own Visible, Show and Hide.
		/// </summary>
		bool ISpecialForm.Visible
		{
			get => Visible;
			set => Visible = value;
		}
		void ISpecialForm.Show(IWin32Window owner) => Show(owner);

		void ISpecialForm.Hide() => Hide();

		/// <summary>
		/// Returns the resource key for the current variant, falling back to the wedge key.
		/// </summary>
		string GetVariantName()
		{
			switch (Variant)
			{
			case WedgeType.ForefootPosting:
				return "Modifier_ForefootPosting_Name";
			case WedgeType.RearfootPosting:
				return "Modifier_RearfootPosting_Name";
			case WedgeType.Wedge:
				return "Modifier_Wedge_Name";
			}
			return "Modifier_Wedge_Name";
		}

		#endregion
	}
}
