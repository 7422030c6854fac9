/*
 * Lets the user stretch a workpiece mesh along the axis from the insole's back-ankle point to its
 * calf point by a percentage typed into a small dialog, and replays the same stretch without the
 * dialog. BeginEdit and Apply both load the percentage from JSON and find the mesh vertex farthest
 * along that axis. Both then call UpdateMesh, which runs MakeExpand and HeightenVertex over every
 * vertex and reference point. An edit ends in ConfirmEdit, which stores the moved reference points
 * and reports the serialized percentage, or in CancelEdit. Both clear the dots layer where
 * MakeExpand draws its reference-point markers.
 */
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using System;
using System.Linq;
using System.Windows.Forms;
using QuaviRio.Utility;
using QuaviRio.Modification;
using Newtonsoft.Json;

namespace QuaviRio.Special
{
	[ModifierAgent("Heighten")]
	[JsonObject(MemberSerialization.OptIn)]
	public class Heighten : Form, IModifierAgent
	{
		private MainForm mainForm;
		private MyViewportLayout viewportLayout;
		private Mesh originalMesh;
		private WorkPiece workPiece;
		/// <summary>
		/// Reference points as moved by the latest MakeExpand call; ConfirmEdit writes them back
		/// into the piece.
		/// </summary>
		public Point3D[] UpdatedRefPoints;
		private IModifierCallback callback;
		/// <summary>
		/// Set while parameters load, so the ValueChanged event of valueInput does not rebuild the
		/// mesh partway through.
		/// </summary>
		private bool ignoreEvents = false;
		/// <summary>
		/// Axis-top vertex found by FindTopPoint; its height above the back ankle sets the scale of
		/// the stretch. It stays at the origin when the workset is not AFO.
		/// </summary>
		private Point3D fixedPoint = new Point3D();
		/// <summary>
		/// Starts at fixedPoint and is replaced by its heightened position after each accepted
		/// MakeExpand, so the next call tests the point from there.
		/// </summary>
		private Point3D trackedPoint = new Point3D();

		public enum expansionMethod {Scale, ByNormals};
		public ModifierFlags Flags => ModifierFlags.None;
		public MainForm mf {
			get { return this.mainForm; }
			set {
				this.mainForm = value;
				vp = this.mainForm.vp;
				// Setting Owner ties the dialog to the main form.
				Owner = this.mainForm;
			}
		}
		public MyViewportLayout vp {
			get { return this.viewportLayout; }
			set { this.viewportLayout = value; }
		}
		public Mesh OriginalMesh {
			get { return this.originalMesh; }
			set { this.originalMesh = value; }
		}
		public WorkPiece Piece {
			get { return this.workPiece; }
			set {this.workPiece = value; }
		}
		/// <summary>
		/// Only member serialized under opt-in, so the stored parameters hold just this percentage,
		/// in the same form that LoadParameters reads back.
		/// </summary>
		[JsonProperty]
		private double Value {
			get { return (double)valueInput.Value; }
			set { valueInput.Value = (decimal) value; }
		}

		public Heighten()
		{
			InitializeComponent();
			valueInput.MouseWheel += Utils.ScrollFix;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			mf.vp.Layers.Empty(mf.DotsLayer.Index);
			// A user close becomes a cancel and hide, so this form instance stays usable for later
			// edits.
			if (e.CloseReason == CloseReason.UserClosing) {
				e.Cancel = true;
				CancelEdit();
				return;
			}
			base.OnFormClosing(e);
		}
		public void LoadDefaultValues()
		{
			Value = 0;
		}

		public System.Threading.Tasks.Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
		{
			this.mf = mf;
			Piece = piece;
			callback = modifier;

			// Unlike BeginEdit, no cc is taken here; MakeExpand reads OriginalMesh.Vertices before
			// UpdateMesh assigns the result to Piece.Mesh.
			OriginalMesh = (Mesh) Piece.Mesh;

			LoadParameters(serializedParams);

			// The same fixed point as an edit uses, so a replayed stack heightens as the edit did.
			if (mf.workset.IsAFO) {
				fixedPoint = FindTopPoint();
				trackedPoint = fixedPoint.cc();
			}

			UpdateMesh();
			return System.Threading.Tasks.Task.FromResult(0);
		}

