using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace QuaviRio.Utility.HalfEdgeMeshes
{
    /// <summary>
    /// Triangle mesh with half-edge connectivity: half-edge 3t + k runs from corner k to corner k + 1 of
    /// triangle t, and Twin gives the half-edge running the other way (-1 on the border). Building it
    /// keeps the mesh manifold: a triangle that repeats a corner, or that would give a directed edge a
    /// second owner, is left out.
    /// </summary>
    public class HalfEdgeMesh
    {
        readonly List<Point3D> points;
        readonly List<int> corners = new List<int>();
        readonly List<int> twins = new List<int>();
        readonly Dictionary<(int, int), int> edges = new Dictionary<(int, int), int>();

        public HalfEdgeMesh(Mesh mesh)
        {
            points = mesh.Vertices.Select(p => new Point3D(p.X, p.Y, p.Z)).ToList();
            foreach (var t in mesh.Triangles)
                TryAddTriangle(t.V1, t.V2, t.V3);
        }

        HalfEdgeMesh(HalfEdgeMesh m)
        {
            points = m.points.Select(p => new Point3D(p.X, p.Y, p.Z)).ToList();
            corners.AddRange(m.corners);
            twins.AddRange(m.twins);
            edges = new Dictionary<(int, int), int>(m.edges);
        }

        public int VertexCount => points.Count;

        public int TriangleCount => corners.Count / 3;

        public Point3D GetPoint(int i) => points[i];

        public void SetPoint(int i, Point3D p) => points[i] = p;

        public int Twin(int halfEdge) => twins[halfEdge];

        bool TryAddTriangle(int a, int b, int c)
        {
            if (a == b || b == c || c == a || edges.ContainsKey((a, b)) || edges.ContainsKey((b, c)) || edges.ContainsKey((c, a)))
                return false;
            int h = corners.Count;
            corners.Add(a);
            corners.Add(b);
            corners.Add(c);
            var vs = new[] { a, b, c };
            for (int k = 0; k < 3; k++)
            {
                int from = vs[k], to = vs[(k + 1) % 3];
                edges[(from, to)] = h + k;
                int twin = edges.TryGetValue((to, from), out var o) ? o : -1;
                twins.Add(twin);
                if (twin >= 0) twins[twin] = h + k;
            }
            return true;
        }

        public HalfEdgeMesh DeepCopy() => new HalfEdgeMesh(this);

        public Mesh ToMesh()
        {
            var tris = new IndexTriangle[TriangleCount];
            for (int t = 0; t < tris.Length; t++)
                tris[t] = new IndexTriangle(corners[3 * t], corners[3 * t + 1], corners[3 * t + 2]);
            return new Mesh(points.Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray(), tris);
        }
    }
}
