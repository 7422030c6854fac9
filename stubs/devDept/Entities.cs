// Stand-in for devDept.Eyeshot.Entities and the entity containers of the devDept Eyeshot CAD control (not served by
// any registry): entities keep their data and compute their geometry (bounds, transforms, NURBS evaluation,
// tessellation); drawing is left to the plain viewport stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Entities
{
	public abstract class Entity : ICloneable
	{
		Point3D[] vertices = new Point3D[0];
		public virtual Point3D[] Vertices { get => vertices; set => vertices = value; }
		public Point3D BoxMin { get; protected set; }
		public Point3D BoxMax { get; protected set; }
		public Vector3D BoxSize => BoxMin == null || BoxMax == null ? new Vector3D() : BoxMax - BoxMin;
		public Color Color { get; set; } = Color.Black;
		public colorMethodType ColorMethod { get; set; } = colorMethodType.byLayer;
		public string LayerName { get; set; } = "Default";
		public bool Visible { get; set; } = true;
		public bool Selectable { get; set; } = true;
		public virtual bool Selected { get; set; }
		public object EntityData { get; set; }
		public string MaterialName { get; set; }
		public float LineWeight { get; set; } = 1;
		public colorMethodType LineWeightMethod { get; set; } = colorMethodType.byLayer;
		public regenType RegenMode { get; set; } = regenType.RegenAndCompile;
		readonly EntityInfo info = new EntityInfo();
		/// <summary>Drawing data of the entity (its draw pass: lower passes are drawn first).</summary>
		public EntityInfo GetEntityInfo() => info;

		/// <summary>Recomputes derived data (tessellation); the base entity has none.</summary>
		public virtual void Regen(double chordalErr) => UpdateBoundingBox();
		public virtual void Regen(RegenParams data) => Regen(data?.ChordalErr ?? 0.1);
		/// <summary>
		/// This body is empty, so entities draw nothing; in Eyeshot an entity draws its own
		/// geometry here through the render context.
		/// </summary>
		protected virtual void Draw(DrawParams data) { }

		internal virtual IEnumerable<Point3D> BoundPoints(Transformation t) => t == null ? Vertices : Vertices.Select(p => t * p);
		public void UpdateBoundingBox(TraversalParams data) => UpdateBoundingBox();
		public virtual void UpdateBoundingBox()
		{
			Utility.BoundingBox(BoundPoints(null).Where(p => p != null).ToList(), out var min, out var max);
			if (min.X > max.X) { BoxMin = BoxMax = null; return; }
			BoxMin = min; BoxMax = max;
		}

		public virtual void TransformBy(Transformation t)
		{
			var v = Vertices;
			for (int i = 0; i < v.Length; i++) v[i]?.TransformBy(t);
			UpdateBoundingBox();
		}
		public void Translate(double dx, double dy, double dz) => TransformBy(new Translation(dx, dy, dz));
		public void Translate(Vector3D v) => TransformBy(new Translation(v));
		public void Scale(double s) => TransformBy(new Scaling(s));

		/// <summary>Selects or deselects the entity (as reached through the given block references).</summary>
		public void SetSelection(bool value, Stack<BlockReference> parents) => Selected = value;
		/// <summary>Copies colour, layer, material and flags from another entity.</summary>
		public void CopyAttributes(Entity e)
		{
			Color = e.Color; ColorMethod = e.ColorMethod; LayerName = e.LayerName; Visible = e.Visible; Selectable = e.Selectable;
			EntityData = e.EntityData; MaterialName = e.MaterialName; LineWeight = e.LineWeight; LineWeightMethod = e.LineWeightMethod;
		}

		protected static Point3D[] CloneAll(Point3D[] v) => v?.Select(p => (Point3D)p?.Clone()).ToArray();
		public abstract object Clone();
	}

	/// <summary>A point entity drawn with a size in pixels.</summary>
	public class Point : Entity
	{
		public Point(Point3D position, float size) { Vertices = new[] { position }; Size = size; UpdateBoundingBox(); }
		public Point3D Position { get => Vertices[0]; set { Vertices[0] = value; UpdateBoundingBox(); } }
		public float Size { get; set; }
		public override object Clone() { var c = new Point((Point3D)Position.Clone(), Size); c.CopyAttributes(this); return c; }
	}

	public class PointCloud : Entity
	{
		public enum drawingStyleType { Points, SimpleBalls, UserStyle }
		public drawingStyleType DrawingStyle { get; set; }
		public float PointSize { get; set; } = 1;
		public PointCloud(IList<Point3D> points, float size = 1) { Vertices = points.ToArray(); PointSize = size; UpdateBoundingBox(); }
		public override object Clone() { var c = new PointCloud(CloneAll(Vertices), PointSize) { DrawingStyle = DrawingStyle }; c.CopyAttributes(this); return c; }
	}

	public class EntityInfo
	{
		public int DrawPass { get; set; }
	}

	public interface ICurve
	{
		Interval Domain { get; }
		Point3D PointAt(double t);
		double Length();
		Curve GetNurbsForm();
	}

	public class Line : Entity, ICurve
	{
		public Line(Point3D start, Point3D end) { Vertices = new[] { start, end }; UpdateBoundingBox(); }
		public Point3D StartPoint { get => Vertices[0]; set => Vertices[0] = value; }
		public Point3D EndPoint { get => Vertices[1]; set => Vertices[1] = value; }
		public Interval Domain => new Interval(0, Length());
		public Point3D PointAt(double t) { var l = Length(); return StartPoint + (EndPoint - StartPoint) * (l == 0 ? 0 : t / l); }
		public double Length() => StartPoint.DistanceTo(EndPoint);
		public Curve GetNurbsForm() => new Curve(1, new[] { StartPoint, EndPoint });
		public override object Clone() { var c = new Line((Point3D)StartPoint.Clone(), (Point3D)EndPoint.Clone()); c.CopyAttributes(this); return c; }
	}

	/// <summary>A polyline through its vertices, parametrised by arc length.</summary>
	public class LinearPath : Entity, ICurve
	{
		public LinearPath(IList<Point3D> points) { Vertices = points.ToArray(); UpdateBoundingBox(); }
		public LinearPath(params Point3D[] points) : this((IList<Point3D>)points) { }
		public Point3D EndPoint => Vertices[Vertices.Length - 1];
		public void Reverse() { var v = Vertices.ToArray(); Array.Reverse(v); Vertices = v; }
		public Interval Domain => new Interval(0, Length());
		public double Length() { double l = 0; for (int i = 1; i < Vertices.Length; i++) l += Vertices[i - 1].DistanceTo(Vertices[i]); return l; }
		public Point3D PointAt(double t)
		{
			for (int i = 1; i < Vertices.Length; i++)
			{
				var s = Vertices[i - 1].DistanceTo(Vertices[i]);
				if (t <= s || i == Vertices.Length - 1) return Vertices[i - 1] + (Vertices[i] - Vertices[i - 1]) * (s == 0 ? 0 : t / s);
				t -= s;
			}
			return (Point3D)Vertices[0].Clone();
		}
		/// <summary>Points where the polyline's segments cross the plane.</summary>
		public List<Point3D> PlaneIntersect(Plane plane)
		{
			var res = new List<Point3D>();
			for (int i = 1; i < Vertices.Length; i++)
			{
				double d0 = plane.DistanceTo(Vertices[i - 1]), d1 = plane.DistanceTo(Vertices[i]);
				if (d0 == 0) res.Add((Point3D)Vertices[i - 1].Clone());
				else if (d0 * d1 < 0) res.Add(Vertices[i - 1] + (Vertices[i] - Vertices[i - 1]) * (d0 / (d0 - d1)));
			}
			if (Vertices.Length > 0 && plane.DistanceTo(EndPoint) == 0) res.Add((Point3D)EndPoint.Clone());
			return res;
		}
		/// <summary>The degree-1 NURBS through the vertices, with the arc-length parametrisation.</summary>
		public Curve GetNurbsForm()
		{
			var n = Vertices.Length;
			var knots = new double[n + 2];
			double l = 0;
			knots[0] = 0;
			for (int i = 0; i < n; i++)
			{
				if (i > 0) l += Vertices[i - 1].DistanceTo(Vertices[i]);
				knots[i + 1] = l;
			}
			knots[n + 1] = l;
			return new Curve(1, knots, Vertices.Select(p => new Point4D(p, 1)).ToArray(), false);
		}
		public override object Clone() { var c = new LinearPath(CloneAll(Vertices)); c.CopyAttributes(this); return c; }
	}

	/// <summary>Several curves joined end to end.</summary>
	public class CompositeCurve : Entity, ICurve
	{
		public List<ICurve> CurveList { get; }
		public CompositeCurve(IEnumerable<ICurve> curves)
		{
			CurveList = curves.ToList();
			Vertices = CurveList.OfType<Entity>().SelectMany(c => c.Vertices).ToArray();
			UpdateBoundingBox();
		}
		public CompositeCurve(params ICurve[] curves) : this((IEnumerable<ICurve>)curves) { }
		public Interval Domain => new Interval(0, Length());
		public double Length() => CurveList.Sum(c => c.Length());
		public Point3D PointAt(double t)
		{
			foreach (var c in CurveList)
			{
				var l = c.Length();
				if (t <= l || c == CurveList[CurveList.Count - 1]) return c.PointAt(c.Domain.t0 + (c.Domain.Length) * (l == 0 ? 0 : t / l));
				t -= l;
			}
			return null;
		}
		public Curve GetNurbsForm() => new LinearPath(Vertices).GetNurbsForm();
		public override object Clone() => new CompositeCurve(CurveList.Select(c => (ICurve)((Entity)c).Clone()));
	}

	/// <summary>A NURBS curve. Control points are homogeneous (X, Y, Z already multiplied by W).</summary>
	public class Curve : Entity, ICurve
	{
		public int Degree { get; }
		public double[] KnotVector { get; }
		public Point4D[] ControlPoints { get; }

		public Curve(int degree, double[] knots, Point4D[] controlPoints, bool rational = true)
		{
			Degree = degree;
			KnotVector = knots;
			ControlPoints = rational ? controlPoints : controlPoints.Select(p => new Point4D(p.X, p.Y, p.Z, 1)).ToArray();
			Regen(0.1);
		}
		public Curve(int degree, double[] knots, Point3D[] controlPoints) : this(degree, knots, controlPoints.Select(p => new Point4D(p, 1)).ToArray()) { }
		/// <summary>A clamped uniform curve on the control points.</summary>
		public Curve(int degree, IList<Point3D> controlPoints) : this(degree, NurbsBase.UniformKnotVector(degree, controlPoints.Count), controlPoints.ToArray()) { }

		public Interval Domain => new Interval(KnotVector[Degree], KnotVector[KnotVector.Length - Degree - 1]);

		/// <summary>Point at parameter t (de Boor on the homogeneous control points).</summary>
		public Point3D PointAt(double t)
		{
			var h = NurbsBase.DeBoor(Degree, KnotVector, ControlPoints, t);
			return h[3] == 0 ? new Point3D(h[0], h[1], h[2]) : new Point3D(h[0] / h[3], h[1] / h[3], h[2] / h[3]);
		}
		public Point3D Evaluate(double t) => PointAt(t);

		double[] Samples(out Point3D[] pts, int n = 200)
		{
			var d = Domain;
			var ts = Enumerable.Range(0, n + 1).Select(i => d.t0 + d.Length * i / n).ToArray();
			pts = ts.Select(PointAt).ToArray();
			return ts;
		}
		public double Length() { Samples(out var p, 400); double l = 0; for (int i = 1; i < p.Length; i++) l += p[i - 1].DistanceTo(p[i]); return l; }
		/// <summary>Parameter at arc length <paramref name="length"/> from the start; false when outside the curve.</summary>
		public bool GetParamFromLength(double length, out double t)
		{
			var ts = Samples(out var p, 400);
			t = ts[0];
			if (length < 0) return false;
			double l = 0;
			for (int i = 1; i < p.Length; i++)
			{
				var s = p[i - 1].DistanceTo(p[i]);
				if (l + s >= length) { t = ts[i - 1] + (ts[i] - ts[i - 1]) * (s == 0 ? 0 : (length - l) / s); return true; }
				l += s;
			}
			t = ts[ts.Length - 1];
			return length <= l + 1e-9;
		}
		/// <summary>Parameter of the curve point nearest <paramref name="p"/>.</summary>
		public bool ClosestPointTo(Point3D p, out double t)
		{
			var ts = Samples(out var pts, 400);
			int best = 0;
			for (int i = 1; i < pts.Length; i++) if (pts[i].DistanceTo(p) < pts[best].DistanceTo(p)) best = i;
			double lo = ts[Math.Max(0, best - 1)], hi = ts[Math.Min(ts.Length - 1, best + 1)];
			for (int k = 0; k < 40; k++)
			{
				double a = lo + (hi - lo) / 3, b = hi - (hi - lo) / 3;
				if (PointAt(a).DistanceTo(p) < PointAt(b).DistanceTo(p)) hi = b; else lo = a;
			}
			t = (lo + hi) / 2;
			return true;
		}
		public bool Project(Point3D p, out double t) => ClosestPointTo(p, out t);
		public Curve GetNurbsForm() => this;
		/// <summary>Tessellates into Vertices with about the given chordal error.</summary>
		public override void Regen(double chordalErr)
		{
			if (Degree == 1)
			{
				// A polyline: its corners are the control points.
				Vertices = ControlPoints.Select(c => c.W == 0 ? new Point3D(c.X, c.Y, c.Z) : new Point3D(c.X / c.W, c.Y / c.W, c.Z / c.W)).ToArray();
				UpdateBoundingBox();
				return;
			}
			// Each knot span is halved (at least once) until the curve's midpoint lies within the chordal error of the chord.
			var d = Domain;
			var ks = KnotVector.Where(k => k >= d.t0 && k <= d.t1).Distinct().ToArray();
			var pts = new List<Point3D> { PointAt(ks[0]) };
			void Split(double a, double b, Point3D pa, Point3D pb, int depth)
			{
				double m = (a + b) / 2;
				var pm = PointAt(m);
				var s = new Segment3D(pa, pb);
				if (depth < 1 || depth < 12 && pm.DistanceTo(pa + (pb - pa) * s.ClosestPointTo(pm)) > chordalErr) { Split(a, m, pa, pm, depth + 1); Split(m, b, pm, pb, depth + 1); }
				else pts.Add(pb);
			}
			for (int i = 1; i < ks.Length; i++) Split(ks[i - 1], ks[i], pts[pts.Count - 1], PointAt(ks[i]), 0);
			Vertices = pts.ToArray();
			UpdateBoundingBox();
		}
		public override void TransformBy(Transformation t)
		{
			for (int i = 0; i < ControlPoints.Length; i++)
			{
				var c = ControlPoints[i];
				var w = c.W == 0 ? 1 : c.W;
				var p = t * new Point3D(c.X / w, c.Y / w, c.Z / w);
				ControlPoints[i] = new Point4D(p.X * w, p.Y * w, p.Z * w, c.W);
			}
			Regen(0.1);
		}
		/// <summary>Global cubic interpolation through the points (chord-length parameters).</summary>
		public static Curve CubicSplineInterpolation(IList<Point3D> pts) => NurbsBase.Interpolate(pts, Math.Min(3, pts.Count - 1));
		public override object Clone() { var c = new Curve(Degree, (double[])KnotVector.Clone(), ControlPoints.Select(p => (Point4D)p.Clone()).ToArray()); c.CopyAttributes(this); return c; }
	}

	/// <summary>A sphere marking a position (a small mesh).</summary>
	public class Joint : Mesh
	{
		Point3D position;
		double radius;
		public uint Slices { get; }
		public Joint(Point3D position, double radius, uint slices)
		{
			this.position = (Point3D)position.Clone(); this.radius = radius; Slices = Math.Max(1, slices);
			Build();
		}
		public Joint(Point3D position, double radius, int slices) : this(position, radius, (uint)Math.Max(1, slices)) { }
		public Joint(double x, double y, double z, Color color) : this(new Point3D(x, y, z), 1, 1) { Color = color; ColorMethod = colorMethodType.byEntity; }
		public Point3D Position { get => position; set { position = value; Build(); } }
		public double Radius { get => radius; set { radius = value; Build(); } }
		void Build()
		{
			int nv = (int)Slices * 2 + 2, nu = nv * 2;
			var v = new List<Point3D>();
			var t = new List<IndexTriangle>();
			for (int i = 0; i <= nv; i++)
			{
				var th = Math.PI * i / nv;
				for (int j = 0; j < nu; j++)
				{
					var ph = 2 * Math.PI * j / nu;
					v.Add(new Point3D(position.X + radius * Math.Sin(th) * Math.Cos(ph), position.Y + radius * Math.Sin(th) * Math.Sin(ph), position.Z + radius * Math.Cos(th)));
				}
			}
			for (int i = 0; i < nv; i++)
				for (int j = 0; j < nu; j++)
				{
					int a = i * nu + j, b = i * nu + (j + 1) % nu, c = a + nu, d = b + nu;
					t.Add(new IndexTriangle(a, c, b)); t.Add(new IndexTriangle(b, c, d));
				}
			Vertices = v.ToArray(); Triangles = t.ToArray();
			UpdateNormals(); UpdateBoundingBox();
		}
		public override void TransformBy(Transformation t) { position = t * position; base.TransformBy(t); }
		public override object Clone() { var c = new Joint(position, radius, Slices); c.CopyAttributes(this); return c; }
	}

	/// <summary>A closed cone frustum from <c>start</c> (radius r1) to <c>end</c> (radius r2).</summary>
	public class ConicalBar : Mesh
	{
		public ConicalBar(Point3D start, Point3D end, double r1, double r2, int slices)
		{
			var axis = end - start;
			var plane = new Plane(start, axis);
			var v = new List<Point3D>();
			for (int i = 0; i < slices; i++)
			{
				var a = 2 * Math.PI * i / slices;
				var dir = plane.AxisX * Math.Cos(a) + plane.AxisY * Math.Sin(a);
				v.Add(start + dir * r1);
				v.Add(end + dir * r2);
			}
			v.Add((Point3D)start.Clone()); v.Add((Point3D)end.Clone());
			int c0 = v.Count - 2, c1 = v.Count - 1;
			var t = new List<IndexTriangle>();
			for (int i = 0; i < slices; i++)
			{
				int a0 = 2 * i, a1 = 2 * i + 1, b0 = 2 * ((i + 1) % slices), b1 = b0 + 1;
				t.Add(new IndexTriangle(a0, b0, b1)); t.Add(new IndexTriangle(a0, b1, a1));
				t.Add(new IndexTriangle(c0, b0, a0)); t.Add(new IndexTriangle(c1, a1, b1));
			}
			Vertices = v.ToArray(); Triangles = t.ToArray();
			UpdateNormals(); UpdateBoundingBox();
		}
	}

	/// <summary>A NURBS surface; Regen tessellates it into Vertices and Triangles.</summary>
	public class Surface : Entity
	{
		public int DegreeU { get; } public int DegreeV { get; }
		public double[] KnotsU { get; } public double[] KnotsV { get; }
		public Point4D[,] ControlPoints { get; }
		public IndexTriangle[] Triangles { get; private set; } = new IndexTriangle[0];
		public Surface(int degreeU, double[] knotsU, int degreeV, double[] knotsV, Point4D[,] controlPoints)
		{
			DegreeU = degreeU; KnotsU = knotsU; DegreeV = degreeV; KnotsV = knotsV; ControlPoints = controlPoints;
		}
		public Interval DomainU => new Interval(KnotsU[DegreeU], KnotsU[KnotsU.Length - DegreeU - 1]);
		public Interval DomainV => new Interval(KnotsV[DegreeV], KnotsV[KnotsV.Length - DegreeV - 1]);
		public Point3D PointAt(double u, double v)
		{
			int nu = ControlPoints.GetLength(0), nv = ControlPoints.GetLength(1);
			var col = new Point4D[nu];
			for (int i = 0; i < nu; i++)
			{
				var row = new Point4D[nv];
				for (int j = 0; j < nv; j++) row[j] = ControlPoints[i, j];
				var h = NurbsBase.DeBoor(DegreeV, KnotsV, row, v);
				col[i] = new Point4D(h[0], h[1], h[2], h[3]);
			}
			var r = NurbsBase.DeBoor(DegreeU, KnotsU, col, u);
			return r[3] == 0 ? new Point3D(r[0], r[1], r[2]) : new Point3D(r[0] / r[3], r[1] / r[3], r[2] / r[3]);
		}
		/// <summary>Maps a curve in the (u, v) parameter plane (its X, Y) onto the surface.</summary>
		public ICurve LiftCurve(ICurve uvCurve, double tolerance)
		{
			var d = uvCurve.Domain;
			int n = Math.Max(16, (int)(64 / Math.Max(tolerance, 0.01)));
			var pts = Enumerable.Range(0, n + 1).Select(i => { var q = uvCurve.PointAt(d.t0 + d.Length * i / n); return PointAt(q.X, q.Y); }).ToArray();
			return new LinearPath(pts);
		}
		public override void Regen(double chordalErr)
		{
			int n = Math.Max(8, Math.Min(200, (int)(8 / Math.Sqrt(Math.Max(chordalErr, 1e-4)))));
			Tessellate(n, out var v, out var t);
			Vertices = v; Triangles = t;
			UpdateBoundingBox();
		}
		void Tessellate(int n, out Point3D[] v, out IndexTriangle[] t)
		{
			Interval du = DomainU, dv = DomainV;
			v = new Point3D[(n + 1) * (n + 1)];
			for (int i = 0; i <= n; i++)
				for (int j = 0; j <= n; j++)
				{
					double u = du.t0 + du.Length * i / n, w = dv.t0 + dv.Length * j / n;
					var p = PointAt(u, w);
					v[i * (n + 1) + j] = new PointUv(p.X, p.Y, p.Z, u, w);
				}
			var tl = new List<IndexTriangle>();
			for (int i = 0; i < n; i++)
				for (int j = 0; j < n; j++)
				{
					int a = i * (n + 1) + j, b = a + 1, c = a + n + 1, d = c + 1;
					tl.Add(new IndexTriangle(a, c, d)); tl.Add(new IndexTriangle(a, d, b));
				}
			t = tl.ToArray();
		}
		/// <summary>A mesh of the surface (a chordal error of 0 picks a default density).</summary>
		public Mesh ConvertToMesh(double chordalErr, double angle, Mesh.natureType nature, bool weld)
		{
			Tessellate(chordalErr > 0 ? Math.Max(8, Math.Min(200, (int)(8 / Math.Sqrt(chordalErr)))) : 48, out var v, out var t);
			var m = new Mesh(v, t) { MeshNature = nature };
			if (weld) m.Weld();
			m.UpdateNormals();
			m.CopyAttributes(this);
			return m;
		}
		public override object Clone() { var c = new Surface(DegreeU, KnotsU, DegreeV, KnotsV, (Point4D[,])ControlPoints.Clone()); c.CopyAttributes(this); return c; }
	}

	/// <summary>A closed planar area bounded by a curve.</summary>
	public class Region : Entity
	{
		public ICurve Contour { get; }
		public Plane Plane { get; private set; }
		public Region(ICurve contour, Plane plane)
		{
			Contour = contour; Plane = plane;
			var e = contour as Entity;
			if (e is Curve c) c.Regen(0.01);
			Vertices = CloneAll(e?.Vertices ?? new Point3D[0]);
			UpdateBoundingBox();
		}
		public override void TransformBy(Transformation t) { base.TransformBy(t); var p = (Plane)Plane.Clone(); p.TransformBy(t); Plane = p; }
		/// <summary>The prism swept by the region along its plane's normal.</summary>
		public Solid ExtrudeAsSolid(double amount, double tolerance)
		{
			var outline = Vertices.ToList();
			if (outline.Count > 1 && outline[0].DistanceTo(outline[outline.Count - 1]) < 1e-9) outline.RemoveAt(outline.Count - 1);
			var m = Mesh.CreatePlanar(Plane, outline, Mesh.natureType.Plain);
			m.ExtrudePlanar(Plane.AxisZ * amount);
			return Solid.FromTriangles(m.Vertices, m.Triangles, 0);
		}
		public override object Clone() => new Region(Contour, (Plane)Plane.Clone());
	}

	/// <summary>A closed triangulated body (booleans in Csg.cs).</summary>
	public partial class Solid : Entity
	{
		public IndexTriangle[] Triangles { get; private set; }
		Solid(Point3D[] v, IndexTriangle[] t) { Vertices = v; Triangles = t; UpdateBoundingBox(); }
		/// <summary>
		/// The smoothing angle is ignored here: the triangles are copied as they are. In Eyeshot
		/// this angle decides which edges are shaded smooth and which stay sharp.
		/// </summary>
		public static Solid FromTriangles(Point3D[] vertices, IndexTriangle[] triangles, double smoothingAngle) =>
			new Solid(CloneAll(vertices), triangles.Select(t => new IndexTriangle(t.V1, t.V2, t.V3)).ToArray());
		public Mesh ConvertToMesh(bool weld = false)
		{
			var m = new Mesh(CloneAll(Vertices), Triangles.Select(t => new IndexTriangle(t.V1, t.V2, t.V3)).ToArray());
			if (weld) m.Weld();
			m.UpdateNormals();
			m.CopyAttributes(this);
			return m;
		}
		/// <summary>Keeps the part on the side of the plane opposite its normal, closing the cut with a cap.</summary>
		public void CutBy(Plane plane)
		{
			var m = new Mesh(Vertices, Triangles);
			m.SplitBy(plane, out var parts);
			var below = parts.Length > 1 ? parts[1] : m;
			var cap = below.CapOpenings();
			Vertices = cap.Vertices; Triangles = cap.Triangles;
			UpdateBoundingBox();
		}
		public override object Clone() => FromTriangles(Vertices, Triangles, 0);
	}

	public class Text : Entity
	{
		public enum alignmentType { TopLeft, TopRight, MiddleLeft, MiddleCenter, BottomLeft, BaselineLeft }
		string text;
		public virtual string TextString { get => text; set => text = value; }
		public double Height { get; set; }
		public alignmentType Alignment { get; set; } = alignmentType.BaselineLeft;
		public Plane Plane { get; protected set; }
		public double WidthFactor { get; set; } = 1;
		public bool Billboard { get; set; }
		public Text(double x, double y, double z, string text, double height) : this(new Plane(new Point3D(x, y, z), Vector3D.AxisZ), text, height) { }
		public Text(Plane plane, string text, double height) { Plane = plane; TextString = text; Height = height; Vertices = new[] { (Point3D)plane.Origin.Clone() }; UpdateBoundingBox(); }
		public override void TransformBy(Transformation t) { base.TransformBy(t); var p = (Plane)Plane.Clone(); p.TransformBy(t); Plane = p; }
		/// <summary>Size of the text's box in its plane (average glyph about 0.6 of the height wide).</summary>
		protected void PrepareText(string text, RegenParams data, ref double widthFactor, out double width, out double height, out Point3D min, out Point3D max)
		{
			height = Height;
			width = (text ?? "").Length * Height * 0.6 * widthFactor;
			min = Plane.PointAt(0, 0);
			max = Plane.PointAt(width, height);
		}
		/// <summary>
		/// An empty body, so no characters are drawn; in Eyeshot this renders the glyphs of the
		/// text.
		/// </summary>
		protected virtual void DrawChars(DrawParams data) { }
		public override object Clone() { var c = new Text((Plane)Plane.Clone(), TextString, Height) { Alignment = Alignment }; c.CopyAttributes(this); return c; }
	}

	/// <summary>A linear dimension between two extension-line points, measured along its plane's X axis.</summary>
	public class LinearDim : Text
	{
		public Point3D ExtLine1 { get; set; }
		public Point3D ExtLine2 { get; set; }
		public Point3D DimLinePosition { get; set; }
		public double TextGap { get; set; }
		public int Precision { get; set; } = 2;
		/// <summary>Text shown instead of the measure; null shows the measure, "" shows nothing.</summary>
		public string TextOverride { get; set; }
		public elementPositionType TextLocation { get; set; }
		public elementPositionType ArrowsLocation { get; set; }
		public double ArrowheadSize { get; set; }
		public arrowheadType LeftArrowhead { get; set; }
		public arrowheadType RightArrowhead { get; set; }
		public double ExtLineExt { get; set; }
		public double ExtLineOffset { get; set; }
		public bool ShowExtLine1 { get; set; } = true;
		public bool ShowExtLine2 { get; set; } = true;
		public LinearDim(Plane dimPlane, Point3D extLine1, Point3D extLine2, Point3D dimLinePos, double textHeight) : base(dimPlane, null, textHeight)
		{
			ExtLine1 = extLine1; ExtLine2 = extLine2; DimLinePosition = dimLinePos;
			ArrowheadSize = textHeight;
			Regen(new RegenParams(0.1));
		}
		/// <summary>The extension points' distance along the plane's X axis.</summary>
		public double Distance => Math.Abs(Vector3D.Dot(ExtLine2 - ExtLine1, Plane.AxisX));
		public override string TextString { get => TextOverride ?? Math.Round(Distance, Math.Max(0, Math.Min(15, Precision))).ToString("F" + Math.Max(0, Precision)); set => TextOverride = value; }
		public override void Regen(RegenParams data)
		{
			Vertices = new[] { (Point3D)ExtLine1.Clone(), (Point3D)ExtLine2.Clone(), (Point3D)DimLinePosition.Clone() };
			UpdateBoundingBox();
		}
		protected override void Draw(DrawParams data) => DrawChars(data);
		/// <summary>
		/// Also empty: a dimension draws no text, arrows or lines here, though Eyeshot draws all of
		/// them.
		/// </summary>
		protected override void DrawChars(DrawParams data) { }
		public override void TransformBy(Transformation t)
		{
			base.TransformBy(t);
			ExtLine1 = Vertices[0]; ExtLine2 = Vertices[1]; DimLinePosition = Vertices[2];
		}
		public override object Clone() { var c = new LinearDim((Plane)Plane.Clone(), ExtLine1, ExtLine2, DimLinePosition, Height) { TextOverride = TextOverride, Precision = Precision }; c.CopyAttributes(this); return c; }
	}

	/// <summary>An instance of a named block, placed by a transformation.</summary>
	public class BlockReference : Entity
	{
		public string BlockName { get; }
		public Transformation Transformation { get; set; } = new Identity();
		public BlockReference(string blockName) { BlockName = blockName; }
		public Block Block => Block.Find(BlockName);
		internal override IEnumerable<Point3D> BoundPoints(Transformation t)
		{
			var tt = t == null ? Transformation : t * Transformation;
			return Block == null ? Enumerable.Empty<Point3D>() : Block.Entities.Where(e => e.Visible).SelectMany(e => e.BoundPoints(tt));
		}
		public override void TransformBy(Transformation t) { Transformation = t * Transformation; UpdateBoundingBox(); }
		public override object Clone() { var c = new BlockReference(BlockName) { Transformation = Transformation.Clone() }; c.CopyAttributes(this); return c; }
	}
}

