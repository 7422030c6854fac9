// Stand-in for the NURBS helpers, texture mapping data and surface reconstruction of the devDept Eyeshot CAD control
// (devDept.Geometry.NurbsBase, devDept.Eyeshot.TextureMappingData and Mesh texture mapping,
// devDept.Eyeshot.Triangulation.BallPivoting) and for its message table (Eyeshot.Localization). Not served by any
// registry; the algorithms are the textbook ones.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Geometry
{
	public static class NurbsBase
	{
		/// <summary>The clamped uniform knot vector for <paramref name="count"/> control points (length count + degree + 1, in [0, 1]).</summary>
		public static double[] UniformKnotVector(int degree, int count)
		{
			var k = new double[count + degree + 1];
			int inner = count - degree;
			for (int i = 0; i < k.Length; i++)
				k[i] = i <= degree ? 0 : i >= count ? 1 : (double)(i - degree) / inner;
			return k;
		}

		internal static int FindSpan(int degree, double[] knots, int n, double t)
		{
			if (t >= knots[n + 1]) return n;
			if (t <= knots[degree]) return degree;
			int lo = degree, hi = n + 1, mid = (lo + hi) / 2;
			while (t < knots[mid] || t >= knots[mid + 1])
			{
				if (t < knots[mid]) hi = mid; else lo = mid;
				mid = (lo + hi) / 2;
			}
			return mid;
		}

		internal static double[] BasisFunctions(int span, double t, int degree, double[] knots)
		{
			var N = new double[degree + 1];
			var left = new double[degree + 1];
			var right = new double[degree + 1];
			N[0] = 1;
			for (int j = 1; j <= degree; j++)
			{
				left[j] = t - knots[span + 1 - j];
				right[j] = knots[span + j] - t;
				double saved = 0;
				for (int r = 0; r < j; r++)
				{
					var den = right[r + 1] + left[j - r];
					var tmp = den == 0 ? 0 : N[r] / den;
					N[r] = saved + right[r + 1] * tmp;
					saved = left[j - r] * tmp;
				}
				N[j] = saved;
			}
			return N;
		}

		/// <summary>The homogeneous point (wx, wy, wz, w) of the B-spline at t.</summary>
		internal static double[] DeBoor(int degree, double[] knots, Point4D[] ctrl, double t)
		{
			int n = ctrl.Length - 1;
			var span = FindSpan(degree, knots, n, t);
			var N = BasisFunctions(span, t, degree, knots);
			var r = new double[4];
			for (int i = 0; i <= degree; i++)
			{
				var p = ctrl[span - degree + i];
				r[0] += N[i] * p.X; r[1] += N[i] * p.Y; r[2] += N[i] * p.Z; r[3] += N[i] * p.W;
			}
			return r;
		}

		/// <summary>Global interpolation through the points with chord-length parameters and averaged knots.</summary>
		internal static Curve Interpolate(IList<Point3D> pts, int degree)
		{
			int n = pts.Count;
			var u = new double[n];
			double total = 0;
			for (int i = 1; i < n; i++) total += pts[i].DistanceTo(pts[i - 1]);
			for (int i = 1; i < n; i++) u[i] = total == 0 ? (double)i / (n - 1) : u[i - 1] + pts[i].DistanceTo(pts[i - 1]) / total;
			u[n - 1] = 1;
			var knots = new double[n + degree + 1];
			for (int i = 0; i <= degree; i++) { knots[i] = 0; knots[knots.Length - 1 - i] = 1; }
			for (int j = 1; j < n - degree; j++) knots[j + degree] = Enumerable.Range(j, degree).Average(i => u[i]);
			var A = new double[n, n];
			for (int i = 0; i < n; i++)
			{
				var span = FindSpan(degree, knots, n - 1, u[i]);
				var N = BasisFunctions(span, u[i], degree, knots);
				for (int k = 0; k <= degree; k++) A[i, span - degree + k] = N[k];
			}
			var sol = new double[3][];
			for (int c = 0; c < 3; c++) sol[c] = Solve((double[,])A.Clone(), pts.Select(p => p[c]).ToArray());
			var ctrl = Enumerable.Range(0, n).Select(i => new Point4D(sol[0][i], sol[1][i], sol[2][i], 1)).ToArray();
			return new Curve(degree, knots, ctrl);
		}

		static double[] Solve(double[,] A, double[] b)
		{
			int n = b.Length;
			for (int c = 0; c < n; c++)
			{
				int p = c;
				for (int r = c + 1; r < n; r++) if (Math.Abs(A[r, c]) > Math.Abs(A[p, c])) p = r;
				for (int k = 0; k < n; k++) (A[p, k], A[c, k]) = (A[c, k], A[p, k]);
				(b[p], b[c]) = (b[c], b[p]);
				for (int r = c + 1; r < n; r++)
				{
					if (A[c, c] == 0) continue;
					var f = A[r, c] / A[c, c];
					for (int k = c; k < n; k++) A[r, k] -= f * A[c, k];
					b[r] -= f * b[c];
				}
			}
			var x = new double[n];
			for (int r = n - 1; r >= 0; r--)
			{
				double s = b[r];
				for (int k = r + 1; k < n; k++) s -= A[r, k] * x[k];
				x[r] = A[r, r] == 0 ? 0 : s / A[r, r];
			}
			return x;
		}
	}
}

