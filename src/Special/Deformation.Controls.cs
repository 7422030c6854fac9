/*
 * Handles viewport mouse and keyboard input and the form's control events for a cage deformation
 * editor. Pointer moves take one of four paths: rotating the anchor joints about the apex after R
 * is pressed, scaling them by dragging cage edges, sliding the selection across the floor plane,
 * or setting a displacement vector on a drag plane. Each path moves joints through Anchor and then
 * recomputes through UpdateCageAndDeform or Deform. The selection is held in three parallel lists
 * (selectedJoints, sampledPoints, controlPoints) that Select, Deselect and ClearSelection keep
 * aligned by index. The isLoadingPreset flag stops writes made by code to the controls from
 * triggering another deformation.
 */
#region
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using QuaviRio.Modification;
using QuaviRio.Utility;
using Couples;
using Duos;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Segment3D = devDept.Geometry.Segment3D;
using static System.Drawing.Color;
using QuaviRio.Utility.Data;
using Point = System.Drawing.Point;

#endregion
#endregion

namespace QuaviRio.Special
{
    public partial class Deformation : Form, IModifierAgent, ISpecialForm
    {
        #region Implementation of IspecialForm

        /// <summary>
        /// Chooses one interaction mode per move: dragging (set by R) rotates, the press buttons
        /// drive handle or floor drags, and the release buttons update the displacement.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void vp_MouseMove(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Deform) return;
            // Hands focus back to the host viewport when this form is active and no text box is
            // being edited, so keys reach vp_KeyDown.
            if (ActiveForm == this && !this.FocusIsTextInput()) {
                HostForm.Activate();
                Viewport.Focus();
            }


