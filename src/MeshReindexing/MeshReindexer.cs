using System.Collections.Generic;
using System.Runtime.CompilerServices;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace MeshReindexing
{
    /// <summary>
    /// Splits every triangle of the input into three fans around its centroid, rebuilding a shared
    /// vertex list as it goes.
    /// </summary>
    internal class MeshReindexer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Mesh ReindexMesh(Mesh mesh)
        {
            List<Point3D> list = new List<Point3D>();
            List<IndexTriangle> list2 = new List<IndexTriangle>();
            int num = mesh.Triangles.Length;
            for (int i = 0; i < num; i++)
            {
                List<Point3D> points =
                    new List<Point3D>
                    {
                        mesh.Vertices[mesh.Triangles[i].V1],
                        mesh.Vertices[mesh.Triangles[i].V2],
                        mesh.Vertices[mesh.Triangles[i].V3]
                    };

                points.Add(
                    new Point3D(
                        (points[0].X + points[1].X + points[2].X) / 3.0,
                        (points[0].Y + points[1].Y + points[2].Y) / 3.0,
                        (points[0].Z + points[1].Z + points[2].Z) / 3.0));

                int[] array = new int[4];
                for (int j = 0; j < 4; j++)
                {
                    // Vertices are shared by coordinate equality, so a point already added by an
                    // earlier triangle keeps its first index; each lookup scans the whole list,
                    // making the method quadratic in vertex count.
                    if (list.Contains(points[j]))
                    {
                        array[j] = list.FindIndex(a => a == points[j]);
                        continue;
                    }

                    list.Add(points[j]);
                    array[j] = list.FindIndex(a => a == points[j]);
                }

                // The centroid (index 3) is the middle vertex of all three new triangles, which
                // keep the original V1→V2→V3 edges but reversed, e.g. edge V1-V3 becomes (V1, C,
                // V3).
                list2.Add(new IndexTriangle(array[0], array[3], array[2]));
                list2.Add(new IndexTriangle(array[2], array[3], array[1]));
                list2.Add(new IndexTriangle(array[1], array[3], array[0]));
            }

            return new Mesh(list, list2);
        }
    }
}
