/*
 * Stores a triangle mesh as index triangles and points, and derives adjacency from it: neighbour
 * vertices, incident triangles, and the forward and reverse directed edges of each vertex. That
 * adjacency drives budget-limited flood grouping of vertices, boundary loop tracing, several
 * Laplacian smoothing passes and sparse Poisson solves that re-fit interior vertices. The
 * constructors copy the triangles and points and then build the adjacency through GetOneRings,
 * which every later method reads, so ComputeOneRings must run again after Triangles change.
 * Triangle normals come from the constructors or CompileTriangleNormals. In this class
 * VertexNormals is filled only by CompileVertexNormals, which the normal-tested smoothing variants
 * and hole tracing depend on. Reinterpolate chains a uniform solve, a normal re-estimation and a
 * cotangent solve for each vertex group, and rewrites Vertices after each stage that succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra.Double.Solvers;
using QuaviRio.Utility;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace QuaviRio.Topology
{
    /// <summary>
    /// Every per-vertex list is indexed like Vertices, and TriangleNormals is indexed like
    /// Triangles, so any method that replaces Vertices or Triangles leaves the other lists aligned
    /// only if it rebuilds them.
    /// </summary>
    public class TopologyData
    {
        /// <summary>
        /// The winding order of each triple decides which directed edges go into FwdEdges and
        /// RevEdges, and therefore which way boundary loops run.
        /// </summary>
        public List<IndexTriangle> Triangles;
        public List<Point3D> Vertices;
        /// <summary>
        /// One normal per triangle, index-aligned with Triangles. The constructors leave it unset
        /// when onlyTopology is true.
        /// </summary>
        public List<Vector3D> TriangleNormals;
        /// <summary>
        /// One unit normal per vertex. Neither constructor sets it; it exists only after
        /// CompileVertexNormals or ComputeHoles.
        /// </summary>
        public List<Vector3D> VertexNormals;

        /// <summary>
        /// For each vertex, the vertices that share at least one triangle with it. A vertex never
        /// appears in its own set, because GetOneRings rejects triangles that repeat an index.
        /// </summary>
        public List<SortedSet<int>> R1Vertices;
        /// <summary>
        /// For each vertex, the indices of the triangles that use it.
        /// </summary>
        public List<SortedSet<int>> R1Triangles;
        /// <summary>
        /// FwdEdges[i] holds every j for which some triangle runs i→j in its winding. RevEdges[i]
        /// holds every j for which some triangle runs j→i.
        /// </summary>
        public List<SortedSet<int>> FwdEdges;
        public List<SortedSet<int>> RevEdges;

        /// <summary>
        /// Closed boundary loops found by ComputeHoles, one Hole each.
        /// </summary>
        public List<Hole> Holes;

        /// <summary>
        /// Optional viewport, read only when ComputeHoles hits a dead end and draws markers. When
        /// it is null, the null-conditional calls draw nothing.
        /// </summary>
        public ViewportLayout vp;

        /// <summary>
        /// Each seed starts with budget maxDistance+1, so a vertex d edges from a seed is labelled
        /// while maxDistance+1−d &gt; 0. For example, maxDistance 2 labels the seed, its ring and
        /// the ring beyond it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<List<int>> GetGroupings(IList<int> seedPoints, int maxDistance)
        {
            // The grouper is built fresh for every call because Compute leaves its per-vertex
            // state used up.
            VertexGrouper helper = new VertexGrouper(this, seedPoints, maxDistance);
            return helper.Compute();
        }

        /// <summary>
        /// Every vertex with a positive weight becomes a seed whose budget is its weight. A weight
        /// w labels vertices up to w−1 edges away, and weights needs an entry for every vertex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<List<int>> GetGroupings(int[] weights)
        {
            VertexGrouper helper = new VertexGrouper(this, weights);
            return helper.Compute();

        }

        /// <summary>
        /// Besides the groups, returns for each group the vertices one edge beyond its reach: they
        /// were reached with zero budget and never labelled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<List<int>> GetGroupingsWithBoundaries(IList<int> seedPoints, int maxDistance, out List<List<int>> boundaries)
        {
            VertexGrouper helper = new VertexGrouper(this, seedPoints, maxDistance);
            var result = helper.Compute();
            // GetBoundaries reads the states and budgets that Compute left, so it has to come
            // after Compute.
            boundaries = helper.GetBoundaries();
            return result;
        }


        /// <summary>
        /// One-shot flood helper. Compute mutates states, nextVLevel and labels, and GetBoundaries
        /// interprets what Compute left behind.
        /// </summary>
        private class VertexGrouper
        {
            /// <summary>
            /// Queued stops a vertex from being added twice to the pending level. GetBoundaries
            /// also borrows it as a temporary duplicate marker.
            /// </summary>
            private enum VertexState : byte
            {
                Unvisited = 0,
                Visited = 1,
                Queued = 2
            }

            int vertexCount;

            TopologyData topology;
            VertexState[] states;
            /// <summary>
            /// Remaining budget per vertex. A vertex with 0 was reached but is neither labelled nor
            /// expanded. A value only rises, when a neighbour offers a larger budget.
            /// </summary>
            int[] nextVLevel;
            /// <summary>
            /// Group index per vertex, -1 while unlabelled. MergeIntoCurrent keeps these numbers
            /// equal to positions in groups.
            /// </summary>
            int[] labels;

            List<List<int>> groups;

            List<List<int>> boundaries;

            IList<int> seeds;
            /// <summary>
            /// Index of the group being flooded; during a flood it always equals groups.Count − 1.
            /// </summary>
            int currentLabel;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public VertexGrouper(TopologyData topology, IList<int> seedPoints, int maxDistance)
            {
                // Vertex count fixes the size of every per-vertex array, so seed indices must lie
                // below it.
                vertexCount = topology.Vertices.Count;


                this.topology = topology;
                seeds = seedPoints;
                labels = new int[vertexCount];
                states = new VertexState[vertexCount];
                nextVLevel = new int[vertexCount];
                // -1 marks unlabelled. The budgets in nextVLevel start at the int default 0, so
                // only seeds carry budget at first.
                for (int i = 0; i < vertexCount; ++i)
                {
                    labels[i] = -1;
                }
                // Repeated seeds just set the same budget again.
                for (int i = 0; i < seedPoints.Count; ++i)
                {
                    int seed = seedPoints[i];
                    nextVLevel[seed] = maxDistance + 1;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public VertexGrouper(TopologyData topology, IList<int> weights)
            {
                vertexCount = topology.Vertices.Count;


                this.topology = topology;
                // Seeds are collected in ascending vertex order, so floods start from the
                // lowest-numbered positive-weight vertex first.
                seeds = new List<int>();
                for (int i = 0; i < vertexCount; ++i)
                {
                    if (weights[i] > 0)
                    {
                        seeds.Add(i);
                    }
                }
                labels = new int[vertexCount];
                states = new VertexState[vertexCount];
                // ToArray makes a new array, so raising budgets during Compute leaves the caller's
                // weights untouched.
                nextVLevel = weights.ToArray();
                for (int i = 0; i < vertexCount; ++i)
                {
                    labels[i] = -1;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public List<List<int>> Compute()
            {
                // Groups restart empty, and currentLabel goes back to -1 so that the first seed's
                // increment makes it 0.
                groups = new List<List<int>>();
                currentLabel = -1;
                // Level-by-level breadth-first search: queue collects the next level while current
                // is walked.
                List<int> queue = new List<int>();
                List<int> current = new List<int>();

                void Enqueue(List<int> list, int v)
                {
                    list.Add(v);
                    states[v] = VertexState.Queued;
                }

                // Handles one dequeued vertex: labels it or merges its old group into the current
                // one, then offers its neighbours the budget minus one.
                void Process(int v)
                {
                    states[v] = VertexState.Visited;
                    // Zero budget: the vertex is marked reached but stays unlabelled and
                    // unexpanded. GetBoundaries reports exactly these vertices.
                    if (nextVLevel[v] == 0)
                    {
                        return;
                    }
                    // An unlabelled vertex joins the group being flooded.
                    if (labels[v] == -1)
                    {
                        labels[v] = currentLabel;
                        groups[currentLabel].Add(v);
                    }
                    else if (labels[v] != currentLabel)
                    {
                        // A vertex labelled by an earlier flood is processed again only after this
                        // flood raised its budget. Its whole earlier group then folds into the
                        // current one.
                        MergeIntoCurrent(labels[v]);
                    }
                    foreach (int neighbor in topology.R1Vertices[v])
                    {
                        // A vertex with budget 3 lifts any neighbour below 2 up to 2. A Visited
                        // neighbour that gains budget is reset to Unvisited so it is expanded
                        // again with the larger budget. A Queued one keeps its place and reads the
                        // new value when processed.
                        if (nextVLevel[neighbor] < nextVLevel[v] - 1)
                        {
                            nextVLevel[neighbor] = nextVLevel[v] - 1;
                            if (states[neighbor] != VertexState.Queued)
                            {
                                states[neighbor] = VertexState.Unvisited;
                            }
                        }
                        // Only Unvisited vertices are queued, which keeps each vertex at most once
                        // in a level.
                        if (states[neighbor] == VertexState.Unvisited)
                        {
                            Enqueue(queue, neighbor);
                        }
                    }
                }

                // A seed already labelled by an earlier flood adds no group of its own.
                foreach (int startV in seeds)
                {
                    if (labels[startV] == -1)
                    {
                        // Adding the list before incrementing keeps currentLabel equal to the last
                        // group index.
                        groups.Add(new List<int>());
                        currentLabel++;
                        Enqueue(queue, startV);

                        while (queue.Count > 0)
                        {
                            // After the swap, current holds the level to process and queue holds
                            // the already processed list. The Clear then empties it to collect the
                            // next level.
                            QuaviRio.Utility.Utils.Swap(ref queue, ref current); // swap queues
                            queue.Clear();
                            foreach (int v in current)
                            {
                                Process(v);
                            }

                        }
                    }
                }
                return groups;
            }

            /// <summary>
            /// Folds group label into the current group and closes the gap. Example with groups
            /// 0,1,2 and currentLabel 2, merging 0: labels 0 become 1, labels 1 drop to 0, labels 2
            /// drop to 1. groups[2] takes group 0's members, RemoveAt shifts the groups down, and
            /// currentLabel becomes 1.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            void MergeIntoCurrent(int label)
            {
                for (int i = 0; i < vertexCount; i++)
                {
                    if (labels[i] == label)
                    {
                        // Labels of the merged group jump straight to the current group's
                        // post-shift index, currentLabel − 1.
                        labels[i] = currentLabel - 1;
                    }
                    else if (labels[i] > label)
                    {
                        // Every label above the removed one, the current group's included, drops
                        // by one to match the shift RemoveAt causes.
                        labels[i]--;
                    }
                }
                // The append must happen before RemoveAt, while groups[currentLabel] still names
                // the current group.
                groups[currentLabel].AddRange(groups[label]);
                groups.RemoveAt(label);
                currentLabel--;
            }

            /// <summary>
            /// For each group, lists the zero-budget vertices adjacent to its members. A vertex
            /// next to several groups appears in each of their lists.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public List<List<int>> GetBoundaries()
            {
                boundaries = new List<List<int>>(groups.Count);
                foreach (List<int> group in groups)
                {
                    List<int> boundary = new List<int>();
                    foreach (int vertex in group)
                    {
                        foreach (int neighbor in topology.R1Vertices[vertex])
                        {
                            // Boundary vertices are neighbours of the group with zero budget that
                            // were reached but never expanded.
                            if (states[neighbor] == VertexState.Visited && nextVLevel[neighbor] == 0)
                            {
                                boundary.Add(neighbor);
                                // The temporary Queued mark stops a vertex shared by several
                                // members from being added twice to the same boundary.
                                states[neighbor] = VertexState.Queued;
                            }
                        }
                    }
                    foreach (int v in boundary)
                    {
                        // Restoring Visited lets the next group list the same vertex in its own
                        // boundary.
                        states[v] = VertexState.Visited;
                    }
                    boundaries.Add(boundary);
                }
                return boundaries;
            }
        }

        #region ForLipmanMorse
        /// <summary>
        /// Cotangent of the angle at v2 between the edges to v1 and v3. A right angle gives 0 and
        /// 60° gives about 0.577. Collinear points give a zero sine, and the division then yields
        /// an infinite or NaN result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CotAngle(Point3D v1, Point3D v2, Point3D v3)
        {
            Vector3D e1 = new Vector3D(v2, v1);
            e1.Normalize();
            Vector3D e2 = new Vector3D(v2, v3);
            e2.Normalize();
            double cos = e1 * e2;
            double angle = Math.Acos(cos);
            return cos / Math.Sin(angle);
        }

        /// <summary>
        /// Same cotangent as the overload above, and also returns the angle at v2 in radians.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CotAngle(Point3D v1, Point3D v2, Point3D v3, out double angle)
        {
            Vector3D e1 = new Vector3D(v2, v1);
            e1.Normalize();
            Vector3D e2 = new Vector3D(v2, v3);
            e2.Normalize();
            double cos = e1 * e2;
            angle = Math.Acos(cos);
            return cos / Math.Sin(angle);
        }

        /// <summary>
        /// Same cotangent, taken between two edge vectors that share their start.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double CotAngle(Vector3D e1, Vector3D e2, out double angle)
        {
            Vector3D u = e1.cc();
            u.Normalize();
            Vector3D v = e2.cc();
            v.Normalize();
            double cos = u * v;
            angle = Math.Acos(cos);
            return cos / Math.Sin(angle);
        }

        /// <summary>
        /// Builds topology from an Eyeshot mesh. With onlyTopology true, the mesh normals are left
        /// alone and TriangleNormals stays null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TopologyData(Mesh mesh, ViewportLayout vp = null, bool onlyTopology = false)
        {
            this.vp = vp;

            if (!onlyTopology)
            {
                mesh.FixNormals();
                mesh.UpdateNormals();
            }

            // Creates new IndexTriangle objects that carry only the three vertex indices of each
            // mesh triangle.
            Triangles = mesh.Triangles.Select(t => new IndexTriangle(t.V1, t.V2, t.V3)).ToList();
            // The cast reaches the Entity vertex list, and ToList gives this object its own list.
            Vertices = ((Entity)mesh).Vertices.ToList();

            // Adjacency is built before normals. It throws InvalidOperationException when any
            // triangle repeats a vertex index.
            ComputeOneRings();

            if (!onlyTopology)
            {
                // The type of the first triangle decides for the whole mesh whether normals are
                // computed from geometry or taken from mesh.Normals. This branch therefore needs
                // at least one triangle.
                if (mesh.Triangles[0] is ITriangleSupportsNormals)
                    CompileTriangleNormals();
                else
                    TriangleNormals = mesh.Normals.ToList();
            }
        }

        /// <summary>
        /// Builds topology from raw triangles and points. It always computes triangle normals and
        /// throws on zero-area triangles.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TopologyData(IList<IndexTriangle> triangles, IList<Point3D> vertices, ViewportLayout vp = null)
        {
            this.vp = vp;

            Triangles = triangles.Select(t => new IndexTriangle(t.V1, t.V2, t.V3)).ToList();
            Vertices = vertices.ToList();

            ComputeOneRings();
            CompileTriangleNormals();
        }

        /// <summary>
        /// Each vertex normal is the unweighted sum of the normals of its triangles, then
        /// normalized. Normals (0,0,1) and (1,0,0) give about (0.707,0,0.707). Needs
        /// TriangleNormals aligned with Triangles.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CompileVertexNormals()
        {
            VertexNormals = new List<Vector3D>();

            foreach (int i in Vertices.Indices()) // init vertex normals list with index-aligned zeroes
            {
                VertexNormals.Add(new Vector3D(0, 0, 0));
            }

            foreach (int tIndex in Triangles.Indices())
            {
                IndexTriangle t = Triangles[tIndex];
                Vector3D normal = TriangleNormals[tIndex];
                // Each triangle adds its normal to all three corners, so a vertex in k triangles
                // sums k vectors.
                VertexNormals[t.V1] += normal;
                VertexNormals[t.V2] += normal;
                VertexNormals[t.V3] += normal;
            }

            foreach (int vIndex in Vertices.Indices()) // normalize all normals
            {
                VertexNormals[vIndex].Normalize();
            }
        }

        /// <summary>
        /// Static helper that works on the given lists only and writes no fields. It throws
        /// InvalidOperationException for a triangle without a normal, or for a vertex whose sum is
        /// zero, which includes vertices no triangle uses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static (List<Vector3D> tri, List<Vector3D> ver) GetTriangleAndVertexNormals(IList<IndexTriangle> triangles, IList<Point3D> vertices)
        {
            List<Vector3D> tri = new List<Vector3D>();
            List<Vector3D> ver = vertices.Select(a => new Vector3D(0,0,0)).ToList();

            Vector3D normal = null;
            for(int i = 0; i < triangles.Count; ++i)
            {
                IndexTriangle t = triangles[i];
                if(!Utils.TryCalculateTriangleNormal(t, vertices, out normal))
                    throw new InvalidOperationException();

                tri.Add(normal);
                ver[t.V1] += normal;
                ver[t.V2] += normal;
                ver[t.V3] += normal;
            }

            for(int i = 0; i < vertices.Count; ++i)
            {
                var vertexNormal = ver[i];
                if(vertexNormal.IsZero)
                    throw new InvalidOperationException();
                // Normalizes the summed vector held in ver, so the returned vertex normals are
                // unit length.
                vertexNormal.Normalize();
            }

            return (tri, ver);
        }

        /// <summary>
        /// Keeps the given vertices whose boundary order is positive. The sorted set drops
        /// duplicates and returns them in ascending order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SortedSet<int> OnlyBoundaryVertices(ICollection<int> vertices)
        {
            SortedSet<int> boundary = new SortedSet<int>();
            foreach (int vertex in vertices)
            {
                if (GetBoundaryOrder(vertex) > 0)
                    boundary.Add(vertex);
            }
            return boundary;
        }

        /// <summary>
        /// Laplacian smoothing of every vertex for the given number of rounds. Boundary vertices
        /// with exactly two boundary neighbours smooth only along the boundary. data must not be
        /// longer than the adjacency lists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D[] SmoothVerticesSimple(Point3D[] data, int times, double alpha, SmoothingVariant variant = SmoothingVariant.Smooth)
        {
            // With no rounds, the input array itself is returned, not a new one.
            if (times <= 0)
                return data;

            System.Diagnostics.Stopwatch sw = new Stopwatch();
            sw.Restart();

            double t1 = sw.Elapsed.TotalMilliseconds;

            SortedSet<int>[] neighbors = new SortedSet<int>[data.Length];
            for (int i = 0; i < data.Length; ++i)
            {
                // Symmetric difference of forward and reverse targets: the neighbours joined by an
                // edge used in only one direction, which are boundary edges in a consistently
                // wound mesh.
                SortedSet<int> neighs = new SortedSet<int>(FwdEdges[i]);
                neighs.SymmetricExceptWith(RevEdges[i]);

                // Two boundary neighbours means the vertex sits on a simple boundary. It is
                // averaged with just those two and itself, so the set has three members.
                if (neighs.Count == 2)
                {
                    neighs.Add(i);
                    neighbors[i] = neighs;
                }
                else if (neighs.Count == 0) // isolated vertex
                {
                    // A zero-size difference also occurs for interior vertices, whose edges all
                    // run both ways. These average over the full one-ring.
                    neighbors[i] = R1Vertices[i];
                }
                else // more neighbors
                {
                    // More than two boundary neighbours means several boundary passages meet here,
                    // and the full one-ring is used.
                    neighbors[i] = R1Vertices[i];
                }
            }

            // The timer is read again after the neighbour sets are built, so the logged time
            // covers only the smoothing rounds.
            t1 = sw.Elapsed.TotalMilliseconds;

            Point3D[] result;

            if (variant == SmoothingVariant.Smooth)
            {
                // The Smooth variant works in single-precision floats, so every position passes
                // through float precision even where it barely moves.
                var prev3 = data.Select(a => new System.Numerics.Vector3((float)a.X, (float)a.Y, (float)a.Z)).ToArray();
                var next3 = new System.Numerics.Vector3[data.Length];

                float alphaf = (float)alpha;

                foreach (int t in Utils.range(times))
                {
                    // Each i writes only next3[i] and reads only prev3, so the parallel iterations
                    // do not interfere within a round.
                    Parallel.For(0, prev3.Length, i =>
                    {
                        var neighs = neighbors[i];
                        System.Numerics.Vector3 v_sum = System.Numerics.Vector3.Zero;
                        foreach (int neigh in neighs)
                        {
                            v_sum += prev3[neigh];
                        }
                        if (neighs.Count == 2)
                        {
                            // Algebraically equal to prev + α·((sum + prev)/3 − prev), i.e. a step
                            // toward the mean of the two neighbours and the vertex itself.
                            next3[i] = prev3[i] * (1f - alphaf + alphaf / 3f) + alphaf / 3f * v_sum;
                            return;
                        }
                        // (1−α)·p + α·mean. With α 0.5, p at x=0 and neighbours at x=1,2,3, the
                        // result is 0.5·0 + 0.5/3·6 = 1.
                        next3[i] = prev3[i] * (1f - alphaf) + alphaf / neighs.Count * v_sum;
                    });

                    // After the swap, prev3 holds the newest positions, and next3 is overwritten
                    // completely in the next round.
                    Utils.Swap(ref prev3, ref next3);
                }

                result = prev3.Select(a => new Point3D(a.X, a.Y, a.Z)).ToArray();
            }
            else
            {
                // The other variants run sequentially in double precision. A vertex moves only
                // when the sign of step·normal equals the integer value of variant; otherwise it
                // keeps its position. These variants read VertexNormals, which must already be
                // compiled.
                result = data.Select(a => new Point3D(a.X, a.Y, a.Z)).ToArray();
                Point3D[] temp = new Point3D[result.Length];

                foreach (int t in Utils.range(times))
                {
                    foreach (int i in result.Indices())
                    {
                        var neighs = neighbors[i];
                        Point3D v_mean = new Point3D(0, 0, 0);
                        foreach (int neigh in neighs)
                        {
                            v_mean += result[neigh];
                        }
                        if (neighs.Count == 2)
                        {
                            // The mean includes the vertex itself, like the Smooth formula for
                            // two-member sets.
                            v_mean = (v_mean + result[i]) * (1.0 / 3);
                        }
                        else
                        {
                            v_mean *= 1.0 / neighs.Count;
                        }
                        var step = v_mean - result[i];
                        Vector3D normal = VertexNormals[i];
                        // The numeric value of variant decides whether moves along or against the
                        // vertex normal are accepted.
                        if (Math.Sign(Vector3D.Dot(step, normal)) == (int)variant)
                            temp[i] = result[i] + alpha * step;
                        else
                            temp[i] = result[i];
                    }

                    Utils.Swap(ref result, ref temp);
                }
            }
            sw.Stop();
            // Argument {0} is the round count and {1} is the elapsed milliseconds.
            Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "SmoothVerticesSimple took {1} ms for Laplacian smoothing of {0} iterations", times, sw.Elapsed.TotalMilliseconds - t1));
            return result;
        }

        /// <summary>
        /// Smooths only the listed vertices. Every other vertex stays fixed but is still read as a
        /// neighbour. neighbors is typically the output of GetSmoothingNeighbors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D[] SmoothSpecificVertices(SortedSet<int>[] neighbors, Point3D[] data, IEnumerable<int> indices, int times, double alpha, SmoothingVariant variant = SmoothingVariant.Smooth)
        {
            System.Diagnostics.Stopwatch sw = new Stopwatch();
            sw.Restart();

            var prev = data.ccItems();
            var temp = data.ccItems();

            long t1 = sw.ElapsedMilliseconds;

            foreach (int t in Utils.range(times))
            {
                // Each listed index writes only temp[i] and reads neighbours from prev, so rounds
                // are Jacobi-style and the result does not depend on thread order.
                Parallel.ForEach(indices, i =>
                {
                    var neighs = neighbors[i];
                    Point3D v_mean = new Point3D(0, 0, 0);
                    foreach (int neigh in neighs)
                    {
                        v_mean += prev[neigh];
                    }

                    if (neighs.Count == 2)
                    {
                        // A two-member neighbour set is averaged together with the vertex itself,
                        // like in SmoothVerticesSimple.
                        v_mean = (v_mean + prev[i]) / 3;
                    }
                    else
                    {
                        v_mean /= (double)neighs.Count;
                    }

                    // The step points from the current position to the neighbour mean, and alpha
                    // scales how far along it the vertex moves.
                    Vector3D step = new Vector3D(prev[i], v_mean);
                    if (variant == SmoothingVariant.Smooth)
                    {
                        temp[i] = prev[i] + alpha * step;
                    }
                    else
                    {
                        Vector3D normal = VertexNormals[i];
                        // Non-Smooth variants accept the move only when the sign of step·normal
                        // matches the variant's integer value, using VertexNormals.
                        if (Math.Sign(step * normal) == (int)variant)
                            temp[i] = prev[i] + alpha * step;
                        else
                            temp[i] = prev[i];
                    }
                });

                // prev holds the newest positions after each swap and is what gets returned. Zero
                // rounds return prev without any pass.
                Utils.Swap(ref prev, ref temp);
            }

            sw.Stop();

            Console.WriteLine("SmoothSpecificVertices took {1} ms for Laplacian smoothing of {0} iterations", times, sw.ElapsedMilliseconds - t1);
            return prev;
        }

        /// <summary>
        /// Same neighbour rule as SmoothVerticesSimple, returned for reuse across calls. Boundary
        /// sets are new objects, but the other entries are the R1Vertices sets themselves, so
        /// callers must not modify them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SortedSet<int>[] GetSmoothingNeighbors()
        {
            int vertexCount = Vertices.Count;
            SortedSet<int>[] neighbors = new SortedSet<int>[vertexCount];

            for (int i = 0; i < vertexCount; ++i)
            {
                SortedSet<int> neighs = new SortedSet<int>(FwdEdges[i]);
                neighs.SymmetricExceptWith(RevEdges[i]);

                if (neighs.Count == 2)
                {
                    neighs.Add(i);
                    neighbors[i] = neighs;
                }
                else if (neighs.Count == 0) // isolated vertex
                {
                    neighbors[i] = R1Vertices[i];
                }
                else // more neighbors
                {
                    neighbors[i] = R1Vertices[i];
                }
            }

            return neighbors;
        }

        /// <summary>
        /// Like SmoothSpecificVertices, but each vertex has its own step factor alphas[i]. For
        /// normal-tested variants, a non-null vertexNormals takes precedence over VertexNormals.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D[] SmoothSpecificVerticesWeighted(SortedSet<int>[] neighbors, Point3D[] vertices, Point3D[] vertexNormals, IEnumerable<int> indices, int times, double[] alphas, SmoothingVariant variant = SmoothingVariant.Smooth)
        {
            System.Diagnostics.Stopwatch sw = new Stopwatch();
            sw.Restart();

            var prev = vertices.ccItems();
            var temp = vertices.ccItems();

            long t1 = sw.ElapsedMilliseconds;

            foreach (int t in Utils.range(times))
            {
                Parallel.ForEach(indices, i =>
                {
                    var neighs = neighbors[i];
                    Point3D v_mean = new Point3D(0, 0, 0);
                    foreach (int neigh in neighs)
                    {
                        v_mean += prev[neigh];
                    }


                    if (neighs.Count == 2)
                    {
                        v_mean = (v_mean + prev[i]) / 3;
                    }
                    else
                    {
                        v_mean /= (double)neighs.Count;
                    }

                    Vector3D step = new Vector3D(prev[i], v_mean);
                    if (variant == SmoothingVariant.Smooth)
                    {
                        // alphas is indexed by vertex, so it must cover every index in indices.
                        temp[i] = prev[i] + alphas[i] * step;
                    }
                    else
                    {
                        // A Point3D from vertexNormals serves directly as the normal direction in
                        // the dot product.
                        Point3D normal;
                        if (vertexNormals != null)
                            normal = vertexNormals[i];
                        else
                            normal = VertexNormals[i];

                        if (Math.Sign(Vector3D.Dot(step, normal)) == (int)variant)
                            temp[i] = prev[i] + alphas[i] * step;
                        else
                            temp[i] = prev[i];
                    }
                });

                Utils.Swap(ref prev, ref temp);
            }

            sw.Stop();

            Console.WriteLine(
                "SmoothSpecificVertices took {1} ms for Laplacian smoothing of {0} iterations",
                times,
                sw.ElapsedMilliseconds - t1
            );

            return prev;
        }
        
        /// <summary>
        /// Smooths every vertex with a positive weight (or the given indices) over the neighbours the
        /// variant names: the one-ring for Vertex, GetSmoothingNeighbors for Geometric.
        /// </summary>
        public Point3D[] SmoothSpecificVerticesWeighted(Point3D[] vertices, int times, double[] alphas, SmoothingVariant variant, IEnumerable<int> indices = null, SortedSet<int>[] neighbors = null)
        {
            // R1Vertices.ToArray puts the existing one-ring sets into a new array without copying
            // the sets.
            neighbors = neighbors ?? (variant == SmoothingVariant.Geometric ? GetSmoothingNeighbors() : R1Vertices.ToArray());
            // By default every vertex with a positive alpha is smoothed, so a zero alpha pins a
            // vertex in place.
            indices = indices ?? Utils.range(0, vertices.Length).Where(i => alphas[i] > 0).ToArray();
            return SmoothSpecificVerticesWeighted(neighbors, vertices, null, indices, times, alphas, SmoothingVariant.Smooth);
        }

        /// <summary>
        /// Static form of the weighted smoother. Indices are always the vertices with positive
        /// alpha, and normal-tested variants need vertexNormals because there is no instance
        /// fallback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Point3D[] SmoothSpecificVerticesWeighted_2(SortedSet<int>[] neighbors, Point3D[] vertices, Point3D[] vertexNormals, int times, double[] alphas, SmoothingVariant variant = SmoothingVariant.Smooth)
        {
            var indices = Utils.range(0, vertices.Length).Where(i => alphas[i] > 0).ToArray();

            System.Diagnostics.Stopwatch sw = new Stopwatch();
            sw.Restart();

            var prev = vertices.ccItems();
            var temp = vertices.ccItems();

            long t1 = sw.ElapsedMilliseconds;

            foreach (int t in Utils.range(times))
            {
                Parallel.ForEach(indices, i =>
                {
                    var neighs = neighbors[i];
                    Point3D v_mean = new Point3D(0, 0, 0);
                    foreach (int neigh in neighs)
                    {
                        v_mean += prev[neigh];
                    }


                    if (neighs.Count == 2)
                    {
                        v_mean = (v_mean + prev[i]) / 3;
                    }
                    else
                    {
                        v_mean /= (double)neighs.Count;
                    }

                    Vector3D step = new Vector3D(prev[i], v_mean);
                    if (variant == SmoothingVariant.Smooth)
                    {
                        temp[i] = prev[i] + alphas[i] * step;
                    }
                    else
                    {
                        // vertexNormals must be non-null here, since only it supplies the normal
                        // for the sign test.
                        Point3D normal = vertexNormals[i];

                        if (Math.Sign(Vector3D.Dot(step, normal)) == (int)variant)
                            temp[i] = prev[i] + alphas[i] * step;
                        else
                            temp[i] = prev[i];
                    }
                });

                Utils.Swap(ref prev, ref temp);
            }

            sw.Stop();

            Console.WriteLine(
                "SmoothSpecificVertices took {1} ms for Laplacian smoothing of {0} iterations",
                times,
                sw.ElapsedMilliseconds - t1
            );

            return prev;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("Not in fully working condition")]
        public Point3D[] SmoothVerticesCot(Point3D[] data, int times, double[] alphas)
        {
            // This smoothing tries to follow equations 7 and 9 from Smoothing by Laplacian Filter
            // It uses some assumptions for partial derivations similarly to equation 10. 

            List<SortedSet<int>> neighbors = R1Vertices;
            // Non-null only for vertices with exactly two boundary neighbours. The loop below
            // holds those vertices in place.
            SortedSet<int>[] strictNeighs = new SortedSet<int>[Vertices.Count];
            for (int i = 0; i < Vertices.Count; ++i)
            {
                SortedSet<int> neighs = new SortedSet<int>(FwdEdges[i]);
                neighs.SymmetricExceptWith(RevEdges[i]);

                if (neighs.Count == 2)
                {
                    strictNeighs[i] = neighs;
                }
            }

            // new Point3D creates separate copies, so data itself is never modified.
            var prev = data.Select(a => new Point3D(a.X, a.Y, a.Z)).ToArray();
            var temp = data.Select(a => new Point3D(a.X, a.Y, a.Z)).ToArray();

            for (int t = 0; t < times; ++t)
            {
                for (int i = 0; i < prev.Length; ++i)
                {
                    // Zero-alpha vertices are written in neither buffer, so both keep the input
                    // position through every swap.
                    if (alphas[i] == 0)
                    {
                        continue;
                    }

                    if (strictNeighs[i] != null)
                    {
                        temp[i] = prev[i].cc();
                        continue;
                    }
                    var neighs = neighbors[i];

                    Point3D delXTilde = new Point3D(0, 0, 0);
                    double sum = 0;
                    foreach (int n in neighs)
                    {
                        double cot_sum = 0;

                        // Triangles on edge i–n. The corner m opposite that edge in each triangle
                        // adds the cotangent of its angle. Two equilateral triangles give 2 ×
                        // 0.577 ≈ 1.155.
                        var comTris = GetCommonTriangles(i, n);


                        int countComTris = 0;
                        foreach (int j in comTris)
                        {
                            ++countComTris;
                            var m = GetThirdVertex(j, i, n);
                            var cot = CotAngle(prev[i], prev[m], prev[n]);
                            cot_sum += cot;
                        }

                        sum += cot_sum;
                        delXTilde += cot_sum * prev[n];
                    }
                    // A non-positive total weight, as wide opposite angles can produce, leaves the
                    // vertex where it was.
                    if (sum <= 0)
                    {
                        temp[i] = prev[i].cc();
                        continue;
                    }
                    // Dividing by the total weight gives the cotangent-weighted neighbour mean.
                    // Subtracting the position turns it into the step applied with alphas[i].
                    delXTilde /= sum;
                    delXTilde -= prev[i];


                    temp[i] = prev[i] + alphas[i] * delXTilde;
                }

                // Manual buffer swap: prev holds the newest round for the next pass and for the
                // return.
                var tempp = prev;
                prev = temp;
                temp = tempp;
            }

            return prev;
        }

        /// <summary>
        /// Neighbour count minus triangle count. An interior vertex with 6 triangles and 6
        /// neighbours gives 0. A boundary vertex with 3 triangles and 4 neighbours gives 1, and a
        /// vertex where two boundary gaps meet gives 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetBoundaryOrder(int i)
        {
            int tris = R1Triangles[i].Count;
            return R1Vertices[i].Count - tris;
        }

        /// <summary>
        /// Targets of edges leaving i whose reverse no triangle uses: boundary edges leaving i in
        /// winding direction. ComputeHoles follows these.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SortedSet<int> GetBoundaryFwdEdges(int i)
        {
            SortedSet<int> edges = new SortedSet<int>(FwdEdges[i]);
            edges.ExceptWith(RevEdges[i]);
            return edges;
        }

        /// <summary>
        /// Sources of edges entering i whose reverse no triangle uses: boundary edges arriving at
        /// i.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SortedSet<int> GetBoundaryRevEdges(int i)
        {
            SortedSet<int> edges = new SortedSet<int>(RevEdges[i]);
            edges.ExceptWith(FwdEdges[i]);
            return edges;
        }

        /// <summary>
        /// Intersection of both triangle fans, i.e. the triangles that contain both vertices. The
        /// -1 guard lets a failed GetThirdVertex result be passed straight in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SortedSet<int> GetCommonTriangles(int a, int b)
        {
            if (a == -1 || b == -1)
            {
                return new SortedSet<int>();
            }

            SortedSet<int> res = new SortedSet<int>(R1Triangles[a]);
            res.IntersectWith(R1Triangles[b]);
            return res;
        }

        /// <summary>
        /// Accepts a and b in either order. For T=(5,7,9), a=7 and b=5, the V2 branch matches V1
        /// and returns 9. Returns -1 when a equals b or the triangle lacks either vertex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetThirdVertex(int tri, int a, int b)
        {
            if (a == b)
                return -1;

            IndexTriangle T = Triangles[tri];

            if (T.V1 == a)
            {
                if (T.V3 == b)
                    return T.V2;
                if (T.V2 == b)
                    return T.V3;

                return -1;
            }

            if (T.V2 == a)
            {
                if (T.V1 == b)
                    return T.V3;
                if (T.V3 == b)
                    return T.V1;

                return -1;
            }

            if (T.V3 == a)
            {
                if (T.V2 == b)
                    return T.V1;
                if (T.V1 == b)
                    return T.V2;

                return -1;
            }

            return -1;
        }

        /// <summary>
        /// Returns the two other corners in winding order, starting after v. For T=(4,8,6) and v=8
        /// that is (6,4). Throws InvalidOperationException when v is not a corner.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public (int v0, int v1) GetOpposingEdge(int t, int v)
        {
            IndexTriangle T = Triangles[t];

            if (v == T.V1)
            {
                return (T.V2, T.V3);
            }

            if (v == T.V2)
            {
                return (T.V3, T.V1);
            }

            if (v == T.V3)
            {
                return (T.V1, T.V2);
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Same as the overload above, but takes the triangle itself instead of its index.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public (int v0, int v1) GetOpposingEdge(IndexTriangle T, int v)
        {
            if (v == T.V1)
            {
                return (T.V2, T.V3);
            }

            if (v == T.V2)
            {
                return (T.V3, T.V1);
            }

            if (v == T.V3)
            {
                return (T.V1, T.V2);
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Unweighted average direction of the vertex's triangle normals. Returns null for a vertex
        /// no triangle uses, and throws when normalizing does not give a unit vector, e.g. when
        /// opposite normals cancel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Vector3D GetVertexNormal(int v)
        {
            Vector3D normal = new Vector3D(0, 0, 0);
            var ring = R1Triangles[v];
            if (ring.Count == 0)
                return null;

            foreach (int t in ring)
            {
                normal += TriangleNormals[t];
            }
            normal.Normalize();

            if (!normal.IsUnit)
                throw new InvalidOperationException();

            return normal;
        }

        /// <summary>
        /// Replaces TriangleNormals with normals computed from the current Vertices. Throws when
        /// any triangle yields a zero normal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CompileTriangleNormals()
        {
            TriangleNormals = new List<Vector3D>(Triangles.Count);

            for (int t = 0; t < Triangles.Count; ++t)
            {
                Vector3D normal = GetTriangleNormal(t);

                if (normal.IsZero)
                    throw new InvalidOperationException();

                TriangleNormals.Add(normal);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when Utils.TryCalculateTriangleNormal reports failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Vector3D GetTriangleNormal(int t)
        {
            Vector3D normal = null;
            if (!Utils.TryCalculateTriangleNormal(Triangles[t], Vertices, out normal))
                throw new InvalidOperationException("Attempted to calculate the triangle normal of a zero area triangle.");

            return normal;
        }

        /// <summary>
        /// Replaces all four adjacency lists together, so they always describe the same Triangles
        /// and vertex count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ComputeOneRings()
        {
            (R1Vertices, R1Triangles, FwdEdges, RevEdges) = GetOneRings(Triangles, Vertices.Count);
        }

        /// <summary>
        /// Checks the triangles, then builds neighbour vertices, incident triangles, forward edges
        /// and reverse edges in one pass each.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static (List<SortedSet<int>> vertices, List<SortedSet<int>> triangles, List<SortedSet<int>> fwdEdges, List<SortedSet<int>> revEdges)
            GetOneRings(IList<IndexTriangle> triangles, int vertexCount)
        {
            int VC = vertexCount;
            var Ts = triangles;

            if (!TrianglesHaveValidVertexIndices(Ts))
                throw new InvalidOperationException();

            return (GetOneRingVertices(Ts, VC), GetOneRingTriangles(Ts, VC), GetForwardEdges(Ts, VC), GetReverseEdges(Ts, VC));
        }

        /// <summary>
        /// Rejects only triangles that repeat an index. Indices at or beyond vertexCount are not
        /// checked here and fail later in the builders with an out-of-range exception from the list
        /// indexer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TrianglesHaveValidVertexIndices(IList<IndexTriangle> triangles)
        {
            foreach (var t in triangles)
            {
                if (t.V1 == t.V2 || t.V1 == t.V3 || t.V2 == t.V3)
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Triangle (2,5,7) adds 5 and 7 to vertex 2, 7 and 2 to vertex 5, and 2 and 5 to vertex 7.
        /// The sets absorb edges shared by several triangles.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SortedSet<int>> GetOneRingVertices(IList<IndexTriangle> triangles, int vertexCount)
        {
            List<SortedSet<int>> result = new List<SortedSet<int>>(vertexCount);
            for (int v = 0; v < vertexCount; ++v)
            {
                result.Add(new SortedSet<int>());
            }

            for (int t = 0; t < triangles.Count; ++t)
            {
                IndexTriangle T = triangles[t];
                result[T.V1].Add(T.V2); result[T.V1].Add(T.V3);
                result[T.V2].Add(T.V3); result[T.V2].Add(T.V1);
                result[T.V3].Add(T.V1); result[T.V3].Add(T.V2);
            }
            return result;
        }

        /// <summary>
        /// Triangle t is added to the set of each of its three corners.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SortedSet<int>> GetOneRingTriangles(IList<IndexTriangle> triangles, int vertexCount)
        {
            List<SortedSet<int>> result = new List<SortedSet<int>>(vertexCount);
            for (int v = 0; v < vertexCount; ++v)
            {
                result.Add(new SortedSet<int>());
            }

            for (int t = 0; t < triangles.Count; ++t)
            {
                IndexTriangle T = triangles[t];
                result[T.V1].Add(t);
                result[T.V2].Add(t);
                result[T.V3].Add(t);
            }

            return result;
        }

        /// <summary>
        /// Triangle (2,5,7) records 2→5, 5→7 and 7→2, stored under the source vertex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SortedSet<int>> GetForwardEdges(IList<IndexTriangle> triangles, int vertexCount)
        {
            List<SortedSet<int>> result = new List<SortedSet<int>>(vertexCount);
            for (int v = 0; v < vertexCount; ++v)
            {
                result.Add(new SortedSet<int>());
            }

            for (int t = 0; t < triangles.Count; ++t)
            {
                IndexTriangle T = triangles[t];
                result[T.V1].Add(T.V2);
                result[T.V2].Add(T.V3);
                result[T.V3].Add(T.V1);
            }

            return result;
        }

        /// <summary>
        /// Triangle (2,5,7) stores 7 under 2, 2 under 5 and 5 under 7, the source of each incoming
        /// edge. An interior edge shared by two consistently wound triangles appears forward from
        /// one and reverse from the other, so it cancels in boundary tests.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<SortedSet<int>> GetReverseEdges(IList<IndexTriangle> triangles, int vertexCount)
        {
            List<SortedSet<int>> result = new List<SortedSet<int>>(vertexCount);
            for (int v = 0; v < vertexCount; ++v)
            {
                result.Add(new SortedSet<int>());
            }

            for (int t = 0; t < triangles.Count; ++t)
            {
                IndexTriangle T = triangles[t];
                result[T.V1].Add(T.V3);
                result[T.V2].Add(T.V1);
                result[T.V3].Add(T.V2);
            }

            return result;
        }

        /// <summary>
        /// Traces closed boundary loops by following boundary forward edges and stores each one as
        /// a Hole. At the first dead end it returns false, keeping the loops already found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ComputeHoles()
        {
            // Vertex normals define the tangent frame used to choose between several candidates.
            // This call needs TriangleNormals to be present.
            CompileVertexNormals();
            Holes = new List<Hole>();

            List<int> toBeVisited = new List<int>();

            foreach (int v in Vertices.Indices())
            {
                // A vertex is queued once per boundary passage, e.g. twice for order 2, so it can
                // lie on two loops.
                for (int order = GetBoundaryOrder(v); order > 0; --order)
                {
                    toBeVisited.Add(v);
                }
            }

            while (toBeVisited.Count > 0)
            {
                // The loop starts from the first remaining entry. That entry stays in the list
                // until the walk returns to it, which is how the loop closes.
                int v = toBeVisited[0];

                List<int> hole = new List<int> { v };
                int lastPrev = -1;

                int prev = -1;
                int next = -1;

                while (next != v)
                {
                    int num = hole.Count;
                    // lastPrev is the vertex before prev, or -1 on the first step.
                    lastPrev = num > 1 ? hole[num - 2] : -1;
                    prev = hole[num - 1];

                    next = -1;
                    SortedSet<int> boundaryNeighs = GetBoundaryFwdEdges(prev);
                    // Only boundary successors with unused passages qualify. Enumerable.Intersect
                    // keeps the sorted order of boundaryNeighs.
                    List<int> candidates = boundaryNeighs.Intersect(toBeVisited).ToList();
                    if (candidates.Count > 0)
                    {
                        // With one candidate, or on the first step with no direction to compare,
                        // the lowest-numbered candidate is taken.
                        if (candidates.Count == 1 || lastPrev == -1)
                        {
                            next = candidates.First();
                        }
                        else
                        {
                            // Opposite edges of every triangle around prev. Each runs in winding
                            // order, so chaining them by matching v1 to v0 walks around prev.
                            List<(int v0, int v1)> edgesToBoundary = R1Triangles[prev].Select(t => GetOpposingEdge(t, prev)).ToList();

                            int searched = lastPrev;
                            // Starting from lastPrev, the walk steps through the fan until it
                            // lands on a boundary forward neighbour of prev. That vertex is then
                            // removed from the candidates.
                            do
                            {
                                searched = edgesToBoundary.First(e => e.v1 == searched).v0;
                            } while (!boundaryNeighs.Contains(searched));

                            candidates.Remove(searched);

                            if (candidates.Count > 1) // use angle to choose which promising vertex is picked next
                            {
                                Vector3D normal = VertexNormals[prev];
                                Point3D curr_v = Vertices[prev];
                                Point3D prev_v = Vertices[lastPrev];


                                // x1 is the direction toward lastPrev projected onto the plane
                                // normal to prev's vertex normal. y1 = normal × x1 completes a
                                // right-handed frame, and the Align3D maps it onto XY.
                                Vector3D currp = new Vector3D(curr_v, prev_v);
                                Vector3D x1 = currp - normal * (normal * currp);
                                x1.Normalize();
                                Vector3D y1 = Vector3D.Cross(normal, x1);
                                Align3D ali = new Align3D(new devDept.Geometry.Plane(Point3D.Origin, x1, y1), devDept.Geometry.Plane.XY);


                                // Angles are measured from x1 toward y1 in [0, 2π). The smallest
                                // wins: the first candidate met turning counterclockwise about the
                                // normal from the direction back to lastPrev.
                                double best_angle = 2 * Math.PI;
                                int best_cand = -1;
                                foreach (int cand in candidates)
                                {
                                    var canD = Vertices[cand] - curr_v;
                                    var trnCandD = ali * canD;
                                    trnCandD.Z = 0;
                                    double angle = Math.Atan2(trnCandD.Y, trnCandD.X);
                                    if (angle < 0)
                                        angle += 2 * Math.PI;

                                    if (angle < best_angle)
                                    {
                                        best_angle = angle;
                                        best_cand = cand;
                                    }
                                }

                                next = best_cand;
                            }
                            else
                            {
                                next = candidates.First();
                            }
                        }
                    }

                    // Dead end: no boundary successor left. Markers for the partial loop, prev,
                    // lastPrev and prev's boundary neighbours go to the viewport, shifted by the
                    // translation, and tracing stops with false.
                    if (next == -1)
                    {
                        var tr = new Translation(0, 2, 0) * QuaviRio.Utility.Constants.SwapTurnYZ;

                        var pc = new PointCloud(hole.Select(i => tr * Vertices[i]).ToArray(), 5);
                        pc.DrawingStyle = PointCloud.drawingStyleType.SimpleBalls;
                        vp?.Entities.Add(pc, 0, Color.Brown);
                        vp?.Entities.Add(new Joint(tr * Vertices[prev], 0.1, 1), 0, Color.Teal);
                        if (lastPrev != -1)
                        {
                            vp?.Entities.Add(new Joint(tr * Vertices[lastPrev], 0.1, 1), 0, Color.Blue);
                        }
                        foreach (int r1v in boundaryNeighs)
                        {
                            vp?.Entities.Add(new Joint(tr * Vertices[r1v], 0.1, 1), 0, Color.Gold);
                        }


                        return false;
                    }

                    // Removes one passage of next. The start vertex's own entry is consumed when
                    // the loop closes onto it.
                    if (!toBeVisited.Remove(next))
                    {
                        throw new InvalidOperationException();
                    }
                    hole.Add(next);
                }

                if (hole.Count > 0)
                {
                    // A completed loop repeats its start at the end, e.g. [3, 8, 12, 3]. Hole
                    // receives it in that form.
                    if (hole.First() != hole.Last())
                    {
                        throw new InvalidOperationException();
                    }
                    Holes.Add(new Hole(this, hole));
                }
            }
            return true;
        }

        /// <summary>
        /// Maps each element to its position. A repeated element makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<T, int> IndexLookupDictionary<T>(IList<T> list)
        {
            Dictionary<T, int> result = new Dictionary<T, int>(list.Count);

            for (int index = 0; index < list.Count; ++index)
            {
                result.Add(list[index], index);
            }

            return result;
        }

        /// <summary>
        /// Re-fits the interior (boundary order 0) vertices of each group while their other members
        /// stay fixed. The stages are: a uniform Laplace solve for positions, a cotangent solve for
        /// normals, and a cotangent Poisson solve whose right-hand side comes from the target
        /// normals. Groups run in order, each starting from the positions left by the previous one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D[] Reinterpolate(List<List<int>> groupings, IList<Point3D> vertices, out Color[] vertexColors)
        {
            System.Diagnostics.Stopwatch sw = new Stopwatch();
            sw.Start();
            Console.WriteLine("Trimming {0} areas...", groupings.Count);

            // Replaces Vertices with the given points; the normals and solves below all read
            // these.
            Vertices = vertices.ToList();

            Color originalBoundaryTrimmed = Color.FromArgb(255, 0, 0);
            Color originalUninterpolated = Color.FromArgb(255, 255, 0);
            Color originalColorMedialVigns = Color.FromArgb(0, 096, 0);
            Color originalZeroOrder = Color.FromArgb(0, 102, 255);

            Color originalColorVigns = Color.FromArgb(0, 051, 127);
            vertexColors = new Color[Vertices.Count];

            foreach (int v in Vertices.Indices())
            {
                // Base colouring outside any group: interior vertices get originalZeroOrder,
                // boundary vertices originalColorVigns.
                vertexColors[v] = GetBoundaryOrder(v) == 0 ? originalZeroOrder : originalColorVigns;
            }

            foreach (var group in groupings)
            {
                List<int> zeroOrder = new List<int>();
                // A group's order-0 vertices become the unknowns. Its boundary vertices are held
                // fixed and coloured originalUninterpolated.
                foreach (int v in group)
                {
                    if (GetBoundaryOrder(v) == 0)
                    {
                        zeroOrder.Add(v);
                        vertexColors[v] = originalColorMedialVigns;
                        continue;
                    }
                    vertexColors[v] = originalUninterpolated;
                }
                if (zeroOrder.Count == 0)
                {
                    continue;
                }

                // Stage one moves the unknowns to the uniform average of their neighbours, with
                // fixed vertices as boundary values.
                var uniform = SolvePoissonUniform(Vertices.ToArray(), zeroOrder);
                // If stage one fails, Vertices is unchanged for this group and its unknowns are
                // coloured originalBoundaryTrimmed.
                if (uniform == null)
                {
                    Console.WriteLine("Inconsistent uniform solve for verts. Vigns abort.");
                    foreach (int vig in zeroOrder)
                    {
                        vertexColors[vig] = originalBoundaryTrimmed;
                    }
                    continue;
                }
                Vertices = uniform.ToList();

                // Normals are rebuilt from the stage-one positions, because stages two and three
                // read TriangleNormals and VertexNormals.
                CompileTriangleNormals();
                CompileVertexNormals(); // Including those from clamped vertices in the normal recompilation is probably unnecessary - only one triangle would be affected


                // Stage two solves for the interior vertex normals. The cotangent weights come
                // from Vertices, and the boundary normals stay fixed.
                var Xp = SolvePoissonCotangent(VertexNormals.ToArray(), zeroOrder, null); // we could directly solve the second pde but its more robust this way

                if (Xp == null)
                {
                    // Failing here leaves the stage-one positions in Vertices.
                    Console.WriteLine("Inconsistent divgrad for vert normals. Vigns abort.");
                    foreach (int vig in zeroOrder)
                    {
                        vertexColors[vig] = originalBoundaryTrimmed;
                    }
                    continue;
                }

                // Only solved normals are renormalized; the fixed ones come from
                // CompileVertexNormals already at unit length.
                foreach (int i in zeroOrder)
                {
                    Xp[i].Normalize();
                }

                var TN = TriangleNormalsFromVertexNormals(Xp);

                var gradF = GetGradF(TN);

                Transformation[] T = new Transformation[Triangles.Count];

                // For each triangle, a rotation that turns its current normal n onto the target
                // normal n_q.
                foreach (int t in Triangles.Indices())
                {
                    Vector3D n_q = TN[t];
                    Vector3D n = TriangleNormals[t];

                    // Angles up to 1e-9 use Identity. A dot product that rounds above 1 makes
                    // Math.Acos return NaN, which fails the test and also yields Identity.
                    double angle = Math.Acos(n * n_q);
                    if (angle > 1e-9)
                    {
                        Vector3D axis = Vector3D.Cross(n, n_q);
                        axis.Normalize();
                        T[t] = new Rotation(angle, axis);
                    }
                    else
                    {
                        T[t] = new Identity();
                    }
                }

                // Right-hand side for stage three, built from the rotated opposite edges and the
                // projected axes.
                var divGradF = GetDivGradF(gradF, Vertices, TN, T);

                // Stage three solves positions with the cotangent operator, the stage-one
                // positions as start values and divGradF as the source.
                var result = SolvePoissonCotangent(Vertices.ToArray(), zeroOrder, divGradF);

                // Failing here keeps the stage-one positions in Vertices, and the unknowns are
                // coloured magenta.
                if (result == null)
                {
                    Console.WriteLine("Inconsistent divgrad for verts. Vigns abort.");

                    foreach (int vig in zeroOrder)
                    {
                        vertexColors[vig] = Color.Magenta;
                    }

                    continue;
                }

                Vertices = result.ToList();

            }
            sw.Stop();
            Console.WriteLine("Trimming finished in {0} ms.", sw.ElapsedMilliseconds);

            return Vertices.Select(v => v.cc()).ToArray();
        }

        /// <summary>
        /// Each triangle normal is the normalized sum of its three vertex normals. Corners (0,0,1),
        /// (0,0,1) and (1,0,0) give about (0.447,0,0.894).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Vector3D> TriangleNormalsFromVertexNormals(IList<Vector3D> VNormals)
        {
            List<Vector3D> TNormals = new List<Vector3D>(Triangles.Count);
            foreach (var (t, i) in Triangles.WithIndex())
            {
                var normal = VNormals[t.V1] + VNormals[t.V2] + VNormals[t.V3];
                normal.Normalize(); // This significantly improves the precision of the result

                TNormals.Add(normal);
            }
            return TNormals;
        }

        /// <summary>
        /// For each triangle, projects the X, Y and Z axes onto its plane, giving the in-plane
        /// gradients of the coordinate functions. With n = (0,0,1) this yields (1,0,0), (0,1,0) and
        /// (0,0,0).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Vector3D[][] GetGradF(IList<Vector3D> TNormals)
        {
            Vector3D[][] gradF = new Vector3D[Triangles.Count][];
            foreach (var (tn, t) in TNormals.WithIndex())
            {
                var res = new Vector3D[3];
                // Evaluated left to right: AxisX * n is a dot product, and that scalar times n is
                // the normal component being removed.
                res[0] = Vector3D.AxisX - Vector3D.AxisX * TNormals[t] * TNormals[t];
                res[1] = Vector3D.AxisY - Vector3D.AxisY * TNormals[t] * TNormals[t];
                res[2] = Vector3D.AxisZ - Vector3D.AxisZ * TNormals[t] * TNormals[t];
                gradF[t] = res;
            }
            return gradF;
        }
        /// <summary>
        /// For each vertex, sums over its triangles the rotated opposite edge crossed with the
        /// triangle normal, dotted with each projected axis, one sum per coordinate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Vector3D[] GetDivGradF(Vector3D[][] gradF, IList<Point3D> vertices, IList<Vector3D> TNormals, IList<Transformation> TRots)
        {
            // Sized by the Vertices field and filled by the vertices argument, so both must have
            // the same count.
            Vector3D[] divGradF = new Vector3D[Vertices.Count];
            for (int v = 0; v < vertices.Count; ++v)
            {
                var ring = R1Triangles[v];
                Vector3D sum = new Vector3D(0, 0, 0);
                foreach (int t in ring)
                {
                    Vector3D n = TNormals[t];
                    // The opposite edge comes in winding order, so its direction and the sign of
                    // the cross product follow the triangle's orientation.
                    var (v0, v1) = GetOpposingEdge(t, v);
                    Vector3D edge = new Vector3D(vertices[v0], vertices[v1]);

                    // TRots[t] turns the edge from the current triangle plane toward the target
                    // normal's plane.
                    Vector3D zero = TRots[t] * edge;
                    Vector3D cross = Vector3D.Cross(zero, n);

                    sum.X += cross * gradF[t][0];
                    sum.Y += cross * gradF[t][1];
                    sum.Z += cross * gradF[t][2];
                }
                divGradF[v] = sum;
            }
            return divGradF;
        }

        /// <summary>
        /// Half the cross-product length. (0,0,0), (1,0,0) and (0,1,0) give 0.5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double TriangleArea(Point3D v1, Point3D v2, Point3D v3)
        {
            return (Vector3D.Cross(v2 - v1, v3 - v1)).Length / 2;
        }

        /// <summary>
        /// Solves, for each listed vertex, the equation that it equals the uniform mean of its
        /// neighbours plus an optional source. Neighbours not in the list act as fixed boundary
        /// values taken from values. Returns null when the iterative solve does not converge.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T[] SolvePoissonUniform<T>(T[] values, IList<int> interiorIndices, IList<Vector3D> rhs = null) where T : Point3D, new()
        {
            System.Diagnostics.Stopwatch sw = new Stopwatch();
            sw.Start();

            // Maps a vertex index to its row and column in the system. A repeated interior index
            // throws here.
            var xPositions = IndexLookupDictionary(interiorIndices);

            int dimension = interiorIndices.Count;

            SparseMatrix Xs = new SparseMatrix(dimension, dimension);
            DenseMatrix B = new DenseMatrix(dimension, 3);

            for (int i = 0; i < dimension; ++i)
            {
                int ind = interiorIndices[i];

                var P = Vertices[ind];

                var ring = R1Vertices[ind];
                int order = ring.Count;
                // Uniform weight 1/degree. A vertex with 4 neighbours gives each of them 0.25.
                double weight = 1.0 / order;

                // Row i reads −x_i + Σ x_R/deg = −Σ (fixed neighbours)/deg. With two unknown and
                // two fixed neighbours a and b, the row holds −1 and two 0.25 entries, and B gets
                // −0.25·(a+b).
                Xs[i, i] = -1;

                foreach (int R in ring)
                {
                    if (R == ind)
                    {
                        // the center vertex must not be part of its own ring
                        throw new InvalidOperationException();
                    }

                    int R_index;
                    if (xPositions.TryGetValue(R, out R_index))
                    {
                        Xs[i, R_index] += weight;
                    }
                    else
                    {
                        // A neighbour outside the list is known, so its weighted value moves to
                        // the right-hand side with flipped sign.
                        B.AddToRow(i, -weight * Extensions.ToVector(values[R]));
                    }
                }

                if (rhs != null)
                {
                    // The optional source is scaled by half the vertex degree before it enters the
                    // right-hand side.
                    B.AddToRow(i, 0.5 * order * Extensions.ToVector(rhs[ind]));
                }
            }

            // Z starts from the current values as the initial guess and is then read as the
            // solution.
            var Z = new DenseMatrix(dimension, 3);
            for (int i = 0; i < dimension; ++i)
            {
                Z.SetRow(i, values[interiorIndices[i]].ToArray());
            }

            // BiCgStab with a diagonal preconditioner solves all three coordinate columns at once.
            // Anything other than Converged returns null.
            if (Xs.TrySolveIterative(B, Z, new BiCgStab(), new DiagonalPreconditioner()) != MathNet.Numerics.LinearAlgebra.Solvers.IterationStatus.Converged)
            {
                return null;
            }

            // The runtime type decides whether rows are converted back to Vector3D or Point3D.
            bool vect3D = typeof(T) == typeof(Vector3D);
            // Entries outside interiorIndices keep their input values in the returned array.
            var result = values.ccItems();
            for (int i = 0; i < dimension; ++i)
            {
                int index = interiorIndices[i];

                var t = Z.Row(i);

                if (vect3D)
                {
                    result[index] = Extensions.ToVector3D(t) as T;
                }
                else
                {
                    result[index] = Extensions.ToPoint3D(t) as T;
                }
            }

            sw.Stop();
            Console.WriteLine("Poisson solver finished in {0} ms.", sw.ElapsedMilliseconds);

            return result;
        }

        /// <summary>
        /// Cotangent-weighted counterpart of SolvePoissonUniform. Weights come from the geometry in
        /// Vertices, while the unknowns and boundary values come from values, which may be normals
        /// instead of positions. rhsValues is added as a source term, and null means
        /// non-convergence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T[] SolvePoissonCotangent<T>(T[] values, IList<int> interiorIndices, Vector3D[] rhsValues = null) where T : Point3D
        {
            System.Diagnostics.Stopwatch sw = new Stopwatch();
            sw.Start();

            var xPositions = IndexLookupDictionary(interiorIndices);

            int dimension = interiorIndices.Count;

            var L = new SparseMatrix(dimension, dimension);
            var RHS = new Point3D[dimension];
            for (int i = 0; i < dimension; ++i)
            {
                RHS[i] = new Point3D(0, 0, 0);
            }

            for (int r = 0; r < dimension; ++r)
            {
                int vert = interiorIndices[r];
                var P = Vertices[vert];

                // One full-width row per unknown, filled densely and then written into the sparse
                // matrix with SetRow.
                double[] intermediate = new double[dimension];

                Point3D x_tilde = new Point3D(0, 0, 0); // r.h.s. preparation vertex

                foreach (int n in R1Triangles[vert])
                {
                    var pointInds = Triangles[n];
                    // In winding order the triangle is (P, oppEdgePoint1, oppEdgePoint2), called
                    // i, j and k below.
                    var (oppEdgeInd1, oppEdgeInd2) = GetOpposingEdge(pointInds, vert);

                    var oppEdgePoint1 = Vertices[oppEdgeInd1];
                    var oppEdgePoint2 = Vertices[oppEdgeInd2];
                    Vector3D e_ji = new Vector3D(P, oppEdgePoint1);
                    double l_ij = e_ji.Length;

                    var v_ji = e_ji / l_ij;

                    Vector3D e_kj = new Vector3D(oppEdgePoint1, oppEdgePoint2);
                    double l_kj = e_kj.Length;
                    var v_kj = e_kj / l_kj;

                    Vector3D e_ik = new Vector3D(oppEdgePoint2, P);
                    double l_ik = e_ik.Length;
                    var v_ik = e_ik / l_ik;

                    // Triangle area, used to get the sines of the angles at j and k.
                    double currArea = Vector3D.Cross(e_ji, e_ik).Length / 2; // corresponds with Vector3D.Cross(oppEdgePoint1-P, oppEdgePoint2-P).Length/2

                    // scalarJK is the cosine of the angle at j, between j→i and j→k. scalarIK is
                    // the cosine of the angle at k, between k→j and k→i.
                    double scalarJK = -v_ji * v_kj; // corresponds with -(e_ji * e_kj) / (l_ij * l_kj)
                    double scalarIK = -v_ik * v_kj; // corresponds with -(e_ik * e_kj) / (l_ik * l_kj)

                    // cosJI holds 2·area/(l_ij·l_kj), which is the sine of the angle at j. cosJK
                    // is the sine of the angle at k in the same way.
                    double cosJI = 2 * currArea / (l_ij * l_kj);
                    double cosJK = 2 * currArea / (l_kj * l_ik);

                    // So ctan_phi_j and ctan_phi_k are the cotangents at j and at k. In an
                    // equilateral triangle both are about 0.577.
                    double ctan_phi_j = scalarJK / cosJI;
                    double ctan_phi_k = scalarIK / cosJK;

                    // The diagonal loses half of both cotangents per triangle. An interior edge
                    // thus collects half-cotangents from both of its triangles, giving the usual
                    // (cot α + cot β)/2 weight.
                    intermediate[r] -= ctan_phi_k / 2 + ctan_phi_j / 2;

                    int j;
                    // Edge i–j is weighted by the angle at k, the corner opposite it.
                    if (xPositions.TryGetValue(oppEdgeInd1, out j))
                    {
                        intermediate[j] += ctan_phi_k / 2;
                    }
                    else
                    {
                        // A fixed neighbour's weighted value moves to the right-hand side with
                        // flipped sign.
                        x_tilde -= ctan_phi_k / 2 * values[oppEdgeInd1];
                    }
                    int k;
                    if (xPositions.TryGetValue(oppEdgeInd2, out k))
                    {
                        // Edge i–k is weighted by the angle at j, the corner opposite it.
                        intermediate[k] += ctan_phi_j / 2;
                    }
                    else
                    {
                        x_tilde -= ctan_phi_j / 2 * values[oppEdgeInd2];
                    }
                }

                if (rhsValues != null)
                {
                    // The source term is added unscaled, unlike the uniform solver's order/2
                    // factor.
                    x_tilde += rhsValues[vert];
                }

                L.SetRow(r, intermediate);
                RHS[r] += x_tilde;
            }

            var b = new DenseMatrix(dimension, 3);
            for (int j = 0; j < RHS.Length; ++j)
            {
                b.SetRow(j, RHS[j].ToArray());
            }

            // The current values of the unknowns serve as the initial guess, and X0 receives the
            // solution.
            var X0 = new DenseMatrix(dimension, 3);
            for (int i = 0; i < dimension; ++i)
            {
                X0.SetRow(i, values[interiorIndices[i]].ToArray());
            }


            // Same BiCgStab setup as the uniform solver; any status other than Converged returns
            // null.
            if (L.TrySolveIterative(b, X0, new BiCgStab(), new DiagonalPreconditioner()) != MathNet.Numerics.LinearAlgebra.Solvers.IterationStatus.Converged)
            {
                return null;
            }

            bool vect3D = typeof(T) == typeof(Vector3D);
            var result = values.ccItems();
            for (int i = 0; i < dimension; ++i)
            {
                int index = interiorIndices[i];
                if (vect3D)
                {
                    result[index] = Extensions.ToVector3D(X0.Row(i)) as T;
                }
                else
                {
                    result[index] = Extensions.ToPoint3D(X0.Row(i)) as T;
                }
            }

            sw.Stop();
            Console.WriteLine("Poisson solver finished in {0} ms.", sw.ElapsedMilliseconds);

            return result;
        }

        /// <summary>
        /// Lists every boundary loop as vertex indices in winding direction, without repeating the
        /// start. Boundary 4→6→9→4 gives [4, 6, 9].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<List<int>> GetEdgeLoops(IndexTriangle[] triangles, int vertexCount)
        {
            List<SortedSet<int>> fEdges = GetForwardEdges(triangles, vertexCount);
            List<SortedSet<int>> rEdges = GetReverseEdges(triangles, vertexCount);

            // -1 marks a vertex with no boundary successor.
            int[] next = QuaviRio.Utility.Extensions.Init(new int[vertexCount], -1);

            for (int i = 0; i < vertexCount; ++i)
            {
                SortedSet<int> neighs = new SortedSet<int>(fEdges[i]);
                // Forward targets minus reverse sources leaves the boundary edges leaving vertex
                // i.
                neighs.ExceptWith(rEdges[i]);

                if (neighs.Count == 1)
                {
                    next[i] = neighs.First();
                }
                else if (neighs.Count != 0)
                {
                    // A vertex with two or more outgoing boundary edges has no single successor,
                    // so the mesh is rejected.
                    throw new InvalidOperationException("Corrupted mesh");
                }
            }


            List<List<int>> result = new List<List<int>>();

            var visited = new int[vertexCount];

            for (int i = 0; i < vertexCount; ++i)
            {
                // A vertex is marked as soon as it is reached, so each loop is reported once,
                // starting from its lowest-numbered vertex.
                if (visited[i] == 1)
                    continue;
                else
                    visited[i] = 1;


                int iter = next[i];
                if (iter == -1)
                {
                    continue;
                }

                var loop = new List<int>();
                loop.Add(i);
                // Follows successors until the walk returns to the start vertex, marking each
                // vertex on the way.
                while (iter != i)
                {
                    visited[iter] = 1;
                    loop.Add(iter);
                    iter = next[iter];
                }

                result.Add(loop);
            }

            return result;
        }
        #endregion
    }
}
