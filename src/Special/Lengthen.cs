/*
 * A dialog that stretches a work piece's mesh along Z so its height grows by a length the user
 * enters. Apply runs without showing the form, using parameters from JSON. BeginEdit shows the
 * form and calls UpdateMesh again each time the numeric control changes, until ConfirmEdit or
 * CancelEdit reports to the callback and hides the form. The only parameter written to JSON is
 * Value, because the class serializes only marked members.
 */
using System;
using devDept.Geometry;

using devDept.Eyeshot;

using System.Windows.Forms;

using System.Threading.Tasks;
using Newtonsoft.Json;

using QuaviRio.Utility;
using QuaviRio.Modification;
using System.Runtime.CompilerServices;
using Utils = QuaviRio.Utility.Utils;

namespace QuaviRio.Special
{
    [QuaviRio.Modification.ModifierAgent("Lengthen")]
    [JsonObject(MemberSerialization.OptIn)]
    public class Lengthen : Form, IModifierAgent
    {
        public enum expansionMethod
        {
            Scale = 0,
            ByNormals = 1,
        }

        private MainForm mf_;
        /// <summary>
        /// Hides Form.ParentForm. Setting it also copies the main form's viewport and makes that
        /// form the Owner, so it must be set before UpdateMesh refreshes the view.
        /// </summary>
        public new MainForm ParentForm
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mf_; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                mf_ = value;
                Viewport = mf_.Viewport;
                base.Owner = mf_;
            }
        }

        private MyViewportLayout vp_;
        public MyViewportLayout Viewport
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return vp_; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { vp_ = value; }
        }
        private devDept.Eyeshot.Entities.Mesh OriginalMesh_;
        public devDept.Eyeshot.Entities.Mesh OriginalMesh
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return OriginalMesh_; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { OriginalMesh_ = value; }
        }

        private WorkPiece Piece_;
        public WorkPiece Piece
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Piece_; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Piece_ = value; }
        }

        /// <summary>
        /// Always ModifierFlags.None for this modifier.
        /// </summary>
        public ModifierFlags Flags
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ModifierFlags.None; }
        }

        /// <summary>
        /// Set by Apply and BeginEdit, so ConfirmEdit and CancelEdit must not run before one of
        /// them.
        /// </summary>
        private IModifierCallback IModifierCallbackParent;
        /// <summary>
        /// True only while ReadSerializedParams loads values, so the ValueChanged events this
        /// raises do not rebuild the mesh.
        /// </summary>
        private bool flag_block_updates = false;

        /// <summary>
        /// Kept in the NumericUpDown as a decimal. A value outside the control's Minimum and
        /// Maximum throws when it is set, and setting it raises ValueChanged.
        /// </summary>
        [JsonProperty]
        private double Value
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (double)sc_length.Value; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { sc_length.Value = (decimal)value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Lengthen()
        {
            InitializeComponent();

            sc_length.MouseWheel += new System.Windows.Forms.MouseEventHandler(Utils.ScrollFix);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing from the title bar counts as a cancel and only hides the form, so the same
            // instance can be shown again by BeginEdit.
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadDefaultValues()
        {
            // Zero leaves the mesh unchanged, because the scale factor becomes 1.
            Value = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            this.ParentForm = mf;
            Piece = piece;
            IModifierCallbackParent = modifier;

            // Apply uses the piece's mesh object directly as the base. BeginEdit uses the result
            // of cc() instead.
            OriginalMesh = Piece.Mesh;

            ReadSerializedParams(serializedParams);

            UpdateMesh();

            // The work finishes synchronously, so the returned task is already complete.
            return Task.FromResult(0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            this.ParentForm = mf;
            Piece = piece;
            OriginalMesh = Piece.Mesh.cc();
            IModifierCallbackParent = modifier;

            ReadSerializedParams(serializedParams);

            // Shown before UpdateMesh, so Visible is true and the viewport is redrawn.
            Show();

            UpdateMesh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConfirmEdit()
        {
            IModifierCallbackParent.ConfirmedEdit(WriteSerializedParams());
            Hide();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelEdit()
        {
            IModifierCallbackParent.CanceledEdit();
            Hide();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadSerializedParams(string serializedParams)
        {
            flag_block_updates = true;
            LoadDefaultValues();

            // Null or empty input keeps the default of 0.
            if (serializedParams.IsNullOrEmpty() == false)
            {
                // Fills Value through its setter. The resulting ValueChanged is ignored while
                // flag_block_updates is set.
                JsonConvert.PopulateObject(serializedParams, this);
            }

            flag_block_updates = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string WriteSerializedParams()
        {
            return JsonConvert.SerializeObject(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnControlValueChanged(object sender, EventArgs e)
        {
            if (flag_block_updates)
            {
                return;
            }

            UpdateMesh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAbort(object sender, EventArgs e)
        {
            CancelEdit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnApply(object sender, EventArgs e)
        {
            ConfirmEdit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateMesh()
        {
            double length = Value;

            // Each update starts again from OriginalMesh, so changing the value repeatedly does
            // not build on earlier stretches.
            devDept.Eyeshot.Entities.Mesh m = OriginalMesh.cc();

            {
                // BoxSize depends on the bounding box, so it is computed first if it is missing.
                if (OriginalMesh.BoxMin == null)
                    OriginalMesh.UpdateBoundingBox(new TraversalParams());

                // The factor adds length to the Z height. For a height of 50, a length of 10 gives
                // s = 1.2 and a height of 60, and a length of -10 gives 0.8. A height of 0 gives
                // an infinite or NaN factor.
                double s = 1 + length / OriginalMesh.BoxSize.Z;

                devDept.Geometry.Scaling S = new devDept.Geometry.Scaling(1, 1, s);
                m.TransformBy(S);
            }

            // Replaces the piece's mesh with the scaled result.
            Piece.Mesh = m;

            // During Apply the form is hidden, so the viewport is not refreshed here.
            if (Visible)
            {
                ParentForm.UpdateViewport();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Releases designer components only when disposing is true, not on the finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Lengthen));
            this.lb_length = new System.Windows.Forms.Label();
            this.sc_length = new System.Windows.Forms.NumericUpDown();
            this.labelMeasurements2 = new System.Windows.Forms.Label();
            this.b_Abort = new System.Windows.Forms.Button();
            this.b_OK = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.sc_length)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_length
            // 
            resources.ApplyResources(this.lb_length, "label_length");
            this.lb_length.Name = "label_length";
            // 
            // numericUpDown_length
            // 
            resources.ApplyResources(this.sc_length, "numericUpDown_length");
            this.sc_length.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.sc_length.Name = "numericUpDown_length";
            this.sc_length.ValueChanged += new System.EventHandler(this.OnControlValueChanged);
            // 
            // labelMeasurements2
            // 
            resources.ApplyResources(this.labelMeasurements2, "labelMeasurements2");
            this.labelMeasurements2.Name = "labelMeasurements2";
            // 
            // button_Abort
            // 
            resources.ApplyResources(this.b_Abort, "button_Abort");
            this.b_Abort.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Abort.Name = "button_Abort";
            this.b_Abort.UseVisualStyleBackColor = true;
            this.b_Abort.Click += new System.EventHandler(this.OnAbort);
            // 
            // button_OK
            // 
            resources.ApplyResources(this.b_OK, "button_OK");
            this.b_OK.Name = "button_OK";
            this.b_OK.UseVisualStyleBackColor = true;
            this.b_OK.Click += new System.EventHandler(this.OnApply);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.labelMeasurements2, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.lb_length, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.sc_length, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // Lengthen
            // 
            this.AcceptButton = this.b_OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.b_Abort;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.b_OK);
            this.Controls.Add(this.b_Abort);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Lengthen";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.sc_length)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lb_length;
        /// <summary>
        /// Holds the length shown to the user and is the storage behind Value.
        /// </summary>
        private System.Windows.Forms.NumericUpDown sc_length;
        private System.Windows.Forms.Label labelMeasurements2;
        private System.Windows.Forms.Button b_Abort;
        private System.Windows.Forms.Button b_OK;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
