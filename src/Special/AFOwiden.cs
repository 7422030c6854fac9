/*
 * Widens a mesh sideways by a factor that depends on height, as a dialog that also runs without
 * being shown. Apply runs the change once on the given mesh, while BeginEdit shows the form on a
 * copy and reruns UpdateMesh on each control change until ConfirmEdit or CancelEdit reports to the
 * callback and hides the form. The settings are the checkbox and both numeric boxes, written to
 * and read from JSON through opt-in properties. UpdateMesh measures the mesh's X extent at ankle
 * and calf heights, turns those widths into scale factors along a cubic curve over Y, and writes
 * the scaled vertices into the insole mesh.
 */
using QuaviRio.Modification;
using QuaviRio.Utility;
using Newtonsoft.Json;

using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Windows.Forms;
using System.Linq;

namespace QuaviRio.Special
{
    [JsonObject(MemberSerialization.OptIn), ModifierAgent("AFOWiden")]
    public partial class AFOwiden : Form, IModifierAgent
    {
        MainForm mf_;
        /// <summary>
        /// Setting mf also sets vp and makes the main form this dialog's owner, so it must be set
        /// before UpdateMesh reads mf.insole and mf.foot.
        /// </summary>
        public MainForm mf {
            get => mf_;
            set
            {
                mf_ = value;
                vp = mf_.vp;
                Owner = mf_;
            }
        }
        MyViewportLayout vp_;

        public MyViewportLayout vp {
            get => vp_;
            set => vp_ = value;
        }

        Mesh originalMesh;
        public Mesh OriginalMesh {
            get => originalMesh;
            set => originalMesh = value;
        }

        IModifierCallback Modifier;

        public ModifierFlags Flags => ModifierFlags.None;

        /// <summary>
        /// True while DeserializeData loads values, so the change handlers skip UpdateMesh until
        /// every control holds its loaded value.
        /// </summary>
        bool isSetting;

        /// <summary>
        /// These properties read and write the controls directly, so JSON holds whatever the UI
        /// shows. Setting a numeric value outside a box's Minimum/Maximum throws.
        /// </summary>
        [JsonProperty]
        bool CalfSameAsAnkel {
            get => AnkelCheckBox.Checked;
            set => AnkelCheckBox.Checked = value;
        }

        [JsonProperty]
        double AnkelValue {
            get => (double)FormNumericUpDown.Value;
            set => FormNumericUpDown.Value = (decimal)value;
        }

        [JsonProperty]
        double CalfValue {
            get => (double)CalfNumericUpDown.Value;
            set => CalfNumericUpDown.Value = (decimal)value;
        }

        public AFOwiden()
        {
            InitializeComponent();
            FormNumericUpDown.MouseWheel += Utils.ScrollFix;
            CalfNumericUpDown.MouseWheel += Utils.ScrollFix;
            CalfNumericUpDown.MouseWheel += CalfNumericUpDown_MouseWheel;
        }

        /// <summary>
        /// Scrolling the calf box unticks the checkbox, which enables the box so the wheel change
        /// is used.
        /// </summary>
        private void CalfNumericUpDown_MouseWheel(object sender, MouseEventArgs e)
        {
            if (CalfSameAsAnkel)
            {
                CalfSameAsAnkel = false;
            }
        }

        /// <summary>
        /// The title-bar close acts as Cancel and hides the form instead of disposing it.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                CancelEdit();
                return;
            }

