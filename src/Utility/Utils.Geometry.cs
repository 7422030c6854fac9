using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace QuaviRio.Utility
{
    public static partial class Utils
    {
        /// <summary>Unit normal of triangle t (counter-clockwise winding); false, with a zero vector, for a
        /// degenerate triangle.</summary>
        public static bool TryCalculateTriangleNormal(IndexTriangle t, IList<Point3D> v, out Vector3D normal)
        {
            normal = Vector3D.Cross(new Vector3D(v[t.V1], v[t.V2]), new Vector3D(v[t.V1], v[t.V3]));
            if (normal.Length < 1e-12)
            {
                normal = new Vector3D(0, 0, 0);
                return false;
            }
            normal.Normalize();
            return true;
        }

        /// <summary>Corners (min, max) of the axis-aligned box around the points.</summary>
        public static (Point3D, Point3D) GetBoundingBox(IEnumerable<Point3D> points)
        {
            Point3D min = null, max = null;
            foreach (var p in points)
            {
                min = ElementWise(Math.Min, min, p);
                max = ElementWise(Math.Max, max, p);
            }
            return (min, max);
        }

        /// <summary>The point (f(a.X, b.X), f(a.Y, b.Y), f(a.Z, b.Z)); a null point counts as absent, so
        /// the result is a copy of the other one (null when both are null).</summary>
        public static Point3D ElementWise(Func<double, double, double> f, Point3D a, Point3D b)
        {
            if (a == null || b == null)
            {
                var p = a ?? b;
                return p == null ? null : new Point3D(p.X, p.Y, p.Z);
            }
            return new Point3D(f(a.X, b.X), f(a.Y, b.Y), f(a.Z, b.Z));
        }

        public static double Dot(this Point3D a, Point3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        /// <summary>The signed unit axis nearest to v (its largest component).</summary>
        public static Vector3D PrincipalAxis(this Vector3D v)
        {
            int i = new[] { Math.Abs(v.X), Math.Abs(v.Y), Math.Abs(v.Z) }.IndexOfMax();
            var a = new double[3];
            a[i] = Math.Sign(v[i]);
            return new Vector3D(a[0], a[1], a[2]);
        }

        /// <summary>The affine map that takes triangle from[0..2] onto triangle to[0..2]: corners go to
        /// corners, and the normal of one to the normal of the other (scaled like the edges when
        /// scaleNormal, else kept unit).</summary>
        public static Transformation MapBetweenTriangles(IList<Point3D> from, IList<Point3D> to, bool scaleNormal)
        {
            double[,] Frame(IList<Point3D> p)
            {
                var e1 = new Vector3D(p[0], p[1]);
                var e2 = new Vector3D(p[0], p[2]);
                var n = Vector3D.Cross(e1, e2);
                double area = n.Length;
                n.Normalize();
                if (scaleNormal) n = n * Math.Sqrt(area);
                return new double[,] { { e1.X, e2.X, n.X }, { e1.Y, e2.Y, n.Y }, { e1.Z, e2.Z, n.Z } };
            }
            var a = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.DenseOfArray(Frame(from));
            var b = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.DenseOfArray(Frame(to));
            var m = b * a.Inverse();
            var r = new double[4, 4];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++) r[i, j] = m[i, j];
                r[i, 3] = to[0][i] - (m[i, 0] * from[0].X + m[i, 1] * from[0].Y + m[i, 2] * from[0].Z);
            }
            r[3, 3] = 1;
            return new Transformation(r);
        }

        /// <summary>Reverses the winding of each triangle in place.</summary>
        public static void FlipTriangles(IndexTriangle[] triangles)
        {
            foreach (var t in triangles)
            {
                int v = t.V2;
                t.V2 = t.V3;
                t.V3 = v;
            }
        }

        /// <summary>True when both arrays hold the same triangles in the same order, each with the same
        /// winding (a triangle may start at another corner).</summary>
        public static bool AreTriangleArraysEquivalent(IndexTriangle[] a, IndexTriangle[] b)
        {
            if (a == null || b == null || a.Length != b.Length) return a == b;
            for (int i = 0; i < a.Length; i++)
            {
                var (x, y) = (a[i], b[i]);
                bool same = (x.V1 == y.V1 && x.V2 == y.V2 && x.V3 == y.V3)
                    || (x.V1 == y.V2 && x.V2 == y.V3 && x.V3 == y.V1)
                    || (x.V1 == y.V3 && x.V2 == y.V1 && x.V3 == y.V2);
                if (!same) return false;
            }
            return true;
        }

        /// <summary>Reads a mesh from a Vorum DAT file. The layout of that format is not known to this program,
        /// so no file is recognised and the result is null (the caller then reports unsupported content); the
        /// caller reaches this only behind the ImportVorumDAT licence feature.</summary>
        public static Mesh LoadMeshFromVorumDatFile(string path) => null;

        /// <summary>Factor that turns a length in unit from into one in unit to (for example INCH to mm is 25.4).</summary>
        public static double GetUnitScaleFactor(Enum from, Enum to) => MillimetresPer(from) / MillimetresPer(to);

        static double MillimetresPer(Enum unit)
        {
            switch (unit.ToString().ToLowerInvariant())
            {
                case "mm": return 1;
                case "cm": return 10;
                case "m":
                case "meter": return 1000;
                case "inch": return 25.4;
                default: throw new ArgumentException("Not a length unit: " + unit);
            }
        }

        /// <summary>The insole type key of a right or left foot.</summary>
        public static string Chirality(bool isRight) => isRight ? "Right" : "Left";
    }

    public static partial class Constants
    {
        /// <summary>Quarter turn about X: Y goes to Z and Z to -Y.</summary>
        public static Transformation SwapTurnYZ => new Rotation(Math.PI / 2, Vector3D.AxisX);
    }

}
