/*
 * Computes a concave hull of points in the XY plane by a nearest-neighbour walk, and ignores Z.
 * TryComputeHull removes duplicates and picks a start edge from one point on each side of X = 0.
 * It then calls TryBuildHull, which steps from point to point and takes, among the nearest
 * remaining points, the first in SortByAngle order whose new edge crosses no earlier hull edge.
 * The walk ends when it reaches the first point again. The hull is accepted only if
 * IsPointInPolygon finds every leftover point inside it.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaviRio.Utility
{
    internal class ConcaveHull
    {
        public static bool TryComputeHull(IList<Point3D> points, out List<Point3D> hull, out List<Point3D> remaining, int k = 3)
        {

            // Duplicates must go here: the count check is meant for distinct points, and the
            // dictionaries in NearestPoints and SortByAngle would throw on a repeated key.
            List<Point3D> candidates = points.Distinct().ToList();
            if (candidates.Count < 3)
            {
                throw new ArgumentException("There are too few points to triangulate, at least 3 distinct points required", "points");
            }

            // Among points with X < 0, this keeps the highest score Y - 0.1X, so a tie in Y goes
            // to the point further left: (-1, 5) scores 5.1 and (-3, 5) scores 5.3. First throws
            // when no point has X < 0, and the next line likewise needs one with X > 0, so the
            // input must straddle the Y axis.
            Point3D leftPoint = candidates.Aggregate(candidates.First(p => p.X < 0.0), (best, p) => (p.Y - 0.1 * p.X > best.Y - 0.1 * best.X && p.X < 0.0) ? p : best);
            Point3D rightPoint = candidates.Aggregate(candidates.First(p => p.X > 0.0), (best, p) => (p.Y + 0.1 * p.X > best.Y + 0.1 * best.X && p.X > 0.0) ? p : best);
            if (leftPoint == rightPoint)
            {
                throw new InvalidOperationException();
            }

            if (leftPoint.X > rightPoint.X)
            {
                throw new InvalidOperationException();
            }

            candidates.Remove(leftPoint);
            candidates.Remove(rightPoint);

            // The hull starts at rightPoint and the walk continues from leftPoint, with rightPoint
            // serving as the previous point for the first angle sort.
            List<Point3D> startEdge = new List<Point3D> { rightPoint, leftPoint };
            hull = null;
            remaining = null;
            // The caller's k is replaced: the search starts with every remaining candidate as a
            // possible neighbour.
            k = candidates.Count;

            bool result = false;
            for (; k <= candidates.Count; k = k + 1)
            {
              result = TryBuildHull(candidates, startEdge, k, out hull, out remaining);
              if (result)
              {
                  break;
              }

            }

            return result;
        }

        private static bool TryBuildHull(List<Point3D> points, List<Point3D> startEdge, int k, out List<Point3D> hull, out List<Point3D> remaining)
        {
            // At least 3 neighbours are requested, but never more than the number of points still
            // available.
            int neighbourCount = Math.Max(k, 3);
            remaining = points.ccList();
            neighbourCount = Math.Min(neighbourCount, remaining.Count);
            hull = new List<Point3D>();
            Point3D firstPoint = startEdge[0];
            hull.AddRange(startEdge);
            Point3D current = startEdge.Last();
            Point3D previous = startEdge[startEdge.Count - 2];
            // Step counts the points in the hull. It starts at 2 for the start edge, and the walk
            // runs until current is the first point again.
            for (int step = 2; current != firstPoint || step == 2;)
            {
                if (remaining.Count <= 0)
                {
                    break;
                }

                int hullCount = hull.Count;
                // Once the hull holds five points, the first point is put back among the
                // candidates so that the walk can close onto it.
                if (step == 5)
                {
                    remaining.Add(firstPoint.cc());
                }

                List<Point3D> candidates = SortByAngle(NearestPoints(remaining, current, neighbourCount), current, previous);
                bool intersects = true;
                int index = 0;
                while (intersects && index < candidates.Count)
                {
                    // For the closing edge, lastIndex 1 leaves out hull edge 0–1, which touches
                    // the first point. The loop also starts one edge back, so the edge ending at
                    // current is never tested. With hullCount 6 this tests edges 3–4, 2–3 and 1–2.
                    int lastIndex = ((candidates[index] == firstPoint) ? 1 : 0);
                    intersects = false;
                    for (int j = hullCount - 2; !intersects && j - 1 >= lastIndex; j = j - 1)
                    {
                        intersects = SegmentsIntersect(current, candidates[index], hull[j - 1], hull[j]);
                    }

                    if (intersects)
                    {
                        index = index + 1;
                    }
                }

                // Every candidate crossed the hull, so this attempt fails. The out parameters keep
                // the partial hull.
                if (intersects)
                {
                    return false;
                }

                current = candidates[index];
                hull.Add(current);
                // Previous becomes the point just left, so the next angle sort turns from the new
                // edge.
                previous = hull[hull.Count - 2];
                remaining.Remove(current);

                step = step + 1;
            }

            bool allInside = true;
            // The scan stops at the first leftover point found outside the hull.
            int pointIndex = remaining.Count - 1;
            while (allInside && pointIndex >= 0)
            {
                allInside = IsPointInPolygon(hull, remaining[pointIndex]);
                pointIndex = pointIndex - 1;
            }

            if (!allInside)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Measures each point's distance to origin and returns the count closest, nearest first.
        /// </summary>
        private static List<Point3D> NearestPoints(List<Point3D> points, Point3D origin, int count)
        {
            int takeCount = Math.Min(count, points.Count);
            Dictionary<Point3D, double> dictionary = new Dictionary<Point3D, double>();
            foreach (Point3D point in points)
            {
                dictionary.Add(point, origin.DistanceTo(point));
            }

            return (from b in dictionary
                    orderby b.Value
                    select b.Key).Take(takeCount).ToList();
        }

        /// <summary>
        /// Orders points by clockwise turn from the direction back to previous, largest turn
        /// first; angles are shifted into (-2π, 0].
        /// </summary>
        private static List<Point3D> SortByAngle(List<Point3D> points, Point3D origin, Point3D previous)
        {
            double referenceAngle = Angle(origin, previous);
            Dictionary<Point3D, double> dictionary = new Dictionary<Point3D, double>();
            foreach (Point3D point in points)
            {
                // C# % keeps the sign of the dividend, so a positive difference is shifted down by
                // 2π. With previous straight above (π/2), a point to the right gives -π/2 and a
                // point to the left gives π/2 - 2π = -3π/2, so the left point sorts first. A point
                // in the same direction as previous gives 0 and sorts last.
                double angle = (Angle(origin, point) - referenceAngle) % (2 * Math.PI);
                if (angle > 0.0)
                {
                    angle -= 2 * Math.PI;
                }

                dictionary.Add(point, angle);
            }

            return (from b in dictionary
                    orderby b.Value
                    select b.Key).ToList();
        }

        private static double Angle(Point3D from, Point3D to)
        {
            // Atan2 gives the angle from +X in (-π, π].
            return Math.Atan2(to.Y - from.Y, to.X - from.X);
        }

        private static bool SegmentsIntersect(Point3D start1, Point3D end1, Point3D start2, Point3D end2)
        {
            Segment2D first = new Segment2D(start1.X, start1.Y, end1.X, end1.Y);
            Segment2D second = new Segment2D(start2.X, start2.Y, end2.X, end2.Y);
            bool intersects = Segment2D.Intersection(first, second, out var pointOfIntersection);
            // Throws if the intersection flag and the returned point disagree.
            if ((pointOfIntersection != null) ^ intersects)
            {
                throw new InvalidOperationException();
            }

            return intersects;
        }

        /// <summary>
        /// Casts a ray toward +X and counts the edges it crosses between consecutive vertices. The
        /// polygon must repeat its first vertex at the end, as a closed hull does.
        /// </summary>
        private static bool IsPointInPolygon(List<Point3D> polygon, Point3D point)
        {
            bool result = false;
            int crossings = 0;
            int count = polygon.Count;
            int i = 1;
            while (i < count)
            {
                Point3D p1 = polygon[i - 1];
                Point3D p2 = polygon[i];
                // A point strictly inside a horizontal edge counts as inside. Setting i to count
                // ends the loop.
                if (p1.Y == p2.Y && p1.Y == point.Y && point.X > Math.Min(p1.X, p2.X) && point.X < Math.Max(p1.X, p2.X))
                {
                    result = true;
                    i = count;
                }

                if (point.Y > Math.Min(p1.Y, p2.Y) && point.Y <= Math.Max(p1.Y, p2.Y) && point.X <= Math.Max(p1.X, p2.X) && p1.Y != p2.Y)
                {
                    // This is the X of the edge at the point's height: for edge (0,0)–(2,4) and
                    // point (0.5, 2) it gives 1, and since 0.5 ≤ 1 the edge counts as crossed.
                    double xIntersection = (point.Y - p1.Y) * (p2.X - p1.X) / (p2.Y - p1.Y) + p1.X;
                    if (xIntersection == point.X)
                    {
                        result = true;
                        i = count;
                    }

                    if (p1.X == p2.X || point.X <= xIntersection)
                    {
                        crossings++;
                    }
                }

                i = i + 1;
            }

            // An odd number of crossings means the point is inside.
            if (crossings % 2 != 0 && !result)
            {
                result = true;
            }

            return result;
        }
    }
}
