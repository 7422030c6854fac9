/*
 * Runs an interactive brush that smooths the vertices of a workpiece mesh and records the edit as
 * per-vertex offsets. BeginEdit copies the mesh as a baseline, builds topology neighbour sets,
 * adds a preview sphere on its own layer and hooks viewport mouse events. Left-button presses and
 * drags move the hover point and call DoSmooth, which weights vertices near that point and writes
 * smoothed positions back to the mesh. ConfirmEdit serializes the difference from the baseline for
 * the callback, and Apply later replays such a string onto a piece without any UI. Hover position,
 * click side, neighbour sets and the weight buffer are shared between these calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using QuaviRio.Topology;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;

using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Rendering;
using devDept.Geometry;
using QuaviRio.Properties;
using QuaviRio.Modification;
using Newtonsoft.Json;

namespace QuaviRio.Special
{
    [ModifierAgent("Smooth")]
    public class Smooth: Form, ISpecialForm, IModifierAgent, IMyElement<IModifierAgent>
    {
        private MainForm _mf;
        /// <summary>
        /// Setting the host also sets Viewport and Owner, so it must be assigned before any code
        /// that touches Viewport; Apply and BeginEdit assign it first.
        /// </summary>
        public MainForm HostForm
        {
            get => _mf;
            set
            {
                _mf = value;
                Viewport = _mf.Viewport;
                Owner = _mf;
            }
        }
        private MyViewportLayout _vp;
        public MyViewportLayout Viewport
        {
            get => _vp;
            set
            {
                _vp = value;
            }
        }
        /// <summary>
        /// Baseline that GetDeltaSerialized diffs against; vertex indices in it must match those of
        /// Piece.Mesh.
        /// </summary>
        private Mesh _OriginalMesh;
        public Mesh OriginalMesh
        {
            get => _OriginalMesh;
            set
            {
                _OriginalMesh = value;
            }
        }
        private WorkPiece _Piece;
        public WorkPiece Piece
        {
            get => _Piece;
            set
            {
                _Piece = value;
            }
        }
        /// <summary>
        /// Dot is created hidden; Sphere is the visible brush preview, placed at the hover point
        /// with the brush radius and coloured by the layer.
        /// </summary>
        public Joint Dot;
        public Joint Sphere;
        public Layer layer;
        public string layerName = "Smooth";
        public int GetLayerIndex() => Viewport.Layers.IndexOf(layerName);
        public TopologyData topo;
        /// <summary>
        /// Per-vertex neighbour sets from TopologyData, built once per edit session and passed to
        /// every smoothing call.
        /// </summary>
        public SortedSet<int>[] neighbors;
        /// <summary>
        /// Set only on a left-button press and read by TypeToSV, so a whole drag keeps the side
        /// chosen at the press.
        /// </summary>
        public bool ClickedBackface = false;
        private Point3D hoverPosition;
        private IModifierCallback _modifier;
        private bool layerVisibilityBeforePreview;
        /// <summary>
        /// Removes any existing layer with this name before adding a fresh one, so repeated
        /// sessions do not stack duplicate layers.
        /// </summary>
        private void SetupLayer()
        {
            if (Viewport.Layers.IndexOf(layerName) != -1)
            {
                Viewport.Layers.Remove(layerName);
            }
            layer = new Layer(layerName);
            Viewport.Layers.Add(layer);
        }
        /// <summary>
        /// The numeric box holds a diameter, so it is halved and floored at 1: a value of 50 gives
        /// radius 25, a value of 1 gives 0.5 and is raised to 1.
        /// </summary>
        public double GetRadius()
        {
            double v = (double)radiusNumericUpDown.Value / 2;
            if (v < 1) return 1d;
            return v;
        }
        public double GetStrength()
        {
            // Converts the percent value to a factor; the box allows 0 to 500, so the result lies
            // between 0 and 5.
            return (double)strengthNumericUpDown.Value / 100;
        }
        
        public Smooth()
        {
            InitializeComponent();

            radiusNumericUpDown.MouseWheel += Utils.ScrollFix;
            strengthNumericUpDown.MouseWheel += Utils.ScrollFix;
            radiusTrackBar.MouseWheel += Utils.ScrollFix;
            // The wheel on each slider also goes to its sync handler so the numeric box follows
            // the slider.
            radiusTrackBar.MouseWheel += DiameterSliderScrolled;
            strengthTrackBar.MouseWheel += Utils.ScrollFix;
            strengthTrackBar.MouseWheel += StrengthSliderScrolled;
        }

        IModifierAgent IMyElement<IModifierAgent>.Self() => this;

        ModifierFlags IModifierAgent.Flags => ModifierFlags.None;

        /// <summary>
        /// Replays a stored delta onto the piece without showing the form; the returned task is
        /// already completed.
        /// </summary>
        Task IModifierAgent.Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            this.HostForm = mf;
            this.Piece = piece;
            OriginalMesh = Piece.Mesh;
            _modifier = modifier;
            Deserializer(serializedParams);
            return Task.FromResult(0);
        }
        void IModifierAgent.BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
        {
            this.HostForm = mf;
            _modifier = modifier;
            this.Piece = piece;
            // The baseline is taken with cc() before deserializing, so the confirmed delta covers
            // both the replayed offsets and the new strokes.
            OriginalMesh = Piece.Mesh.cc();

            Deserializer(serializedParams);

            mf.UpdateViewport();
            Viewport.Entities.SetCurrent(mf.workset.Bref, true);
            Viewport.Entities.SetCurrent(Piece.Bref, true);
            Viewport.Entities.Regen();
            Viewport.Refresh();

            mf.InitVerb(Verb.Smooth);
            SetupLayer();
            layer.Visible = false;
            layer.Color = Color.Blue;

            topo = new TopologyData(Piece.Mesh, Viewport);
            neighbors = topo.GetSmoothingNeighbors();
            Dot = new Joint(Point3D.Origin, 1, 1);
            Dot.Visible = false;
            Sphere = new Joint(Point3D.Origin, GetRadius(), 3);
            Sphere.ColorMethod = colorMethodType.byLayer;
            Sphere.MaterialName = "Template_Orange-l";
            // Both joints go on the brush layer, which StopEditing removes to clear the preview.
            Viewport.Entities.Add(Dot, layerName);
            Viewport.Entities.Add(Sphere, layerName);

            // Must run after Sphere exists, because a changed diameter fires DiameterChanged,
            // which writes Sphere.Radius.
            LoadEditingSettings();

            hoverPosition = null;

            Viewport.MouseDown += vp_MouseDown;
            Viewport.MouseMove += vp_MouseMove;
            Viewport.MouseUp += vp_MouseUp;
            Viewport.MouseWheel += vp_MouseWheel;
            Viewport.KeyDown += vp_KeyDown;

            Show();
        }
        /// <summary>
        /// The delta is computed first, while Piece.Mesh still holds the edited vertices, and the
        /// callback is told only after the viewport is restored.
        /// </summary>
        void IModifierAgent.ConfirmEdit()
        {
            string data = GetDeltaSerialized();
            StopEditing();
            Hide();
            _modifier.ConfirmedEdit(data);
        }
        void IModifierAgent.CancelEdit()
        {
            StopEditing();
            Hide();
            _modifier.CanceledEdit();
        }

        /// <summary>
        /// Removes exactly the handlers BeginEdit added; skipping this would leave a later session
        /// with duplicate handlers on the viewport.
        /// </summary>
        private void StopEditing()
        {
            Viewport.Layers.Remove(layerName);

            Viewport.MouseDown -= vp_MouseDown;
            Viewport.MouseMove -= vp_MouseMove;
            Viewport.MouseUp -= vp_MouseUp;
            Viewport.MouseWheel -= vp_MouseWheel;
            Viewport.KeyDown -= vp_KeyDown;

            HostForm.MakeRootCurrent();
            Viewport.Entities.Regen();
            Viewport.Refresh();
            HostForm.NoVerb();
        }



        /// <summary>
        /// Reads a JSON byte array, unzips it and treats every 12 bytes as three floats added to
        /// one vertex; a null or empty string leaves the mesh unchanged. Trailing bytes short of a
        /// full triple are dropped by the integer division, and the loop assumes the mesh has at
        /// least that many vertices.
        /// </summary>
        private void Deserializer(string s)
        {
            if (s.IsNullOrEmpty()) return;

            byte[] buff = Utils.Unzip(JsonConvert.DeserializeObject<byte[]>(s));

            int len = buff.Length / 12;
            int ptr = 0;

            Point3D[] vertices = Piece.Mesh.Vertices.ccItems();

            for (int i = 0; i < len; i++)
            {
                Point3D p = vertices[i];
                float x = BitConverter.ToSingle(buff, ptr);
                ptr += 4;
                float y = BitConverter.ToSingle(buff, ptr);
                ptr += 4;
                float z = BitConverter.ToSingle(buff, ptr);
                ptr += 4;

                p.X += x;
                p.Y += y;
                p.Z += z;
            }

            Piece.Mesh.Vertices = vertices;
        }
        /// <summary>
        /// Writes, for each vertex index, the X, Y and Z difference between the current and
        /// baseline vertex as 4-byte floats, so a 1000-vertex mesh gives 12000 bytes before
        /// zipping; the layout matches what Deserializer reads.
        /// </summary>
        private string GetDeltaSerialized()
        {
            Point3D[] v_old = OriginalMesh.Vertices;
            Point3D[] v_new = Piece.Mesh.Vertices;

            byte[] buff = new byte[v_old.Length * 3 * 4];
            int ptr = 0;

            for (int i = 0; i < v_old.Length; i++)
            {
                Point3D v1 = v_old[i];
                Point3D v2 = v_new[i];

                Unsafe.ToBytes((float)(v2.X - v1.X), buff, ptr);
                ptr += 4;
                Unsafe.ToBytes((float)(v2.Y - v1.Y), buff, ptr);
                ptr += 4;
                Unsafe.ToBytes((float)(v2.Z - v1.Z), buff, ptr);
                ptr += 4;
            }

            return JsonConvert.SerializeObject(Utils.Zip(buff));
        }



        public void SpecialInit()
        {
        }
        /// <summary>
        /// Repeats the layer, topology and brush setup of BeginEdit without the mouse hooks or
        /// Show.
        /// </summary>
        public void SpecialStart()
        {
            HostForm.InitVerb(Verb.Smooth);
            SetupLayer();
            layer.Visible = false;
            layer.Color = Color.Blue;

            topo = new TopologyData(Piece.Mesh, Viewport);
            neighbors = topo.GetSmoothingNeighbors();
            Dot = new Joint(Point3D.Origin, 1, 1);
            Dot.Visible = false;
            Sphere = new Joint(Point3D.Origin, GetRadius(), 3);
            Sphere.ColorMethod = colorMethodType.byLayer;
            Sphere.MaterialName = "Template_Orange-l";
            Viewport.Entities.Add(Dot, layerName);
            Viewport.Entities.Add(Sphere, layerName);

            LoadEditingSettings();

            hoverPosition = null;
        }
        public void SpecialStop(bool apply)
        {
            HostForm.NoVerb();
            Viewport.Layers.Remove(layerName);
        }

        /// <summary>
        /// While focus is in a text input, the click only moves focus to the button so the typed
        /// value is committed; a further click confirms.
        /// </summary>
        private void sure_Click(object sender, EventArgs e)
        {
            if (this.FocusIsTextInput())
            {
                sure.Focus();
                return;
            }
            ((IModifierAgent)this).ConfirmEdit();
        }
        private void cancel_Click(object sender, EventArgs e)
        {
            if (this.FocusIsTextInput())
            {
                cancel.Focus();
                return;
            }
            ((IModifierAgent)this).CancelEdit();
        }
        /// <summary>
        /// A user close is turned into a cancel and the form stays alive, hidden, for later
        /// sessions.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                ((IModifierAgent)this).CancelEdit();
            }
        }
        /// <summary>
        /// Bounds are inclusive on all three axes.
        /// </summary>
        public bool IsPointInBox(Point3D p, Point3D min, Point3D max)
        {
            return p.Z >= min.Z && p.Z <= max.Z &&
                p.X >= min.X && p.X <= max.X &&
                p.Y >= min.Y && p.Y <= max.Y;
        }

        /// <summary>
        /// Gives 0 for the none option and plus or minus 1 otherwise, with the sign flipped when
        /// the stroke started on a back face: positive on a back face gives -1.
        /// </summary>
        SmoothingVariant TypeToSV()
        {
            int v = 0;
            if (positiveRadioButton.Checked)
                v = !ClickedBackface ? 1 : -1;
            else if (negativeRadioButton.Checked)
                v = !ClickedBackface ? -1 : 1;
            return (SmoothingVariant)v;
        }

        /// <summary>
        /// A ray hit updates the hover point; on a click, a negative dot product between the
        /// surface normal and the vector to the camera marks the back face. On a miss the layer is
        /// hidden but hoverPosition keeps its last value.
        /// </summary>
        public void MovePosition(MouseEventArgs e, bool clicked = false)
        {
            if (HostForm.PointOnEntity(Piece.Mesh, e.Location, out var p, out var n))
            {
                layer.Visible = true;
                hoverPosition = p;
                UpdateWidgets();
                if (clicked)
                {
                    Vector3D toCamera = new Vector3D(p, Viewport.Camera.Location);
                    ClickedBackface = (n * toCamera) < 0;
                }
            }
            else if (hoverPosition != null)
            {
                layer.Visible = false;
                UpdateWidgets();
            }
        }
        public void UpdateWidgets()
        {
            if (hoverPosition == null) return;
            Dot.Position = hoverPosition;
            Sphere.Position = hoverPosition;
            Sphere.Radius = GetRadius();
            Viewport.Entities.Regen();
            Viewport.Refresh();
        }
        /// <summary>
        /// Each viewport handler returns at once unless Smooth is the top verb, so another tool
        /// stacked above it gets the mouse alone.
        /// </summary>
        public void vp_MouseDown(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Smooth) return;
            if (e.Button == MouseButtons.Left)
            {
                MovePosition(e, true);
                DoSmooth();
            }
            else if (e.Button == MouseButtons.Right)
            {
                // Zoom stays off while the right button is held, which lets vp_MouseWheel resize
                // the brush instead.
                Viewport.Zoom.Enabled = false;
            }
            else if (e.Button == MouseButtons.Middle)
            {
                // The middle button hides the brush preview and stores whether it was visible.
                layerVisibilityBeforePreview = layer.Visible;
                layer.Visible = false;
                Viewport.Entities.Regen();
            }
        }
        public void vp_MouseUp(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Smooth) return;
            if (e.Button == MouseButtons.Right)
            {
                Viewport.Zoom.Enabled = true;
            }
        }
        public void vp_MouseMove(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Smooth) return;

            // Moving with no button only moves the preview; moving with the left button held
            // smooths at each new point, which makes a stroke.
            if (e.Button == MouseButtons.None)
            {
                MovePosition(e);
            }
            else if (e.Button == MouseButtons.Left)
            {
                MovePosition(e);
                DoSmooth();
            }
        }
        /// <summary>
        /// Runs only while zoom is disabled, that is, while the right button is held. Radius 25
        /// with wheel up gives round(25 × 1.1 × 2) = 55 as the new diameter, clamped to the box
        /// range.
        /// </summary>
        public void vp_MouseWheel(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Smooth) return;
            if (Viewport.Zoom.Enabled) return;

            double k = e.Delta > 0 ? 1.1: 1 / 1.1;
            decimal newValue2 = (decimal)Math.Round(GetRadius() * k * 2);
            radiusNumericUpDown.Value = Utils.Clamp<decimal>(newValue2, radiusNumericUpDown.Minimum, radiusNumericUpDown.Maximum);
        }
        public void vp_KeyDown(object sender, KeyEventArgs e)
        {
            Verb v = HostForm.TopVerb;
        }

        /// <summary>
        /// Keeps the slider at 1 or more and copies it to the numeric box; the equality check stops
        /// the two change handlers from feeding each other forever.
        /// </summary>
        public void DiameterSliderScrolled(object sender, EventArgs e)
        {
            if (radiusTrackBar.Value < 1) radiusTrackBar.Value = 1;
            if (radiusNumericUpDown.Value != radiusTrackBar.Value)
            {
                radiusNumericUpDown.Value = radiusTrackBar.Value;
            }
        }
        /// <summary>
        /// The numeric box allows up to 1000 while the slider stops at 200, so a diameter of 500
        /// puts the slider at 200.
        /// </summary>
        public void DiameterChanged(object sender, EventArgs e)
        {
            radiusTrackBar.Value = (int)Utils.Clamp<decimal>(radiusNumericUpDown.Value, radiusTrackBar.Minimum, radiusTrackBar.Maximum);
            Sphere.Radius = GetRadius();
            UpdateWidgets();
        }

        public void StrengthSliderScrolled(object sender, EventArgs e)
        {
            if (strengthNumericUpDown.Value != strengthTrackBar.Value)
            {
                strengthNumericUpDown.Value = strengthTrackBar.Value;
            }
        }
        public void StrengthChanged(object sender, EventArgs e)
        {
            strengthTrackBar.Value = (int)Utils.Clamp<decimal>(strengthNumericUpDown.Value, strengthTrackBar.Minimum, strengthTrackBar.Maximum);
        }

        /// <summary>
        /// Marks Enter as handled and suppresses its key press so the numeric box does not process
        /// it further.
        /// </summary>
        private void NumericUpDown_KeyDown(object _, KeyEventArgs keyEvent)
        {
            if (keyEvent.KeyData == Keys.Enter | keyEvent.KeyData == Keys.Return)
            {
                keyEvent.SuppressKeyPress = true;
                keyEvent.Handled = true;
            }
        }

        // Hacky code to update `radiusNumericUpDown` right as the user types a value.
        // This is important to update the brush size while a left-click stroke is ongoing.
        private void radiusNumericUpDown_KeyUp(object _, KeyEventArgs __)
        {
            // Child control at index 1 is taken as the text edit of the numeric box; its text is
            // applied only when it parses and lies in range, otherwise the usual validation on
            // leaving the box handles it.
            Control textBox = radiusNumericUpDown.Controls[1];
            if (textBox.Visible && decimal.TryParse(textBox.Text, out decimal radiusValue))
            {
                if (radiusValue >= radiusNumericUpDown.Minimum && radiusValue <= radiusNumericUpDown.Maximum)
                {
                    radiusNumericUpDown.Value = radiusValue;
                }
            }
        }



        /// <summary>
        /// Writes to the settings object only; nothing here persists it.
        /// </summary>
        private void SaveEditingSettings()
        {
            Settings.Default.Smooth_Diameter = radiusNumericUpDown.Value;
            Settings.Default.Smooth_Strength = strengthNumericUpDown.Value;
        }
        private void LoadEditingSettings()
        {
            radiusNumericUpDown.Value = Settings.Default.Smooth_Diameter;
            strengthNumericUpDown.Value = Settings.Default.Smooth_Strength;
        }
        private void LoadDefaultEditingSettings()
        {
            radiusNumericUpDown.Value = Settings.Default.GetDefaultValue<decimal>("Smooth_Diameter");
            strengthNumericUpDown.Value = Settings.Default.GetDefaultValue<decimal>("Smooth_Strength");
        }

        private void SettingsMenuButton_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                SettingsMenu.Show(SettingsMenuButton, new System.Drawing.Point(0, SettingsMenuButton.Height));
            }
        }
        private ToolStripItem clickedSMenuItem = null;
        /// <summary>
        /// ItemClicked runs before Closing, so clickedSMenuItem holds the item just chosen;
        /// check-on-click items such as the robust toggle keep the menu open. For any other close
        /// reason the button's mouse-down handler is removed for 10 ms so a mouse-down arriving
        /// within that window does not reopen the menu.
        /// </summary>
        private async void SettingsMenu_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
            {
                if (clickedSMenuItem is ToolStripMenuItem item && item.CheckOnClick)
                {
                    e.Cancel = true;
                }
            }
            else
            {
                SettingsMenuButton.MouseDown -= SettingsMenuButton_MouseDown;
                await Task.Delay(10);
                SettingsMenuButton.MouseDown += SettingsMenuButton_MouseDown;
            }
        }
        private void SettingsMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            clickedSMenuItem = e.ClickedItem;
        }
        private void SaveAsDefault_Click(object sender, EventArgs e)
            => SaveEditingSettings();
        private void LoadSettings_Click(object sender, EventArgs e)
            => LoadEditingSettings();
        private void LoadDefaultSettings_Click(object sender, EventArgs e)
            => LoadDefaultEditingSettings();
        private void LoadDefaultAndSaveSettings_Click(object sender, EventArgs e)
        {
            LoadDefaultEditingSettings();
            SaveEditingSettings();
        }

        /// <summary>
        /// Applies one dab at the current hover point with the form's settings and then refreshes
        /// the host viewport.
        /// </summary>
        public void DoSmooth()
        {
            DoSmoothWith(hoverPosition, GetRadius(), GetStrength(), TypeToSV(), robustMenuItem.Checked);
            HostForm.UpdateViewport();
        }
        /// <summary>
        /// Returns without change when there has been no hover hit yet. Vertices are first filtered
        /// by a cube around the position, then weighted by distance over radius, and only positive
        /// weights join the list passed to smoothing.
        /// </summary>
        public void DoSmoothWith(Point3D position, double radius, double strength, SmoothingVariant variant, bool robust)
        {
            if (position == null) return;

            Point3D[] verts = Piece.Mesh.Vertices;
            int repeated = 1;
            // Strength above 1 is split into equal passes: 2.5 becomes 3 passes of about 0.833
            // each.
            if (strength > 1)
            {
                repeated = (int)Math.Ceiling(strength);
                strength /= repeated;
            }

            Point3D min = position - new Vector3D(radius, radius, radius);
            Point3D max = position + new Vector3D(radius, radius, radius);
            // The weight buffer is reused across dabs and reallocated only when the vertex count
            // changes; vertices outside the cube are zeroed each call so weights from an earlier
            // dab do not remain.
            if (weights == null || weights.Length != verts.Length)
            {
                weights = new double[verts.Length];
            }
            List<int> valid = new List<int>();
            foreach (var (pos, i) in verts.WithIndex())
            {
                if (IsPointInBox(pos, min, max))
                {
                    double d = position.DistanceTo(pos) / radius;
                    double w = (1 - Maths.QWF(d)) * strength;
                    weights[i] = w;
                    if (w > 0)
                    {
                        valid.Add(i);
                    }
                }
                else
                {
                    weights[i] = 0;
                }
            }
            Point3D[] vertNormals = null;
            if (variant != SmoothingVariant.None)
            {
                vertNormals = Piece.Mesh.GetVertexNormals();
                // The robust option smooths the vertex normals of the affected vertices over 5
                // iterations before they steer the offset.
                if (robust)
                {
                    vertNormals = topo.SmoothSpecificVertices(neighbors, vertNormals, valid, 5, 1d, SmoothingVariant.Smooth);
                }
            }
            // Returns a new position array, which replaces the mesh vertices in one assignment.
            Point3D[] newPos =
                topo.SmoothSpecificVerticesWeighted(neighbors, verts, vertNormals, valid, repeated, weights, variant);
            Piece.Mesh.Vertices = newPos;
        }
        double[] weights;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button cancel;
        private System.Windows.Forms.Button sure;
        private System.Windows.Forms.NumericUpDown radiusNumericUpDown;
        private System.Windows.Forms.Label radiusLabel;
        private System.Windows.Forms.TrackBar radiusTrackBar;
        private QuaviRio.Utility.BetterGroupBox radiusGroupBox;
        private QuaviRio.Utility.BetterGroupBox strengthGroupBox;
        private System.Windows.Forms.TrackBar strengthTrackBar;
        private System.Windows.Forms.NumericUpDown strengthNumericUpDown;
        private System.Windows.Forms.Label strengthLabel;
        private System.Windows.Forms.ContextMenuStrip SettingsMenu;
        private System.Windows.Forms.ToolStripMenuItem saveAsDefaultMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loadSettingsMenuItem;
        private System.Windows.Forms.ToolStripSeparator settingsSeparator2;
        private System.Windows.Forms.ToolStripMenuItem loadDefaultSettingsMenuItem;
        private System.Windows.Forms.Button SettingsMenuButton;
        private System.Windows.Forms.ToolStripMenuItem loadDefaultAndSaveSettingsMenuItem;
        private System.Windows.Forms.RadioButton noneRadioButton;
        private System.Windows.Forms.RadioButton positiveRadioButton;
        private System.Windows.Forms.RadioButton negativeRadioButton;
        private System.Windows.Forms.ToolStripMenuItem robustMenuItem;
        private System.Windows.Forms.ToolStripSeparator settingsSeparator1;
        private System.Windows.Forms.TableLayoutPanel layoutTable;
        private QuaviRio.Utility.BetterGroupBox variantGroupBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the control ranges the code relies on: strength 0 to 500 percent, diameter 1 to
        /// 1000 in the box and 0 to 200 on the slider; initial values are set before the change
        /// handlers are attached.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Smooth));
            this.cancel = new System.Windows.Forms.Button();
            this.sure = new System.Windows.Forms.Button();
            this.SettingsMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.robustMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.saveAsDefaultMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadSettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.loadDefaultSettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadDefaultAndSaveSettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SettingsMenuButton = new System.Windows.Forms.Button();
            this.noneRadioButton = new System.Windows.Forms.RadioButton();
            this.positiveRadioButton = new System.Windows.Forms.RadioButton();
            this.negativeRadioButton = new System.Windows.Forms.RadioButton();
            this.strengthGroupBox = new QuaviRio.Utility.BetterGroupBox();
            this.strengthTrackBar = new System.Windows.Forms.TrackBar();
            this.strengthLabel = new System.Windows.Forms.Label();
            this.strengthNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.radiusGroupBox = new QuaviRio.Utility.BetterGroupBox();
            this.radiusTrackBar = new System.Windows.Forms.TrackBar();
            this.radiusLabel = new System.Windows.Forms.Label();
            this.radiusNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.layoutTable = new System.Windows.Forms.TableLayoutPanel();
            this.variantGroupBox = new QuaviRio.Utility.BetterGroupBox();
            this.SettingsMenu.SuspendLayout();
            this.strengthGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.strengthTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.strengthNumericUpDown)).BeginInit();
            this.radiusGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radiusTrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radiusNumericUpDown)).BeginInit();
            this.layoutTable.SuspendLayout();
            this.variantGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancel
            // 
            resources.ApplyResources(this.cancel, "cancel");
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.Name = "cancel";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new System.EventHandler(this.cancel_Click);
            // 
            // sure
            // 
            resources.ApplyResources(this.sure, "sure");
            this.sure.Name = "sure";
            this.sure.UseVisualStyleBackColor = true;
            this.sure.Click += new System.EventHandler(this.sure_Click);
            // 
            // SettingsMenu
            // 
            resources.ApplyResources(this.SettingsMenu, "SettingsMenu");
            this.SettingsMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.robustMenuItem,
            this.settingsSeparator1,
            this.saveAsDefaultMenuItem,
            this.loadSettingsMenuItem,
            this.settingsSeparator2,
            this.loadDefaultSettingsMenuItem,
            this.loadDefaultAndSaveSettingsMenuItem});
            this.SettingsMenu.Name = "SettingsMenu";
            this.SettingsMenu.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.SettingsMenu_Closing);
            this.SettingsMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.SettingsMenu_ItemClicked);
            // 
            // robustMenuItem
            // 
            resources.ApplyResources(this.robustMenuItem, "robustMenuItem");
            this.robustMenuItem.Checked = true;
            this.robustMenuItem.CheckOnClick = true;
            this.robustMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.robustMenuItem.Name = "robustMenuItem";
            // 
            // settingsSeparator1
            // 
            resources.ApplyResources(this.settingsSeparator1, "settingsSeparator1");
            this.settingsSeparator1.Name = "settingsSeparator1";
            // 
            // saveAsDefaultMenuItem
            // 
            resources.ApplyResources(this.saveAsDefaultMenuItem, "saveAsDefaultMenuItem");
            this.saveAsDefaultMenuItem.Name = "saveAsDefaultMenuItem";
            this.saveAsDefaultMenuItem.Click += new System.EventHandler(this.SaveAsDefault_Click);
            // 
            // loadSettingsMenuItem
            // 
            resources.ApplyResources(this.loadSettingsMenuItem, "loadSettingsMenuItem");
            this.loadSettingsMenuItem.Name = "loadSettingsMenuItem";
            this.loadSettingsMenuItem.Click += new System.EventHandler(this.LoadSettings_Click);
            // 
            // settingsSeparator2
            // 
            resources.ApplyResources(this.settingsSeparator2, "settingsSeparator2");
            this.settingsSeparator2.Name = "settingsSeparator2";
            // 
            // loadDefaultSettingsMenuItem
            // 
            resources.ApplyResources(this.loadDefaultSettingsMenuItem, "loadDefaultSettingsMenuItem");
            this.loadDefaultSettingsMenuItem.Name = "loadDefaultSettingsMenuItem";
            this.loadDefaultSettingsMenuItem.Click += new System.EventHandler(this.LoadDefaultSettings_Click);
            // 
            // loadDefaultAndSaveSettingsMenuItem
            // 
            resources.ApplyResources(this.loadDefaultAndSaveSettingsMenuItem, "loadDefaultAndSaveSettingsMenuItem");
            this.loadDefaultAndSaveSettingsMenuItem.Name = "loadDefaultAndSaveSettingsMenuItem";
            this.loadDefaultAndSaveSettingsMenuItem.Click += new System.EventHandler(this.LoadDefaultAndSaveSettings_Click);
            // 
            // SettingsMenuButton
            // 
            resources.ApplyResources(this.SettingsMenuButton, "SettingsMenuButton");
            this.SettingsMenuButton.Name = "SettingsMenuButton";
            this.SettingsMenuButton.UseVisualStyleBackColor = true;
            this.SettingsMenuButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SettingsMenuButton_MouseDown);
            // 
            // noneRadioButton
            // 
            resources.ApplyResources(this.noneRadioButton, "noneRadioButton");
            this.noneRadioButton.Checked = true;
            this.noneRadioButton.Name = "noneRadioButton";
            this.noneRadioButton.TabStop = true;
            this.noneRadioButton.UseVisualStyleBackColor = true;
            // 
            // positiveRadioButton
            // 
            resources.ApplyResources(this.positiveRadioButton, "positiveRadioButton");
            this.positiveRadioButton.Name = "positiveRadioButton";
            this.positiveRadioButton.UseVisualStyleBackColor = true;
            // 
            // negativeRadioButton
            // 
            resources.ApplyResources(this.negativeRadioButton, "negativeRadioButton");
            this.negativeRadioButton.Name = "negativeRadioButton";
            this.negativeRadioButton.UseVisualStyleBackColor = true;
            // 
            // strengthGroupBox
            // 
            resources.ApplyResources(this.strengthGroupBox, "strengthGroupBox");
            this.strengthGroupBox.Controls.Add(this.strengthTrackBar);
            this.strengthGroupBox.Controls.Add(this.strengthLabel);
            this.strengthGroupBox.Controls.Add(this.strengthNumericUpDown);
            this.strengthGroupBox.Name = "strengthGroupBox";
            this.strengthGroupBox.TabStop = false;
            // 
            // strengthTrackBar
            // 
            resources.ApplyResources(this.strengthTrackBar, "strengthTrackBar");
            this.strengthTrackBar.BackColor = System.Drawing.SystemColors.Control;
            this.strengthTrackBar.LargeChange = 100;
            this.strengthTrackBar.Maximum = 500;
            this.strengthTrackBar.Name = "strengthTrackBar";
            this.strengthTrackBar.SmallChange = 10;
            this.strengthTrackBar.TickFrequency = 100;
            this.strengthTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.strengthTrackBar.Value = 100;
            this.strengthTrackBar.Scroll += new System.EventHandler(this.StrengthSliderScrolled);
            // 
            // strengthLabel
            // 
            resources.ApplyResources(this.strengthLabel, "strengthLabel");
            this.strengthLabel.Name = "strengthLabel";
            // 
            // strengthNumericUpDown
            // 
            resources.ApplyResources(this.strengthNumericUpDown, "strengthNumericUpDown");
            this.strengthNumericUpDown.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.strengthNumericUpDown.Name = "strengthNumericUpDown";
            this.strengthNumericUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.strengthNumericUpDown.ValueChanged += new System.EventHandler(this.StrengthChanged);
            this.strengthNumericUpDown.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NumericUpDown_KeyDown);
            // 
            // radiusGroupBox
            // 
            resources.ApplyResources(this.radiusGroupBox, "radiusGroupBox");
            this.radiusGroupBox.Controls.Add(this.radiusTrackBar);
            this.radiusGroupBox.Controls.Add(this.radiusLabel);
            this.radiusGroupBox.Controls.Add(this.radiusNumericUpDown);
            this.radiusGroupBox.Name = "radiusGroupBox";
            this.radiusGroupBox.TabStop = false;
            // 
            // radiusTrackBar
            // 
            resources.ApplyResources(this.radiusTrackBar, "radiusTrackBar");
            this.radiusTrackBar.BackColor = System.Drawing.SystemColors.Control;
            this.radiusTrackBar.LargeChange = 50;
            this.radiusTrackBar.Maximum = 200;
            this.radiusTrackBar.Name = "radiusTrackBar";
            this.radiusTrackBar.SmallChange = 5;
            this.radiusTrackBar.TickFrequency = 50;
            this.radiusTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.radiusTrackBar.Value = 50;
            this.radiusTrackBar.Scroll += new System.EventHandler(this.DiameterSliderScrolled);
            // 
            // radiusLabel
            // 
            resources.ApplyResources(this.radiusLabel, "radiusLabel");
            this.radiusLabel.Name = "radiusLabel";
            // 
            // radiusNumericUpDown
            // 
            resources.ApplyResources(this.radiusNumericUpDown, "radiusNumericUpDown");
            this.radiusNumericUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.radiusNumericUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.radiusNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.radiusNumericUpDown.Name = "radiusNumericUpDown";
            this.radiusNumericUpDown.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.radiusNumericUpDown.ValueChanged += new System.EventHandler(this.DiameterChanged);
            this.radiusNumericUpDown.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NumericUpDown_KeyDown);
            this.radiusNumericUpDown.KeyUp += new System.Windows.Forms.KeyEventHandler(this.radiusNumericUpDown_KeyUp);
            // 
            // layoutTable
            // 
            resources.ApplyResources(this.layoutTable, "layoutTable");
            this.layoutTable.Controls.Add(this.variantGroupBox, 0, 0);
            this.layoutTable.Controls.Add(this.radiusGroupBox, 1, 0);
            this.layoutTable.Controls.Add(this.strengthGroupBox, 1, 1);
            this.layoutTable.Name = "layoutTable";
            // 
            // variantGroupBox
            // 
            resources.ApplyResources(this.variantGroupBox, "variantGroupBox");
            this.variantGroupBox.Controls.Add(this.noneRadioButton);
            this.variantGroupBox.Controls.Add(this.positiveRadioButton);
            this.variantGroupBox.Controls.Add(this.negativeRadioButton);
            this.variantGroupBox.Name = "variantGroupBox";
            this.layoutTable.SetRowSpan(this.variantGroupBox, 2);
            this.variantGroupBox.TabStop = false;
            // 
            // Smooth
            // 
            this.AcceptButton = this.sure;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.cancel;
            this.Controls.Add(this.layoutTable);
            this.Controls.Add(this.SettingsMenuButton);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.sure);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Smooth";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.SettingsMenu.ResumeLayout(false);
            this.strengthGroupBox.ResumeLayout(false);
            this.strengthGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.strengthTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.strengthNumericUpDown)).EndInit();
            this.radiusGroupBox.ResumeLayout(false);
            this.radiusGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radiusTrackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radiusNumericUpDown)).EndInit();
            this.layoutTable.ResumeLayout(false);
            this.variantGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
