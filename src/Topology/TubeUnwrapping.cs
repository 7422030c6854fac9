using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace QuaviRio.Topology
{
    /// <summary>
    /// The spine a mesh is unrolled along, in the YZ plane: down the back line from Top to the arc
    /// start, a quarter arc of radius R about Center, then forward along the floor line. RScale is
    /// the unit of the unrolled offset.
    /// </summary>
    public class TubeWrappingInfo
    {
        public Point3D Center;
        public double Top;
        public double R;
        public double RScale = 1;
        public double BackLength => Top - Center.Y;
        public double ArcLength => R * Math.PI / 2;
    }

    /// <summary>
    /// Unrolls points onto a plane and back: the unrolled Z is the length along the spine, the
    /// unrolled Y the offset from it towards the arc centre, X stays.
    /// </summary>
    public static class TubeUnwrapping
    {
        /// <param name="pc">Top of the back line.</param>
        /// <param name="pl">End of the floor line.</param>
        /// <param name="pr">Centre of the arc.</param>
        /// <param name="min">Corner that the arc rounds off.</param>
        /// <param name="l">Radius of the arc.</param>
        public static bool ConstructWrappingInfo(Point3D pc, Point3D pl, Point3D pr, Point3D min, double l, out TubeWrappingInfo info, out CompositeCurve c1)
        {
            info = null;
            c1 = null;
            if (l <= 0 || pc.Y <= pr.Y || pl.Z <= pr.Z)
                return false;
            var wi = new TubeWrappingInfo { Center = new Point3D(pr.X, pr.Y, pr.Z), Top = pc.Y, R = l };
            var a = new Point3D(min.X, pr.Y, pr.Z - l);
            var b = new Point3D(min.X, pr.Y - l, pr.Z);
            var arc = Enumerable.Range(0, 17).Select(i => Rewrap(new Point3D(min.X, 0, wi.BackLength + wi.ArcLength * i / 16), wi)).ToArray();
            c1 = new CompositeCurve(new Line(new Point3D(min.X, pc.Y, a.Z), a), new LinearPath(arc), new Line(b, new Point3D(min.X, b.Y, pl.Z)));
            info = wi;
            return true;
        }

        public static Point3D Unwrap(Point3D p, TubeWrappingInfo wi)
        {
            var c = wi.Center;
            double s, d;
            if (p.Z >= c.Z)
            {
                s = wi.BackLength + wi.ArcLength + (p.Z - c.Z);
                d = p.Y - (c.Y - wi.R);
            }
            else if (p.Y >= c.Y)
            {
                s = wi.Top - p.Y;
                d = p.Z - (c.Z - wi.R);
            }
            else
            {
                double dy = c.Y - p.Y, dz = c.Z - p.Z;
                s = wi.BackLength + wi.R * Math.Atan2(dy, dz);
                d = wi.R - Math.Sqrt(dy * dy + dz * dz);
            }
            return new Point3D(p.X, d / wi.RScale, s);
        }

        public static Point3D Rewrap(Point3D u, TubeWrappingInfo wi)
        {
            var c = wi.Center;
            double s = u.Z, d = u.Y * wi.RScale;
            if (s <= wi.BackLength)
                return new Point3D(u.X, wi.Top - s, c.Z - wi.R + d);
            if (s >= wi.BackLength + wi.ArcLength)
                return new Point3D(u.X, c.Y - wi.R + d, c.Z + s - wi.BackLength - wi.ArcLength);
            double t = (s - wi.BackLength) / wi.R, r = wi.R - d;
            return new Point3D(u.X, c.Y - r * Math.Sin(t), c.Z - r * Math.Cos(t));
        }

        public static IEnumerable<Point3D> UnwrapVertices(IEnumerable<Point3D> vertices, TubeWrappingInfo wi)
        {
            return vertices.Select(p => Unwrap(p, wi));
        }

        public static IEnumerable<Point3D> Rewrap(IEnumerable<Point3D> vertices, TubeWrappingInfo wi)
        {
            return vertices.Select(p => Rewrap(p, wi));
        }

        /// <summary>
        /// The spine has no seam, so every triangle keeps its corners; the one-ring lists and the
        /// up vector of the caller are not needed to split any.
        /// </summary>
        public static (Point3D[] Vertices, IndexTriangle[] Triangles) UnwrapTrianglesAndVertices(IndexTriangle[] triangles, Point3D[] vertices, TubeWrappingInfo wi, List<SortedSet<int>> oneRingVertices, List<SortedSet<int>> oneRingTriangles, Vector3D up)
        {
            return (UnwrapVertices(vertices, wi).ToArray(), triangles);
        }
    }
}
