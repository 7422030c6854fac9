/*
 * Fills a hole in a triangle mesh held in a shared TopologyData. The constructor turns a closed
 * vertex path into a doubly linked loop of PNodes. InitialPatch then repeatedly advances the front
 * at the live node with the smallest interior angle, adding triangles and new vertices and merging
 * nodes that come within Threshold, and finally compacts the freed vertex slots. Refine can
 * afterwards move the new vertices by solving cotangent-weighted Poisson systems, optionally
 * guided by smoothed normals, and GetPatchMesh returns the new triangles. Every edit goes straight
 * into the shared vertex, triangle, normal and adjacency lists: new items live past VOffset and
 * TOffset, and freed slots are queued for reuse.
 */
using System;

namespace QuaviRio.Topology
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using devDept.Geometry;
    using devDept.Eyeshot;
    using devDept.Eyeshot.Entities;
    using System.Drawing;
    using MathNet.Numerics.LinearAlgebra.Solvers;
    using MathNet.Numerics.LinearAlgebra.Double;
    using MathNet.Numerics.LinearAlgebra.Double.Solvers;
    using QuaviRio.Utility;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// A Hole to be patched.
    /// </summary>
    public class Hole
    {
        /// <summary>
        /// Distance below which GetClosestRelatedNodes treats another loop node as mergeable. It is
        /// also the minimum spacing required between the two points created at a wide corner before
        /// the step falls back to a single point.
        /// </summary>
        public double Threshold;

        /// <summary>
        /// Shared mesh whose lists are edited in place; every index stored in nodes, triangles and
        /// adjacency sets refers into it.
        /// </summary>
        public readonly TopologyData Data;

        /// <summary>
        /// Boundary loop of PNodes.
        /// </summary>
        public List<PNode> Nodes;

        /// <summary>
        /// Set of all boundary IVertex indices, for fast lookup.
        /// </summary>
        public SortedSet<int> BoundaryVertices;

        /// <summary>
        /// The vertices of the hole's contour.
        /// </summary>
        public SortedSet<int> CVertices => BoundaryVertices;

        /// <summary>
        /// Size of the list of all Triangles at the beginning of patching.
        /// i.e. Data.Triangles[ TOffset .. TOffset+TCount ] are new triangles.
        /// </summary>
        public int TOffset;

        /// <summary>
        /// Size of the list of all Vertices at the beginning of patching.
        /// i.e. Data.Vertices[ VOffset .. VOffset+VCount ] are new vertices.
        /// </summary>
        public int VOffset;

        /// <summary>
        /// Number of new Triangles in the list: Data.Triangles.Count - TOffset.
        /// </summary>
        public int TCount;

        /// <summary>
        /// Number of new Verticess in the list: Data.Vertices.Count - VOffset.
        /// </summary>
        public int VCount;



        //caches for performance
        Queue<int> v_remQ, v_addQ, t_addQ;
        /// <summary>
        /// These arrays are filled only by Refine; nv and nf are indexed relative to VOffset and
        /// TOffset, while gv covers every vertex.
        /// </summary>
        Vector3D[]
            gv,     // gv[i] = averaged normal of vertex i
            nv,     // nv[i] = interpolated normal for vertex i + VOffset
            nf;     // nf[i] = interpolated normal for triangle i + TOffset
        Rotation[] r;
        /// <summary>
        /// For each triangle, by global index, the X, Y and Z axes projected onto the plane
        /// perpendicular to that triangle's target normal, filled by CompileGradients_T.
        /// </summary>
        Vector3D[,] g;
        /// <summary>
        /// Solved positions of the new vertices, in the same order as Vertices from VOffset on.
        /// </summary>
        Point3D[] v;
        /// <summary>
        /// Right-hand side for the position solve, one vector per new vertex, built by
        /// CompileDivergences_V.
        /// </summary>
        Vector3D[] beta;




        /// <summary>
        /// Runs the advancing front until fewer than three live nodes remain, each step consuming
        /// the sharpest corner, and then compacts vertex storage. After each step it checks that
        /// the counters still match the list sizes: every append must bump TCount or VCount while
        /// reused slots must not, and a mismatch throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitialPatch(double threshold)
        {
            this.Threshold = threshold;

            // Offsets are taken before any edit, so everything at or past them counts as patch
            // data; RemoveVertex and RemoveTriangle refuse anything below them.
            TOffset = Triangles.Count;
            VOffset = Vertices.Count;

            // Angles must exist for every node before the first minimum search; later steps only
            // recompute the nodes they touch.
            foreach (var node in Nodes)
                ComputeNormalAndAngle(node);
            
            var first = true;
            while (true)
            {
                var count = 0;
                PNode best = null;
                // Example: with live angles of 1.2, 0.9 and 2.5 radians, the node at 0.9 is
                // advanced; removed nodes stay in Nodes but are skipped here.
                foreach (var n in TheNodes)
                {
                    count++;
                    if (best == null || n.Angle < best.Angle)
                        best = n;
                }
                // With fewer than three live nodes across all loops no triangle can be formed, so
                // the loop ends; a hole closed by the three-node collapse lands here with zero
                // live nodes.
                if (count < 3)
                    break;

                if (first && best == null)
                    throw new InvalidOperationException();

                if (best == null)
                    break;

                AdvancingFrontStep(best);
                if (TOffset + TCount != Triangles.Count)
                    throw new InvalidOperationException();

                if (VOffset + VCount != Vertices.Count)
                    throw new InvalidOperationException();

                first = false;
            }

            // Finalize drops freed vertex slots, which can lower VCount, so the checks below are
            // repeated.
            Finalize();

            if (TOffset + TCount != Triangles.Count)
                throw new InvalidOperationException();
            if (VOffset + VCount != Vertices.Count)
                throw new InvalidOperationException();
        }




        /// <summary>
        /// Triangulates one corner, choosing the case by its interior angle. Up to 75 degrees
        /// (5π/12) the corner is cut off with one triangle joining prev and next. Up to 135 degrees
        /// (3π/4) one new point is placed on the bisector. Above that, two points split the angle
        /// into thirds, unless they would be closer than Threshold, in which case one point is
        /// used. Every branch removes the current node and recomputes the angles of its new
        /// neighbours.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AdvancingFrontStep(PNode current)
        {
            var prev = Prev(current);
            var next = Next(current);
            var angle = current.Angle;
            var a = GetVertex(current);
            var b = GetVertex(prev);
            var c = GetVertex(next);

            var V2 = new Vector3D(a, b);
            var b2LengthV2 = V2.Length;
            // Unit direction from the corner toward prev; it is rotated about the node normal to
            // aim new points into the hole.
            var b2V2 = V2 / b2LengthV2;

            var abLength = a.DistanceTo(c);
            var cbLength = b.DistanceTo(c);
            // New points sit at 0.7 times the mean of the corner's two edge lengths; for example,
            // edges of 2 and 4 give maxLength 3 and a point 2.1 from the corner.
            var maxLength = (abLength + b2LengthV2) / 2;
            var minLength = Math.Min(abLength, Math.Min(b2LengthV2, cbLength));
            var axis = current.Normal;

            if (angle <= 5 * Math.PI / 12)
            {
                // if prev.Prev == next then collapse everything to a single edge.
                if (Next(Next(next)) == current)
                {
                    // When the loop is only current, next and prev, the single triangle closes it,
                    // so all three nodes are removed (current below).
                    RemoveNode(next);
                    RemoveNode(prev);
                }
                else if (R1Vertices[next.VertexId].Contains(prev.VertexId))
                {
                    // Throws when prev and next are already mesh neighbours, because cutting the
                    // corner would create the edge between them a second time.
                    throw new InvalidOperationException();
                }

                // Linking first makes prev and next adjacent in the loop, so their recomputed
                // angles use the new edge; the triangle uses vertex ids, which relinking does not
                // change.
                Link(prev, next);
                AddTriangle(current, prev, next, Color.Purple);
                ComputeNormalAndAngle(prev, next);

                RemoveNode(current);
            }
            else if (angle <= 3 * Math.PI / 4)
            {
                AddSingleNode();
            }
            else
            {
                // Example: a 180-degree corner rotates the prev direction by 60 and 120 degrees,
                // giving two points that split the corner into three 60-degree wedges.
                var rot = new Rotation(angle / 3, axis);

                var q1 = (rot) * b2V2 * (maxLength) * 0.7;
                var q2 = (rot * rot) * b2V2 * (maxLength) * 0.7;

                var x1 = a + q1;
                var x2 = a + q2;

                // With points this close a single point is used instead. This check also
                // guarantees that node1 and node2 are at least Threshold apart, so node2, which is
                // still marked new, is never a merge candidate for node1.
                if (x1.DistanceTo(x2) < Threshold)
                {
                    AddSingleNode();
                }
                else
                {
                    var node1 = AddNodeAt(x1);
                    var node2 = AddNodeAt(x2);

                    Link(prev, node1);
                    Link(node1, node2);
                    Link(node2, next);

                    // The three triangles fan around the corner, from prev through both new nodes
                    // to next.
                    AddTriangle(current, prev, node1, Color.FromArgb(0, 255, 0));
                    AddTriangle(current, node1, node2, Color.FromArgb(85, 255, 85));
                    AddTriangle(current, node2, next, Color.FromArgb(170, 255, 170));
                    ComputeNormalAndAngle(prev, node1, node2, next);
                    RemoveNode(current);

                    // Each new node is merged with the nearest other loop node within Threshold,
                    // if there is one; the merge can rewire or split the loop.
                    MaybeMergeClosest(node1);
                    MaybeMergeClosest(node2);
                }
            }

            // Shared by the mid-angle branch and the too-close fallback; it captures the corner's
            // angle, axis and lengths from the enclosing method.
            void AddSingleNode()
            {
                // Rotating by half the angle aims the point along the bisector; for example, a
                // 120-degree corner gives a point 60 degrees from the prev edge.
                var q1 = new Rotation(angle / 2, axis) * b2V2 * (maxLength) * 0.7;

                var x1 = a + q1;
                var node = AddNodeAt(x1);
                node.SetNew();
                Link(prev, node);
                Link(node, next);

                AddTriangle(current, prev, node, Color.Red);
                AddTriangle(current, node, next, Color.FromArgb(255, 127, 127));

                ComputeNormalAndAngle(prev, node, next);

                RemoveNode(current);

                MaybeMergeClosest(node);
            }
        }


        /// <summary>
        /// Tries the candidates nearest first. Because MergeNodes either returns true or throws,
        /// the closest candidate is always the one merged. Only when nothing lies within Threshold
        /// is the node marked old, which makes it a legal merge target later.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MaybeMergeClosest(PNode node)
        {
            var closest = GetClosestRelatedNodes(node);
            foreach (var n in closest)
            {
                if (MergeNodes(node, n))
                {
                    return true;
                }
            }

            node.SetOld();
            return false;
        }

        /// <summary>
        /// Builds the loop from path, whose last entry gets no node because size is path.Count - 1;
        /// a path that repeats its first vertex at the end therefore yields one node per distinct
        /// vertex. Example: path [4, 7, 9, 4] gives nodes 0, 1 and 2, with node 0's PrevId set to 2
        /// and node 2's NextId set to 0. Node ids equal their list positions here because the node
        /// reuse queue is still empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Hole(TopologyData data, IList<int> path)
        {
            v_remQ = new Queue<int>();
            v_addQ = new Queue<int>();
            t_addQ = new Queue<int>();

            this.Data = data;
            int size = path.Count - 1;
            Nodes = new List<PNode>(size);
            // The full path goes into the set, so a repeated closing entry collapses into one
            // member.
            BoundaryVertices = new SortedSet<int>(path);
            
            // Boundary nodes are created old, so they are valid targets for MergeNodes from the
            // start.
            PNode node = AddNode(path[0], false);
            node.PrevId = size - 1;
            node.NextId = 1;
            
            for (int i = 1; i < size-1; i++)
            {
                PNode current = AddNode(path[i], false);
                current.PrevId = i - 1;
                current.NextId = i + 1;
            }

            PNode end = AddNode(path[size - 1], false);
            end.PrevId = size - 2;
            end.NextId = 0;
        }

        /// <summary>
        /// Pass-through to Data that is read on every access, so the list Finalize stores on Data
        /// is picked up by later calls.
        /// </summary>
        public List<Point3D> Vertices
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Data.Vertices; }
        }

        public List<IndexTriangle> Triangles
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Data.Triangles; }
        }

        public List<Vector3D> TriangleNormals
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Data.TriangleNormals; }
        }

        public List<SortedSet<int>> R1Vertices
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Data.R1Vertices; }
        }

        public List<SortedSet<int>> R1Triangles
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Data.R1Triangles; }
        }

        /// <summary>
        /// Next and Prev rely on each node's Id equalling its index in Nodes, which AddNode
        /// preserves when it reuses a slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PNode Next(PNode node)
        {
            return Nodes[node.NextId];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PNode Prev(PNode node)
        {
            return Nodes[node.PrevId];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point3D GetVertex(PNode node)
        {
            return Vertices[node.VertexId];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Vector3D GetVertexNormal(PNode node)
        {
            return Data.GetVertexNormal(node.VertexId);
        }

        IEnumerable<PNode> NewNodes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Nodes.Where(a => a.IsNew); }
        }

        IEnumerable<PNode> OldNodes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Nodes.Where(a => a.IsOld); }
        }

        /// <summary>
        /// Live nodes across every loop, including loops split off by MergeNodes; removed nodes
        /// remain in Nodes until their slot is reused.
        /// </summary>
        IEnumerable<PNode> TheNodes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Nodes.Where(a => !a.IsRemoved); }
        }




        /// <summary>
        /// Nodes are processed in the given order, and a node removed while handling an earlier one
        /// is skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ComputeNormalAndAngle(params PNode[] nodes)
        {
            foreach (var node in nodes)
                ComputeNormalAndAngle(node);
        }

        /// <summary>
        /// Stores the vertex normal and the interior angle at a node, measured about that normal
        /// from the edge toward prev to the edge toward next, as radians in [0, 2π).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ComputeNormalAndAngle(PNode node)
        {
            if (node.IsRemoved)
                return;

            PNode prev = Prev(node);
            PNode next = Next(node);

            // special case prev and next same vertex (duplicate node)
            // -> remove current and replace neighbour with deleted
            if (prev.VertexId == next.VertexId)
            {
                // A node whose neighbours share a vertex is a spike of zero width: the node and
                // prev are dropped and next is joined to the node before prev, so X-A-B-A-C
                // becomes X-A-C.
                RemoveNode(node);

                Link(Prev(prev), next);
                RemoveNode(prev);

                return;
            }

            var px = Vertices[node.VertexId];
            var nx = Vertices[next.VertexId];
            var bx = Vertices[prev.VertexId];
            var V1 = new Vector3D(px, nx);
            var V2 = new Vector3D(px, bx);
            V1.Normalize();
            V2.Normalize();

            var normal = GetVertexNormal(node); //normal of px
            // The result of VectorsAngle is treated as degrees, converted to radians and negated,
            // and a negative value gets 2π added; for example, 90 becomes -π/2 and then 3π/2.
            var angle = -(Math.PI / 180) * devDept.Geometry.Utility.VectorsAngle(V2, V1, normal);
            if (angle < 0) angle += Math.PI * 2;

            if (normal == null || !normal.IsValid())
                throw new InvalidOperationException();

            node.Normal = normal;
            node.Angle = angle;
        }

        /// <summary>
        /// Sums the normals of a vertex's incident triangles, optionally counting only those that
        /// existed before patching (index below TOffset), and normalizes the sum. Returns null for
        /// a vertex with no incident triangles, and throws if the normalized result is not unit
        /// length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Vector3D GetVertexNormal(int v, bool ignoreNewTriangles)
        {
            var normal = new Vector3D(0, 0, 0);
            var tris = R1Triangles[v];
            if (tris.Count == 0)
                return null;

            foreach (var t in tris)
                if (!ignoreNewTriangles || t < TOffset)
                    normal += TriangleNormals[t];

            normal.Normalize();
            if (!normal.IsUnit)
                throw new InvalidOperationException();

            return normal;
        }








        /// <summary>
        /// Compacts the vertex list by filling each freed slot with the current last vertex,
        /// retargeting that vertex's neighbours and triangles, and then dropping the tail. Example:
        /// with 10 vertices and freed slots 7 and 9, slot 9 is dropped first, vertex 8 moves to 7
        /// and its old slot is removed. Slot 9 is then dequeued, lies past the new count of 8, and
        /// is skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Finalize()
        {
            //while there are still empty slots to remove
            while (v_addQ.Any())
            {
                var slot_rem = v_addQ.Dequeue();
                // Slots already cut off by the tail loop below are still queued, and they are
                // skipped here.
                if (slot_rem >= Vertices.Count)
                    continue;
                var slot_last = Vertices.Count - 1;

                // freed slots at the tail are dropped rather than moved into live slots
                while (slot_last > slot_rem && v_addQ.Contains(slot_last))
                {
                    Vertices.RemoveAt(slot_last);
                    R1Vertices.RemoveAt(slot_last);
                    R1Triangles.RemoveAt(slot_last);
                    VCount--;
                    slot_last--;
                }

                // The moved vertex keeps its adjacency sets; the freed slot's own sets were
                // cleared by RemoveVertex, so nothing of the freed vertex survives.
                Vertices[slot_rem] = Vertices[slot_last];
                R1Vertices[slot_rem] = R1Vertices[slot_last];
                R1Triangles[slot_rem] = R1Triangles[slot_last];

                // Neighbours and triangles still name the old index, so both are rewritten to
                // point at slot_rem.
                foreach (var v in R1Vertices[slot_rem])
                {
                    R1Vertices[v].Remove(slot_last);
                    R1Vertices[v].Add(slot_rem);
                }

                foreach (var t in R1Triangles[slot_rem])
                    Triangles[t].ReplaceVertexIndexFixed(slot_last, slot_rem);

                Vertices.RemoveAt(slot_last);
                R1Vertices.RemoveAt(slot_last);
                R1Triangles.RemoveAt(slot_last);
                VCount--;
            }

            // Truncates to the expected size and stores a new list on Data, so any earlier
            // reference to the old vertex list no longer sees further edits.
            this.Data.Vertices = this.Data.Vertices.Take(VOffset + VCount).ToList();

            if (Data.Vertices.Count != (VOffset + VCount))
                throw new InvalidOperationException();
        }









        /// <summary>
        /// A is the current end node, B is the new end node. Link to the Left.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Link(PNode A, PNode B)
        {
            // Only the two facing pointers change; nodes previously adjacent to A or B still point
            // at them, so callers must relink or remove those nodes themselves.
            A.NextId = B.Id;
            B.PrevId = A.Id;
        }

        /// <summary>
        /// Closest set of related nodes to source which are closer than Threshold
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<PNode> GetClosestRelatedNodes(PNode node)
        {
            var vertex = GetVertex(node);

            // RelatedNodes yields each other node of the loop once, so the dictionary keys never
            // collide.
            var is_close = new Dictionary<PNode, double>();
            foreach (var related in RelatedNodes(node))
            {
                var distance = GetVertex(related).DistanceTo(vertex);

                if (distance < Threshold)
                    is_close.Add(related, distance);
            }

            // The result is fully built and ordered nearest first before it is returned, so merges
            // made while iterating it cannot disturb the loop walk.
            return is_close.OrderBy(n => n.Value).Select(n => n.Key).ToList();
        }
        
        /// <summary>
        /// All other nodes of the loop, following start.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<PNode> RelatedNodes(PNode start)
        {
            // Walks Next from start until it returns to start. The walk is lazy, so it reflects
            // the loop as it stands when enumerated, and after a split it visits only start's own
            // loop.
            for (var loop = Next(start); loop != start; loop = Next(loop))
            {
                yield return loop;
            }
        }






        /// <summary>
        /// Attempt a merge
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <returns>Always returns true.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MergeNodes(PNode source, PNode target)
        {
            //invalid configuration
            if (target.IsNew)
                throw new InvalidOperationException();

            // Merge into next
            if (target == Next(source))
            {
                // Target directly follows source: source's vertex is folded into target, source's
                // prev is joined to target, and source leaves the loop.
                MergeData(source, target);
                Link(Prev(source), target);
                RemoveNode(source);
            }
            // Merge into previous
            else if (target == Prev(source))
            {
                MergeData(source, target);
                Link(target, Next(source));
                RemoveNode(source);
            }
            // Merge into next.next
            else if (target == Next(Next(source)))
            {
                // Target is two steps ahead: the node in between is dropped as well, so the loop
                // runs straight from source's prev to target.
                RemoveNode(Next(source));

                MergeData(source, target);
                Link(Prev(source), target);
                RemoveNode(source);
            }
            // Merge into previous.previous
            else if (target == Prev(Prev(source)))
            {
                // Mirror of the case above: the node between target and source is dropped, and
                // target is joined to source's next.
                RemoveNode(Prev(source));

                MergeData(source, target);
                Link(target, Next(source)); 
                RemoveNode(source);
            }
            //otherwise we simply swap the nodes, it looks nicer
            else
            {
                // Otherwise the loop is crossed at the shared vertex: source continues to target's
                // old next, and target continues to source's old next. This splits one loop into
                // two, and both keep advancing in InitialPatch; for example, S-a-b-T-c-d becomes
                // S-c-d and T-a-b.
                var source_next = Next(source);
                var target_next = Next(target);

                MergeData(source, target);

                Link(source, target_next);
                Link(target, source_next);

                // Source now sits on target's vertex and stays live as an old node, so it can
                // itself be a merge target later.
                source.SetOld();
            }

            return true;
        }




        /// <summary>
        /// Move the position of source to target, slot fixing vertices, and triangles that share the two
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MergeData(PNode source, PNode target)
        {
            var sourceIndex = source.VertexId;
            var targetIndex = target.VertexId;

            //if they were neighbours, remove the triangles between
            if (R1Vertices[targetIndex].Contains(sourceIndex))
            {
                // Triangles shared by two adjacent merging vertices would end up with a repeated
                // vertex, so they are freed; only patch triangles may go, and anything older
                // throws.
                var tris = Data.GetCommonTriangles(sourceIndex, targetIndex);
                foreach (var t_index in tris)
                {
                    if (t_index < TOffset)
                        throw new InvalidOperationException();

                    var tri = Triangles[t_index];
                    RemoveTriangle(t_index);
                }

                R1Vertices[sourceIndex].Remove(targetIndex);
                R1Vertices[targetIndex].Remove(sourceIndex);
            }

            //verts that were neighbours of source are now neighbours of target, and vice versa
            R1Vertices[targetIndex].UnionWith(R1Vertices[sourceIndex]);
            R1Triangles[targetIndex].UnionWith(R1Triangles[sourceIndex]);
            
            // Every neighbour of source must list source back; a missing back-link throws.
            foreach (var v in R1Vertices[sourceIndex])
            {
                if (R1Vertices[v].Remove(sourceIndex))
                    R1Vertices[v].Add(targetIndex);
                else
                    throw new InvalidOperationException();
            }

            //triangles that referred to source, now refer to target
            foreach (var t in R1Triangles[sourceIndex])
                Triangles[t].ReplaceVertexIndexFixed(sourceIndex, targetIndex);

            //change the position of the source vertex to the target vertex
            source.VertexId = targetIndex;
            // Frees the source index for reuse. Only vertices created by the patch can be freed,
            // so a source on an original vertex throws.
            RemoveVertex(sourceIndex);

            //normals need to be recomputed after moving source vertex
            foreach (var tri in R1Triangles[targetIndex])
                TriangleNormals[tri] = Data.GetTriangleNormal(tri);
        }







        /// <summary>
        /// Reuses the oldest removed node slot before growing the list, so ids stay equal to list
        /// positions; the PNode object it replaces is no longer reachable from Nodes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PNode AddNode(int vertexId, bool setNew = true)
        {
            if (v_remQ.Any())
            {
                var nslot = v_remQ.Dequeue();
                var n = new PNode(nslot, vertexId, setNew);
                Nodes[nslot] = n;
                return n;
            }
            else
            {
                var n = new PNode(Nodes.Count, vertexId, setNew);
                Nodes.Add(n);
                return n;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PNode AddNodeAt(Point3D point, bool setNew = true)
        {
            return AddNode(AddVertex(point), setNew);
        }

        /// <summary>
        /// Returns the index of the vertex, reusing a freed slot if there is one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int AddVertex(Point3D p)
        {
            if (v_addQ.Any())
            {
                // queue of empty positions to refill
                var slot = v_addQ.Dequeue();
                // A reused slot already has empty adjacency sets from RemoveVertex and is already
                // counted in VCount, so only the position is written.
                Vertices[slot] = p;
                return slot;
            }

            Vertices.Add(p);
            R1Triangles.Add(new SortedSet<int>());
            R1Vertices.Add(new SortedSet<int>());
            VCount++;
            return Vertices.Count - 1;
        }
        
        /// <summary>
        /// Returns index positions for the insertion in Triangles and TriangleNormals, and also updates R1Vertices
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int AddTriangle(PNode nodeA, PNode nodeB, PNode nodeC, Color color)
        {
            var a = nodeA.VertexId;
            var b = nodeB.VertexId;
            var c = nodeC.VertexId;
            var trian = new IndexTriangle(a, b, c);

            // Adjacency is recorded in both directions for all three edges.
            R1Vertices[a].AddMany(b, c);
            R1Vertices[b].AddMany(a, c);
            R1Vertices[c].AddMany(a, b);
            
            int triangle_index;
            if (t_addQ.Any())
            {
                triangle_index = t_addQ.Dequeue();

                Triangles[triangle_index] = trian;
                // The triangle is stored before its normal is computed because GetTriangleNormal
                // looks it up by index.
                TriangleNormals[triangle_index] = Data.GetTriangleNormal(triangle_index);
            }
            else
            {
                // Appending grows TCount, keeping TOffset + TCount equal to Triangles.Count as
                // InitialPatch checks.
                triangle_index = Triangles.Count;
                Triangles.Add(trian);
                TriangleNormals.Add(Data.GetTriangleNormal(triangle_index));
                TCount++;
            }

            R1Triangles[a].Add(triangle_index);
            R1Triangles[b].Add(triangle_index);
            R1Triangles[c].Add(triangle_index);

            return triangle_index;
        }


        /// <summary>
        /// Only marks the node and queues its id; links are untouched, so callers must relink
        /// around it, and the object stays in Nodes until AddNode reuses the slot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveNode(PNode node)
        {
            v_remQ.Enqueue(node.Id);
            node.SetRemoved();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveVertex(int v)
        {
            // Original mesh vertices are never freed.
            if (v < VOffset)
                throw new InvalidOperationException();

            // The position stays in Vertices until AddVertex refills the slot or Finalize compacts
            // it away.
            v_addQ.Enqueue(v);
            R1Vertices[v].Clear();
            R1Triangles[v].Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveTriangle(int t)
        {
            if (t < TOffset)
                throw new InvalidOperationException();

            t_addQ.Enqueue(t);
            var tri = Triangles[t];
            R1Triangles[tri.V1].Remove(t);
            R1Triangles[tri.V2].Remove(t);
            R1Triangles[tri.V3].Remove(t);
            
            // Slots are nulled rather than removed so later triangle indices stay valid;
            // GetPatchMesh, CompileNewNormal_T and CompileGradients_T skip null entries.
            Triangles[t] = null;
            TriangleNormals[t] = null;
        }
        


        /// <summary>
        /// Returns the non-null patch triangles together with the whole vertex list, since triangle
        /// indices are global; returns null when the patch appended no triangles.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Mesh GetPatchMesh()
        {
            if (TCount > 0)
            {
                var tris = Triangles.Skip(TOffset).Take(TCount).ToList().Where(a => a != null).ToList();
                return new Mesh(Vertices.ccItems(), tris.ccItems());
            }
            else
                return null;
        }

        /// <summary>
        /// Adds a line entity at the node's vertex, with the given weight and color, to the
        /// viewport held by Data; nothing is added when Data has no viewport.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkNode(PNode node, float size, Color color)
        {
            var v = GetVertex(node);
            var n = node.Normal;
            var v0 = v.cc();
            var v1 = v + n * 0;

            var line = new Line(v0, v1);
            line.LineWeightMethod = colorMethodType.byLayer;
            line.LineWeight = size;

            Data.vp?.Entities.Add(line, 0, color);
        }






        /// <summary>
        /// Vertex normal lookup for Refine: new vertices read the solved nv and original ones the
        /// averaged gv; for example, with VOffset 100, vertex 103 reads nv[3].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Vector3D BetaForVert(int a) => a >= VOffset ? nv[a - VOffset] : gv[a];
        /// <summary>
        /// The same split for triangles: patch triangles use the interpolated nf, and original ones
        /// use their stored normal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        Vector3D NfF(int a) => a >= TOffset ? nf[a - TOffset] : TriangleNormals[a];

        /// <summary>
        /// Requires new vertices to occupy exactly the tail of Vertices, as Finalize leaves them.
        /// With the normals step, it smooths vertex normals over the patch, builds target normals
        /// per triangle, turns them into a right-hand side and solves for positions. Without it,
        /// the positions are solved with a zero right-hand side, so they come only from the
        /// cotangent weights with original vertices held fixed. Results overwrite the new vertex
        /// slots.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Refine(bool doNormalsStep = true)
        {
            if (Vertices.Count != VOffset + VCount)
                throw new InvalidOperationException();

            if (VCount == 0)
                return;

            if (doNormalsStep)
            {
                CompileVertexNormals();
                // Solves for the new vertices' normals, with the averaged normals of original
                // vertices held fixed as boundary values.
                nv = SolvePoisson(gv);

                foreach (var n in nv)
                    n.Normalize();

                CompileNewNormal_T();
                CompileGradients_T();
                CompileDivergences_V();

                v = SolvePoisson(Vertices, beta);
            }
            else
            {
                v = SolvePoisson(Vertices);
            }

            // v[i] is the solved position of vertex i + VOffset.
            for (int i = 0; i < VCount; i++)
                Vertices[i + VOffset] = v[i];
        }

        /// <summary>
        /// Averages incident triangle normals for every vertex, original and new; triangles freed
        /// during patching are no longer in R1Triangles and do not contribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CompileVertexNormals()
        {
            gv = new Vector3D[Vertices.Count];

            for (int i = 0; i < Vertices.Count; i++)
            {
                var n = new Vector3D(0, 0, 0);
                foreach (var t in R1Triangles[i])
                    n += TriangleNormals[t];

                n.Normalize();
                gv[i] = n;
            }
        }

        /// <summary>
        /// For each surviving patch triangle, stores the normalized sum of its three vertex normals
        /// from BetaForVert; nf stays null for freed slots.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CompileNewNormal_T()
        {
            nf = new Vector3D[TCount];
            for (int t = 0; t < TCount; t++)
            {
                var tri = Triangles[t + TOffset];
                if (tri == null) continue;
                var n = BetaForVert(tri.V1) + BetaForVert(tri.V2) + BetaForVert(tri.V3);
                n.Normalize();
                nf[t] = n;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CompileRotation_T()
        {
            r = new Rotation[TCount];
            
            for (int t = 0; t < TCount; t++)
            {
                var U = Triangles[t + TOffset];
                var n = TriangleNormals[t + TOffset];
                var m = nf[t];
                var axis = Maths.CrossN(n, m);
                var angle = Math.Acos(n * m);
                var a = Vertices[U.V1];
                var b = Vertices[U.V2];
                var c = Vertices[U.V3];
                var centroid = (a + b + c) / 3;

                r[t] = new Rotation(angle, axis, centroid);
            }
        }

        /// <summary>
        /// Each row is an axis with its component along the target normal removed; for example, for
        /// n = (0, 0, 1) the rows are (1, 0, 0), (0, 1, 0) and zero. The array is indexed by global
        /// triangle index, so CompileDivergences_V can read it for any incident triangle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CompileGradients_T()
        {
            g = new Vector3D[Triangles.Count, 3];

            for (int t = 0; t < Triangles.Count; t++)
            {
                if (Triangles[t] == null)
                    continue;

                Vector3D n = NfF(t);
                g[t, 0] = Vector3D.AxisX - n * (n * Vector3D.AxisX);
                g[t, 1] = Vector3D.AxisY - n * (n * Vector3D.AxisY);
                g[t, 2] = Vector3D.AxisZ - n * (n * Vector3D.AxisZ);
            }
        }
                
        /// <summary>
        /// For each new vertex, sums over its incident triangles: the edge opposite the vertex is
        /// crossed with the triangle's target normal, and that vector is dotted with the triangle's
        /// three projected axes to give the X, Y and Z parts of beta.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CompileDivergences_V()
        {
            beta = new Vector3D[VCount];
            
            for (int v = 0; v < VCount; v++)
            {
                var vi = v + VOffset;
                var d = new Vector3D(0, 0, 0);
                foreach (var t in R1Triangles[vi])
                {
                    var xx1 = Data.GetOpposingEdge(t, vi);
                    var e1 = xx1.Item1;
                    var e2 = xx1.Item2;
                    var edge = new Vector3D(Vertices[e1], Vertices[e2]);
                    var fn = NfF(t);
                    var C = Vector3D.Cross(edge, fn);

                    d.X += C * g[t, 0];
                    d.Y += C * g[t, 1];
                    d.Z += C * g[t, 2];
                }
                beta[v] = d;
            }
        }
        
        /// <summary>
        /// Builds one sparse system over the new vertices and solves its three columns together.
        /// Each neighbour pair gets weight wij, half the sum of the cotangents of the two angles
        /// opposite their edge. The diagonal takes -wij, a new neighbour gets wij off the diagonal,
        /// and an original neighbour's known value moves to the right-hand side. Assembly reads
        /// f_old only at indices below VOffset, which is why either accepted length works. If the
        /// solver does not converge, the inputs for the new vertices are returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T[] SolvePoisson<T>(IList<T> f_old, IList<Vector3D> rhs = null) where T : Point3D
        {
            if (rhs != null && rhs.Count != VCount)
                throw new ArgumentException("Initial Vertex Normals must have same size as Vertices new portion");

            if (f_old.Count != Vertices.Count && f_old.Count != Vertices.Count - VCount)
                throw new ArgumentException("f_old must have the same size as Vertices, or Vertices minus the new portion");

            if (VCount == 0)
                return null;


            var A = new SparseMatrix(VCount, VCount);
            var b = new DenseMatrix(VCount, 3);
            var x = new DenseMatrix(VCount, 3);

            for (int v = 0; v < VCount; v++)
            {
                var vi = v + VOffset;
                var v_x = Vertices[vi];

                if(rhs != null)
                    b.SetRow(v, rhs[v].ToVector());

                foreach (var v2 in R1Vertices[vi])
                {
                    var v2_x = Vertices[v2];

                    var shared = Data.GetCommonTriangles(vi, v2);

                    //make sure its interor, i.e. 2 common triangles
                    if (shared.Count != 2)
                        throw new InvalidOperationException();

                    double sum = 0.0f;
                    foreach (var t in shared)
                    {
                        var i3 = Data.GetThirdVertex(t, vi, v2);

                        var v3_x = Vertices[i3];

                        // alpha i j
                        var a = new Vector3D(v3_x, v_x).NormalizedOrThrow();
                        var b2 = new Vector3D(v3_x, v2_x).NormalizedOrThrow();
                        var dot = a * b2;
                        var acos = Math.Acos(dot);
                        // Cotangent of the angle at the third vertex; for example, 60 degrees
                        // gives a dot of 0.5, a sine of about 0.866 and a cot of about 0.577,
                        // while 90 degrees gives 0.
                        var cot = dot / Math.Sin(acos);

                        // sum over adjacent triangles
                        sum += cot;
                    }

                    // With two 60-degree opposite angles, wij is about 0.577; each row's diagonal
                    // ends as minus the sum of that row's weights.
                    var wij = sum / 2;
                    A[v, v] -= wij;
                    if (v2 >= VOffset)
                    {
                        var v2n = v2 - VOffset;
                        A[v, v2n] = wij;
                    }
                    else
                    {
                        // rhs matrix is the xyz components of vectors (vertices) in the side dimension, equations in the vertical dimension
                        b.SetRow(v, b.Row(v) - wij * (f_old[v2].ToVector()));
                    }
                }
            }


            //if the solver does not converge, keep the old values
            if (A.TrySolveIterative(b, x, new BiCgStab(), new DiagonalPreconditioner()) != IterationStatus.Converged)
                return f_old.Skip(VOffset).ToArray();


            //evaluate result into T list
            var isN = typeof(T) == typeof(Vector3D);
            // Converts each solved row to the requested point or vector type, chosen by whether T
            // is Vector3D.
            T conv(MathNet.Numerics.LinearAlgebra.Vector<double> row) => isN ? (object)row.ToVector3D() as T : (object)row.ToPoint3D() as T;

            var result = x.EnumerateRows().Select(conv).ToArray();

            if (result == null)
                throw new InvalidOperationException();

            return result;
        }
    }
}
