// Stand-in for the solid boolean operations of the devDept Eyeshot CAD control (Solid.Difference, Solid.Intersection;
// not served by any registry): constructive solid geometry on the triangles with BSP trees (the csg.js method),
// limited to the triangles near the other solid's bounding box.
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
						var t = (s.W - Vector3D.Dot(s.N, vi)) / Vector3D.Dot(s.N, vj - vi);
						var c = vi + (vj - vi) * t;
						fv.Add(c); bv.Add(c);
					}
				}
				if (fv.Count >= 3) f.Add(new Poly(fv, p.N, p.W));
				if (bv.Count >= 3) b.Add(new Poly(bv, p.N, p.W));
			}
		}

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
				v.AddRange(p.V);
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

		/// <summary>The common part of <paramref name="a"/> and <paramref name="b"/>.</summary>
		public static Solid[] Intersection(Solid a, Solid b, bool keepOpen) => Deep(() =>
		{
			a.UpdateBoundingBox(); b.UpdateBoundingBox();
			var A = new Node(a.Polys(t => a.Near(t, b.BoxMin, b.BoxMax)));
			var B = new Node(b.Polys(t => b.Near(t, a.BoxMin, a.BoxMax)));
			A.Invert(); B.ClipTo(A); B.Invert(); A.ClipTo(B); B.ClipTo(A); A.Build(B.All()); A.Invert();
			var res = A.All();
			return res.Count == 0 ? new Solid[0] : new[] { FromPolys(res) };
		});
	}
}
