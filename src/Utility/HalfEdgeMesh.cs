using System;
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
        // vertices on the lines cut by SetupForTrim
        readonly HashSet<int> trimVertices = new HashSet<int>();

        /// <summary>For each triangle, the triangle of the marked mesh it comes from (null until
        /// <see cref="MarkTrianglesAsAncestors"/>).</summary>
        public List<int> Ancestors { get; private set; }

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
            trimVertices = new HashSet<int>(m.trimVertices);
            Ancestors = m.Ancestors?.ToList();
        }

        public int VertexCount => points.Count;

        public int TriangleCount => corners.Count / 3;

        public Point3D GetPoint(int i) => points[i];

        public void SetPoint(int i, Point3D p) => points[i] = p;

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

        /// <summary>Each triangle becomes its own ancestor, so the triangles left after later trims map back to it.</summary>
        public void MarkTrianglesAsAncestors() => Ancestors = Enumerable.Range(0, TriangleCount).ToList();

        int Corner(int t, int k) => corners[3 * t + k];

        Point3D Centroid(int t)
        {
            Point3D a = points[Corner(t, 0)], b = points[Corner(t, 1)], c = points[Corner(t, 2)];
            return new Point3D((a.X + b.X + c.X) / 3, (a.Y + b.Y + c.Y) / 3, (a.Z + b.Z + c.Z) / 3);
        }

        Vector3D Normal(int t) => Vector3D.Cross(new Vector3D(points[Corner(t, 0)], points[Corner(t, 1)]), new Vector3D(points[Corner(t, 0)], points[Corner(t, 2)]));

        /// <summary>Triangles sharing an edge with t.</summary>
        IEnumerable<int> Neighbours(int t)
        {
            for (int k = 0; k < 3; k++)
                if (twins[3 * t + k] >= 0) yield return twins[3 * t + k] / 3;
        }

        /// <summary>Makes the half-edge connectivity again from the corners (after corners changed).</summary>
        void Reconnect()
        {
            var cs = corners.ToList();
            corners.Clear();
            twins.Clear();
            edges.Clear();
            for (int i = 0; i < cs.Count; i += 3)
                if (!TryAddTriangle(cs[i], cs[i + 1], cs[i + 2]))
                    throw new InvalidOperationException("The mesh lost a triangle when reconnected");
        }

        /// <summary>
        /// Cuts the mesh of the line along the closed line: the triangles the line runs over, and the
        /// triangles they fence in, are parted from the others by giving the vertices the two sides share
        /// a copy on the negative side. The positive side is left of the line seen from the outside of the
        /// surface. Triangle indices stay as they were. Returns the mesh, a positive triangle next to the
        /// line, a negative one next to it and the negative one farthest from it.
        /// </summary>
        public static (HalfEdgeMesh mesh, int tidp, int tidn1, int tidn2) SetupForTrim(PLine line)
        {
            var m = line.Mesh;
            var loop = line.Points;
            int n = loop.Length, tc = m.TriangleCount;
            if (n < 3 || tc == 0) throw new ArgumentException("A trim line needs 3 points and a mesh");

            var centroids = Enumerable.Range(0, tc).Select(m.Centroid).ToArray();
            double edge = Enumerable.Range(0, Math.Min(tc, 1000)).Average(t => m.points[m.Corner(t, 0)].DistanceTo(m.points[m.Corner(t, 1)]));

            int Nearest(Point3D p)
            {
                int best = 0;
                double bd = double.MaxValue;
                for (int t = 0; t < tc; t++)
                {
                    double d = centroids[t].DistanceTo(p);
                    if (d < bd) { bd = d; best = t; }
                }
                return best;
            }

            // side of point c of triangle t: left (+1) or right (-1) of the nearest line segment
            int Side(int t, out double distance)
            {
                Point3D c = centroids[t];
                distance = double.MaxValue;
                Vector3D dir = null, off = null;
                for (int i = 0; i < n; i++)
                {
                    Point3D a = loop[i], b = loop[(i + 1) % n];
                    var ab = new Vector3D(a, b);
                    double len2 = ab * ab;
                    double u = len2 > 0 ? Utils.Clamp(new Vector3D(a, c) * ab / len2, 0.0, 1.0) : 0;
                    var q = a + ab * u;
                    double d = q.DistanceTo(c);
                    if (d < distance) { distance = d; dir = ab; off = new Vector3D(q, c); }
                }
                return Vector3D.Cross(dir, off) * m.Normal(t) >= 0 ? 1 : -1;
            }

            // 1. the triangles under the line
            var band = new HashSet<int>();
            for (int i = 0; i < n; i++)
            {
                Point3D a = loop[i], b = loop[(i + 1) % n];
                int steps = Math.Max(1, (int)Math.Ceiling(a.DistanceTo(b) / (edge / 2)));
                for (int k = 0; k < steps; k++)
                    band.Add(Nearest(a + new Vector3D(a, b) * ((double)k / steps)));
            }

            // 2. each part fenced by the line takes the side most of its triangles next to the line have
            var side = new int[tc];
            foreach (int t in band) side[t] = Side(t, out _);
            for (int s = 0; s < tc; s++)
            {
                if (side[s] != 0) continue;
                var part = new List<int> { s };
                side[s] = 2;
                int votes = 0;
                for (int i = 0; i < part.Count; i++)
                    foreach (int u in m.Neighbours(part[i]))
                        if (band.Contains(u)) votes += Side(part[i], out _);
                        else if (side[u] == 0) { side[u] = 2; part.Add(u); }
                int partSide = votes != 0 ? Math.Sign(votes) : Side(s, out _);
                foreach (int t in part) side[t] = partSide;
            }

            // 3. part the sides: a vertex used by both gets a copy for the negative triangles
            var used = new Dictionary<int, (bool pos, bool neg)>();
            for (int t = 0; t < tc; t++)
                for (int k = 0; k < 3; k++)
                {
                    int v = m.Corner(t, k);
                    used.TryGetValue(v, out var f);
                    used[v] = side[t] > 0 ? (true, f.neg) : (f.pos, true);
                }
            var copies = new Dictionary<int, int>();
            foreach (var kv in used.Where(kv => kv.Value.pos && kv.Value.neg))
            {
                var p = m.points[kv.Key];
                copies[kv.Key] = m.points.Count;
                m.points.Add(new Point3D(p.X, p.Y, p.Z));
                m.trimVertices.Add(kv.Key);
                m.trimVertices.Add(copies[kv.Key]);
            }
            for (int t = 0; t < tc; t++)
                if (side[t] < 0)
                    for (int k = 0; k < 3; k++)
                        if (copies.TryGetValue(m.corners[3 * t + k], out int c)) m.corners[3 * t + k] = c;
            m.Reconnect();

            // 4. the triangles handed back
            var pos = band.Where(t => side[t] > 0).ToList();
            var neg = band.Where(t => side[t] < 0).ToList();
            if (pos.Count == 0 || neg.Count == 0) throw new InvalidOperationException("The trim line does not part the mesh");
            int far = Enumerable.Range(0, tc).Where(t => side[t] < 0)
                .OrderByDescending(t => loop.Min(p => p.DistanceTo(centroids[t]))).First();
            return (m, pos[0], neg[0], far);
        }

        /// <summary>Smooths the cut lines: each vertex on a cut border moves the given fraction of the way
        /// to the middle of its two border neighbours, the given number of times.</summary>
        public void SmoothTrimlines(int iterations, double factor)
        {
            var next = new Dictionary<int, List<int>>();
            for (int h = 0; h < corners.Count; h++)
            {
                if (twins[h] >= 0) continue;
                int a = corners[h], b = corners[h - h % 3 + (h % 3 + 1) % 3];
                if (!trimVertices.Contains(a) || !trimVertices.Contains(b)) continue;
                foreach (var (x, y) in new[] { (a, b), (b, a) })
                {
                    if (!next.TryGetValue(x, out var l)) next[x] = l = new List<int>();
                    l.Add(y);
                }
            }
            for (int it = 0; it < iterations; it++)
            {
                var moved = new Dictionary<int, Point3D>();
                foreach (var kv in next.Where(kv => kv.Value.Count == 2))
                {
                    Point3D p = points[kv.Key], a = points[kv.Value[0]], b = points[kv.Value[1]];
                    moved[kv.Key] = p + new Vector3D(p, new Point3D((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2)) * factor;
                }
                foreach (var kv in moved) points[kv.Key] = kv.Value;
            }
        }

        /// <summary>Keeps only the parts (triangles joined by edges) that hold one of the seed triangles, and
        /// the vertices they use. Returns where each triangle went and the new index of the first seed.</summary>
        public (IndexMapping mapping, int root) KeepComponentsOfTriangles(List<int> seeds)
        {
            var keep = new bool[TriangleCount];
            var queue = new Queue<int>(seeds.Where(s => !keep[s]));
            foreach (int s in seeds) keep[s] = true;
            while (queue.Count > 0)
                foreach (int u in Neighbours(queue.Dequeue()))
                    if (!keep[u]) { keep[u] = true; queue.Enqueue(u); }

            var map = new int[TriangleCount];
            var vmap = new Dictionary<int, int>();
            var newPoints = new List<Point3D>();
            var newCorners = new List<int>();
            var newAncestors = Ancestors == null ? null : new List<int>();
            int count = 0;
            for (int t = 0; t < map.Length; t++)
            {
                if (!keep[t]) { map[t] = -1; continue; }
                map[t] = count++;
                newAncestors?.Add(Ancestors[t]);
                for (int k = 0; k < 3; k++)
                {
                    int v = Corner(t, k);
                    if (!vmap.TryGetValue(v, out int nv))
                    {
                        vmap[v] = nv = newPoints.Count;
                        newPoints.Add(points[v]);
                    }
                    newCorners.Add(nv);
                }
            }
            var newTrim = trimVertices.Where(vmap.ContainsKey).Select(v => vmap[v]).ToList();
            points.Clear();
            points.AddRange(newPoints);
            corners.Clear();
            corners.AddRange(newCorners);
            trimVertices.Clear();
            trimVertices.UnionWith(newTrim);
            Ancestors = newAncestors;
            Reconnect();
            return (new IndexMapping(map), seeds.Count > 0 ? map[seeds[0]] : -1);
        }

        public Mesh ToMesh()
        {
            var tris = new IndexTriangle[TriangleCount];
            for (int t = 0; t < tris.Length; t++)
                tris[t] = new IndexTriangle(corners[3 * t], corners[3 * t + 1], corners[3 * t + 2]);
            return new Mesh(points.Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray(), tris);
        }
    }

    /// <summary>A closed line on a half-edge mesh (the first point is not repeated at the end).</summary>
    public class PLine
    {
        public readonly HalfEdgeMesh Mesh;
        public readonly Point3D[] Points;

        public PLine(HalfEdgeMesh mesh, Point3D[] points)
        {
            Mesh = mesh;
            Points = points;
        }
    }

    /// <summary>Where each triangle of a mesh went when triangles were removed: its new index, or -1.</summary>
    public class IndexMapping
    {
        public readonly int[] ToOutput;

        public IndexMapping(int[] newIndex) => ToOutput = newIndex;
    }
}
