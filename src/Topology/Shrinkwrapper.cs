/*
 * Fits the vertices of a source mesh onto a target triangle mesh. Target triangles are bucketed
 * into a 2D grid over two world axes (Partitioning in XZ mode). Each triangle also gets a
 * world-to-local matrix whose local X and Y are edge weights and whose local Z is the signed
 * distance from its plane; both the grid and the matrices are built before any lookup.
 * PerformShrinkwrap walks each source vertex's normal line cell by cell through the grid and takes
 * the first cell holding a hit, while GetHeightMapY and ShrinkwrapInY drop points straight along Y
 * onto the lowest covering triangle. Project3D instead tests a ray against every triangle, and a
 * static helper culls triangles covered by others from below.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

using QuaviRio.Data;
using QuaviRio.Utility;

using System.Drawing;

using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using Point3D = devDept.Geometry.Point3D;
using Point2D = devDept.Geometry.Point2D;
using U = QuaviRio.Utility.Utils;
using static QuaviRio.Utility.Utils;

using TriangleIndices = devDept.Geometry.IndexTriangle;

using LineIndices = devDept.Geometry.IndexLine;

namespace QuaviRio.Topology
{
    /// <summary>
    /// xforms and cellGrid stay null until PerformShrinkwrap, GetHeightMapY or ShrinkwrapInY builds
    /// them. Only the first constructor assigns sourceMesh and fittedMesh, which PerformShrinkwrap
    /// reads and writes.
    /// </summary>
    public class Shrinkwrapper
    {
        /// <summary>
        /// Within this class it is applied only to the debug entities drawn for failed projections
        /// in ShrinkwrapVertex; null leaves them where they are.
        /// </summary>
        public Transformation xform;


#pragma warning disable 169, 414

        ViewportLayout vp;
        
        // Target mesh data
        TriangleIndices[] tris;
        Point3D[] vertices;
        /// <summary>
        /// One world-to-local matrix per target triangle, index-aligned with tris. An entry stays
        /// null for a triangle with a zero normal or a frame that cannot be inverted, and every
        /// reader here skips those entries.
        /// </summary>
        Transformation[] xforms;

        Mesh targetMesh;

        // Source mesh data
        public Point3D[] SourceVertices;

        // Fitted mesh data
        Mesh sourceMesh;
        Mesh fittedMesh;

        // Derived source mesh topology
        public TopologyData sourceTopology;

        // Calculation constants
        double cellSize = 2;
        /// <summary>
        /// Reciprocal of cellSize, used to turn world coordinates into cell units. Set both through
        /// CellSize so they stay in step; for example, CellSize = 4 gives 0.25.
        /// </summary>
        double invCellSize = 0.5;

        public double CellSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return cellSize; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { cellSize = value; invCellSize = 1.0 / cellSize; }
        }
        /// <summary>
        /// Half-length of the segment searched along each vertex normal. The segment runs from
        /// origin + normal*40 to origin - normal*40, measured in multiples of the normal's length.
        /// </summary>
        double maxRayLength = 40;

        Stopwatch timer = new Stopwatch();

        // Calculation partitioning structure
        Partitioning cellGrid;

        // Debugging fields
        List<int> debug_tris = new List<int>();
        List<(int, int)> debug_cells = new List<(int, int)>();

        /// <summary>
        /// Stays false here, so the debug drawing at the end of ShrinkwrapVertex is skipped.
        /// </summary>
        bool debugEmitProjectionUsed = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Shrinkwrapper(ViewportLayout vp, Mesh target, Mesh source, Mesh fitted, double cellSize)
        {
            // Set through the property so invCellSize matches the given size.
            this.CellSize = cellSize;
            this.vp = vp;
            
            this.targetMesh = target;
            this.sourceMesh = source;
            this.fittedMesh = fitted;

            this.tris = target.Triangles;
            this.vertices = target.Vertices;

            this.SourceVertices = source.Vertices;

            this.maxRayLength = 40;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Shrinkwrapper(ViewportLayout vp, TriangleIndices[] TargetTriangles, Point3D[] TargetVertices, Point3D[] SourceVertices, double cellSize)
        {
            this.CellSize = cellSize;
            this.vp = vp;

            this.tris = TargetTriangles;
            this.vertices = TargetVertices;

            this.SourceVertices = SourceVertices;
        }

        /// <summary>
        /// A shrinkwrapper onto the mesh alone, for projecting points onto it.
        /// </summary>
        public Shrinkwrapper(Mesh target, double cellSize) : this(null, target.Triangles, target.Vertices, target.Vertices, cellSize)
        {
            // Uses the target's own vertices as the source and passes no viewport. sourceMesh and
            // fittedMesh are left unset, and PerformShrinkwrap reads both.
            targetMesh = target;
        }

        /// <summary>
        /// Casts a ray from origin along direction onto the target and returns the nearest hit, or
        /// null. triangle and hit get the triangle index and the hit point, inside tells whether
        /// origin lies behind the triangle hit; locus is left as given.
        /// </summary>
        public Point3D Project3D(Point3D origin, Vector3D direction, ref int triangle, ref Point3D hit, ref bool inside, ref QuaviRio.Utility.Topology.Locus locus)
        {
            // This is a Möller–Trumbore test against every triangle, without the grid or matrices,
            // so it needs no prior setup. best holds the smallest ray parameter found so far,
            // measured in multiples of direction's length.
            double best = double.MaxValue;
            Point3D result = null;
            for (int i = 0; i < tris.Length; i++)
            {
                var t = tris[i];
                Point3D a = vertices[t.V1], b = vertices[t.V2], c = vertices[t.V3];
                Vector3D e1 = new Vector3D(a, b), e2 = new Vector3D(a, c);
                var pv = Vector3D.Cross(direction, e2);
                double det = e1 * pv;
                // A near-zero determinant means the ray runs parallel to the triangle's plane.
                if (Math.Abs(det) < 1e-12)
                    continue;
                var tv = new Vector3D(a, origin);
                double u = (tv * pv) / det;
                // u and v are the barycentric weights of b and c. The ray misses the triangle when
                // either weight is negative or their sum exceeds one.
                if (u < 0 || u > 1)
                    continue;
                var qv = Vector3D.Cross(tv, e1);
                double v = (direction * qv) / det;
                if (v < 0 || u + v > 1)
                    continue;
                double dist = (e2 * qv) / det;
                // Hits behind origin and hits no nearer than the current best are ignored, so
                // result ends as the nearest forward hit.
                if (dist < 0 || dist >= best)
                    continue;
                best = dist;
                result = origin + direction * dist;
                triangle = i;
                // The unnormalised normal e1×e2, dotted with the vector from a to origin, is
                // negative when origin lies on the side opposite that normal.
                inside = Vector3D.Cross(e1, e2) * tv < 0;
            }
            // When nothing is hit, hit, triangle and inside keep their incoming values.
            if (result != null)
                hit = result;
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Transformation[] GetTriangleAlignmentTransforms(TriangleIndices[] triangles, Point3D[] vertices)
        {
            // Entries for degenerate triangles stay null.
            Transformation[] transforms = new Transformation[triangles.Length];

            foreach (int i in triangles.Indices())
            {
                TriangleIndices t = triangles[i];

                var v1 = vertices[t.V1];
                var v2 = vertices[t.V2];
                var v3 = vertices[t.V3];

                // create transformation
                Vector3D va = new Vector3D(v1, v2);
                Vector3D vb = new Vector3D(v1, v3);
                Vector3D cross = Vector3D.Cross(va, vb);

                if (!cross.IsZero)
                {
                    cross.Normalize();

                    // The columns are edge v1→v2, edge v1→v3, the unit normal and v1, so this
                    // matrix maps local (s, t, h) to v1 + s*va + t*vb + h*n. Its inverse sends a
                    // world point to those coefficients, and h is the signed plane distance
                    // because n is unit and perpendicular to both edges. Example: v1=(0,0,0),
                    // v2=(2,0,0), v3=(0,0,2) gives n=(0,-1,0), and the point (1,3,0.5) maps to
                    // (0.5, 0.25, -3).
                    var array = new double[,] {
                            { va.X,  vb.X, cross.X, v1.X },
                            { va.Y,  vb.Y, cross.Y, v1.Y },
                            { va.Z,  vb.Z, cross.Z, v1.Z },
                            { 0,      0,      0,    1   }
                        };

                    // A failed inversion also leaves the entry null.
                    if (Matrix.Inverse4(array, out double[,] world2local))
                    {
                        Transformation world2localT = new Transformation(world2local);
                        transforms[i] = world2localT;
                    }
                }
            }

            return transforms;

        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PerformShrinkwrap(out VertexFlags[] vertexFlags)
        {
            Console.WriteLine($"Starting shrink-wrap process.");

            // Vertex normals set the search direction for every source vertex, so they are
            // compiled before the loop.
            sourceTopology = new TopologyData(sourceMesh, vp, false);
            sourceTopology.CompileVertexNormals();

            // The matrices and grid are rebuilt on every call, with the same XZ mode and cell size
            // that the lookups assume.
            xforms = GetTriangleAlignmentTransforms(tris, vertices);

            timer.Restart();
            cellGrid = new Partitioning(tris, vertices, CellSize, Partitioning.Mode.XZ);
            timer.Stop();
            Console.WriteLine($"\t Performed partitioning in {timer.ElapsedMilliseconds}ms");

            // One flag set per source vertex; each starts at the enum default and gains bits
            // below.
            vertexFlags = new VertexFlags[SourceVertices.Length];

            timer.Restart();
            for (int i = 0; i < SourceVertices.Length; i++)
            {
                var v = ShrinkwrapVertex(i, out bool projectionHit);

                // A null result covers two cases: a normal line that never reaches the grid, and a
                // line that finds no triangle.
                bool failedProjection = v == null;
                // A boundary order above zero marks the vertex as BoundaryVertex.
                bool boundaryVertex = sourceTopology.GetBoundaryOrder(i) > 0;

                ref VertexFlags flags = ref vertexFlags[i];
                if (boundaryVertex)
                    flags |= VertexFlags.BoundaryVertex;
                // projectionHit is true when the chosen triangle is nearly vertical, with its
                // normal's Y within 0.001 of zero.
                if (projectionHit)
                    flags |= VertexFlags.ProjectionHitVertical;
                if (failedProjection)
                    flags |= VertexFlags.ProjectionFailed;


                // Failed vertices keep their original position, so the fitted mesh still has a
                // value for every vertex.
                sourceTopology.Vertices[i] = failedProjection ? SourceVertices[i].cc() : v;
            }
            
            timer.Stop();
            Console.WriteLine($"\t Performed primary shrinkwrap step in {timer.ElapsedMilliseconds}ms");

            // The fitted mesh gets the topology's vertex list as an array, and its normals are
            // then recomputed from the new positions.
            fittedMesh.Vertices = sourceTopology.Vertices.ToArray();
            fittedMesh.UpdateNormals();

            Console.WriteLine($"Completed shrink-wrap");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Point3D ShrinkwrapVertex(int vertexIndex, out bool hit)
        {
            // mapped names the two world axes the grid spans, d0 for grid U and d1 for grid V. The
            // normal line is treated as a 2D line in those axes and walked cell by cell, DDA
            // style.
            int[] mapped = cellGrid.MappedComponents;
            int d0 = mapped[0];
            int d1 = mapped[1];

            hit = false;

            debug_tris.Clear();
            debug_cells.Clear();

            Point3D origin = SourceVertices[vertexIndex];
            Vector3D normal = sourceTopology.VertexNormals[vertexIndex];
            // A zero normal gives no search direction, so it raises an error instead of counting
            // as a miss.
            if (normal.IsZero)
                throw new InvalidOperationException($"Vertex normal with index {vertexIndex} is zero");

            // The walk runs from pNeg, on the normal's side of the vertex, towards pPos on the
            // opposite side, so it moves along -normal.
            var pNeg = origin + normal * maxRayLength;
            var pPos = origin - normal * maxRayLength;

            Point3D hitPoint = null;
            bool hitNearVertical = false;

            var rangeU = cellGrid.Cells.GetInterval(0);
            var rangeV = cellGrid.Cells.GetInterval(1);

            // Ray start and end in cell units
            double startU = pNeg[d0] * invCellSize;
            // The end cell is clamped into the grid, so the walk stops at the grid edge at the
            // latest.
            int endU = U.Clamp(U.floor(pPos[d0] * invCellSize), rangeU.Item1, rangeU.Item2);
            double startV = pNeg[d1] * invCellSize;
            int endV = U.Clamp(U.floor(pPos[d1] * invCellSize), rangeV.Item1, rangeV.Item2);

            // Each axis is stepped opposite the sign of the normal's component on that axis; a
            // zero component gives a step of zero.
            int stepU = -Math.Sign(normal[d0]);
            int stepV = -Math.Sign(normal[d1]);

            double slopeVToU = normal[d1] / normal[d0];
            double slopeUToV = normal[d0] / normal[d1];

            // VFromU takes a V coordinate and returns the matching U on the line, and UFromV takes
            // a U and returns V. Both are anchored at the start point.
            double VFromU(double a) => startU + slopeUToV * (a - startV);
            double UFromV(double a) => startV + slopeVToU * (a - startU);

            double u = startU;
            double v = startV;

            // The upper bound is Item2 + 1 because the grid ends at the far edge of cell Item2. A
            // start outside in U either moves away or has no U step, and then returns null, or it
            // is moved onto the grid edge and V is recomputed. Example: with range 0..9, startU 12
            // and stepU -1, the start moves to u = 10.
            double uClamped = U.Clamp(u, rangeU.Item1, rangeU.Item2 + 1);
            if (uClamped != u)
            {
                if (stepU == 0 || Math.Sign(u - uClamped) == stepU)
                    return null;// vertex is outside of target range and will not intersect with grid

                u = uClamped;
                v = UFromV(u);
            }

            // The same clamp in V. Afterwards U may have moved off the grid, which also means the
            // line misses it.
            double vClamped = U.Clamp(v, rangeV.Item1, rangeV.Item2 + 1);
            if (vClamped != v)
            {
                if (stepV == 0 || Math.Sign(v - vClamped) == stepV)
                    return null;// vertex is outside of target range and will not intersect with grid

                v = vClamped;
                u = VFromU(v);

                if (!U.Within(u, rangeU.Item1, rangeU.Item2 + 1))
                    return null;
            }

            int cellI = U.floor(u);
            int cellJ = U.floor(v);

            // The axis with the larger normal component is primary. The slope on the other axis is
            // then at most one, so each primary step crosses at most one secondary boundary.
            bool stepsAlongU = Math.Abs(normal[d0]) >= Math.Abs(normal[d1]);

            // Takes (primary, secondary) and reorders them into cellI and cellJ. It returns true
            // to stop the walk, either past the end cell in the step direction (a miss) or on a
            // hit. It returns false to continue, for a cell still before the grid's start along
            // the step or a cell with no hit.
            bool VisitCell(int a, int b)
            {
                cellI = stepsAlongU ? a : b;
                cellJ = stepsAlongU ? b : a;

                if ((stepU != 0 && stepU == cellI.CompareTo(endU)) ||
                    (stepV != 0 && stepV == cellJ.CompareTo(endV)))
                {
                    hitPoint = null;
                    return true;
                }
                if ((stepU > 0 && cellI < rangeU.Item1) || (stepU < 0 && cellI > rangeU.Item2) ||
                    (stepV > 0 && cellJ < rangeV.Item1) || (stepV < 0 && cellJ > rangeV.Item2))
                {
                    hitPoint = null;
                    return false;
                }

                return tryPointIntersection(cellI, cellJ, origin, normal, out hitPoint, out hitNearVertical);
            }

            int primaryCell, secondaryCell;
            int primaryStep, secondaryStep;
            double primaryPos, secondaryPos;
            Func<double, double> secondaryAt;

            if (stepsAlongU)
            {
                primaryCell = cellI;
                primaryStep = stepU;
                primaryPos = u;

                secondaryCell = cellJ;
                secondaryStep = stepV;
                secondaryPos = v;

                secondaryAt = UFromV;
            }
            else
            {
                primaryCell = cellJ;
                primaryStep = stepV;
                primaryPos = v;

                secondaryCell = cellI;
                secondaryStep = stepU;
                secondaryPos = u;

                secondaryAt = VFromU;
            }

            // A normal with no component in the grid plane runs along the third axis, so only the
            // start cell can hold a hit.
            if (normal[d0] == 0 && normal[d1] == 0)
            {
                VisitCell(U.floor(primaryPos), U.floor(secondaryPos));
            }
            else
            {
                // primaryPos becomes the start column's entry edge in the step direction: its
                // lower edge when stepping up, its upper edge when stepping down. Adding
                // primaryStep each loop then moves it to the edge where the line leaves the
                // current column.
                primaryPos = Math.Floor(primaryPos);
                primaryCell = (int)primaryPos;

                if (primaryStep < 0)
                    primaryPos++;

                secondaryPos = secondaryAt(primaryPos);
                secondaryCell = U.floor(secondaryPos);

                while (!VisitCell(primaryCell, secondaryCell))
                {
                    primaryPos += primaryStep;

                    int nextPrimary = primaryCell + primaryStep;

                    // When the line crosses a secondary boundary before leaving the column, the
                    // neighbouring cell in the same column is visited first, so no cell the line
                    // passes through is skipped.
                    if (secondaryStep != 0)
                    {
                        secondaryPos = secondaryAt(primaryPos);

                        int nextSecondary = U.floor(secondaryPos);
                        if (nextSecondary != secondaryCell)
                        {
                            if (VisitCell(primaryCell, nextSecondary))
                                break;

                            secondaryCell = nextSecondary;
                        }
                    }

                    primaryCell = nextPrimary;
                }
            }

            // hitNearVertical holds the flag from the last tryPointIntersection call, which is the
            // call that produced any returned hit.
            hit = hitNearVertical;

            if (hitPoint != null)
                return hitPoint;

            // Debug only: after a miss, draws the visited cell centres, the candidate triangles
            // and the searched segment.
            if (debugEmitProjectionUsed && debug_tris.Count > 0)
            {
                var pCloud = new PointCloud(debug_cells.Select((pair) => new Point3D((pair.Item1 + 0.5) * CellSize, (pair.Item2 + 0.5) * CellSize, 0)).ToArray(), 5f);
                pCloud.DrawingStyle = PointCloud.drawingStyleType.UserStyle;

                var debugTriangles = debug_tris.OrderBy((a) => a).Distinct().Select((a) => tris[a].cc()).ToArray();

                Mesh t3d = new Mesh(vertices.Select((a) => new Point3D(a.X, a.Y, a.Z)).ToArray(), debugTriangles
                    .Select((a) => new TriangleIndices(a.V1, a.V2, a.V3)).ToArray());
                Line ln = new Line(pNeg, pPos);
            
                if (xform != null)
                {
                    pCloud.TransformBy(xform);
                    t3d.TransformBy(xform);
                    ln.TransformBy(xform);
                }

                vp.Entities.Add(pCloud, 0, Color.Magenta);
                vp.Entities.Add(t3d, 0, Color.FromArgb(127, Color.Magenta));
                vp.Entities.Add(ln, 0, Color.Black);
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool tryPointIntersection(int a, int b, Point3D vPos, Vector3D vNm, out Point3D pointIntersection, out bool infinite)
        {
            // Kept true, so triangles facing either way along the ray are considered.
            bool allowNegativeZDeltasForBounded = true;

            int[] mapped = cellGrid.MappedComponents;

            infinite = false;
            
            pointIntersection = null;

            // Cells and triangles tried are recorded for the debug drawing in ShrinkwrapVertex.
            debug_cells.Add((a, b));
            List<int> ts = cellGrid.Cells[a, b];

            // A cell with no list has no candidates.
            if (ts == null) return false;

            // zMax holds the smallest ray parameter accepted so far, so among the hits in this
            // cell the one furthest along +vNm is kept.
            double zMax = double.MaxValue;
            Point3D pMax = null;


            foreach (var triIndex in ts)
            {
                debug_tris.Add(triIndex);
                var tri = xforms[triIndex];

                if (tri == null)
                    continue;

                // Row 2 of the local matrix is the unit plane normal, so this value is normal·vNm.
                // __mat_1 on row 2 gives the point's signed distance from the plane, and their
                // ratio is the parameter t where vPos - t*vNm meets the plane.
                double denominator = __mat_3(tri, vNm, 2);

                if (denominator == 0)
                    continue; //plane representing the triangle is parallel to the ray

                if (!allowNegativeZDeltasForBounded && denominator < 0)
                    continue;

                double winY = __mat_1(tri, vPos, 2) / denominator;

                if (winY > zMax)
                    continue;

                Point3D p = vPos - winY * vNm;

                // The plane hit must fall inside this cell, so a triangle spanning several cells
                // counts only in the cell that contains the hit, which keeps the walk's order.
                if (!(p[mapped[0]] * invCellSize).Within(a, a + 1) || !(p[mapped[1]] * invCellSize).Within(b, b + 1))
                    continue;

                double pm0 = __mat_1(tri, p, 0);
                double pm1 = __mat_1(tri, p, 1);

                // Local X and Y are the weights of edges v1→v2 and v1→v3. The point is inside the
                // triangle when both are non-negative and their sum is at most one, with a 1e-6
                // margin.
                if (pm0 > -1e-6 && pm1 > -1e-6 && pm0 + pm1 < 1.000001 && winY < zMax)
                {
                    zMax = winY;
                    pMax = p;

                    // Row 2, column 1 is the normal's Y component; a magnitude of at most 0.001
                    // marks a near-vertical triangle.
                    infinite = Math.Abs(tri[2, 1]) <= 0.001;
                }
            }

            if (pMax != null)
            {
                pointIntersection = pMax;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies row c of an affine matrix to a point, including the translation column.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.AggressiveInlining)]
        static double __mat_1(Transformation a, Point3D b, int c) =>
            a[c, 0] * b[0] + a[c, 1] * b[1] + a[c, 2] * b[2] + a[c, 3];

        /// <summary>
        /// Applies row c to a vector without the translation, as a direction needs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.AggressiveInlining)]
        static double __mat_3(Transformation a, Vector3D b, int c) =>
            a[c, 0] * b[0] + a[c, 1] * b[1] + a[c, 2] * b[2];

        // Returns a nullable array with a value for every source vertex. A null value means the vertex lies outside the grid in XZ or no triangle covers it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double?[] GetHeightMapY()
        {
            // Unlike ShrinkwrapInY, this always rebuilds the matrices and grid, replacing any from
            // an earlier call.
            xforms = GetTriangleAlignmentTransforms(tris, vertices);
            cellGrid = new Partitioning(tris, vertices, CellSize, Partitioning.Mode.XZ);


            double scaleFactor = cellGrid.ScaleFactor;
            Point3D boxMin = cellGrid.BoxMin;
            Point3D boxMax = cellGrid.BoxMax;

            double?[] heightMap = new double?[SourceVertices.Length];

            foreach (int index in SourceVertices.Indices())
            {
                var vertex = SourceVertices[index];

                // Cell indices use the grid's ScaleFactor and are then clamped into the grid's
                // index range.
                if (vertex.X.Within(boxMin.X, boxMax.X) && vertex.Z.Within(boxMin.Z, boxMax.Z))
                {
                    int cellX = U.floor(vertex.X * scaleFactor);
                    int cellY = U.floor(vertex.Z * scaleFactor);


                    cellX = cellGrid.Cells.ClampIndex(cellX, 0);
                    cellY = cellGrid.Cells.ClampIndex(cellY, 1);

                    heightMap[index] = heightmapYSample(cellX, cellY, vertex);
                }
                else
                {
                    heightMap[index] = null;
                }
            }


            return heightMap;

            double? heightmapYSample(int cellX, int cellY, Point3D v)
            {
                double triangleLeniency = 0.000001;

                double? zMax = null;

                List<int> ts = cellGrid.Cells[cellX, cellY];

                if (ts == null) return null;


                foreach (var triIndex in ts)
                {
                    var tri = xforms[triIndex];

                    // skip edge-on planes, the height cannot be solved for them.
                    if (tri == null || tri[2, 1] == 0)
                        continue;

                    // Solves row 2 of the local matrix, the plane equation, for Y at the vertex's
                    // X and Z, which is where a vertical line through the vertex meets the plane.
                    double i = -(tri[2, 0] * v.X + tri[2, 2] * v.Z + tri[2, 3]) / tri[2, 1];

                    Point3D p = new Point3D(v.X, i, v.Z);
                    // Mapping the plane point to local space gives its edge weights for the inside
                    // test.
                    Point3D pm = tri * p;

                    if (pm[0] > -triangleLeniency && pm[1] > -triangleLeniency && pm[0] + pm[1] < (1 + triangleLeniency))
                    {
                        // The smallest Y wins, so where triangles overlap the lowest one is
                        // returned.
                        if (zMax == null || i < zMax)
                            zMax = i;
                    }
                }

                return zMax;
            }
        }

        /// <summary>
        /// Moves a point along Y onto the lowest target triangle above or below it, as GetHeightMapY
        /// samples; null where no triangle covers the point in XZ.
        /// </summary>
        public Point3D ShrinkwrapInY(Point3D point)
        {
            return ShrinkwrapInY(point, out _, out _);
        }

        /// <summary>
        /// As ShrinkwrapInY(point), also giving the index of the triangle hit and the hit's
        /// barycentric weights of that triangle's V1, V2, V3 (-1 and null on a miss).
        /// </summary>
        public Point3D ShrinkwrapInY(Point3D point, out int triangle, out Point3D weights)
        {
            // Builds the matrices and grid once and then reuses them. A later CellSize change does
            // not reach this method until PerformShrinkwrap or GetHeightMapY rebuilds them.
            if (cellGrid == null || xforms == null)
            {
                xforms = GetTriangleAlignmentTransforms(tris, vertices);
                cellGrid = new Partitioning(tris, vertices, CellSize, Partitioning.Mode.XZ);
            }
            triangle = -1;
            weights = null;
            Point3D hit = null;
            // Points outside the grid box in X or Z cannot be covered.
            if (!point.X.Within(cellGrid.BoxMin.X, cellGrid.BoxMax.X) || !point.Z.Within(cellGrid.BoxMin.Z, cellGrid.BoxMax.Z))
                return null;
            int cellX = cellGrid.Cells.ClampIndex(U.floor(point.X * cellGrid.ScaleFactor), 0);
            int cellY = cellGrid.Cells.ClampIndex(U.floor(point.Z * cellGrid.ScaleFactor), 1);
            List<int> ts = cellGrid.Cells[cellX, cellY];
            if (ts == null)
                return null;
            foreach (var triIndex in ts)
            {
                var tri = xforms[triIndex];
                // A zero normal Y means a vertical plane, for which no single Y can be solved.
                if (tri == null || tri[2, 1] == 0)
                    continue;
                double y = -(tri[2, 0] * point.X + tri[2, 2] * point.Z + tri[2, 3]) / tri[2, 1];
                Point3D pm = tri * new Point3D(point.X, y, point.Z);
                if (pm[0] > -0.000001 && pm[1] > -0.000001 && pm[0] + pm[1] < 1.000001 && (hit == null || y < hit.Y))
                {
                    hit = new Point3D(point.X, y, point.Z);
                    triangle = triIndex;
                    // pm[0] and pm[1] weight the edges from V1, so V1 gets what remains of one.
                    // Example: local (0.25, 0.5) gives weights (0.25, 0.25, 0.5).
                    weights = new Point3D(1 - pm[0] - pm[1], pm[0], pm[1]);
                }
            }
            return hit;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TriangleIndices[] RemoveTrianglesOccludedFromBelow(
            TriangleIndices[] triangles, Point3D[] vertices, double cellSize)
        {
            // Works on a copy, so the caller's array is left untouched while removed entries are
            // set to null.
            triangles = triangles.ToArray();

            var xforms = GetTriangleAlignmentTransforms(triangles, vertices);
            var cellGrid = new Partitioning(triangles, vertices, cellSize, Partitioning.Mode.XZ);


            for (int i = 0; i < triangles.Length; i++)
            {
                var triangle = triangles[i];

                if (triangle != null)
                {
                    var vs = triangle.GetV().Select((index) => vertices[index]).ToArray();
                    Point3D pm = vs.Aggregate((a, b) => a + b) / 3.0;
                    // Each vertex is pulled 15% of the way towards the centroid, so the samples
                    // sit inside the triangle rather than on edges shared with neighbours.
                    var ps = vs.Select((a) => 0.85 * a + (1 - 0.85) * pm).ToArray();


                    // A triangle is removed only if each of its three samples is covered by some
                    // other triangle at or below it.
                    bool isRemoveable = true;

                    foreach (var p in ps)
                    {
                        var cell = cellGrid.GetCell(p);

                        bool covered = false;
                        foreach (var otherIndex in cell)
                        {
                            var otherTriangle = triangles[otherIndex];
                            // Triangles already removed no longer count as cover, so the outcome
                            // depends on the order in which triangles are processed.
                            if (otherIndex == i || otherTriangle == null)
                                continue;

                            var otherXform = xforms[otherIndex];

                            if (otherXform == null || otherXform[2, 1] == 0)
                                continue;

                            // y intercept of the other triangle's plane
                            double i2 = -(otherXform[2, 0] * p.X + otherXform[2, 2] * p.Z + otherXform[2, 3]) / otherXform[2, 1];

                            // Planes above the sample are skipped; only cover from below counts.
                            if (i2 > p.Y)
                                continue;

                            // The sample is dropped onto the other plane, with only Y replaced,
                            // and tested against that triangle's edge weights.
                            Point3D p1 = p.With(default(double?), new double?(i2), default(double?));

                            Point3D p2 = otherXform * p1;
                            if (p2[0] > -1e-6 && p2[1] > -1e-6 && p2[0] + p2[1] < 1.000001)
                            {
                                covered = true;
                                break;
                            }
                        }

                        if (!covered)
                        {
                            isRemoveable = false;
                            break;
                        }
                    }


                    if (isRemoveable)
                        triangles[i] = null;

                }
            }

            // Removed entries are filtered out, so the result may be shorter than the input.
            return triangles.Where((a) => a != null).ToArray();
        }
    }
}
