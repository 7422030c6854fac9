using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using QuaviRio.Properties;
using QuaviRio.Modification;
using QuaviRio.Utility;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;

namespace QuaviRio
{
    public class WorkPiece
    {
        /// <summary>
        /// Sized from the highest RefPoint value plus one, so each enum member indexes its own slot
        /// even when the values skip numbers.
        /// </summary>
        public static readonly int RefPointsLength = Enum.GetValues(typeof(RefPoint)).Cast<int>().Max() + 1;

        public MainForm main;

        public MyViewportLayout vp;

        public Mesh Mesh_;
        public Mesh Mesh
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Mesh_; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The old mesh is taken out of the block before the new one is added, so the block
                // never holds two meshes for this piece. Null clears the mesh.
                if (Mesh_ != null)
                    Block.Entities.Remove(Mesh_);
                if (value != null)
                    Block.Entities.Add(value);
                Mesh_ = value;
                // Marks the block reference for regeneration and regenerates the viewport entities
                // so the swapped mesh is drawn.
                Bref.RegenMode = regenType.RegenOnly;
                vp.Entities.Regen();
            }
        }
        public string Id;

        public devDept.Eyeshot.Block Block;

        public devDept.Eyeshot.Entities.BlockReference Bref;

        public devDept.Geometry.Point3D[] RefPoints = new devDept.Geometry.Point3D[RefPointsLength];
        [Obsolete]
        public Point3D FirstMetatarsal { [MethodImpl(MethodImplOptions.NoInlining)]get => this[RefPoint.Mtp1]; [MethodImpl(MethodImplOptions.NoInlining)]set => this[RefPoint.Mtp1] = value; }
        [Obsolete]
        public Point3D FifthMetatarsal { [MethodImpl(MethodImplOptions.NoInlining)]get => this[RefPoint.Mtp5]; [MethodImpl(MethodImplOptions.NoInlining)]set => this[RefPoint.Mtp5] = value; }
        [Obsolete]
        public Point3D Heel { [MethodImpl(MethodImplOptions.NoInlining)]get => this[RefPoint.Heel]; [MethodImpl(MethodImplOptions.NoInlining)]set => this[RefPoint.Heel] = value; }
        [Obsolete]
        public Point3D Arch { [MethodImpl(MethodImplOptions.NoInlining)]get => this[RefPoint.Arch]; [MethodImpl(MethodImplOptions.NoInlining)]set => this[RefPoint.Arch] = value; }
        [Obsolete]
        public Point3D LMalleolus { [MethodImpl(MethodImplOptions.NoInlining)]get => this[RefPoint.LatMalleolus]; [MethodImpl(MethodImplOptions.NoInlining)]set => this[RefPoint.LatMalleolus] = value; }
        [Obsolete]
        public Point3D Front { [MethodImpl(MethodImplOptions.NoInlining)]get => this[RefPoint.FrontAnkle]; [MethodImpl(MethodImplOptions.NoInlining)]set => this[RefPoint.FrontAnkle] = value; }
        [Obsolete]
        public Point3D Back { [MethodImpl(MethodImplOptions.NoInlining)]get => this[RefPoint.BackAnkle]; [MethodImpl(MethodImplOptions.NoInlining)]set => this[RefPoint.BackAnkle] = value; }
        [Obsolete]
        public Point3D MMalleolus { [MethodImpl(MethodImplOptions.NoInlining)]get => this[RefPoint.MedMalleolus]; [MethodImpl(MethodImplOptions.NoInlining)]set => this[RefPoint.MedMalleolus] = value; }
        [Obsolete]
        public Point3D Calf { [MethodImpl(MethodImplOptions.NoInlining)]get => this[RefPoint.Calf]; [MethodImpl(MethodImplOptions.NoInlining)]set => this[RefPoint.Calf] = value; }

        public Point3D this[RefPoint pt] { [MethodImpl(MethodImplOptions.NoInlining)]get => RefPoints[(int)pt]; [MethodImpl(MethodImplOptions.NoInlining)]set => RefPoints[(int)pt] = value; }

        public ModifierStack ModifierStack;

        public string MaterialName;
        string OriginalMaterialName_;
        public string OriginalMaterialName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => OriginalMaterialName_;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => OriginalMaterialName_ = MaterialName = value;
        }

        public FileType LoadFileType;
        public string ImageFileName;
        public Image TextureImage;

        public TextureMappingData TextureMappingData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        TextureMappingData OriginalTextureMappingData_;
        public TextureMappingData OriginalTextureMappingData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => OriginalTextureMappingData_;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { OriginalTextureMappingData_ = value; TextureMappingData = value.cc<TextureMappingData>(); }
        }

        /// <summary>
        /// The box comes from the block reference, not from the mesh directly.
        /// </summary>
        public Point3D BoxMax
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Bref.BoxMax; }
        }
        public Point3D BoxMin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Bref.BoxMin; }
        }
        public Point3D BoxSize { [MethodImpl(MethodImplOptions.NoInlining)]get => Bref.BoxSize; }

        Transformation AppliedTransform_;
        public Transformation AppliedTransform
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => AppliedTransform_;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => AppliedTransform_ = value ?? new Identity();

        }
        public bool Visible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Bref.Visible; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { Bref.Visible = value; Bref.RegenMode = regenType.RegenOnly; }
        }

        public bool IsDesignFromPhoto;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WorkPiece(MainForm form)
        {
            AppliedTransform_ = new Identity();
            main = form;
            vp = main.Viewport;

            // The id names both the block registered with the viewport and the reference that
            // draws it, so the two must match.
            Id = form.NextId();

            Block = new Block();
            vp.Blocks.Add(Id, Block);
            Bref = new BlockReference(Id);

        }// ctor


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TransformBy(Transformation xform, bool applyToTexture = true)
        {
            if (applyToTexture)
            {
                // New transforms are composed on the left, so AppliedTransform holds every applied
                // transform in order, first on the right. With applyToTexture false, the mesh and
                // reference points move but the texture placement stays where it was.
                AppliedTransform = xform * AppliedTransform;
            }

            // The mesh may be null. The reference points are still moved.
            Mesh?.TransformBy(xform);
            // Reference points that were never set stay null and are skipped, not moved.
            for (int i = 0; i < RefPoints.Length; i++)
                if (RefPoints[i] != null)
                    RefPoints[i] = xform * RefPoints[i];

            Bref.RegenMode = regenType.RegenOnly;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableDisableMaterial(bool state)
        {
            // Passing false sets the mesh's material to null. MaterialName is kept, so passing
            // true restores it.
            if (Mesh != null)
                Mesh.MaterialName = state ? MaterialName : null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateMapping()
        {
            // The flat texture mapping is placed through AppliedTransform, so it follows the moves
            // made with applyToTexture left true. Nothing happens without both a mapping and a
            // mesh.
            if (TextureMappingData != null && Mesh != null)
                Mesh.ApplyFlatTextureMapping(TextureMappingData, AppliedTransform);
        }
    }// class
}// ns
