/*
 * A modeless dialog that widens a mesh sideways by scaling vertex X coordinates. It uses one
 * amount at the front and either the same or a separate amount at the back. Apply runs the change
 * once from saved parameters. BeginEdit shows the dialog and rebuilds the mesh as the controls
 * change, until ConfirmEdit or CancelEdit reports through the callback and hides the form. The
 * parameters live in the controls and move in and out as JSON through the opt-in properties.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using QuaviRio.Modification;
using QuaviRio.Utility;
using devDept.Eyeshot.Entities;
using Newtonsoft.Json;
using static QuaviRio.Utility.Extensions;
using Mesh = devDept.Eyeshot.Entities.Mesh;
using devDept.Geometry;
using devDept.Eyeshot;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

#pragma warning disable CS0067, CA2214, CA1031, CS8618, CS0252, CS0253

namespace QuaviRio.Special
{
    /// <summary>
    /// Opt-in serialization writes only the readable JsonProperty members: BackSameAsFront,
    /// FrontValue and BackValue. Value has no getter, so it can only be read in.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [ModifierAgent(nameof(Widen))]
    public class Widen : Form, IModifierAgent
    {
        private MainForm MF;
        private MyViewportLayout vpp;
        /// <summary>
        /// UpdateMesh takes its width measurements and its vertex list from this mesh. Apply or
        /// BeginEdit sets it before the first rebuild.
        /// </summary>
        private Mesh OriginalMesh0;
        private WorkPiece PC;

        /// <summary>
        /// Receives ConfirmedEdit or CanceledEdit, so Apply or BeginEdit must run before either
        /// confirm or cancel.
        /// </summary>
        private IModifierCallback ModifierCallbackInstance;
        /// <summary>
        /// True only inside LoadParams, where the change handlers return early instead of
        /// rebuilding.
        /// </summary>
        private bool ParamsInitializing;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblDecreaseAmount;
        private System.Windows.Forms.NumericUpDown UDWidenFront;
        private System.Windows.Forms.Label lblNotches;
        private System.Windows.Forms.Button BtnCancel;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblRollAmount;
        private System.Windows.Forms.NumericUpDown UDWidenBack;
        private System.Windows.Forms.CheckBox CBBackSameAsFront;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Setting the host also takes its viewport and makes it the Owner, so the dialog stays in
        /// front of the main window and is minimized with it.
        /// </summary>
        public MainForm HostForm
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => MF;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                MF = value;
                Viewport = MF.Viewport;
                Owner = MF;
            }
        }

        public MyViewportLayout Viewport
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => vpp;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => vpp = value;
        }
        public Mesh OriginalMesh
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => OriginalMesh0;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => OriginalMesh0 = value;
        }

        public WorkPiece Piece
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => PC;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => PC = value;
        }

        public ModifierFlags Flags
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => ModifierFlags.None;
        }

        /// <summary>
        /// Reads and writes the checkbox directly, so the saved state and the visible control
        /// match. While true, UpdateMesh uses FrontValue for both ends.
        /// </summary>
        [JsonProperty]
        private bool BackSameAsFront
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => CBBackSameAsFront.Checked;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => CBBackSameAsFront.Checked = value;
        }

        /// <summary>
        /// Values outside the spinner's Minimum and Maximum make the setter throw
        /// ArgumentOutOfRangeException, and this includes values arriving from JSON.
        /// </summary>
        [JsonProperty]
        private double FrontValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => (double)UDWidenFront.Value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => UDWidenFront.Value = (decimal)value;
        }

        [JsonProperty]
        private double BackValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => (double)UDWidenBack.Value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => UDWidenBack.Value = (decimal)value;
        }

        /// <summary>
        /// JSON that carries only this single amount links the back to the front and sets the front
        /// amount, so both ends widen equally.
        /// </summary>
        [Obsolete]
        [JsonProperty]
        private double Value
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                BackSameAsFront = true;
                FrontValue = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Widen()
        {
            InitializeComponent();

#pragma warning disable CS8974, CA1416
            UDWidenFront.MouseWheel += Utils.ScrollFix;
            UDWidenBack.MouseWheel += Utils.ScrollFix;
            // Handlers run in the order they are subscribed, so this one runs after ScrollFix.
            UDWidenBack.MouseWheel += UDWidenBack_MouseWheel;
#pragma warning restore CS8974, CA1416
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UDWidenBack_MouseWheel(object sender, MouseEventArgs e)
        {
            // Scrolling the back spinner while it is linked unlinks it. Clearing the checkbox
            // raises CheckedChanged, so InputChanged enables the spinner and rebuilds the mesh.
            if (BackSameAsFront)
            {
                BackSameAsFront = false;
            }
        }

#pragma warning disable CS0672
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing with the window's close button is turned into a cancel that only hides the
            // form, so the same instance can be shown again. Other close reasons go through
            // normally.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                CancelEdit();
            }
            else
            {
#pragma warning disable CS0618
                base.OnFormClosing(e);
#pragma warning restore CS0618
            }
        }
#pragma warning restore CS0672

        /// <summary>
        /// Runs without showing the form, so the Visible check in UpdateMesh skips the viewport
        /// refresh. All the work finishes before returning, and the returned task is already
        /// complete.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            this.HostForm = mf;
            Piece = piece;
            ModifierCallbackInstance = modifier;

            OriginalMesh = Piece.Mesh;
            LoadParams(serializedParams);
            UpdateMesh();

            return Task.FromResult(0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            this.HostForm = mf;
            Piece = piece;

            OriginalMesh = Piece.Mesh.cc();
            ModifierCallbackInstance = modifier;

            LoadParams(serializedParams);
            // The form is shown before the first rebuild so that this call refreshes the viewport.
            // Later rebuilds come from the control handlers.
            this.Show();
            UpdateMesh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConfirmEdit()
        {
            // Passes the current control values to the callback as JSON. The mesh already holds
            // the last preview, so nothing is recomputed here.
            ModifierCallbackInstance.ConfirmedEdit(SerializeParams());
            this.Hide();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelEdit()
        {
            // Only reports the cancel; nothing here writes OriginalMesh back.
            ModifierCallbackInstance.CanceledEdit();
            this.Hide();
        }

        /// <summary>
        /// Zero amounts with the back linked give k1 = k2 = 1, so UpdateMesh leaves X unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadDefaultValues()
        {
            FrontValue = 0;
            BackValue = 0;
            BackSameAsFront = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadParams(string serializedParams)
        {
            // The flag stops each property set from triggering its own rebuild. The caller runs
            // UpdateMesh once afterwards.
            ParamsInitializing = true;
            LoadDefaultValues();
            // Defaults go first, so any key missing from the JSON keeps its default instead of the
            // previous edit's value.
            if (!serializedParams.IsNullOrEmpty())
            {
                JsonConvert.PopulateObject(serializedParams, this);
            }
            ParamsInitializing = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string SerializeParams()
        {
            return JsonConvert.SerializeObject(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OKButton_Click(object sender, EventArgs e)
        {
            ConfirmEdit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CancelButton_Click(object sender, EventArgs e)
        {
            CancelEdit();
        }

        /// <summary>
        /// Widens uniformly along X by the front amount with the factor 1 + v / width. For example,
        /// width 100 and v = 5 give 1.05, so the mesh becomes 105 wide. Unlike UpdateMesh, it
        /// writes to Piece.Mesh.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateMesh_old()
        {
            var v = FrontValue;
            var m = OriginalMesh.cc();
            // BoxSize is read next, so the bounding box is computed first if it is missing.
            if (OriginalMesh.BoxMin == null)
            {
                OriginalMesh.UpdateBoundingBox(new TraversalParams());
            }
            var s = new Scaling(1 + (v / OriginalMesh.BoxSize.X), 1, 1);

            m.TransformBy(s);
            Piece.Mesh = m;
            if (Visible)
            {
                HostForm.UpdateViewport(null, false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateMesh()
        {
#pragma warning disable CA1502
            var solePiece = HostForm.insole;
            var footPiece = HostForm.foot;

            // Expects Mtp5 to lie above Heel in Z, so that dz is positive and the knot list below
            // rises.
            var heelZ = footPiece[RefPoint.Heel].Z;
            var mtp5Z = footPiece[RefPoint.Mtp5].Z;
            var dz = mtp5Z - heelZ;

            var (minX1, maxX1) = GetSectionExtent(OriginalMesh, heelZ);
            var (minX2, maxX2) = GetSectionExtent(OriginalMesh, mtp5Z);

            var oldWidth1 = (maxX1 - minX1);
            var oldWidth2 = (maxX2 - minX2);

            // Example: a back width of 80 with BackValue 4 gives k1 = 84 / 80 = 1.05. A front
            // width of 100 with FrontValue 10 gives k2 = 1.1.
            var newWidth1 = oldWidth1 + (BackSameAsFront ? FrontValue : BackValue);
            var newWidth2 = oldWidth2 + FrontValue;
            var k1 = newWidth1 / oldWidth1;
            var k2 = newWidth2 / oldWidth2;

            // The curve reaches dz / 8 past each reference height. With heelZ 0 and mtp5Z 160, it
            // spans -20 to 180.
            var start = heelZ - dz / 8;
            var end = mtp5Z + dz / 8;
            var Z = new[] {
                start,
                start,
                start,
                heelZ,
                mtp5Z,
                end,
                end,
                end,
            };
            // Degree 3 with eight knots takes these four control points, two at k1 then two at k2.
            // The factor is read back from the evaluated point's X.
            var KB = new[] {
                k1,
                k1,
                k2,
                k2,
            }.Select(k => new Point4D(k, 0)).ToArray();

            var curve = new Curve(3, Z, KB, true);

            var vs = OriginalMesh.Vertices.ccItems().ToArray();

            foreach (var vertex in vs)
            {
                // Multiplying X scales about the plane X = 0, so the widening is centred on that
                // plane, not on the section's midpoint.
                vertex.X *= GetScale(vertex.Z);
            }

            // The scaled vertices go to the host's insole mesh; Piece's own mesh is not written
            // here.
            solePiece.Mesh.Vertices = vs;

            if (Visible)
            {
                HostForm.UpdateViewport(null, false);
            }

            // A Z outside start..end is clamped to the nearest end, so vertices beyond the curve
            // get the end factor.
            double GetScale(double v)
            {
                return curve.Evaluate(Utils.Clamp(v, start, end)).X;
            }
        }
#pragma warning restore CA1502

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InputChanged(object sender, EventArgs e)
        {
            // Runs even during LoadParams, so the back spinner's enabled state follows the loaded
            // checkbox. Only the rebuild is skipped then.
            UDWidenBack.Enabled = !BackSameAsFront;
            if (ParamsInitializing)
            {
                return;
            }

            UpdateMesh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UD_ValueChanged(object sender, EventArgs e)
        {
            if (ParamsInitializing)
            {
                return;
            }

            UpdateMesh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UDWidenBack_ValueChanged(object sender, EventArgs e)
        {
            if (ParamsInitializing)
            {
                return;
            }

            // While linked, UpdateMesh ignores BackValue, so a change to it needs no rebuild.
            if (!BackSameAsFront)
            {
                UpdateMesh();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UD_Click(object sender, EventArgs e)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

#pragma warning disable CA1502
        /// <summary>
        /// Text, sizes and positions come from the form's resources. Enter and Esc map to OK and
        /// Cancel through AcceptButton and CancelButton.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Widen));
            this.lblDecreaseAmount = new System.Windows.Forms.Label();
            this.UDWidenFront = new System.Windows.Forms.NumericUpDown();
            this.lblNotches = new System.Windows.Forms.Label();
            this.BtnCancel = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.CBBackSameAsFront = new System.Windows.Forms.CheckBox();
            this.UDWidenBack = new System.Windows.Forms.NumericUpDown();
            this.lblRollAmount = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.UDWidenFront)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.UDWidenBack)).BeginInit();
            this.SuspendLayout();
            // 
            // lblDecreaseAmount
            // 
            resources.ApplyResources(this.lblDecreaseAmount, "lblDecreaseAmount");
            this.lblDecreaseAmount.Name = "lblDecreaseAmount";
            // 
            // UDWidenFront
            // 
            resources.ApplyResources(this.UDWidenFront, "UDWidenFront");
            this.UDWidenFront.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.UDWidenFront.Name = "UDWidenFront";
            this.UDWidenFront.ValueChanged += new System.EventHandler(this.UD_ValueChanged);
            // 
            // lblNotches
            // 
            resources.ApplyResources(this.lblNotches, "lblNotches");
            this.lblNotches.Name = "lblNotches";
            // 
            // BtnCancel
            // 
            resources.ApplyResources(this.BtnCancel, "CancelButton");
            this.BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BtnCancel.Name = "CancelButton";
            this.BtnCancel.UseVisualStyleBackColor = true;
            this.BtnCancel.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // OKButton
            // 
            resources.ApplyResources(this.OKButton, "OKButton");
            this.OKButton.Name = "OKButton";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblNotches, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblDecreaseAmount, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.UDWidenFront, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.CBBackSameAsFront, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.UDWidenBack, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.label2, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.tableLayoutPanel1.SetColumnSpan(this.panel1, 4);
            this.panel1.Controls.Add(this.OKButton);
            this.panel1.Controls.Add(this.BtnCancel);
            this.panel1.Name = "panel1";
            // 
            // CBBackSameAsFront
            // 
            resources.ApplyResources(this.CBBackSameAsFront, "CBBackSameAsFront");
            this.CBBackSameAsFront.Name = "CBBackSameAsFront";
            this.CBBackSameAsFront.UseVisualStyleBackColor = true;
            this.CBBackSameAsFront.CheckedChanged += new System.EventHandler(this.InputChanged);
            // 
            // UDWidenBack
            // 
            resources.ApplyResources(this.UDWidenBack, "UDWidenBack");
            this.UDWidenBack.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.UDWidenBack.Name = "UDWidenBack";
            this.UDWidenBack.ValueChanged += new System.EventHandler(this.UDWidenBack_ValueChanged);
            this.UDWidenBack.Click += new System.EventHandler(this.UD_Click);
            // 
            // lblRollAmount
            // 
            resources.ApplyResources(this.lblRollAmount, "lblRollAmount");
            this.lblRollAmount.Name = "lblRollAmount";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // Widen
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.BtnCancel;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Widen";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.UDWidenFront)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.UDWidenBack)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
#pragma warning restore CA1502

        /// <summary>
        /// Cuts the mesh with the horizontal plane at height z and returns the smallest and largest
        /// X among the section curves' vertices. If the plane misses the mesh, the sequence is
        /// empty and Min throws InvalidOperationException. The SelectMany is deferred, so Min and
        /// Max each enumerate it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static (double, double) GetSectionExtent(Mesh m, double z)
        {
            var sectionValues = m.Section(new Plane(new Point3D(0, 0, z), Vector3D.AxisZ), 1e-12)
                .SelectMany(c => ((Entity)c).Vertices, (c, v) => v.X);
            return (sectionValues.Min(), sectionValues.Max());
        }
    }
}