            if (dragging) {
                // While e.Button has mouseDownButtons the rotation is not updated.
                if (e.Button.Has(mouseDownButtons)) return;
                if (!PointOnFloor(e.Location, out var P1)) return;

                // a and b are unit vectors from the pivot to the press point and to the current
                // floor point, so the Y of their cross product is the sine of the signed turn
                // about Y.
                var a = new Vector3D(cursorPoint, pressPoint);
                a.Normalize();
                var b = new Vector3D(cursorPoint, P1);
                b.Normalize();
                var s = Math.Asin(Vector3D.Cross(a, b).Y);

                // Asin only covers -π/2..π/2, so a negative dot product moves the angle to the far
                // side. Example: a=(1,0,0), b=(-1,0,0) gives cross Y 0 and s=0, but a·b=-1, so s
                // becomes π.
                if (a*b < 0)
                    s = Math.PI - s;

                // The rotation is applied to positions captured when R was pressed, not to current
                // ones, so successive moves do not compound.
                var transform = new Rotation(s, Vector3D.AxisY, cursorPoint);
                foreach (var youple in anchorJoints.WithIndex())
                {
                    var j = youple.Item1;
                    var i = youple.Item2;
                    Anchor(j, transform * selectedPositions[i]);
                }

                UpdateCageAndDeform();
            } 
            else if (e.Button == mouseDownButtons)
            {
                if (isDraggingHandles)
                {
                    if (!PointOnFloor(e.Location, out var Pstar)) return;

                    // Q is the floor offset since the press. Each selected cage edge or guide line
                    // moves one X or Z coordinate of one handle corner.
                    var Q = new Vector3D(pressPoint, Pstar);
                    var P1 = handleStartA.cc();
                    var P2 = handleStartB.cc();
                    if (cageEdge1.Selected) P1.X += Q.X;
                    if (cageEdge2.Selected) P2.Z += Q.Z;
                    if (cageEdge3.Selected) P2.X += Q.X;
                    if (bottomGuideLine.Selected) P1.Z += Q.Z;

                    var W = new Vector3D(P1, P2);
                    var v = new Vector3D(handleStartA, handleStartB);
                    // Maps handleStartA to P1 and scales X and Z by the new-to-old extent ratio; Y
                    // is unchanged. Example: A=(0,0,0), B=(10,0,4), edge 1 dragged +2 in X gives
                    // P1.X=2, W.X=8, scale 0.8, so x=0 maps to 2 and x=10 stays 10.
                    var transform = new Translation(P1.X, 0, P1.Z) *
                                    new Scaling(W.X / v.X, 1, W.Z / v.Z) *
                                    new Translation(-handleStartA.X, 0, -handleStartA.Z);

                    foreach (var youple in anchorJoints.WithIndex())
                    {
                        var j = youple.Item1;
                        var i = youple.Item2;
                        Anchor(j, transform * selectedPositions[i]);
                    }

                    UpdateCageAndDeform();
                } 
                else if (isDraggingFloor)
                {
                    applyBufferedPositions = true;
                    if (!PointOnFloor(e.Location, out var Pstar)) return;
                    // Only the horizontal part of the drag is used, so joints stay at their
                    // heights.
                    var q = Pstar - pressPoint;
                    q.Y = 0;

                    // Each joint is placed at its position from selection time plus q, so the move
                    // is absolute from the press and controlPoints mirrors the result.
                    for (var index = 0; index < selectedJoints.Count; index++)
                    {
                        var j = selectedJoints[index];
                        var i = index;
                        var p = sampledPoints[i] + q;
                        Anchor(j, p);
                        controlPoints[i] = p;
                    }

                    UpdateCageAndDeform();
                }
            } 
            else if (e.Button == mouseUpButtons)
            {
                if (dragPoint == null) return;

                Viewport.ScreenToPlane(e.Location, dragPlane, out var Pstar);
                // The displacement is the vector from dragPoint to the cursor's point on
                // dragPlane, offset by normalVector.
                displacement = new Vector3D(dragPoint, Pstar) + normalVector;

                // Axes whose checkbox is cleared are forced to zero, matching
                // UpdateDisplacementVector.
                if (!firstFlagBox.Checked)
                    displacement.X = 0;

                if (!lockCheckBox.Checked)
                    displacement.Y = 0;

                if (!optionCheckA.Checked)
                    displacement.Z = 0;

                UpdateDisplacementControls();
                Deform();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void vp_MouseWheel(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Deform) return;

            if (Viewport.Zoom.Enabled)
            {

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void vp_KeyDown(object sender, KeyEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Deform) return;

            // Delete removes the selected cage nodes with their child joints, then rebuilds the
            // cage.
            if (e.KeyCode == Keys.Delete)
            {
                DeleteSelected();
                UpdateCageAndDeform();
                e.Handled = true;
            }
            else if (e.KeyData == (Keys.A | Keys.Control))
            {
                SelectAll();
                Viewport.Entities.Regen();
                Viewport.Refresh();
                e.Handled = true;
            }
            else if (e.KeyData == Keys.R)
            {
                // R starts a rotation only when the cursor lies over the floor. The pivot is the
                // apex dropped to floor height, and the press point is the cursor's floor point.
                var mouse = Viewport.PointToClient(Cursor.Position);
                if (!PointOnFloor(mouse, out var p0)) return;
                dragging = true;
                pressPoint = p0;
                cursorPoint = Apex.Position.With(y: floorPlane.Origin.Y);
                // Snapshots the positions that later moves rotate from.
                UpdateSelectedPositions();
                e.Handled = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void EditKeyDown(object a, KeyEventArgs b)
        {
            // SuppressKeyPress keeps Enter from being passed on to the edit control.
            if (b.KeyData == Keys.Return || b.KeyData == Keys.Enter)
            {
                b.SuppressKeyPress = true;
                b.Handled = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string FormatDisplacementScript()
        {
            // Placeholders 0 to 2 take the three spin box values and 3 to 5 the displacement
            // components.
            var format =
                @"_DisplacementLine -_Pause _Line 
0,0,0
{0:F2},{1:F2},{2:F2}
_DisplacementLine{3:F2},-{1:F2},{5:F2}
{3:F2},{4:F2},{5:F2}
_DisplacementLine-{0:F2},-{1:F2},{2:F2}
-{0:F2},-{4:F2},{2:F2}
_DisplacementLine{3:F2},{1:F2},{5:F2}
{3:F2},{4:F2},{5:F2}
";
            // Invariant culture with F2 always writes a period and two decimals; 1.5 becomes
            // "1.50".
            return string.Format(CultureInfo.InvariantCulture, format,
                amountUpDown.Value, stiffnessUpDown.Value, iterationsUpDown.Value, displacement.X, displacement.Y, displacement.Z);
        }
        #endregion
        #region Edit

        [MethodImpl(MethodImplOptions.NoInlining)]
        void DisplacementValueChanged(object a, EventArgs b)
        {
            if (isLoadingPreset) return;
            UpdateDisplacementVector();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AxisCheckChanged(object a, EventArgs b)
        {
            // Spin boxes are enabled to match their checkboxes even during preset loads, since
            // this runs before the guard.
            amountUpDown.Enabled = firstFlagBox.Checked;
            stiffnessUpDown.Enabled = lockCheckBox.Checked;
            iterationsUpDown.Enabled = optionCheckA.Checked;
            if (isLoadingPreset) return;
            UpdateDisplacementVector();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        void MirrorXClick(object a, EventArgs b)
        {
            // Negates the X displacement and mirrors the nodes across the YZ plane, so the vector
            // and the cage stay consistent. The selection is cleared first.
            displacement.X *= -1;
            ClearSelection();
            UpdateDisplacementControls();
            TransformNodes(new Mirror(Plane.YZ));
            UpdateCageAndDeform();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void MirrorZClick(object a, EventArgs b)
        {
            displacement.Z *= -1;
            ClearSelection();
            UpdateDisplacementControls();
            TransformNodes(new Mirror(Plane.XY));
            UpdateCageAndDeform();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SettingChanged(object a, EventArgs b)
        {
            if (isLoadingPreset) return;
            Deform();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void CageSettingChanged(object a, EventArgs b)
        {
            // Drops the cached cage vertices before the guard, so even preset loads invalidate
            // them.
            cageVertices = null;
            if (isLoadingPreset) return;
            Deform();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OptionChanged(object a, EventArgs b)
        {
            if (!isLoadingPreset) Deform();
        }

        #endregion
        #region Closing stuff

        [MethodImpl(MethodImplOptions.NoInlining)]
        void EditButtonAccept_Click(object a, EventArgs b)
        {
            // If a text box has focus, the first click only moves focus to the button so the box
            // commits its typed value; a second click confirms.
            if (this.FocusIsTextInput())
            {
                okButton.Focus();
                return;
            }
            GetAgent().ConfirmEdit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void CancelClick(object a, EventArgs b)
        {
            if (this.FocusIsTextInput())
            {
                cancButton.Focus();
                return;
            }
            GetAgent().CancelEdit();
        }
        #endregion
        #region Helper methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateDisplacementControls()
        {
            // Saves and restores the previous flag rather than clearing it, so calls nested inside
            // a preset load keep the guard on.
            var flag = isLoadingPreset;
            isLoadingPreset = true;
            // A component outside decimal range makes the cast throw, and a value outside a spin
            // box's Minimum..Maximum makes its Value setter throw.
            amountUpDown.Value = ((decimal)displacement.X).Normalize();
            stiffnessUpDown.Value = ((decimal)displacement.Y).Normalize();
            iterationsUpDown.Value = ((decimal)displacement.Z).Normalize();
            amountUpDown.Refresh();
            stiffnessUpDown.Refresh();
            iterationsUpDown.Refresh();
            isLoadingPreset = flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateDisplacementVector()
        {
            // Reads the controls back into the vector; unchecked axes give 0 whatever the spin box
            // holds.
            displacement.X = (double)(firstFlagBox.Checked ? amountUpDown.Value : 0);
            displacement.Y = (double)(lockCheckBox.Checked ? stiffnessUpDown.Value : 0);
            displacement.Z = (double)(optionCheckA.Checked ? iterationsUpDown.Value : 0);
            Deform();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetInsoleAlpha(int value)
        {
            // Keeps the mesh's RGB and replaces only alpha, which must be 0 to 255. The mesh is
            // also made unselectable so picks pass through it.
            Piece.Mesh.Color = FromArgb(value, Piece.Mesh.Color);
            Piece.Mesh.Selectable = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PointOnFloor(Point location, out Point3D P)
        {
            return Viewport.ScreenToPlane(location, floorPlane, out P);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetAngle(Point3D p)
        {
            // Measures the angle from +Z toward +X and maps it into [0, 2π): (1,0,0) gives π/2,
            // (0,0,-1) gives π, (-1,0,0) gives -π/2+2π = 3π/2.
            var angle = Math.Atan2(p.X, p.Z);
            if (angle < 0) angle += 2 * Math.PI;
            return angle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PointRGB[] ColorVertices(Point3D[] V, Color[] C)
        {
            // C must have at least as many entries as V. Each output vertex takes the color at the
            // same index.
            var P = new PointRGB[V.Length];
            foreach (var item in V.WithIndex())
            {
                var p = item.Item1;
                var i = item.Item2;
                P[i] = new PointRGB(p.X, p.Y, p.Z, C[i]);
            }
            return P;
        }

        /// <summary>
        /// Returns the joints of edge nodes sorted ascending by the key CreateAngleEntry pairs with
        /// each one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        List<Joint> CageJoints() => Viewport.Entities
            .OfType<Joint>()
            .Where(j => j.EntityData is EdgeNode)
            .Select(j => new Couple<Joint, EdgeNode>(j, (EdgeNode) j.EntityData))
            .Select(CreateAngleEntry)
            .OrderBy(d => d.Second)
            .Select(d => d.First.First)
            .ToList();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Select(Joint j)
        {
            // Point nodes contribute their node position; other Node types contribute the joint's
            // position. Joints whose data is not a Node are not selected. No duplicate check is
            // made, so callers test Selected first.
            if (j.EntityData is PointNode node)
            {
                j.Selected = true;
                selectedJoints.Add(j);
                var pos = node.Position;
                sampledPoints.Add(pos);
                controlPoints.Add(pos);
            }
            else if (j.EntityData is Node)
            {
                j.Selected = true;
                selectedJoints.Add(j);
                sampledPoints.Add(j.Position);
                controlPoints.Add(j.Position);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Deselect(Joint j)
        {
            j.Selected = false;
            // j must be in selectedJoints; otherwise IndexOf returns -1 and RemoveAt throws. The
            // same index is removed from all three lists to keep them aligned.
            var i = selectedJoints.IndexOf(j);
            j.Selected = false;
            selectedJoints.RemoveAt(i);
            sampledPoints.RemoveAt(i);
            controlPoints.RemoveAt(i);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SelectAll()
        {
            // Only edge and apex joints are selected; profile and other joints are skipped.
            ClearSelection();
            foreach (var item in Viewport.Entities.OfType<Joint>())
            {
                var j = item;
                if (j.EntityData is EdgeNode || j.EntityData is ApexNode)
                {
                    Select(j);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ClearSelection()
        {
            Viewport.Entities.ClearSelection();
            selectedJoints.Clear();
            sampledPoints.Clear();
            controlPoints.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void PickJointAt(Point a)
        {
            // Acts on the first joint under the cursor that carries a Node. Shift toggles it;
            // without Shift an unselected joint replaces the selection. An already selected joint
            // keeps the whole selection, so a group can then be dragged.
            var items = Viewport.GetAllItemsUnderMouseCursor(a, true);
            foreach (var item in items)
            {
                var j = item.Item as Joint;
                if (j is Joint jb && jb.EntityData is Node)
                {
                    if (Control.ModifierKeys.Has(Keys.Shift))
                    {
                        if (!jb.Selected)
                        {
                            Select(jb);
                        }
                        else
                        {
                            Deselect(jb);
                        }
                    }
                    else if (!jb.Selected)
                    {
                        ClearSelection();
                        Select(jb);
                    }
                    Viewport.Entities.Regen();
                    Viewport.Invalidate();
                    Viewport.Update();
                    return;
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DeleteSelected()
        {
            // Non-edge joints are deselected first, so apex and profile joints survive the delete
            // and only edge nodes remain in selectedJoints.
            foreach (var item in Viewport.Entities.OfType<Joint>())
            {
                if (item.Selected && !(item.EntityData is EdgeNode))
                {
                    Deselect(item);
                }
            }

            foreach (var enode in selectedJoints.Select(
                p => (EdgeNode) p.EntityData))
            {
                EdgeNodes.Remove(enode);

                // Marks each child's joint as selected so the viewport's DeleteSelected removes it
                // with its parent edge joint.
                foreach (var pnode in enode.Children)
                {
                    if (pnode.Joint != null)
                    {
                        pnode.Joint.Selected = true;
                    }
                }
            }
            Viewport.Entities.DeleteSelected();
            ClearSelection();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Anchor(Joint a, Point3D b)
        {
            if (a.EntityData is Node c)
            {
                // Point nodes take the target directly. Profile nodes only slide along the line
                // from their edge node to the apex, at the profile's height.
                if (c is PointNode node)
                {
                    node.Position = b;
                }
                else if (c is ProfileNode pn)
                {
                    var enode = pn.Parent;
                    var P = enode.Position;
                    var P2 = Apex.Position;
                    var P3 = P.cc();
                    var P4 = P2.cc();
                    P3.Y = P4.Y = pn.Height;
                    var s = new Segment3D(P3, P4);
                    // The target is projected to a segment parameter and clamped to [0.1, 0.9]; a
                    // projection at 0.95 stores 0.9. Node types other than these two are left
                    // unchanged.
                    var u = s.ClosestPointTo(b);
                    u = Utils.Clamp(u, 0.1, 0.9);
                    pn.Along = u;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void BindToJoint(Node a, Joint b)
        {
            // Links both ways, so the joint's EntityData and the node's Joint refer to each other.
            b.EntityData = a;
            a.Joint = b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Joint AddJoint(Point3D position)
        {
            // A null position places the new node at the origin.
            var curvePos = new AnchorState { Anchor = position ?? new Point3D(0,0,0) };

            var jointOuter = CreateJoint(ref curvePos);
            var node = new EdgeNode(curvePos.Anchor);
            EdgeNodes.Add(node);
            BindToJoint(node, jointOuter);
            Anchor(jointOuter, curvePos.Anchor);
            jointOuter.SetColor(EdgeColor);

            var jointMid = CreateJoint(ref curvePos);
            // Children[0] and Children[1] are used, so EdgeNode must create at least two children.
            // Each child gets its own joint from the same curvePos.
            var midChild = node.Children[0];
            BindToJoint(midChild, jointMid);
            jointMid.SetColor(MidColorE);

            var jointInner = CreateJoint(ref curvePos);
            var innerChild = node.Children[1];
            BindToJoint(innerChild, jointInner);
            jointInner.SetColor(MidColorA);

            // All three joints reach the viewport only after binding, and the outer edge joint is
            // returned.
            AddToViewport(jointOuter);
            AddToViewport(jointMid);
            AddToViewport(jointInner);
            return jointOuter;
        }
        #endregion
    }
}