namespace devDept.Eyeshot
{
	/// <summary>How an image is laid on a mesh: the image spans Min..Max in the frame placed by Transformation.</summary>
	public class TextureMappingData
	{
		public textureMappingType MappingType { get; }
		public double ScaleX { get; }
		public double ScaleY { get; }
		public Point3D Min { get; }
		public Point3D Max { get; }
		public Transformation Transformation { get; }
		public TextureMappingData(textureMappingType type, double scaleX, double scaleY, Point3D min, Point3D max, Transformation transformation)
		{
			MappingType = type; ScaleX = scaleX; ScaleY = scaleY; Min = min; Max = max; Transformation = transformation;
		}
	}

	namespace Triangulation
	{
		/// <summary>
		/// Surface reconstruction from a point cloud by ball pivoting (Bernardini et al.): a ball of BallRadius rests on
		/// three points to make a seed triangle (facing away from the cloud's centre), then rolls over each open edge
		/// to the first point it touches; its Result is a Mesh.
		/// </summary>
		public class BallPivoting : WorkUnit
		{
			public PointCloud PointCloud { get; }
			public double BallRadius { get; }
			public Mesh.natureType OutputType { get; set; } = Mesh.natureType.Plain;
			public Mesh Result { get; private set; }
			public BallPivoting(PointCloud cloud, double radius) { PointCloud = cloud; BallRadius = radius; }

			Point3D[] P;
			double r;
			Dictionary<(long, long, long), List<int>> grid;
			(long, long, long) Cell(Point3D p) => ((long)Math.Floor(p.X / (2 * r)), (long)Math.Floor(p.Y / (2 * r)), (long)Math.Floor(p.Z / (2 * r)));
			IEnumerable<int> Near(Point3D p, double d)
			{
				var (x, y, z) = Cell(p);
				for (long i = x - 1; i <= x + 1; i++)
					for (long j = y - 1; j <= y + 1; j++)
						for (long k = z - 1; k <= z + 1; k++)
							if (grid.TryGetValue((i, j, k), out var l))
								foreach (var n in l) if (P[n].DistanceTo(p) <= d) yield return n;
			}
			/// <summary>Centre of the ball of radius r through a, b, c on the side of their normal (a, b, c counterclockwise), or null.</summary>
			Point3D BallCenter(int a, int b, int c)
			{
				Vector3D ab = P[b] - P[a], ac = P[c] - P[a], n = Vector3D.Cross(ab, ac);
				var n2 = Vector3D.Dot(n, n);
				if (n2 < 1e-24) return null;
				var m = P[a] + (Vector3D.Cross(n, ab) * Vector3D.Dot(ac, ac) + Vector3D.Cross(ac, n) * Vector3D.Dot(ab, ab)) / (2 * n2);
				var h2 = r * r - Vector3D.Dot(m - P[a], m - P[a]);
				if (h2 < 0) return null;
				return m + n / Math.Sqrt(n2) * Math.Sqrt(h2);
			}
			bool Empty(Point3D c, int a, int b, int d) => !Near(c, r - 1e-9 * r).Any(n => n != a && n != b && n != d);

