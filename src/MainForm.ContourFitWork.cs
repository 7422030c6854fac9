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
            protected override void DoWork(BackgroundWorker a, DoWorkEventArgs b)
            {
                TargetMesh.ComputeEdges();
                fitPoints = TargetMesh.Vertices.ccItems();
                resultMeshes = SliceMeshByZ(SourceMesh, startOffset, endOffset, sliceCount);
                // This is the index of the slice nearest below the Mtp height, capped at the last
                // slice. For example, with startOffset 0, stepSize 5 and mtpHeight 23, floor(4.6)
                // gives slice 4.
                int num = Math.Min(sliceCount - 1, (int)Math.Floor((mtpHeight - startOffset) / stepSize));
                // item is the scan section interval at the Mtp slice and item2 is the insole
                // interval there. Slices above the Mtp height are measured against these two as
                // references.
                var (item, item2) = GetSliceIntervals(num);
                Point4D[] array = new Point4D[sliceCount];
                Point4D[] array2 = new Point4D[sliceCount];
                ReportProgress(a);
                double num2 = startOffset;
                for (int k = 0; k < sliceCount; k++)
                {
                    var (inter, inter2) = GetSliceIntervals(k);
                    // Above the Mtp height, one side of the scan interval is replaced. It becomes
                    // the Mtp scan edge plus however far the insole's own edge has moved since the
                    // Mtp slice. Only the other side keeps following the scan.
                    if (num2 > mtpHeight)
                    {
                        // isRight decides which side (t0, the minimum X, or t1, the maximum X)
                        // stops tracking the scan.
                        if (isRight)
                        {
                            inter.t0 = item.t0 + (inter2.t0 - item2.t0);
                        }
                        else
                        {
                            inter.t1 = item.t1 + (inter2.t1 - item2.t1);
                        }
                    }
                    array[k] = new Point4D(inter.t0, inter.t1, num2);
                    array2[k] = new Point4D(inter2.t0, inter2.t1, num2);
                    ReportProgress(a);
                    num2 += stepSize;
                }
                int num3 = 2;
                // These are degree-2 curves through one control point per slice. X and Y hold the
                // interval ends and Z holds the slice height, so both curves share one parameter
                // per height.
                double[] array3 = NurbsBase.UniformKnotVector(num3, sliceCount);
                Curve curve = new Curve(num3, array3, array, true);
                Curve curve2 = new Curve(num3, array3, array2, true);
                int num4 = 1000;
                var (lowerBound, upperBound) = curve.Domain;
                double tolerance;
                // The curve is sampled for Z against its parameter. The lookup below inverts that
                // relation, so Z must strictly increase along the curve, otherwise one height
                // would map to several parameters.
                double[] samples = Sample<double>((double t) => curve.PointAt(t).Z, lowerBound, upperBound, num4, out tolerance);
                if (Utils.GetOrdering(samples) != Ordering.LessThan)
                {
                    throw new InvalidOperationException(StringTables.StringLookup.FWl1mr5TH8(32380));
                }
                // This maps a vertex height to the curve parameter at that height, interpolating
                // between the 1000 samples.
                Func<double, double> arg = (double z) => InterpolatedBinarySearch(samples, z, lowerBound, upperBound, tolerance);
                foreach (Point3D point3D in fitPoints)
                {
                    double num5 = arg(point3D.Z);
                    var (num6, num7) = (Point2D)curve.PointAt(num5);
                    var (num8, num9) = (Point2D)curve2.PointAt(num5);
                    // This is scan width over insole width at this height. A zero insole width
                    // gives an infinite or NaN scale.
                    double num10 = (num7 - num6) / (num9 - num8);
                    // X is mapped linearly from the insole interval onto the scan interval. For
                    // example, insole [-40, 40] and scan [-45, 35] give a scale of 1, and x 0
                    // becomes (0 + 40) * 1 - 45 = -5.
                    double x = point3D.X;
                    point3D.X = (x - num8) * num10 + num6;
                }
                if (applyFootAdjust)
                {
                    // This runs after the contour fit because it reads and replaces fitPoints.
                    AdjustArchHeights();
                    ReportProgress(a);
                }
            }

            protected override void WorkCompleted(ViewportLayout a)
            {
                // The reshaped vertices reach the mesh only here, once the background work has
                // finished.
                TargetMesh.Vertices = fitPoints;
                owner.ContourFit_Completed();
            }

            private double TentWeight(double a)
            {
                // This is a tent: 0.5 at 0, falling linearly to 0 at |a| = 2.
                double num = Math.Abs(a);
                if (num < 2.0)
                {
                    return 0.5 - 0.25 * num;
                }
                return 0.0;
            }

            private double PiecewiseWeight(double a)
            {
                // The pieces join continuously: 1 at a = -1, 0.75 at 0, 0.25 at 1, and 0 from 2
                // on.
                if (a >= 2.0)
                {
                    return 0.0;
                }
                if (a >= 1.0)
                {
                    return 0.5 - 0.25 * a;
                }
                if (a >= 0.0)
                {
                    return 0.75 - 0.5 * a;
                }
                if (a >= -1.0)
                {
                    return 0.75 - 0.25 * a;
                }
                return 1.0;
            }

            private static Mesh[] SliceMeshByZ(Mesh a, double b, double c, int d)
            {
                // This is slices per unit height. With b 0, c 100 and d 11 it is 0.1, so slice i
                // lies at height 10 * i.
                double num = (double)(d - 1) / (c - b);
                List<IndexTriangle>[] array = new List<IndexTriangle>[d];
                for (int i = 0; i < d; i++)
                {
                    array[i] = new List<IndexTriangle>();
                }
                IndexTriangle[] array2 = a.Triangles.ccItems();
                Point3D[] array3 = a.Vertices.ccItems();
                IndexTriangle[] array4 = array2;
                foreach (IndexTriangle indexTriangle in array4)
                {
                    double[] source = new double[3]
                    {
                        array3[indexTriangle.V1].Z,
                        array3[indexTriangle.V2].Z,
                        array3[indexTriangle.V3].Z
                    };
                    double num2 = source.Min();
                    double num3 = source.Max();
                    // Each triangle is filed under every slice plane within its Z range.
                    // Continuing the example, a triangle spanning Z 12 to 31 gets ceil(1.2) = 2
                    // and floor(3.1) = 3, so it goes to slices 2 and 3. A triangle between two
                    // planes gets no slice.
                    int num4 = ceil((num2 - b) * num);
                    int num5 = floor((num3 - b) * num);
                    // Triangles wholly below the first plane or above the last are dropped. Ranges
                    // that are partly outside are clamped.
                    if (num5 >= 0 && num4 <= d - 1)
                    {
                        num4 = Math.Max(num4, 0);
                        num5 = Math.Min(num5, d - 1);
                        for (int j = num4; j <= num5; j++)
                        {
                            array[j].Add(indexTriangle);
                        }
                    }
                }
                Mesh[] array5 = new Mesh[d];
                for (int k = 0; k < d; k++)
                {
                    // Every slice mesh shares the whole vertex array and holds only its own
                    // triangles.
                    array5[k] = new Mesh(array3, array[k]);
                }
                return array5;
            }

            private Interval GetSliceInterval(int a, out Point3D[] b)
            {
                double num = this.startOffset + (double)a * this.stepSize;
                // The interval starts empty, so the first crossing sets both of its ends.
                Interval result = new Interval(double.MaxValue, double.MinValue);
                b = new Point3D[2];
                Point3D[] vertices = this.TargetMesh.Vertices;
                foreach (IndexLine edge in this.TargetMesh.Edges)
                {
                    Point3D point3D = vertices[edge.V1];
                    Point3D point3D2 = vertices[edge.V2];
                    // The XOR keeps only edges whose ends lie on opposite sides of the plane. An
                    // end exactly at the height counts as above.
                    if (point3D.Z < num ^ point3D2.Z < num)
                    {
                        double num2 = (num - point3D.Z) / (point3D2.Z - point3D.Z);
                        Point3D crossing = point3D + (point3D2 - point3D) * num2;
                        // b keeps the crossing points that set the outermost X on each side. Their
                        // Y values bound the section search that follows.
                        if (crossing.X < result.t0)
                        {
                            result.t0 = crossing.X;
                            b[0] = crossing;
                        }
                        if (crossing.X > result.t1)
                        {
                            result.t1 = crossing.X;
                            b[1] = crossing;
                        }
                    }
                }
                return result;
            }

            private Interval GetSectionInterval(int a, Point3D[] b)
            {
                double num = this.startOffset + (double)a * this.stepSize;
                Plane plane = new Plane(new Point3D(0.0, 0.0, num), Vector3D.AxisZ);
                ICurve[] array = null;
                double num2;
                double num3;
                // New_GP uses the crossing heights plus 5. Other versions also never let that
                // limit drop below 10.
                switch (fitVersion)
                {
                    case QuaviRio.Utility.Data.E_PerfectFitVersion.New_GP:
                        num2 = b[0].Y + 5.0;
                        num3 = b[1].Y + 5.0;
                        break;
                    default:
                        num2 = Math.Max(b[0].Y + 5.0, 10.0);
                        num3 = Math.Max(b[1].Y + 5.0, 10.0);
                        break;
                }
                Mesh mesh = resultMeshes[a];
                double num4 = double.MaxValue;
                if (num4 > 0.0)
                {
                    array = mesh.Section(plane, 0.01);
                    num4 = double.MaxValue;
                    ICurve[] array2 = array;
                    foreach (ICurve iCurve in array2)
                    {
                        Point3D[] vertices = ((LinearPath)iCurve).Vertices;
                        foreach (Point3D vertex in vertices)
                        {
                            // Only section points no higher in Y than the limit count, so the scan
                            // is measured near the insole's height on each side. With no such
                            // point, the interval stays at MaxValue and MinValue.
                            if (vertex.Y <= num2 && vertex.X < num4)
                            {
                                num4 = vertex.X;
                            }
                        }
                    }
                }
                double num5 = double.MinValue;
                if (num5 < 0.0)
                {
                    array = array ?? mesh.Section(plane, 0.01);
                    num5 = double.MinValue;
                    ICurve[] array3 = array;
                    foreach (ICurve iCurve2 in array3)
                    {
                        Point3D[] vertices2 = ((LinearPath)iCurve2).Vertices;
                        foreach (Point3D vertex2 in vertices2)
                        {
                            if (vertex2.Y <= num3 && vertex2.X > num5)
                            {
                                num5 = vertex2.X;
                            }
                        }
                    }
                }
                return new Interval(num4, num5);
            }

            private void AdjustArchHeights()
            {
                Point3D point3D = this.owner.foot[RefPoint.Mtp1].cc();
                Point3D point3D2 = this.owner.foot[RefPoint.Mtp5].cc();
                Point3D point3D3 = this.owner.foot[RefPoint.Heel].cc();
                Point3D point3D4 = this.owner.foot[RefPoint.Arch].cc();
                Vector3D vector3D = new Vector3D(point3D4, point3D);
                Vector3D vector3D2 = new Vector3D(point3D3, point3D4);
                Vector3D heelToMtp5 = new Vector3D(point3D3, point3D2);
                Maths.V3N(vector3D);
                Maths.V3N(vector3D2);
                Vector3D vector3D3 = Maths.V3N(heelToMtp5);
                // This is the midpoint between Heel and Mtp5, where the second height probe is
                // taken.
                Point3D point3D5 = point3D3 * 0.5 + 0.5 * point3D2;
                Identity value = new Identity();
                // The probes are segments 40 above and 40 below each reference point along Y, and
                // Y is treated as height here.
                Vector3D vector3D4 = new Vector3D(0.0, 40.0, 0.0);
                Segment3D segment3D = new Segment3D(point3D4 - vector3D4, point3D4 + vector3D4);
                Segment3D segment3D2 = new Segment3D(point3D5 - vector3D4, point3D5 + vector3D4);
                var (y, y2, y3, y4) = (SourceMesh.FindClosestTriangle(value, segment3D)[0].IntersectionPoint, TargetMesh.FindClosestTriangle(value, segment3D)[0].IntersectionPoint, SourceMesh.FindClosestTriangle(value, segment3D2)[0].IntersectionPoint, TargetMesh.FindClosestTriangle(value, segment3D2)[0].IntersectionPoint);
                double num = y.Y;
                double num2 = y3.Y;
                double y5 = y2.Y;
                double y6 = y4.Y;
                double num3 = num;
                // The target height at the midpoint is the scan height, but at least half the
                // insole's height there.
                double val = Math.Max(num2, 0.5 * y6);
                // Processed feet instead take the insole heights offset by 5: plus 5 at the arch
                // and minus 5 at the midpoint.
                if (isFootProcessed)
                {
                    num3 = y5 + 5.0;
                    val = y6 - 5.0;
                }
                Point3D value2 = y2.With(null, num3, null);
                Point3D value3 = y4.With(null, val, null);
                int index = owner.TempLayer.GetIndex();
                // Green bars mark each probe point together with its target height.
                Entities.Add(new ConicalBar(y2, value2, 0.5, 0.0, 12), index, Color.Green);
                Entities.Add(new ConicalBar(y4, value3, 0.5, 0.0, 12), index, Color.Green);
                Plane plane = new Plane(point3D4, point3D3, point3D);
                ICurve[] array = owner.insole.Mesh.Section(plane, 0.0);
                double num4 = double.PositiveInfinity;
                LinearPath linearPath = null;
                // From the sections in the Heel-Arch-Mtp1 plane, this keeps the one that spans the
                // Heel and Mtp1 heights and passes closest to the Arch point. Sections that fail
                // to cast or intersect are skipped.
                for (int num5 = 0; num5 < array.Length; num5++)
                {
                    try
                    {
                        LinearPath linearPath2 = (LinearPath)array[num5];
                        Point3D y7 = IntersectAtZ(linearPath2, point3D3.Z);
                        Point3D point3D6 = IntersectAtZ(linearPath2, point3D.Z);
                        Point3D point3D7 = IntersectAtZ(linearPath2, point3D4.Z);
                        if (y7 == null || point3D6 == null || point3D7 == null)
                        {
                            continue;
                        }
                        double num6 = point3D7.DistanceTo(point3D4);
                        if (num6 < num4)
                        {
                            num4 = num6;
                            linearPath = linearPath2;
                        }
                    }
                    catch
                    {
                    }
                }
                if (linearPath == null)
                {
                    MessageBox.Show(StringTables.StringLookup.FWl1mr5TH8(32486), StringTables.StringLookup.FWl1mr5TH8(1560), MessageBoxButtons.OK);
                    return;
                }
                Plane plane2 = new Plane(point3D5, Maths.CrossN(vector3D3, Vector3D.AxisY));
                LinearPath linearPath3 = QuaviRio.Topology.Utility.LongestSection(owner.insole.Mesh, plane2, 0.0);
                Point3D point2d = IntersectAtZ(linearPath, point3D3.Z);
                Point3D point2d2 = IntersectAtZ(linearPath, point3D.Z);
                // Y values become heights over the straight line from the Heel crossing to the
                // Mtp1 crossing, which are 0 at both ends. Equal Z at both crossings would divide
                // by zero.
                for (int i = 0; i < linearPath.Vertices.Length; i++)
                {
                    double num7 = (linearPath.Vertices[i].Z - point2d.Z) / (point2d2.Z - point2d.Z);
                    double num8 = point2d.Y + num7 * (point2d2.Y - point2d.Y);
                    linearPath.Vertices[i].Y -= num8;
                }
                Point3D point2d3 = IntersectAtZ(linearPath3, point3D3.Z);
                Point3D point2d4 = IntersectAtZ(linearPath3, point3D.Z);
                for (int j = 0; j < linearPath3.Vertices.Length; j++)
                {
                    double num9 = (linearPath3.Vertices[j].Z - point2d3.Z) / (point2d4.Z - point2d3.Z);
                    double num10 = point2d3.Y + num9 * (point2d4.Y - point2d3.Y);
                    linearPath3.Vertices[j].Y -= num10;
                }
                Point3D[] array2 = this.fitPoints;
                Point3D[] array3 = array2.ccItems();
                PointRGB[] array4 = null;
                IndexTriangle[] array5 = null;
                if (this.buildColoredMesh)
                {
                    array4 = new PointRGB[array2.Length];
                    IndexTriangle[] triangles = this.TargetMesh.Triangles;
                    array5 = new IndexTriangle[triangles.Length];
                    foreach (int item in triangles.Indices())
                    {
                        IndexTriangle indexTriangle = triangles[item];
                        array5[item] = new IndexTriangle(indexTriangle.V1, indexTriangle.V2, indexTriangle.V3);
                    }
                }
                double num11 = IntersectAtZ(linearPath, point3D4.Z).Y;
                double num12 = IntersectAtZ(linearPath3, point3D5.Z).Y;
                // These ratios turn a baseline-relative section height into a lift at the probe.
                // num15 and num16 are the relative rise needed at each probe.
                double num13 = y5 / num11;
                double num14 = y6 / num12;
                double num15 = num13 * ((num3 + this.archOffset) / y5 - 1.0);
                double num16 = num14 * (val / y6 - 1.0);
                // The blend is centred midway between Arch X and the Heel-Mtp5 midpoint X.
                double num17 = (point3D4.X + point3D5.X) / 2.0;
                double num18 = point3D4.X - point3D5.X;
                int[] array6 = array3.Indices();
                foreach (int num19 in array6)
                {
                    ColorX colorX = new ColorX(128, 0, 0);
                    Point3D point3D8 = array2[num19];
                    double num20 = 0.0;
                    // Only vertices between Heel Z and Mtp1 Z are lifted. All others get zero.
                    if (!(point3D8.Z < point3D3.Z) && !(point3D8.Z > point3D.Z))
                    {
                        Point3D point3D9 = IntersectAtZ(linearPath, point3D8.Z);
                        Point3D point3D10 = IntersectAtZ(linearPath3, point3D8.Z);
                        if (!(point3D9 == null) && !(point3D10 == null))
                        {
                            // The argument is 1 / 1.33 at Arch X and 0.5 / 1.33 at the midpoint X.
                            // Dividing by QWF(1 / 1.33) makes the weight 1 exactly at the Arch X.
                            double num21 = Maths.QWF(((point3D8.X - num17) / num18 + 0.5) / 1.33) / Maths.QWF(0.7518796992481203);
                            double num22 = Math.Max(point3D9.Y, 0.0) * num15;
                            // The lift blends the midpoint-section lift and the arch-section lift
                            // by num21. Negative section heights add nothing.
                            num20 = Math.Max(point3D10.Y, 0.0) * num16 * (1.0 - num21) + num21 * num22;
                        }
                    }
                    array3[num19].Y += num20;
                    if (this.buildColoredMesh)
                    {
                        // The hue moves 60 degrees per unit of lift from the dark red base.
                        colorX.H += num20 / 1.0 * 60.0;
                        array4[num19] = new PointRGB(point3D8.X, point3D8.Y, point3D8.Z, colorX.Color);
                    }
                }
                if (this.buildColoredMesh)
                {
                    Mesh mesh = new Mesh(Mesh.natureType.Smooth);
                    Mesh mesh2 = mesh;
                    Point3D[] vertices = array4;
                    mesh2.Vertices = vertices;
                    mesh.Triangles = array5;
                    // The coloured preview is moved 200 in -Y so it sits beside the fitted insole.
                    mesh.Translate(0.0, -200.0, 0.0);
                    Entities.Add(mesh);
                }
                this.fitPoints = array3;
            }

            private (Interval, Interval) GetSliceIntervals(int a)
            {
                // The section interval depends on the crossing points from the slice interval, so
                // the slice interval must be computed first.
                Interval item = GetSliceInterval(a, out var points);
                return (GetSectionInterval(a, points), item);
            }

            internal static Point3D IntersectAtZ(LinearPath a, double b)
            {
                // Only the first plane crossing is returned. null means the path never reaches
                // that height.
                List<Point3D> list = a.PlaneIntersect(new Plane(new Point3D(0.0, 0.0, b), Vector3D.AxisZ));
                if (list.Count > 0)
                {
                    return list[0];
                }
                return null;
            }
        }
    }
}
