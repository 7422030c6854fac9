/*
 * Rebuilds a mesh by splitting every triangle into three around its centroid. Corner and centroid
 * points are gathered into a fresh vertex list that stores each equal point once. Vertices are
 * numbered in order of first use, so vertices no triangle references are dropped.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace MeshReindexing
{
    internal class MeshReindexer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Mesh ReindexMesh(Mesh mesh)
        {
            List<Point3D> vertices = new List<Point3D>();
            List<IndexTriangle> triangles = new List<IndexTriangle>();
            int triangleCount = mesh.Triangles.Length;
            for (int i = 0; i < triangleCount; i++)
            {
                List<Point3D> points =
                    new List<Point3D>
                    {
                        mesh.Vertices[mesh.Triangles[i].V1],
                        mesh.Vertices[mesh.Triangles[i].V2],
                        mesh.Vertices[mesh.Triangles[i].V3]
                    };

                // The fourth entry is the centroid, the average of the three corners; for example,
                // corners (0,0,0), (3,0,0) and (0,3,0) give (1,1,0).
                points.Add(
                    new Point3D(
                        (points[0].X + points[1].X + points[2].X) / 3.0,
                        (points[0].Y + points[1].Y + points[2].Y) / 3.0,
                        (points[0].Z + points[1].Z + points[2].Z) / 3.0));

                int[] vertexIndices = new int[4];
                for (int j = 0; j < 4; j++)
                {
                    // Contains and FindIndex are linear searches, so the pass is quadratic in
                    // vertex count; a point equal to a stored one reuses that index.
                    if (vertices.Contains(points[j]))
                    {
                        vertexIndices[j] = vertices.FindIndex(vertex => vertex == points[j]);
                        continue;
                    }

                    vertices.Add(points[j]);
                    vertexIndices[j] = vertices.FindIndex(vertex => vertex == points[j]);
                }

                // (V1,c,V3), (V3,c,V2) and (V2,c,V1) are cyclic rotations of (V3,V1,c), (V2,V3,c)
                // and (V1,V2,c), so each keeps the source triangle's winding. One triangle becomes
                // four vertices and three triangles.
                triangles.Add(new IndexTriangle(vertexIndices[0], vertexIndices[3], vertexIndices[2]));
                triangles.Add(new IndexTriangle(vertexIndices[2], vertexIndices[3], vertexIndices[1]));
                triangles.Add(new IndexTriangle(vertexIndices[1], vertexIndices[3], vertexIndices[0]));
            }

            return new Mesh(vertices, triangles);
        }
    }
}