			protected override void DoWork(BackgroundWorker worker, DoWorkEventArgs e)
			{
				P = PointCloud.Vertices; r = BallRadius;
				grid = new Dictionary<(long, long, long), List<int>>();
				for (int i = 0; i < P.Length; i++) { var k = Cell(P[i]); if (!grid.TryGetValue(k, out var l)) grid[k] = l = new List<int>(); l.Add(i); }
				var centroid = new Point3D(P.Average(p => p.X), P.Average(p => p.Y), P.Average(p => p.Z));
				var tris = new List<IndexTriangle>();
				var edges = new HashSet<(int, int)>();
				var used = new bool[P.Length];
				var front = new Queue<(int i, int j, int o, Point3D c)>();
				void Add(int a, int b, int c, Point3D center)
				{
					tris.Add(new IndexTriangle(a, b, c));
					used[a] = used[b] = used[c] = true;
					foreach (var (x, y, o) in new[] { (a, b, c), (b, c, a), (c, a, b) })
					{
						edges.Add((x, y));
						if (!edges.Contains((y, x))) front.Enqueue((x, y, o, center));
					}
				}
				bool Free(int a, int b, int c) => !edges.Contains((a, b)) && !edges.Contains((b, c)) && !edges.Contains((c, a));
				for (int seed = 0; seed < P.Length; seed++)
				{
					if (worker != null && worker.CancellationPending) { e.Cancel = true; return; }
					if (used[seed]) continue;
					var near = Near(P[seed], 2 * r).Where(n => n != seed && !used[n]).OrderBy(n => P[n].DistanceTo(P[seed])).ToList();
					bool found = false;
					for (int x = 0; x < near.Count && !found; x++)
						for (int y = x + 1; y < near.Count && !found; y++)
						{
							int a = seed, b = near[x], c = near[y];
							var n = Vector3D.Cross(P[b] - P[a], P[c] - P[a]);
							if (Vector3D.Dot(n, P[a] - centroid) < 0) (b, c) = (c, b);
							var center = BallCenter(a, b, c);
							if (center == null || !Empty(center, a, b, c) || !Free(a, b, c)) continue;
							Add(a, b, c, center);
							found = true;
						}
					while (front.Count > 0)
					{
						var (i, j, o, c0) = front.Dequeue();
						if (edges.Contains((j, i))) continue;
						var m = Point3D.MidPoint(P[i], P[j]);
						var axis = P[j] - P[i]; axis.Normalize();
						var u = c0 - m;
						double best = double.MaxValue; int bk = -1; Point3D bc = null;
						foreach (var k in Near(m, 2 * r))
						{
							if (k == i || k == j || k == o) continue;
							var ck = BallCenter(j, i, k);
							if (ck == null) continue;
							var v = ck - m;
							// The ball rolls over the edge away from the triangle: about the axis i->j that is the negative turn.
							var ang = -Math.Atan2(Vector3D.Dot(axis, Vector3D.Cross(u, v)), Vector3D.Dot(u, v));
							if (ang < 0) ang += 2 * Math.PI;
							if (ang < best && Empty(ck, i, j, k)) { best = ang; bk = k; bc = ck; }
						}
						if (bk >= 0 && Free(j, i, bk)) Add(j, i, bk, bc);
					}
					if (worker != null && worker.WorkerReportsProgress) worker.ReportProgress(100 * seed / P.Length);
				}
				var smooth = OutputType == Mesh.natureType.Smooth || OutputType == Mesh.natureType.RichSmooth || OutputType == Mesh.natureType.MulticolorSmooth;
				var mesh = new Mesh(P.Select(p => (Point3D)p.Clone()).ToArray(), tris.Select(t => smooth ? new SmoothTriangle(t.V1, t.V2, t.V3) : t).ToArray()) { MeshNature = OutputType };
				mesh.UpdateNormals();
				Result = mesh;
			}
		}
	}
}

namespace devDept.Eyeshot.Entities
{
	/// <summary>An entity made of triangles that picking can ray-cast.</summary>
	public interface IFace { }

	public partial class Mesh : IFace
	{
		/// <summary>Planar texture coordinates: each vertex's place in the image rectangle Min..Max of the mapping frame.</summary>
		public void ApplyTextureMapping(TextureMappingData data) => ApplyFlatTextureMapping(data, null);
		/// <summary>As ApplyTextureMapping, for a mesh already moved by <paramref name="applied"/>.</summary>
		public void ApplyFlatTextureMapping(TextureMappingData data, Transformation applied)
		{
			var t = data.Transformation?.Clone() ?? new Identity();
			if (applied != null) t = applied * t;
			t.Invert();
			double w = data.Max.X - data.Min.X, h = data.Max.Y - data.Min.Y;
			TextureCoords = Vertices.Select(p =>
			{
				var q = t * p;
				return new PointF((float)(w == 0 ? 0 : (q.X - data.Min.X) / w), (float)(h == 0 ? 0 : (q.Y - data.Min.Y) / h));
			}).ToArray();
			Triangles = Triangles.Select(tr => tr is SmoothTriangle s
				? new RichSmoothTriangle(tr.V1, tr.V2, tr.V3, s.N1, s.N2, s.N3, tr.V1, tr.V2, tr.V3)
				: (IndexTriangle)new RichTriangle(tr.V1, tr.V2, tr.V3, tr.V1, tr.V2, tr.V3)).ToArray();
			MeshNature = MeshNature == natureType.Smooth || MeshNature == natureType.RichSmooth ? natureType.RichSmooth : natureType.RichPlain;
		}
	}
}

namespace Eyeshot
{
	/// <summary>The control's message table; its texts are not part of the stand-in, so a message is its id and arguments.</summary>
	public static class Localization
	{
		public static string FromId(string id, params object[] args) => args.Length == 0 ? id : id + ": " + string.Join(", ", args);
	}
}
