/*
 * Adds mesh modifiers to the active piece's modifier stack from menu handlers, and keeps in a
 * nested context the state used to texture the foot model. Most handlers add their modifier type
 * directly. The twist, expand, lengthen and widen handlers add to the stack only when the active
 * piece is the insole; otherwise they construct a DummyModifier. FootTextureContext copies image,
 * material name, mapping data, transform and file name into foot. Two of its load paths finish in
 * UpdateFootMaterial, which creates the material, assigns it to workset, refreshes the mapping and
 * stores the texture data. Owner3 must be set before any context method runs.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System.Xml.Serialization;
using QuaviRio.Special;
using System.IO;
using Material = devDept.Graphics.Material;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnhandledExceptionEventArgs = System.UnhandledExceptionEventArgs;

namespace QuaviRio
{
    public partial class MainForm : Form
    {
        private async void OnReliefClick(object sender, EventArgs e)
        {
            await ActivePiece.ModifierStack.AddModifier(typeof(Relief));
        }

        private async void OnSkiveClick(object sender, EventArgs e)
        {
            await ActivePiece.ModifierStack.AddModifier(typeof(Skive));
        }

        private async void OnSmoothClick(object sender, EventArgs e)
        {
            await ActivePiece.ModifierStack.AddModifier(typeof(Smooth));
        }
        private async void OnTrimLineClick(object sender, EventArgs e)
        {
            await ActivePiece.ModifierStack.AddModifier(typeof(TrimLineTool));
        }

        private async void OnDeformClick(object sender, EventArgs e)
        {
            await ActivePiece.ModifierStack.AddModifier(typeof(Deformation));
        }

        private async void OnShrinkwrapClick(object sender, EventArgs e)
        {
            await ActivePiece.ModifierStack.AddModifier(typeof(RegionShrinkwrap));
        }

        private async void OnThickenClick(object sender, EventArgs e)
        {
            // Unlike the other handlers, Solidify also gets a display name taken from the language
            // resources.
            await ActivePiece.ModifierStack.AddModifier(typeof(Solidify), Language.Instance.GetResource(Language.ResourceString.SolidifyTool));
        }

        private async void OnTwistClick(object sender, EventArgs e)
        {
            // When the active piece is not the insole, the DummyModifier is built on the active
            // piece, and nothing is built if there is none.
            if(ActivePieceIsInsole)
                await ActivePiece.ModifierStack.AddModifier(typeof(Twist));
            else 
                if(ActivePiece != null)
                    new DummyModifier(this, typeof (Twist), ActivePiece, "");
        }

        private async void OnExpandClick(object sender, EventArgs e)
        {
            // In the non-insole case the DummyModifier targets the insole itself rather than the
            // active piece, and only if the insole already has a mesh. The constructed instance is
            // not kept.
            if (ActivePieceIsInsole)
                await ActivePiece.ModifierStack.AddModifier(typeof(Expand));
            else if (insole.Mesh != null)
                new DummyModifier(this, typeof(Expand), insole, "");
        }

        private async void OnLengthenClick(object sender, EventArgs e)
        {
            if (ActivePieceIsInsole)
                await ActivePiece.ModifierStack.AddModifier(typeof(Lengthen));
            else if (insole.Mesh != null)
                new DummyModifier(this, typeof(Lengthen), insole, "");
        }

        private async void OnWidenClick(object sender, EventArgs e)
        {
            if (ActivePieceIsInsole)
                await ActivePiece.ModifierStack.AddModifier(typeof(Widen));
            else if (insole.Mesh != null)
                new DummyModifier(this, typeof(Widen), insole, "");
        }

        private sealed partial class FootTextureContext
        {
            public bool IsTextureApplied;
            public string OriginalMaterialName;
            public Material FootMaterial;
            public string TexturePath;
            public string TextureFileName;
            public string[] TextureFileCandidates;
            public string SearchDirectory;
            public MainForm Owner3;

            /// <summary>
            /// Restores a saved texture state, including its active flag and transform. The
            /// material name comes from this context's OriginalMaterialName field, not from
            /// textureInfo.
            /// </summary>
            internal void ApplyTextureInfo(TextureInfo textureInfo, ref FormHolder formHolder)
            {
                IsTextureApplied = textureInfo.IsActive;
                Owner3.foot.TextureImage = textureInfo.Image;
                Owner3.foot.OriginalMaterialName = OriginalMaterialName;
                Owner3.foot.OriginalTextureMappingData = textureInfo.TextureMappingData;
                Owner3.foot.AppliedTransform = textureInfo.TextureTransformation;
                Owner3.foot.ImageFileName = textureInfo.ImageFile;
                UpdateFootMaterial(ref formHolder);
            }

            internal void LoadTextureFromFile(string fileName, ref FormHolder formHolder)
            {
                // Image.FromFile throws if the file is missing or is not a supported image,
                // leaving the foot unchanged. The file stays locked while the image is in use.
                Image image = Image.FromFile(fileName);
                // A freshly loaded texture starts unapplied, and its transform is reset to
                // Identity because the mapping is built new from the file.
                IsTextureApplied = false;
                TextureInfo textureInfo = CreateTextureInfo(fileName, image);
                Owner3.foot.TextureImage = image;
                Owner3.foot.OriginalMaterialName = OriginalMaterialName;
                Owner3.foot.OriginalTextureMappingData = textureInfo.TextureMappingData;
                Owner3.foot.AppliedTransform = new Identity();
                Owner3.foot.ImageFileName = Path.GetFileName(fileName);
                UpdateFootMaterial(ref formHolder);
            }

            /// <summary>
            /// Reuses the image already on FootMaterial, so FootMaterial must be non-null. It
            /// stores the texture data directly and does not call UpdateFootMaterial, so workset's
            /// material and the mapping are not refreshed here.
            /// </summary>
            internal void ApplyExistingFootTexture(ref FormHolder formHolder, ref MeshHolder meshHolder)
            {
                Image image = FootMaterial.TextureImage;
                IsTextureApplied = true;
                TextureInfo textureInfo = CreateTextureInfo(TexturePath, image);
                Owner3.foot.TextureImage = image;
                Owner3.foot.OriginalMaterialName = meshHolder.Mesh.MaterialName;
                Owner3.foot.OriginalTextureMappingData = textureInfo.TextureMappingData;
                Owner3.foot.AppliedTransform = new Identity();
                Owner3.foot.ImageFileName = Path.GetFileName(TexturePath);
                Owner3.StoreMaterialTextureData(Owner3.foot);
            }

            /// <summary>
            /// Marks the texture applied but clears the mapping data and leaves AppliedTransform as
            /// it was. Nothing is stored or updated afterwards.
            /// </summary>
            internal void ApplyMaterialWithoutMapping(ref FormHolder formHolder, ref MeshHolder meshHolder)
            {
                IsTextureApplied = true;
                Owner3.foot.TextureImage = FootMaterial.TextureImage;
                Owner3.foot.OriginalMaterialName = meshHolder.Mesh.MaterialName;
                Owner3.foot.OriginalTextureMappingData = null;
                Owner3.foot.ImageFileName = TextureFileName;
            }

            internal bool TryFindTextureFile(out string filePath)
            {
                // Candidates are tried in order and the first existing path wins, or null if none
                // exists. With SearchDirectory "tex/" and candidates {"a.png","b.jpg"}, where only
                // b exists, this returns "tex/b.jpg".
                filePath = TextureFileCandidates.Select(PrefixSearchPath).FirstOrDefault(File.Exists);
                return filePath != null;
            }

            internal string PrefixSearchPath(string fileName)
            {
                // Plain concatenation with no separator inserted, so SearchDirectory must end with
                // one. "tex" + "a.png" gives "texa.png".
                return SearchDirectory + fileName;
            }

            internal void UpdateFootMaterial(ref FormHolder formHolder)
            {
                // The material is created once from the foot's current image. Later calls reuse it
                // even if TextureImage has changed since.
                if (FootMaterial == null)
                    FootMaterial = new Material(Owner3.foot.TextureImage);

                // The material is assigned before the mapping is updated and the data stored, so
                // both see the current material.
                Owner3.workset.FootAuxMaterial = FootMaterial;
                Owner3.foot.UpdateMapping();
                Owner3.StoreMaterialTextureData(Owner3.foot);
            }
        }
    }
}
