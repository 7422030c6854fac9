using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace QuaviRio.Special
{
    /// <summary>
    /// The members of Deformation that its other parts call and no part declared.
    /// </summary>
    public partial class Deformation
    {
        /// <summary> The registry creates agents without arguments; this is the displacement variant. </summary>
        public Deformation() : this(typeof(Deformation))
        {
        }

        private Label externalForceLabel;
        private System.Windows.Forms.Timer previewTimer;

        /// <summary> Set while the keyboard rotation (R) of the cage follows the mouse. </summary>
        private bool dragging;
        /// <summary> Set while a profile (middle curve) drag is under way. </summary>
        private bool pueqBYIaGn;

        #region Designer handlers

        private void OnApplyClickedEventHandler(object sender, EventArgs e) => EditButtonAccept_Click(sender, e);
        private void OnCancelClickedEventHandler(object sender, EventArgs e) => CancelClick(sender, e);
        private void OnForceCheckedChanged(object sender, EventArgs e) => AxisCheckChanged(sender, e);
        private void OnForceValuesChanged(object sender, EventArgs e) => DisplacementValueChanged(sender, e);
        private void OnOffsetValueChanged(object sender, EventArgs e) => SettingChanged(sender, e);
        private void OnEnabledCheckedChanged(object sender, EventArgs e) => OptionChanged(sender, e);
        private void OnAttemptsValueChanged(object sender, EventArgs e) => CageSettingChanged(sender, e);
        private void OnSaveRotationButtonClicked(object sender, EventArgs e) => MirrorXClick(sender, e);

        #endregion

        #region Cage

        /// <summary> The edge joints in the viewport, ordered by their angle around the apex. </summary>
        private List<Joint> SortedEdges() => CageJoints();

        private List<Joint> GetEdges() => CageJoints();

        private List<Joint> GetCageJoints() => CageJoints();

        private Joint AddEdge(Point3D position) => AddJoint(position);

        private void Connect(Node node, Joint joint) => BindToJoint(node, joint);

        private void MoveApexTo(Joint joint, Point3D position) => Anchor(joint, position);

        private void ClearJointSelection() => ClearSelection();

        private void SelectJointsAt(System.Drawing.Point location) => PickJointAt(location);

        /// <summary> Alt-click on the floor moves the centre of the stiff region, the apex, there. </summary>
        private void UpdateRegionStiffnessFromPoint(Point3D floorPoint) => Anchor(Apex, floorPoint);

        /// <summary> Takes every edge node and its profile joints out of the cage. </summary>
        private void ResetCage()
        {
            ClearSelection();
            foreach (var edge in EdgeNodes)
            {
                if (edge.Joint != null)
                    RemoveFromViewport(edge.Joint);
                foreach (var child in edge.Children)
                    if (child.Joint != null)
                        RemoveFromViewport(child.Joint);
            }
            EdgeNodes.Clear();
        }

        /// <summary>
        /// Puts a ring of eight edge nodes around the apex, its radius half the Mtp1-Mtp5 distance
        /// when the foot has them, else 25 mm.
        /// </summary>
        private void ResetEdgeNodes()
        {
            var centre = ((ApexNode)Apex.EntityData).Position;
            double radius = 25;
            var mt1 = HostForm.foot?[RefPoint.Mtp1];
            var mt5 = HostForm.foot?[RefPoint.Mtp5];
            if (mt1 != null && mt5 != null)
                radius = Math.Max(10, mt1.DistanceTo(mt5) / 2);
            const int count = 8;
            for (int i = 0; i < count; i++)
            {
                var a = 2 * Math.PI * i / count;
                AddJoint(new Point3D(centre.X + radius * Math.Sin(a), 0, centre.Z + radius * Math.Cos(a)));
            }
        }

        /// <summary> Clears the cage and the displacement before a preset's own nodes are read. </summary>
        private void ResetDeformation()
        {
            ResetCage();
            displacement.Zero();
        }

        private void ApplyPresetDefaults() => ResetToDefaults();

        /// <summary> Redraws the working entities unless a preset is still being loaded. </summary>
        private void UpdatePreview()
        {
            if (isLoadingPreset)
                return;
            Viewport.Entities.Regen();
            Viewport.Invalidate();
        }

        #endregion

        #region Presets

        private static void WritePoint(StringWriter writer, string name, Point3D point, bool required)
        {
            var state = new PointWriterState { Writer = writer };
            WritePoint(name, point, required, ref state);
        }

        /// <summary> Reads a preset; the header gives the side and the stored MT1, MT5 and heel points. </summary>
        private void LoadSettings(string data, out bool isRight, out Point3D mt1, out Point3D mt5, out Point3D heel)
        {
            var state = new DragState { Label = data, Owner = this };
            LoadSettings(ref state);
            isRight = state.IsSelected;
            mt1 = state.Origin;
            mt5 = state.StartPoint;
            heel = state.EndPoint;
        }

        /// <summary> Hidden string looked up by its key; like the string tables it answers only a token. </summary>
        private static string Base64(string key) => "#" + key;

        private sealed partial class SettingsParser
        {
            /// <summary> The token index under its other name. </summary>
            internal int DrnlcePRYK { get => Position; set => Position = value; }
        }

        #endregion
    }
}
