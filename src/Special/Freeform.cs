/*
 * A tool window that interactively pushes a region of a work piece's mesh. Every vertex within
 * `radius` of a picked `position` moves along a `displacement` vector, scaled by a falloff weight.
 * `BeginEdit` attaches viewport mouse handlers. A left drag picks the point on `OriginalMesh`, and
 * a right drag in a camera-facing plane sets the displacement. Each change reruns `AttemptDeform`,
 * which rebuilds `Piece.Mesh.Vertices` from the untouched `OriginalMesh` vertices. `Apply` replays
 * saved JSON parameters without the UI, and `ConfirmEdit` and `CancelEdit` report back through the
 * `IModifierCallback`.
 */
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using System.Drawing;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using QuaviRio.Modification;

namespace QuaviRio.Special
{
    [ModifierAgent("Freeform")]
    [JsonObject(MemberSerialization.OptIn)]
    public class Freeform : Form, ISpecialForm, IModifierAgent
    {
        /// <summary>
        /// Setting this also takes the viewport and makes the host the window owner, so it must be
        /// assigned before anything touches `Viewport`.
        /// </summary>
        public MainForm HostForm
        {
            get => hostForm;
            set
            {
                hostForm = value;
                Viewport = hostForm.Viewport;
                this.Owner = hostForm;
            }
        }
        MainForm hostForm;
        public MyViewportLayout Viewport { get => viewport; set => viewport = value; }
        MyViewportLayout viewport;

        public Mesh OriginalMesh { get => originalMesh; set => originalMesh = value; }
        Mesh originalMesh;

        public devDept.Eyeshot.Entities.Mesh GhostMesh;
        public WorkPiece Piece { get => piece; set => piece = value; }
        WorkPiece piece;
        public Joint Dot, Sphere;
        /// <summary>
        /// Throttle counter shared by `AttemptDeform` and `Viewport_Paint`, used to merge bursts of
        /// changes between repaints.
        /// </summary>
        public int updates;
        public Layer layer;
        public string layerName;
        /// <summary>
        /// Only the five `[JsonProperty]` fields are written and read, because the class uses
        /// opt-in serialization.
        /// </summary>
        [JsonProperty]
        Point3D position;
        [JsonProperty]
        Vector3D displacement;
        [JsonProperty]
        bool limit_distance;
        [JsonProperty]
        double max_distance;
        [JsonProperty]
        double radius;
        ModifierFlags IModifierAgent.Flags => ModifierFlags.None;

        /// <summary>
        /// Removes any layer that already has this name before adding a fresh one, so that repeated
        /// edit sessions never stack up duplicate layers.
        /// </summary>
        void SetupLayer()
        {
            if (Viewport.Layers.IndexOf(layerName) != -1)
            {
                Viewport.Layers.Remove(layerName);
            }
            layer = new Layer(layerName);
            Viewport.Layers.Add(layer);
        }

        public Freeform()
        {
            layerName = StringTables.StringLookup.FWl1mr5TH8(19156);
            InitializeComponent();
        }

        Vector3D baseDisplacement;
        IModifierCallback callback;
        bool suppressEvents;
        Plane plane;
        Point3D dragStart;

        /// <summary>
        /// Non-interactive replay of saved parameters onto `piece.Mesh`, which serves as the
        /// deformation source. The form stays hidden, so no viewport refresh happens, and the task
        /// has already completed when it is returned.
        /// </summary>
        public Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            this.HostForm = mf;
            this.Piece = piece;
            this.callback = modifier;
            this.OriginalMesh = Piece.Mesh;
            LoadParameters(serializedParams);
            AttemptDeform(true);
            return Task.FromResult(0);
        }