namespace devDept.Eyeshot
{
	using devDept.Eyeshot.Entities;

	/// <summary>A named group of entities, placed in the scene by block references.</summary>
	public class Block
	{
		static readonly Dictionary<string, Block> registry = new Dictionary<string, Block>();
		internal static Block Find(string name) { lock (registry) return name != null && registry.TryGetValue(name, out var b) ? b : null; }
		internal static void Register(string name, Block b) { lock (registry) { if (b == null) registry.Remove(name); else registry[name] = b; } }
		public string Name { get; internal set; }
		public EntityList Entities { get; } = new EntityList();
		public Block() { }
	}

	public class BlockKeyedCollection : IEnumerable<Block>
	{
		readonly Dictionary<string, Block> blocks = new Dictionary<string, Block>();
		public void Add(string name, Block b) { b.Name = name; blocks[name] = b; Block.Register(name, b); }
		public bool Remove(string name) { Block.Register(name, null); return blocks.Remove(name); }
		public void Clear() { foreach (var n in blocks.Keys) Block.Register(n, null); blocks.Clear(); }
		public IEnumerator<Block> GetEnumerator() => blocks.Values.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class Layer
	{
		public string Name { get; }
		public Color Color { get; set; } = Color.Black;
		public bool Visible { get; set; } = true;
		public bool Exportable { get; set; } = true;
		public Layer(string name) { Name = name; }
		public Layer(string name, Color color) : this(name) { Color = color; }
	}

