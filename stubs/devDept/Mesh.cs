// Stand-in for devDept.Eyeshot.Entities.Mesh of the devDept Eyeshot CAD control (not served by any registry): a
// triangle mesh that computes for real (normals, welding, edges, orientation, ray hits, plane sections and
// splits, planar extrusion and triangulation).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	/// <summary>A triangle pierced by a segment.</summary>
	public class HitTriangle
	{
		public int TriangleIndex { get; }
		public Point3D IntersectionPoint { get; }
		/// <summary>Distance from the segment's start.</summary>
		public double Distance { get; }
		public HitTriangle(Point3D p, double distance, int index) { IntersectionPoint = p; Distance = distance; TriangleIndex = index; }
	}

	public partial class Mesh : Entity
	{
		public enum natureType { Plain, Smooth, RichPlain, RichSmooth, MulticolorSmooth }
		public enum edgeStyleType { None, Free, Sharp, Boundary }

		public natureType MeshNature { get; set; } = natureType.Plain;
		public edgeStyleType EdgeStyle { get; set; } = edgeStyleType.Free;
		public IndexTriangle[] Triangles { get; set; } = new IndexTriangle[0];
		/// <summary>The normals: indexed by N1..N3 of smooth triangles, otherwise one per triangle (see UpdateNormals).</summary>
		public Vector3D[] Normals { get; set; }
		public PointF[] TextureCoords { get; set; }
		public IndexLine[] Edges { get; private set; }
		/// <summary>Radians; edges between faces turning more than this count as sharp.</summary>
		public double SmoothingAngle { get; set; } = Math.PI / 6;

		public Mesh() { }
		public Mesh(natureType nature) { MeshNature = nature; }
		public Mesh(IList<Point3D> vertices, IList<IndexTriangle> triangles)
		{
			Vertices = vertices as Point3D[] ?? vertices.ToArray();
			Triangles = triangles as IndexTriangle[] ?? triangles.ToArray();
			if (Triangles.Length > 0 && Triangles[0] is SmoothTriangle) MeshNature = Triangles[0] is RichSmoothTriangle ? natureType.RichSmooth : natureType.Smooth;
			else if (Triangles.Length > 0 && Triangles[0] is RichTriangle) MeshNature = natureType.RichPlain;
			if (Vertices.Length > 0 && Vertices[0] is PointRGB) MeshNature = natureType.MulticolorSmooth;
			UpdateBoundingBox();
		}
		public Mesh(IList<Point3D> vertices, IList<IndexTriangle> triangles, natureType nature) : this(vertices, triangles) { MeshNature = nature; }

		Vector3D FaceNormalRaw(IndexTriangle t) => Vector3D.Cross(Vertices[t.V2] - Vertices[t.V1], Vertices[t.V3] - Vertices[t.V1]);

		/// <summary>Unit normal of triangle <paramref name="i"/> (from its winding).</summary>
		public Vector3D GetTriangleNormal(int i) { var n = FaceNormalRaw(Triangles[i]); n.Normalize(); return n; }

		/// <summary>
		/// Fills Normals. Triangles with normal indices (smooth kinds) get per-vertex normals, the area-weighted average of
		/// the faces around each vertex, indexed like the vertices; otherwise Normals holds one face normal per triangle.
		/// </summary>
		public void UpdateNormals()
		{
			if (!Triangles.Any(t => t is ITriangleSupportsNormals))
			{
				Normals = Triangles.Select(t => { var f = FaceNormalRaw(t); f.Normalize(); return f; }).ToArray();
				return;
			}
			var n = new Vector3D[Vertices.Length];
			for (int i = 0; i < n.Length; i++) n[i] = new Vector3D();
			foreach (var t in Triangles)
			{
				var f = FaceNormalRaw(t);
				foreach (var v in new[] { t.V1, t.V2, t.V3 }) { n[v].X += f.X; n[v].Y += f.Y; n[v].Z += f.Z; }
			}
			foreach (var v in n) v.Normalize();
			Normals = n;
			foreach (var t in Triangles.OfType<ITriangleSupportsNormals>()) { var it = (IndexTriangle)t; t.N1 = it.V1; t.N2 = it.V2; t.N3 = it.V3; }
		}

		/// <summary>Reverses every triangle's winding and the normals.</summary>
		public void FlipNormal()
		{
			foreach (var t in Triangles) t.Flip();
			if (Normals != null) foreach (var n in Normals) n?.Negate();
		}

		/// <summary>The triangles on each edge, keyed by its vertex indices in ascending order.</summary>
		Dictionary<(int, int), List<int>> EdgeTriangles()
		{
			var res = new Dictionary<(int, int), List<int>>();
			for (int i = 0; i < Triangles.Length; i++)
				foreach (var (a, b) in TriEdges(Triangles[i]))
				{
					var k = a < b ? (a, b) : (b, a);
					if (!res.TryGetValue(k, out var l)) res[k] = l = new List<int>();
					l.Add(i);
				}
			return res;
		}

		/// <summary>
		/// Makes the winding consistent across shared edges (each connected piece from its first triangle), then turns
		/// closed pieces outward. Returns true when some triangle was flipped.
		/// </summary>
		public bool FixNormals()
		{
			var edgeTris = EdgeTriangles();
			var seen = new bool[Triangles.Length];
			bool flipped = false;
			for (int s = 0; s < Triangles.Length; s++)
			{
				if (seen[s]) continue;
				var piece = new List<int>();
				var queue = new Queue<int>();
				queue.Enqueue(s); seen[s] = true;
				while (queue.Count > 0)
				{
					var i = queue.Dequeue();
					piece.Add(i);
					foreach (var (a, b) in TriEdges(Triangles[i]))
						foreach (var j in edgeTris[a < b ? (a, b) : (b, a)])
						{
							if (seen[j]) continue;
							// A consistent neighbour walks the shared edge the other way (b to a).
							if (TriEdges(Triangles[j]).Any(e => e.Item1 == a && e.Item2 == b)) { Triangles[j].Flip(); flipped = true; }
							seen[j] = true;
							queue.Enqueue(j);
						}
				}
				bool closed = piece.All(i => TriEdges(Triangles[i]).All(e => edgeTris[e.Item1 < e.Item2 ? (e.Item1, e.Item2) : (e.Item2, e.Item1)].Count == 2));
				if (closed && SignedVolume(piece) < 0) { foreach (var i in piece) Triangles[i].Flip(); flipped = true; }
			}
			if (flipped && Normals != null) UpdateNormals();
			return flipped;
		}

		static IEnumerable<(int, int)> TriEdges(IndexTriangle t) { yield return (t.V1, t.V2); yield return (t.V2, t.V3); yield return (t.V3, t.V1); }

		double SignedVolume(IEnumerable<int> tris)
		{
			double v = 0;
			foreach (var i in tris)
			{
				var t = Triangles[i];
				v += Vector3D.Dot(Vertices[t.V1].AsVector, Vector3D.Cross(Vertices[t.V2].AsVector, Vertices[t.V3].AsVector));
			}
			return v / 6;
		}

		/// <summary>Merges vertices at the same position and drops triangles that become degenerate.</summary>
		public void Weld()
		{
			var map = new Dictionary<(double, double, double), int>();
			var remap = new int[Vertices.Length];
			var nv = new List<Point3D>();
			for (int i = 0; i < Vertices.Length; i++)
			{
				var p = Vertices[i];
				var k = (p.X, p.Y, p.Z);
				if (!map.TryGetValue(k, out var j)) { j = nv.Count; map[k] = j; nv.Add(p); }
				remap[i] = j;
			}
			var tris = new List<IndexTriangle>();
			foreach (var t in Triangles)
			{
				t.V1 = remap[t.V1]; t.V2 = remap[t.V2]; t.V3 = remap[t.V3];
				if (t.V1 != t.V2 && t.V2 != t.V3 && t.V3 != t.V1) tris.Add(t);
			}
			Vertices = nv.ToArray();
			Triangles = tris.ToArray();
			Edges = null;
			if (Normals != null) UpdateNormals();
			UpdateBoundingBox();
		}

		/// <summary>
		/// Fills Edges by the edge style: Free gives the edges used by one triangle only (the open boundary), Sharp adds
		/// those between faces turning more than SmoothingAngle, Boundary gives every distinct edge.
		/// </summary>
		public void ComputeEdges()
		{
			var count = EdgeTriangles();
			var res = new List<IndexLine>();
			foreach (var kv in count)
			{
				bool take = EdgeStyle == edgeStyleType.Boundary || kv.Value.Count == 1;
				if (!take && EdgeStyle == edgeStyleType.Sharp && kv.Value.Count == 2)
					take = Vector3D.AngleBetween(FaceNormalRaw(Triangles[kv.Value[0]]), FaceNormalRaw(Triangles[kv.Value[1]])) > SmoothingAngle;
				if (take) res.Add(new IndexLine(kv.Key.Item1, kv.Key.Item2));
			}
			Edges = res.ToArray();
		}

		public override void TransformBy(Transformation t)
		{
			foreach (var p in Vertices) p.TransformBy(t);
			// Normals follow the inverse transpose of the linear part, so they stay perpendicular under uneven scaling.
			var inv = t.Clone(); inv[0, 3] = inv[1, 3] = inv[2, 3] = 0; inv[3, 0] = inv[3, 1] = inv[3, 2] = 0; inv[3, 3] = 1;
			if (Normals != null && Transformation.Invert4(inv.Matrix, out var m))
				for (int i = 0; i < Normals.Length; i++)
				{
					var n = Normals[i];
					if (n == null) continue;
					var r = new Vector3D(m[0, 0] * n.X + m[1, 0] * n.Y + m[2, 0] * n.Z, m[0, 1] * n.X + m[1, 1] * n.Y + m[2, 1] * n.Z, m[0, 2] * n.X + m[1, 2] * n.Y + m[2, 2] * n.Z);
					r.Normalize();
					Normals[i] = r;
				}
			// A mirroring transformation reverses the winding, so the faces are turned back outward.
			double det = t[0, 0] * (t[1, 1] * t[2, 2] - t[1, 2] * t[2, 1]) - t[0, 1] * (t[1, 0] * t[2, 2] - t[1, 2] * t[2, 0]) + t[0, 2] * (t[1, 0] * t[2, 1] - t[1, 1] * t[2, 0]);
			if (det < 0) foreach (var tr in Triangles) tr.Flip();
			UpdateBoundingBox();
		}

		/// <summary>Triangles that the segment crosses (transformed by <paramref name="transform"/>), nearest to its start first.</summary>
		public List<HitTriangle> FindClosestTriangle(Transformation transform, Segment3D segment)
		{
			var hits = new List<HitTriangle>();
			var v = transform == null || transform.IsIdentity() ? Vertices : Vertices.Select(p => transform * p).ToArray();
			Point3D o = segment.P0;
			var d = segment.P1 - segment.P0;
			for (int i = 0; i < Triangles.Length; i++)
			{
				var t = Triangles[i];
				if (RayTriangle(o, d, v[t.V1], v[t.V2], v[t.V3], out var s) && s >= 0 && s <= 1)
					hits.Add(new HitTriangle(o + d * s, s * d.Length, i));
			}
			return hits.OrderBy(h => h.Distance).ToList();
		}

		/// <summary>Moller-Trumbore: parameter s along o + s d where the line meets the triangle.</summary>
		internal static bool RayTriangle(Point3D o, Vector3D d, Point3D a, Point3D b, Point3D c, out double s)
		{
			s = 0;
			Vector3D e1 = b - a, e2 = c - a;
			var p = Vector3D.Cross(d, e2);
			var det = Vector3D.Dot(e1, p);
			if (Math.Abs(det) < 1e-18) return false;
			var tv = o - a;
			var u = Vector3D.Dot(tv, p) / det;
			if (u < -1e-12 || u > 1 + 1e-12) return false;
			var q = Vector3D.Cross(tv, e1);
			var w = Vector3D.Dot(d, q) / det;
			if (w < -1e-12 || u + w > 1 + 1e-12) return false;
			s = Vector3D.Dot(e2, q) / det;
			return true;
		}

		/// <summary>The polylines where the plane cuts the mesh (closed loops end where they start).</summary>
		public LinearPath[] Section(Plane plane, double tolerance)
		{
			var dist = Vertices.Select(p => plane.DistanceTo(p)).ToArray();
			for (int i = 0; i < dist.Length; i++) if (Math.Abs(dist[i]) <= tolerance) dist[i] = 0;
			// Each cut point is keyed by the edge it lies on (or the vertex lying on the plane).
			var points = new Dictionary<(int, int), Point3D>();
			(int, int) Key(int a, int b)
			{
				if (dist[a] == 0) return (a, a);
				if (dist[b] == 0) return (b, b);
				var k = a < b ? (a, b) : (b, a);
				if (!points.ContainsKey(k)) points[k] = Vertices[a] + (Vertices[b] - Vertices[a]) * (dist[a] / (dist[a] - dist[b]));
				return k;
			}
			var segs = new List<((int, int), (int, int))>();
			foreach (var t in Triangles)
			{
				var ends = new List<(int, int)>();
				foreach (var (a, b) in TriEdges(t))
				{
					(int, int) key;
					if (dist[a] == 0) key = (a, a);
					else if (dist[a] * dist[b] < 0) key = Key(a, b);
					else continue;
					if (!ends.Contains(key)) ends.Add(key);
				}
				if (ends.Count == 2) segs.Add((ends[0], ends[1]));
			}
			foreach (var s in segs) foreach (var k in new[] { s.Item1, s.Item2 }) if (k.Item1 == k.Item2 && !points.ContainsKey(k)) points[k] = (Point3D)Vertices[k.Item1].Clone();
			segs = segs.Where(s => !s.Item1.Equals(s.Item2)).Distinct().ToList();
			var adj = new Dictionary<(int, int), List<int>>();
			for (int i = 0; i < segs.Count; i++)
				foreach (var k in new[] { segs[i].Item1, segs[i].Item2 })
				{
					if (!adj.TryGetValue(k, out var l)) adj[k] = l = new List<int>();
					l.Add(i);
				}
			var used = new bool[segs.Count];
			var res = new List<LinearPath>();
			// Open chains start at an end used once; the rest are loops.
			var starts = adj.Where(kv => kv.Value.Count == 1).Select(kv => kv.Key).Concat(segs.Select(s => s.Item1)).ToList();
			foreach (var start in starts)
			{
				if (!adj[start].Any(i => !used[i])) continue;
				var chain = new List<(int, int)> { start };
				var cur = start;
				while (true)
				{
					var next = adj[cur].FirstOrDefault(i => !used[i]);
					if (adj[cur].All(i => used[i])) break;
					used[next] = true;
					cur = segs[next].Item1.Equals(cur) ? segs[next].Item2 : segs[next].Item1;
					chain.Add(cur);
				}
				if (chain.Count > 1) res.Add(new LinearPath(chain.Select(k => (Point3D)points[k].Clone()).ToArray()));
			}
			return res.ToArray();
		}

		/// <summary>
		/// Cuts the mesh along the plane: result[0] holds the triangles on the normal's side, result[1] the others.
		/// Returns None when the plane crosses the mesh and Generic when the mesh lies on one side.
		/// </summary>
		public booleanFailureType SplitBy(Plane plane, out Mesh[] result) => SplitBy(plane, false, out result);
		public booleanFailureType SplitBy(Plane plane, bool closeHoles, out Mesh[] result)
		{
			var verts = Vertices.ToList();
			var dist = Vertices.Select(p => plane.DistanceTo(p)).ToList();
			var cut = new Dictionary<(int, int), int>();
			int CutPoint(int a, int b)
			{
				var k = a < b ? (a, b) : (b, a);
				if (cut.TryGetValue(k, out var i)) return i;
				var p = Vertices[a] + (Vertices[b] - Vertices[a]) * (dist[a] / (dist[a] - dist[b]));
				verts.Add(p); dist.Add(0);
				return cut[k] = verts.Count - 1;
			}
			bool smooth = Triangles.Any(t => t is ITriangleSupportsNormals);
			IndexTriangle Tri(int a, int b, int c) => smooth ? new SmoothTriangle(a, b, c) : new IndexTriangle(a, b, c);
			var above = new List<IndexTriangle>();
			var below = new List<IndexTriangle>();
			foreach (var t in Triangles)
			{
				var ids = new[] { t.V1, t.V2, t.V3 };
				var side = ids.Select(i => Math.Sign(dist[i])).ToArray();
				if (side.All(s => s >= 0)) { above.Add(Tri(t.V1, t.V2, t.V3)); continue; }
				if (side.All(s => s <= 0)) { below.Add(Tri(t.V1, t.V2, t.V3)); continue; }
				// Walk the triangle's outline, inserting cut points, and split it into its two sides.
				var pos = new List<int>();
				var neg = new List<int>();
				for (int e = 0; e < 3; e++)
				{
					int a = ids[e], b = ids[(e + 1) % 3];
					if (dist[a] >= 0) pos.Add(a);
					if (dist[a] <= 0) neg.Add(a);
					if (dist[a] * dist[b] < 0) { var c = CutPoint(a, b); pos.Add(c); neg.Add(c); }
				}
				for (int k = 1; k + 1 < pos.Count; k++) above.Add(Tri(pos[0], pos[k], pos[k + 1]));
				for (int k = 1; k + 1 < neg.Count; k++) below.Add(Tri(neg[0], neg[k], neg[k + 1]));
			}
			Mesh Part(List<IndexTriangle> tris)
			{
				var m = new Mesh(verts.Select(p => (Point3D)p.Clone()).ToArray(), tris.ToArray());
				m.CopyAttributes(this);
				m.MeshNature = smooth ? natureType.Smooth : natureType.Plain;
				m.RemoveUnusedVertices();
				if (closeHoles) m = m.CapOpenings();
				m.UpdateNormals();
				return m;
			}
			if (above.Count == 0 || below.Count == 0) { result = new[] { Part(above.Count == 0 ? below : above) }; return booleanFailureType.Generic; }
			result = new[] { Part(above), Part(below) };
			return booleanFailureType.None;
		}

		internal void RemoveUnusedVertices()
		{
			var map = Enumerable.Repeat(-1, Vertices.Length).ToArray();
			var nv = new List<Point3D>();
			foreach (var t in Triangles)
			{
				foreach (var v in new[] { t.V1, t.V2, t.V3 }) if (map[v] < 0) { map[v] = nv.Count; nv.Add(Vertices[v]); }
				t.V1 = map[t.V1]; t.V2 = map[t.V2]; t.V3 = map[t.V3];
			}
			Vertices = nv.ToArray();
			Normals = null;
			UpdateBoundingBox();
		}

		/// <summary>A copy with each open boundary loop closed by a fan around its centroid.</summary>
		internal Mesh CapOpenings()
		{
			var m = new Mesh(CloneAll(Vertices), Triangles.Select(t => new IndexTriangle(t.V1, t.V2, t.V3)).ToList());
			m.Weld();
			var next = new Dictionary<int, int>();
			var count = new Dictionary<(int, int), int>();
			foreach (var t in m.Triangles) foreach (var (a, b) in TriEdges(t)) { var k = a < b ? (a, b) : (b, a); count[k] = count.TryGetValue(k, out var c) ? c + 1 : 1; }
			foreach (var t in m.Triangles) foreach (var (a, b) in TriEdges(t)) if (count[a < b ? (a, b) : (b, a)] == 1) next[b] = a;
			var verts = m.Vertices.ToList();
			var tris = m.Triangles.ToList();
			while (next.Count > 0)
			{
				var start = next.Keys.First();
				var loop = new List<int> { start };
				var cur = start;
				while (next.TryGetValue(cur, out var n) && n != start && loop.Count <= next.Count) { loop.Add(n); cur = n; }
				foreach (var i in loop) next.Remove(i);
				if (loop.Count < 3) continue;
				var c = new Point3D(loop.Average(i => verts[i].X), loop.Average(i => verts[i].Y), loop.Average(i => verts[i].Z));
				verts.Add(c);
				for (int i = 0; i < loop.Count; i++) tris.Add(new IndexTriangle(loop[i], loop[(i + 1) % loop.Count], verts.Count - 1));
			}
			var r = new Mesh(verts.ToArray(), tris.ToArray());
			r.CopyAttributes(this);
			return r;
		}

		/// <summary>
		/// Extrudes an open mesh: the vertices are copied, moved by the vector and appended after the originals; the copy
		/// gets the faces reversed and the open boundary gets side walls, closing the body.
		/// </summary>
		public void ExtrudePlanar(Vector3D amount)
		{
			int n = Vertices.Length;
			var verts = Vertices.Concat(Vertices.Select(p => p + amount)).ToArray();
			var tris = Triangles.Select(t => new IndexTriangle(t.V1, t.V2, t.V3)).ToList();
			foreach (var t in Triangles) tris.Add(new IndexTriangle(t.V1 + n, t.V3 + n, t.V2 + n));
			ComputeEdgesDirected(out var boundary);
			foreach (var (a, b) in boundary) { tris.Add(new IndexTriangle(b, a, a + n)); tris.Add(new IndexTriangle(b, a + n, b + n)); }
			Vertices = verts;
			Triangles = tris.ToArray();
			if (SignedVolume(Enumerable.Range(0, Triangles.Length)) < 0) foreach (var t in Triangles) t.Flip();
			Normals = null;
			Edges = null;
			UpdateBoundingBox();
		}
		public void ExtrudePlanar(double dx, double dy, double dz) => ExtrudePlanar(new Vector3D(dx, dy, dz));

		void ComputeEdgesDirected(out List<(int, int)> boundary)
		{
			var count = new Dictionary<(int, int), int>();
			foreach (var t in Triangles) foreach (var (a, b) in TriEdges(t)) { var k = a < b ? (a, b) : (b, a); count[k] = count.TryGetValue(k, out var c) ? c + 1 : 1; }
			boundary = new List<(int, int)>();
			foreach (var t in Triangles) foreach (var (a, b) in TriEdges(t)) if (count[a < b ? (a, b) : (b, a)] == 1) boundary.Add((a, b));
		}

		/// <summary>Triangulates a simple polygon given in the plane's coordinates (ear clipping).</summary>
		public static Mesh CreatePlanar(Plane plane, IList<Point2D> outline, natureType nature)
		{
			var pts = outline.Select(p => new Point2D(p.X, p.Y)).ToList();
			if (pts.Count > 1 && pts[0].DistanceTo(pts[pts.Count - 1]) < 1e-12) pts.RemoveAt(pts.Count - 1);
			double area = 0;
			for (int i = 0; i < pts.Count; i++) { var a = pts[i]; var b = pts[(i + 1) % pts.Count]; area += a.X * b.Y - b.X * a.Y; }
			var idx = Enumerable.Range(0, pts.Count).ToList();
			if (area < 0) idx.Reverse();
			var tris = new List<IndexTriangle>();
			double Cross(Point2D o, Point2D a, Point2D b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
			int guard = 0;
			while (idx.Count > 3 && guard++ < 100000)
			{
				bool clipped = false;
				for (int i = 0; i < idx.Count; i++)
				{
					int ia = idx[(i + idx.Count - 1) % idx.Count], ib = idx[i], ic = idx[(i + 1) % idx.Count];
					Point2D a = pts[ia], b = pts[ib], c = pts[ic];
					if (Cross(a, b, c) <= 0) continue;
					bool inside = idx.Any(j => j != ia && j != ib && j != ic && Cross(a, b, pts[j]) >= 0 && Cross(b, c, pts[j]) >= 0 && Cross(c, a, pts[j]) >= 0);
					if (inside) continue;
					tris.Add(new IndexTriangle(ia, ib, ic));
					idx.RemoveAt(i);
					clipped = true;
					break;
				}
				if (!clipped) break;
			}
			if (idx.Count == 3) tris.Add(new IndexTriangle(idx[0], idx[1], idx[2]));
			var m = new Mesh(pts.Select(p => plane.PointAt(p)).ToArray(), tris.ToArray()) { MeshNature = nature };
			m.UpdateNormals();
			return m;
		}
		public static Mesh CreatePlanar(Plane plane, IList<Point3D> outline, natureType nature) => CreatePlanar(plane, outline.Select(p => plane.Project(p)).ToList(), nature);

		public Solid ConvertToSolid() => Solid.FromTriangles(Vertices, Triangles, SmoothingAngle);

		public override object Clone()
		{
			var m = new Mesh(CloneAll(Vertices), Triangles.Select(t => (IndexTriangle)t.Clone()).ToArray())
			{
				MeshNature = MeshNature, EdgeStyle = EdgeStyle, SmoothingAngle = SmoothingAngle,
				Normals = Normals?.Select(n => (Vector3D)n?.Clone()).ToArray(), TextureCoords = (PointF[])TextureCoords?.Clone(),
			};
			m.CopyAttributes(this);
			return m;
		}
	}
}