        public void BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            this.HostForm = mf;
            this.Piece = piece;
            // `UpdateWidgets` needs the layer, `Dot` and `Sphere` objects created in
            // `SpecialStart`, so this order matters.
            this.OriginalMesh = piece.Mesh.cc();
            this.callback = modifier;
            LoadParameters(serializedParams);
            SpecialStart();
            UpdateWidgets();
            AttemptDeform(true);
            mf.UpdateViewport();
            this.Show();
        }
        public void ConfirmEdit()
        {
            SpecialStop(apply: true);
            callback.ConfirmedEdit(SerializeParameters());
            this.Hide();
        }

        public void CancelEdit()
        {
            SpecialStop(apply: false);
            callback.CanceledEdit();
            this.Hide();
        }

        /// <summary>
        /// Defaults are applied before JSON population, so a missing property keeps these values. A
        /// null `position` means no deformation point.
        /// </summary>
        void ResetParameters()
        {
            position = null;
            displacement = null;
            limit_distance = false;
            max_distance = 5;
            radius = 30;
        }

        /// <summary>
        /// `suppressEvents` keeps the `ValueChanged` and `CheckedChanged` handlers from writing
        /// back or deforming. NumericUpDown throws if a value is out of range, so a loaded radius
        /// above 500 or below 5 fails here. With the default radius of 30, the diameter box shows
        /// 60.
        /// </summary>
        void UpdateControls()
        {
            suppressEvents = true;
            cbLimitD.Checked = limit_distance;
            upDownAmt.Value = (decimal)max_distance;
            upDownSzHoriz.Value = (decimal)(2 * radius);
            suppressEvents = false;
        }

        void LoadParameters(string a)
        {
            ResetParameters();
            if (!a.IsNullOrEmpty())
                JsonConvert.PopulateObject(a, this);
            UpdateControls();
        }

        string SerializeParameters()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Closing the window by the title bar acts like Cancel and only hides the form, so the
        /// same instance can be shown again.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                CancelEdit();
            }
            else
            {
                base.OnFormClosing(e);
            }
        }

        public void SpecialInit()
        {
        }

        /// <summary>
        /// The picking mesh goes on the host's hidden layer, so `PointOnEntity` can hit it without
        /// it being drawn. The gizmo layer starts hidden until a point is picked.
        /// </summary>
        public void SpecialStart()
        {
            Viewport.Paint += Viewport_Paint;
            HostForm.InitVerb(Verb.Freeform, null);
            SetupLayer();
            layer.Visible = false;
            layer.Color = System.Drawing.Color.Blue;
            Dot = new Joint(Point3D.Origin, 1, 1);
            Sphere = new Joint(Point3D.Origin, radius, 3);
            Sphere.ColorMethod = colorMethodType.byLayer;
            Sphere.MaterialName = StringTables.StringLookup.FWl1mr5TH8(3152);
            Viewport.Entities.Add(Dot, layerName);
            Viewport.Entities.Add(Sphere, layerName);

            UpdateControls();

            Viewport.MouseDown += vp_MouseDown;
            Viewport.MouseMove += vp_MouseMove;
            Viewport.MouseUp += vp_MouseUp;
            Viewport.MouseWheel += vp_MouseWheel;
            Viewport.KeyDown += vp_KeyDown;
            Viewport.Entities.Add(OriginalMesh, HostForm.HiddenLayer.GetIndex());
        }

        /// <summary>
        /// Undoes what `SpecialStart` attached and added; removing the layer also takes away `Dot`
        /// and `Sphere`.
        /// </summary>
        public void SpecialStop(bool apply)
        {
            Viewport.Paint -= Viewport_Paint;
            Viewport.MouseDown -= vp_MouseDown;
            Viewport.MouseMove -= vp_MouseMove;
            Viewport.MouseUp -= vp_MouseUp;
            Viewport.MouseWheel -= vp_MouseWheel;
            Viewport.KeyDown -= vp_KeyDown;
            HostForm.NoVerb();
            Viewport.Layers.Remove(layerName);
            Viewport.Entities.Remove(OriginalMesh);
        }
        #region GUI
        /// <summary>
        /// While a text field has focus, the first click only moves focus to OK so the typed value
        /// is committed; confirming then takes another click.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (this.FocusIsTextInput())
            {
                okButton.Focus();
            }
            else
            {
                ConfirmEdit();
            }
        }

        private void MycancelButton_Click(object sender, EventArgs e)
        {
            if (this.FocusIsTextInput())
            {
                cancelButton.Focus();
            }
            else
            {
                CancelEdit();
            }
        }

        /// <summary>
        /// If more than one update request arrived since the last paint, the first was applied and
        /// the rest were skipped, so one fresh deform now catches up to the latest parameters.
        /// </summary>
        private void Viewport_Paint(object sender, PaintEventArgs e)
        {
            int k = updates;
            updates = 0;
            if (k > 1)
            {
                AttemptDeform(refresh: true);
            }
        }

        /// <summary>
        /// The first request after a reset deforms at once, and later ones return early until
        /// `Viewport_Paint` or a `refresh` call clears the counter. For example, with three drag
        /// events before a repaint, the first deforms and the other two only raise `updates` to 3.
        /// The paint then runs one refresh.
        /// </summary>
        public void AttemptDeform(bool refresh = false) 
        {
            if (suppressEvents)
                return;
            if (OriginalMesh == null)
                return;

            if (refresh)
                updates = 0;

            if (++updates > 1)
                return;

            // With no picked point, the piece goes back to the source vertices.
            if (position == null)
            {
                Piece.Mesh.Vertices = OriginalMesh.Vertices.ccItems();
                if (this.Visible) HostForm.UpdateViewport();
                return;
            }
            Point3D[] source = OriginalMesh.Vertices;
            Point3D[] target = new Point3D[source.Length];

            Vector3D force;
            if (displacement != null)
            {
                force = ((Vector3D)displacement).cc();
                // A longer force keeps its direction but is cut down. For example, a drag of
                // length 8 with `max_distance` 5 becomes length 5.
                if (limit_distance)
                {
                    if (force.Length > max_distance)
                        force.Length = max_distance;
                }
            }
            else
            {
                force = new Vector3D(0, 0, 0);
            }
            
            // Worked example with radius 30: a vertex 15 away gives 1 - 15/30 = 0.5, which is
            // passed to `Maths.QWF` to get the weight for `force`. Vertices 30 or more away are
            // copied unchanged.
            double rf = 1 / radius;
            foreach (int i in target.Indices())
            {
                double dist = position.DistanceTo(source[i]);
                if (dist < radius)
                {
                    double modifier = (double)Maths.QWF((1 - dist * rf));
                    target[i] = (source[i] + modifier * force);
                }
                else
                {
                    target[i] = source[i];
                }
            }
            Piece.Mesh.Vertices = target;
            Piece.Mesh.UpdateNormals();
            if (this.Visible) HostForm.UpdateViewport();
        }
        /// <summary>
        /// Picks against `OriginalMesh`, not the deformed piece, so the hit point does not follow
        /// the bulge being made. A miss clears the point only once, which avoids a redeform on
        /// every move over empty space.
        /// </summary>
        public void MovePosition(MouseEventArgs e)
        {
            Point3D point;
            Vector3D normal;
            if (HostForm.PointOnEntity(OriginalMesh, e.Location, out point, out normal))
            {
                position = point;
                UpdateWidgets();
                AttemptDeform();
            }
            else
            {
                if(position != null)
                {
                    position = null;
                    UpdateWidgets();
                    AttemptDeform();
                }
            }
        }

        public void UpdateWidgets()
        {
            if (position == null)
            {
                layer.Visible = false;
            }
            else
            {
                layer.Visible = true;
                Dot.Position = position;
                Sphere.Position = position;
                Sphere.Radius = radius;
            }
        }
        public void vp_MouseDown(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Freeform)
                return;
            if (e.Button == MouseButtons.Left)
            {
                Viewport.Zoom.Enabled = false;
                MovePosition(e);
            }
            else if (e.Button == MouseButtons.Right)
            {
                // Without a picked point the drag is dropped. The null displacement then makes
                // right-button moves ignored.
                if (position == null) { displacement = null; return; }
                // When Ctrl alone is held, the new drag adds to the existing displacement instead
                // of replacing it.
                baseDisplacement = Control.ModifierKeys == Keys.Control ? displacement : null;
                // Drags are measured in a plane through the picked point facing the camera. The
                // first `UpdateDisplacement` gives a zero vector, which is non-null and so enables
                // `vp_MouseMove`.
                plane = new Plane(position, Viewport.Camera.ViewNormal);
                Viewport.ScreenToPlane(e.Location, plane, out dragStart);
                UpdateDisplacement(dragStart);
            }
        }
        public void vp_MouseUp(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Freeform)
                return;
            if (e.Button == MouseButtons.Left)
            {
                Viewport.Zoom.Enabled = true;
            }
        }
        public void vp_MouseMove(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Freeform)
                return;
            if (e.Button == MouseButtons.Left)
            {
                MovePosition(e);
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (displacement == null) return;
                Point3D g;
                Viewport.ScreenToPlane(e.Location, plane, out g);
                UpdateDisplacement(g);
            }
        }
        public void vp_MouseWheel(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Freeform)
                return;
            // Zoom is disabled only while the left button is down, so the wheel resizes the brush
            // only during a left drag. For example, radius 30 scrolled up gives round(30 × 1.1 ×
            // 2) = 66, clamped to 10..1000. The `DiameterChanged` handler that follows sets the
            // radius to 33.
            if (Viewport.Zoom.Enabled) return;
            double factor = e.Delta > 0 ? 1.1 : 1 / 1.1;
            decimal value = (decimal)Math.Round(radius * factor * 2);
            upDownSzHoriz.Value = value.Clamp(upDownSzHoriz.Minimum, upDownSzHoriz.Maximum);
        }
        public void vp_KeyDown(object sender, KeyEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Freeform)
                return;
        }
        /// <summary>
        /// Example: a base of (2,0,0) plus a drag of (0,3,0) gives a displacement of (2,3,0).
        /// </summary>
        public void UpdateDisplacement(Point3D DragEnd)
        {
            displacement = new Vector3D(dragStart, DragEnd);
            if (baseDisplacement != null) displacement += baseDisplacement;
            AttemptDeform();
        }
        #endregion

        private void LimitDistance_CheckedChanged(object sender, EventArgs e)
        {
            if (suppressEvents) return;

            limit_distance = cbLimitD.Checked;
            AttemptDeform();
        }

        private void Distance_ValueChanged(object sender, EventArgs e)
        {
            if (suppressEvents) return;

            // A value of zero unchecks the limit. Changing `Checked` fires
            // `LimitDistance_CheckedChanged`, which can deform once before `max_distance` is
            // updated and deforms again.
            cbLimitD.Checked = (upDownAmt.Value != decimal.Zero);
            max_distance = (double)upDownAmt.Value;
            AttemptDeform();
        }

        /// <summary>
        /// TrackBar `Scroll` fires only on user action, so setting the slider in code does not loop
        /// back through this handler.
        /// </summary>
        public void DiameterSliderScrolled(object sender, EventArgs e)
        {
            if (suppressEvents) return;
            if (upDownSzHoriz.Value != szHorizScroll.Value)
                upDownSzHoriz.Value = szHorizScroll.Value;
        }

        /// Signal to update deformation (real time)
        public void DiameterChanged(object sender, EventArgs e)
        {
            // The slider is synced before the suppress check so that `UpdateControls` also moves
            // it. Its range stops at 200, so a diameter of 500 leaves the slider at 200.
            szHorizScroll.Value = (int)(upDownSzHoriz.Value.Clamp(szHorizScroll.Minimum, szHorizScroll.Maximum));
            if (suppressEvents) return;
            radius = (double)upDownSzHoriz.Value / 2;
            Sphere.Radius = radius;
            AttemptDeform();
        }

        /// <summary>
        /// Enter is consumed in the numeric boxes so it goes no further as a key press in the box.
        /// </summary>
        private void Amount_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return || e.KeyData == Keys.Enter)
            {
                e.SuppressKeyPress = true;
                e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout, where each control's text and placement come from resources and the
        /// value, scroll and key handlers are wired.
        /// </summary>
        void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Freeform));
            this.upDownAmt = new System.Windows.Forms.NumericUpDown();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.labelAmt = new System.Windows.Forms.Label();
            this.upDownSzHoriz = new System.Windows.Forms.NumericUpDown();
            this.labelSzHoriz = new System.Windows.Forms.Label();
            this.cbLimitD = new System.Windows.Forms.CheckBox();
            this.szHorizScroll = new System.Windows.Forms.TrackBar();
            this.BetterGroupBox1 = new global::QuaviRio.Utility.BetterGroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.upDownAmt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownSzHoriz)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.szHorizScroll)).BeginInit();
            this.BetterGroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // upDownAmt
            // 
            resources.ApplyResources(this.upDownAmt, "upDownAmt");
            this.upDownAmt.DecimalPlaces = 1;
            this.upDownAmt.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.upDownAmt.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.upDownAmt.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.upDownAmt.Name = "upDownAmt";
            this.upDownAmt.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.upDownAmt.ValueChanged += new System.EventHandler(this.Distance_ValueChanged);
            this.upDownAmt.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Amount_KeyDown);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.MycancelButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.button2_Click);
            // 
            // labelAmt
            // 
            resources.ApplyResources(this.labelAmt, "labelAmt");
            this.labelAmt.Name = "labelAmt";
            // 
            // upDownSzHoriz
            // 
            resources.ApplyResources(this.upDownSzHoriz, "upDownSzHoriz");
            this.upDownSzHoriz.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.upDownSzHoriz.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.upDownSzHoriz.Name = "upDownSzHoriz";
            this.upDownSzHoriz.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.upDownSzHoriz.ValueChanged += new System.EventHandler(this.DiameterChanged);
            this.upDownSzHoriz.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Amount_KeyDown);
            // 
            // labelSzHoriz
            // 
            resources.ApplyResources(this.labelSzHoriz, "labelSzHoriz");
            this.labelSzHoriz.Name = "labelSzHoriz";
            // 
            // cbLimitD
            // 
            resources.ApplyResources(this.cbLimitD, "cbLimitD");
            this.cbLimitD.Name = "cbLimitD";
            this.cbLimitD.UseVisualStyleBackColor = true;
            this.cbLimitD.CheckedChanged += new System.EventHandler(this.LimitDistance_CheckedChanged);
            // 
            // szHorizScroll
            // 
            resources.ApplyResources(this.szHorizScroll, "szHorizScroll");
            this.szHorizScroll.BackColor = System.Drawing.SystemColors.Control;
            this.szHorizScroll.Maximum = 200;
            this.szHorizScroll.Minimum = 10;
            this.szHorizScroll.Name = "szHorizScroll";
            this.szHorizScroll.TickFrequency = 0;
            this.szHorizScroll.TickStyle = System.Windows.Forms.TickStyle.None;
            this.szHorizScroll.Value = 30;
            this.szHorizScroll.Scroll += new System.EventHandler(this.DiameterSliderScrolled);
            // 
            // BetterGroupBox1
            // 
            resources.ApplyResources(this.BetterGroupBox1, "BetterGroupBox1");
            this.BetterGroupBox1.Controls.Add(this.szHorizScroll);
            this.BetterGroupBox1.Controls.Add(this.upDownSzHoriz);
            this.BetterGroupBox1.Controls.Add(this.labelSzHoriz);
            this.BetterGroupBox1.Name = "BetterGroupBox1";
            this.BetterGroupBox1.TabStop = false;
            // 
            // Freeform
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.BetterGroupBox1);
            this.Controls.Add(this.cbLimitD);
            this.Controls.Add(this.labelAmt);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.upDownAmt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Freeform";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.upDownAmt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownSzHoriz)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.szHorizScroll)).EndInit();
            this.BetterGroupBox1.ResumeLayout(false);
            this.BetterGroupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        IContainer components;

        /// <summary>
        /// Controls created in `InitializeComponent`: the distance box, the diameter box and
        /// slider, the limit checkbox and the OK and Cancel buttons.
        /// </summary>
        NumericUpDown upDownAmt;
        Button cancelButton;
        Button okButton;
        Label labelAmt;
        NumericUpDown upDownSzHoriz;
        Label labelSzHoriz;
        CheckBox cbLimitD;
        TrackBar szHorizScroll;
        BetterGroupBox BetterGroupBox1;

        /// <summary>
        /// Explicit `ISpecialForm` members forward to the standard Form visibility methods.
        /// </summary>
        bool ISpecialForm.Visible { get => this.Visible; set => this.Visible = value; }
        void ISpecialForm.Show(IWin32Window owner) => Show(owner);
        void ISpecialForm.Hide() => Hide();
    }
}
