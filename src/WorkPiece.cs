/*
 * Wraps one loaded surface mesh as a piece shown in an Eyeshot viewport, together with its named
 * reference points, material, texture mapping and modifier stack. The constructor creates a Block
 * registered in the viewport under a new id, and a BlockReference to that id; the Mesh setter
 * keeps the mesh as that block's only tracked entity. Loading replaces the mesh, TransformBy moves
 * the mesh and reference points together, and ShowInEyeshotAuto applies the material and texture
 * mapping before redrawing. Several setters only mark Bref for regeneration, so a later viewport
 * Regen is needed before the change shows.
 */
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
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace QuaviRio
{
    public class WorkPiece
    {
        /// <summary>
        /// Sized so that each RefPoint value can be used directly as an array index: if the largest
        /// enum value were 8, the array would have 9 slots. This relies on every enum value being a
        /// non-negative int.
        /// </summary>
        public static readonly int RefPointsLength = Enum.GetValues(typeof(RefPoint)).Cast<int>().Max() + 1;

        public MainForm main;

        public MyViewportLayout vp;

        public Mesh Mesh_;
        /// <summary>
        /// The setter swaps the entity inside Block, so the old mesh leaves the scene and the new
        /// one joins it. Setting null only removes the old mesh. Each set marks Bref and
        /// regenerates the viewport's entities at once.
        /// </summary>
        public Mesh Mesh
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Mesh_; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (Mesh_ != null)
                    Block.Entities.Remove(Mesh_);
                if (value != null)
                    Block.Entities.Add(value);
                Mesh_ = value;
                Bref.RegenMode = regenType.RegenOnly;
                vp.Entities.Regen();
            }
        }
        public string Id;

        public devDept.Eyeshot.Block Block;

        public devDept.Eyeshot.Entities.BlockReference Bref;

        public devDept.Geometry.Point3D[] RefPoints = new devDept.Geometry.Point3D[RefPointsLength];
        /// <summary>
        /// These named properties and the RefPointSet members all read and write the same RefPoints
        /// array through the indexer.
        /// </summary>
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

        /// <summary>
        /// Indexes RefPoints by the enum's int value; a slot stays null until a point is assigned.
        /// </summary>
        public Point3D this[RefPoint pt] { [MethodImpl(MethodImplOptions.NoInlining)]get => RefPoints[(int)pt]; [MethodImpl(MethodImplOptions.NoInlining)]set => RefPoints[(int)pt] = value; }

        public ModifierStack ModifierStack;

        public string MaterialName;
        string OriginalMaterialName_;
        /// <summary>
        /// Setting the original also resets the current MaterialName to it, and
        /// EnableDisableMaterial applies MaterialName.
        /// </summary>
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
        /// <summary>
        /// Setting the original also replaces the working TextureMappingData with
        /// value.cc&lt;TextureMappingData&gt;().
        /// </summary>
        public TextureMappingData OriginalTextureMappingData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => OriginalTextureMappingData_;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { OriginalTextureMappingData_ = value; TextureMappingData = value.cc<TextureMappingData>(); }
        }

        /// <summary>
        /// The box values come from the block reference, not directly from the mesh.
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
        /// <summary>
        /// A null value becomes Identity, so UpdateMapping always receives a transformation.
        /// </summary>
        public Transformation AppliedTransform
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => AppliedTransform_;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => AppliedTransform_ = value ?? new Identity();

        }
        /// <summary>
        /// Setting only marks Bref for regeneration; the viewport must regen before the change
        /// shows.
        /// </summary>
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
            // Start with identity so the first TransformBy composes onto a valid transform.
            AppliedTransform_ = new Identity();
            main = form;
            vp = main.Viewport;

            // The id is both the key under which Block is registered in vp.Blocks and the block
            // name that Bref refers to, so the two must match.
            Id = form.NextId();

            Block = new Block();
            vp.Blocks.Add(Id, Block);
            Bref = new BlockReference(Id);

        }// ctor

        /// <summary>
        /// Uses the form that hosts the viewport and falls back to MainForm.Instance when the
        /// viewport is not on a MainForm.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WorkPiece(MyViewportLayout viewport) : this(viewport.FindForm() as MainForm ?? MainForm.Instance)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WorkPiece() : this(MainForm.Instance)
        {
        }

        /// <summary>
        /// The file the piece was loaded from or last saved to.
        /// </summary>
        public string FileName;

        /// <summary>
        /// The scan code of a DAT scan: the file name without folder and extension.
        /// </summary>
        public string FootScanCode = "";

        /// <summary>
        /// Per-vertex distances of the last fit, written by SaveToObjFile.
        /// </summary>
        public double[] ResidualErrors;

        /// <summary>
        /// Each access builds a new wrapper over the live RefPoints array.
        /// </summary>
        public RefPointSet Points => new RefPointSet(this);

        /// <summary>
        /// The mesh's neighbourhood data: Boundary holds the vertices on open edges.
        /// </summary>
        public NeighbourNetwork NN => new NeighbourNetwork(Mesh);

        /// <summary>
        /// The fitting modifier of the stack (the perfect-fit tweak), if any.
        /// </summary>
        public Modifier FitMod => ModifierStack?.Modifiers.FirstOrDefault(m => m.AgentType == typeof(QuaviRio.Special.TweakFitForm));

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task LoadFromDATFile(string fileName)
        {
            // The file is read on a thread pool thread. The mesh is assigned only after the await,
            // and a null result throws before any field changes.
            var mesh = await Task.Run(() => Utils.LoadMeshFromVorumDatFile(fileName));
            if (mesh == null)
                throw new InvalidOperationException(SharedResources.Message_UnsupportedFileContent);
            Mesh = mesh;
            FileName = fileName;
            FootScanCode = Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>
        /// Reads a surface (STL, OBJ, DAT...) into the piece; weld merges its duplicate vertices.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task LoadSurfaceFile(string fileName, bool weld)
        {
            // The extension is lower-cased before lookup, so ".STL" and ".stl" match the same
            // entry. When several types share an extension, the first is used. An unknown
            // extension throws before any reading starts.
            var ext = Path.GetExtension(fileName).ToLower();
            var type = FileTypes.ByExtension.TryGetValue(ext, out var types) ? types.First()
                : throw new InvalidOperationException(SharedResources.Message_UnsupportedFileExtension);
            var mesh = await Task.Run(() => MainForm.LoadMeshFile(fileName, type, vp, out _, out _));
            // Welding comes before UpdateNormals, so the normals are computed on the merged
            // vertices.
            if (weld)
                mesh.Weld();
            mesh.UpdateNormals();
            Mesh = mesh;
            FileName = fileName;
        }

        /// <summary>
        /// Writes the mesh to fileName, or to the loaded file, or to a file the user picks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveToFile(string fileName = null)
        {
            // Returns false with nothing written when there is no mesh or the user cancels the
            // dialog.
            if (Mesh == null)
                return false;
            fileName ??= FileName;
            if (fileName == null)
                using (var sfd = new SaveFileDialog { Title = SharedResources.DialogTitle_SaveFile, OverwritePrompt = true })
                {
                    if (sfd.ShowDialog() != DialogResult.OK)
                        return false;
                    fileName = sfd.FileName;
                }
            ExportUtil.WriteMesh(Mesh, fileName, false);
            // FileName is updated only after WriteMesh returns, so a write that throws leaves the
            // previous name.
            FileName = fileName;
            return true;
        }

        /// <summary>
        /// Writes the mesh as OBJ; with values, each vertex line carries its value as the fourth
        /// (w) coordinate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveToObjFile(string fileName, double[] values)
        {
            ExportUtil.WriteObj(Mesh, fileName, values);
        }

        /// <summary>
        /// Replaces the modifier stack by one holding the given modifiers (nulls skipped).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetNewModifierStack(params Modifier[] modifiers)
        {
            // The old stack is dropped and the new stack is bound to this piece. The given
            // modifiers keep their order.
            ModifierStack = new ModifierStack(main, this);
            foreach (var m in modifiers.Where(m => m != null))
                ModifierStack.Modifiers.Add(m);
        }

        /// <summary>
        /// Applies the modifier stack to the current mesh again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Task SetModifiers()
        {
            // With no stack, this returns an already completed task, so callers can always await
            // the result.
            return ModifierStack?.UpdateAll() ?? Task.CompletedTask;
        }

        /// <summary>
        /// Shows the piece with its texture switched as the form's texture boxes say.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowInEyeshotAuto(bool insoleTexture, bool footTexture)
        {
            if (Mesh == null)
                return;
            Visible = true;
            // The insole flag applies only when this piece is the form's insole; every other piece
            // uses the foot flag. The material is set first, then the mapping, then one regen
            // draws both.
            EnableDisableMaterial(this == main.insole ? insoleTexture : footTexture);
            UpdateMapping();
            vp.Entities.Regen();
        }

        public class NeighbourNetwork
        {
            public readonly int[] Boundary;

            public NeighbourNetwork(Mesh mesh)
            {
                if (mesh == null)
                {
                    Boundary = new int[0];
                    return;
                }
                var topology = new QuaviRio.Topology.TopologyData(mesh, null, true);
                // A vertex index is kept when GetBoundaryOrder returns a positive value. A null
                // mesh gives an empty array instead.
                Boundary = Enumerable.Range(0, mesh.Vertices.Length).Where(i => topology.GetBoundaryOrder(i) > 0).ToArray();
            }
        }

        /// <summary>
        /// The reference points by name.
        /// </summary>
        public class RefPointSet : IEnumerable<Point3D>
        {
            private readonly WorkPiece piece;

            public RefPointSet(WorkPiece piece) { this.piece = piece; }

            /// <summary>
            /// Enumerates the piece's array at the time of the call, including null slots for unset
            /// points.
            /// </summary>
            public IEnumerator<Point3D> GetEnumerator() => ((IEnumerable<Point3D>)piece.RefPoints).GetEnumerator();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

            /// <summary>
            /// Replaces the whole array. A shorter array makes later indexer access throw for the
            /// missing RefPoint values.
            /// </summary>
            public Point3D[] Items { set => piece.RefPoints = value; }
            public Point3D Mtp1 => piece[RefPoint.Mtp1];
            public Point3D Mtp5 => piece[RefPoint.Mtp5];
            public Point3D Heel => piece[RefPoint.Heel];
            public Point3D Calf => piece[RefPoint.Calf];
            public Point3D BackAnkle => piece[RefPoint.BackAnkle];
            public Point3D FrontAnkle => piece[RefPoint.FrontAnkle];
            public Point3D LatMalleolus => piece[RefPoint.LatMalleolus];
            public Point3D MedMalleolus => piece[RefPoint.MedMalleolus];
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TransformBy(Transformation xform, bool applyToTexture = true)
        {
            if (applyToTexture)
            {
                // The new transform is multiplied on the left, so it applies after every earlier
                // one. With applyToTexture false, AppliedTransform is left unchanged, and a later
                // UpdateMapping still uses the earlier value.
                AppliedTransform = xform * AppliedTransform;
            }

            Mesh?.TransformBy(xform);
            // Unset (null) points are skipped and stay null, while set points move with the mesh.
            for (int i = 0; i < RefPoints.Length; i++)
                if (RefPoints[i] != null)
                    RefPoints[i] = xform * RefPoints[i];

            // Only marks the reference; a later Entities.Regen, as in ShowInEyeshotAuto or the
            // Mesh setter, makes the move visible.
            Bref.RegenMode = regenType.RegenOnly;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableDisableMaterial(bool state)
        {
            if (Mesh != null)
                Mesh.MaterialName = state ? MaterialName : null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateMapping()
        {
            // Does nothing until both a mapping and a mesh exist. The mapping is reapplied with
            // the accumulated AppliedTransform.
            if (TextureMappingData != null && Mesh != null)
                Mesh.ApplyFlatTextureMapping(TextureMappingData, AppliedTransform);
        }
    }// class
}// ns