            base.OnFormClosing(e);
        }

        /// <summary>
        /// Works on piece.Mesh itself, not a copy, and returns an already completed task.
        /// </summary>
        public System.Threading.Tasks.Task Apply(MainForm mf, IModifierCallback modifier,
            WorkPiece piece, string serializedParams)
        {
            this.mf = mf;
            Modifier = modifier;
            OriginalMesh = piece.Mesh;
            DeserializeData(serializedParams);
            UpdateMesh();
            return System.Threading.Tasks.Task.FromResult(0);
        }

        public void BeginEdit(MainForm mf, IModifierCallback modifier,
            WorkPiece piece, string serializedParams)
        {
            this.mf = mf;
            // The copy keeps the unedited vertices, so each UpdateMesh starts from them instead of
            // scaling an already scaled mesh.
            OriginalMesh = (Mesh)piece.Mesh.cc();
            Modifier = modifier;
            DeserializeData(serializedParams);
            // Show comes before UpdateMesh so Visible is true and the viewport refreshes.
            Show();
            UpdateMesh();
        }

        public void ConfirmEdit()
        {
            Modifier.ConfirmedEdit(SerializeData());
            Hide();
        }

        public void CancelEdit()
        {
            Modifier.CanceledEdit();
            Hide();
        }

        public void LoadDefaultValues()
        {
            AnkelValue = 0;
            CalfValue = 0;
            CalfSameAsAnkel = true;
        }

        void DeserializeData(string SerializedParams)
        {
            isSetting = true;
            // Defaults are loaded first, so keys missing from the JSON keep their default values.
            LoadDefaultValues();
            if (!SerializedParams.IsNullOrEmpty()) JsonConvert.PopulateObject(SerializedParams, this);
            isSetting = false;
        }

        string SerializeData()
        {
            return JsonConvert.SerializeObject(this);
        }

        void okButton_Click(object sender, EventArgs e)
        {
            // Moving focus commits any value still being typed in a numeric box before it is read.
            okButton.Focus();
            ConfirmEdit();
        }

        void cancelButton_Click(object sender, EventArgs e)
        {
            cancelButton.Focus();
            CancelEdit();
        }

        struct UpdateVariables
        {
            public Curve curve;
            public double yMin, yMax;
        }


        public void UpdateMesh()
        {
            WorkPiece insole = mf.insole;
            WorkPiece foot = mf.foot;

            // Ankle height is the Y of the midpoint between the two malleolus points.
            var ankelHeight = (foot.Points.MedMalleolus + (foot.Points.LatMalleolus - foot.Points.MedMalleolus) * 0.5).Y;
            var ankelCalfHeight = insole.Points.Calf.Y;
            var ankelCalfDelta = ankelCalfHeight - ankelHeight;

            var (ankelMin, ankelMax) = GetMinMax(OriginalMesh, ankelHeight);
            var (ankelCalfMin, ankelCalfMax) = GetMinMax(OriginalMesh, ankelCalfHeight);

            UpdateVariables uv = new UpdateVariables();

            var ankelWidth = (ankelMax - ankelMin);
            var ankelCalfWidth = (ankelCalfMax - ankelCalfMin);

            var newAnkelWidth = ankelWidth + AnkelValue;
            var newCalfWidth = ankelCalfWidth + (CalfSameAsAnkel ? AnkelValue : CalfValue);

            // Example: width 60 with AnkelValue 5 gives 65 / 60, about 1.083.
            var sideScaleAnkel = newAnkelWidth / ankelWidth;
            var sideScaleCalf = newCalfWidth / ankelCalfWidth;

            // The curve reaches an eighth of the ankle–calf gap past each height. With ankle 80
            // and calf 200, the gap is 120, so yMin is 65 and yMax is 215.
            uv.yMin = ankelHeight - ankelCalfDelta / 8;
            uv.yMax = ankelCalfHeight + ankelCalfDelta / 8;

            // Clamped cubic knots over height with interior knots at ankle and calf height. The
            // curve starts at the ankle scale at yMin and ends at the calf scale at yMax, and its
            // X coordinate carries the scale.
            var x = new[] { uv.yMin, uv.yMin, uv.yMin, ankelHeight, ankelCalfHeight, uv.yMax, uv.yMax, uv.yMax };
            var y = new double[] { sideScaleAnkel, sideScaleAnkel, sideScaleCalf, sideScaleCalf }.Select(a => new Point4D(a, 0)).ToArray();
            uv.curve = new Curve(3, x, y, true);

            var vertices = OriginalMesh.Vertices.ccItems();
            foreach (var vertex in vertices)
            {
                // Scaling multiplies X, so it widens about the plane X = 0.
                vertex.X *= Clamp(vertex.Y, ref uv);
            }


            // The result always goes to the insole mesh, whatever piece was passed in.
            mf.insole.Mesh.Vertices = vertices;

            if (Visible)
                mf.UpdateViewport();
        }

        void AnkelCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CalfNumericUpDown.Enabled = !CalfSameAsAnkel;

            if (isSetting) return;
            UpdateMesh();
        }


        void CalfNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (isSetting) return;

            // While the checkbox is ticked, CalfValue is unused, so the mesh is left as it is.
            if (!CalfSameAsAnkel)
                UpdateMesh();
        }


        void AnkelNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (isSetting) return;
            UpdateMesh();
        }


        static (double min, double max) GetMinMax(Mesh m, double height)
        {
            // Slices the mesh with a horizontal plane at the given Y. If the slice is empty, Min
            // throws.
            var curves = m.Section(new Plane(new Point3D(0, height, 0), Vector3D.AxisY), 0.000000000001);

            var points = curves.SelectMany(a => ((Entity)a).Vertices);

            return (points.Min(a => a.X), points.Max(a => a.X));
        }

        static double Clamp(double Value, ref UpdateVariables uv)
        {
            // Heights outside [yMin, yMax] are clamped, so vertices below the range get the ankle
            // scale and vertices above it get the calf scale.
            return uv.curve.Evaluate(Utils.Clamp(Value, uv.yMin, uv.yMax)).X;
        }

    }
}
