/*
 * Routes viewport mouse input and the form's verb, view and foot controls in MainForm. In the Game
 * verb, move, up and wheel events go to specialForm. In ViewCalc, a left drag measures from
 * clickedPoint to the mesh point under the cursor and shows it as two MyDim dimensions. Verbs live
 * on undoStack as pairs of a verb and an optional deinitializer: InitVerb pushes a pair,
 * DeInitVerb pops one and runs its deinitializer, and NoVerb unwinds them all. Floating controls
 * are dragged inside canvasPanel through draggedControl and dragStartPoint2, and the foot mesh
 * normals can be recomputed and oriented from the heel point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Translators;

using QuaviRio.Utility.Data;
using QuaviRio.Modification;
using Newtonsoft.Json;
using QuaviRio.Special;

using static QuaviRio.Utility.Extensions;    
using QuaviRio.Topology;
namespace QuaviRio
{
    public partial class MainForm : Form
    {
        #region Eyeshot Events to Help forward messages to Special Form

        void ViewportMouseMove(object _, MouseEventArgs e)
        {
            // Note: other controls over this control steal the focus of the app,
            // that's why we need to always steal it back.
            if (e.Button != MouseButtons.None)
                Viewport.Focus();

            // Game mode returns at once, so neither measuring nor texture dragging runs while
            // events go to specialForm.
            if (TopVerb == Verb.Game)
            {
                specialForm?.vp_MouseMove(_, e);
                return;
            }

            // Measuring runs only while the left button is held and a start point is already
            // stored in clickedPoint.
            if (TopVerb == Verb.ViewCalc
                && e.Button == MouseButtons.Left
                && clickedPoint != null)
            {
                MakeRootCurrent();

                var hitCount = 0;
                var hit = Viewport.GetItemUnderMouseCursor(e.Location, true);
                MyDim newDim = null, textDim = null;
                // Drills down through nested block references. Each hit BlockReference is made
                // current and regenerated so the next pick sees its contents. The loop stops at
                // the first hit that is null or not a block reference.
                while (hit?.Item is BlockReference blockref)
                {
                    hitCount++;
                    Viewport.Entities.SetCurrent(blockref, regenBlockRef: false);
                    Viewport.Entities.Regen(); // needs to update the times that GetItemUnderMouseCursor takes
                    hit = Viewport.GetItemUnderMouseCursor(e.Location, true);
                }
                // A dimension is built only when the innermost hit is a Mesh and PointOnEntity
                // finds a point on it. Otherwise newDim stays null and nothing is added below.
                if(hit?.Item is Mesh mesh &&
                    PointOnEntity(mesh, e.Location, out var point) is var found && found
                    )
                {   
                    dimEndPoint = point;
                    if (!(point is null) && point.IsValid())
                    {
                        var p1 = clickedPoint;
                        var p2  = dimEndPoint;
                        var midP = (p1 + p2) / 2;
                        // The dimension axis runs from the start point to the end point. horizont
                        // is perpendicular to both that axis and the camera view normal, and
                        // horizontalNormal completes the frame, so both planes are built from what
                        // the camera currently sees.
                        var normal = new Vector3D(clickedPoint, dimEndPoint).NormalizedOrZero();
                        var horizont = Vector3D.Cross(Viewport.Camera.ViewNormal, normal).NormalizedOrZero();
                        var horizontalNormal = Vector3D.Cross(normal, horizont);
                        var offset = horizontalNormal * 0;
                        var textDimSize = 4;
                        // textDim carries the measured number; its plane uses the measurement axis
                        // and horizont.
                        textDim = new MyDim(new Plane(p1 + offset, normal, horizont),  p1 + offset, p2 + offset, midP + offset, textDimSize);
                        textDim.Selectable = false;
                        textDim.Precision = 0;
                        textDim.ExtLineExt = 0;
                        textDim.ExtLineOffset = 0;
                        // Arrows go outside when the distance is shorter than text length times
                        // text size. For example, text "123" with size 4 gives a threshold of 12,
                        // so a distance of 10 chooses Outside and 15 chooses Inside.
                        var textDimPositionType = p1.DistanceTo(p2) < textDim.TextString.Length * textDimSize ? elementPositionType.Outside : elementPositionType.Inside;
                        // newDim draws the dimension lines with its text blanked, in the plane
                        // spanned by the axis and horizontalNormal. It uses the same arrow
                        // placement as textDim.
                        newDim = new MyDim(new Plane(p1 + offset, normal, horizontalNormal ),  p1, p2, midP + offset, textDimSize);
                        newDim.Selectable = false;
                        newDim.TextOverride = "";
                        newDim.ExtLineExt = 0;
                        newDim.ExtLineOffset = 0;
                        textDim.ArrowsLocation = textDimPositionType;
                        newDim.ArrowsLocation = textDimPositionType;
                        
                    }
                }
                
                // Returns to the root before adding the dimensions, so they are not placed inside
                // a block that was made current while drilling.
                MakeRootCurrent();
                if (!(newDim is null))
                {
                    SetPrimaryDimension(newDim);
                    SetSecondaryDimension(textDim);
                }

                // Regenerates and refreshes on every mouse move while measuring.
                Viewport.Entities.Regen();
                Viewport.Refresh();
            }

            // not the else branch
            if(DragTextureMode != DragTextureModes.None)
            {
                DragTexture(e, false);
            }
        }

        /// <summary>
        /// Releasing the left button in ViewCalc pops the top verb and runs its deinitializer,
        /// which ends the measurement. The texture drag is then told, with true, that the drag has
        /// finished.
        /// </summary>
        void ViewportMouseUp(object _, MouseEventArgs e)
        {
            if (TopVerb == Verb.Game)
            {
                specialForm?.vp_MouseUp(_, e);
                return;
            }

            if (TopVerb == Verb.ViewCalc
                && e.Button == MouseButtons.Left)
            {
                DeInitVerb();
                return;
            }

            // not the else branch
            if (DragTextureMode != DragTextureModes.None)
            {
                DragTexture(e, true);
            }
        }

        private void ViewportMouseWheel(object _, MouseEventArgs e)
        {
            if (TopVerb == Verb.Game)
            {
                specialForm?.vp_MouseWheel(_, e);
                return;
            }
        }

        /// <summary>
        /// Only a left press on a Control starts a drag. It stores the control and the grab point
        /// in that control's own coordinates.
        /// </summary>
        void BeginControlDrag(object sender, MouseEventArgs e)
        {
            if (!(sender is Control controlAsPanel))
                return;

            if (e.Button != MouseButtons.Left)
                return;

            draggedControl = controlAsPanel;
            dragStartPoint2 = e.Location;
        }

        void ContinueControlDrag(object sender, MouseEventArgs e)
        {
            // Moves only the control the drag started on; events from any other sender are
            // ignored.
            var control_to_move = draggedControl;
            if (sender != control_to_move)
                return;

            int x, y;
            // Keeps the grab point under the cursor, since e is relative to the control. For
            // example, Left 100, grabbed at X 20 and now e.X 35 gives x = 115.
            x = e.X + control_to_move.Left - dragStartPoint2.X;
            y = e.Y + control_to_move.Top - dragStartPoint2.Y;
            // Both coordinates are passed the bounds 6 and the panel size minus 6 minus the
            // control size, keeping a 6-pixel margin inside canvasPanel.
            control_to_move.Left = Utility.Utils.Clamp(x, 6, canvasPanel.Width - 6 - control_to_move.Width);
            control_to_move.Top = Utility.Utils.Clamp(y, 6, canvasPanel.Height - 6 - control_to_move.Height);
            // Invalidate followed by Update repaints the viewport and the control at once, so the
            // control does not leave trails while moving.
            Viewport.Invalidate();
            Viewport.Update();
            control_to_move.Invalidate();
            control_to_move.Update();
        }

        void EndControlDrag(object sender, MouseEventArgs e)
        {
            draggedControl = null;
        }
        #endregion

        #region Verbs

        #region Make Mirror
        public void UpdateMirrorCheckBoxState()
        {
            if (ActivePieceIsInsole && insole.ModifierStack != null)
            {
                // The box shows checked only when the insole's stack holds a MirrorModifier and
                // that modifier is enabled. In every other case it is unchecked.
                var worrySlider = insole.ModifierStack.Modifiers.FirstOrDefault(x => x.AgentType == typeof(MirrorModifier));
                mirrorCheckBox.Checked = worrySlider != null && worrySlider.Enabled;
                return;
            }
            mirrorCheckBox.Checked = false;
        }

        void SetMirrorCheckedSilently(bool isChecked)
        {
            // Detaching the handler stops this programmatic change from running
            // MirrorCheckBox_CheckedChanged. The handler is re-attached afterwards.
            mirrorCheckBox.CheckedChanged -= MirrorCheckBox_CheckedChanged;
            mirrorCheckBox.Checked = isChecked;
            mirrorCheckBox.CheckedChanged += MirrorCheckBox_CheckedChanged;
        }
        #endregion

        void OnPointSelectChanged(object _, EventArgs __)
        {
            // When checked, this sets the reference point info and pushes WorkOperations with
            // ClearDots as its deinitializer. When unchecked, it clears the info text and unwinds
            // every verb. Triangle pick mode is turned off either way.
            PointToSelect = RefPoint.Mtp1;
            if (mirrorCheckBox2.Checked)
            {
                SetReferencePointInfo(PointToSelect);
                InitVerb(Verb.WorkOperations, ClearDots);
            }
            else
            {
                Viewport.info_text.Clear();
                NoVerb();
            }
            UpdateViewport();
            footTrianglePickMode = false;
        }

        #region Scale
        void OnFootMeshToggled(object sender, EventArgs __)
        {
            // Unchecking unwinds all verbs. Checking wraps the foot mesh in a MyMesh and pushes
            // Scale with RemoveUnusedTriangles as its deinitializer. It then switches the viewport
            // to visible pick selection.
            if (!footMeshCheckBox.Checked)
            {
                NoVerb();
                return;
            }

            foot.Mesh = new MyMesh(Viewport, foot.Mesh);
            Viewport.Entities.Regen();
            InitVerb(Verb.Scale, RemoveUnusedTriangles);
            Viewport.ActionMode = actionType.SelectVisibleByPick;
            footTrianglePickMode = true;
        }
        #endregion

        void annotate_CheckedChanged(object _, EventArgs __)
        {

        }

        void OnEnterTextClicked(object sender, EventArgs __)
        {
            var form = new InputBoxForm(
                "Enter Name for New Anchor Point",
                "Polygon points are added one by one and the polygon is created once you enter an `empty` name.",
                ""
                );
            form.isText = true;
            // Only OK stores the entered text and pushes AddAnchorPoint with no deinitializer;
            // cancelling changes nothing.
            if (form.ShowDialog() == DialogResult.OK)
            {
                engravingText = form.GetEnteredValue();
                InitVerb(Verb.AddAnchorPoint, null);
            }
        }

        void OnUploadClick(object _, EventArgs __)
        {
            UploadInsole();
        }

        void OnExportInsolePresetClick(object _, EventArgs __)
        {
            ExportInsolePreset();
        }

        void OnExportClick(object _, EventArgs __)
        {
            // The flag passed to ExportFile is false here and true in OnExportPositiveClick.
            ExportFile(false);
        }

        void OnExportPositiveClick(object _, EventArgs __)
        {
            ExportFile(true);
        }

        void OnShowExportMenuClick(object _, EventArgs __)
        {
            ShowExportMenu();
        }

        void OnTopViewClick(object _, EventArgs __)
        {
            // Each view button passes true with its view type, then gives focus back to the
            // viewport.
            UpdateViewport(viewType.Top, true);
            Viewport.Focus();
        }

        void OnFrontViewClick(object _, EventArgs __)
        {
            UpdateViewport(viewType.Front, true);
            Viewport.Focus();
        }

        void OnLeftViewClick(object _, EventArgs __)
        {
            UpdateViewport(viewType.Left, true);
            Viewport.Focus();
        }

        void OnRightViewClick(object _, EventArgs __)
        {
            UpdateViewport(viewType.Right, true);
            Viewport.Focus();
        }

        void OnBottomViewClick(object _, EventArgs __)
        {
            UpdateViewport(viewType.Bottom, true);
            Viewport.Focus();
        }

        void OnRearViewClick(object _, EventArgs __)
        {
            UpdateViewport(viewType.Rear, true);
            Viewport.Focus();
        }

        void OnPerspectiveToggled(object sender, System.EventArgs e)
        {
            // An indeterminate check state leaves the projection as it was. Near and far planes
            // are recomputed after any change.
            switch(perspectiveCheckBox.CheckState)
            {
                case CheckState.Checked:
                    Viewport.Camera.ProjectionMode = projectionType.Perspective;
                    break;
                case CheckState.Unchecked:
                    Viewport.Camera.ProjectionMode = projectionType.Orthographic;
                    break;
            }

            Viewport.AdjustNearAndFarPlanes();

            UpdateViewport();
        }

        void OnAnimateCameraToggled(object sender, EventArgs e)
        {
            Viewport.AnimateCamera = animateCheckBox.Checked;
        }

        private void OnInsoleTextureChanged(object sender, EventArgs e)
        {
            // A disabled checkbox causes no viewport update.
            if (InsoleTextureCheckBox.Enabled == false)
                return;
            UpdateViewport();
        }

        private void FootTextureCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (FootTextureCheckBox.Enabled == false)
                return;
            UpdateViewport();
        }
        private void MoveFootUp(object sender, EventArgs e)
        {
            // Foot moves are scaled by lastZoom: Z for up and down, X for left and right.
            // Rotations turn by rotateStep about Y.
            foot.TransformBy(new Translation(Vector3D.AxisZ * lastZoom), true);
            UpdateViewport();
        }

        private void MoveFootLeft(object sender, EventArgs e)
        {
            foot.TransformBy(new Translation(Vector3D.AxisX * -lastZoom), true);
            UpdateViewport();
        }

        private void MoveFootDown(object sender, EventArgs e)
        {
            foot.TransformBy(new Translation(Vector3D.AxisZ * -lastZoom), true);
            UpdateViewport();
        }

        private void MoveFootRight(object sender, EventArgs e)
        {
            foot.TransformBy(new Translation(Vector3D.AxisX * lastZoom), true);
            UpdateViewport();
        }

        private void RotateFootPositive(object sender, EventArgs e)
        {
            foot.TransformBy(new Rotation(rotateStep, Vector3D.AxisY), true);
            UpdateViewport();
        }

        private void RotateFootNegative(object sender, EventArgs e)
        {
            foot.TransformBy(new Rotation(-rotateStep, Vector3D.AxisY), true);
            UpdateViewport();
        }

        // stack index
        (Modifier arch, int si, TiltParams archParams) FindOrCreateTiltModifier()
        {
            var stack = insole.ModifierStack.Modifiers;
            TiltParams archParams = null;
            Modifier arch = null;
            int i = 0;
            for (; i < stack.Count; i++)
            {
                arch = stack[i];
                if (arch.AgentType == typeof(Twist) &&
                   !string.IsNullOrEmpty(arch.SerializedParams)
                   )
                {
                    archParams = JsonConvert.DeserializeObject<TiltParams>(arch.SerializedParams);
                    if (archParams.Variant == MirrorVariant.Arch)
                        break;
                }
            }

            // Reaching the end means no Arch match was found, so any params parsed from a non-Arch
            // Twist are replaced.
            if (i == stack.Count)
            {
                archParams = new TiltParams { };
                arch = new Modifier(insole.ModifierStack, typeof(Twist), "");
                stack.Add(arch);
            }

            return (arch, i, archParams);
        }

        #region Nudge arch/tilt height
        void NudgeInsoleNegative(object _, EventArgs __)
        {
            // Both nudges pass deltaAnglePhi to NudgeInsoleTilt, negated for the negative
            // direction.
            NudgeInsoleTilt(-deltaAnglePhi);
        }

        void NudgeInsolePositive(object _, EventArgs __)
        {
            NudgeInsoleTilt(deltaAnglePhi);
        }
        #endregion
        #endregion



        #region Works New Design
        /// <summary>
        /// Use this method to initialize verbs.
        /// 
        /// The deinitializer action will be called upon DeInitVerb
        /// </summary>
        public void InitVerb(Verb verb, Action deinitializer = null)
        {
            // The cursor is refreshed after every push or pop so it always follows the current
            // verb.
            undoStack.Push((verb, deinitializer));
            UpdateCursor();
        }

        public void DeInitVerb()
        {
            // Pops one verb and runs its deinitializer if it has one. At least one verb must be on
            // the stack; ViewportMouseUp calls this on every left release in ViewCalc.
            undoStack.Pop().Item2?.Invoke();
            UpdateCursor();
        }

        public void NoVerb()
        {
            // Returns to the root first, then pops every verb, running deinitializers from the
            // most recent to the oldest. Finally it resets the action mode and cursor.
            MakeRootCurrent();
            while (undoStack.Count > 0)
            {
                DeInitVerb();
            }
            Viewport.Entities.Regen();

            Viewport.ActionMode = actionType.None;
            Viewport.Cursor = Viewport.CursorTypes[cursorType.Default];
            
            UpdateViewport();

        }

        #endregion

        private void RecomputeFootNormals(bool brute, bool refresh)
        {
            // The brute path only calls BruteForceNormals. The other path makes the normals
            // consistent, then orients them using the heel point.
            if (brute)
                BruteForceNormals(foot.Mesh);
            else
            {
            foot.Mesh.UpdateNormals();
            foot.Mesh.FixNormals();
            foot.Mesh.UpdateNormals();
            // Without a heel point the method returns here, so ComputeEdges, Regen and the refresh
            // below do not run. The same happens when no triangle is found.
            if (foot[RefPoint.Heel] is null)
                return;
            var mul = 10d;
            // Builds a segment 20 units long along Y through the heel, 10 each side, and finds the
            // closest triangle to it.
            var dz = new Vector3D(0, 1, 0) * mul;
            var found = foot.Mesh.FindClosestTriangle(
                new Identity(),
                new Segment3D(foot[RefPoint.Heel] - dz, foot[RefPoint.Heel] + dz)
                );
            if (found.Count == 0)
                return;
            var N = found[0].TriangleIndex;

            var triangle = foot.Mesh.Triangles[N] as ITriangleSupportsNormals;
            // Reads the normal at the triangle's N1 index when the triangle supports per-vertex
            // normals, otherwise at the triangle index. A positive Y component flips all normals.
            var normalPointsAlongY = foot.Mesh.Normals[triangle?.N1 ?? N].Y > 0;

            if (normalPointsAlongY)
                foot.Mesh.FlipNormals();

            // ensure that the mesh has edges
            foot.Mesh.ComputeEdges();

            Viewport.Entities.Regen();
        }
            if (refresh)
                Viewport.Refresh();
        }
    }
}
