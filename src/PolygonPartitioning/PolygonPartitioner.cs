/*
 * Traces a possibly concave outline of points in the X-Y plane with a nearest-neighbour walk.
 * TrySplitPolygon picks one anchor with negative X and one with positive X as the first edge and
 * passes the remaining points to TryBuildHull. Each step moves to a near candidate ordered by turn
 * angle, skipping moves whose new edge crosses earlier edges. The walk ends back at the start, and
 * the leftover points must lie inside the outline.
 */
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

            // GetNearestNeighbours and SortByAngle key dictionaries by point, so Add would throw
            // on a repeated point.
            var candidates = points.Distinct().ToList();
            if (candidates.Count < 3)
            {
                throw new ArgumentException("A 2D hull must have at least 3 points.", "points");
            }

            // The fold is seeded with the first negative-X point (First throws if there is none)
            // and keeps the negative-X point maximising Y - 0.1·X. For example, (-2,1) scores 1.2
            // and beats (-1,1), which scores 1.1.
            Point3D leftAnchor = candidates.Aggregate(candidates.First(delegate (Point3D p)
            {
                return p.X < 0.0;
            }), delegate (Point3D best, Point3D p)
            {
                if (p.Y - 0.1 * p.X > best.Y - 0.1 * best.X && p.X < 0.0)
                {
                    return p;
                }

                return best;
            });
            // This mirrors the left choice over positive X, maximising Y + 0.1·X.
            Point3D rightAnchor = candidates.Aggregate(candidates.First(delegate (Point3D p)
            {
                return p.X > 0.0;
            }), delegate (Point3D best, Point3D p)
            {
                if (p.Y + 0.1 * p.X > best.Y + 0.1 * best.X && p.X > 0.0)
                {
                    return p;
                }

                return best;
            });
            if (leftAnchor == rightAnchor)
            {
                throw new InvalidOperationException();
            }

            if (leftAnchor.X > rightAnchor.X)
            {
                throw new InvalidOperationException();
            }

            candidates.Remove(leftAnchor);
            candidates.Remove(rightAnchor);
            // The walk has already stepped from rightAnchor to leftAnchor, so it must close at
            // rightAnchor.
            List<Point3D> startEdge = new List<Point3D>
            {
                rightAnchor,
                leftAnchor
            };
            hull = null;
            inHull = null;
            // Starting kMax at the remaining candidate count makes the loop call TryBuildHull
            // once, with k equal to that count.
            kMax = candidates.Count;
            bool hasHull = false;
            for (; kMax <= candidates.Count; kMax++)
            {
                hasHull = PolygonPartitioner.TryBuildHull(candidates, startEdge, kMax, out hull, out inHull);
                if (hasHull)
                {
                    break;
                }
            }

            return hasHull;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool TryBuildHull(List<Point3D> candidates, List<Point3D> startEdge, int k, out List<Point3D> hull, out List<Point3D> inHull)
        {
            // At least three neighbours are considered, but no more than inHull holds here; for
            // example, k=2 with 10 points gives 3.
            int neighbourCount = Math.Max(k, 3);
            inHull = candidates.ccItems<Point3D>();
            neighbourCount = Math.Min(neighbourCount, inHull.Count);
            hull = new List<Point3D>();
            Point3D startPoint = startEdge[0];
            hull.AddRange(startEdge);
            Point3D current = startEdge.Last<Point3D>();
            Point3D previous = startEdge[startEdge.Count - 2];

            // step counts steps; at 2 the closing test is skipped so the walk can leave the start
            // point.
            int step = 2;
            while ((current != startPoint || step == 2) && inHull.Count > 0)
            {
                int hullCount = hull.Count;
                // The start point was removed from the candidates, so the first moves cannot close
                // the walk. At the fifth step, startPoint.cc() joins inHull as a candidate.
                if (step == 5)
                {
                    inHull.Add(startPoint.cc());
                }

                List<Point3D> neighbours = PolygonPartitioner.SortByAngle(PolygonPartitioner.GetNearestNeighbours(inHull, current, neighbourCount), current, previous);
                bool hasIntersection = true;
                int candidateIndex = 0;
                while (hasIntersection && candidateIndex < neighbours.Count)
                {
                    // For the start point as candidate, edge hull[0]-hull[1], which meets it
                    // there, is skipped.
                    int firstEdgeIndex = ((neighbours[candidateIndex] == startPoint) ? 1 : 0);
                    hasIntersection = false;

                    // Edges (hull[e-1], hull[e]) are tested from e = hullCount-2 down to
                    // firstEdgeIndex+1, skipping the newest edge, which ends at current. For
                    // example, hullCount 5 checks edges 2-3, 1-2 and 0-1.
                    int edgeIndex = hullCount - 2;


                    while (!hasIntersection && edgeIndex - 1 >= firstEdgeIndex)
                    {
                        hasIntersection = PolygonPartitioner.SegmentsIntersect(current, neighbours[candidateIndex], hull[edgeIndex - 1], hull[edgeIndex]);

                        --edgeIndex;
                    }

                    if (hasIntersection)
                    {
                        candidateIndex++;
                    }
                }

                // Every neighbour's edge crosses the outline, so this attempt fails.
                if (hasIntersection)
                {
                    return false;
                }

                current = neighbours[candidateIndex];
                hull.Add(current);
                // The point just left becomes previous, so the next sort measures turns from the
                // new edge.
                previous = hull[hull.Count - 2];
                inHull.Remove(current);
                step++;
            }

            bool allInside = true;
            // This check runs only when inHull is non-empty, which means the walk closed on the
            // start point. It stops at the first leftover point that lies outside.
            for (int i = inHull.Count - 1; allInside && i >= 0; i--)
            {
                allInside = PolygonPartitioner.IsPointInPolygon(hull, inHull[i]);
            }

            if (!allInside)
            {
                return false;
            }

            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Point3D> GetNearestNeighbours(List<Point3D> candidates, Point3D currentPoint, int k)
        {
            // At most k points are returned, nearest first by DistanceTo.
            int count = Math.Min(k, candidates.Count);
            var distanceByPoint = new Dictionary<Point3D, double>();

            foreach (var point in candidates)
            {
                distanceByPoint.Add(point, currentPoint.DistanceTo(point));
            }

            return distanceByPoint.OrderBy(entry => entry.Value).Select(entry => entry.Key).Take(count).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<Point3D> SortByAngle(List<Point3D> nearestNeighbours, Point3D currentPoint, Point3D prevPoint)
        {
            double previousAngle = PolygonPartitioner.GetAngle(currentPoint, prevPoint);
            var angleByPoint = new Dictionary<Point3D, double>();

            foreach (var point in nearestNeighbours)
            {
                var angle = PolygonPartitioner.GetAngle(currentPoint, point);
                // C# % keeps the sign of its dividend, giving (-2π, 2π); shifting positive values
                // maps everything into (-2π, 0], so a smaller counterclockwise turn from the
                // previous direction sorts first. With previous due east, north gets -3π/2 and
                // south -π/2, so north leads; a point in the same direction as previous gets 0 and
                // sorts last.
                var relativeAngle = (angle - previousAngle) % (2 * Math.PI);
                if (relativeAngle > 0.0)
                {
                    relativeAngle -= 2 * Math.PI;
                }

                angleByPoint.Add(point, relativeAngle);
            }
            return angleByPoint.OrderBy(entry => entry.Value).Select(entry => entry.Key).ToList();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double GetAngle(Point3D origin, Point3D target)
        {
            // Math.Atan2 gives the direction in the X-Y plane, from -π to π, ignoring Z.
            return Math.Atan2(target.Y - origin.Y, target.X - origin.X);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool SegmentsIntersect(Point3D p1, Point3D p2, Point3D p3, Point3D p4)
        {
            var first = new Segment2D(p1.X, p1.Y, p2.X, p2.Y);
            var second = new Segment2D(p3.X, p3.Y, p4.X, p4.Y);
            bool result;
            Point2D intersection;

            // The guard throws when the boolean result and the presence of an intersection point
            // disagree.
            result = Segment2D.Intersection(first, second, out intersection);

            if ((intersection != null) ^  result)
            {
                throw new InvalidOperationException();

            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsPointInPolygon(List<Point3D> polygon, Point3D p)
        {
            // This is a ray cast toward +X over edges between consecutive entries, so the list
            // must repeat its first vertex at the end, as a closed walk does. Boundary points
            // count as inside.
            int vertexCount = polygon.Count;
            bool inside = false;
            int crossings = 0;
            for (int i = 1; i < vertexCount; i++)
            {
                Point3D edgeStart = polygon[i - 1];
                Point3D edgeEnd = polygon[i];
                if (edgeStart.Y == edgeEnd.Y && edgeStart.Y == p.Y && p.X > Math.Min(edgeStart.X, edgeEnd.X) && p.X < Math.Max(edgeStart.X, edgeEnd.X))
                {
                    inside = true;
                    i = vertexCount; // End loop
                }
                else
                {
                    // The half-open Y range (min, max] counts a vertex shared by two edges once;
                    // horizontal edges are excluded.
                    bool spansPointHeight = p.Y > Math.Min(edgeStart.Y, edgeEnd.Y) && p.Y <= Math.Max(edgeStart.Y, edgeEnd.Y) && p.X <= Math.Max(edgeStart.X, edgeEnd.X) && edgeStart.Y != edgeEnd.Y;
                    if (spansPointHeight)
                    {
                        // This is the X at which the edge meets the horizontal line through p.
                        double crossingX = (p.Y - edgeStart.Y) * (edgeEnd.X - edgeStart.X) / (edgeEnd.Y - edgeStart.Y) + edgeStart.X;
                        if (crossingX == p.X)
                        {
                            inside = true;
                            i = vertexCount;
                        }

                        if (edgeStart.X == edgeEnd.X || p.X <= crossingX)
                        {
                            crossings++;
                        }
                    }
                }
            }

            // For example, with the square (0,0),(2,0),(2,2),(0,2),(0,0) and p=(1,1), only edge
            // (2,0)-(2,2) qualifies, with crossingX 2. That gives one crossing, so p is inside.
            if (crossings % 2 != 0 && !inside)
            {
                inside = true;
            }

            return inside;
        }
    }
}