		public void BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
		{
			this.mf = mf;
			Piece = piece;
			OriginalMesh = Piece.Mesh.cc();
			callback = modifier;

			LoadParameters(serializedParams);
			Show();

			// Fixed point of the expansion: the vertex farthest along the ankle-to-calf axis
			if (mf.workset.IsAFO) {
				fixedPoint = FindTopPoint();
				trackedPoint = fixedPoint.cc();
			}

			UpdateMesh();
		}

		public void ConfirmEdit()
		{
			mf.vp.Layers.Empty(mf.DotsLayer.Index);

			if (UpdatedRefPoints != null)
				Piece.Points.Items = UpdatedRefPoints;

			callback.ConfirmedEdit(GetSerializedParameters());
			Hide();
		}

		public void CancelEdit()
		{
			mf.vp.Layers.Empty(mf.DotsLayer.Index);

			callback.CanceledEdit();
			Hide();
		}

		private void LoadParameters(string serializedParams)
		{
			ignoreEvents = true;

			// Defaults come first, so a JSON string without Value leaves it at 0.
			LoadDefaultValues();

			if (!serializedParams.IsNullOrEmpty())
			{
				JsonConvert.PopulateObject(serializedParams, this);
			}

			ignoreEvents = false;
		}

		private string GetSerializedParameters()
		{
			return JsonConvert.SerializeObject(this);
		}

		private void ParameterEvent(object sender, EventArgs e)
		{
			if (ignoreEvents)
				return;
			UpdateMesh();
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			// Moving focus off valueInput makes it commit any typed text before the parameters are
			// serialized.
			okButton.Focus();
			ConfirmEdit();
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			cancelButton.Focus();
			CancelEdit();
		}

		public void UpdateMesh()
		{
			var _heightenedVerts = MakeExpand(Value);
			((Entity)Piece.Mesh).Vertices = _heightenedVerts;
			Piece.Mesh.UpdateNormals();
			// The viewport is redrawn only while the dialog is shown.
			if (Visible)
				mf.UpdateViewport();
		}

		struct Heightening {
			public WorkPiece insole;
			public Vector3D direction;
		}

		private Point3D[] MakeExpand(double value)
		{
			Heightening heightening = new Heightening();
			Point3D[] vertices = OriginalMesh.Vertices.ccItems();
			mf.vp.Layers.Empty(mf.DotsLayer.Index);
			Point3D[] refPoints = Piece.Points.ccItems().ToArray();

			heightening.insole = mf.insole;
			heightening.direction = new Vector3D(heightening.insole.Points.BackAnkle.cc(), heightening.insole.Points.Calf.cc());
			heightening.direction.Normalize();

			OriginalMesh.UpdateBoundingBox(new TraversalParams());
			// zenith is the top point's height above the back ankle along the axis, and R2 is
			// value percent of twice that. With zenith 100 and value 10, R2 is 20, so the top
			// point moves 20 along the axis and a vertex at height 50 moves 10.
			double zenith = Utils.Dot(fixedPoint - heightening.insole.Points.BackAnkle, heightening.direction);
			double coneSurface = 2 * zenith;
			double R2 = value / 100 * coneSurface;
			Point3D newTrackedPoint = new Point3D();

			(newTrackedPoint, _) = HeightenVertex(trackedPoint.cc(), R2, zenith, ref heightening);
			// The stretch is applied only if the tracked point stays above the ankle. A point at
			// height t ends at t(1 + R2/zenith). On the first call t equals zenith, so any value
			// at or below -50 leaves vertices and reference points unmoved.
			if (Utils.Dot(newTrackedPoint - heightening.insole.Points.BackAnkle, heightening.direction) > 0) {
				for (int i = 0; i < vertices.Length; i++)
					(vertices[i], _) = HeightenVertex(vertices[i], R2, zenith, ref heightening);

				trackedPoint = newTrackedPoint.cc();
				heightening.insole.Mesh.Vertices = vertices;

				for (int i = 0; i < refPoints.Length; i++) {
					if (refPoints[i] != null) {
						(refPoints[i], _) = HeightenVertex(refPoints[i].cc(), R2, zenith, ref heightening);
						Joint joint = new Joint(refPoints[i], 2, 1);
						// Each moved reference point is drawn as a marker on the dots layer, which
						// was emptied above.
						vp.Entities.Add(joint, mf.DotsLayer.Index);
					}
				}

				trackedPoint = newTrackedPoint.cc();
				heightening.insole.Mesh.Vertices = vertices;
			}

			// This is set even when the stretch is skipped, and then holds the unmoved reference
			// points.
			UpdatedRefPoints = refPoints.ccArray();
			return vertices;
		}

