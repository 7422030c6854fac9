/*
 * Orients a scanned insole mesh so its heel sits at the world origin and its sole plane lies on
 * the world XZ plane. While orienting, it asks the user whether to switch to the other foot. It
 * also draws guide dimensions on their own viewport layer, measured from the insole's bounding
 * box, its mesh and the foot's reference points. The remaining handlers toggle the RTF panel and
 * the image-settings window, open settings, show the import menu and dispose the form. The methods
 * share the form's insole, foot, workset and Viewport state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using QuaviRio.Utility;
using Vector3D = devDept.Geometry.Vector3D;
using Point = System.Drawing.Point;
using MainForm = QuaviRio.MainForm;
using QuaviRio.Forms;
using QuaviRio.Modification;

namespace QuaviRio
{
    public partial class MainForm : Form
    {
        #region INSOLE ORIENTATION

        // Takes the bare casted insole and turns it so
        // the sole plane coincides with world origin
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OrientInsole()
        {
            var insole = this.insole;

            var heel = insole[RefPoint.Heel];
            // The arch base is halfway from the heel to the midpoint of the two metatarsal points.
            // With heel (0,0,0), Mtp1 (10,0,100) and Mtp5 (-30,0,80), the midpoint is (-10,0,90)
            // and the base is (-5,0,45).
            var arch = ((insole[RefPoint.Mtp1] + insole[RefPoint.Mtp5]) / 2 + heel) / 2;

            var a = new Vector3D(heel, insole[RefPoint.Mtp1]);
            var b = new Vector3D(heel, insole[RefPoint.Mtp5]);
            // The vector c runs from that computed base to the measured Arch point, so its sign
            // against z shows which side of the sole plane the arch lies on.
            var c = new Vector3D(arch, insole[RefPoint.Arch]);

            // The sum a + b points along the foot from the heel toward the metatarsals. Cross(a,
            // b) is the sole-plane normal, and its sign depends on which side Mtp1 is on, so it is
            // flipped for a right foot.
            Vector3D x = a + b,
                        z = Vector3D.Cross(a, b);

            x.Normalize(); z.Normalize();

            if (workset.IsRight)
                z.Negate();

            var vectors = new[] { Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ,
                -1 * Vector3D.AxisX, -1 * Vector3D.AxisY, -1 * Vector3D.AxisZ };

            // Both axes are snapped to whichever of the six signed world axes has the largest dot
            // product. For z = (0.1, 0.2, -0.97) the dots are 0.1, 0.2, -0.97, -0.1, -0.2 and
            // 0.97, so z becomes -AxisZ. The later transform therefore only turns the mesh in
            // right-angle steps.
            z = vectors[Array.IndexOf(vectors.Select(v => v * z).ToArray(),
                vectors.Select(v => v * z).Max())];

            x = vectors[Array.IndexOf(vectors.Select(v => v * x).ToArray(),
                vectors.Select(v => v * x).Max())];

            // Allow for ad hoc change of chirality in the odd case
            // it works out to be the other foot
            if (Vector3D.Dot(c, z) < 0 &&
                MessageBox.Show(string.Format(SharedResources.FormattedMessage_PossiblyWrongFoot,
                    LocalizedChirality(workset.IsRight), LocalizedChirality(!workset.IsRight)),
                    SharedResources.Caption_AligningAndTrimmingFoot, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // The message box is only shown when the arch is below the plane. Accepting it
                // flips the workset side and the insole type, and negates z so the arch ends up on
                // the positive side.
                workset.IsRight = !workset.IsRight;
                InsoleOptions.InsoleType = Utils.Chirality(workset.IsRight);
                z.Negate();
            }

            // Gets the third direction version via cross product
            var y = Vector3D.Cross(z, x);
            y.Normalize();

            Viewport.Entities.Regen();
            Viewport.Entities.UpdateBoundingBox();

            // Transform insole to a situation where its heel
            // is: in the exact world origin, its X axis is aligned
            // with the three points describing its sole plane,
            // its Z axis goes to its arch (which is above this plane)
            var transf = new Transformation(heel, y, z, x);
            // The frame has the heel as origin and y, z, x as its axes. Inverting it maps that
            // frame onto the world axes: the heel goes to the origin, the sole normal to world Y
            // and the foot's length direction to world Z.
            transf.Invert();
            insole.TransformBy(transf);

            // Translate insole so the three points of its sole plane
            // are coplanar with world XZ plane
            var p = Utils.GetBoundingBox(insole.Mesh.Vertices).Item1;
            // Only Y and Z are shifted, so the lowest vertex lands on Y = 0 and the rearmost on Z
            // = 0. A box minimum of (-40, -3, -5) gives a shift of (0, 3, 5).
            var tr = new Vector3D(0, -p.Y, -p.Z);
            insole.TransformBy(new Translation(tr));

            // The three sole-plane points are forced exactly onto Y = 0, whatever the translation
            // left them at.
            insole[RefPoint.Mtp1].Y = 0;
            insole[RefPoint.Mtp5].Y = 0;
            insole[RefPoint.Heel].Y = 0;

            if (workset.WorksetType == WorksetType.InsoleOnly)
            {
                // For insole-only worksets no separate foot is oriented, so the insole's reference
                // points are copied to foot, which the guide lines read later. The modifiers
                // window is shown only when the new stack has rows.
                CopyRefPoints(insole, foot);
                insole.ModifierStack = new ModifierStack(this, insole);
                ModifiersWin.ModifierStack = insole.ModifierStack;
                ModifiersWin.Visible = ModifiersWin.RowCount > 0;

                Viewport.Entities.Regen();
                UpdateViewport(viewType.Left, true, false);
                EnableDisableControls(HideMsg.OrientInsole);
            }
        }

        #endregion

        #region EVENT HANDLERS

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkBox_ShowRtf_CheckedChanged(object sender, EventArgs e)
        {
            if (rtfLoader != null)
            {
                // Unchecking always hides the loader, and checking shows it only if it is hidden.
                // Nothing happens while no loader exists.
                if (!checkBox_ShowRtf.Checked)
                    rtfLoader.Visible = false;
                else if (!rtfLoader.Visible)
                    rtfLoader.Visible = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToggleImageSettings(object sender, EventArgs e)
        {
            if (imageSettingsForm == null)
            {
                // On the first toggle the window is created and placed with its bottom-right
                // corner at the viewport's right screen edge, 40 pixels above its bottom. A second
                // toggle closes it, which raises the FormClosed handler registered here.
                ImageSettingsButton.Checked = true;

                imageSettingsForm = new ImageSettingsForm(this);
                var vpBottomRight = Viewport.RectangleToScreen(Viewport.ClientRectangle);
                var p = new Point(vpBottomRight.Right, vpBottomRight.Bottom - 40);
                imageSettingsForm.Location = p - imageSettingsForm.Size;
                imageSettingsForm.FormClosed += OnImageSettingsClosed;
                imageSettingsForm.Show(this);
            }
            else imageSettingsForm.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToggleGuideLayer(object sender, EventArgs e)
        {
            // Checking rebuilds the guide lines; unchecking removes their layer if it exists. The
            // layer name is matched exactly as spelled.
            if (ViewFitCheckBox.Checked)
            {
                BuildGuideLines();
                Viewport.Refresh();
            }
            else if (Viewport.Layers.Contains("VP_LAYER_Preffered_Zone"))
            {
                Viewport.Layers.Remove("VP_LAYER_Preffered_Zone");
                Viewport.Refresh();
            }
        }

        // Marks varies useful lines in FootCAD
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildGuideLines()
        {
            var context = new DimensionContext();
            context.Form = this;

            // With no mesh there is nothing to measure, so the checkbox is cleared and nothing is
            // drawn.
            if (insole.Mesh == null)
            {
                ViewFitCheckBox.Checked = false;
                return;
            }

            // An existing layer is emptied rather than added again, so repeated builds replace the
            // guides instead of stacking them. A new layer is black and not exportable.
            if (Viewport.Layers.Contains("VP_LAYER_Preffered_Zone")) Viewport.Layers.Empty("VP_LAYER_Preffered_Zone");
            else Viewport.Layers.Add(new Layer("VP_LAYER_Preffered_Zone") { Exportable = false, Color = Color.Black });

            var boxMin = insole.BoxMin; var boxMax = insole.BoxMax;
            // The lowest insole Y serves as the floor that every dimension starts from. The size
            // of 4 is the offset unit, multiplied per dimension.
            var yExtent = boxMin.Y;
            var entities = new List<Entity>();

            var size = 4d;

            context.EndPoint = boxMin;
            context.StartPoint = boxMax;
            context.Height = yExtent;
            context.Entities = entities;
            context.Offset = size;

            var xSign = Math.Sign(foot[RefPoint.Mtp1].X);
            // The heel line goes on the box edge opposite Mtp1. With Mtp1.X = 30, xSign is 1 and
            // hitSign is -1, so the line lies at boxMin.X and is offset toward -X by 64.
            var hitSign = -xSign;

            // Heel line
            double lineX = hitSign > 0 ? boxMax.X : boxMin.X;
            var startPt = new Point3D(lineX, yExtent, boxMin.Z);
            var endPt = new Point3D(lineX, yExtent, boxMax.Z);
            AddDimensionPair(startPt, endPt, Vector3D.AxisZ, hitSign * Vector3D.AxisX, 16d * size, null, null, ref context);

            // MTP line
            startPt = new Point3D(boxMin.X, yExtent, boxMax.Z);
            endPt = new Point3D(boxMax.X, yExtent, boxMax.Z);
            AddDimensionPair(startPt, endPt, Vector3D.AxisX, Vector3D.AxisZ, 2 * size, null, null, ref context);

            MeasureCrossSections(foot[RefPoint.Heel], out var bases, ref context);
            // The arch sections are needed below to pick the arch height point.
            MeasureCrossSections(foot[RefPoint.Arch], out var arches, ref context);

            var mtPs = new[] { foot[RefPoint.Mtp1], foot[RefPoint.Mtp5] };

            for (int i = 0; i < mtPs.Length; i++)
            {
                var mtP = mtPs[i];
                // A copy of the point is dropped to the floor, and for Mtp1 its X is replaced by
                // Mtp5's. Each dimension runs from the box edge on that point's X side at minimum
                // Z, offset 36 outward.
                var mtPY = mtP.cc();
                mtPY.Y = yExtent;

                if (i == 0)
                    mtPY.X = mtPs[1].X; // Best align to show the marking line with the same spread on both sides

                endPt = new Point3D(mtPY.X < 0 ? boxMin.X : boxMax.X, yExtent, boxMin.Z);
                AddDimensionPair(endPt, mtPY, Vector3D.AxisZ,
                    Math.Sign(mtP.X) * Vector3D.AxisX, (Math.Sign(mtP.X) == xSign ? 9 : 9) * size, null, null, ref context);
            }

            int heelRightMinYIndex = -1, heelLeftMinYIndex = -1;
            double maxYRight = double.MinValue, maxYLeft = double.MinValue;

            var vertices = insole.Mesh.Vertices;

            // Splits vertices by X sign and keeps the index of the highest Y on each side; a
            // vertex at X = 0 counts toward the X >= 0 side.
            for (int i = 0; i < vertices.Length; i++)
            {
                var vertex = vertices[i];
                if (vertex.X >= 0)
                {
                    if (vertex.Y > maxYRight)
                    {
                        maxYRight = vertex.Y;
                        heelRightMinYIndex = i;
                    }
                }
                else
                {
                    if (vertex.Y > maxYLeft)
                    {
                        maxYLeft = vertex.Y;
                        heelLeftMinYIndex = i;
                    }
                }
            }

            var s1 = vertices[heelRightMinYIndex];
            var s2 = vertices[heelLeftMinYIndex];
            // Each highest point is dimensioned vertically from the floor, offset outward toward
            // its own side.
            AddDimensionPair(s1.With(y: yExtent), s1, Vector3D.AxisY, Vector3D.AxisX, 1 * size, "VP_LAYER_Preffered_Zone", null, ref context);
            AddDimensionPair(s2.With(y: yExtent), s2, Vector3D.AxisY, -1 * Vector3D.AxisX, 1 * size, "VP_LAYER_Preffered_Zone", null, ref context);

            var mtpR = foot[RefPoint.Mtp1].With(y: yExtent);
            var mtpL = foot[RefPoint.Mtp5].With(y: yExtent);

            // Gives the width between the foot's two metatarsal points, measured on the floor.
            AddLinearDimension(mtpR, mtpL, ref context);

            var insMtpR = insole[RefPoint.Mtp1];
            var insMtpL = insole[RefPoint.Mtp5];

            // The arch point chosen is the one with the smallest Y among the arch cross-section
            // results.
            int bestArch = arches.Select(x => x.Y).IndexOfMin(false);
            var baseP = arches[bestArch];
            Point3D startY = null;

            var found = new Identity();

            foreach (var v in new[] { insMtpR, insMtpL })
            {
                // A vertical segment from Y = -50 to 50 through each insole metatarsal point is
                // intersected with the mesh under an identity transform. Only points that hit get
                // a floor-to-surface height dimension, with its text anchor one unit size along Z.
                var pSeg = new Segment3D(v.With(y: -50), v.With(y: 50));
                var test = insole.Mesh.FindClosestTriangle(found, pSeg);

                if (test.Any())
                {
                    var ptOnMesh = test.First().IntersectionPoint;
                    startY = v.With(y: yExtent);
                    AddDimensionPair(startY, ptOnMesh, Vector3D.AxisY, Vector3D.AxisZ, 1 * size, "VP_LAYER_Preffered_Zone",
                        startY + Vector3D.AxisZ * size, ref context);
                }
            }

            startY = baseP.With(y: yExtent);
            AddDimensionPair(startY, baseP, Vector3D.AxisY, -1 * Vector3D.AxisZ, 1 * size, "VP_LAYER_Preffered_Zone", null, ref context);

            // All guide entities are collected first and added to the layer in one call.
            Viewport.Entities.AddRange(entities, "VP_LAYER_Preffered_Zone");
        }
        #endregion

        #region Misc
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string LocalizedChirality(bool isRight)
        {
            if (!isRight)
                return SharedResources.Chirality_Left;
            else
                return SharedResources.Chirality_Right;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenSettings(object sender, EventArgs e)
        {
            // Settings are saved after the modal dialog closes whatever its result, then the form
            // repaints.
            var form = new SettingsForm();
            form.ShowDialog(this);
            Properties.Settings.Default.Save();
            Refresh();
        }

        /// <summary>
        /// Does nothing, so events wired to it have no effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleNoOp(object sender, EventArgs e)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMenuAtButton(object sender, EventArgs e)
        {
            var butt = importButton;
            // The menu always opens just below the import button's left edge, whichever control
            // raised the event.
            contextMenu.Show(butt, 0, butt.Height);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
