/*
 * Handles two main-form events: opening a model file through a reusable dialog, and toggling the
 * mirror checkbox. The open handler first clears the viewport, materials and stored texture data,
 * then builds a fresh WorkSet and picks a scale factor from the dialog's input unit. It then
 * branches on whether the dialog reports a foot or an insole. The foot path resolves a texture,
 * repairs and scales the mesh, and copies dialog options into the workset. The insole path applies
 * saved metrics, restores textures and the saved modifier stack, and re-runs that stack
 * asynchronously. The mirror handler either records a mirror modifier on the insole's stack or
 * mirrors both pieces directly.
 */
#define HidePMenu

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Eyeshot.Triangulation;
using devDept.Eyeshot.Labels;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using devDept.Graphics;

using Newtonsoft.Json;

using QuaviRio.Data;
using QuaviRio.Loader;
using QuaviRio.Modification;
using QuaviRio.Special;
using QuaviRio.Topology;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using QuaviRio.Properties;

namespace QuaviRio
{
    public partial class MainForm : Form
    {   
    #region WINFORMS_HANDLERS

      #region GBOX_S54_1
        /// <summary>
        /// Both left and right clicks open the dialog; other buttons are ignored. Because this is
        /// async void and awaits UpdateAll later, the form keeps pumping messages while the
        /// modifier stack is rebuilt.
        /// </summary>
        private async void OnOpenFileMouseDown(Object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right) {
                // The dialog is created once and reused, so its settings (such as a manually set
                // metatarsal location) persist between opens.
                if (fileOpen == null) { 
                    fileOpen = new FileOpenForm();
                }
                // A right click pre-fills the metatarsal location from the current workset unless
                // the user set it manually. A left click sets ClearOnOpen instead; a right click
                // leaves whatever value an earlier left click set.
                if (e.Button == MouseButtons.Right) {
                    if (!fileOpen.IsMetatarsalLocationManual()) {
                        if (workset?.MetatarsalLocation != null) {
                            fileOpen.SetMetatarsalLocation(workset.MetatarsalLocation.Value);
                        }
                    }
                }
                else {
                    fileOpen.ClearOnOpen = true;
                }
                // Cancelling returns before any clearing, so the current scene stays as it was.
                if (fileOpen.ShowDialog(this) != DialogResult.OK) return;

                // Close the image settings form if it's open
                if (imageSettingsForm != null) {
                    imageSettingsForm.Close();
                }
                MaterialTextureDatas.Clear();
                
                Viewport.info_text.Clear();
                Viewport.Entities.Clear();
                Viewport.Blocks.Clear();

                NoVerb();

                InitializeMaterials();
                // Pfd is re-created further down only for insole files whose aux data carries a
                // BasicInsole.
                Pfd = null;

                string fileName = fileOpen.GetFileName();
                file_info = new FileInfo(fileName);
                bool fileIsRight = fileOpen.GetFootType() == SharedConstants.FootTypeRight;

                var auxData = fileOpen.GetAuxDataOrNull();
                var old2 = fileOpen.GetMeshAndMaterials(out var materials);
                foreach (var (name, mat) in materials) Viewport.Materials.Add(name, mat);
                LUnit inputUnit = fileOpen.GetInputUnit(true);
                double scaleFactor = 1.0;
                // A concrete unit converts to millimetres. NONE treats a model whose largest
                // extent is at most 10 as metres, so 0.27 becomes 270. ANY normalises the largest
                // extent to 300, so an extent of 250 gives a factor of 1.2.
                if (inputUnit >= 0) {
                    scaleFactor = Utils.GetUnitScaleFactor(inputUnit, LUnit.mm);
                }
                else if (inputUnit == LUnit.NONE) {
                    old2.UpdateBoundingBox();
                    if (old2.BoxSize.MaximumCoordinate <= 10) {
                        scaleFactor = 1000;
                    }
                }
                else if (inputUnit == LUnit.ANY) {
                    old2.UpdateBoundingBox();
                    scaleFactor = 300 / old2.BoxSize.MaximumCoordinate;
                }

                Text = Path.GetFileName(fileName) + " - " + PublisherSpecific.ApplicationTitle_Design;
                
                // The new WorkSet replaces the previous one, and the foot and insole fields are
                // re-pointed at its pieces so all later code works on the new scene.
                workset = new WorkSet(this);
                insole = workset.Insole;
                foot = workset.Foot;
                
                workset.IsFlipped = false;
                workset.IsRight = fileIsRight;
                workset.InputUnit = inputUnit;

                checkBox_ShowRtf.Enabled = false;

                var isFoot = fileOpen.IsFoot();
                var isInsole = fileOpen.IsInsole();
                var isImage = fileOpen.IsImage();

                // Without aux data, a minimal one is built from the dialog's foot side and the
                // file kind. Its modifiers and textures are null, so the insole branch takes its
                // no-modifier paths.
                if (auxData == null) {
                    // создаём базовый InsoleAuxData
                    auxData = new InsoleAuxData {
                        Metrics = new AuxMetrics { IsRight = fileIsRight },
                        FileKind = isFoot ? FileKind.Foot : FileKind.Insole
                    };
                }

                workset.AuxData = auxData;

                SetActivePiece(isFoot ? foot : insole);
                
                if (isFoot) {
                    workset.WorksetType = WorksetType.Both;

                    FullContactSettings = fileOpen.LoadFullContactPreset();
                    old2.SetColor(Color.Green);
                    
                    string dirName = Path.GetDirectoryName(fileName);

                    var textureContext = new FootTextureContext();
                    textureContext.Owner3 = this;
                    
                    InsoleTextureCheckBox.Checked = false;

                    bool footHasFootBackground = false;
                    textureContext.IsTextureApplied = false;
                    textureContext.TextureFileName = null;
                    textureContext.MaterialName = "image";
                    textureContext.TexturePath = file_info.FullName;

                    string fileNameWithoutExt = Path.GetFileNameWithoutExtension(fileName);
                    textureContext.BasePath = Path.Combine(dirName, fileNameWithoutExt);

                    var objDir = dirName;
                    var baseName = fileNameWithoutExt;
                    var objPath = file_info.FullName;

                    // 1. Build candidate list
                    textureContext.CandidateFiles = new string[] {
                        Path.Combine(objDir, $"{baseName}.jpg"),
                        Path.Combine(objDir, $"{baseName}1.jpg"),
                        Path.Combine(objDir, $"{baseName}2.jpg"),
                        Path.Combine(objDir, Path.GetFileName(objPath))      // same filename as OBJ
                    };

                    // 3. Look for materials
                    Material originalMaterial = null;
                    // The null check short-circuits so TryGetValue never gets a null key. A found
                    // material uses stored FootTextureInfo for photo designs and otherwise applies
                    // the mesh's own material.
                    bool materialFound = old2.MaterialName != null &&
                                         Viewport.Materials.TryGetValue(old2.MaterialName, out originalMaterial);
                    textureContext.FootMaterial = originalMaterial;

                    if (materialFound) {

                        if (isImage && auxData.FootTextureInfo != null) {
                            textureContext.ApplyTextureInfo(auxData.FootTextureInfo);
                        }
                        else {
                            textureContext.ApplyFootMaterial(old2);
                        }
                    }
                    else {
                        // Material name unknown – try every candidate until one exists
                        if (textureContext.TryFindTextureFile(out var imagePath) && IsSupportedImageFile(imagePath)) {
                            textureContext.LoadTextureFromFile(imagePath);
                        }
                    }
                    // Panel visibility follows whether the foot ended up with a texture image,
                    // whichever route produced it.
                    footHasFootBackground = foot.TextureImage != null;

                    pictureBox_info.Visible = footHasFootBackground;
                    FootTextureCheckBox.Checked = textureContext.IsTextureApplied;
                    
                    // old2 is assigned before the repairs below, which act on the same object.
                    // Welding comes before degenerate-triangle removal and normal fixing. Scaling
                    // runs last, on the whole foot piece rather than only the mesh.
                    foot.Mesh = old2;
                    foot.LoadFileType = fileOpen.GetMeshFileType();

                    bottomPanel.Refresh();

                    old2.SmoothingAngle = Utils.RadianFromDegrees(90.0f);
                    old2.Weld();

                    Topology.Utility.FixDegenerateTriangles(old2);
                    old2.FixNormals();
                    old2.UpdateNormals();

                    // The exact comparison holds because scaleFactor stays the literal 1.0 unless
                    // a unit branch changed it.
                    if (scaleFactor != 1.0) foot.TransformBy(new Scaling(scaleFactor), true);

                    lastClickX = 4;
                    // Only foot files take these settings from the dialog; insole files restore
                    // theirs from the aux data.
                    workset.IsFoamBox = fileOpen.IsCustomArchChecked();
                    workset.MetatarsalLocation = fileOpen.GetMetatarsalLocationOrNull();
                    workset.IsDesignFromPhoto = this.fileOpen.IsImage();
                    workset.CustomInsoleFileName = this.fileOpen.GetCustomInsoleFileName();
                    workset.ArchiveInsole = this.fileOpen.GetArchiveInsole();
                    workset.ArchiveInsoleSuffixes = this.fileOpen.GetArchiveInsoleSuffixes();
                    workset.TrimmingDistance = fileOpen.GetStandardArchHeight();
                    workset.PerfectFitVersion = fileOpen.GetPerfectFitVersion();
                    workset.ExtraArchHeight = fileOpen.GetExtraArchHeight();
                    workset.LengthScalingMode = fileOpen.GetLengthScalingMode();
                    workset.ShoeSize = fileOpen.GetShoeSize();
                    workset.InsolePresetAuxData = fileOpen.GetInsolePresetAuxData();
                    

                    EnableDisableControls(HideMsg.openedFoot);

                    Viewport.Entities.Regen();

                    // Foam-box designs open in the left view and all others in the front view.
                    if (workset.IsFoamBox) {
                        UpdateViewport(viewType.Left, true, false);
                    }
                    else {
                        UpdateViewport(viewType.Front, true, false);
                    }

                    SetMirrorCheckedSilently(false);

                    (bool setPoints, double retriesCount) = fileOpen.GetRetriangulate();
                    // The dialog can request surface reconstruction, passing its retry count
                    // through.
                    if (setPoints) {
                        ReconstructSurface(foot, retriesCount);
                    }
                    // Foot files start with no modifier stack, so the modifiers window is unbound
                    // and hidden.
                    SelectedModifiers = QuaviRio.Properties.Settings.Default.SelectedModifiers;
                    ModifiersWin.ModifierStack = null;
                    ModifiersWin.Visible = false;
                }
                else if (isInsole) {
                    pictureBox_info.Visible = false;
                    FootTextureCheckBox.Checked = false;

                    // Metrics override the dialog's foot side. When an arch is present, the scale
                    // factor is recomputed from the metrics' length unit, replacing the one
                    // derived from the dialog.
                    var metrics = auxData?.Metrics; // <- can be null

                    if (metrics != null) workset.IsRight = metrics.IsRight;
                    if (metrics != null && metrics.Arch != null) {
                        ApplyMetrics(metrics);
                        workset.IsRight = metrics.IsRight;

                        scaleFactor = Utils.GetUnitScaleFactor(metrics.LengthUnit, LUnit.mm);
                        workset.IsDesignFromPhoto = metrics.IsDesignfromPhoto;
                    }

                    workset.WorksetType = WorksetType.InsoleOnly;
                    insole.Mesh = old2;
                    
                    insole.LoadFileType = fileOpen.GetMeshFileType();

                    // The insole is scaled on the mesh itself, before the normals are rebuilt.
                    old2.Scale(scaleFactor);

                    old2.SmoothingAngle = Utils.RadianFromDegrees(90.0f);
                    // The mesh is welded only when no saved modifier stack exists; files with
                    // modifiers keep their vertices as loaded.
                    if (auxData.Modifiers == null) {
                        old2.Weld();
                    }
                    old2.FixNormals();
                    old2.UpdateNormals();

                    old2.Color = Color.Violet;
                    old2.ColorMethod = colorMethodType.byLayer;

                    EnableDisableControls(HideMsg.openedInsole);

                    SetMirrorCheckedSilently(false);


                    if (auxData.Modifiers != null) {
                        // If the Mtp1 reference point lies below the Heel point in Z, the insole
                        // is turned over by 180° about the Y axis before its reference points are
                        // copied to the foot.
                        if (insole[RefPoint.Mtp1].Z < insole[RefPoint.Heel].Z) insole.TransformBy(new Rotation(Math.PI, Vector3D.AxisY), true);

                        CopyRefPoints(insole, foot);
                        Viewport.Entities.Regen();
                        EnableDisableControls(HideMsg.OrientInsole);

                        // A stored basic insole restores the PerfectFit reference vertices and
                        // enables tweak-fit, together with the file's full-contact settings and
                        // PerfectFit version.
                        if (auxData.BasicInsole != null) {
                            Pfd = new PerfectFitData();
                            Pfd.Reference_Basic = auxData.BasicInsole.GetVertices();
                            button_tweakfit.Enabled = true;

                            FullContactSettings = auxData.FullContactSettings;
                            workset.PerfectFitVersion = auxData.PerfectFitVersion;
                        }

                        // A stored foot mesh is loaded hidden, in green at alpha 127 (about half
                        // transparent).
                        if (auxData.FootMesh != null) {
                            foot.Visible = false;

                            foot.Mesh = auxData.FootMesh.GetMesh(true);
                            ((Mesh)foot.Mesh).SetColor(Color.FromArgb(127, Color.Green));
                        }
                        
                        if (auxData.FootTextureInfo != null) {
                            var image = auxData.FootTextureInfo.Image;
                            if (auxData.FootTextureInfo.TextureMappingData !=  null) {
                                foot.OriginalTextureMappingData = auxData.FootTextureInfo.TextureMappingData;
                            }
                            foot.AppliedTransform = auxData.FootTextureInfo.TextureTransformation;
                            string imageFileName = null;
                            // A foot texture with this exact file name marks the foot's load type
                            // as OBJ.
                            if (auxData.FootTextureInfo.ImageFile == "metatarsalLocation.jpg") {
                                foot.LoadFileType = FileTypes.OBJ;
                            }
                            var material = new Material(image);
                            workset.FootAuxMaterial = material;
                            foot.ImageFileName = imageFileName;

                            foot.TextureImage = image;

                            // "image" is the same material name the foot branch gives its texture
                            // context.
                            foot.Mesh.MaterialName = foot.MaterialName = 
                            foot.OriginalMaterialName = "image";

                            StoreMaterialTextureData(foot);
                        }

                        // The insole texture starts with a placeholder file name. That name is
                        // replaced by the stored ImageFile when one exists, and one specific name
                        // switches both the piece and the mesh to the metatarsal material.
                        if (auxData.TextureInfo != null) {
                            var ti = auxData.TextureInfo;
                            insole.TextureImage = ti.Image;
                            insole.TextureMappingData = ti.TextureMappingData;
                            insole.MaterialName = "textureMaterial";
                            insole.ImageFileName = "QuaviRio_TODO.png";
                            workset.InsoleAuxMaterial = new Material(insole.TextureImage);

                            if (ti.ImageFile != null) {
                                insole.ImageFileName = ti.ImageFile;
                                if (insole.ImageFileName == "ObviBex_Insole_Insole_Metatarsal.png") {
                                    Mesh mesh = insole.Mesh;
                                    insole.MaterialName = mesh.MaterialName = "insole metatarsal";

                                    Projection_InitMaterial(insole.TextureImage);
                                }
                            }
                            else {
                                // Without a stored file name, the image is written next to the
                                // opened file as <name>_image.png, so C:\d\foo.qrx gives
                                // C:\d\foo_image.png. An existing file is never overwritten.
                                string text = file_info.Directory.FullName + "\\" + file_info.Name.Replace(file_info.Extension, "") + "_image.png";
                                if (!File.Exists(text)) {
                                    insole.TextureImage.Save(text, ImageFormat.Png);
                                }
                            }
                            if (null != ti.TextureTransformation) {
                                insole.AppliedTransform = ti.TextureTransformation;
                            }

                            StoreMaterialTextureData(insole);
                        }
                        if (auxData.TextureInfos != null) {
                            // Each extra texture is keyed by its image file, or by position when
                            // unnamed, so the third unnamed entry becomes "material2". A repeated
                            // key overwrites the earlier entry.
                            foreach (var (ti, index) in auxData.TextureInfos.WithIndex()) {
                                var mti = new MaterialTextureData {
                                    Mapping = ti.TextureMappingData.cc(),
                                    Transform = ti.TextureTransformation.cc(),
                                    Image = ti.Image
                                };
                                string key;
                                if (ti.ImageFile != null) key = ti.ImageFile;
                                else key = $"material{index}";
                                MaterialTextureDatas[key] = mti;
                            }
                        }

                        // The stack is rebuilt from the aux data and every modifier is re-applied
                        // before the window binds to it. The window shows only if the stack
                        // produced rows.
                        insole.ModifierStack = new ModifierStack(this, insole, auxData);
                        await insole.ModifierStack.UpdateAll();
                        ModifiersWin.ModifierStack = insole.ModifierStack;
                        ModifiersWin.Visible = ModifiersWin.RowCount > 0;
                        UpdateViewport(viewType.Left, true, false);
                    }
                    else if (metrics != null && metrics.Arch != null) {
                        OrientInsole();
                    }
                    else {
                        UpdateViewport(viewType.Right, true, false);
                    }
                }
                
                // This repeats the earlier call now that the piece's mesh has been assigned and
                // processed.
                SetActivePiece(isFoot ? foot : insole);
                InitRtfLoader(fileName, false);
                fileName = null;
            }
        }

        #endregion GBOX_S54_1

        /// <summary>
        /// With the insole active and carrying a modifier stack, mirroring is recorded as a
        /// modifier rather than applied directly. Otherwise foot and insole are both mirrored
        /// across the YZ plane and the workset's side flips. In both cases the checkbox state is
        /// refreshed afterwards.
        /// </summary>
        public async void MirrorCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (ActivePieceIsInsole && insole.ModifierStack != null) {
                await ActivePiece.ModifierStack.AddModifier(typeof(MirrorModifier), "", false, "");
            }
            else {
                var mirror = new Mirror(Plane.YZ);
                foot.TransformBy(mirror, true);
                insole.TransformBy(mirror, true);
                workset.IsRight = !workset.IsRight;
                UpdateViewport();
            }

            UpdateMirrorCheckBoxState();
        }
        #endregion WINFORMS_HANDLERS
    }
}