		/// <summary>
		/// Projects every vertex onto the normalized back-ankle-to-calf axis and returns the one
		/// with the largest projection; a mesh with no vertices yields the origin.
		/// </summary>
		private Point3D FindTopPoint()
		{
			Point3D[] originalVerts = OriginalMesh.Vertices.ccArray();
			WorkPiece insole = mf.insole;
			Vector3D direction = new Vector3D(insole.Points.BackAnkle, insole.Points.Calf);
			direction.Normalize();
			Point3D backAnkle = new Point3D();
			double maxY = double.MinValue;
			for (int i = 0; i < originalVerts.Length; i++) {
				double y = Utils.Dot(originalVerts[i] - insole.Points.BackAnkle, direction);
				if (y > maxY) {
					maxY = y;
					backAnkle = originalVerts[i];
				}
			}

			return backAnkle;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.percentLabel = new System.Windows.Forms.Label();
			this.heightLabel = new System.Windows.Forms.Label();
			this.valueInput = new System.Windows.Forms.NumericUpDown();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.valueInput)).BeginInit();
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// percentLabel
			// 
			this.percentLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.percentLabel.AutoSize = true;
			this.percentLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.percentLabel.Location = new System.Drawing.Point(138, 4);
			this.percentLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 7);
			this.percentLabel.Name = "percentLabel";
			this.percentLabel.Size = new System.Drawing.Size(23, 13);
			this.percentLabel.TabIndex = 3;
			this.percentLabel.Text = "%";
			this.percentLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// heightLabel
			// 
			this.heightLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.heightLabel.AutoSize = true;
			this.heightLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.heightLabel.Location = new System.Drawing.Point(3, 4);
			this.heightLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 7);
			this.heightLabel.Name = "heightLabel";
			this.heightLabel.Size = new System.Drawing.Size(64, 13);
			this.heightLabel.TabIndex = 3;
			this.heightLabel.Text = "Altezza cono";
			this.heightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// valueInput
			// 
			this.valueInput.Location = new System.Drawing.Point(73, 3);
			this.valueInput.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
			this.valueInput.Name = "valueInput";
			this.valueInput.Size = new System.Drawing.Size(59, 20);
			this.valueInput.TabIndex = 0;
			this.valueInput.ValueChanged += new System.EventHandler(this.ParameterEvent);
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.AutoSize = true;
			this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel.ColumnCount = 3;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel.Controls.Add(this.percentLabel, 2, 0);
			this.tableLayoutPanel.Controls.Add(this.heightLabel, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.valueInput, 1, 0);
			this.tableLayoutPanel.Location = new System.Drawing.Point(10, 9);
			this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 1;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Size = new System.Drawing.Size(164, 26);
			this.tableLayoutPanel.TabIndex = 8;
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.okButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.okButton.Location = new System.Drawing.Point(82, 38);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 6;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.OkButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cancelButton.Location = new System.Drawing.Point(163, 38);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 7;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			// 
			// Heighten
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(249, 70);
			this.Controls.Add(this.tableLayoutPanel);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Heighten";
			this.Padding = new System.Windows.Forms.Padding(3);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Heighten";
			((System.ComponentModel.ISupportInitialize)(this.valueInput)).EndInit();
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// Moves a vertex along the axis by R2 times its height divided by zenith, a linear stretch
		/// anchored at the back ankle. Points at or below the ankle come back unmoved, with changed
		/// set to false.
		/// </summary>
		private static (Point3D point, bool changed) HeightenVertex(Point3D vertex, double R2, double zenith, ref Heightening heightening)
		{
			double dot = Utils.Dot(vertex - heightening.insole.Points.BackAnkle, heightening.direction);
			if (dot > 0) {
				double Rx = R2 * (dot / zenith) * heightening.direction.X;
				double Ry = R2 * (dot / zenith) * heightening.direction.Y;

				double offset = R2 * (dot / zenith) * heightening.direction.Z;
				vertex.X += Rx;
				vertex.Y += Ry;
				vertex.Z += offset;
				return (vertex.cc(), true);
			} else {
				return (vertex.cc(), false);
			}
		}

		private System.Windows.Forms.Label heightLabel;
		private System.Windows.Forms.Label percentLabel;
		private System.Windows.Forms.NumericUpDown valueInput;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
	}
}
