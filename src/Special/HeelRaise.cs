/*
 * Bends a workpiece mesh about a hinge line near the foot's Mtp5 reference point, to raise either
 * the heel or the toes. The same class is the modifier agent that applies stored parameters and
 * the tool window that edits them. Apply and BeginEdit take the starting mesh and load parameters
 * from JSON. Each input change then runs UpdateHR, which calls RaiseHeel_P3 to rebuild every
 * vertex from OriginalMesh, so repeated edits don't pile up. Angle and height are tied by
 * GetRaiseAngle and GetRaiseHeight, and whichever one is derived is written back into its input
 * while FormUpdating is set. OK passes the serialized parameters to the callback; Cancel or a user
 * close reports a cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuaviRio.Modification;
using QuaviRio.Utility;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace QuaviRio.Special {
	/// <summary>
	/// Serves as the non-interactive modifier through Apply and as the interactive editor through
	/// BeginEdit, ConfirmEdit and CancelEdit.
	/// </summary>
	[ModifierAgent("HeelRaise")]
	public class HeelRaise : Form, ISpecialForm, IModifierAgent {
		/// <summary>
		/// The setter also takes the host's viewport and makes the host this window's owner, so
		/// HostForm must be set before Viewport is used.
		/// </summary>
		public MainForm HostForm {
			get => p_ex;
			set { p_ex = value; Viewport = p_ex.Viewport; this.Owner = p_ex; }
		} MainForm p_ex;

		public MyViewportLayout Viewport { get => p_ey; set => p_ey = value; } MyViewportLayout p_ey;
		public Mesh OriginalMesh { get => p_ez; set => p_ez = value; } Mesh p_ez;
		public WorkPiece Piece { get => p_fu; set => p_fu = value; } WorkPiece p_fu;

		public bool IsRaiseToes => rbRaiseToes.Checked;
		/// <summary>
		/// Raising toes always works by angle; only in heel mode does the checkbox switch to height
		/// mode.
		/// </summary>
		public bool IsByAngle => IsRaiseToes || !cbIsByheightAnglePerimeter.Checked;

		/// <summary>
		/// Snapshot of the starting vertices used by RaiseHeel_old; RaiseHeel_P3 reads
		/// OriginalMesh.Vertices instead.
		/// </summary>
		public Vec3[] OriginalVertices;

		/// <summary>
		/// While true, UpdateHR returns at once and FormUpdated skips its closing UpdateHR. It is
		/// set around every programmatic write to an input, so the ValueChanged handlers don't
		/// start the deformation again.
		/// </summary>
		bool FormUpdating = false;

		IModifierCallback modifierCallback;

		/// <summary>
		/// Radians over the degree value in nud_angle; 30 in the box reads as about 0.5236.
		/// </summary>
		double angle {
			get => deg_angle * Math.PI / 180;
			set => deg_angle = value * 180 / Math.PI;
		}
		double deg_angle {
			get => (double)this.nud_angle.Value;
			set => this.nud_angle.Value = (decimal)value;
		}
		double height {
			get => (double)this.nud_height.Value;
			set => this.nud_height.Value = (decimal)value;
		}
		double radius {
			get => (double)this.nud_radius.Value;
			set => this.nud_radius.Value = (decimal)value;
		}
		double offset {
			get => (double)this.nud_offset.Value;
			set => this.nud_offset.Value = (decimal)value;
		}
		double yaw {
			get => deg_yaw * Math.PI / 180;
			set => deg_yaw = value * 180 / Math.PI;
		}
		double deg_yaw {
			get => (double)this.nud_yaw.Value;
			set => this.nud_yaw.Value = (decimal)value;
		}


		public HeelRaise() {
			InitializeComponent();

			if(this.DesignMode) return;
			this.SuspendLayout();

			// Ensure that layout is updated at startup
			tlpParameters.SuspendLayout();
			foreach(RowStyle r in tlpParameters.RowStyles.OfType<RowStyle>())
				r.SizeType = SizeType.AutoSize;
			tlpParameters.AutoSize = true;


			// There is no piece yet, so FormUpdated runs with FormUpdating set; it only sets which
			// inputs are enabled and does no deformation.
			FormUpdating = true;
			FormUpdated();
			FormUpdating = false;

			// Layout
			tlpParameters.ResumeLayout(true);
			this.ResumeLayout(true);
		}
		ModifierFlags IModifierAgent.Flags => ModifierFlags.None;

		/// <summary>
		/// Loading the parameters ends in UpdateHR, so Piece.Mesh is deformed before the finished
		/// task is returned.
		/// </summary>
		public Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams) {
			this.HostForm = mf;
			Piece = piece;
			modifierCallback = modifier;

			OriginalMesh = Piece.Mesh;
			OriginalVertices = OriginalMesh.Vertices.AsVec3();
			this.DeserializeParameters(serializedParams);
			return Task.FromResult(0);
		}
		public void BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams) {
			this.HostForm = mf;
			Piece = piece;
			modifierCallback = modifier;
			// Unlike Apply, this takes OriginalMesh from Piece.Mesh.cc() rather than from
			// Piece.Mesh itself.
			OriginalMesh = Piece.Mesh.cc();
			OriginalVertices = OriginalMesh.Vertices.AsVec3();
			this.DeserializeParameters(serializedParams);

			mf.UpdateViewport();
			Show();
		}

		public void ConfirmEdit() {
			// The parameters are serialized before the window hides and the callback runs.
			var json = this.SerializeJSON();
			Hide();
			modifierCallback.ConfirmedEdit(json);
		}

		public void CancelEdit() {
			Hide();
			modifierCallback.CanceledEdit();
		}
		

		void DeserializeParameters(string a) {
			// A null or empty string gives the defaults: heel mode with ByAngle false, so the
			// checkbox is checked and height mode starts at height 0, with radius 20. Assigning a
			// value outside a NumericUpDown's range throws.
			HeelRaisePreset p = a.IsNullOrEmpty() ? new HeelRaisePreset() : JsonConvert.DeserializeObject<HeelRaisePreset>(a);
			FormUpdating = true;
			(p.RaiseToes ? rbRaiseToes : rbRaiseHeel).Checked = true;
			cbIsByheightAnglePerimeter.Checked = !p.ByAngle;
			// Only the value the mode uses is restored, which matches what HeelRaisePreset writes
			// out.
			if(!p.ByAngle)
				nud_height.Value = (decimal)p.Height;
			else
				nud_angle.Value = (decimal)p.Angle;
			nud_radius.Value = (decimal)p.Radius;
			nud_offset.Value = (decimal)p.Offset;
			nud_yaw.Value = (decimal)p.Yaw;
			FormUpdated();
			FormUpdating = false;

			// Every ValueChanged above was suppressed, so the deformation is run once here.
			UpdateHR(null, null);
		}

		string SerializeJSON() {
			return JsonConvert.SerializeObject(new HeelRaisePreset {
				RaiseToes = this.IsRaiseToes,
				ByAngle = this.IsByAngle,
				Angle = (double)nud_angle.Value,
				Height = (double)nud_height.Value,
				Radius = (double)nud_radius.Value,
				Offset = (double)nud_offset.Value,
				Yaw = (double)nud_yaw.Value
			});
		}
		/// <summary>
		/// Newtonsoft's ShouldSerialize methods leave out Angle in height mode and Height in angle
		/// mode.
		/// </summary>
		public class HeelRaisePreset {
			public bool RaiseToes;
			public bool ByAngle;
			public double Angle;
			public double Height;
			public double Radius;
			public double Offset;
			public double Yaw;

			public HeelRaisePreset() {
				Radius = 20;
			}

			public bool ShouldSerializeAngle() => ByAngle;
			public bool ShouldSerializeHeight() => !ByAngle;
		}




		#region Transformation
		public void SpecialInit() {
		}
		public void SpecialStart() {
			// Refreshes the snapshot and switches to the rear view before the viewport is redrawn.
			OriginalVertices = OriginalMesh.Vertices.AsVec3();
			Viewport.SetView(devDept.Eyeshot.viewType.Rear);
			HostForm.UpdateViewport(null, true, false);
		}
		public void SpecialStop(bool apply) { }

		// --
		public void UpdateHR(object sender, EventArgs e) {
			if(this.DesignMode) return;
			if(FormUpdating) return;
			double height = (double)this.nud_height.Value;
			double angle = this.angle;
			double radius = (double)this.nud_radius.Value;
			bool raiseToes = IsRaiseToes;

			// The radius input is passed as the fade length. Offset is read later inside
			// Get_HR_reference_vectors_and_points through the offset property.
			RaiseHeel_P3(IsByAngle, IsByAngle ? angle : height, radius, raiseToes);
		}

		/// <summary>
		/// Rotates vertices about an axis through Mtp5, which is first raised by offset in Z, along
		/// Mtp5→Mtp1. Vertices on the far side of the band are fully rotated, and those within
		/// 2·radius of it are blended with a sine weight. Example: y2 = radius gives dd = sin(π/4)
		/// ≈ 0.707.
		/// </summary>
		public void RaiseHeel_old(bool byAngle, double heightOrAngle, double radius, double offset, double yaw, bool raiseToesInstead) {
			Vec3 heel = (Vec3)HostForm.foot[RefPoint.Heel];
			Vec3 mtp5 = (Vec3)HostForm.foot[RefPoint.Mtp5];
			mtp5.Z += offset;

			var x = Vec3.Normalize((Vec3)HostForm.foot[RefPoint.Mtp1] - (Vec3)HostForm.foot[RefPoint.Mtp5]) * (HostForm.workset.IsRight ? 1 : -1);
			var y = (Vec3)Vector3D.AxisY;
			var z = y.Cross(x).Normalize();

			var dz = z.Dot(heel - mtp5);

			double angle, height;
			if(byAngle) {
				angle = heightOrAngle;
				if(!raiseToesInstead) {
					FormUpdating = true;
					height = GetRaiseHeight(radius, dz, angle);
					nud_height.Value = QuaviRio.Utility.Utils.Clamp(
						(decimal)(height),
						nud_height.Minimum, nud_height.Maximum);
					FormUpdating = false;
				}
			} else {
				height = heightOrAngle;
				angle = GetRaiseAngle(radius, dz, height);
				if(!raiseToesInstead) {
					FormUpdating = true;
					this.angle = angle;
					FormUpdating = false;
				}
			}

			if(raiseToesInstead)
				angle = -angle;

			var screw = DQuat.Screw(x, mtp5, angle, 0);
			var r = new Rotation(angle, (Vector3D)x, (Point3D)mtp5);

			var V = Piece.Mesh.Vertices;
			foreach(var i in V.Indices()) {
				double y2 = z * (OriginalVertices[i] - mtp5);
				if(raiseToesInstead)
					y2 = -y2;
				if(y2 <= 0)
					V[i] = (Point3D)OriginalVertices[i];
				else if(y2 >= 2 * radius)
					V[i] = (Point3D)screw.ApplyTo(OriginalVertices[i]);
				else {
					double dd = Math.Abs(y2) / (2 * radius);
					dd = Math.Sin((Math.PI / 2) * dd);
					var original = (Point3D)OriginalVertices[i];
					var scrwed = r * original;
					V[i] = original + (scrwed - original) * dd;
				}
			}

			Piece.Mesh.Vertices = V;
			Piece.Mesh.UpdateNormals();
			if(this.Visible)
				HostForm.UpdateViewport();
		}
		(Vector3D axis, Vector3D targetVector, Vector3D raiseDirection, Point3D hingePosition, Point3D heelPosition) Get_HR_reference_vectors_and_points() {
			// The axis from Mtp5 to Mtp1 is flipped to point along +X. This makes the cross
			// product below give the same heel side whichever side the reference points lie on.
			var mtp5_mtp1 = new Vector3D(HostForm.foot[RefPoint.Mtp5], HostForm.foot[RefPoint.Mtp1]).NormalizedOrZero();
			if(mtp5_mtp1.X < 0) mtp5_mtp1.Negate();
			Vector3D vecPlantar = Vector3D.AxisY;

			var heelDirection = Vector3D.AxisY.Cross(mtp5_mtp1).NormalizedOrZero();
			var ptHinge = HostForm.foot[RefPoint.Mtp5].cc();
			ptHinge.Z += offset;
			// The hinge is Mtp5 moved by offset in Z and by 10 in Y. After the toe flip below, it
			// is also moved radius/2 opposite heelDirection.
			ptHinge.Y += 10;
			// For toes, both the axis and the raise direction are negated, so the bend opens
			// toward the front instead.
			if(IsRaiseToes) {
				mtp5_mtp1.Negate();
				heelDirection.Negate();
			}
			ptHinge -= heelDirection * (radius / 2);
			var ptHeel = HostForm.foot[RefPoint.Heel].cc();
			return (mtp5_mtp1, vecPlantar, heelDirection, ptHinge, ptHeel);
		}

		/// <summary>
		/// Writes the derived angle, clamped to the input's range, back to nud_angle but returns
		/// the unclamped value for the deformation.
		/// </summary>
		double RaiseHeel_P3_ByAngle_SetAngle_From_Height(double fadeLength, double length, double height) {
			var angle = GetRaiseAngle(fadeLength, length, height);

			FormUpdating = true;
			nud_angle.Value = QuaviRio.Utility.Utils.Clamp(
				(decimal)(angle * 180 / Math.PI),
				nud_angle.Minimum, nud_angle.Maximum);
			FormUpdating = false;

			return angle;
		}
		/// <summary>
		/// Same as the angle case: the height shown is clamped, but the value returned is not.
		/// </summary>
		double RaiseHeel_P3_Height_by_angle(double fadeLength, double length, double angle) {
			var height = GetRaiseHeight(fadeLength, length, angle);

			FormUpdating = true;
			nud_height.Value = QuaviRio.Utility.Utils.Clamp(
				(decimal)height,
				nud_height.Minimum, nud_height.Maximum);
			FormUpdating = false;

			return height;
		}

		/// <summary>
		/// Wraps the part of the mesh beyond the hinge onto a cylinder of radius arcCHRLength, and
		/// moves everything past the arc rigidly. Example: fade length 20 and an angle of 30° give
		/// arcCHRLength = 20 / 0.5 = 40.
		/// </summary>
		public void RaiseHeel_P3(bool byAngle, double heightOrAngle, double fadeLength, bool isRaiseToes) {
			var (mtp5_mtp1, vecPlantar, heelDirection, ptHinge, ptHeel) = Get_HR_reference_vectors_and_points();

			var ptHingeBeforeHeel = new Vector3D(ptHinge, ptHeel);
			if(isRaiseToes)
				ptHingeBeforeHeel.Length += fadeLength;
			// Distance from hinge to heel measured along heelDirection. For toes, the vector is
			// first lengthened by fadeLength.
			var length = Math.Abs(ptHingeBeforeHeel * heelDirection);

			double angle, height, arcCHRLength;
			if(byAngle) {
				angle = heightOrAngle;
				arcCHRLength = fadeLength / Math.Sin(angle);
				height = RaiseHeel_P3_Height_by_angle(arcCHRLength, length, angle);
			} else {
				height = heightOrAngle;
				// Height mode solves sin(angle) ≈ height/length, so arcCHRLength =
				// fadeLength·length/height.
				arcCHRLength = fadeLength / (height / length);
				angle = RaiseHeel_P3_ByAngle_SetAngle_From_Height(arcCHRLength, length, height);
			}

			// Matrices apply right to left. The point is first moved back by the arc length R·θ,
			// then rotated about the hinge axis, then moved to where the arc ends: R·sinθ along
			// heelDirection and R(1−cosθ) up in Y.
			var transformation = (Transformation)new Translation(heelDirection * (arcCHRLength * Math.Sin(angle)) + vecPlantar * (arcCHRLength * (1 - Math.Cos(angle))))
				* new Rotation(angle, mtp5_mtp1, ptHinge)
				* new Translation(heelDirection * (-arcCHRLength * angle));

			var afterV = Piece.Mesh.Vertices;
			var preV = OriginalMesh.Vertices.ccItems();

			foreach(var i in afterV.Indices()) {
				var pt = preV[i];
				var vec = new Vector3D(ptHinge, pt);
				var distY = heelDirection * vec;
				var distZ = pt.Y - ptHinge.Y;
				var distX = mtp5_mtp1 * vec;
				// Arc angle a point would span if its distance along heelDirection were laid onto
				// the cylinder.
				var distAngle = distY / arcCHRLength;

				var notRaisedLength = arcCHRLength - distZ;
				// Points behind the hinge, and every point when the angle is zero, keep their
				// original position.
				if(distY <= 0 || angle == 0)
					afterV[i] = pt.cc();
				else if(Math.Abs(distAngle) <= Math.Abs(angle)) {
					// Y distance above the hinge shrinks the bend radius, so thicker parts curve
					// on a smaller circle; the offset along the axis is added back unchanged.
					var distXX = notRaisedLength * Math.Sin(distAngle);
					var distZZ = arcCHRLength - notRaisedLength * Math.Cos(distAngle);
					var newPoint = ptHinge + heelDirection * distXX + Vector3D.AxisY * distZZ + distX * mtp5_mtp1;
					afterV[i] = newPoint;
				} else {
					afterV[i] = transformation * pt;
				}
			}

			Piece.Mesh.Vertices = afterV;
			Piece.Mesh.UpdateNormals();
			if(this.Visible)
				HostForm.UpdateViewport();
		}

		void btnOK_Click(object sender, EventArgs e) {
			// When focus is in a text input, the first click only moves focus to the button and
			// returns; the next click confirms.
			if(this.FocusIsTextInput()) {
				btnOK.Focus();
				return;
			}
			ConfirmEdit();
		}

		void btnCancel_Click(object sender, EventArgs e) {
			if(this.FocusIsTextInput()) {
				btnCancel.Focus();
				return;
			}
			CancelEdit();
		}

		protected override void OnFormClosing(FormClosingEventArgs e) {
			// A user close is turned into a cancel that hides the window instead of disposing it,
			// so BeginEdit can show it again.
			if(e.CloseReason == CloseReason.UserClosing) {
				e.Cancel = true;
				CancelEdit();
				return;
			}
			base.OnFormClosing(e);
		}

		/// <summary>
		/// Newton iteration on f(a) = R(1−cos a) + (L−R·a)·sin a − H, starting from H/L. df is the
		/// exact derivative (L−R·a)·cos a. It stops once |f| is below tol.
		/// </summary>
		public static double GetRaiseAngle(double R, double L, double H, double tol = 0.000001) {
			if(H == 0) {
				return 0;
			}
			double angle = H / L;
			var itt = 0;
			while(true) {
				var notCHL = L - R * angle;
				var cos = Math.Cos(angle);
				var df = notCHL * cos;
				var f = R * (1 - cos) + notCHL * Math.Sin(angle) - H;
				if(Math.Abs(f) < tol)
					break;
				angle -= f / df;
				itt++;
			}
			return angle;
		}
		/// <summary>
		/// Height reached after rolling over an arc of radius R and then running straight for the
		/// rest of L. Example: R = 40, L = 100, a = 30° gives 5.36 + 39.53 ≈ 44.9.
		/// </summary>
		public static double GetRaiseHeight(double R, double L, double angle) {
			if(angle == 0)
				return 0;
			return R * (1 - Math.Cos(angle)) + (L - R * angle) * Math.Sin(angle);
		}



		public void vp_MouseDown(object sender, MouseEventArgs e) { }

		public void vp_MouseUp(object sender, MouseEventArgs e) { }

		public void vp_MouseMove(object sender, MouseEventArgs e) { }

		public void vp_MouseWheel(object sender, MouseEventArgs e) { }

		public void vp_KeyDown(object sender, KeyEventArgs e) {

		}
		void RaiseNud_KeyDown(object sender, KeyEventArgs e) {
			// The Return key is swallowed in the numeric inputs.
			if(e.KeyData == Keys.Return) {
				e.SuppressKeyPress = true;
				e.Handled = true;
			}
		}

		void btnSaveHR_Click(object sender, EventArgs e) {
			var name = ModifierAgents.GetName(this.GetType());
			// Presets go to AppData/Templates/Modifiers/<name>_presets, and the folder is created
			// first so the dialog opens there.
			var expected_folder = Path.Combine(Utils.AppData, "Templates", "Modifiers", name + "_presets");
			Directory.CreateDirectory(expected_folder);

			var sfd = new SaveFileDialog();
			sfd.Filter = "Preset|*.json";
			sfd.InitialDirectory = expected_folder;
			sfd.Title= "Save preset";
			using(sfd) {
				if(sfd.ShowDialog() == DialogResult.OK) {
					var serial = SerializeJSON();
					File.WriteAllText(sfd.FileName, serial);
				}
			}
		}

		void UpdateModifierAppliness_afterToggle(object sender, EventArgs e) {
			// Opens the preset menu at the button's right edge.
			cmsHR.Show(btnHR, new System.Drawing.Point(btnHR.Width, 0));
		}

		void rbRaise_CheckedChanged(object sender, EventArgs e) {
			// Only rbRaiseHeel is wired to this handler, but it fires on both switches, because a
			// radio group unchecks one button when the other is checked.
			FormUpdated();
		}

		void cbIsByheightAnglePerimeter_CheckedChanged(object sender, EventArgs e) {
			FormUpdated();
		}

		void FormUpdated() {
			if(this.DesignMode) return;
			bool layouting = this.Visible;
			if(layouting) this.SuspendDrawing();
			this.SuspendLayout();
			bool isRaiseToes = !IsRaiseToes;
			var ba = IsByAngle;
			var hb = !ba;
			// The height/angle checkbox is enabled only in heel mode, since toes always work by
			// angle.
			cbIsByheightAnglePerimeter.Enabled = isRaiseToes;
			// Enables or disables the whole table row, label and input, for height and for angle.
			foreach(var net in FindControls(nud_height))
				net.Enabled = hb;
			foreach(var net in FindControls(nud_angle))
				net.Enabled = ba;
			this.ResumeLayout(true);
			if(layouting) this.ResumeDrawing();
			if(!FormUpdating)
				UpdateHR(null, null);
		}

		/// <summary>
		/// Yields whatever sits in each column of the control's row in tlpParameters; an empty cell
		/// yields null.
		/// </summary>
		IEnumerable<Control> FindControls(Control control) {
			var row = tlpParameters.GetRow(control);
			for(int i = 0; i < tlpParameters.ColumnCount; i++) {
				yield return tlpParameters.GetControlFromPosition(i, row);
			}
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}



		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer-set ranges: height and angle ±30, offset ±200, yaw ±180, radius at least 10;
		/// radius and offset start at 20.
		/// </summary>
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HeelRaise));
			this.nud_yaw = new QuaviRio.Utility.BetterNumericUpDown();
			this.lbl_yaw = new System.Windows.Forms.Label();
			this.nud_offset = new QuaviRio.Utility.BetterNumericUpDown();
			this.lbl_offset = new System.Windows.Forms.Label();
			this.nud_radius = new QuaviRio.Utility.BetterNumericUpDown();
			this.lbl_radius = new System.Windows.Forms.Label();
			this.lbl_height = new System.Windows.Forms.Label();
			this.nud_height = new QuaviRio.Utility.BetterNumericUpDown();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnHR = new System.Windows.Forms.Button();
			this.cmsHR = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiSavePreset = new System.Windows.Forms.ToolStripMenuItem();
			this.tlpParameters = new System.Windows.Forms.TableLayoutPanel();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.lbl_angle = new System.Windows.Forms.Label();
			this.nud_angle = new QuaviRio.Utility.BetterNumericUpDown();
			this.rbRaiseHeel = new System.Windows.Forms.RadioButton();
			this.rbRaiseToes = new System.Windows.Forms.RadioButton();
			this.cbIsByheightAnglePerimeter = new System.Windows.Forms.CheckBox();
			this.tlpMode = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.nud_yaw)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nud_offset)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nud_radius)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nud_height)).BeginInit();
			this.cmsHR.SuspendLayout();
			this.tlpParameters.SuspendLayout();
			this.pnlButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nud_angle)).BeginInit();
			this.tlpMode.SuspendLayout();
			this.SuspendLayout();
			// 
			// nud_yaw
			// 
			resources.ApplyResources(this.nud_yaw, "nud_yaw");
			this.nud_yaw.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
			this.nud_yaw.Minimum = new decimal(new int[] { 180, 0, 0, -2147483648 });
			this.nud_yaw.Name = "nud_yaw";
			this.nud_yaw.ValueChanged += new System.EventHandler(this.UpdateHR);
			this.nud_yaw.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RaiseNud_KeyDown);
			// 
			// lbl_yaw
			// 
			resources.ApplyResources(this.lbl_yaw, "lbl_yaw");
			this.lbl_yaw.ForeColor = System.Drawing.Color.Red;
			this.lbl_yaw.Name = "lbl_yaw";
			// 
			// nud_offset
			// 
			resources.ApplyResources(this.nud_offset, "nud_offset");
			this.nud_offset.Increment = new decimal(new int[] { 5, 0, 0, 0 });
			this.nud_offset.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
			this.nud_offset.Minimum = new decimal(new int[] { 200, 0, 0, -2147483648 });
			this.nud_offset.Name = "nud_offset";
			this.nud_offset.Value = new decimal(new int[] { 20, 0, 0, 0 });
			this.nud_offset.ValueChanged += new System.EventHandler(this.UpdateHR);
			this.nud_offset.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RaiseNud_KeyDown);
			// 
			// lbl_offset
			// 
			resources.ApplyResources(this.lbl_offset, "lbl_offset");
			this.lbl_offset.Name = "lbl_offset";
			// 
			// nud_radius
			// 
			resources.ApplyResources(this.nud_radius, "nud_radius");
			this.nud_radius.Increment = new decimal(new int[] { 5, 0, 0, 0 });
			this.nud_radius.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
			this.nud_radius.Name = "nud_radius";
			this.nud_radius.Value = new decimal(new int[] { 20, 0, 0, 0 });
			this.nud_radius.ValueChanged += new System.EventHandler(this.UpdateHR);
			this.nud_radius.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RaiseNud_KeyDown);
			// 
			// lbl_radius
			// 
			resources.ApplyResources(this.lbl_radius, "lbl_radius");
			this.lbl_radius.Name = "lbl_radius";
			// 
			// lbl_height
			// 
			resources.ApplyResources(this.lbl_height, "lbl_height");
			this.lbl_height.Name = "lbl_height";
			// 
			// nud_height
			// 
			resources.ApplyResources(this.nud_height, "nud_height");
			this.nud_height.DecimalPlaces = 1;
			this.nud_height.Maximum = new decimal(new int[] { 30, 0, 0, 0 });
			this.nud_height.Minimum = new decimal(new int[] { 30, 0, 0, -2147483648 });
			this.nud_height.Name = "nud_height";
			this.nud_height.ValueChanged += new System.EventHandler(this.UpdateHR);
			this.nud_height.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RaiseNud_KeyDown);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnHR
			// 
			resources.ApplyResources(this.btnHR, "btnHR");
			this.btnHR.Name = "btnHR";
			this.btnHR.UseVisualStyleBackColor = true;
			this.btnHR.Click += new System.EventHandler(this.UpdateModifierAppliness_afterToggle);
			// 
			// cmsHR
			// 
			this.cmsHR.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsmiSavePreset});
			this.cmsHR.Name = "cmsHR";
			resources.ApplyResources(this.cmsHR, "cmsHR");
			// 
			// tsmiSavePreset
			// 
			this.tsmiSavePreset.Name = "tsmiSavePreset";
			resources.ApplyResources(this.tsmiSavePreset, "tsmiSavePreset");
			this.tsmiSavePreset.Click += new System.EventHandler(this.btnSaveHR_Click);
			// 
			// tlpParameters
			// 
			resources.ApplyResources(this.tlpParameters, "tlpParameters");
			this.tlpParameters.Controls.Add(this.lbl_height, 0, 0);
			this.tlpParameters.Controls.Add(this.nud_height, 1, 0);
			this.tlpParameters.Controls.Add(this.pnlButtons, 0, 5);
			this.tlpParameters.Controls.Add(this.lbl_radius, 0, 3);
			this.tlpParameters.Controls.Add(this.nud_radius, 1, 3);
			this.tlpParameters.Controls.Add(this.lbl_yaw, 0, 4);
			this.tlpParameters.Controls.Add(this.nud_yaw, 1, 4);
			this.tlpParameters.Controls.Add(this.lbl_offset, 0, 2);
			this.tlpParameters.Controls.Add(this.nud_offset, 1, 2);
			this.tlpParameters.Controls.Add(this.lbl_angle, 0, 1);
			this.tlpParameters.Controls.Add(this.nud_angle, 1, 1);
			this.tlpParameters.Name = "tlpParameters";
			// 
			// pnlButtons
			// 
			resources.ApplyResources(this.pnlButtons, "pnlButtons");
			this.tlpParameters.SetColumnSpan(this.pnlButtons, 2);
			this.pnlButtons.Controls.Add(this.btnHR);
			this.pnlButtons.Controls.Add(this.btnCancel);
			this.pnlButtons.Controls.Add(this.btnOK);
			this.pnlButtons.Name = "pnlButtons";
			// 
			// lbl_angle
			// 
			resources.ApplyResources(this.lbl_angle, "lbl_angle");
			this.lbl_angle.Name = "lbl_angle";
			// 
			// nud_angle
			// 
			resources.ApplyResources(this.nud_angle, "nud_angle");
			this.nud_angle.DecimalPlaces = 1;
			this.nud_angle.Maximum = new decimal(new int[] { 30, 0, 0, 0 });
			this.nud_angle.Minimum = new decimal(new int[] { 30, 0, 0, -2147483648 });
			this.nud_angle.Name = "nud_angle";
			this.nud_angle.ValueChanged += new System.EventHandler(this.UpdateHR);
			this.nud_angle.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RaiseNud_KeyDown);
			// 
			// rbRaiseHeel
			// 
			resources.ApplyResources(this.rbRaiseHeel, "rbRaiseHeel");
			this.rbRaiseHeel.Checked = true;
			this.rbRaiseHeel.Name = "rbRaiseHeel";
			this.rbRaiseHeel.TabStop = true;
			this.rbRaiseHeel.UseVisualStyleBackColor = true;
			this.rbRaiseHeel.CheckedChanged += new System.EventHandler(this.rbRaise_CheckedChanged);
			// 
			// rbRaiseToes
			// 
			resources.ApplyResources(this.rbRaiseToes, "rbRaiseToes");
			this.rbRaiseToes.Name = "rbRaiseToes";
			this.rbRaiseToes.UseVisualStyleBackColor = true;
			// 
			// cbIsByheightAnglePerimeter
			// 
			resources.ApplyResources(this.cbIsByheightAnglePerimeter, "cbIsByheightAnglePerimeter");
			this.cbIsByheightAnglePerimeter.Name = "cbIsByheightAnglePerimeter";
			this.cbIsByheightAnglePerimeter.CheckedChanged += new System.EventHandler(this.cbIsByheightAnglePerimeter_CheckedChanged);
			// 
			// tlpMode
			// 
			resources.ApplyResources(this.tlpMode, "tlpMode");
			this.tlpMode.Controls.Add(this.cbIsByheightAnglePerimeter, 1, 0);
			this.tlpMode.Controls.Add(this.rbRaiseToes, 0, 1);
			this.tlpMode.Controls.Add(this.rbRaiseHeel, 0, 0);
			this.tlpMode.Name = "tlpMode";
			// 
			// HeelRaise
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.tlpMode);
			this.Controls.Add(this.tlpParameters);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HeelRaise";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			((System.ComponentModel.ISupportInitialize)(this.nud_yaw)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nud_offset)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nud_radius)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nud_height)).EndInit();
			this.cmsHR.ResumeLayout(false);
			this.tlpParameters.ResumeLayout(false);
			this.tlpParameters.PerformLayout();
			this.pnlButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nud_angle)).EndInit();
			this.tlpMode.ResumeLayout(false);
			this.tlpMode.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		System.ComponentModel.IContainer components;
		QuaviRio.Utility.BetterNumericUpDown nud_yaw;
		System.Windows.Forms.Label lbl_yaw;
		QuaviRio.Utility.BetterNumericUpDown nud_offset;
		System.Windows.Forms.Label lbl_offset;
		QuaviRio.Utility.BetterNumericUpDown nud_radius;
		System.Windows.Forms.Label lbl_radius;
		System.Windows.Forms.Label lbl_height;
		QuaviRio.Utility.BetterNumericUpDown nud_height;
		System.Windows.Forms.Button btnCancel;
		System.Windows.Forms.Button btnOK;
		System.Windows.Forms.Button btnHR;
		System.Windows.Forms.ContextMenuStrip cmsHR;
		System.Windows.Forms.ToolStripMenuItem tsmiSavePreset;
		System.Windows.Forms.TableLayoutPanel tlpParameters;
		System.Windows.Forms.Panel pnlButtons;
		System.Windows.Forms.RadioButton rbRaiseHeel;
		System.Windows.Forms.RadioButton rbRaiseToes;
		System.Windows.Forms.CheckBox cbIsByheightAnglePerimeter;
		System.Windows.Forms.Label lbl_angle;
		QuaviRio.Utility.BetterNumericUpDown nud_angle;
		System.Windows.Forms.TableLayoutPanel tlpMode;
	}
}