	/// <summary>The viewport's layers, by name and index.</summary>
	public class LayerKeyedCollection : IEnumerable<Layer>
	{
		readonly List<Layer> layers = new List<Layer> { new Layer("Default") };
		readonly ViewportLayout owner;
		internal LayerKeyedCollection(ViewportLayout owner) { this.owner = owner; }
		public int Count => layers.Count;
		public Layer this[int i] => layers[i];
		public Layer this[string name] => layers.FirstOrDefault(l => l.Name == name);
		public int Add(Layer l) { var i = IndexOf(l.Name); if (i >= 0) { layers[i] = l; return i; } layers.Add(l); return layers.Count - 1; }
		public int IndexOf(string name) => layers.FindIndex(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
		public bool Contains(string name) => IndexOf(name) >= 0;
		/// <summary>Removes the layer and the entities on it.</summary>
		public bool Remove(string name)
		{
			var i = IndexOf(name);
			if (i <= 0) return false;
			Empty(i);
			layers.RemoveAt(i);
			return true;
		}
		public bool Remove(Layer l) => Remove(l.Name);
		public void Empty(string name) { var i = IndexOf(name); if (i >= 0) Empty(i); }
		/// <summary>Removes every entity that lies on the layer.</summary>
		public void Empty(int index)
		{
			var name = layers[index].Name;
			owner?.Entities.RemoveAll(e => string.Equals(e.LayerName, name, StringComparison.OrdinalIgnoreCase));
		}
		public IEnumerator<Layer> GetEnumerator() => layers.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>The materials by name.</summary>
	public class MaterialKeyedCollection : Dictionary<string, Material>
	{
		public MaterialKeyedCollection() : base(StringComparer.OrdinalIgnoreCase) { }
		public new void Add(string name, Material m) { m.Name = name; this[name] = m; }
		/// <summary>Puts <paramref name="m"/> under <paramref name="name"/> and returns the material it replaced (or null).</summary>
		public Material Replace(string name, Material m) { TryGetValue(name, out var old); Add(name, m); return old; }
	}

	/// <summary>
	/// The scene's entities. While a block reference is current (SetCurrent), the list's operations act on the
	/// entities of that reference's block, as in the original control.
	/// </summary>
	public class EntityList : IEnumerable<Entity>
	{
		readonly List<Entity> root = new List<Entity>();
		readonly Stack<BlockReference> current = new Stack<BlockReference>();
		internal ViewportLayout Owner;
		public EntityList() { }
		internal EntityList(ViewportLayout owner) { Owner = owner; }

		List<Entity> Items => CurrentBlockReference?.Block?.Entities.root ?? root;
		internal List<Entity> RootItems => root;

		public BlockReference CurrentBlockReference => current.Count == 0 ? null : current.Peek();
		/// <summary>The open block references, outermost first.</summary>
		public BlockReference[] Parents => current.Reverse().ToArray();
		public void SetCurrent(BlockReference br, bool regenBlockRef = true)
		{
			current.Clear();
			if (br != null) current.Push(br);
			if (regenBlockRef) br?.UpdateBoundingBox();
		}
		public void SetCurrentStack(Stack<BlockReference> stack, bool regenBlockRef)
		{
			current.Clear();
			if (stack != null) foreach (var b in stack.Reverse()) current.Push(b);
			if (regenBlockRef) CurrentBlockReference?.UpdateBoundingBox();
		}
		/// <summary>Makes the selected block reference in the current list the current one.</summary>
		public void OpenCurrentBlockReference()
		{
			var br = Items.OfType<BlockReference>().FirstOrDefault(b => b.Selected);
			if (br != null) current.Push(br);
		}
		public void CloseCurrentBlockReference() { if (current.Count > 0) current.Pop(); }

		public int Count => Items.Count;
		public Entity this[int i] { get => Items[i]; set => Items[i] = value; }
		public void Add(Entity e) => Items.Add(e);
		public void Add(Entity e, string layerName) { e.LayerName = layerName; Items.Add(e); }
		public void Add(Entity e, int layerIndex) => Add(e, Owner != null && layerIndex >= 0 && layerIndex < Owner.Layers.Count ? Owner.Layers[layerIndex].Name : e.LayerName);
		public void Add(Entity e, int layerIndex, Color color) { e.Color = color; e.ColorMethod = colorMethodType.byEntity; Add(e, layerIndex); }
		public void AddRange(IEnumerable<Entity> es) { foreach (var e in es) Add(e); }
		public void AddRange(IEnumerable<Entity> es, string layerName) { foreach (var e in es) Add(e, layerName); }
		public void AddRange(IEnumerable<Entity> es, int layerIndex) { foreach (var e in es) Add(e, layerIndex); }
		public bool Remove(Entity e) => Items.Remove(e);
		public void RemoveAt(int i) => Items.RemoveAt(i);
		internal int RemoveAll(Predicate<Entity> p) => Items.RemoveAll(p);
		public bool Contains(Entity e) => Items.Contains(e);
		public int IndexOf(Entity e) => Items.IndexOf(e);
		public void Clear() => Items.Clear();
		public IEnumerator<Entity> GetEnumerator() => Items.ToList().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		/// <summary>Regenerates every entity (including those inside referenced blocks) and the bounds.</summary>
		public void Regen()
		{
			foreach (var e in AllOf(root)) e.Regen(new RegenParams(0.1));
			UpdateBoundingBox();
		}
		internal static IEnumerable<Entity> AllOf(IEnumerable<Entity> list)
		{
			foreach (var e in list.ToList())
			{
				yield return e;
				if (e is BlockReference br && br.Block != null)
					foreach (var c in AllOf(br.Block.Entities.root)) yield return c;
			}
		}
		public void UpdateBoundingBox()
		{
			foreach (var e in AllOf(root).Reverse()) e.UpdateBoundingBox();
			Owner?.UpdateSceneBounds();
		}
		public void ClearSelection() { foreach (var e in AllOf(root)) e.Selected = false; }
		public void DeleteSelected() => Items.RemoveAll(e => e.Selected);
		/// <summary>Whether regeneration may use several threads; the stand-in regenerates on one.</summary>
		public bool Parallel { get; set; }
	}

	/// <summary>Scene traversal data for bounds updates; the stand-in's entities need none.</summary>
	public class TraversalParams { }

	public class RegenParams
	{
		public double ChordalErr { get; }
		public RegenParams(double chordalErr) { ChordalErr = chordalErr; }
	}

	public class DrawParams
	{
		/// <summary>
		/// Neither property can be set, so both are always null in this stub; Eyeshot fills them
		/// with the viewport and render context being drawn.
		/// </summary>
		public Viewport Viewport { get; }
		public RenderContextBase RenderContext { get; }
	}
}
