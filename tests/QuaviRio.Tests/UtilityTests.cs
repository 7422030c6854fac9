/*
 * Exercises the geometry helpers on small hand-built inputs: concave hulls and polygon splits over
 * a square outline, a convex hull taken in the X-Z plane, centroid fanning of a two-triangle quad,
 * and trimming a flat 10-by-10 grid with a square loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConvexHullBuilding;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MeshReindexing;
using PolygonPartitioning;
using QuaviRio.Utility;
using QuaviRio.Utility.HalfEdgeMeshes;
using Xunit;

namespace QuaviRio.Tests
{
    // The mesh and outline helpers of the utility area: hulls, partitioning, re-indexing and trimming.
    public class UtilityTests
    {
        /// <summary>
        /// Corners of a 2-by-2 square centred on the origin, clockwise seen from +Z starting at the
        /// top-left, so points lie on both sides of X = 0.
        /// </summary>
        static List<Point3D> Square() => new List<Point3D>
        {
            new Point3D(-1, 1, 0), new Point3D(1, 1, 0), new Point3D(1, -1, 0), new Point3D(-1, -1, 0),
        };

        [Fact]
        public void ConcaveHullStartsOnTheEdgeAcrossTheYAxisAndUsesEveryPoint()
        {
            Assert.True(ConcaveHull.TryComputeHull(Square(), out var hull, out var remaining));
            // The hull begins with the top edge running from +X to -X, then turns to the
            // lower-left corner.
            Assert.Equal(new Point3D(1, 1, 0), hull[0]);
            Assert.Equal(new Point3D(-1, 1, 0), hull[1]);
            Assert.Equal(new Point3D(-1, -1, 0), hull[2]);
            Assert.Equal(4, hull.Distinct().Count());
            Assert.Empty(remaining);
        }

        [Fact]
        public void OutlineFailsWhenItCannotCloseWithoutCrossingItself()
        {
            // The walk goes round the corners, but its closing edge touches the first edge, so it
            // turns into the inner point and cannot close from there.
            var pts = Square();
            pts.Add(new Point3D(0.2, 0.1, 0));
            pts.Add(new Point3D(0.3, -1, 0));
            Assert.False(ConcaveHull.TryComputeHull(pts, out _, out _));
            Assert.False(PolygonPartitioner.TrySplitPolygon(pts, out _, out _));
        }

        [Fact]
        public void HullsRefuseTooFewOrOneSidedPoints()
        {
            // Only two distinct points, one given twice, so both helpers throw rather than return
            // false.
            var two = new List<Point3D> { new Point3D(-1, 0, 0), new Point3D(1, 0, 0), new Point3D(1, 0, 0) };
            Assert.Throws<ArgumentException>(() => ConcaveHull.TryComputeHull(two, out _, out _));
            Assert.Throws<ArgumentException>(() => PolygonPartitioner.TrySplitPolygon(two, out _, out _));
            // No point left of X = 0: there is no start edge.
            var right = Square().Select(p => new Point3D(p.X + 5, p.Y, 0)).ToList();
            Assert.Throws<InvalidOperationException>(() => PolygonPartitioner.TrySplitPolygon(right, out _, out _));
        }

        [Fact]
        public void ConvexHullInXZDropsInnerAndCollinearPoints()
        {
            // Seen in X-Z the first four points form a 2-by-2 square, with the Y of 5 ignored;
            // (1,0,1) lies inside it and (1,0,0) sits on the edge from (0,0) to (2,0).
            var pts = new List<Point3D>
            {
                new Point3D(0, 5, 0), new Point3D(2, 0, 0), new Point3D(2, 0, 2), new Point3D(0, 0, 2),
                new Point3D(1, 0, 1), new Point3D(1, 0, 0),
            };
            var hull = new ConvexHullBuilder().BuildHull(pts);
            Assert.Equal(new[] { pts[0], pts[1], pts[2], pts[3] }, hull);
        }

        [Fact]
        public void MeshReindexerFansEachTriangleAroundItsCentroidSharingVertices()
        {
            var quad = new Mesh(new[] { new Point3D(0, 0, 0), new Point3D(3, 0, 0), new Point3D(3, 3, 0), new Point3D(0, 3, 0) },
                new[] { new IndexTriangle(0, 1, 2), new IndexTriangle(0, 2, 3) });
            var m = MeshReindexer.ReindexMesh(quad);
            // Four corners plus one centroid per triangle give 6 vertices, and each triangle
            // splits into three around its centroid, giving 6 triangles.
            Assert.Equal(6, m.Vertices.Length);
            Assert.Equal(6, m.Triangles.Length);
            // Centroid of the first triangle: ((0+3+3)/3, (0+0+3)/3, 0) = (2, 1, 0).
            Assert.Equal(new Point3D(2, 1, 0), m.Vertices[3]);
            // The fans keep the winding of the triangle they come from (normal +Z).
            Assert.True(Utils.TryCalculateTriangleNormal(m.Triangles[0], m.Vertices, out var n));
            Assert.Equal(1, n.Z, 9);
        }
    
        // AFOTrim cuts with a closed line, smooths the cut and keeps the part holding the chosen triangle.
        [Fact]
        public void TrimKeepsThePartInsideTheClosedLine()
        {
            var v = new List<Point3D>();
            var t = new List<IndexTriangle>();
            for (int y = 0; y <= 10; y++)
                for (int x = 0; x <= 10; x++) v.Add(new Point3D(x, y, 0));
            for (int y = 0; y < 10; y++)
                for (int x = 0; x < 10; x++)
                {
                    // a is the cell's lower-left vertex, a + 1 its right, a + 11 the one above and
                    // a + 12 the diagonal; 100 cells give 200 triangles.
                    int a = y * 11 + x;
                    t.Add(new IndexTriangle(a, a + 1, a + 12));
                    t.Add(new IndexTriangle(a, a + 12, a + 11));
                }
            var hm = new HalfEdgeMesh(new Mesh(v.ToArray(), t.ToArray()));
            var loop = new[] { new Point3D(3, 3, 0), new Point3D(7, 3, 0), new Point3D(7, 7, 0), new Point3D(3, 7, 0) };
            var (cut, inside, outside, far) = HalfEdgeMesh.SetupForTrim(new PLine(hm, loop));
            Assert.True(far != outside);
            cut.SmoothTrimlines(10, 1);
            var (map, root) = cut.KeepComponentsOfTriangles(new List<int> { inside });
            var m = cut.ToMesh();
            Assert.Equal(-1, map.ToOutput[far]);
            Assert.True(root >= 0);
            // The loop spans 4 by 4 cells, 32 triangles; the upper bound leaves room for triangles
            // the cut and smoothing add.
            Assert.InRange(m.Triangles.Length, 32, 72);
            // X stays within one unit of the loop's span from 3 to 7.
            Assert.All(m.Vertices, p => Assert.InRange(p.X, 2, 8));
        }
    }
}
