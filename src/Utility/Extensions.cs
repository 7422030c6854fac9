/*
 * Provides mesh extrusion helpers, a temporary swap of the viewport's block-reference stack, and
 * design-folder selection. The extrusion helpers assume extruded vertex i + n belongs to base
 * vertex i, where n is the base vertex count, and replace it with f(point, i). FolderManager keeps
 * the chosen folder in the static CustomDesignPath. It holds either an existing absolute path or a
 * path relative to the common application data folder, and the relative form is also written to
 * the settings.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuaviRio.Utility.HalfEdgeMeshes;
using System.Collections;

namespace QuaviRio.Utility
{
    public static class Extensions2
    {
       
        /// <summary>
        /// The loop writes indexes n to 2n-1, so ExtrudePlanar must leave at least 2n vertices.
        /// Their -1000 Y offset is replaced by f, while the first n vertices stay unchanged.
        /// </summary>
        public static void Extrude(this Mesh m, Func<Point3D, int, Point3D> f)
        {
            int nOriginalVertices = m.Vertices.Length;
            m.ExtrudePlanar(0, -1000, 0);

            Point3D[] verts = m.Vertices;
            for (int i = 0; i < nOriginalVertices; i++)
            {
                verts[i + nOriginalVertices] = f(verts[i], i);
            }
            m.Vertices = verts;
        }

        /// <summary>
        /// extMesh must already hold at least twice baseMesh's vertex count. The points passed to f
        /// come from baseMesh, not extMesh.
        /// </summary>
        public static void ExtrudeTransform(this Mesh extMesh, Mesh baseMesh, Func<Point3D, int, Point3D> f)
        {
            int nOriginalVertices = baseMesh.Vertices.Length;

            Point3D[] verts = extMesh.Vertices;
            for (int i = 0; i < nOriginalVertices; i++)
            {
                verts[i + nOriginalVertices] = f(baseMesh.Vertices[i], i);
            }
            extMesh.Vertices = verts;
        }

        /// <summary>
        /// Applies the same i + n mapping through GetPoint and SetPoint on half-edge meshes.
        /// </summary>
        public static void ExtrudeTransform(this HalfEdgeMesh extHMesh, HalfEdgeMesh baseHMesh, Func<Point3D, int, Point3D> f)
        {
            int noOfOrigVerts = baseHMesh.VertexCount;

            for (int i = 0; i < noOfOrigVerts; i++)
            {
                extHMesh.SetPoint(i + noOfOrigVerts, f(baseHMesh.GetPoint(i), i));
            }
        }

        public static void WithTempStack(this ViewportLayout vp, BlockReference[] parents, Action action)
        {
            Stack<BlockReference> backup = new Stack<BlockReference>(vp.Entities.Parents);
            // Building a Stack from the array pushes parents[0] first, so the last element ends up
            // on top. The entities are regenerated after each stack change, both before action
            // runs and after the saved stack is put back.
            vp.Entities.SetCurrentStack(new Stack<BlockReference>(parents), true);
            vp.Entities.Regen();
            action();
            vp.Entities.SetCurrentStack(backup, true);
            vp.Entities.Regen();
        }
    }

    public static class FolderManager
    {
        /// <summary>
        /// Stays null until SetServerPath or SetDesignFolder succeeds.
        /// </summary>
        public static String CustomDesignPath = null;


        /// <summary>
        /// A path that doesn't exist leaves CustomDesignPath unchanged and returns false.
        /// </summary>
        public static bool SetServerPath(string Path)
        {
            if (Directory.Exists(Path))
            {
                CustomDesignPath = Path;

                return true;
            }
            else
            {
                return false;
            }
        }


        public static bool SetDesignFolder(string LangCode)
        {
            string CommonAppDataPath = Utils.CommonAppDataPath;
            string AppDesignDirectoryName = @"MedCadDesigns";
            string DesignsRoot = Path.Combine(CommonAppDataPath, AppDesignDirectoryName);
            var ordinalIgnoreCase = StringComparer.OrdinalIgnoreCase;
            bool isLangDesignFolderFound = false;
            string SelectedDesignPath = null;
            // An empty LangCode skips straight to the DesignEN fallback. A null one is
            // concatenated as empty, so the prefix search below matches every Design* folder.
            if (LangCode != "")
            {
                string ExactDesignPath = "Design" + LangCode;
                string CandidateDesignPath = Path.Combine(DesignsRoot, ExactDesignPath);
                if (Directory.Exists(CandidateDesignPath))
                {
                    SelectedDesignPath = CandidateDesignPath;
                    isLangDesignFolderFound = true;
                }
                else
                {
                    // GetDirectories throws DirectoryNotFoundException when the MedCadDesigns
                    // folder is missing.
                    string[] DesignSubFolders = System.IO.Directory.GetDirectories(DesignsRoot, ExactDesignPath + @"*");
                    if ((DesignSubFolders != null) && (DesignSubFolders.Length >= 1))  // There are matching subfolders in the MedCadDesigns folder. Take the last one in name order
                    {
                        SelectedDesignPath = Extensions.Max(ordinalIgnoreCase, DesignSubFolders);
                        isLangDesignFolderFound = true;
                    }

                }
            }

            // The fallback folder is not checked for existence, so the method returns true on
            // every path that doesn't throw.
            if (!isLangDesignFolderFound)
            {
                SelectedDesignPath = Path.Combine(DesignsRoot, @"DesignEN");
                isLangDesignFolderFound = true;
            }

            // The Substring also drops the separator after the root. A root of C:\Data leaves
            // MedCadDesigns\DesignEN.
            string RelativePath = SelectedDesignPath.Substring(CommonAppDataPath.Length + 1); // Remove the common application data path, since this is not needed for next time
            // This updates the setting in memory only, since Save is not called here.
            CustomDesignPath = QuaviRio.Properties.Settings.Default.DesignFolder = RelativePath;

            return (isLangDesignFolderFound);
        }
    }


}
