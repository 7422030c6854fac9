/*
 * Grows or shrinks a work piece's mesh by Value mm, either by scaling X and Z about the
 * bounding-box centre or by moving each vertex along its normal. Apply runs the change once with
 * stored parameters. BeginEdit shows the dialog and previews again whenever the value or method
 * control changes. Init must come first in both, since it sets the fields that UpdateMesh and the
 * callbacks share. ConfirmEdit hands the parameters back through the callback; CancelEdit, also
 * reached by the close button, reports cancelling, and both only hide the form.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using devDept.Geometry;
using Newtonsoft.Json;
using QuaviRio.Modification;
using QuaviRio.Topology;
using QuaviRio.Utility;
using Mesh = devDept.Eyeshot.Entities.Mesh;

namespace QuaviRio.Special
{
    /// <summary>
    /// Grows (or, with a negative value, shrinks) the piece by Value mm: either scaled about the
    /// centre of its bounding box so that its length and width each gain Value, or offset along its
    /// vertex normals.
    /// </summary>
    [ModifierAgent(nameof(Expand))]
    [JsonObject(MemberSerialization.OptIn)]
    public class Expand : Form, IModifierAgent
    {
        /// <summary>
        /// Newtonsoft stores Method as this number by default, so changing these values changes how
        /// saved parameters read back.
        /// </summary>
        public enum expansionMethod
        {
            Scale = 0,
            ByNormals = 1,
        }

        MainForm mf;
        WorkPiece piece;
        Mesh originalMesh;
        IModifierCallback callback;
        /// <summary>
        /// Keeps the change events from rebuilding the mesh while Init assigns Value and Method.
        /// </summary>
        bool blockUpdates;

        public ModifierFlags Flags => ModifierFlags.None;

        /// <summary>
        /// The up-down control holds the value and limits it to -100..100 with one decimal;
        /// assigning outside that range makes the control throw.
        /// </summary>
        [JsonProperty]
        double Value { get => (double)valueUpDown.Value; set => valueUpDown.Value = (decimal)value; }

        /// <summary>
        /// The setter sets both radios, so exactly one is checked.
        /// </summary>
        [JsonProperty]
        expansionMethod Method { get => normalsRadio.Checked ? expansionMethod.ByNormals : expansionMethod.Scale; set { normalsRadio.Checked = value == expansionMethod.ByNormals; scaleRadio.Checked = !normalsRadio.Checked; } }

        public Expand()
        {
            InitializeComponent();
            Text = ModifierAgents.GetDisplayName(typeof(Expand));
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing with the window's close button counts as cancelling; the form only hides.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                CancelEdit();
            }
            else
                base.OnFormClosing(e);
        }

        void Init(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            this.mf = mf;
            Owner = mf;
            this.piece = piece;
            callback = modifier;
            blockUpdates = true;
            Value = 0;
            Method = expansionMethod.Scale;
            // Only the two JsonProperty members are filled, over the defaults just set; null or
            // empty parameters leave 0 mm and Scale.
            if (!string.IsNullOrEmpty(serializedParams))
                JsonConvert.PopulateObject(serializedParams, this);
            blockUpdates = false;
        }

        public Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            Init(mf, modifier, piece, serializedParams);
            // The form is not shown here, so UpdateMesh skips the viewport refresh.
            originalMesh = piece.Mesh;
            UpdateMesh();
            return Task.FromResult(0);
        }

        public void BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            Init(mf, modifier, piece, serializedParams);
            // Previews work on copies of this original, so they never build on each other.
            originalMesh = piece.Mesh.cc();
            Show();
            UpdateMesh();
        }

        public void ConfirmEdit()
        {
            // With opt-in serialization, only Value and Method are written.
            callback.ConfirmedEdit(JsonConvert.SerializeObject(this));
            Hide();
        }

        public void CancelEdit()
        {
            callback.CanceledEdit();
            Hide();
        }

        void UpdateMesh()
        {
            var m = originalMesh.cc();
            var verts = m.Vertices;
            if (Method == expansionMethod.ByNormals)
            {
                // One vertex normal per vertex, indexed like verts.
                var normals = TopologyData.GetTriangleAndVertexNormals(m.Triangles, verts).ver;
                for (int i = 0; i < verts.Length; i++)
                    verts[i] = verts[i] + normals[i] * Value;
            }
            else
            {
                // With X from -50 to 50 and Value 10, sx is 1.1 and X = 50 moves to 55, so the
                // width becomes 110; Y is left unchanged.
                double minX = verts.Min(p => p.X), maxX = verts.Max(p => p.X);
                double minZ = verts.Min(p => p.Z), maxZ = verts.Max(p => p.Z);
                double cx = (minX + maxX) / 2, cz = (minZ + maxZ) / 2;
                // A box of width W grows to W + Value, so its scale is 1 + Value / W.
                double sx = 1 + Value / (maxX - minX), sz = 1 + Value / (maxZ - minZ);
                for (int i = 0; i < verts.Length; i++)
                    verts[i] = new Point3D(cx + (verts[i].X - cx) * sx, verts[i].Y, cz + (verts[i].Z - cz) * sz);
            }
            m.Vertices = verts;
            // The vertices have moved, so the normals are computed again for shading.
            m.UpdateNormals();
            piece.Mesh = m;
            if (Visible)
                mf.UpdateViewport();
        }

        /// <summary>
        /// Both radios are wired here too, so switching method can run this twice, once for each
        /// radio.
        /// </summary>
        void OnValueChanged(object sender, EventArgs e)
        {
            if (!blockUpdates && Visible)
                UpdateMesh();
        }

        void InitializeComponent()
        {
            this.valueLabel = new System.Windows.Forms.Label();
            this.valueUpDown = new System.Windows.Forms.NumericUpDown();
            this.scaleRadio = new System.Windows.Forms.RadioButton();
            this.normalsRadio = new System.Windows.Forms.RadioButton();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.valueUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // valueLabel
            // 
            this.valueLabel.AutoSize = true;
            this.valueLabel.Location = new System.Drawing.Point(12, 14);
            this.valueLabel.Name = "valueLabel";
            this.valueLabel.Text = "mm";
            // 
            // valueUpDown
            // 
            this.valueUpDown.DecimalPlaces = 1;
            this.valueUpDown.Location = new System.Drawing.Point(60, 12);
            this.valueUpDown.Minimum = -100;
            this.valueUpDown.Maximum = 100;
            this.valueUpDown.Name = "valueUpDown";
            this.valueUpDown.Size = new System.Drawing.Size(80, 20);
            this.valueUpDown.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // scaleRadio
            // 
            this.scaleRadio.AutoSize = true;
            this.scaleRadio.Location = new System.Drawing.Point(12, 40);
            this.scaleRadio.Name = "scaleRadio";
            this.scaleRadio.Text = "Scale";
            this.scaleRadio.CheckedChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // normalsRadio
            // 
            this.normalsRadio.AutoSize = true;
            this.normalsRadio.Location = new System.Drawing.Point(90, 40);
            this.normalsRadio.Name = "normalsRadio";
            this.normalsRadio.Text = "Normals";
            this.normalsRadio.CheckedChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(12, 70);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.Click += (s, e) => ConfirmEdit();
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(93, 70);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += (s, e) => CancelEdit();
            // 
            // Expand
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(182, 105);
            this.Controls.Add(this.valueLabel);
            this.Controls.Add(this.valueUpDown);
            this.Controls.Add(this.scaleRadio);
            this.Controls.Add(this.normalsRadio);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Expand";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.valueUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        System.Windows.Forms.Label valueLabel;
        System.Windows.Forms.NumericUpDown valueUpDown;
        System.Windows.Forms.RadioButton scaleRadio;
        System.Windows.Forms.RadioButton normalsRadio;
        System.Windows.Forms.Button okButton;
        System.Windows.Forms.Button cancelButton;
    }
}
