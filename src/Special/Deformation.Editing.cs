/*
 * Builds and drives the interactive deformation editor that serves both the plain displacement
 * variant and the region-shrinkwrap variant, chosen once in the constructor from the agent type.
 * The host calls BeginEdit, then either ConfirmEdit or CancelEdit, or calls Apply to run a stored
 * preset with no interaction; every path ends in ClearWorkingState, which drops the working layer,
 * surface and cage. While the form is visible it listens to viewport mouse and key events. Drags
 * snapshot joint positions before they start, so that a right click can put the joints back and
 * redeform.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using QuaviRio.Modification;
using QuaviRio.Topology;
using QuaviRio.Utility;
using QuaviRio.Utility.Controls;
using QuaviRio.Utility.Data;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using Joint = devDept.Eyeshot.Entities.Joint;

namespace QuaviRio.Special
{
    public partial class Deformation : Form, IModifierAgent, ISpecialForm
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Deformation(Type type)
        {
            ApexColor = Color.FromArgb(255, 0, 0);
            MidColorA = Color.FromArgb(0, 192, 0);
            MidColorE = Color.FromArgb(0, 192, 255);
            EdgeColor = Color.FromArgb(0, 0, 255);
            layerName = "Compressa";

            displacement = new Vector3D(0, 0, 0);
            normalVector = new Vector3D(0, 0, 0);

            selectedJoints = new List<Joint>();
            sampledPoints = new List<Point3D>();
            controlPoints = new List<Point3D>();
            anchorJoints = new List<Joint>();
            selectedPositions = new List<Point3D>();

            mouseDownButtons = MouseButtons.Left;
            mouseUpButtons = MouseButtons.Right;

            EdgeNodes = new List<EdgeNode>();

            InitializeComponent();

            floorPlane = Plane.XZ;

            floorPlane.Translate(0, 30, 0);

            // Setting both limits to the decimal extremes means the up-down controls never clamp a
            // value, whether it is typed in or loaded from a preset.
            amountUpDown.Minimum = decimal.MinValue;
            stiffnessUpDown.Minimum = decimal.MinValue;
            iterationsUpDown.Minimum = decimal.MinValue;

            amountUpDown.Maximum = decimal.MaxValue;
            stiffnessUpDown.Maximum = decimal.MaxValue;
            iterationsUpDown.Maximum = decimal.MaxValue;

            displacement = new Vector3D(0, 0, 0);

            HostForm = MainForm.Instance;
            Viewport = HostForm.Viewport;

            EnsureLayer();
            InitApexNode();

            agentType = type;
            // Only these two agent types are accepted; any other type throws, so variant is always
            // Displacement or Shrinkwrap after construction.
            if (!new Dictionary<Type, Variants>
                {
                    { typeof(Deformation), Variants.Displacement },
                    { typeof(RegionShrinkwrap), Variants.Shrinkwrap }
                }.TryGetValue(type, out variant))
            {
                throw new ArgumentOutOfRangeException("Unrecognized deformation type");
            }

            presetPicker.FilePickedFromMenu += OnPresetFilePicked;
            PresetsFolder = ModifierAgents.GetAgentPresetsFolder(agentType);
            Text = ModifierAgents.GetDisplayName(agentType);
            Directory.CreateDirectory(PresetsFolder);
            presetPicker.RootDirectory = PresetsFolder;

            // The displacement controls appear only for the plain variant and the left panel only
            // for shrinkwrap, so each variant shows just its own controls.
            displacementGroup.Visible = (variant == Variants.Displacement);
            displacementPanel.Visible = (variant == Variants.Displacement);
            leftPanel.Visible = (variant == Variants.Shrinkwrap);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPresetFilePicked(object sender, CascadingFilePicker.FileItemEventArgs e)
        {
            LoadPresetFromFile(presetPicker.SelectedFile);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // Subscribing and unsubscribing are paired with visibility, so while the form is
            // hidden the viewport handlers are not attached and clicks reach the host's other
            // verbs.
            if (!this.Visible)
            {
                HostForm.NoVerb();
                Viewport.MouseDown -= vp_MouseDown;
                Viewport.MouseMove -= vp_MouseMove;
                Viewport.MouseUp -= vp_MouseUp;
                Viewport.MouseWheel -= vp_MouseWheel;
                Viewport.KeyDown -= vp_KeyDown;
            }
            else
            {
                // Setting Deform as the top verb is what the mouse handlers check first; without
                // it they return at once.
                HostForm.InitVerb(Verb.Deform, null);
                Viewport.MouseDown += vp_MouseDown;
                Viewport.MouseMove += vp_MouseMove;
                Viewport.MouseUp += vp_MouseUp;
                Viewport.MouseWheel += vp_MouseWheel;
                Viewport.KeyDown += vp_KeyDown;
            }

            Viewport.Entities.Regen();
            Viewport.Refresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitApexNode()
        {
            // This fallback is used when there is no foot or no Mtp1 point; it ends at (0, 30, 0)
            // after the two adjustments below.
            var pos = new Point3D(0, 0, 20);

            if (HostForm.foot?[RefPoint.Mtp1] != null)
            {
                // This takes the midpoint of Mtp1 and Mtp5: for example (10,0,40) and (30,0,60)
                // give (20,0,50), which becomes (20,30,30) after Y is set and Z is reduced.
                pos = (HostForm.foot[RefPoint.Mtp1] + HostForm.foot[RefPoint.Mtp5]) / 2;
            }

            // The apex always sits at height 30, the same height as the floor plane that the
            // constructor moved up by 30, and 20 units back from the start point.
            pos.Y = 30;
            pos.Z -= 20;

            Apex = new Joint(pos, 1.5, 1);
            Apex.SetColor(ApexColor);
            ApexNode = new ApexNode(pos);
            Connect ( ApexNode, Apex );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpecialInit()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpecialStart()
        {
            Viewport.Entities.Regen();
            Viewport.Invalidate();
            Viewport.Update();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SpecialStop(bool apply)
        {            
            // When applying, the piece's triangles are replaced with those of the mesh copy taken
            // in Apply.
            if (apply)
            {
                Piece.Mesh.Triangles = OriginalMesh.Triangles;
            }
            HostForm.NoVerb();
            Viewport.Entities.SetCurrent(null, true);
            // Removing the working layer by name removes it together with the cage entities it
            // holds.
            Viewport.Layers.Remove(layerName);
        }

        ModifierFlags IModifierAgent.Flags
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return ModifierFlags.None; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IModifierAgent GetAgent()
        {
            return this;
        }

        public string DisplayName
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return defaultTitle; }
        }

        public string SerializedName
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return serializedNameValue; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private RswModifierData GetShrinkwrapData()
        {
            Utils.Assert(variant == Variants.Shrinkwrap);

            // The shrinkwrap data is created lazily and saved back to the callback, so later calls
            // get the same instance.
            var data = (RswModifierData)callback.ModifierData;
            if (data == null)
            {
                callback.ModifierData = data = new RswModifierData();
            }

            return data;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetShrinkwrapData(RswModifierData value)
        {
            Utils.Assert(variant == Variants.Shrinkwrap);

            callback.ModifierData = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IModifierAgent.BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece,
            string serializedParams)
        {
            // The edit inputs are bundled into one state object so that Initialize and
            // ShowAndRefresh can run as parameterless delegates on the form's thread.
            var state = new BeginEditState();
            state.Owner = this;
            state.Callback = modifier;
            state.Workpiece = piece;
            state.HostForm = mf;
            state.PresetString = serializedParams;

            this.InvokeAsRequired(new Action(state.Initialize));

            // Deformation runs after Initialize has set the piece, callback and preset, and before
            // the form is shown, so the first view already shows the deformed result.
            UpdateCageAndDeform();

            this.InvokeAsRequired(new Action(state.ShowAndRefresh));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IModifierAgent.ConfirmEdit()
        {
            // The parameters are serialized before the working state is cleared and the form
            // hidden; the same string is then passed to the callback as the confirmed edit.
            string serializedParams = SavePresetString();
            // An empty preset text box leaves the callback's current description in place.
            if (presetPicker.TextBoxText != "")
            {
                callback.Description = presetPicker.TextBoxText;
            }

            ClearWorkingState();

            HostForm.NoVerb();

            this.Hide();
            callback.ConfirmedEdit(serializedParams);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IModifierAgent.CancelEdit()
        {
            ClearWorkingState();

            HostForm.NoVerb();

            // For shrinkwrap, cancelling puts the data held in rswData back on the callback and
            // puts the saved weight values and target weight back on Pfd.
            if (variant == Variants.Shrinkwrap)
            {
                SetShrinkwrapData(rswData);
                HostForm.Pfd.RswMetaWeights = displacementValues;
                HostForm.Pfd.RswTargetWeight = displacementScale;
            }

            this.Hide();
            callback.CanceledEdit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        System.Threading.Tasks.Task IModifierAgent.Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece,
            string serializedParams)
        {
            // Apply sets up the same fields that an interactive edit uses, then loads the preset,
            // deforms once and clears up, all without showing the form.
            this.HostForm = mf;
            this.Viewport = mf.Viewport;
            this.Piece = piece;
            // OriginalMesh is a copy of the mesh taken before any deformation, and SpecialStop
            // uses its triangles when applying.
            this.OriginalMesh = Piece.Mesh.cc();
            this.callback = modifier;
            this.topology = null;

            EnsureLayer();

            // The working layer is hidden, so the cage is not visible during a non-interactive
            // apply.
            layer.Visible = false;
            // The apex joint is added only when it is missing, so repeated Apply calls do not add
            // it to the viewport twice.
            if (!Viewport.Entities.Contains(Apex))
            {
                AddToViewport ( Apex );
            }

            LoadPresetString(serializedParams);

            UpdateCageAndDeform();

            ClearWorkingState();

            // The work is done synchronously, so an already completed task is returned.
            return Task.FromResult(0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearWorkingState()
        {
            Viewport.Layers.Remove(layer);

            // Clearing Surf and cageVertices means the next edit has to rebuild them through
            // UpdateCageAndDeform.
            Surf = null;
            cageVertices = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetToDefaults()
        {
            ResetCage();
            ResetEdgeNodes();

            displacement.Zero();
            UpdateDisplacementControls();

            enabledCheck.Checked = false;
            firstFlagBox.Checked = true;
            lockCheckBox.Checked = true;
            optionCheckA.Checked = true;

            // The start position is worked out the same way as in InitApexNode: the Mtp1/Mtp5
            // midpoint or (0,0,20), then Y set to 30 and Z reduced by 20.
            Point3D start;

            if (HostForm.foot?[RefPoint.Mtp1] != null)
            {
                start = (HostForm.foot[RefPoint.Mtp1] + HostForm.foot[RefPoint.Mtp5]) / 2;
            }
            else
            {
                start = new Point3D(0, 0, 20);
            }

            start.Y = 30;
            start.Z -= 20;

            MoveApexTo(Apex, start);

            firstModeRadio.Checked = false;
            apexRadioButton.Checked = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling on UserClosing or None keeps the form alive instead of disposing it; only
            // a user close also cancels the edit.
            if (e.CloseReason == CloseReason.UserClosing || e.CloseReason == CloseReason.None)
            {
                e.Cancel = true;
            }

            if (e.CloseReason == CloseReason.UserClosing)
            {
                GetAgent().CancelEdit();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSourcePositions()
        {
            // sampledPoints is rebuilt index for index from selectedJoints, so sampledPoints[i] is
            // the position of selectedJoints[i] when the snapshot was taken; a right-click cancel
            // relies on that pairing.
            sampledPoints.Clear();

            for (int i = 0; i < selectedJoints.Count; ++i)
            {
                var loop = selectedJoints[i];

                sampledPoints.Add(loop.Position);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSelectedPositions()
        {
            // The anchor list is the cage joints plus the apex, and selectedPositions is kept
            // index-aligned with it so a cancel can restore each joint.
            anchorJoints = this.GetCageJoints();
            anchorJoints.Add(Apex);
            selectedPositions.Clear();

            for (int i = 0; i < anchorJoints.Count; ++i)
            {
                var loop = anchorJoints[i];

                selectedPositions.Add(loop.Position);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void vp_MouseDown(object sender, MouseEventArgs e)
        {
            // Events are ignored unless Deform is the top verb, so other tools can use the same
            // viewport without interference.
            if (HostForm.TopVerb != Verb.Deform)
            {
                return;
            }

            // mouseDownButtons is the left button and starts a stiffness pick, a handle drag or a
            // joint drag; mouseUpButtons is the right button and restores the snapshot of
            // whichever drag is active.
            if (e.Button == mouseDownButtons)
            {
                // While pueqBYIaGn is set, a left press does nothing; the flag is cleared by a
                // left release or by a right click.
                if (pueqBYIaGn)
                {
                    return;
                }

                // You have to click Alt, so Region Stiffness with Left Mouse button would work

                if (Control.ModifierKeys == Keys.Alt)
                {
                    Viewport.Entities.ClearSelection();

                    Point3D floorPoint;
                    if (PointOnFloor(e.Location, out floorPoint))
                    {
                        UpdateRegionStiffnessFromPoint(floorPoint);

                        UpdateCageAndDeform();
                        return;
                    }
                }
                else
                {
                    // Moving middle lines

                    var entitiesUnderMouse = Viewport.GetAllItemsUnderMouseCursor(e.Location, true);

                    var selectedLines = new List<Line>();

                    foreach (var item in entitiesUnderMouse)
                    {
                        var line = item.Item as Line;
                        if (line != null)
                        {
                            selectedLines.Add(line);
                        }
                    }

                    // A hit on one or two lines starts a handle drag; hits on more than two lines
                    // fall through to joint selection.
                    if (selectedLines.Count > 0 && selectedLines.Count <= 2)
                    {
                        Point3D linePoint;
                        if (!PointOnFloor(e.Location, out linePoint))
                        {
                            return;
                        }

                        pressPoint = linePoint;

                        foreach (var line in selectedLines)
                        {
                            line.Selected = true;
                        }

                        // Anchor positions are snapshotted before the drag begins, so a right
                        // click during the drag can restore them.
                        UpdateSelectedPositions();
                        isDraggingHandles = true;

                        // The start points of the first and third cage edges are copied so that
                        // later moves can be measured against where they began.
                        handleStartA = cageEdge1.StartPoint.cc();
                        handleStartB = cageEdge3.StartPoint.cc();

                        Viewport.Entities.Regen();
                        Viewport.Refresh();
                        return;
                    }

                    // Zoom is turned off so the wheel cannot zoom the view during a joint drag;
                    // the left release turns it back on.
                    Viewport.Zoom.Enabled = false;
                    // Clearing this flag means a release copies no buffered control points into
                    // the sampled positions unless something sets the flag again during the drag.
                    applyBufferedPositions = false;
                    SelectJointsAt(e.Location);

                    UpdateSourcePositions();

                    Point3D pressedPoint;
                    if (PointOnFloor(e.Location, out pressedPoint))
                    {
                        pressPoint = pressedPoint;
                        isDraggingFloor = true;
                        return;
                    }
                }
            }
            else if (e.Button == mouseUpButtons)
            {
                if (pueqBYIaGn)
                {
                    pueqBYIaGn = false;

                    // The anchor joints are moved back to the positions snapshotted when the
                    // operation began, and then the cage is rebuilt and deformed from them.
                    foreach (var el in anchorJoints.WithIndex())
                    {
                        Joint joint = el.Item1;
                        int index = el.Item2;

                        MoveApexTo(joint, selectedPositions[index]);
                    }

                    anchorJoints.Clear();
                    UpdateSourcePositions();

                    UpdateCageAndDeform();
                }
                else if (isDraggingHandles)
                {
                    isDraggingHandles = false;
                    cageEdge1.Selected = false;
                    cageEdge2.Selected = false;
                    cageEdge3.Selected = false;
                    bottomGuideLine.Selected = false;

                    foreach (var el in anchorJoints.WithIndex())
                    {
                        Joint b = el.Item1;
                        int index = el.Item2;

                        MoveApexTo(b, selectedPositions[index]);
                    }

                    anchorJoints.Clear();
                    UpdateSourcePositions();

                    UpdateCageAndDeform();
                }
                else if (isDraggingFloor)
                {
                    isDraggingFloor = false;

                    // The selected joints are moved back to the positions snapshotted at the
                    // press, and then the mesh is deformed again.
                    foreach (var el in selectedJoints.WithIndex())
                    {
                        Joint b = el.Item1;
                        int index = el.Item2;

                        MoveApexTo(b, sampledPoints[index]);
                    }

                    UpdateCageAndDeform();
                }
                else
                {
                    // With no drag active, a right click sets a plane through the apex that faces
                    // the camera, and dragPoint gets the clicked point projected onto it.
                    dragPlane = new Plane(Apex.Position, Viewport.Camera.ViewNormal);
                    Viewport.ScreenToPlane(e.Location, dragPlane, out dragPoint);

                    // Ctrl keeps the current displacement, copying it into normalVector; without
                    // Ctrl both are zeroed and the mesh is deformed with no displacement.
                    if (Control.ModifierKeys.Has ( Keys.Control ) )
                    {
                        normalVector = displacement.cc();
                    }
                    else
                    {
                        displacement.Zero();
                        normalVector.Zero();
                        UpdateDisplacementControls();

                        Deform();
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void vp_MouseUp(object sender, MouseEventArgs e)
        {
            if (HostForm.TopVerb != Verb.Deform)
            {
                return;
            }

            // Only a left release ends a drag; a right release is ignored here because the right
            // press has already handled cancelling.
            if (e.Button == mouseDownButtons)
            {
                // Finished moving middle lines

                if (isDraggingHandles)
                {
                    // Ending a handle drag just deselects all the cage lines and drops the
                    // snapshots; the cage keeps the positions set during the drag.
                    cageEdge1.Selected = false;
                    cageEdge2.Selected = false;
                    cageEdge3.Selected = false;
                    bottomGuideLine.Selected = false;

                    anchorJoints.Clear();
                    selectedPositions.Clear();
                    isDraggingHandles = false;

                    Viewport.Entities.Regen();
                    Viewport.Refresh();
                    return;
                }

                // Finished moving middle curve

                else if (pueqBYIaGn)
                {
                    pueqBYIaGn = false;
                    UpdateSourcePositions();
                    return;
                }
                else if (isDraggingFloor)
                {
                    // When buffered positions are enabled, sampledPoints becomes a copy of
                    // controlPoints, so a later right-click cancel goes back to the buffered
                    // points.
                    if (applyBufferedPositions)
                    {
                        sampledPoints = controlPoints.ccItems();
                    }
                    else if ( !Control.ModifierKeys.Has ( Keys.Shift ) )
                    {
                        ClearJointSelection();
                        SelectJointsAt(e.Location);
                    }

                    isDraggingFloor = false;
                    Viewport.Zoom.Enabled = true;
                    // pressPoint is cleared so a later move can't use a stale anchor from this
                    // drag.
                    pressPoint = null;
                }
            }
        }
    }
}
