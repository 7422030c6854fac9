/*
 * Spatial lookup for mesh triangles, plus a node type that keeps per-node links, angle, normal and
 * a New/Old/Removed state. Partitioning scales vertex coordinates by 1/cellSize so that each
 * integer step is one grid cell. It sizes a one- to three-dimensional grid over the floored
 * bounding box of the chosen coordinate axes. Each triangle index is then added to every cell that
 * its epsilon-widened axis-aligned box overlaps. Afterwards a point is mapped to a clamped cell
 * index to fetch that cell's triangle list, and ForEachIn visits every index combination drawn
 * from per-axis ranges.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using QuaviRio.Utility;
using Eyeshot;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaviRio.Topology
{
    public class PNode
    {
        public readonly int Id;

        // stored as index because one node can generate a vertex only once (for now)
        public int PrevId;
        public int NextId;
        public int VertexId;

        // node's angle at 'mid'
        public double Angle;

        // normal of 'prev' component at "prev"
        public Vector3D Normal;

        #region NodeState (New, Old, Removed)

        PNodeState state;

        public bool IsNew { get { return state == PNodeState.New; } }
        public bool IsRemoved { get { return state == PNodeState.Removed; } }
        public bool IsOld { get { return state == PNodeState.Old; } }

        /// <summary>
        /// SetRemoved is accepted from any state, while SetNew and SetOld throw once it has run, so
        /// Removed is final for a node.
        /// </summary>
        public void SetRemoved()
        {
            state = PNodeState.Removed;
        }

        public void SetNew()
        {
            if (state == PNodeState.Removed) {
                throw new InvalidOperationException();
            }
            state = PNodeState.New;
        }

        public void SetOld()
        {
            if (state == PNodeState.Removed) {
                throw new InvalidOperationException();
            }
            state = PNodeState.Old;
        }

        #endregion

        /// <summary>
        /// With setNew false the state stays at the default value of PNodeState until SetNew or
        /// SetOld is called.
        /// </summary>
        public PNode(int id, int vertexIndex, bool setNew)
        {
            VertexId = vertexIndex;
            Id = id;
            if (setNew) SetNew();
        }
    }

    public class Partitioning
    {
        [Flags]
        public enum Mode
        {
            X, Y, Z,
            XY, XZ, YZ,
            XYZ
        }

        public readonly Mode PartitionMode;

        public readonly SArray<List<int>> Cells;
        public readonly int Rank;

        public readonly double ScaleFactor;
        public readonly Point3D BoxMin;
        public readonly Point3D BoxMax;

        /// <summary>
        /// Applied to scaled coordinates, so it is a fraction of a cell and not of a world unit.
        /// </summary>
        public const double epsilon = 0.000001;

        /// <summary>
        /// Entry i names the Point3D component (0 = x, 1 = y, 2 = z) that feeds grid axis i; for
        /// Mode.XZ it is {0, 2}, so grid axis 1 reads z.
        /// </summary>
        public int[] MappedComponents;

        /// <summary>
        /// Grid axis i reads point component i directly, so the default rank 2 uses x and y, and
        /// rank 3 adds z; any rank outside 1..3 throws.
        /// </summary>
        Partitioning(ViewportLayout vp, Mesh m, double cellSize, int rank = 2)
        {
            if (rank <= 0 || rank > 3) {
                throw new ArgumentException(Localization.FromId("COOR_MSG_049", rank));
            }

            ScaleFactor = 1.0 / cellSize;
            Rank = rank;

            // build the grid according to component mapping
            var (bbMin, bbMax) = m.Vertices.GetBoundingBox();

            bbMin *= ScaleFactor;
            bbMax *= ScaleFactor;

            int[] mins = new int[rank];
            int[] lengths = new int[rank];

            // Grid extent per axis runs from the floored scaled minimum to the floored scaled
            // maximum, inclusive.
            for (int i = 0; i < Rank; i++) {
                mins[i] = bbMin[i].floor();
                lengths[i] = bbMax[i].floor() - mins[i] + 1;
            }

            Cells = new SArray<List<int>>(mins, lengths);

            foreach (var triIndex in m.Triangles.Indices()) {
                var tri = m.Triangles[triIndex];

                // generate expanded triangle
                var t0 = m.Vertices[tri.V1] * ScaleFactor;
                var t1 = m.Vertices[tri.V2] * ScaleFactor;
                var t2 = m.Vertices[tri.V3] * ScaleFactor;

                IEnumerable<int>[] ranges = new IEnumerable<int>[Rank];

                for (int i = 0; i < Rank; i++) {
                    // get bounding box of triangle (in current plane)
                    (int pmin, int pmax) = Cells.GetInterval(i);

                    var sorted = new double[] { t0[i], t1[i], t2[i] }.OrderBy(v => v);
                    // Widening by epsilon before flooring lets a triangle lying exactly on a cell
                    // border also land in the neighbouring cell, and clamping keeps the range
                    // inside the grid.
                    int bbMinX = (sorted.First() - epsilon).floor().Clamp((pmin, pmax));
                    int bbMaxX = (sorted.Last() + epsilon).floor().Clamp((pmin, pmax));

                    ranges[i] = Enumerable.Range(bbMinX, bbMaxX - bbMinX + 1);
                }

                // Ranks above the current one are skipped by continue, so rank 1 fills x cells,
                // rank 2 fills (x, y) cells and rank 3 fills (x, y, z) cells.
                foreach (int x in ranges[0]) {
                    if (Rank == 1) {
                        Cells.GetAndInitIfNull(x).Add(triIndex);
                        continue;
                    }

                    foreach (int y in ranges[1]) {
                        if (Rank == 2) {
                            Cells.GetAndInitIfNull(x, y).Add(triIndex);
                            continue;
                        }

                        foreach (int z in ranges[2]) {
                            Cells.GetAndInitIfNull(x, y, z).Add(triIndex);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Constructs the partitioning aka hierarchical grid.
        /// </summary>
        /// <param name="triangles">Array of faces, only vertex indices are used.</param>
        /// <param name="vertices">Vertices of mesh.</param>
        /// <param name="cellSize">All cells will be of edge length 'cellSize'.</param>
        /// <param name="mode">Component mapping, uses MappedComponents.</param>
        public Partitioning(IndexTriangle[] triangles, Point3D[] vertices, double cellSize, Mode mode)
        {

            // build component maps
            int[] mapping;

            switch (mode) {
                case Mode.X: mapping = new[] { 0 }; break;
                case Mode.Y: mapping = new[] { 1 }; break;
                case Mode.Z: mapping = new[] { 2 }; break;
                case Mode.XY: mapping = new[] { 0, 1 }; break;
                case Mode.XZ: mapping = new[] { 0, 2 }; break;
                case Mode.YZ: mapping = new[] { 1, 2 }; break;
                case Mode.XYZ: mapping = new[] { 0, 1, 2 }; break;
                default: throw new InvalidOperationException();
            }
            MappedComponents = mapping;

            PartitionMode = mode;
            Rank = mapping.Length;
            ScaleFactor = 1.0 / cellSize;

            (BoxMin, BoxMax) = vertices.GetBoundingBox();

            // create grid
            int[] mins = new int[Rank];
            int[] lengths = new int[Rank];

            for (int i = 0; i < Rank; i++) {
                int realComponent = mapping[i];

                // With cellSize 0.5 the scale is 2; a box x range of -0.3..1.2 becomes -0.6..2.4,
                // floored to -1 and 2, giving 2 - (-1) + 1 = 4 cells with indices -1..2.
                int min = (BoxMin[realComponent] * ScaleFactor).floor();
                int max = (BoxMax[realComponent] * ScaleFactor).floor();

                mins[i] = min;
                lengths[i] = max - min + 1;
            }

            // create grid
            Cells = new SArray<List<int>>(mins, lengths);
            // The per-axis bounds are read once here instead of being fetched again for every
            // triangle.
            var intervalBounds = new (int minBound, int maxBound)[Rank];
            for (int i = 0; i < Rank; i++) {
                intervalBounds[i] = Cells.GetInterval(i);
            }

            // partition triangles
            var expandedVertices = vertices.Select(v => v * ScaleFactor).ToArray();

            foreach (var triIndex in triangles.Indices()) {
                var tri = triangles[triIndex];
                Point3D[] rtri = new Point3D[3] {
                    expandedVertices[tri.V1],
                    expandedVertices[tri.V2],
                    expandedVertices[tri.V3],
                };

                int[] bbMin = new int[Rank];
                int[] bbMax = new int[Rank];

                // for all real components used
                for (int i = 0; i < Rank; i++) {
                    var p = rtri.Select(t => t[mapping[i]]).ToArray();

                    // get bounding box of triangle (in current plane)
                    (int pmin, int pmax) = intervalBounds[i];

                    // With scaled x values 1.8, 2.0 and 2.2, the minimum gives floor(1.799999) = 1
                    // and the maximum gives floor(2.200001) = 2, so the triangle goes into cells 1
                    // and 2. An exact minimum of 2.0 would still reach cell 1.
                    bbMin[i] = (p.Min() - epsilon).floor().Clamp((pmin, pmax));
                    bbMax[i] = (p.Max() + epsilon).floor().Clamp((pmin, pmax));
                }

                // populate tiles in plane
                switch (Rank) {
                    case 1:
                        for (int x = bbMin[0]; x <= bbMax[0]; x++) {
                            Cells.GetAndInitIfNull(x).Add(triIndex);
                        }
                        break;
                    case 2:
                        for (int x = bbMin[0]; x <= bbMax[0]; x++) {
                            for (int z = bbMin[1]; z <= bbMax[1]; z++) {
                                Cells.GetAndInitIfNull(x, z).Add(triIndex);
                            }
                        }
                        break;
                    case 3:
                        for (int x = bbMin[0]; x <= bbMax[0]; x++) {
                            for (int y = bbMin[1]; y <= bbMax[1]; y++) {
                                for (int z = bbMin[2]; z <= bbMax[2]; z++) {
                                    Cells.GetAndInitIfNull(x, y, z).Add(triIndex);
                                }
                            }
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// indexRanges needs at least Cells.Rank entries, one sequence of indices per grid axis,
        /// and the last axis varies fastest.
        /// </summary>
        public void ForEachIn(IEnumerable<int>[] indexRanges, Action<int[]> action)
        {
            _forEach(0, new int[Cells.Rank], indexRanges, action);
        }
        /// <summary>
        /// Recurses one level per axis and writes the current index into a single shared array. The
        /// action gets that same array on every call, so it must copy it to keep an index.
        /// </summary>
        void _forEach(int level, int[] indexTemp, IEnumerable<int>[] indexRanges, Action<int[]> action)
        {
            foreach (int i in indexRanges[level]) {
                indexTemp[level] = i;
                if (level == Cells.Rank - 1) {
                    action(indexTemp);
                }
                else {
                    _forEach(level + 1, indexTemp, indexRanges, action);
                }
            }
        }

        public List<int> GetCell(Point3D p)
        {
            return Cells[getIndex(p).ToArray()];
        }

        /// <summary>
        /// Each mapped component is scaled and floored, then clamped per axis. Points outside the
        /// box therefore map to the nearest border cell; with scale 2 and x range -1..2, x = 5
        /// gives 10, clamped to 2.
        /// </summary>
        int[] getIndex(Point3D p)
        {
            int len = Cells.Rank;

            int[] idx = new int[len];

            for (int i = 0; i < len; i++) {
                int realComponent = MappedComponents[i];

                idx[i] = Cells.ClampIndex(
                    (int)Math.Floor(p[realComponent] * ScaleFactor), i);
            }

            return idx;
        }

        /// <summary>
        /// Turns the clamped cell index of a point into one sequential index, in row- or
        /// column-major order as the flag selects.
        /// </summary>
        int getSeqIndex(bool indexColumnMajor, Point3D p)
        {
            return Cells.GetSeqIndex(indexColumnMajor, getIndex(p));
        }

        Point3D scaleVertex(Point3D p)
        {
            return p * ScaleFactor;
        }
    }
}
