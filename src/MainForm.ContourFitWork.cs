/*
 * Fits the target mesh's X extent to the source mesh slice by slice along Z, then optionally lifts
 * its arch region. DoWork slices the source mesh by Z. At each slice it measures the X extent
 * where target edges cross and the X extent of the source slice's section. It builds two degree-2
 * curves through these extents and remaps each target vertex's X linearly from the target extent
 * to the source extent at its Z. AdjustArchHeights then raises Y of vertices between heel and Mtp1
 * Z using two baseline-relative sections of the owner's insole mesh. Results build up in
 * fitPoints, which WorkCompleted writes back to TargetMesh.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using QuaviRio.Topology;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using static QuaviRio.Utility.Utils;

namespace QuaviRio
{
    public partial class MainForm : Form
    {
        private partial class ContourFitWork : WorkUnit
        {
            protected override void DoWork(BackgroundWorker worker, DoWorkEventArgs e)
            {
                // GetSliceInterval walks TargetMesh.Edges, so the edges are computed here before
                // any slice is measured.
                TargetMesh.ComputeEdges();
                // The X remap below changes these points directly, and they reach
                // TargetMesh.Vertices only in WorkCompleted.
                fitPoints = TargetMesh.Vertices.ccItems();
                // GetSectionInterval reads resultMeshes, so it must be filled before the first
                // GetSliceIntervals call.
                resultMeshes = SliceMeshByZ(SourceMesh, startOffset, endOffset, sliceCount);
                // Example: startOffset 0, stepSize 10, mtpHeight 57 gives floor(5.7) = 5; a height
                // past the last slice is clamped to sliceCount - 1.
                int mtpSliceIndex = Math.Min(sliceCount - 1, (int)Math.Floor((mtpHeight - startOffset) / stepSize));
                // mtpScanInterval is the scan section interval at the Mtp slice and
                // mtpInsoleInterval is the insole interval there. Slices above the Mtp height are
                // measured against these two as references.
                var (mtpScanInterval, mtpInsoleInterval) = GetSliceIntervals(mtpSliceIndex);
                // Each control point stores the slice's min X as X, its max X as Y and the slice Z
                // as Z, so a curve through them traces both extents along Z.
                Point4D[] scanControlPoints = new Point4D[sliceCount];
                Point4D[] insoleControlPoints = new Point4D[sliceCount];
                // ReportProgress runs once here, once per slice, and once more after the arch
                // adjustment when that is enabled.
                ReportProgress(worker);
                double sliceHeight = startOffset;
                for (int k = 0; k < sliceCount; k++)
                {
                    var (scanInterval, insoleInterval) = GetSliceIntervals(k);
                    if (sliceHeight > mtpHeight)
                    {
                        // Above the Mtp only one side is rebuilt: min X on the right, max X on the
                        // left. That side starts from the Mtp scan value and follows the insole's
                        // own change since the Mtp. Example: Mtp scan t0 10, Mtp insole t0 12,
                        // slice insole t0 15 gives scan t0 13.
                        if (isRight)
                        {
                            scanInterval.t0 = mtpScanInterval.t0 + (insoleInterval.t0 - mtpInsoleInterval.t0);
                        }
                        else
                        {
                            scanInterval.t1 = mtpScanInterval.t1 + (insoleInterval.t1 - mtpInsoleInterval.t1);
                        }
                    }
                    scanControlPoints[k] = new Point4D(scanInterval.t0, scanInterval.t1, sliceHeight);
                    insoleControlPoints[k] = new Point4D(insoleInterval.t0, insoleInterval.t1, sliceHeight);
                    ReportProgress(worker);
                    sliceHeight += stepSize;
                }
                // Both curves share degree, knots and control point Zs, so a parameter found from
                // the scan curve's Z also addresses the insole curve at that same Z.
                int degree = 2;
                double[] knots = NurbsBase.UniformKnotVector(degree, sliceCount);
                Curve scanCurve = new Curve(degree, knots, scanControlPoints, true);
                Curve insoleCurve = new Curve(degree, knots, insoleControlPoints, true);
                int sampleCount = 1000;
                var (lowerBound, upperBound) = scanCurve.Domain;
                double tolerance;
                // Z is sampled at 1000 parameters across the domain; Sample also returns the
                // tolerance used by the inverse search.
                double[] samples = Sample<double>((double t) => scanCurve.PointAt(t).Z, lowerBound, upperBound, sampleCount, out tolerance);
                // The inverse lookup by binary search needs Z to rise along the parameter, so any
                // other ordering stops the work with an exception.
                if (Utils.GetOrdering(samples) != Ordering.LessThan)
                {
                    throw new InvalidOperationException(StringTables.StringLookup.FWl1mr5TH8(32380));
                }
                // Maps a vertex Z back to a curve parameter by searching the sampled Z values
                // between the domain bounds.
                Func<double, double> parameterAtHeight = (double z) => InterpolatedBinarySearch(samples, z, lowerBound, upperBound, tolerance);
                foreach (Point3D point in fitPoints)
                {
                    double parameter = parameterAtHeight(point.Z);
                    // Casting to Point2D keeps X and Y, which hold the slice's min and max X.
                    var (scanMin, scanMax) = (Point2D)scanCurve.PointAt(parameter);
                    var (insoleMin, insoleMax) = (Point2D)insoleCurve.PointAt(parameter);
                    // Example: insole 10 to 90, scan 20 to 100, vertex X 50: scale 80 / 80 = 1,
                    // new X = (50 - 10) * 1 + 20 = 60. The insole ends land on the scan ends.
                    double scale = (scanMax - scanMin) / (insoleMax - insoleMin);
                    double x = point.X;
                    // point is the array element itself, so assigning X updates fitPoints
                    // directly.
                    point.X = (x - insoleMin) * scale + scanMin;
                }
                // AdjustArchHeights reads fitPoints after the X remap and replaces it with lifted
                // points.
                if (applyFootAdjust)
                {
                    AdjustArchHeights();
                    ReportProgress(worker);
                }
            }

            /// <summary>
            /// Runs after DoWork; writes the fitted vertices into TargetMesh and notifies the owner
            /// form.
            /// </summary>
            protected override void WorkCompleted(ViewportLayout viewportLayout)
            {
                TargetMesh.Vertices = fitPoints;
                owner.ContourFit_Completed();
            }

            /// <summary>
            /// With peak 0.5 and base width 4, the area under the tent is 1.
            /// </summary>
            private double TentWeight(double x)
            {
                // This is a tent: 0.5 at 0, falling linearly to 0 at |x| = 2.
                double magnitude = Math.Abs(x);
                if (magnitude < 2.0)
                {
                    return 0.5 - 0.25 * magnitude;
                }
                return 0.0;
            }

            /// <summary>
            /// The result never rises as x grows: constant 1 below -1 and 0 from 2 on.
            /// </summary>
            private double PiecewiseWeight(double x)
            {
                // The pieces join continuously: 1 at x = -1, 0.75 at 0, 0.25 at 1, and 0 from 2
                // on.
                if (x >= 2.0)
                {
                    return 0.0;
                }
                if (x >= 1.0)
                {
                    return 0.5 - 0.25 * x;
                }
                if (x >= 0.0)
                {
                    return 0.75 - 0.5 * x;
                }
                if (x >= -1.0)
                {
                    return 0.75 - 0.25 * x;
                }
                return 1.0;
            }

            /// <summary>
            /// Groups triangles by the slice heights their Z range covers. A triangle spanning
            /// several heights goes into each of them, and one lying between two heights goes into
            /// none. Every slice mesh is built over the full vertex array.
            /// </summary>
            private static Mesh[] SliceMeshByZ(Mesh mesh, double startZ, double endZ, int sliceCount)
            {
                // This is slices per unit height. With startZ 0, endZ 100 and sliceCount 11 it is
                // 0.1, so slice i lies at height 10 * i.
                double slicesPerUnit = (double)(sliceCount - 1) / (endZ - startZ);
                List<IndexTriangle>[] sliceTriangles = new List<IndexTriangle>[sliceCount];
                for (int i = 0; i < sliceCount; i++)
                {
                    sliceTriangles[i] = new List<IndexTriangle>();
                }
                IndexTriangle[] triangles = mesh.Triangles.ccItems();
                Point3D[] vertices = mesh.Vertices.ccItems();
                foreach (IndexTriangle triangle in triangles)
                {
                    double[] cornerZs = new double[3]
                    {
                        vertices[triangle.V1].Z,
                        vertices[triangle.V2].Z,
                        vertices[triangle.V3].Z
                    };
                    double minZ = cornerZs.Min();
                    double maxZ = cornerZs.Max();
                    // Example with 0.1 slices per unit and startZ 0: Z from 12 to 34 gives
                    // ceil(1.2) = 2 and floor(3.4) = 3, so slices 2 and 3 (heights 20 and 30). Z
                    // from 12 to 18 gives 2 and 1, and the loop adds nothing.
                    int firstSlice = ceil((minZ - startZ) * slicesPerUnit);
                    int lastSlice = floor((maxZ - startZ) * slicesPerUnit);
                    // Triangles wholly below or above the range are skipped; those partly inside
                    // are clamped to valid slice indices.
                    if (lastSlice >= 0 && firstSlice <= sliceCount - 1)
                    {
                        firstSlice = Math.Max(firstSlice, 0);
                        lastSlice = Math.Min(lastSlice, sliceCount - 1);
                        for (int j = firstSlice; j <= lastSlice; j++)
                        {
                            sliceTriangles[j].Add(triangle);
                        }
                    }
                }
                Mesh[] slices = new Mesh[sliceCount];
                for (int k = 0; k < sliceCount; k++)
                {
                    slices[k] = new Mesh(vertices, sliceTriangles[k]);
                }
                return slices;
            }

            /// <summary>
            /// Finds the min and max X where TargetMesh edges cross the slice's Z plane. If no edge
            /// crosses, the interval stays (MaxValue, MinValue) and outermostCrossings holds nulls.
            /// </summary>
            private Interval GetSliceInterval(int sliceIndex, out Point3D[] outermostCrossings)
            {
                double height = this.startOffset + (double)sliceIndex * this.stepSize;
                // The interval starts empty, so the first crossing sets both of its ends.
                Interval result = new Interval(double.MaxValue, double.MinValue);
                outermostCrossings = new Point3D[2];
                Point3D[] vertices = this.TargetMesh.Vertices;
                foreach (IndexLine edge in this.TargetMesh.Edges)
                {
                    Point3D start = vertices[edge.V1];
                    Point3D end = vertices[edge.V2];
                    // XOR keeps edges with exactly one end below the height, so end.Z - start.Z is
                    // never zero in the division below. An end lying exactly at the height counts
                    // as not below.
                    if (start.Z < height ^ end.Z < height)
                    {
                        // Example: start Z 0, end Z 10, height 4 gives fraction 0.4, a point 40%
                        // of the way along the edge.
                        double fraction = (height - start.Z) / (end.Z - start.Z);
                        Point3D crossing = start + (end - start) * fraction;
                        // outermostCrossings keeps the crossing points that set the outermost X on
                        // each side. Their Y values bound the section search that follows.
                        if (crossing.X < result.t0)
                        {
                            result.t0 = crossing.X;
                            outermostCrossings[0] = crossing;
                        }
                        if (crossing.X > result.t1)
                        {
                            result.t1 = crossing.X;
                            outermostCrossings[1] = crossing;
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Measures the X extent of the source slice's section at the slice Z. Only section
            /// vertices whose Y is within a limit set by the matching outermost insole crossing
            /// count.
            /// </summary>
            private Interval GetSectionInterval(int sliceIndex, Point3D[] outermostCrossings)
            {
                double height = this.startOffset + (double)sliceIndex * this.stepSize;
                Plane plane = new Plane(new Point3D(0.0, 0.0, height), Vector3D.AxisZ);
                ICurve[] sections = null;
                double minSideYLimit;
                double maxSideYLimit;
                switch (fitVersion)
                {
                    case QuaviRio.Utility.Data.E_PerfectFitVersion.New_GP:
                        // New_GP uses the crossing Y plus 5 as it is; other versions also raise
                        // the limit to at least 10. Example: crossing Y 2 gives 7 for New_GP and
                        // 10 otherwise.
                        minSideYLimit = outermostCrossings[0].Y + 5.0;
                        maxSideYLimit = outermostCrossings[1].Y + 5.0;
                        break;
                    default:
                        minSideYLimit = Math.Max(outermostCrossings[0].Y + 5.0, 10.0);
                        maxSideYLimit = Math.Max(outermostCrossings[1].Y + 5.0, 10.0);
                        break;
                }
                Mesh sliceMesh = resultMeshes[sliceIndex];
                double minX = double.MaxValue;
                if (minX > 0.0)
                {
                    // Each section curve is read as a LinearPath, and its vertices within the Y
                    // limit give the smallest X. If none qualify, minX stays double.MaxValue.
                    sections = sliceMesh.Section(plane, 0.01);
                    minX = double.MaxValue;
                    foreach (ICurve section in sections)
                    {
                        foreach (Point3D vertex in ((LinearPath)section).Vertices)
                        {
                            if (vertex.Y <= minSideYLimit && vertex.X < minX)
                            {
                                minX = vertex.X;
                            }
                        }
                    }
                }
                double maxX = double.MinValue;
                if (maxX < 0.0)
                {
                    // Reuses the section curves cut for the min side instead of cutting the slice
                    // again.
                    sections = sections ?? sliceMesh.Section(plane, 0.01);
                    maxX = double.MinValue;
                    foreach (ICurve section in sections)
                    {
                        foreach (Point3D vertex in ((LinearPath)section).Vertices)
                        {
                            if (vertex.Y <= maxSideYLimit && vertex.X > maxX)
                            {
                                maxX = vertex.X;
                            }
                        }
                    }
                }
                return new Interval(minX, maxX);
            }

            /// <summary>
            /// Lifts Y, the height here, of fitPoints between heel and Mtp1 Z so the surface at the
            /// arch and at the heel-Mtp5 midpoint reaches target heights. It probes both meshes,
            /// cuts two sections through the owner's insole mesh, makes their heights relative to a
            /// heel-to-Mtp1 baseline, and scales each point's lift by the section heights at its Z.
            /// </summary>
            private void AdjustArchHeights()
            {
                Point3D mtp1 = this.owner.foot[RefPoint.Mtp1].cc();
                Point3D mtp5 = this.owner.foot[RefPoint.Mtp5].cc();
                Point3D heel = this.owner.foot[RefPoint.Heel].cc();
                Point3D arch = this.owner.foot[RefPoint.Arch].cc();
                Vector3D archToMtp1 = new Vector3D(arch, mtp1);
                Vector3D heelToArch = new Vector3D(heel, arch);
                Vector3D heelToMtp5 = new Vector3D(heel, mtp5);
                Maths.V3N(archToMtp1);
                Maths.V3N(heelToArch);
                Vector3D heelToMtp5Unit = Maths.V3N(heelToMtp5);
                Point3D midpoint = heel * 0.5 + 0.5 * mtp5;
                Identity identity = new Identity();
                // Each probe runs 40 units either way along Y through the arch point or the
                // midpoint; its hits on each mesh give the heights there.
                Vector3D probeOffset = new Vector3D(0.0, 40.0, 0.0);
                Segment3D archProbe = new Segment3D(arch - probeOffset, arch + probeOffset);
                Segment3D midpointProbe = new Segment3D(midpoint - probeOffset, midpoint + probeOffset);
                // Each hit is the intersection point of the first triangle FindClosestTriangle
                // returns for that probe.
                var (footArchHit, insoleArchHit, footMidpointHit, insoleMidpointHit) = (SourceMesh.FindClosestTriangle(identity, archProbe)[0].IntersectionPoint, TargetMesh.FindClosestTriangle(identity, archProbe)[0].IntersectionPoint, SourceMesh.FindClosestTriangle(identity, midpointProbe)[0].IntersectionPoint, TargetMesh.FindClosestTriangle(identity, midpointProbe)[0].IntersectionPoint);
                double footMidpointHeight = footMidpointHit.Y;
                double insoleArchHeight = insoleArchHit.Y;
                double insoleMidpointHeight = insoleMidpointHit.Y;
                double archTargetHeight = footArchHit.Y;
                // The midpoint target is the foot height but at least half the insole height.
                // Example: foot 8, insole 20 gives max(8, 10) = 10.
                double midpointTargetHeight = Math.Max(footMidpointHeight, 0.5 * insoleMidpointHeight);
                // For a processed foot the targets come from the insole instead: 5 above it at the
                // arch and 5 below it at the midpoint.
                if (isFootProcessed)
                {
                    archTargetHeight = insoleArchHeight + 5.0;
                    midpointTargetHeight = insoleMidpointHeight - 5.0;
                }
                Point3D archTargetPoint = insoleArchHit.With(null, archTargetHeight, null);
                Point3D midpointTargetPoint = insoleMidpointHit.With(null, midpointTargetHeight, null);
                int layerIndex = owner.TempLayer.GetIndex();
                // Green markers run from each insole hit to its target height on the temp layer,
                // for display.
                Entities.Add(new ConicalBar(insoleArchHit, archTargetPoint, 0.5, 0.0, 12), layerIndex, Color.Green);
                Entities.Add(new ConicalBar(insoleMidpointHit, midpointTargetPoint, 0.5, 0.0, 12), layerIndex, Color.Green);
                // The plane through arch, heel and Mtp1 cuts the owner's insole mesh. The section
                // kept must cross the Z of all three points and lie nearest the arch at arch Z.
                Plane archPlane = new Plane(arch, heel, mtp1);
                ICurve[] archPlaneSections = owner.insole.Mesh.Section(archPlane, 0.0);
                double bestDistance = double.PositiveInfinity;
                LinearPath archSection = null;
                for (int sectionIndex = 0; sectionIndex < archPlaneSections.Length; sectionIndex++)
                {
                    // Any exception from a candidate, such as a section that is not a LinearPath,
                    // drops only that candidate.
                    try
                    {
                        LinearPath candidate = (LinearPath)archPlaneSections[sectionIndex];
                        Point3D heelCrossing = IntersectAtZ(candidate, heel.Z);
                        Point3D mtp1Crossing = IntersectAtZ(candidate, mtp1.Z);
                        Point3D archCrossing = IntersectAtZ(candidate, arch.Z);
                        if (heelCrossing == null || mtp1Crossing == null || archCrossing == null)
                        {
                            continue;
                        }
                        double distance = archCrossing.DistanceTo(arch);
                        if (distance < bestDistance)
                        {
                            bestDistance = distance;
                            archSection = candidate;
                        }
                    }
                    catch
                    {
                    }
                }
                // With no usable section a message is shown, and fitPoints keeps the X-fitted
                // values without any lift.
                if (archSection == null)
                {
                    MessageBox.Show(StringTables.StringLookup.FWl1mr5TH8(32486), StringTables.StringLookup.FWl1mr5TH8(1560), MessageBoxButtons.OK);
                    return;
                }
                // The normal is perpendicular to both the heel-to-Mtp5 direction and the Y axis,
                // so the plane contains both: an upright cut along the heel-Mtp5 line through the
                // midpoint.
                Plane midpointPlane = new Plane(midpoint, Maths.CrossN(heelToMtp5Unit, Vector3D.AxisY));
                LinearPath midpointSection = QuaviRio.Topology.Utility.LongestSection(owner.insole.Mesh, midpointPlane, 0.0);
                // The baseline ends are taken before the loop subtracts the baseline, because the
                // loop changes the vertices IntersectAtZ reads.
                Point3D archHeelCrossing = IntersectAtZ(archSection, heel.Z);
                Point3D archMtp1Crossing = IntersectAtZ(archSection, mtp1.Z);
                for (int i = 0; i < archSection.Vertices.Length; i++)
                {
                    // Subtracts the straight heel-to-Mtp1 line, interpolated by Z, from each
                    // vertex Y. Example: heel crossing Z 0, Y 2; Mtp1 crossing Z 100, Y 6; vertex
                    // Z 50, Y 10 gives t 0.5, baseline 4, new Y 6.
                    double t = (archSection.Vertices[i].Z - archHeelCrossing.Z) / (archMtp1Crossing.Z - archHeelCrossing.Z);
                    double baselineY = archHeelCrossing.Y + t * (archMtp1Crossing.Y - archHeelCrossing.Y);
                    archSection.Vertices[i].Y -= baselineY;
                }
                // The midpoint section gets the same baseline removal.
                Point3D midpointHeelCrossing = IntersectAtZ(midpointSection, heel.Z);
                Point3D midpointMtp1Crossing = IntersectAtZ(midpointSection, mtp1.Z);
                for (int j = 0; j < midpointSection.Vertices.Length; j++)
                {
                    double t = (midpointSection.Vertices[j].Z - midpointHeelCrossing.Z) / (midpointMtp1Crossing.Z - midpointHeelCrossing.Z);
                    double baselineY = midpointHeelCrossing.Y + t * (midpointMtp1Crossing.Y - midpointHeelCrossing.Y);
                    midpointSection.Vertices[j].Y -= baselineY;
                }
                Point3D[] points = this.fitPoints;
                // Lifts are added to liftedPoints, while the coordinates tested below are read
                // from points.
                Point3D[] liftedPoints = points.ccItems();
                PointRGB[] coloredPoints = null;
                IndexTriangle[] coloredTriangles = null;
                // The colored preview reuses the target's triangle indices, with one PointRGB per
                // fitted vertex.
                if (this.buildColoredMesh)
                {
                    coloredPoints = new PointRGB[points.Length];
                    IndexTriangle[] triangles = this.TargetMesh.Triangles;
                    coloredTriangles = new IndexTriangle[triangles.Length];
                    foreach (int triangleIndex in triangles.Indices())
                    {
                        IndexTriangle triangle = triangles[triangleIndex];
                        coloredTriangles[triangleIndex] = new IndexTriangle(triangle.V1, triangle.V2, triangle.V3);
                    }
                }
                // These are the baseline-relative section heights at arch Z and midpoint Z;
                // dividing by them below lets a point's section height scale its lift.
                double archSectionHeight = IntersectAtZ(archSection, arch.Z).Y;
                double midpointSectionHeight = IntersectAtZ(midpointSection, midpoint.Z).Y;
                // These ratios turn a baseline-relative section height into a lift at the probe.
                // archRise and midpointRise are the relative rise needed at each probe.
                double archRatio = insoleArchHeight / archSectionHeight;
                double midpointRatio = insoleMidpointHeight / midpointSectionHeight;
                // archRise works out to (archTargetHeight + archOffset - insoleArchHeight) /
                // archSectionHeight. Example: insole arch 20, target 25, offset 0, section height
                // 10 gives ratio 2 and rise 2 * (25 / 20 - 1) = 0.5. The lift at the arch is then
                // 10 * 0.5 = 5, the whole shortfall.
                double archRise = archRatio * ((archTargetHeight + this.archOffset) / insoleArchHeight - 1.0);
                double midpointRise = midpointRatio * (midpointTargetHeight / insoleMidpointHeight - 1.0);
                // blendCentreX and blendSpan put arch.X at +0.5 and midpoint.X at -0.5 on the
                // normalised X used by the weight.
                double blendCentreX = (arch.X + midpoint.X) / 2.0;
                double blendSpan = arch.X - midpoint.X;
                foreach (int vertexIndex in liftedPoints.Indices())
                {
                    ColorX colorX = new ColorX(128, 0, 0);
                    Point3D point = points[vertexIndex];
                    double lift = 0.0;
                    // Only points with Z from heel.Z to mtp1.Z, where both sections cross that Z,
                    // get a lift; every other point keeps lift 0.
                    if (!(point.Z < heel.Z) && !(point.Z > mtp1.Z))
                    {
                        Point3D archSectionPoint = IntersectAtZ(archSection, point.Z);
                        Point3D midpointSectionPoint = IntersectAtZ(midpointSection, point.Z);
                        if (!(archSectionPoint == null) && !(midpointSectionPoint == null))
                        {
                            // The divisor is QWF of 1 / 1.33, the argument reached at x = arch.X,
                            // so the weight there is exactly 1.
                            double archWeight = Maths.QWF(((point.X - blendCentreX) / blendSpan + 0.5) / 1.33) / Maths.QWF(0.7518796992481203);
                            double archLift = Math.Max(archSectionPoint.Y, 0.0) * archRise;
                            // The lift blends the midpoint-section lift and the arch-section lift
                            // by archWeight. Negative section heights add nothing.
                            lift = Math.Max(midpointSectionPoint.Y, 0.0) * midpointRise * (1.0 - archWeight) + archWeight * archLift;
                        }
                    }
                    liftedPoints[vertexIndex].Y += lift;
                    if (this.buildColoredMesh)
                    {
                        // Hue starts from a dark red and shifts by 60 per unit of lift.
                        colorX.H += lift / 1.0 * 60.0;
                        coloredPoints[vertexIndex] = new PointRGB(point.X, point.Y, point.Z, colorX.Color);
                    }
                }
                if (this.buildColoredMesh)
                {
                    Mesh mesh = new Mesh(Mesh.natureType.Smooth);
                    mesh.Vertices = coloredPoints;
                    mesh.Triangles = coloredTriangles;
                    // The preview is placed 200 units lower in Y than the fitted points.
                    mesh.Translate(0.0, -200.0, 0.0);
                    Entities.Add(mesh);
                }
                // Replacing fitPoints makes WorkCompleted write the lifted vertices.
                this.fitPoints = liftedPoints;
            }

            /// <summary>
            /// The insole interval is measured first because its outermost crossings set the Y
            /// limits of the section search; the tuple returns the scan interval, then the insole
            /// interval.
            /// </summary>
            private (Interval, Interval) GetSliceIntervals(int sliceIndex)
            {
                Interval insoleInterval = GetSliceInterval(sliceIndex, out var outermostCrossings);
                return (GetSectionInterval(sliceIndex, outermostCrossings), insoleInterval);
            }

            /// <summary>
            /// Returns the first point where the path crosses the horizontal plane at z, or null
            /// when it does not cross it.
            /// </summary>
            internal static Point3D IntersectAtZ(LinearPath path, double z)
            {
                List<Point3D> crossings = path.PlaneIntersect(new Plane(new Point3D(0.0, 0.0, z), Vector3D.AxisZ));
                if (crossings.Count > 0)
                {
                    return crossings[0];
                }
                return null;
            }
        }
    }
}
