// Stand-in for the solid boolean operations of the devDept Eyeshot CAD control (Solid.Difference, Solid.Intersection;
// not served by any registry): constructive solid geometry on the triangles with BSP trees (the csg.js method),
// limited to the triangles near the other solid's bounding box (Difference); Intersection splits each triangle only by the
// planes of the other's triangles near it (found through a grid) and keeps the pieces inside the other.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Solid
	{
		const double Eps = 1e-7;

		sealed class Poly
		{
			public readonly List<Point3D> V;
			public readonly Vector3D N;
			public readonly double W;
			public Poly(List<Point3D> v, Vector3D n, double w) { V = v; N = n; W = w; }
			public static Poly From(List<Point3D> v)
			{
				var n = Vector3D.Cross(v[1] - v[0], v[2] - v[0]);
				return n.Normalize() ? new Poly(v, n, Vector3D.Dot(n, v[0])) : null;
			}
			public Poly Flipped() { var v = new List<Point3D>(V); v.Reverse(); return new Poly(v, -N, -W); }
		}

		/// <summary>Splits <paramref name="p"/> by the plane of <paramref name="s"/> into the four lists (coplanar ones by facing).</summary>
		static void Split(Poly s, Poly p, List<Poly> cf, List<Poly> cb, List<Poly> f, List<Poly> b)
		{
			int all = 0;
			var types = new int[p.V.Count];
			for (int i = 0; i < p.V.Count; i++)
			{
				var t = Vector3D.Dot(s.N, p.V[i]) - s.W;
				types[i] = t < -Eps ? 2 : t > Eps ? 1 : 0;
				all |= types[i];
			}
			if (all == 0) (Vector3D.Dot(s.N, p.N) > 0 ? cf : cb).Add(p);
			else if (all == 1) f.Add(p);
			else if (all == 2) b.Add(p);
			else
			{
				var fv = new List<Point3D>(); var bv = new List<Point3D>();
				for (int i = 0; i < p.V.Count; i++)
				{
					int j = (i + 1) % p.V.Count, ti = types[i], tj = types[j];
					Point3D vi = p.V[i], vj = p.V[j];
					if (ti != 2) fv.Add(vi);
					if (ti != 1) bv.Add(vi);
					if ((ti | tj) == 3)
					{
						// Computed from the edge's lesser end, so both triangles of an edge get the same point.
						var (u, w) = Less(vi, vj) ? (vi, vj) : (vj, vi);
						var t = (s.W - Vector3D.Dot(s.N, u)) / Vector3D.Dot(s.N, w - u);
						var c = u + (w - u) * t;
						fv.Add(c); bv.Add(c);
					}
				}
				if (fv.Count >= 3) f.Add(new Poly(fv, p.N, p.W));
				if (bv.Count >= 3) b.Add(new Poly(bv, p.N, p.W));
			}
		}

		static bool Less(Point3D a, Point3D b) => a.X != b.X ? a.X < b.X : a.Y != b.Y ? a.Y < b.Y : a.Z < b.Z;

		sealed class Node
		{
			Poly plane;
			Node front, back;
			readonly List<Poly> polys = new List<Poly>();
			public Node(List<Poly> p) { Build(p); }
			public void Invert()
			{
				for (int i = 0; i < polys.Count; i++) polys[i] = polys[i].Flipped();
				plane = plane?.Flipped();
				front?.Invert(); back?.Invert();
				(front, back) = (back, front);
			}
			public List<Poly> Clip(List<Poly> ps)
			{
				if (plane == null) return new List<Poly>(ps);
				var f = new List<Poly>(); var b = new List<Poly>();
				foreach (var p in ps) Split(plane, p, f, b, f, b);
				f = front != null ? front.Clip(f) : f;
				b = back != null ? back.Clip(b) : new List<Poly>();
				f.AddRange(b);
				return f;
			}
			public void ClipTo(Node n)
			{
				var kept = n.Clip(polys); polys.Clear(); polys.AddRange(kept);
				front?.ClipTo(n); back?.ClipTo(n);
			}
			public List<Poly> All()
			{
				var l = new List<Poly>(polys);
				if (front != null) l.AddRange(front.All());
				if (back != null) l.AddRange(back.All());
				return l;
			}
			public void Build(List<Poly> ps)
			{
				if (ps.Count == 0) return;
				if (plane == null) plane = ps[0];
				var f = new List<Poly>(); var b = new List<Poly>();
				foreach (var p in ps) Split(plane, p, polys, polys, f, b);
				if (f.Count > 0) { if (front == null) front = new Node(f); else front.Build(f); }
				if (b.Count > 0) { if (back == null) back = new Node(b); else back.Build(b); }
			}
		}

		List<Poly> Polys(Func<IndexTriangle, bool> keep) => Triangles.Where(keep)
			.Select(t => Poly.From(new List<Point3D> { Vertices[t.V1], Vertices[t.V2], Vertices[t.V3] })).Where(p => p != null).ToList();

		bool Near(IndexTriangle t, Point3D min, Point3D max)
		{
			var v = new[] { Vertices[t.V1], Vertices[t.V2], Vertices[t.V3] };
			double m = 1e-3 * Math.Max(1, min.DistanceTo(max));
			return v.Max(p => p.X) >= min.X - m && v.Min(p => p.X) <= max.X + m && v.Max(p => p.Y) >= min.Y - m && v.Min(p => p.Y) <= max.Y + m
				&& v.Max(p => p.Z) >= min.Z - m && v.Min(p => p.Z) <= max.Z + m;
		}

		static Solid FromPolys(IEnumerable<Poly> ps)
		{
			var v = new List<Point3D>(); var t = new List<IndexTriangle>();
			foreach (var p in ps)
			{
				int b = v.Count;
				v.AddRange(p.V.Select(q => new Point3D(q.X, q.Y, q.Z)));
				for (int i = 1; i + 1 < p.V.Count; i++) t.Add(new IndexTriangle(b, b + i, b + i + 1));
			}
			var m = new Mesh(v.ToArray(), t.ToArray());
			m.Weld();
			return new Solid(m.Vertices, m.Triangles);
		}

		/// <summary>Runs the recursive tree work on a thread with a large stack (the trees can be deep).</summary>
		static T Deep<T>(Func<T> f)
		{
			T r = default; Exception ex = null;
			var th = new Thread(() => { try { r = f(); } catch (Exception e) { ex = e; } }, 512 * 1024 * 1024);
			th.Start(); th.Join();
			if (ex != null) throw ex;
			return r;
		}

		/// <summary>The part of <paramref name="a"/> outside <paramref name="b"/>, closed by b's walls.</summary>
		public static Solid[] Difference(Solid a, Solid b, double tolerance) => Deep(() =>
		{
			a.UpdateBoundingBox(); b.UpdateBoundingBox();
			var far = a.Polys(t => !a.Near(t, b.BoxMin, b.BoxMax));
			var A = new Node(a.Polys(t => a.Near(t, b.BoxMin, b.BoxMax)));
			var B = new Node(b.Polys(t => true));
			A.Invert(); A.ClipTo(B); B.ClipTo(A); B.Invert(); B.ClipTo(A); B.Invert(); A.Build(B.All()); A.Invert();
			return new[] { FromPolys(far.Concat(A.All())) };
		});

		(Point3D min, Point3D max)[] Boxes() => Triangles.Select(t =>
		{
			Point3D a = Vertices[t.V1], b = Vertices[t.V2], c = Vertices[t.V3];
			return (new Point3D(Math.Min(a.X, Math.Min(b.X, c.X)), Math.Min(a.Y, Math.Min(b.Y, c.Y)), Math.Min(a.Z, Math.Min(b.Z, c.Z))),
				new Point3D(Math.Max(a.X, Math.Max(b.X, c.X)), Math.Max(a.Y, Math.Max(b.Y, c.Y)), Math.Max(a.Z, Math.Max(b.Z, c.Z))));
		}).ToArray();

		static bool Overlap((Point3D min, Point3D max) a, (Point3D min, Point3D max) b, double m) =>
			a.max.X >= b.min.X - m && a.min.X <= b.max.X + m && a.max.Y >= b.min.Y - m && a.min.Y <= b.max.Y + m && a.max.Z >= b.min.Z - m && a.min.Z <= b.max.Z + m;

		/// <summary>The triangles whose boxes (widened by <paramref name="m"/>) meet each cell of a grid over X and Z.</summary>
		sealed class Grid
		{
			readonly double x0, z0, h; readonly int nx, nz; readonly List<int>[] cells; readonly int[] stamp; int round;
			public Grid(Solid s, (Point3D min, Point3D max)[] boxes, double m)
			{
				Point3D min = s.BoxMin, max = s.BoxMax;
				x0 = min.X - m; z0 = min.Z - m;
				h = Math.Max(1e-6, Math.Sqrt((max.X - min.X + 2 * m) * (max.Z - min.Z + 2 * m) / Math.Max(1, boxes.Length)));
				nx = Math.Min(2000, (int)((max.X - x0 + m) / h) + 1); nz = Math.Min(2000, (int)((max.Z - z0 + m) / h) + 1);
				cells = new List<int>[nx * nz]; stamp = new int[boxes.Length];
				for (int i = 0; i < boxes.Length; i++)
					for (int a = X(boxes[i].min.X - m); a <= X(boxes[i].max.X + m); a++)
						for (int b = Z(boxes[i].min.Z - m); b <= Z(boxes[i].max.Z + m); b++)
							if (Meets(s, s.Triangles[i], x0 + a * h - m, z0 + b * h - m, x0 + (a + 1) * h + m, z0 + (b + 1) * h + m))
								(cells[a * nz + b] ?? (cells[a * nz + b] = new List<int>())).Add(i);
			}
			/// <summary>Whether the triangle seen from above (along Y) meets the rectangle: no triangle edge separates them.</summary>
			static bool Meets(Solid s, IndexTriangle t, double xa, double za, double xb, double zb)
			{
				var v = new[] { s.Vertices[t.V1], s.Vertices[t.V2], s.Vertices[t.V3] };
				for (int k = 0; k < 3; k++)
				{
					Point3D p = v[k], q = v[(k + 1) % 3], r = v[(k + 2) % 3];
					double nx = p.Z - q.Z, nz = q.X - p.X, d = nx * p.X + nz * p.Z, side = nx * r.X + nz * r.Z - d;
					if (side == 0) continue;
					double lo = Math.Min(nx * xa, nx * xb) + Math.Min(nz * za, nz * zb) - d, hi = Math.Max(nx * xa, nx * xb) + Math.Max(nz * za, nz * zb) - d;
					if (side > 0 ? hi < 0 : lo > 0) return false;
				}
				return true;
			}
			int X(double x) => Math.Max(0, Math.Min(nx - 1, (int)((x - x0) / h)));
			int Z(double z) => Math.Max(0, Math.Min(nz - 1, (int)((z - z0) / h)));
			/// <summary>Each triangle whose cells meet the box, once.</summary>
			public IEnumerable<int> Near(Point3D min, Point3D max)
			{
				round++;
				for (int a = X(min.X); a <= X(max.X); a++)
					for (int b = Z(min.Z); b <= Z(max.Z); b++)
						if (cells[a * nz + b] != null)
							foreach (var i in cells[a * nz + b])
								if (stamp[i] != round) { stamp[i] = round; yield return i; }
			}
		}

		/// <summary>
		/// Whether <paramref name="p"/> lies inside this closed solid: the parity of the crossings of a ray going up (Y),
		/// tilted slightly so that it meets no edge exactly, with the triangles <paramref name="grid"/> gives near it.
		/// </summary>
		bool Contains(Point3D p, Grid grid)
		{
			var near = grid.Near(p, p).ToList();
			// A ray that passes within rounding of an edge may miscount: then the next tilt is tried.
			foreach (var (dx, dy, dz) in new[] { (0.0011, 1.0, 0.0013), (-0.0012, 1.0, 0.0007), (0.0005, 1.0, -0.0012) })
			{
				int n = 0; bool unsure = false;
				foreach (var i in near)
				{
					var t = Triangles[i];
					Point3D a = Vertices[t.V1], b = Vertices[t.V2], c = Vertices[t.V3];
					double e1x = b.X - a.X, e1y = b.Y - a.Y, e1z = b.Z - a.Z, e2x = c.X - a.X, e2y = c.Y - a.Y, e2z = c.Z - a.Z;
					double px = dy * e2z - dz * e2y, py = dz * e2x - dx * e2z, pz = dx * e2y - dy * e2x;
					double det = e1x * px + e1y * py + e1z * pz;
					if (Math.Abs(det) < 1e-15) continue;
					double sx = p.X - a.X, sy = p.Y - a.Y, sz = p.Z - a.Z;
					double u = (sx * px + sy * py + sz * pz) / det;
					if (u < -1e-9 || u > 1 + 1e-9) continue;
					double qx = sy * e1z - sz * e1y, qy = sz * e1x - sx * e1z, qz = sx * e1y - sy * e1x;
					double v = (dx * qx + dy * qy + dz * qz) / det;
					if (v < -1e-9 || u + v > 1 + 1e-9 || (e2x * qx + e2y * qy + e2z * qz) / det <= 0) continue;
					if (u < 1e-9 || v < 1e-9 || u + v > 1 - 1e-9) unsure = true;
					else n++;
				}
				if (!unsure) return (n & 1) == 1;
			}
			return false;
		}

		/// <summary>Whether the plane of <paramref name="s"/> has vertices of <paramref name="p"/> on both sides.</summary>
		static bool Crosses(Poly s, Poly p)
		{
			bool front = false, back = false;
			foreach (var v in p.V) { var t = Vector3D.Dot(s.N, v) - s.W; front |= t > Eps; back |= t < -Eps; }
			return front && back;
		}

		/// <summary>
		/// The pieces of this solid's surface inside <paramref name="other"/>: each triangle is split only by the planes of the
		/// other's triangles whose boxes meet its own, and each piece kept by whether its centre lies inside the other.
		/// </summary>
		List<Poly> PartsInside(Solid other)
		{
			var boxes = Boxes(); var oBoxes = other.Boxes();
			var oPolys = other.Triangles.Select(t => Poly.From(new List<Point3D> { other.Vertices[t.V1], other.Vertices[t.V2], other.Vertices[t.V3] })).ToArray();
			double m = 1e-6 * Math.Max(1, other.BoxMin.DistanceTo(other.BoxMax));
			// Widened by the ray's sideways drift over the other's height, so the grid serves both searches.
			var grid = new Grid(other, oBoxes, m + 0.0013 * (other.BoxMax.Y - other.BoxMin.Y));
			var res = new List<Poly>();
			for (int i = 0; i < Triangles.Length; i++)
			{
				var t = Triangles[i];
				var p = Poly.From(new List<Point3D> { Vertices[t.V1], Vertices[t.V2], Vertices[t.V3] });
				if (p == null) continue;
				var parts = new List<Poly> { p };
				if (Overlap(boxes[i], (other.BoxMin, other.BoxMax), m))
					foreach (var j in grid.Near(boxes[i].min, boxes[i].max).ToList())
						if (oPolys[j] != null && Overlap(boxes[i], oBoxes[j], m) && Crosses(oPolys[j], p))
						{
							var next = new List<Poly>();
							foreach (var q in parts) Split(oPolys[j], q, next, next, next, next);
							parts = next;
						}
				foreach (var q in parts)
					if (other.Contains(new Point3D(q.V.Average(v => v.X), q.V.Average(v => v.Y), q.V.Average(v => v.Z)), grid)) res.Add(q);
			}
			return res;
		}

		/// <summary>Splits triangles that have another vertex on an unshared edge (the T-junctions that splitting leaves).</summary>
		static IndexTriangle[] MendJunctions(Point3D[] v, IndexTriangle[] tris)
		{
			for (int pass = 0; pass < 4; pass++)
			{
				var edges = new HashSet<(int, int)>();
				foreach (var t in tris) { edges.Add((t.V1, t.V2)); edges.Add((t.V2, t.V3)); edges.Add((t.V3, t.V1)); }
				var ends = edges.Where(e => !edges.Contains((e.Item2, e.Item1))).SelectMany(e => new[] { e.Item1, e.Item2 }).Distinct().OrderBy(e => v[e].X).ToArray();
				var endX = ends.Select(e => v[e].X).ToArray();
				var res = new List<IndexTriangle>();
				bool changed = false;
				foreach (var t in tris)
				{
					var vs = new[] { t.V1, t.V2, t.V3 };
					bool split = false;
					for (int k = 0; k < 3 && !split; k++)
					{
						int a = vs[k], b = vs[(k + 1) % 3], c = vs[(k + 2) % 3];
						if (edges.Contains((b, a))) continue;
						var ab = v[b] - v[a];
						var l2 = Vector3D.Dot(ab, ab);
						int from = Array.BinarySearch(endX, Math.Min(v[a].X, v[b].X) - 1e-7);
						from = from < 0 ? ~from : from;
						while (from > 0 && endX[from - 1] >= Math.Min(v[a].X, v[b].X) - 1e-7) from--;
						var on = new List<(int e, double s)>();
						for (int q = from; q < ends.Length && endX[q] <= Math.Max(v[a].X, v[b].X) + 1e-7; q++)
						{
							int e = ends[q];
							var s = Vector3D.Dot(v[e] - v[a], ab) / l2;
							if (e != a && e != b && s > 0 && s < 1 && v[e].DistanceTo(v[a]) > 1e-7 && v[e].DistanceTo(v[b]) > 1e-7 && v[e].DistanceTo(v[a] + ab * s) < 1e-7) on.Add((e, s));
						}
						if (on.Count == 0) continue;
						var seq = new[] { a }.Concat(on.OrderBy(x => x.s).Select(x => x.e)).Concat(new[] { b }).ToArray();
						for (int q = 0; q + 1 < seq.Length; q++) res.Add(new IndexTriangle(seq[q], seq[q + 1], c));
						split = changed = true;
					}
					if (!split) res.Add(t);
				}
				tris = res.ToArray();
				if (!changed) break;
			}
			return tris;
		}

		/// <summary>The polygon without the vertices that lie on the line through their neighbours (they would give flat triangles).</summary>
		static List<Point3D> Corners(List<Point3D> v)
		{
			for (int i = 0; v.Count >= 3 && i < v.Count;)
			{
				Point3D a = v[(i + v.Count - 1) % v.Count], b = v[(i + 1) % v.Count];
				var ab = b - a;
				if (ab.Length < 1e-9 || Vector3D.Cross(v[i] - a, ab).Length / ab.Length < 1e-7) { v.RemoveAt(i); i = Math.Max(0, i - 1); }
				else i++;
			}
			return v;
		}

		/// <summary>The common part of <paramref name="a"/> and <paramref name="b"/>.</summary>
		public static Solid[] Intersection(Solid a, Solid b, bool keepOpen)
		{
			a.UpdateBoundingBox(); b.UpdateBoundingBox();
			// Points within 1e-7 of each other become one, so the pieces' copies of a cut point (computed along different parts of an edge) weld.
			var cells = new Dictionary<(long, long, long), Point3D>();
			Point3D snap(Point3D p)
			{
				long x = (long)Math.Floor(p.X * 1e7), y = (long)Math.Floor(p.Y * 1e7), z = (long)Math.Floor(p.Z * 1e7);
				for (long i = x - 1; i <= x + 1; i++)
					for (long j = y - 1; j <= y + 1; j++)
						for (long k = z - 1; k <= z + 1; k++)
							if (cells.TryGetValue((i, j, k), out var q) && q.DistanceTo(p) <= 1e-7) return q;
				return cells[(x, y, z)] = p;
			}
			var res = a.PartsInside(b).Concat(b.PartsInside(a)).Select(p => new Poly(Corners(p.V.Select(snap).ToList()), p.N, p.W)).Where(p => p.V.Count >= 3).ToList();
			if (res.Count == 0) return new Solid[0];
			var s = FromPolys(res);
			s.Triangles = MendJunctions(s.Vertices, s.Triangles);
			return new[] { s };
		}
	}
}
