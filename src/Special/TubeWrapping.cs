using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace QuaviRio.Special
{
    /// <summary>
    /// Unrolls a tube-shaped piece (an orthosis around leg and foot) onto a plane and back. The
    /// tube's axis is the quadratic curve from start to end pulled towards the island point, sampled
    /// every step mm. An unwrapped point has X = the angle around the axis (from startAngle, times
    /// angleScale), Y = the distance from the axis and Z = the length along it, all plus offset.
    /// </summary>
    public class TubeWrapping
    {
        readonly Point3D[] centers;
        readonly double[] lengths;
        readonly Vector3D[] tangents, normals, binormals;
        readonly Point3D offset;
        readonly double startAngle, angleScale;
        public readonly double Radius;

        public LinearPath CenterCurve => new LinearPath(centers.Select(c => new Point3D(c.X, c.Y, c.Z)).ToArray());

        public TubeWrapping(Point3D start, Point3D end, Point3D island, Point3D offset, double radius, double step, double startAngle, double angleScale)
        {
            this.offset = offset;
            Radius = radius;
            this.startAngle = startAngle;
            this.angleScale = angleScale;
            double chord = start.DistanceTo(island) + island.DistanceTo(end);
            int n = Math.Max(2, (int)Math.Ceiling(chord / step));
            centers = new Point3D[n + 1];
            for (int i = 0; i <= n; i++)
            {
                double t = (double)i / n, a = (1 - t) * (1 - t), b = 2 * t * (1 - t), c = t * t;
                centers[i] = new Point3D(a * start.X + b * island.X + c * end.X, a * start.Y + b * island.Y + c * end.Y, a * start.Z + b * island.Z + c * end.Z);
            }
            lengths = new double[n + 1];
            tangents = new Vector3D[n];
            normals = new Vector3D[n];
            binormals = new Vector3D[n];
            for (int i = 0; i < n; i++)
            {
                lengths[i + 1] = lengths[i] + centers[i].DistanceTo(centers[i + 1]);
                tangents[i] = new Vector3D(centers[i], centers[i + 1]);
                tangents[i].Normalize();
                // The frame is carried along the axis with as little twist as possible, starting
                // from the X axis, so the angle 0 stays on the same side of the piece.
                var prev = i == 0 ? Vector3D.AxisX : normals[i - 1];
                var nv = prev - (prev * tangents[i]) * tangents[i];
                if (!nv.Normalize())
                    nv = Vector3D.Cross(tangents[i], Vector3D.AxisY);
                normals[i] = nv;
                binormals[i] = Vector3D.Cross(tangents[i], nv);
            }
        }

        /// <summary>
        /// The segment nearest to the point and the point's length along the axis; before the start
        /// and past the end the axis goes on straight.
        /// </summary>
        int Locate(Point3D p, out double s)
        {
            int best = 0;
            double bestDist = double.MaxValue;
            s = 0;
            for (int i = 0; i < tangents.Length; i++)
            {
                double u = new Vector3D(centers[i], p) * tangents[i];
                double segLength = lengths[i + 1] - lengths[i];
                double clamped = Math.Min(Math.Max(u, i == 0 ? double.MinValue : 0), i == tangents.Length - 1 ? double.MaxValue : segLength);
                var q = centers[i] + tangents[i] * clamped;
                double d = q.DistanceTo(p);
                if (d < bestDist)
                {
                    bestDist = d;
                    best = i;
                    s = lengths[i] + clamped;
                }
            }
            return best;
        }

        public Point3D UnwrapVertex(Point3D p)
        {
            int i = Locate(p, out double s);
            var c = centers[i] + tangents[i] * (s - lengths[i]);
            var r = new Vector3D(c, p);
            double angle = Math.Atan2(r * binormals[i], r * normals[i]) - startAngle;
            angle = Math.IEEERemainder(angle, 2 * Math.PI);
            return new Point3D(angle * angleScale + offset.X, r.Length + offset.Y, s + offset.Z);
        }

        public Point3D WrapVertex(Point3D u)
        {
            double s = u.Z - offset.Z;
            int i = 0;
            while (i < tangents.Length - 1 && s > lengths[i + 1])
                i++;
            var c = centers[i] + tangents[i] * (s - lengths[i]);
            double angle = (u.X - offset.X) / angleScale + startAngle;
            double r = u.Y - offset.Y;
            return c + (Math.Cos(angle) * normals[i] + Math.Sin(angle) * binormals[i]) * r;
        }

        public Tuple<Point3D[], IndexTriangle[]> UnwrapMesh(Mesh mesh)
        {
            var (v, t, _) = UnwrapMesh(mesh.Vertices, mesh.Triangles, new double[mesh.Vertices.Length]);
            return Tuple.Create(v, t);
        }

        /// <summary>
        /// Unwraps the vertices; a triangle that crosses the seam (the angle where X jumps by a full
        /// turn) gets copies of its low-side vertices one turn on, so it stays whole. The per-vertex
        /// values are copied along with their vertices.
        /// </summary>
        public (Point3D[], IndexTriangle[], double[]) UnwrapMesh(Point3D[] vertices, IndexTriangle[] triangles, double[] values)
        {
            var vs = vertices.Select(UnwrapVertex).ToList();
            var vals = values.ToList();
            double turn = 2 * Math.PI * Math.Abs(angleScale);
            var copies = new Dictionary<int, int>();
            var tris = new IndexTriangle[triangles.Length];
            for (int k = 0; k < triangles.Length; k++)
            {
                var tri = (IndexTriangle)triangles[k].Clone();
                double max = Math.Max(vs[tri.V1].X, Math.Max(vs[tri.V2].X, vs[tri.V3].X));
                int Fix(int v)
                {
                    if (max - vs[v].X <= turn / 2)
                        return v;
                    if (!copies.TryGetValue(v, out int c))
                    {
                        c = vs.Count;
                        vs.Add(new Point3D(vs[v].X + turn, vs[v].Y, vs[v].Z));
                        vals.Add(vals[v]);
                        copies[v] = c;
                    }
                    return c;
                }
                tri.V1 = Fix(tri.V1);
                tri.V2 = Fix(tri.V2);
                tri.V3 = Fix(tri.V3);
                tris[k] = tri;
            }
            return (vs.ToArray(), tris, vals.ToArray());
        }
    }
}
