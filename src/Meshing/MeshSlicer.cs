/*
 * Cuts a mesh down to the band of vertices whose Y lies within a given distance of its lowest Y,
 * or splits a mesh with a plane. ExtractBand keeps the in-band vertices, renumbers them densely,
 * and keeps only triangles whose three corners survive. It drives the supplied progress form
 * through two phases, one per vertex and one per triangle. SplitMeshByPlane returns the first
 * piece produced, or null.
 */
using QuaviRio.Utility;
using devDept.Eyeshot.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using devDept.Geometry;
using devDept.Eyeshot.Translators;
using System.Resources;

namespace QuaviRio.Meshing
{
    class MeshSlicer
    {
        // 하판만 남기기
        public bool isSplitEnabled;
        public bool isCropEnabled;

        /// <summary>
        /// Linear scan for the lowest Y; the mesh needs at least one vertex, or indexing element
        /// zero throws.
        /// </summary>
        private double GetMinY(Mesh obj)
        {
            double min = obj.Vertices[0].Y;
            foreach (Point3D pet in obj.Vertices)
            {
                if (pet.Y < min)
                {
                    min = pet.Y;
                }
            }

            return min;
        }

        public Mesh ExtractBand(Mesh mesh, ProgressBarForm barForm, double value, out double plantarFasciaMinPointY)
        {
            plantarFasciaMinPointY = GetMinY(mesh);
            int preVertices = 0;
            int postVertices = 0;
            // Inclusive band, for example a lowest Y of 2.0 and a value of 15 keep vertices with Y
            // from 2.0 through 17.0.
            double plantarFasciaMaxPointY = plantarFasciaMinPointY + value;
            IndexTriangle[] meshTriangles = mesh.Triangles;
            List<Point3D> savePartialsMesh = new List<Point3D>();
            List<IndexTriangle> prePointsIndex = new List<IndexTriangle>();

            // Maps each kept vertex's old index to its new index, for example old 0, 3 and 4
            // become 0, 1 and 2.
            Dictionary<int, int> pairPoints = new Dictionary<int, int>();

            // Maximum matches the loop count, so the bar reaches full exactly when the phase ends.
            barForm.progressBar1.Value = 0;
            barForm.progressBar1.Maximum = mesh.Vertices.Length;
            barForm.Text = "파일 세밀… 1/2";

            foreach (Point3D point in mesh.Vertices)
            {
                barForm.progressBar1.Increment(1);

                if (point.Y >= plantarFasciaMinPointY && point.Y <= plantarFasciaMaxPointY)
                {
                    savePartialsMesh.Add(point);
                    pairPoints.Add(preVertices, postVertices);
                    postVertices++;
                }
                preVertices++;
            }

            barForm.progressBar1.Value = 0;
            barForm.progressBar1.Maximum = meshTriangles.Length;
            barForm.Text = "파일 세밀… 2/2";

            foreach (IndexTriangle indexLine in meshTriangles)
            {
                barForm.progressBar1.Increment(1);

                // A triangle with even one corner outside the band is dropped, so a narrow band
                // can give a mesh with vertices but no triangles.
                if (pairPoints.ContainsKey(indexLine.V1) && pairPoints.ContainsKey(indexLine.V2) && pairPoints.ContainsKey(indexLine.V3))
                {
                    // Renumbering happens on a clone, so the source mesh's triangles keep their
                    // old indices.
                    IndexTriangle next = (IndexTriangle)indexLine.Clone();

                    pairPoints.TryGetValue(indexLine.V1, out int value_index1);
                    pairPoints.TryGetValue(indexLine.V2, out int value_index2);
                    pairPoints.TryGetValue(indexLine.V3, out int value_index3);

                    next.ReplaceVertexIndexFixed(indexLine.V1, value_index1);
                    next.ReplaceVertexIndexFixed(indexLine.V2, value_index2);
                    next.ReplaceVertexIndexFixed(indexLine.V3, value_index3);

                    prePointsIndex.Add(next);
                }
            }

            return new Mesh(savePartialsMesh, prePointsIndex);
        }

        public static Mesh SplitMeshByPlane(Plane plane, Mesh mesh, double value)
        {
            try
            {
                // Only the first piece is returned; any other pieces produced by the split are
                // discarded.
                mesh.SplitBy(plane, out Mesh[] meshes);

                if (meshes.Count() > 0) return meshes[0];
            }
            catch (Exception ex)
            {
                MessageBox.Show("파일을 불러오는중 오류가 발생했습니다." + ex,
                    "오류", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Callers must handle null both when no piece is produced and after an error was
            // shown.
            return null;
        }
    }
}
