using System;
using System.Drawing;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace QuaviRio.Utility
{
    public static partial class Extensions
    {
        /// <summary>Shows the entity in colour c (its own colour, not its layer's).</summary>
        public static void SetColor(this Entity e, Color c)
        {
            e.Color = c;
            e.ColorMethod = colorMethodType.byEntity;
        }

        public static Vector3D Cross(this Vector3D a, Vector3D b) => Vector3D.Cross(a, b);

        /// <summary>Unit vector along v; throws for a zero vector.</summary>
        public static Vector3D NormalizedOrThrow(this Point3D v)
        {
            if (v.Length() == 0) throw new ArgumentException("Cannot normalize a zero vector");
            return v.NormalizedOrZero();
        }

        /// <summary>Unit vector along v; a zero vector stays zero.</summary>
        public static Vector3D NormalizedOrZero(this Point3D v)
        {
            var n = new Vector3D(v.X, v.Y, v.Z);
            if (n.Length > 0) n.Normalize();
            return n;
        }

        /// <summary>A copy of p with the given coordinates replaced (null keeps the old one).</summary>
        public static T With<T>(this T p, double? x = null, double? y = null, double? z = null) where T : Point3D
        {
            var q = (T)p.Clone();
            q.X = x ?? p.X;
            q.Y = y ?? p.Y;
            q.Z = z ?? p.Z;
            return q;
        }

        /// <summary>Distance of p from the origin.</summary>
        public static double Length(this Point3D p) => Math.Sqrt(p.X * p.X + p.Y * p.Y + p.Z * p.Z);

        /// <summary>Length of the vector.</summary>
        public static double Module(this Vector3D v) => v.Length;

        /// <summary>Unit copy of v (v itself is left as it is).</summary>
        public static Vector3D Normalized(this Vector3D v) => v.NormalizedOrZero();

        public static int[] ToArray(this IndexTriangle t) => new[] { t.V1, t.V2, t.V3 };

        public static Point4D ToPoint4D(this Point3D p, double w) => new Point4D(p.X, p.Y, p.Z, w);

        public static PointRGB ToPointRGB(this Point3D p, Color c) => new PointRGB(p.X, p.Y, p.Z, c);

        public static Vec3[] AsVec3(this Point3D[] points) => points.Select(p => (Vec3)p).ToArray();

        /// <summary>Replaces oldIndex by newIndex in one corner only: the last corner holding it. Callers
        /// remap the corners in V1, V2, V3 order, so an earlier corner already rewritten to oldIndex is
        /// left alone.</summary>
        public static void ReplaceVertexIndexFixed(this IndexTriangle t, int oldIndex, int newIndex)
        {
            if (t.V3 == oldIndex) t.V3 = newIndex;
            else if (t.V2 == oldIndex) t.V2 = newIndex;
            else if (t.V1 == oldIndex) t.V1 = newIndex;
        }

        /// <summary>The inverse of t (t itself is left as it is).</summary>
        public static Transformation Inverted(this Transformation t)
        {
            var r = t.Clone();
            r.Invert();
            return r;
        }

        /// <summary>The rotation part of t: its 3x3 block with each column scaled to unit length, no translation.</summary>
        public static Transformation GetPrincipalRotation(this Transformation t)
        {
            var r = new double[4, 4];
            for (int j = 0; j < 3; j++)
            {
                double len = Math.Sqrt(t[0, j] * t[0, j] + t[1, j] * t[1, j] + t[2, j] * t[2, j]);
                for (int i = 0; i < 3; i++) r[i, j] = t[i, j] / len;
            }
            r[3, 3] = 1;
            return new Transformation(r);
        }
    }

    public static class Maths
    {
        /// <summary>Quintic smooth step of x clamped to [0, 1]: 0 at 0, 1 at 1, flat at both ends.</summary>
        public static double QWF(double x)
        {
            x = Utils.Clamp(x, 0.0, 1.0);
            return x * x * x * (x * (6 * x - 15) + 10);
        }

        /// <summary>Normalizes v in place and returns it.</summary>
        public static Vector3D V3N(Vector3D v)
        {
            v.Normalize();
            return v;
        }

        /// <summary>Unit vector along a x b.</summary>
        public static Vector3D CrossN(Vector3D a, Vector3D b) => V3N(Vector3D.Cross(a, b));
    }

    /// <summary>A 3D vector value (a copy, unlike the shared Point3D objects).</summary>
    public struct Vec3
    {
        public double X, Y, Z;

        public Vec3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>The vector from a to b.</summary>
        public Vec3(Point3D a, Point3D b) : this(b.X - a.X, b.Y - a.Y, b.Z - a.Z) { }

        public double Length => Math.Sqrt(this * this);
        public Vec3 Normalize() => this * (1 / Length);
        public static Vec3 Normalize(Vec3 v) => v.Normalize();
        public Vec3 Cross(Vec3 b) => new Vec3(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X);
        public static Vec3 Cross(Vec3 a, Vec3 b) => a.Cross(b);
        public double Dot(Vec3 b) => this * b;

        public static Vec3 operator +(Vec3 a, Vec3 b) => new Vec3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vec3 operator -(Vec3 a, Vec3 b) => new Vec3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vec3 operator -(Vec3 a) => new Vec3(-a.X, -a.Y, -a.Z);
        public static Vec3 operator *(Vec3 a, double k) => new Vec3(a.X * k, a.Y * k, a.Z * k);
        public static Vec3 operator *(double k, Vec3 a) => a * k;
        /// <summary>Dot product.</summary>
        public static double operator *(Vec3 a, Vec3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static implicit operator Vec3(Point3D p) => new Vec3(p.X, p.Y, p.Z);
        public static explicit operator Point3D(Vec3 v) => new Point3D(v.X, v.Y, v.Z);
        public static explicit operator Vector3D(Vec3 v) => new Vector3D(v.X, v.Y, v.Z);
    }

    /// <summary>Unit dual quaternion: a rigid motion (rotation and translation) that can be blended.</summary>
    public struct DQuat
    {
        // real part (rotation) r = (rw, rv), dual part d = (dw, dv)
        readonly double rw, dw;
        readonly Vec3 rv, dv;

        DQuat(double rw, Vec3 rv, double dw, Vec3 dv)
        {
            this.rw = rw;
            this.rv = rv;
            this.dw = dw;
            this.dv = dv;
        }

        static (double, Vec3) Mul(double aw, Vec3 av, double bw, Vec3 bv) => (aw * bw - av * bv, bw * av + aw * bv + av.Cross(bv));

        /// <summary>Rotation by angle about axis (a unit vector) through point, then slide along the axis.</summary>
        public static DQuat Screw(Vec3 axis, Vec3 point, double angle, double slide)
        {
            double rw = Math.Cos(angle / 2);
            Vec3 rv = axis * Math.Sin(angle / 2);
            var rot = new DQuat(rw, rv, 0, new Vec3());
            Vec3 t = point - rot.Rotate(point) + axis * slide;
            var (dw, dv) = Mul(0, t, rw, rv);
            return new DQuat(rw, rv, dw / 2, dv * 0.5);
        }

        public static DQuat Rotation(Vec3 axis, double angle) => Screw(axis, new Vec3(), angle, 0);

        /// <summary>The motion a fraction w of the way from no motion to q (dual quaternion linear blending).</summary>
        public static DQuat LinearBlend(double w, DQuat q)
        {
            double s = q.rw < 0 ? -w : w;
            double rw = (1 - w) + s * q.rw, dw = s * q.dw;
            Vec3 rv = q.rv * s, dv = q.dv * s;
            double n = Math.Sqrt(rw * rw + rv * rv);
            return new DQuat(rw / n, rv * (1 / n), dw / n, dv * (1 / n));
        }

        Vec3 Rotate(Vec3 v) => v + 2 * rw * rv.Cross(v) + 2 * rv.Cross(rv.Cross(v));

        /// <summary>Translation part: 2 d r*.</summary>
        Vec3 Translation => Mul(dw, dv, rw, -rv).Item2 * 2;

        public Vec3 ApplyTo(Vec3 v) => Rotate(v) + Translation;

        public Point3D ApplyTo(Point3D p) => (Point3D)ApplyTo((Vec3)p);
    }
}
