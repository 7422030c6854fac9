using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using QuaviRio.Utility;
using devDept.Geometry;

namespace PolygonPartitioning
{
    internal class PolygonPartitioner
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TrySplitPolygon(IList<Point3D> points, out List<Point3D> hull, out List<Point3D> inHull, int kMax = 3)
        {

            // Duplicates are dropped first so equal points cannot be both anchors and candidates.
            var list = points.Distinct().ToList();
            if (list.Count < 3)
            {
                throw new ArgumentException("A 2D hull must have at least 3 points.", "points");
            }

            // Left anchor: among points with negative X, the one maximising Y - 0.1·X. First()
            // throws if no point has X < 0.
            Point3D point3D = list.Aggregate(list.First(delegate (Point3D a)
            {
                return a.X < 0.0;
            }), delegate (Point3D a, Point3D b)
            {
                if (b.Y - 0.1 * b.X > a.Y - 0.1 * a.X && b.X < 0.0)
                {
                    return b;
                }

                return a;
            });
            // Right anchor mirrors the left one over positive X using Y + 0.1·X; First() throws if
            // no point has X > 0.
            Point3D point3D2 = list.Aggregate(list.First(delegate (Point3D a)
            {
                return a.X > 0.0;
            }), delegate (Point3D a, Point3D b)
            {
                if (b.Y + 0.1 * b.X > a.Y + 0.1 * a.X && b.X > 0.0)
                {
                    return b;
                }

                return a;
            });
            if (point3D == point3D2)
            {
                throw new InvalidOperationException();
            }

            if (point3D.X > point3D2.X)
            {
                throw new InvalidOperationException();
            }

            // The anchors seed the hull as [right, left], so tracing starts at the left anchor and
            // must return to the right one.
            list.Remove(point3D);
            list.Remove(point3D2);
            List<Point3D> list2 = new List<Point3D>
            {
                point3D2,
                point3D
            };
            hull = null;
            inHull = null;
            // kMax is overwritten here, so the loop runs once with k equal to the remaining point
            // count whatever the caller passed.
            kMax = list.Count;
            bool hasHull = false;
            for (; kMax <= list.Count; kMax++)
            {
                hasHull = PolygonPartitioner.TryBuildHull(list, list2, kMax, out hull, out inHull);
                if (hasHull)
                {
                    break;
                }
            }

            return hasHull;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool TryBuildHull(List<Point3D> resultOfInHull, List<Point3D> resultOfHull, int k, out List<Point3D> hull, out List<Point3D> inHull)
        {
            // k is clamped to at least 3 and at most the number of candidates.
            int num = Math.Max(k, 3);
            // Works on a copy so a failed attempt leaves the caller's candidate list untouched.
            inHull = resultOfInHull.ccItems<Point3D>();
            num = Math.Min(num, inHull.Count);
            hull = new List<Point3D>();
            Point3D point3D = resultOfHull[0];
            hull.AddRange(resultOfHull);
            Point3D point3D2 = resultOfHull.Last<Point3D>();
            Point3D point3D3 = resultOfHull[resultOfHull.Count - 2];

            // num2 counts steps; at 2 the closing test is skipped so the walk can leave the start
            // point.
            int num2 = 2;
            while ((point3D2 != point3D || num2 == 2) && inHull.Count > 0)
            {
                int count = hull.Count;
                // After three added points the start point is put back as a candidate so the
                // outline can close onto it.
                if (num2 == 5)
                {
                    inHull.Add(point3D.cc());
                }

                List<Point3D> list = PolygonPartitioner.SortByAngle(PolygonPartitioner.GetNearestNeighbours(inHull, point3D2, num), point3D2, point3D3);
                bool has_intersection = true;
                int num3 = 0;
                while (has_intersection && num3 < list.Count)
                {
                    // When the candidate is the start point, the first hull edge is skipped since
                    // the closing edge shares that vertex.
                    int num4 = ((list[num3] == point3D) ? 1 : 0);
                    has_intersection = false;

                    int num5 = count - 2;


                    // Tests the candidate edge against existing hull edges, newest first, stopping
                    // at the first crossing.
                    while (!has_intersection && num5 - 1 >= num4)
                    {
                        has_intersection = PolygonPartitioner.SegmentsIntersect(point3D2, list[num3], hull[num5 - 1], hull[num5]);

                        --num5;
                    }

                    if (has_intersection)
                    {
                        num3++;
                    }
                }

                // Every neighbour would cross the outline, so this k fails.
                if (has_intersection)
                {
                    return false;
                }

                point3D2 = list[num3];
                hull.Add(point3D2);
                point3D3 = hull[hull.Count - 2];
                inHull.Remove(point3D2);
                num2++;
            }

            bool flag3 = true;
            // Any leftover point outside the traced outline makes the attempt fail.
            for (int i = inHull.Count - 1; flag3 && i >= 0; i--)
            {
                flag3 = PolygonPartitioner.IsPointInPolygon(hull, inHull[i]);
            }

            if (!flag3)
            {
                return false;
            }

            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Point3D> GetNearestNeighbours(List<Point3D> inHull, Point3D currentPoint, int k)
        {
            int count = Math.Min(k, inHull.Count);
            var dictOfDistans = new Dictionary<Point3D, double>();

            foreach (var p3D in inHull)
            {
                dictOfDistans.Add(p3D, currentPoint.DistanceTo(p3D));
            }

            return dictOfDistans.OrderBy(a => a.Value).Select(a => a.Key).Take(count).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Point3D> SortByAngle(List<Point3D> KNN, Point3D currentPoint, Point3D prevPoint)
        {
            double num = PolygonPartitioner.GetAngle(currentPoint, prevPoint);
            var dictOfAngle = new Dictionary<Point3D, double>();

            foreach (var p3D in KNN)
            {
                var key = PolygonPartitioner.GetAngle(currentPoint, p3D);
                // Angle relative to the previous edge, shifted into (-2π, 0], so ascending order
                // puts the sharpest turn first.
                var newValue = (key - num) % (2 * Math.PI);
                if (newValue > 0.0)
                {
                    newValue -= 2 * Math.PI;
                }

                dictOfAngle.Add(p3D, newValue);
            }
            return dictOfAngle.OrderBy(a => a.Value).Select(a => a.Key).ToList();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double GetAngle(Point3D A, Point3D B)
        {
            return Math.Atan2(B.Y - A.Y, B.X - A.X);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool SegmentsIntersect(Point3D p1, Point3D p2, Point3D p3, Point3D p4)
        {
            var segment2D = new Segment2D(p1.X, p1.Y, p2.X, p2.Y);
            var segment2D2 = new Segment2D(p3.X, p3.Y, p4.X, p4.Y);
            bool result;
            Point2D a;

            result = Segment2D.Intersection(segment2D, segment2D2, out a);

            // Treats a mismatch between the reported result and the returned point as an
            // inconsistent library result.
            if ((a != null) ^  result)
            {
                throw new InvalidOperationException();

            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsPointInPolygon(List<Point3D> polygon, Point3D p)
        {
            int num = polygon.Count;
            bool flag = false;
            int num2 = 0;
            // Ray cast to the right over consecutive edges; the closing edge from last back to
            // first is not tested.
            for (int i = 1; i < num; i++)
            {
                Point3D point3D = polygon[i - 1];
                Point3D point3D2 = polygon[i];
                // A point strictly inside a horizontal edge counts as inside.
                if (point3D.Y == point3D2.Y && point3D.Y == p.Y && p.X > Math.Min(point3D.X, point3D2.X) && p.X < Math.Max(point3D.X, point3D2.X))
                {
                    flag = true;
                    i = num; // End loop
                }
                else
                {
                    // The half-open Y range (min, max] stops a ray through a shared vertex from
                    // being counted twice.
                    bool flag2 = p.Y > Math.Min(point3D.Y, point3D2.Y) && p.Y <= Math.Max(point3D.Y, point3D2.Y) && p.X <= Math.Max(point3D.X, point3D2.X) && point3D.Y != point3D2.Y;
                    if (flag2)
                    {
                        // X where the edge crosses the point's height; e.g. edge (0,0)-(2,2) at
                        // Y=1 gives X=1.
                        double num3 = (p.Y - point3D.Y) * (point3D2.X - point3D.X) / (point3D2.Y - point3D.Y) + point3D.X;
                        if (num3 == p.X)
                        {
                            flag = true;
                            i = num;
                        }

                        if (point3D.X == point3D2.X || p.X <= num3)
                        {
                            num2++;
                        }
                    }
                }
            }

            // An odd number of crossings means inside.
            bool flag3 = num2 % 2 != 0;
            if (flag3 && !flag)
            {
                flag = true;
            }

            return flag;
        }
    }
}
