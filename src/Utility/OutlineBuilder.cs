/*
 * Turns a mesh's edge vertices into an ordered, closed point loop, then reshapes the start of such
 * a loop. ExtractOutline collects the distinct vertices of the mesh edges and chains them by
 * repeatedly taking the nearest remaining point through FindClosestPoint. It closes the loop with
 * a copy of the first point. AddOffsetPoints takes a closed loop and replaces its start with two
 * points 0.2 units along its neighbouring segments plus their midpoint. GetAngle and OffsetPoint
 * work in the XZ plane and leave Y unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Newtonsoft.Json;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

using System.Runtime.CompilerServices;

namespace QuaviRio.Utility {
    internal class OutlineBuilder {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Point3D> ExtractOutline(Mesh sm) {

            // Fills sm.Edges, which the loop below reads.
            sm.ComputeEdges();
            List<int> Vertexss = new List<int>();
            List<Point3D> contourPointsNotSorted;
            List<Point3D> contourPointsSorted;
            Point3D firstPoint;
            foreach (IndexLine edge in sm.Edges) {
                // Keeps each vertex index once, in first-seen order; Contains is a linear search,
                // so this step grows quadratically with the edge count.
                if (!Vertexss.Contains(edge.V1)) {
                    Vertexss.Add(edge.V1);
                }

                if (!Vertexss.Contains(edge.V2)) {
                    Vertexss.Add(edge.V2);
                }
            }


            contourPointsNotSorted = new List<Point3D>();
            foreach (Int32 item in Vertexss) {
                Point3D pt = (Point3D)((Point2D)sm.Vertices[item]).Clone();
                contourPointsNotSorted.Add(pt);
            }
            contourPointsSorted = new List<Point3D>();
            // A mesh with no edges makes this index throw ArgumentOutOfRangeException.
            firstPoint = (Point3D)((Point2D)contourPointsNotSorted[0]).Clone();
            contourPointsNotSorted.Remove(firstPoint);
            contourPointsSorted.Add(firstPoint);
            // Greedy nearest-neighbour chaining: A(0,0,0), B(5,0,0), C(1,0,0) are ordered A, C, B,
            // and then A is appended again. List.Remove matches the cloned point by Equals.
            while (contourPointsNotSorted.Count > 0) {
                firstPoint = FindClosestPoint(contourPointsNotSorted.ToArray(), firstPoint);
                contourPointsNotSorted.Remove(firstPoint);
                contourPointsSorted.Add(firstPoint);
            }
            contourPointsSorted.Add((Point3D)((Point2D)contourPointsSorted[0]).Clone());
            return contourPointsSorted;
        }

         [MethodImpl(MethodImplOptions.NoInlining)]
        private Point3D FindClosestPoint(Point3D[] pts, Point3D pt) {
            Point3D ptRet = (Point3D)((Point2D)pts[0]).Clone();

            Double dist = pt.DistanceTo(pts[0]);
           
            for (int i = 1; i < pts.Length; i++) {
                Double distNXT = pt.DistanceTo(pts[i]);
                // The strict comparison keeps the earliest point when distances tie.
                if (distNXT < dist) {
                    ptRet = (Point3D)((Point2D)pts[i]).Clone();
                    dist = distNXT;
                }
            }
            return ptRet;
        }

         [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Point3D> AddOffsetPoints(List<Point3D> points,ViewportLayout vp) {
            try {
                // Drops the closing duplicate that ExtractOutline appends; the list is changed in
                // place and the same instance is returned.
                points.RemoveAt(points.Count - 1);
                Point3D pt0 = points[0];
                Point3D ptNXT = points[1];
                Point3D ptTemp3 = points[points.Count - 1];
                Line lnA = new Line(pt0, ptTemp3);
                Line lnB = new Line(pt0, ptNXT);

                Point3D ptTemp2 = new Point3D();
                Point3D ptTemp2NXT = new Point3D();


                Double attA = GetAngle(pt0, ptTemp3);
                // Worked example: pt0 (0,0,0), next (1,0,0) and last (0,0,1) give ptTemp2 of about
                // (0,0,0.2) toward last and ptTemp2NXT (0.2,0,0) toward next. Their midpoint
                // (0.1,0,0.1) becomes both the new first point and the new last point.
                ptTemp2 = OffsetPoint(pt0, 0.2, attA);

                attA = GetAngle(pt0, ptNXT);
                ptTemp2NXT = OffsetPoint(pt0, 0.2, attA);

                points.Insert(1, ptTemp2NXT);

                points.Add(ptTemp2);

                Point3D tgtPT = (ptTemp2 + ptTemp2NXT) / 2;
                points.Add(tgtPT);
                // The loop now reads midpoint, offset toward next, original points 1 to n, offset
                // toward last, midpoint, so pt0 itself is gone.
                points[0] = (Point3D)((Point2D)tgtPT).Clone();
            }
            catch (Exception ex) {
                // Fewer than two points make the indexing fail; the error is logged and the partly
                // modified list is returned.
                ErrorLogger.WriteError("sv.LnIntersectionsCollection_CollectionChanged ", ex);
            }
            return points;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Double GetAngle(Point3D pt0, Point3D pt1) {
            //https://www.omnicalculator.com/math/angle-between-two-points
            Double radian = 0;
            try {
                // use the "two-point arctan" method to get the angle of deviation from east.
                Double deltaY = pt1.Z - pt0.Z;
                Double deltaX = pt1.X - pt0.X;
                radian = Math.Atan2(deltaY, deltaX);
                return radian;
            }
            catch (Exception ex) {
                ErrorLogger.WriteError("sv.GetAngle ", ex);
            }
            return radian;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3D OffsetPoint(Point3D objStartPoint, Double radius, Double radians) {
            Point3D objEndPoint = new Point3D();
            try {
                //new angle x and y
                Double newPointX = radius * Math.Cos(radians);
                Double newPointY = radius * Math.Sin(radians);
                objEndPoint.X = objStartPoint.X + newPointX;
                // Y is copied unchanged and the offset goes into X and Z to match GetAngle, so
                // OffsetPoint(p, r, GetAngle(p, q)) moves r units from p toward q's XZ projection.
                objEndPoint.Y = objStartPoint.Y;
                objEndPoint.Z = objStartPoint.Z + newPointY;
            }
            catch (Exception ex) {
                ErrorLogger.WriteError("JCSCoordinateGrabber.getNewPoint ", ex);
            }
            return objEndPoint;
        }
    }
}
