/*
 * Handles the perfect-fit command and insole tilt nudges on the main form, and runs the
 * asynchronous contour fitting that shapes the insole to the foot. OnPerfectFitClick either takes
 * a photo-design path that only prepares texture, visibility and the modifier stack, or awaits
 * PerformFitting. PerformFitting records the insole's starting vertices in Pfd on its first run
 * and restores them on later runs, then locks controls and starts a ContourFitWork on the
 * viewport. It resumes only when fittingCompletion is completed, then shows the work unit's
 * entities, may run FullContact, fills missing insole reference points from the foot, ensures a
 * modifier stack exists and unlocks controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Newtonsoft.Json;
using QuaviRio.Utility;
using QuaviRio.Data;
using QuaviRio.Modification;
using QuaviRio.Utility.Data;
using Color = System.Drawing.Color;

namespace QuaviRio;

public partial class MainForm : Form
{
    public enum DragTextureModes
    {
        None,
        Translate,
        Rotate,
        Scale,
        /// <summary>
        /// RestoreToInitial has the same underlying value as None, so the two names compare equal
        /// at run time.
        /// </summary>
        RestoreToInitial = None
    }
    #region Threading

    #region Async
    private async void OnPerfectFitClick(object sender, EventArgs e)
    {
        // Photo-based designs skip contour fitting: the texture is reinitialised, temporary
        // geometry and the foot are hidden, and the insole becomes the active violet piece.
        if (workset != null && workset.IsDesignFromPhoto)
        {
            Projection_InitTexture();
            Viewport.Layers.Empty(TempLayer.GetIndex());
            foot.Visible = false;
            TempLayer.GetLayer().Visible = false;
            foreach (var x in ToolControls())
                x.Enabled = true;

            // The stack is built only once, and addPointButton is enabled only on this path.
            if (insole.ModifierStack == null)
            {
                insole.ModifierStack = new ModifierStack(this, insole, SelectedModifiers);
                ModifiersWin.ModifierStack = insole.ModifierStack;
                ModifiersWin.Visible = ModifiersWin.RowCount > 0;
                addPointButton.Enabled = true;
            }
            insole.Mesh.Color = Color.Violet;
            SetActivePiece(insole);
            EnableDisableControls(HideMsg.PerfectFit);

            // PerfectFit is applied before Unlock, the same order PerformFitting uses once fitting
            // ends.
            EnableDisableControls(HideMsg.Unlock);
            UpdateViewport(null, false, null);
        }
        else
        {
            // Passing true makes PerformFitting set isLoaded, so it refreshes the view and applies
            // the PerfectFit control state after fitting.
            await PerformFitting(true);
        }

    }

    private async void NudgeInsoleTilt(double delta)
    {
        var (modifier, modifierIndex, prm) = FindOrCreateTiltModifier();
        // The sign depends on side and tilt direction: a right foot with a medial tilt adds delta,
        // and a left foot with a medial tilt subtracts it.
        prm.Angle += workset.IsRight ^ prm.IsLateral ? delta : -delta;
        // The angle is kept non-negative by mirroring the side instead; for a right foot, Angle 1
        // medial with delta -3 gives -2, stored as Angle 2 lateral.
        if (prm.Angle < 0)
        {
            prm.Angle = -prm.Angle;
            prm.IsLateral = !prm.IsLateral;
        }
        // The modifier keeps its parameters only as JSON, so the edited values must be written
        // back before the stack is updated from this modifier's index.
        modifier.SerializedParams = JsonConvert.SerializeObject(prm);
        await insole.ModifierStack.UpdateFrom(modifierIndex);

        if (!ModifiersWin.Visible)
            ModifiersWin.Visible = true;
    }
    #endregion
    public async Task PerformFitting(bool doAllPostSteps = true)
    {
        // Each run gets a fresh completion source, so the await below waits only for this fitting.
        fittingCompletion = new TaskCompletionSource<bool>();
        isLoaded = doAllPostSteps;
        // The first run replaces the foot mesh with ExtrudeShrinkwrapTarget's result and stores
        // the insole vertices; later runs reset the insole to those vertices, so each fit starts
        // from the same shape.
        if (Pfd == null)
        {
            foot.Mesh = ExtrudeShrinkwrapTarget(foot.Mesh);
            Pfd = new PerfectFitData
            {
                Reference_Basic = ((IEnumerable<Point3D>)insole.Mesh.Vertices).ccItems()
            };
        }
        else
        {
            insole.Mesh.Vertices = Pfd.Reference_Basic.ccItems();
        }

        // The texture is set up only when the viewport has no "insole" material yet, and the foot
        // is then made half transparent with alpha 127.
        if (!Viewport.Materials.ContainsKey("insole"))
        {
            Projection_InitTexture();
            foot.Mesh.SetColor(Color.FromArgb(127, foot.Mesh.Color));
        }
        EnableDisableControls(HideMsg.Lock);


        bool isInsole = workset.CustomInsoleFileName != null;
        int numcap = 20;
        // The heel level is 10 units above the foot's lowest Z.
        var heelLevel = foot.BoxMin.Z + 10;
        // With a custom insole the lower height wins; insole Mtp5 at Z 12 and foot Mtp1 at Z 15
        // give 12.
        var toeLevel = isInsole ? Math.Min(insole[RefPoint.Mtp5].Z, foot[RefPoint.Mtp1].Z) : foot[RefPoint.Mtp1].Z;
        var workUnit = new ContourFitWork(this, heelLevel, toeLevel, numcap);
        Viewport.StartWork(workUnit);
        await fittingCompletion.Task;

        // Old temporary entities are cleared before this run's results are added to the same
        // layer, which stays hidden here.
        Viewport.Layers.Empty(TempLayer.GetIndex());
        foot.Visible = false;
        TempLayer.GetLayer().Visible = false;
        SetActivePiece(insole);
        if (workUnit.Entities.Count > 0) Viewport.Entities.AddRange(workUnit.Entities, TempLayer.GetIndex());

        Console.WriteLine("funfun completed");



        if (workset.PerfectFitVersion == E_PerfectFitVersion.V16)
            await FullContact();


        // Reference points are copied only when the insole lacks a heel and the foot has one, and
        // all four are copied together.
        if (this.insole[RefPoint.Heel] == null && this.foot[RefPoint.Heel] != null)
        {
            this.insole[RefPoint.Heel] = this.foot[RefPoint.Heel];
            this.insole[RefPoint.Mtp1] = this.foot[RefPoint.Mtp1];
            this.insole[RefPoint.Mtp5] = this.foot[RefPoint.Mtp5];
            this.insole[RefPoint.Arch] = this.foot[RefPoint.Arch];
        }


        if (insole.ModifierStack == null)
        {
            insole.ModifierStack = new ModifierStack(this, insole, SelectedModifiers);
            ModifiersWin.ModifierStack = insole.ModifierStack;
            ModifiersWin.Visible = ModifiersWin.RowCount > 0;
        }

        // The view update and PerfectFit state depend on doAllPostSteps, but Unlock always runs so
        // controls are never left locked.
        if (isLoaded)
        {
            UpdateViewport(viewType.Left, true, false);
            EnableDisableControls(HideMsg.PerfectFit);
        }

        EnableDisableControls(HideMsg.Unlock);
    }
    #endregion
}
