using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using devDept.Geometry;

namespace ConvexHullBuilding
{
    internal class ConvexHullBuilder
    {
        /// <summary>
        /// Monotone chain hull in the X–Z plane; Y only breaks sort ties. Returns the lower then
        /// upper chain without repeating the first point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Point3D> BuildHull(List<Point3D> points)
        {
            int count = points.Count;
            int num = 0;
            List<Point3D> list = new List<Point3D>();
            List<Point3D> list2 = (from a in points
                                   orderby a.X, a.Z, a.Y
                                   select a).ToList();
            for (int i = 0; i < count; i++)
            {
                // Pops while the last turn is clockwise or collinear, so collinear points are
                // dropped.
                while (num >= 2 && this.Cross(list[num - 2], list[num - 1], list2[i]) <= 0.0)
                {
                    num--;
                }

                list.Insert(num, list2[i]);
                num++;
            }

            int num2 = count - 2;
            // The upper chain may not pop into the finished lower chain.
            int num3 = num + 1;
            while (num2 >= 0)
            {
                while (num >= num3 && this.Cross(list[num - 2], list[num - 1], list2[num2]) <= 0.0)
                {
                    num--;
                }

                list.Insert(num, list2[num2]);
                num++;
                num2--;
            }

            // Drops the final point, which repeats the starting point.
            list.RemoveRange(num - 1, list.Count - (num - 1)); 
            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private double Cross(Point3D o, Point3D a, Point3D b)
        {
            // Z component of (a−o)×(b−o) in X–Z; positive means counter-clockwise in X–Z.
            return (a.X - o.X) * (b.Z - o.Z) - (a.Z - o.Z) * (b.X - o.X);
        }
    }
}
