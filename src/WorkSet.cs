/*
 * Groups a foot and an insole work piece under one viewport block, along with per-workset settings
 * and two auxiliary materials. The constructor takes an id from the form, registers a Block under
 * that id, puts both pieces' block references inside it and adds a single reference to the
 * viewport. As a result, the pair is placed through Bref. Each material setter registers the new
 * material under a fixed viewport name and then disposes the material it replaces.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System.Runtime.CompilerServices;
using Entity = devDept.Eyeshot.Entities.Entity;
using QuaviRio.Utility;
using QuaviRio.Data;
using QuaviRio.Utility.Data;

namespace QuaviRio
{
    public class WorkSet
    {
        public readonly WorkPiece Foot;
        public readonly WorkPiece Insole;
        private readonly MainForm form;
        private readonly MyViewportLayout viewport;
        private Material insoleAuxMaterial;

        public Material InsoleAuxMaterial
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => insoleAuxMaterial;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {

                // Null is replaced with cc of the viewport's default material, and the new
                // material is registered under "InsoleAuxMaterial" before the old one is disposed.
                Material newM = value ?? viewport.DefaultMaterial.cc<Material>();
                viewport.Materials["InsoleAuxMaterial"] = newM;
                insoleAuxMaterial?.Dispose();
                insoleAuxMaterial = newM;
            }
        }

        private Material footAuxMaterial;

        public Material FootAuxMaterial
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => footAuxMaterial;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {

                Material newM = value ?? viewport.DefaultMaterial.cc<Material>();
                // The foot's material is registered under the name "AuxMaterial".
                viewport.Materials["AuxMaterial"] = newM;
                footAuxMaterial?.Dispose();
                footAuxMaterial = newM;
            }
        }

        public WorksetType WorksetType;
        public string Id;
        public Block Block;
        public BlockReference Bref;
        /// <summary>
        /// IsRight decides which way NudgeInsoleTilt moves the tilt angle.
        /// </summary>
        public bool IsRight;
        public bool IsFoamBox;
        public LUnit InputUnit = LUnit.mm;
        public double TrimmingDistance;
        public string ArchiveInsole;
        public string ArchiveInsoleSuffixes;
        public double? MetatarsalLocation;
        public bool IsFlipped;
        public string ArchHeightClass;
        /// <summary>
        /// V16 makes PerformFitting run FullContact after contour fitting.
        /// </summary>
        public E_PerfectFitVersion PerfectFitVersion;
        public double ExtraArchHeight;
        /// <summary>
        /// A non-null value makes PerformFitting take the insole's Mtp5 into account for the toe
        /// level.
        /// </summary>
        public string CustomInsoleFileName;
        public InsoleAuxData AuxData;
        public double? ShoeSize;
        public InsolePreset.LengthScalingMode LengthScalingMode;
        public InsoleAuxData InsolePresetAuxData;
        public bool IsAFO;
        public bool IsInsole;
        /// <summary>
        /// When true, OnPerfectFitClick skips contour fitting.
        /// </summary>
        public bool IsDesignFromPhoto = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WorkSet(MainForm form)
        {
            this.form = form;
            viewport = form.Viewport;
            // The same Id names the block and is the target of Bref.
            Id = form.NextId();
            Block = new Block();
            viewport.Blocks.Add(Id, Block);
            Bref = new BlockReference(Id);
            Foot = new WorkPiece(this.form);
            Insole = new WorkPiece(this.form);
            // Both pieces are drawn only through this block, so they appear wherever Bref places
            // it.
            Block.Entities.Add(Foot.Bref);
            Block.Entities.Add(Insole.Bref);
            viewport.Entities.Add(Bref);
        }
    }
}
