/*
 * Builds a convex hull of points projected onto the X-Z plane using a monotone chain. Points are
 * sorted by X, then Z, then Y. A lower chain is built forward and an upper chain backward, with
 * Cross deciding which stacked points to drop. The result runs counterclockwise in that plane,
 * omits collinear boundary points and does not repeat its first vertex.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using devDept.Geometry;

namespace ConvexHullBuilding
{
    internal class ConvexHullBuilder
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Point3D> BuildHull(List<Point3D> points)
        {
            int count = points.Count;
            int hullSize = 0;
            List<Point3D> hull = new List<Point3D>();
            List<Point3D> sorted = (from p in points
                                    orderby p.X, p.Z, p.Y
                                    select p).ToList();
            for (int i = 0; i < count; i++)
            {
                // hull acts as a stack whose live part is the indices below hullSize. Insert
                // leaves popped points beyond that index, and the final RemoveRange discards them.
                while (hullSize >= 2 && this.Cross(hull[hullSize - 2], hull[hullSize - 1], sorted[i]) <= 0.0)
                {
                    hullSize--;
                }

                hull.Insert(hullSize, sorted[i]);
                hullSize++;
            }

            int sortedIndex = count - 2;
            // Starting the floor at hullSize + 1 stops the upper chain from popping points of the
            // finished lower chain.
            int upperChainFloor = hullSize + 1;
            while (sortedIndex >= 0)
            {
                while (hullSize >= upperChainFloor && this.Cross(hull[hullSize - 2], hull[hullSize - 1], sorted[sortedIndex]) <= 0.0)
                {
                    hullSize--;
                }

                hull.Insert(hullSize, sorted[sortedIndex]);
                hullSize++;
                sortedIndex--;
            }

            // The upper pass ends by pushing sorted[0] a second time, so everything from hullSize
            // - 1 onward is cut. One point yields an empty list; two distinct points yield both.
            hull.RemoveRange(hullSize - 1, hull.Count - (hullSize - 1)); 
            return hull;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private double Cross(Point3D o, Point3D a, Point3D b)
        {
            // This is the Z component of (a - o) × (b - o) in the X-Z plane, which is positive for
            // a counterclockwise turn and zero when the points are collinear.
            return (a.X - o.X) * (b.Z - o.Z) - (a.Z - o.Z) * (b.X - o.X);
        }
    }
}
