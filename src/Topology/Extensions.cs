/*
 * Extension helpers that connect Eyeshot geometry with Math.NET vectors and give indexed access to
 * the three vertex, normal and texture-coordinate slots of a triangle. The mesh helpers build on
 * these. Per-vertex normals come from GetVertexNormals, and ExtrudeAlongNormalSimple consumes them
 * to offset a copy of the surface. FlipNormals applies the final orientation. The PlaneIntersect
 * methods slice polylines against a plane by linear interpolation, and GetEdgeLoops hands the
 * triangle list and vertex count to TopologyData.
 */
using QuaviRio.Utility;
using devDept.Geometry;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QuaviRio.Topology
{
    public static class Extensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DenseVector ToVector(this Point3D p)
        {
            return new DenseVector(p.ToArray());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3D ToPoint3D(this Vector<double> v)
        {
            if (v.Count != 3)
            {
                throw new InvalidOperationException();
            }
            return new Point3D(v.ToArray());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3D ToVector3D(this Vector<double> v)
        {
            if (v.Count != 3)
            {
                throw new InvalidOperationException();
            }
            return new Vector3D(v.ToArray());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetV(this IndexTriangle tri, int i)
        {
            switch (i)
            {
                case 0:
                    return tri.V1;
                case 1:
                    return tri.V2;
                case 2:
                    return tri.V3;
                default:
                    throw new IndexOutOfRangeException();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetV(this IndexTriangle tri, int i, int value)
        {
            switch (i)
            {
                case 0:
                    tri.V1 = value;
                    break;
                case 1:
                    tri.V2 = value;
                    break;
                case 2:
                    tri.V3 = value;
                    break;
                default:
                    throw new IndexOutOfRangeException();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int[] GetV(this IndexTriangle tri)
        {
            return new int[] { tri.V1, tri.V2, tri.V3 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetV(this IndexTriangle tri, int[] values)
        {
            tri.V1 = values[0];
            tri.V2 = values[1];
            tri.V3 = values[2];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetN(this ITriangleSupportsNormals tri, int i)
        {
            switch (i)
            {
                case 0:
                    return tri.N1;
                case 1:
                    return tri.N2;
                case 2:
                    return tri.N3;
                default:
                    throw new IndexOutOfRangeException();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetN(this ITriangleSupportsNormals tri, int i, int value)
        {
            switch (i)
            {
                case 0:
                    tri.N1 = value;
                    break;
                case 1:
                    tri.N2 = value;
                    break;
                case 2:
                    tri.N3 = value;
                    break;
                default:
                    throw new IndexOutOfRangeException();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int[] GetN(this ITriangleSupportsNormals tri)
        {
            return new int[] { tri.N1, tri.N2, tri.N3 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetV(this ITriangleSupportsNormals tri, int[] values)
        {
            tri.N1 = values[0];
            tri.N2 = values[1];
            tri.N3 = values[2];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetT(this ITriangleSupportsTextureCoords tri, int i)
        {
            switch (i)
            {
                case 0:
                    return tri.T1;
                case 1:
                    return tri.T2;
                case 2:
                    return tri.T3;
                default:
                    throw new IndexOutOfRangeException();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetT(this ITriangleSupportsTextureCoords tri, int i, int value)
        {
            switch (i)
            {
                case 0:
                    tri.T1 = value;
                    break;
                case 1:
                    tri.T2 = value;
                    break;
                case 2:
                    tri.T3 = value;
                    break;
                default:
                    throw new IndexOutOfRangeException();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int[] GetT(this ITriangleSupportsTextureCoords tri)
        {
            return new int[] { tri.T1, tri.T2, tri.T3 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetT(this ITriangleSupportsTextureCoords tri, int[] values)
        {
            tri.T1 = values[0];
            tri.T2 = values[1];
            tri.T3 = values[2];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3D[] GetVertexNormals(this devDept.Eyeshot.Entities.Mesh m)
        {
            bool valid;
            return GetVertexNormals(m, false, out valid);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3D[] GetVertexNormals(this devDept.Eyeshot.Entities.Mesh m, out bool valid)
        {
            return GetVertexNormals(m, true, out valid);
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Vector3D[] GetVertexNormals(this devDept.Eyeshot.Entities.Mesh mesh, bool doValidityTest, out bool validity)
        {
            validity = true;
            Vector3D[] vertexNormals = new Vector3D[mesh.Vertices.Length];
            // The slots are initialized before the += accumulation below adds into them.
            vertexNormals.Init();

            Point3D[] vertices = mesh.Vertices;
            if (mesh.Normals == null)
            {                
                foreach (var ti in mesh.Triangles.WithIndex())
                {
                    var t = ti.Item1;
                    Vector3D tNorm;
                    // A triangle whose normal cannot be computed aborts the whole call, so no
                    // partial result is returned.
                    if (!Utils.TryCalculateTriangleNormal(t, vertices, out tNorm))
                    {
                        throw new InvalidOperationException("Degenerate triangle encountered");
                    }
                    vertexNormals[t.V1] += tNorm;
                    vertexNormals[t.V2] += tNorm;
                    vertexNormals[t.V3] += tNorm;
                }
            }
            else
            {
                foreach(var tri in mesh.Triangles)
                {
                    ITriangleSupportsNormals trin;
                    // Stored normals are addressed through each triangle's N indices, so every
                    // triangle must carry them. A single plain triangle makes the method throw.
                    if ((trin = tri as ITriangleSupportsNormals) != null)
                    {
                        vertexNormals[tri.V1] += mesh.Normals[trin.N1];
                        vertexNormals[tri.V2] += mesh.Normals[trin.N2];
                        vertexNormals[tri.V3] += mesh.Normals[trin.N3];
                    }
                    else {
                        throw new InvalidOperationException("Mesh does not support vertex normals - a triangle with normals expected");
                    }
                }
            }
            foreach (var vn in vertexNormals)
            {
                vn.Normalize();
                // Normalization happens regardless of the flag; only the IsUnit check is optional.
                if (doValidityTest)
                {
                    validity = validity & vn.IsUnit;
                }
            }
            return vertexNormals;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FlipNormals(this devDept.Eyeshot.Entities.Mesh m)
        {
            m.FlipNormal();
            m.RegenMode = devDept.Eyeshot.Entities.regenType.RegenAndCompile;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Point3D> PlaneIntersect(this IEnumerable<devDept.Eyeshot.Entities.LinearPath> paths, Plane plane)
        {
            List<Point3D> res = new List<Point3D>();
            var eq = plane.Equation;
            foreach (var path in paths)
            {
                var vs = path.Vertices;
                // An empty vertex array throws here.
                Point3D p0 = vs[0];
                double v0 = eq.ValueAt(p0);
                for(int i = 1; i < vs.Length; ++i)
                {
                    Point3D p1 = vs[i];
                    double v1 = eq.ValueAt(p1);
                    // A crossing is detected by a sign change of the plane equation between
                    // neighbours. If both values are zero, nothing is added. If one value is zero,
                    // the point is added, so a vertex lying on the plane between a negative and a
                    // positive neighbour is reported twice, once from each segment.
                    if (Math.Sign(v1) != Math.Sign(v0))
                    {
                        // Linear interpolation parameter along p0 to p1. With v0 = 2 and v1 = -6,
                        // t = 2 / 8 = 0.25, a quarter of the way from p0.
                        double intersectParam = Math.Abs(v0) / (Math.Abs(v1) + Math.Abs(v0));
                        Point3D newp = p0 + (intersectParam) * (p1 - p0);
                        res.Add(newp);
                    }
                    p0 = p1;
                    v0 = v1;
                }
            }
            return res;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Point3D> PlaneIntersect(this devDept.Eyeshot.Entities.LinearPath path, Plane plane)
        {
            List<Point3D> res = new List<Point3D>();
            var eq = plane.Equation;
            {
                var vs = path.Vertices;
                Point3D p0 = vs[0];
                double v0 = eq.ValueAt(p0);
                for (int i = 1; i < vs.Length; ++i)
                {
                    Point3D p1 = vs[i];
                    double v1 = eq.ValueAt(p1);
                    if (Math.Sign(v1) != Math.Sign(v0))
                    {
                        double intersectParam = Math.Abs(v0) / (Math.Abs(v1) + Math.Abs(v0));
                        Point3D newp = p0 + (intersectParam) * (p1 - p0);
                        res.Add(newp);
                    }
                    p0 = p1;
                    v0 = v1;
                }
            }
            return res;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExtrudeAlongNormalSimple(this devDept.Eyeshot.Entities.Mesh mesh, double thickness, Vector3D[] vertexNormals = null)
        {
            if (thickness == 0.0)
            {
                return;
            }
            // If stored normals are missing, they are created first. GetVertexNormals then sums
            // them per vertex, which avoids the face-normal path that throws on degenerate
            // triangles. Supplied normals must have at least nVert entries.
            if (vertexNormals == null)
            {
                if (mesh.Normals == null)
                {
                    mesh.UpdateNormals();
                }

                vertexNormals = mesh.GetVertexNormals();
            }
            // The count is captured before extrusion, because the loop needs the original vertex
            // count as the offset to the copies.
            int nVert = mesh.Vertices.Length;

            // The extrusion vector only serves to create the duplicate vertices and side walls.
            // The loop then overwrites every copy's position, so its direction and length do not
            // survive.
            mesh.ExtrudePlanar(new Vector3D(0, 1000, 0));
            var ar = mesh.Vertices.ccItems();
            for (int i = 0; i < nVert; ++i)
            {

                // Treats entry nVert + i as the copy of vertex i and places it at the original
                // plus thickness times that vertex's normal. For example, thickness 2 with normal
                // (0,0,1) moves it up two units.
                ar[nVert+i] = ar[i] + thickness * vertexNormals[i];
            }
            
            // The edited array is assigned back so the mesh takes the new positions.
            mesh.Vertices = ar;

            // Normals are recomputed because the copied vertices have moved.
            mesh.UpdateNormals();

            // Orientation is flipped only for positive thickness. A negative thickness keeps the
            // orientation produced by UpdateNormals.
            if (thickness > 0.0)
            {
                mesh.FlipNormals();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<List<int>> GetEdgeLoops(this devDept.Eyeshot.Entities.Mesh mesh) {
            return TopologyData.GetEdgeLoops(mesh.Triangles, mesh.Vertices.Length);
        }
    }
}
