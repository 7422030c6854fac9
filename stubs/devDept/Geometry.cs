// Stand-in for devDept.Geometry, the geometry library of the devDept Eyeshot CAD control (not served by any
// registry): points, vectors, planes, segments, 4x4 transformations, quaternions and mesh index types, with the
// members that QuaviRio calls, computing for real.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace devDept.Geometry
{
	public enum linearUnitsType { Millimeters }

	public class Point2D : ICloneable
	{
		public double X { get; set; }
		public double Y { get; set; }
		public Point2D() { }
		public Point2D(double x, double y) { X = x; Y = y; }
		public void Deconstruct(out double x, out double y) { x = X; y = Y; }
		public double DistanceTo(Point2D p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y));
		public virtual object Clone() => new Point2D(X, Y);
		public Point2D ToPoint2D() => new Point2D(X, Y);
		public virtual double[] ToArray() => new[] { X, Y };
		public Point3D ToPoint3D() => new Point3D(X, Y, 0);
		public override string ToString() => X + ", " + Y;
	}

	public class Point3D : Point2D
	{
		public double Z { get; set; }
		public Point3D() { }
		public Point3D(double x, double y) : base(x, y) { }
		public Point3D(double x, double y, double z) : base(x, y) { Z = z; }
		public Point3D(double[] xyz) : this(xyz[0], xyz[1], xyz.Length > 2 ? xyz[2] : 0) { }
		public static Point3D Origin => new Point3D();
		public void Deconstruct(out double x, out double y, out double z) { x = X; y = Y; z = Z; }
		public double this[int i]
		{
			get => i == 0 ? X : i == 1 ? Y : i == 2 ? Z : throw new IndexOutOfRangeException();
			set { if (i == 0) X = value; else if (i == 1) Y = value; else if (i == 2) Z = value; else throw new IndexOutOfRangeException(); }
		}
		public double DistanceTo(Point3D p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y) + (Z - p.Z) * (Z - p.Z));
		public static double Distance(Point3D a, Point3D b) => a.DistanceTo(b);
		public static Point3D MidPoint(Point3D a, Point3D b) => new Point3D((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2);
		public override double[] ToArray() => new[] { X, Y, Z };
		/// <summary>False when a coordinate is NaN or infinite.</summary>
		public bool IsValid() => !(double.IsNaN(X) || double.IsNaN(Y) || double.IsNaN(Z) || double.IsInfinity(X) || double.IsInfinity(Y) || double.IsInfinity(Z));
		public double MaximumCoordinate => Math.Max(X, Math.Max(Y, Z));
		public Vector3D AsVector => new Vector3D(X, Y, Z);
		public Vector3D ToVector3D() => new Vector3D(X, Y, Z);
		public virtual void TransformBy(Transformation t) { var p = t.Apply(X, Y, Z, 1); X = p[0]; Y = p[1]; Z = p[2]; }
		public override object Clone() => new Point3D(X, Y, Z);
		public override bool Equals(object obj) => obj is Point3D p && p.X == X && p.Y == Y && p.Z == Z;
		// 0.0 and -0.0 are equal, so both hash as 0.0.
		public override int GetHashCode() => (X == 0 ? 0.0 : X).GetHashCode() ^ ((Y == 0 ? 0.0 : Y).GetHashCode() * 397) ^ ((Z == 0 ? 0.0 : Z).GetHashCode() * 7919);
		public static Point3D operator +(Point3D a, Point3D b) => new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		public static Point3D operator +(Point3D a, Vector3D b) => new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		public static Vector3D operator -(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		public static Point3D operator -(Point3D a, Vector3D b) => new Point3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		public static Point3D operator *(Point3D a, double s) => new Point3D(a.X * s, a.Y * s, a.Z * s);
		public static Point3D operator *(double s, Point3D a) => new Point3D(a.X * s, a.Y * s, a.Z * s);
		public static Point3D operator /(Point3D a, double s) => new Point3D(a.X / s, a.Y / s, a.Z / s);
		public override string ToString() => X + ", " + Y + ", " + Z;
	}

	public class Vector3D : Point3D
	{
		public Vector3D() { }
		public Vector3D(double x, double y) : base(x, y) { }
		public Vector3D(double x, double y, double z) : base(x, y, z) { }
		public Vector3D(double[] xyz) : base(xyz) { }
		/// <summary>The vector from <paramref name="from"/> to <paramref name="to"/>.</summary>
		public Vector3D(Point3D from, Point3D to) : base(to.X - from.X, to.Y - from.Y, to.Z - from.Z) { }
		public static Vector3D AxisX => new Vector3D(1, 0, 0);
		public static Vector3D AxisY => new Vector3D(0, 1, 0);
		public static Vector3D AxisZ => new Vector3D(0, 0, 1);
		public static Vector3D AxisMinusX => new Vector3D(-1, 0, 0);
		public static Vector3D AxisMinusY => new Vector3D(0, -1, 0);
		/// <summary>Sets all components to zero.</summary>
		public void Zero() { X = Y = Z = 0; }
		/// <summary>The vector's length; setting it rescales the vector along its direction.</summary>
		public double Length
		{
			get => Math.Sqrt(X * X + Y * Y + Z * Z);
			set { var l = Length; if (l == 0) return; X *= value / l; Y *= value / l; Z *= value / l; }
		}
		public bool IsZero => X == 0 && Y == 0 && Z == 0;
		public bool IsUnit => Math.Abs(Length - 1) < 1e-9;
		/// <summary>Angle of the XY projection from the X axis, radians.</summary>
		public double AngleInXY => Math.Atan2(Y, X);
		/// <summary>Makes the vector unit length; returns false (and leaves it) when it is zero.</summary>
		public bool Normalize()
		{
			var l = Length;
			if (l == 0) return false;
			X /= l; Y /= l; Z /= l;
			return true;
		}
		public void Negate() { X = -X; Y = -Y; Z = -Z; }
		/// <summary>The part of this vector perpendicular to <paramref name="v"/>.</summary>
		public Vector3D NormalTo(Vector3D v) { var l2 = Dot(v, v); return l2 == 0 ? new Vector3D(X, Y, Z) : this - v * (Dot(this, v) / l2); }
		public override void TransformBy(Transformation t) { var p = t.Apply(X, Y, Z, 0); X = p[0]; Y = p[1]; Z = p[2]; }
		public override object Clone() => new Vector3D(X, Y, Z);
		public static Vector3D Cross(Vector3D a, Vector3D b) => new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		public static double Dot(Point3D a, Point3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		public static double AngleBetween(Vector3D a, Vector3D b)
		{
			var d = Dot(a, b) / (a.Length * b.Length);
			return Math.Acos(Math.Max(-1, Math.Min(1, d)));
		}
		public static Vector3D operator +(Vector3D a, Vector3D b) => new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		public static Vector3D operator -(Vector3D a, Vector3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		public static Vector3D operator -(Vector3D a) => new Vector3D(-a.X, -a.Y, -a.Z);
		public static Vector3D operator *(Vector3D a, double s) => new Vector3D(a.X * s, a.Y * s, a.Z * s);
		public static Vector3D operator *(double s, Vector3D a) => new Vector3D(a.X * s, a.Y * s, a.Z * s);
		public static double operator *(Vector3D a, Vector3D b) => Dot(a, b);
		public static Vector3D operator /(Vector3D a, double s) => new Vector3D(a.X / s, a.Y / s, a.Z / s);
	}

	/// <summary>A homogeneous (rational) point: X, Y, Z are the weighted coordinates' Cartesian part, W the weight.</summary>
	public class Point4D : Point3D
	{
		public double W { get; set; } = 1;
		public Point4D(double x, double y, double z, double w) : base(x, y, z) { W = w; }
		public Point4D(double x, double y, double z) : base(x, y, z) { }
		public Point4D(Point3D p, double w) : base(p.X, p.Y, p.Z) { W = w; }
		public Point4D(Point3D p) : base(p.X, p.Y, p.Z) { }
		public Point4D(double x, double y) : base(x, y) { }
		public override object Clone() => new Point4D(X, Y, Z, W);
	}

	/// <summary>A point carrying a colour, used by multicolour meshes.</summary>
	public class PointRGB : Point3D
	{
		public Color Color { get; set; }
		public PointRGB(double x, double y, double z, Color c) : base(x, y, z) { Color = c; }
		public PointRGB(Point3D p, Color c) : base(p.X, p.Y, p.Z) { Color = c; }
		public override object Clone() => new PointRGB(X, Y, Z, Color);
	}

	public class Quaternion
	{
		public double X, Y, Z, W;
		public Quaternion(double x, double y, double z, double w) { X = x; Y = y; Z = z; W = w; }
		/// <summary>Rotation of <paramref name="angleDeg"/> degrees about <paramref name="axis"/>.</summary>
		public Quaternion(Vector3D axis, double angleDeg)
		{
			var a = new Vector3D(axis.X, axis.Y, axis.Z); a.Normalize();
			var h = angleDeg * Math.PI / 360.0;
			var s = Math.Sin(h);
			X = a.X * s; Y = a.Y * s; Z = a.Z * s; W = Math.Cos(h);
		}
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
			a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
			a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
			a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
		/// <summary>The 3x3 rotation this unit quaternion stands for, as a Transformation.</summary>
		public Transformation ToTransformation()
		{
			double n = Math.Sqrt(X * X + Y * Y + Z * Z + W * W), x = X / n, y = Y / n, z = Z / n, w = W / n;
			var m = new double[,] {
				{ 1 - 2 * (y * y + z * z), 2 * (x * y - z * w), 2 * (x * z + y * w), 0 },
				{ 2 * (x * y + z * w), 1 - 2 * (x * x + z * z), 2 * (y * z - x * w), 0 },
				{ 2 * (x * z - y * w), 2 * (y * z + x * w), 1 - 2 * (x * x + y * y), 0 },
				{ 0, 0, 0, 1 } };
			return new Transformation(m);
		}
	}

	/// <summary>A 4x4 affine/projective transformation acting on column vectors.</summary>
	public class Transformation : ICloneable
	{
		public double[,] Matrix = new double[4, 4];
		public Transformation() { Identity(); }
		public Transformation(double[,] m) { Array.Copy(m, Matrix, 16); }
		/// <summary>From 16 values; <paramref name="rowMajor"/> false reads them column by column (OpenGL order).</summary>
		public Transformation(double[] m, bool rowMajor)
		{
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					Matrix[r, c] = rowMajor ? m[r * 4 + c] : m[c * 4 + r];
		}
		/// <summary>The frame with the given origin and axes: maps local coordinates to world ones.</summary>
		public Transformation(Point3D origin, Vector3D xAxis, Vector3D yAxis, Vector3D zAxis)
		{
			Identity();
			for (int r = 0; r < 3; r++)
			{
				Matrix[r, 0] = xAxis[r]; Matrix[r, 1] = yAxis[r]; Matrix[r, 2] = zAxis[r]; Matrix[r, 3] = origin[r];
			}
		}
		public double this[int r, int c] { get => Matrix[r, c]; set => Matrix[r, c] = value; }
		public void Identity()
		{
			Matrix = new double[4, 4];
			for (int i = 0; i < 4; i++) Matrix[i, i] = 1;
		}
		public bool IsIdentity()
		{
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					if (Matrix[r, c] != (r == c ? 1 : 0)) return false;
			return true;
		}
		/// <summary>Length of the image of the X axis (the X scale of the linear part).</summary>
		public double ScaleFactorX => Math.Sqrt(Matrix[0, 0] * Matrix[0, 0] + Matrix[1, 0] * Matrix[1, 0] + Matrix[2, 0] * Matrix[2, 0]);
		public double ScaleFactorY => Math.Sqrt(Matrix[0, 1] * Matrix[0, 1] + Matrix[1, 1] * Matrix[1, 1] + Matrix[2, 1] * Matrix[2, 1]);
		public double ScaleFactorZ => Math.Sqrt(Matrix[0, 2] * Matrix[0, 2] + Matrix[1, 2] * Matrix[1, 2] + Matrix[2, 2] * Matrix[2, 2]);

		internal double[] Apply(double x, double y, double z, double w)
		{
			var m = Matrix;
			var rx = m[0, 0] * x + m[0, 1] * y + m[0, 2] * z + m[0, 3] * w;
			var ry = m[1, 0] * x + m[1, 1] * y + m[1, 2] * z + m[1, 3] * w;
			var rz = m[2, 0] * x + m[2, 1] * y + m[2, 2] * z + m[2, 3] * w;
			var rw = m[3, 0] * x + m[3, 1] * y + m[3, 2] * z + m[3, 3] * w;
			if (w != 0 && rw != 0 && rw != 1) { rx /= rw; ry /= rw; rz /= rw; }
			return new[] { rx, ry, rz };
		}

		/// <summary>Inverts in place (Gauss-Jordan with partial pivoting); throws when singular.</summary>
		public void Invert()
		{
			if (!Invert4(Matrix, out var inv)) throw new InvalidOperationException("Transformation is not invertible.");
			Matrix = inv;
		}

		internal static bool Invert4(double[,] src, out double[,] inv)
		{
			var a = (double[,])src.Clone();
			inv = new double[4, 4];
			for (int i = 0; i < 4; i++) inv[i, i] = 1;
			for (int c = 0; c < 4; c++)
			{
				int p = c;
				for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
				if (Math.Abs(a[p, c]) < 1e-300) return false;
				if (p != c)
					for (int k = 0; k < 4; k++)
					{
						(a[p, k], a[c, k]) = (a[c, k], a[p, k]);
						(inv[p, k], inv[c, k]) = (inv[c, k], inv[p, k]);
					}
				var d = a[c, c];
				for (int k = 0; k < 4; k++) { a[c, k] /= d; inv[c, k] /= d; }
				for (int r = 0; r < 4; r++)
				{
					if (r == c) continue;
					var f = a[r, c];
					if (f == 0) continue;
					for (int k = 0; k < 4; k++) { a[r, k] -= f * a[c, k]; inv[r, k] -= f * inv[c, k]; }
				}
			}
			return true;
		}

		public Transformation Clone() => new Transformation(Matrix);
		object ICloneable.Clone() => Clone();

		public static Transformation operator *(Transformation a, Transformation b)
		{
			var m = new double[4, 4];
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
				{
					double s = 0;
					for (int k = 0; k < 4; k++) s += a.Matrix[r, k] * b.Matrix[k, c];
					m[r, c] = s;
				}
			return new Transformation(m);
		}
		public static Point3D operator *(Transformation t, Point3D p) { var r = t.Apply(p.X, p.Y, p.Z, 1); return new Point3D(r[0], r[1], r[2]); }
		public static Vector3D operator *(Transformation t, Vector3D v) { var r = t.Apply(v.X, v.Y, v.Z, 0); return new Vector3D(r[0], r[1], r[2]); }
	}

	public class Identity : Transformation { }

	public class Translation : Transformation
	{
		public Translation(double dx, double dy, double dz) { Matrix[0, 3] = dx; Matrix[1, 3] = dy; Matrix[2, 3] = dz; }
		public Translation(Vector3D v) : this(v.X, v.Y, v.Z) { }
	}

	public class Scaling : Transformation
	{
		public Scaling(double s) : this(s, s, s) { }
		public Scaling(double sx, double sy, double sz) { Matrix[0, 0] = sx; Matrix[1, 1] = sy; Matrix[2, 2] = sz; }
		public Scaling(Point3D center, double sx, double sy, double sz) : this(sx, sy, sz)
		{
			Matrix[0, 3] = center.X * (1 - sx); Matrix[1, 3] = center.Y * (1 - sy); Matrix[2, 3] = center.Z * (1 - sz);
		}
	}

	public class Rotation : Transformation
	{
		/// <summary>Rotation of <paramref name="angle"/> radians about <paramref name="axis"/> through the origin (right hand).</summary>
		public Rotation(double angle, Vector3D axis) : this(angle, axis, Point3D.Origin) { }
		public Rotation(double angle, Vector3D axis, Point3D center)
		{
			var a = new Vector3D(axis.X, axis.Y, axis.Z);
			a.Normalize();
			double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c, x = a.X, y = a.Y, z = a.Z;
			var r = new double[,] {
				{ t * x * x + c, t * x * y - s * z, t * x * z + s * y },
				{ t * x * y + s * z, t * y * y + c, t * y * z - s * x },
				{ t * x * z - s * y, t * y * z + s * x, t * z * z + c } };
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++) Matrix[i, j] = r[i, j];
				Matrix[i, 3] = center[i] - (r[i, 0] * center.X + r[i, 1] * center.Y + r[i, 2] * center.Z);
			}
		}
	}

	/// <summary>Reflection through a plane.</summary>
	public class Mirror : Transformation
	{
		public Mirror(Plane p)
		{
			var n = p.AxisZ;
			double d = Vector3D.Dot(n, p.Origin.AsVector);
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++) Matrix[i, j] = (i == j ? 1 : 0) - 2 * n[i] * n[j];
				Matrix[i, 3] = 2 * d * n[i];
			}
		}
	}

	/// <summary>Maps the frame of plane <c>from</c> onto the frame of plane <c>to</c>.</summary>
	public class Align3D : Transformation
	{
		public Align3D(Plane from, Plane to)
		{
			var f = new Transformation(from.Origin, from.AxisX, from.AxisY, from.AxisZ);
			f.Invert();
			Matrix = (new Transformation(to.Origin, to.AxisX, to.AxisY, to.AxisZ) * f).Matrix;
		}
	}

	public class PlaneEquation
	{
		public double A, B, C, D;
		public PlaneEquation(double a, double b, double c, double d) { A = a; B = b; C = c; D = d; }
		/// <summary>A x + B y + C z + D: the signed distance for a unit normal.</summary>
		public double ValueAt(Point3D p) => A * p.X + B * p.Y + C * p.Z + D;
	}

	/// <summary>A plane with an orthonormal frame: origin, AxisX, AxisY and normal AxisZ.</summary>
	public class Plane : ICloneable
	{
		public Point3D Origin { get; set; }
		public Vector3D AxisX { get; private set; }
		public Vector3D AxisY { get; private set; }
		Vector3D axisZ;
		/// <summary>The normal; setting it turns AxisY to keep the frame right-handed with AxisX.</summary>
		public Vector3D AxisZ
		{
			get => axisZ;
			set
			{
				axisZ = new Vector3D(value.X, value.Y, value.Z); axisZ.Normalize();
				if (AxisX == null) return;
				AxisY = Vector3D.Cross(axisZ, AxisX);
				if (!AxisY.Normalize()) { AxisY = Vector3D.Cross(axisZ, Math.Abs(axisZ.X) < 0.9 ? Vector3D.AxisX : Vector3D.AxisY); AxisY.Normalize(); }
				AxisX = Vector3D.Cross(AxisY, axisZ); AxisX.Normalize();
			}
		}

		public Plane(Vector3D normal) : this(new Point3D(), normal) { }
		public Plane(Point3D origin, Vector3D normal)
		{
			Origin = (Point3D)origin.Clone();
			var z = new Vector3D(normal.X, normal.Y, normal.Z);
			z.Normalize();
			// X axis: a world axis projected into the plane (the one least aligned with the normal).
			Vector3D seed = Math.Abs(z.X) < 0.9 ? Vector3D.AxisX : Vector3D.AxisY;
			if (Math.Abs(z.Z) > 0.99 || (Math.Abs(z.X) < 1e-12 && Math.Abs(z.Y) < 1e-12)) seed = Vector3D.AxisX;
			var y = Vector3D.Cross(z, seed); y.Normalize();
			var x = Vector3D.Cross(y, z); x.Normalize();
			AxisX = x; AxisY = y; axisZ = z;
		}
		public Plane(Point3D origin, Vector3D xAxis, Vector3D yAxis)
		{
			Origin = (Point3D)origin.Clone();
			var x = new Vector3D(xAxis.X, xAxis.Y, xAxis.Z); x.Normalize();
			var z = Vector3D.Cross(xAxis, yAxis); z.Normalize();
			var y = Vector3D.Cross(z, x); y.Normalize();
			AxisX = x; AxisY = y; axisZ = z;
		}
		public Plane(Point3D p1, Point3D p2, Point3D p3) : this(p1, p2 - p1, p3 - p1) { }
		Plane(Point3D o, Vector3D x, Vector3D y, Vector3D z) { Origin = o; AxisX = x; AxisY = y; axisZ = z; }

		public static Plane XY => new Plane(new Point3D(), Vector3D.AxisX, Vector3D.AxisY, Vector3D.AxisZ);
		public static Plane XZ => new Plane(new Point3D(), Vector3D.AxisX, Vector3D.AxisZ, Vector3D.AxisMinusY);
		public static Plane ZX => new Plane(new Point3D(), Vector3D.AxisZ, Vector3D.AxisX, Vector3D.AxisY);
		public static Plane YZ => new Plane(new Point3D(), Vector3D.AxisY, Vector3D.AxisZ, Vector3D.AxisX);
		public static Plane ZY => new Plane(new Point3D(), Vector3D.AxisZ, Vector3D.AxisY, Vector3D.AxisMinusX);

		/// <summary>A, B, C (the unit normal) and D with A x + B y + C z + D = 0.</summary>
		public PlaneEquation Equation => new PlaneEquation(AxisZ.X, AxisZ.Y, AxisZ.Z, -Vector3D.Dot(AxisZ, Origin.AsVector));
		/// <summary>Signed distance of <paramref name="p"/> from the plane (positive on the normal's side).</summary>
		public double DistanceTo(Point3D p) => Vector3D.Dot(AxisZ, p - Origin);
		/// <summary>The plane coordinates (along AxisX, AxisY) of the projection of <paramref name="p"/>.</summary>
		public Point2D Project(Point3D p) { var d = p - Origin; return new Point2D(Vector3D.Dot(d, AxisX), Vector3D.Dot(d, AxisY)); }
		public Point3D PointAt(Point2D uv) => Origin + AxisX * uv.X + AxisY * uv.Y;
		public Point3D PointAt(double u, double v) => Origin + AxisX * u + AxisY * v;
		public void Translate(Vector3D v) => Origin = Origin + v;
		public void Translate(double dx, double dy, double dz) => Origin = new Point3D(Origin.X + dx, Origin.Y + dy, Origin.Z + dz);
		/// <summary>Signed angle (radians, counterclockwise about the normal) from a to b as seen from the origin; false when either is at the origin.</summary>
		public bool GetAngleBetween(Point3D a, Point3D b, ref double angle)
		{
			Vector3D va = a - Origin, vb = b - Origin;
			va -= AxisZ * Vector3D.Dot(va, AxisZ); vb -= AxisZ * Vector3D.Dot(vb, AxisZ);
			if (va.IsZero || vb.IsZero) return false;
			angle = Math.Atan2(Vector3D.Dot(AxisZ, Vector3D.Cross(va, vb)), Vector3D.Dot(va, vb));
			return true;
		}
		public void TransformBy(Transformation t)
		{
			Origin = t * Origin;
			var x = t * AxisX; var y = t * AxisY;
			x.Normalize();
			axisZ = Vector3D.Cross(x, y); axisZ.Normalize();
			AxisY = Vector3D.Cross(axisZ, x); AxisX = x;
		}
		/// <summary>Intersection with the line through the segment; false when parallel.</summary>
		public bool Intersection(Segment3D s, out Point3D p)
		{
			p = null;
			var d = s.P1 - s.P0;
			var den = Vector3D.Dot(AxisZ, d);
			if (Math.Abs(den) < 1e-15) return false;
			var t = -DistanceTo(s.P0) / den;
			p = s.P0 + d * t;
			return true;
		}
		public object Clone() => new Plane((Point3D)Origin.Clone(), (Vector3D)AxisX.Clone(), (Vector3D)AxisY.Clone(), (Vector3D)AxisZ.Clone());
	}

	/// <summary>A tessellation point of a surface with its (U, V) parameters.</summary>
	public class PointUv : Point3D
	{
		public double U { get; set; }
		public double V { get; set; }
		public PointUv(double x, double y, double z, double u, double v) : base(x, y, z) { U = u; V = v; }
		public override object Clone() => new PointUv(X, Y, Z, U, V);
	}

	public class Segment2D
	{
		public Point2D P0, P1;
		public Segment2D(Point2D p0, Point2D p1) { P0 = p0; P1 = p1; }
		public Segment2D(double x0, double y0, double x1, double y1) : this(new Point2D(x0, y0), new Point2D(x1, y1)) { }
		/// <summary>Intersection point of two segments (ends included); null and false when they don't meet.</summary>
		public static bool Intersection(Segment2D a, Segment2D b, out Point2D p)
		{
			p = null;
			double rx = a.P1.X - a.P0.X, ry = a.P1.Y - a.P0.Y, sx = b.P1.X - b.P0.X, sy = b.P1.Y - b.P0.Y;
			double den = rx * sy - ry * sx;
			if (den == 0) return false;
			double qx = b.P0.X - a.P0.X, qy = b.P0.Y - a.P0.Y;
			double t = (qx * sy - qy * sx) / den, u = (qx * ry - qy * rx) / den;
			if (t < 0 || t > 1 || u < 0 || u > 1) return false;
			p = new Point2D(a.P0.X + t * rx, a.P0.Y + t * ry);
			return true;
		}
	}

	public class Segment3D
	{
		public Point3D P0, P1;
		public Segment3D(Point3D p0, Point3D p1) { P0 = p0; P1 = p1; }
		/// <summary>Parameter (0 at P0, 1 at P1) of the orthogonal projection of <paramref name="p"/> on the line.</summary>
		public bool Project(Point3D p, out double t)
		{
			var d = P1 - P0;
			var l2 = Vector3D.Dot(d, d);
			t = l2 == 0 ? 0 : Vector3D.Dot(p - P0, d) / l2;
			return t >= 0 && t <= 1;
		}
		/// <summary>Parameter (0 at P0, 1 at P1) of the segment point nearest <paramref name="p"/>.</summary>
		public double ClosestPointTo(Point3D p)
		{
			Project(p, out var t);
			return Math.Max(0, Math.Min(1, t));
		}
	}

	/// <summary>A parameter range [t0, t1].</summary>
	public class Interval
	{
		public double t0, t1;
		public Interval(double t0, double t1) { this.t0 = t0; this.t1 = t1; }
		public void Deconstruct(out double t0, out double t1) { t0 = this.t0; t1 = this.t1; }
		public double Length => t1 - t0;
	}

	/// <summary>A triangle with its own normal indices (into Mesh.Normals).</summary>
	public interface ITriangleSupportsNormals
	{
		int N1 { get; set; }
		int N2 { get; set; }
		int N3 { get; set; }
	}

	public interface ITriangleSupportsTextureCoords
	{
		int T1 { get; set; }
		int T2 { get; set; }
		int T3 { get; set; }
	}

	/// <summary>A triangle as three vertex indices.</summary>
	public class IndexTriangle : ICloneable
	{
		public int V1 { get; set; }
		public int V2 { get; set; }
		public int V3 { get; set; }
		public IndexTriangle(int v1, int v2, int v3) { V1 = v1; V2 = v2; V3 = v3; }
		public virtual void Flip() { var t = V2; V2 = V3; V3 = t; }
		public virtual object Clone() => new IndexTriangle(V1, V2, V3);
		public override string ToString() => V1 + ", " + V2 + ", " + V3;
	}

	public class SmoothTriangle : IndexTriangle, ITriangleSupportsNormals
	{
		public int N1 { get; set; }
		public int N2 { get; set; }
		public int N3 { get; set; }
		/// <summary>A triangle whose normal indices are its vertex indices.</summary>
		public SmoothTriangle(int v1, int v2, int v3) : this(v1, v2, v3, v1, v2, v3) { }
		public SmoothTriangle(int v1, int v2, int v3, int n1, int n2, int n3) : base(v1, v2, v3) { N1 = n1; N2 = n2; N3 = n3; }
		public override void Flip() { base.Flip(); var t = N2; N2 = N3; N3 = t; }
		public override object Clone() => new SmoothTriangle(V1, V2, V3, N1, N2, N3);
	}

	public class RichTriangle : IndexTriangle, ITriangleSupportsTextureCoords
	{
		public int T1 { get; set; }
		public int T2 { get; set; }
		public int T3 { get; set; }
		/// <summary>A triangle whose texture-coordinate indices are its vertex indices.</summary>
		public RichTriangle(int v1, int v2, int v3) : this(v1, v2, v3, v1, v2, v3) { }
		public RichTriangle(int v1, int v2, int v3, int t1, int t2, int t3) : base(v1, v2, v3) { T1 = t1; T2 = t2; T3 = t3; }
		public override void Flip() { base.Flip(); var t = T2; T2 = T3; T3 = t; }
		public override object Clone() => new RichTriangle(V1, V2, V3, T1, T2, T3);
	}

	public class RichSmoothTriangle : SmoothTriangle, ITriangleSupportsTextureCoords
	{
		public int T1 { get; set; }
		public int T2 { get; set; }
		public int T3 { get; set; }
		/// <summary>A triangle whose normal and texture-coordinate indices are its vertex indices.</summary>
		public RichSmoothTriangle(int v1, int v2, int v3) : this(v1, v2, v3, v1, v2, v3, v1, v2, v3) { }
		public RichSmoothTriangle(int v1, int v2, int v3, int n1, int n2, int n3, int t1, int t2, int t3) : base(v1, v2, v3, n1, n2, n3) { T1 = t1; T2 = t2; T3 = t3; }
		public override void Flip() { base.Flip(); var t = T2; T2 = T3; T3 = t; }
		public override object Clone() => new RichSmoothTriangle(V1, V2, V3, N1, N2, N3, T1, T2, T3);
	}

	/// <summary>A segment as two vertex indices.</summary>
	public class IndexLine
	{
		public int V1 { get; set; }
		public int V2 { get; set; }
		public IndexLine(int v1, int v2) { V1 = v1; V2 = v2; }
	}

	public static class Utility
	{
		/// <summary>Signed angle in degrees from <paramref name="a"/> to <paramref name="b"/>, counterclockwise about <paramref name="normal"/>, in (-180, 180].</summary>
		public static double VectorsAngle(Vector3D a, Vector3D b, Vector3D normal) =>
			Math.Atan2(Vector3D.Dot(normal, Vector3D.Cross(a, b)) / normal.Length, Vector3D.Dot(a, b)) * 180 / Math.PI;
		/// <summary>Axis-aligned bounds of a point set.</summary>
		internal static void BoundingBox(IList<Point3D> pts, out Point3D min, out Point3D max)
		{
			min = new Point3D(double.MaxValue, double.MaxValue, double.MaxValue);
			max = new Point3D(double.MinValue, double.MinValue, double.MinValue);
			foreach (var p in pts)
			{
				min.X = Math.Min(min.X, p.X); min.Y = Math.Min(min.Y, p.Y); min.Z = Math.Min(min.Z, p.Z);
				max.X = Math.Max(max.X, p.X); max.Y = Math.Max(max.Y, p.Y); max.Z = Math.Max(max.Z, p.Z);
			}
		}
	}
}
