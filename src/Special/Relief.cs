/*
 * Lets the user press a round dent into a work piece's mesh. A left click or drag on the viewport
 * picks a center, and every vertex closer than Radius is pushed along negative Y by up to Depth,
 * shaped by FlatPart. Apply runs the deform once from serialized parameters. BeginEdit shows this
 * window and hooks viewport input in SpecialStart, while ConfirmEdit or CancelEdit unhooks it in
 * SpecialStop and reports to the modifier callback. Position, Depth, Radius and FlatPart are the
 * only JSON-serialized state, and the last three live in the numeric fields.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using QuaviRio.Modification;

using Mathf = QuaviRio.Utility.Maths;
using Newtonsoft.Json;

namespace QuaviRio.Special
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn), ModifierAgent("Relief")]
    public class Relief : Form, ISpecialForm, IModifierAgent
    {
		public MainForm HostForm
		{
			get { return hostForm; }
			set
			{
				hostForm = value;
				Viewport = hostForm.Viewport;
				Owner = hostForm;
			}
		}
		private MainForm hostForm;

		public MyViewportLayout Viewport { get; set; }
		public Mesh OriginalMesh { get; set; }
		public WorkPiece Piece { get; set; }
        /// <summary>
        /// Marker drawn at Position; it sits on the relief layer, so hiding that layer hides the
        /// marker.
        /// </summary>
        public Joint Dot;

        public Layer layer;
        public String layerName;

        /// <summary>
        /// Counts AttemptDeform calls since the last viewport paint or refresh; only the first of
        /// them gets past the guard.
        /// </summary>
        public int updates = 0;
        
        public int GetLayerIndex()
        {
            return Viewport.Layers.IndexOf(layerName);
        }

        /// <summary>
        /// Drops any existing layer with the same name before adding a new one, so repeated edit
        /// sessions leave a single relief layer, stored in the layer field.
        /// </summary>
        private void MakeLayers()
        {
            if (Viewport.Layers.IndexOf(layerName) != -1)
            {
                Viewport.Layers.Remove(layerName);
            }

            layer = new Layer(layerName);
            Viewport.Layers.Add(layer);
        }

        [JsonProperty]
        private Point3D Position { get; set; }

        [JsonProperty]
        private double Depth
        {
            get { return (double)DepthF.Value; }
            set { DepthF.Value = (decimal)value; }
        }

        [JsonProperty]
        private double Radius
        {
            // RadiusF shows a diameter, so the stored radius is half the field value: the default
            // Radius of 15 puts 30 in the field.
            get { return (double)(RadiusF.Value / 2); }
            set { RadiusF.Value = 2 * (decimal)value; }
        }

        [JsonProperty]
        private double FlatPart
        {
            // FlatPartF holds a percentage and FlatPart is the fraction, so 50 in the field reads
            // as 0.5.
            get { return (double)(FlatPartF.Value / 100); }
            set { FlatPartF.Value = 100 * (decimal)value; }
        }

        public Relief()
        {
            InitializeComponent();
            layerName = "relief/modifier";

            DepthF.MouseWheel += new MouseEventHandler(Utils.ScrollFix);
            RadiusF.MouseWheel += new MouseEventHandler(Utils.ScrollFix);
            FlatPartF.MouseWheel += new MouseEventHandler(Utils.ScrollFix);
        }

		public ModifierFlags Flags { get { return ModifierFlags.None; } }
		
		/// <summary>
		/// Gives every serialized parameter a value, so UpdateParams can start from these and let
		/// the JSON override only the keys it contains. A null Position means there is no dent
		/// until the user picks a point.
		/// </summary>
		public void LoadDefaultValues()
		{
			Position = null;
			Depth = 3;
			Radius = 15;
			FlatPart = 0.5;
		}

        /// <summary>
        /// Non-interactive path that deforms the piece straight from the serialized parameters,
        /// without hooking input or showing the form. Because the form stays hidden, AttemptDeform
        /// skips the viewport update, and with no saved Position nothing changes.
        /// </summary>
        public Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            this.HostForm = mf;
            Piece = piece;
            modifierCallback = modifier;
            OriginalMesh = Piece.Mesh;

            UpdateParams(serializedParams);

            AttemptDeform(/*refresh:*/ true);

            return Task.FromResult(0);
        }

        /// <summary>
        /// SpecialStart must run before UpdateParams: it clears Position, and UpdateParams then
        /// restores the saved one, which UpdateDot shows before the first deform.
        /// </summary>
        public void BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            this.HostForm = mf;
            Piece = piece;
            OriginalMesh = Piece.Mesh.cc();
            modifierCallback = modifier;

            SpecialStart();
            UpdateParams(serializedParams);
            Show();

            UpdateDot();

            // Refresh geometry.
            AttemptDeform(/*refresh:*/ true);
        }

        public void ConfirmEdit()
        {
            SpecialStop(true);
            modifierCallback.ConfirmedEdit( SerializeParams() );

            Hide();
        }

        public void CancelEdit()
        {
            SpecialStop(false);
            modifierCallback.CanceledEdit();

            Hide();
        }

		private IModifierCallback modifierCallback;

		private bool ignoreFieldUpdates;

        /// <summary>
        /// Setting ignoreFieldUpdates while defaults and JSON are written keeps each field's
        /// ValueChanged from starting its own deform; the callers deform once afterwards.
        /// </summary>
        private void UpdateParams(String newParams)
        {
			ignoreFieldUpdates = true;
			LoadDefaultValues();
			
            if (!newParams.IsNullOrEmpty()) {
                // With the opt-in attribute, only the JsonProperty members are written. A value
                // outside a field's Minimum or Maximum makes the NumericUpDown setter throw.
                JsonConvert.PopulateObject(newParams, this);
            }

			ignoreFieldUpdates = false;
        }

        private String SerializeParams()
        {
            return JsonConvert.SerializeObject(this);
        }
		
		/// <summary>
		/// Closing with the title bar button is turned into a cancel, and the form is only hidden.
		/// Other close reasons proceed normally.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing) {
				e.Cancel = true;
				CancelEdit();
				return;
			}
			
			base.OnFormClosing(e);
		}
		
        public void SpecialInit()
        {
        }

        public void SpecialStart()
        {
            // These handlers are attached once per edit and must be balanced by SpecialStop; a
            // second SpecialStart without a stop would attach them twice.
            Viewport.MouseDown += new MouseEventHandler(vp_MouseDown);
            Viewport.MouseMove += new MouseEventHandler(vp_MouseMove);
            Viewport.MouseUp += new MouseEventHandler(vp_MouseUp);
            Viewport.MouseWheel += new MouseEventHandler(vp_MouseWheel);
            Viewport.KeyDown += new KeyEventHandler(vp_KeyDown);

			Viewport.Paint += OnViewportPaint;
			HostForm.InitVerb(Verb.Special);

            MakeLayers();

            layer.Visible = false;
            layer.Color = Color.Blue;

            Dot = new Joint(Point3D.Origin, 1, 1);

            // The undeformed mesh is added on the host's hidden layer so that MovePosition
            // hit-tests it rather than the dented piece.
            Viewport.Entities.Add(OriginalMesh, HostForm.HiddenLayer.GetIndex());
            Viewport.Entities.Add(Dot, layerName);

            Position = null;
        }

        public void SpecialStop(bool apply)
        {
            // Removing with new delegate instances works because delegates compare equal by target
            // and method.
            Viewport.MouseDown -= new MouseEventHandler(vp_MouseDown);
            Viewport.MouseMove -= new MouseEventHandler(vp_MouseMove);
            Viewport.MouseUp -= new MouseEventHandler(vp_MouseUp);
            Viewport.MouseWheel -= new MouseEventHandler(vp_MouseWheel);
            Viewport.KeyDown -= new KeyEventHandler(vp_KeyDown);

            Viewport.Paint -= OnViewportPaint;
			HostForm.NoVerb();

            Viewport.Entities.Remove(OriginalMesh);
            Viewport.Layers.Remove(layerName);
        }

        private void OnViewportPaint(object sender, PaintEventArgs e)
        {
            // Check that the mesh is set.
            if (OriginalMesh == null) {
                return;
            }

            // Reads and resets the counter. If more than one deform was requested since the last
            // paint, all but the first were skipped, so one forced run now applies the latest
            // Position and field values. For example, three drag moves before a paint leave
            // updates at 3, and this reruns the deform once.
            int callAttempts = updates;
            updates = 0;

            if (callAttempts > 1) {
                AttemptDeform(/*refresh:*/ true);
            }
        }

        private void confirm_Click(object sender, EventArgs e)
        {
            // The form is closing and the edit is being confirmed, but wait! If the user's cursor is in a text field, we must weirdly force a focus shift so that the new value is committed.
            if (this.FocusIsTextInput()) {
                OKB.Focus();
                return;
            }

            ConfirmEdit();
        }

        private void cancel_Click(object sender, EventArgs e)
        {
            if (this.FocusIsTextInput()) {
                CancelB.Focus();
                return;
            }

            CancelEdit();
        }

        /// <summary>
        /// A hit moves the center and deforms again. A miss clears an existing center and restores
        /// the piece's vertices from OriginalMesh, and a miss with no center does nothing.
        /// </summary>
        public void MovePosition(MouseEventArgs e)
        {
            if (HostForm.PointOnEntity(OriginalMesh, e.Location, out Point3D hit, out Vector3D _)) {
                Position = hit;

                UpdateDot();
                AttemptDeform();

            } else if (Position != null) {
                Position = null;

                UpdateDot();

                Piece.Mesh.Vertices = OriginalMesh.Vertices.ccItems();
                HostForm.UpdateViewport();
            }
        }

        private void UpdateDot()
        {
            if (Position != null) {
                layer.Visible = true;
                Dot.Position = Position;
            } else {
                layer.Visible = false;
            }
        }

        public void fieldValueChanged (object sender, EventArgs e) 
        {
			if (ignoreFieldUpdates) return;
            AttemptDeform();
        }

        /// <summary>
        /// Passing refresh resets the counter, so the call gets past the guard even if an earlier
        /// call was skipped.
        /// </summary>
        public void AttemptDeform(bool refresh=false)
        {
            if (refresh) {
                updates = 0;
            }

            //Prevent concurrent calls to this method.
            if (++updates > 1) {
                return;
            }

            if (Position == null) {
                return;
            }

            Point3D center = Position;
            double depth = Depth;
            double radius = Radius;
            double flatPart = FlatPart;

            Point3D[] originalPts = OriginalMesh.Vertices;
            Point3D[] points = new Point3D[originalPts.Length];

            Vector3D depthVec = -depth * Vector3D.AxisY;

            // Scales the distance from the rim so that the falloff input is 0 at the rim and 1 at
            // flatPart*radius from the center. With Radius 15 and FlatPart 0.5 the constant is
            // 1/7.5, so a vertex 12 away gets QWF(0.4) and one 3 away gets QWF(1.6). The maximum
            // of 70 on FlatPartF keeps the divisor positive.
            double constant = 1 / (radius - (flatPart * radius));

            foreach (int i in points.Indices()) {
                // Distance is measured in full 3D, so the affected region is a sphere around the
                // center, while the displacement is always along Y.
                double distance = center.DistanceTo(originalPts[i]);

                if (distance < radius) {
                    double phi = Mathf.QWF((radius - distance) * constant);
                    points[i] = originalPts[i] + phi * depthVec;
                } else {
                    points[i] = originalPts[i];
                }
            }

            Piece.Mesh.Vertices = points;
            // Normals are recomputed after the vertex swap so that shading follows the dent.
            Piece.Mesh.UpdateNormals();

            // If not confirmed yet.
            if (this.Visible) {
                HostForm.UpdateViewport();
            }
        }

        public void vp_MouseDown(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Special) {
                return;
            }

            // Both a left press and a left drag call MovePosition, so the dent follows the cursor
            // while the button is held.
            if (e.Button == MouseButtons.Left) {
                MovePosition(e);
            }
        }

        /// <summary>
        /// Mouse up, key and wheel input only pass the verb check and take no further action.
        /// </summary>
        public void vp_MouseUp(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Special) {
                return;
            }
        }

        public void vp_MouseMove(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Special) {
                return;
            }

            if (e.Button == MouseButtons.Left) {
                MovePosition(e);
            }
        }

        public void vp_KeyDown(object sender, KeyEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Special) {
                return;
            }
        }

        private void OnNumericKeyDown(object sender, KeyEventArgs e)
        {
            // Swallows the Return keypress inside a numeric field.
            if (e.KeyData == Keys.Return) {
                e.SuppressKeyPress = true;
                e.Handled = true;
            }
        }

        public void vp_MouseWheel(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Special) {
                return;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components = null;
        private NumericUpDown DepthF;
        private Button CancelB;
        private Button OKB;
        private Label DepthL;
        private Label DepthUnitL;
        private NumericUpDown RadiusF;
        private Label RadiusL;
        private Label RadiusUnitL;
        private NumericUpDown FlatPartF;
        private Label FlatPartL;
        private Label FlatPartUnitL;

        /// <summary>
        /// Designer layout: it sets the numeric field ranges, wires each field's ValueChanged and
        /// KeyDown, and makes OK and Cancel the form's accept and cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Relief));
            this.DepthF = new NumericUpDown();
            this.CancelB = new Button();
            this.OKB = new Button();
            this.DepthL = new Label();
            this.DepthUnitL = new Label();
            this.RadiusF = new NumericUpDown();
            this.RadiusL = new Label();
            this.RadiusUnitL = new Label();
            this.FlatPartF = new NumericUpDown();
            this.FlatPartL = new Label();
            this.FlatPartUnitL = new Label();
            ((ISupportInitialize)(this.DepthF)).BeginInit();
            ((ISupportInitialize)(this.RadiusF)).BeginInit();
            ((ISupportInitialize)(this.FlatPartF)).BeginInit();
            this.SuspendLayout();
            // 
            // DepthF
            // 
            resources.ApplyResources(this.DepthF, "DepthF");
            this.DepthF.DecimalPlaces = 1;
            this.DepthF.Increment = new decimal(new int[] { 5, 0, 0, 65536 });
            this.DepthF.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.DepthF.Minimum = new decimal(new int[] { 10, 0, 0, -2147483648 });
            this.DepthF.Name = "DepthF";
            this.DepthF.Value = new decimal(new int[] { 3, 0, 0, 0 });
            this.DepthF.ValueChanged += new EventHandler(this.fieldValueChanged);
            this.DepthF.KeyDown += new KeyEventHandler(this.OnNumericKeyDown);
            // 
            // CancelB
            // 
            resources.ApplyResources(this.CancelB, "CancelB");
            this.CancelB.DialogResult = DialogResult.Cancel;
            this.CancelB.Name = "CancelB";
            this.CancelB.UseVisualStyleBackColor = true;
            this.CancelB.Click += new EventHandler(this.cancel_Click);
            // 
            // OKB
            // 
            resources.ApplyResources(this.OKB, "OKB");
            this.OKB.Name = "OKB";
            this.OKB.UseVisualStyleBackColor = true;
            this.OKB.Click += new EventHandler(this.confirm_Click);
            // 
            // DepthL
            // 
            resources.ApplyResources(this.DepthL, "DepthL");
            this.DepthL.Name = "DepthL";
            // 
            // DepthUnitL
            // 
            resources.ApplyResources(this.DepthUnitL, "DepthUnitL");
            this.DepthUnitL.Name = "DepthUnitL";
            // 
            // RadiusF
            // 
            resources.ApplyResources(this.RadiusF, "RadiusF");
            this.RadiusF.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
            this.RadiusF.Name = "RadiusF";
            this.RadiusF.Value = new decimal(new int[] { 30, 0, 0, 0 });
            this.RadiusF.ValueChanged += new EventHandler(this.fieldValueChanged);
            this.RadiusF.KeyDown += new KeyEventHandler(this.OnNumericKeyDown);
            // 
            // RadiusL
            // 
            resources.ApplyResources(this.RadiusL, "RadiusL");
            this.RadiusL.Name = "RadiusL";
            // 
            // RadiusUnitL
            // 
            resources.ApplyResources(this.RadiusUnitL, "RadiusUnitL");
            this.RadiusUnitL.Name = "RadiusUnitL";
            // 
            // FlatPartF
            // 
            resources.ApplyResources(this.FlatPartF, "FlatPartF");
            this.FlatPartF.Increment = new decimal(new int[] { 5, 0, 0, 0 });
            this.FlatPartF.Maximum = new decimal(new int[] { 70, 0, 0, 0 });
            this.FlatPartF.Name = "FlatPartF";
            this.FlatPartF.Value = new decimal(new int[] { 50, 0, 0, 0 });
            this.FlatPartF.ValueChanged += new EventHandler(this.fieldValueChanged);
            this.FlatPartF.KeyDown += new KeyEventHandler(this.OnNumericKeyDown);
            // 
            // FlatPartL
            // 
            resources.ApplyResources(this.FlatPartL, "FlatPartL");
            this.FlatPartL.Name = "FlatPartL";
            // 
            // FlatPartUnitL
            // 
            resources.ApplyResources(this.FlatPartUnitL, "FlatPartUnitL");
            this.FlatPartUnitL.Name = "FlatPartUnitL";
            // 
            // Relief
            // 
            this.AcceptButton = this.OKB;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.CancelB;
            this.Controls.Add(this.FlatPartUnitL);
            this.Controls.Add(this.RadiusUnitL);
            this.Controls.Add(this.DepthUnitL);
            this.Controls.Add(this.FlatPartL);
            this.Controls.Add(this.RadiusL);
            this.Controls.Add(this.DepthL);
            this.Controls.Add(this.CancelB);
            this.Controls.Add(this.OKB);
            this.Controls.Add(this.FlatPartF);
            this.Controls.Add(this.RadiusF);
            this.Controls.Add(this.DepthF);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "relief/modifier";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            ((ISupportInitialize)(this.DepthF)).EndInit();
            ((ISupportInitialize)(this.RadiusF)).EndInit();
            ((ISupportInitialize)(this.FlatPartF)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
