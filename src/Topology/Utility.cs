/*
 * Mesh utilities for Eyeshot meshes: plane sections, splitting a mesh into edge-connected pieces,
 * repairing collinear triangles, and deleting triangles with index compaction. FastSection
 * collects one cut point per crossed mesh edge through ProcessIntersection into a SectionBuilder,
 * then AddFirst and AddLast chain those points into one ordered path. SplitDisjointFixed calls
 * FixDegenerateTriangles on the mesh it is given before flood-filling it, and RemoveDisjoint keeps
 * the piece that FindMeshByPoints matches to the given points. FixDegenerateTriangles,
 * RemoveDegenerateTriangles and RemoveUnused change the mesh passed in. RemoveUnused is called
 * after triangles are dropped, to discard vertices, normals and texture coordinates that no
 * triangle references any more.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot.Translators;

using QuaviRio;
using QuaviRio.Utility;


namespace QuaviRio.Topology
{
    public static class Utility
    {
        
        /// <summary>
        /// Linear scan for the point nearest p0 using DistanceTo; the strict comparison keeps the
        /// first of equally near points, and an empty sequence returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public Point3D FindClosest (IEnumerable<Point3D> pts, Point3D p0) {
            Point3D result = null;
            double min_SqDist = double.PositiveInfinity;

            foreach (var pt in pts) {
                double dist = pt.DistanceTo(p0);
                if (dist < min_SqDist) {
                    min_SqDist = dist;
                    result = pt;
                }
            }
            return result;
        }

        /// <summary>
        /// Sections with Eyeshot's Mesh.Section and returns the longest LinearPath among the
        /// results. The exception fires only when Section returns nothing at all; if it returns
        /// entities but none is a LinearPath, or all have zero length (Max starts at 0 and the test
        /// is strict), the result is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public LinearPath LongestSection (Mesh m, Plane plane, double tol = 0) {
            var sections = m.Section(plane, tol);
            var paths = sections.OfType<LinearPath>();
            if (sections.Length == 0) { throw new InvalidOperationException(S.no_sections_pl_mesh); }

            double Max = 0;
            LinearPath res = null;

            foreach (var p in paths) {
                double L = p.Length();
                if (L > Max) { Max = L; res = p; }
            }

            return res;
        }

        /// <summary>
        /// Builds the section without library sectioning: each triangle that reaches or crosses the
        /// plane adds one segment between two cut points, cut points are shared per mesh edge, and
        /// the segments are chained starting from cut point 0. Only that one chain is returned, so
        /// a plane that cuts the mesh into several separate loops yields just the loop holding the
        /// first cut point created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LinearPath[] FastSection (Mesh mesh, Plane plane){

            var T = mesh.Triangles;
            var V = mesh.Vertices;

            // EdgePointIndex makes two triangles that share a crossed edge reuse one cut point, so
            // each cut point gets one neighbour per triangle through it, which is the count
            // AddFirst and AddLast expect.
            var builder = new SectionBuilder {
                Vertices = V,
                CutPoints = new List<Point3D>(),
                Adjacency = new Dictionary<int, List<int>>(),
                EdgePointIndex = new Dictionary<(int, int), int>(),
                Loop = new LinkedList<int>()
            };


            // For all triangles, find edges that intersect the plane
            foreach (var tri in T) {

                // The signs decide which side each vertex lies on, and the absolute distances
                // become ProcessIntersection's interpolation weights. A vertex exactly on the
                // plane has sign 0, so triangles touching the plane at a vertex or an edge are not
                // skipped.
                double dist_V1 = plane.DistanceTo(V[tri.V1]);
                double dist_V2 = plane.DistanceTo(V[tri.V2]);
                double dist_V3 = plane.DistanceTo(V[tri.V3]);
                int SIGN1 = Math.Sign(dist_V1); // -1, 0, 1
                int SIGN2 = Math.Sign(dist_V2); // -1, 0, 1
                int SIGN3 = Math.Sign(dist_V3); // -1, 0, 1

                // Skip if all vertices of triangle are above (1) or below (-1) the plane.
                if (Math.Abs(SIGN1 + SIGN2 + SIGN3) == 3) continue;

                // Picks the pair of vertices whose signs match and passes the odd one out as the
                // third vertex. When all three signs differ, the vertex lying exactly on the plane
                // (sign 0) is paired with the vertex above it.
                if (SIGN1 == SIGN2) { ProcessIntersection(tri.V1, tri.V2, tri.V3, Math.Abs(dist_V1), Math.Abs(dist_V2), Math.Abs(dist_V3), ref builder); }
                else if (SIGN2 == SIGN3)  { ProcessIntersection(tri.V2, tri.V3, tri.V1, Math.Abs(dist_V2), Math.Abs(dist_V3), Math.Abs(dist_V1), ref builder); }
                else if (SIGN1 == SIGN3) { ProcessIntersection(tri.V1, tri.V3, tri.V2, Math.Abs(dist_V1), Math.Abs(dist_V3), Math.Abs(dist_V2), ref builder); }
                else if (SIGN1 + SIGN2 == 1) { ProcessIntersection(tri.V1, tri.V2, tri.V3, Math.Abs(dist_V1), Math.Abs(dist_V2), Math.Abs(dist_V3), ref builder); }
                else if (SIGN2 + SIGN3 == 1) { ProcessIntersection(tri.V2, tri.V3, tri.V1, Math.Abs(dist_V2), Math.Abs(dist_V3), Math.Abs(dist_V1), ref builder); }
                else if (SIGN1 + SIGN3 == 1) { ProcessIntersection(tri.V1, tri.V3, tri.V2, Math.Abs(dist_V1), Math.Abs(dist_V3), Math.Abs(dist_V2), ref builder); }

            }
            
            // connect edges
            builder.Loop.AddFirst(0);
            // Chaining starts at cut point 0. If no triangle reached the plane there is no key 0
            // and the dictionary indexer throws KeyNotFoundException. With two neighbours,
            // AddFirst walks one way and AddLast the other; on a closed ring AddFirst already
            // walks the whole ring and AddLast only appends its start again, so the path ends
            // where it began.
            var verts2edges = builder.Adjacency[0];
            if (verts2edges.Count == 2) {
                AddFirst(verts2edges[0], ref builder);
                AddLast(verts2edges[1], ref builder);
            } else if (verts2edges.Count == 1) {
                AddFirst(verts2edges[0], ref builder);
            }

            // Loop holds cut-point indices in path order; they are turned into positions for a
            // single LinearPath.
            var ps = new Point3D[builder.Loop.Count];
            int i = 0;
            foreach (var v in builder.Loop) {
                ps[i++] = builder.CutPoints[v];
            }
            var linearPath = new LinearPath(ps);

            return new LinearPath[] { linearPath };
        }


        /// <summary>
        /// Positions of the triangle's corners in V1, V2, V3 order.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static Point3D[] TrianglePoints (IndexTriangle t, Point3D[] V) => new Point3D[] { V[t.V1], V[t.V2], V[t.V3] };
        /// <summary>
        /// The triangle must implement ITriangleSupportsTextureCoords: otherwise the as cast gives
        /// null and reading T1 throws NullReferenceException. T1 to T3 index UV separately from the
        /// vertex indices.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static PointF[] TriangleUVs (IndexTriangle t, PointF[] UV) {
            var UVt = t as ITriangleSupportsTextureCoords;

            return new PointF[] { UV[UVt.T1], UV[UVt.T2], UV[UVt.T3] };
        }
        /// <summary>
        /// For a SmoothTriangle, sums the normals of its three corners and normalizes unless told
        /// not to (an unnormalized sum of unit normals can reach length 3). Any other triangle type
        /// takes N[i], so N is then indexed by triangle rather than by corner.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static Vector3D AverageNormal (int i, IndexTriangle[] T, Vector3D[] N, bool normalize = true) {
            if (T[i] is SmoothTriangle SmT) {
                Vector3D nn = N[SmT.N1] + N[SmT.N2] + N[SmT.N3];
                if (normalize) { nn.Normalize(); }
                return nn;
            } else {
                return N[i];
            }
        }


        // Remove all separate pieces except the one that contains these points.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public Mesh RemoveDisjoint (Mesh mesh, Point3D[] points) {
            // actually removes the disjoint pieces.
            var m = FindMeshByPoints(SplitDisjointFixed(mesh), points);
            // The kept piece takes the source mesh's colour. SplitDisjointFixed repairs the input
            // mesh in place before splitting, so mesh itself is modified by this call as well.
            m.SetColor(mesh.Color);
            if (m == null) { m = mesh; }
            return m;
        }

        /// <summary>
        /// Splits the mesh into pieces joined through shared edges. Triangles that meet only at a
        /// single vertex land in separate pieces, because a neighbour found through a shared vertex
        /// is accepted only if it also holds one of the current triangle's other two corners. The
        /// mesh is welded and repaired first, and TopologyData is built afterwards so its
        /// per-vertex triangle lists match the repaired triangles.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static Mesh[] SplitDisjointFixed (this Mesh mesh) {
            var MESH = mesh;

            FixDegenerateTriangles(MESH);

            var T = new TopologyData(MESH, null, true);

            // A triangle's flag is set when the triangle is first assigned to a piece, so each
            // triangle belongs to exactly one piece.
            var visited_triangles = new QuaviRio.Utility.BitArray(MESH.Triangles.Length);
            
            var disj_tris = new List<List<int>>();
            var acc = new List<int>();
            var remainder = new List<int>();
            // Each pass of the outer loop seeds a new piece with an unvisited triangle and grows
            // it breadth first: remainder is the current frontier and acc gathers the triangles
            // newly reached from it. After the swap those become the next frontier, and the old
            // list is cleared and reused.
            while (visited_triangles.TryFind(false, out int first)) {
                disj_tris.Add(new List<int>());
                disj_tris.Last().Add(first);
                visited_triangles[first] = true;
                remainder.Clear();
                remainder.Add(first);

                while (remainder.Count != 0) {
                    acc.Clear();

                    foreach (var ti in remainder) { FloodTriangle(ti); }

                    Utils.Swap(ref acc, ref remainder);
                }

                            
                // Scans the triangles listed around each corner of triangle a in T.R1Triangles and
                // takes the unvisited ones that also hold one of a's other two corners. Example:
                // for a = (4,7,9), neighbour (7,9,12) is taken through corner 7 because it
                // contains 9, while (7,15,16) is not, since it shares only vertex 7.
                void FloodTriangle (int a) {
                    var vs = MESH.Triangles[a].ToArray();

                    for (int i = 0; i < 3; i++) {
                        int i1 = (i + 1) % 3;
                        int i2 = (i + 2) % 3;

                        foreach (var tai in T.R1Triangles[vs[i]]) {
                            if (tai == a) { continue; }
                            if (visited_triangles[tai]) { continue; }
                            var ta = MESH.Triangles[tai].ToArray();
                            if (ta.Contains(vs[i1]) || ta.Contains(vs[i2])) {
                                disj_tris.Last().Add(tai);
                                visited_triangles[tai] = true;
                                acc.Add(tai);
                            }

                        }
                    }
                }
            }

            IndexTriangle GetIndexTri(int a) => MESH.Triangles[a].cc();


            // Each piece starts from MESH.cc() and is given only its own triangles. RemoveUnused
            // then drops and renumbers vertices, normals and texture coordinates so the piece
            // indexes only its own data.
            var res = new Mesh[disj_tris.Count];
            for (int i = 0; i < disj_tris.Count; i++) {
                var m = MESH.cc();
                var tt = disj_tris[i].Select(GetIndexTri).ToArray();
                m.Triangles = tt;

                RemoveUnused(m);
                res[i] = m;
            }

            return res;
        }



        // Removes triangles with collinear vertices (normal is 0 vector)
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static void RemoveDegenerateTriangles (this Mesh mesh) {
            // Keeps only the triangles for which Utils.TryCalculateTriangleNormal succeeds,
            // compacts the mesh arrays, then rebuilds normals from what remains. Unlike
            // FixDegenerateTriangles, it never tries to save a degenerate triangle by flipping an
            // edge.
            var V = mesh.Vertices;
            var Tri = mesh.Triangles;
            var TS = new List<IndexTriangle>(Tri.Length);
            Vector3D N;
            foreach (var T in Tri) {
                if (Utils.TryCalculateTriangleNormal(T, V, out N)) { TS.Add(T); }
            }
            // Normals is set to null before UpdateNormals so Eyeshot recomputes them for the
            // reduced triangle set.
            mesh.Triangles = TS.ToArray();
            RemoveUnused(mesh);
            mesh.Normals = null;
            mesh.UpdateNormals();
        }

        /// <summary>
        /// Repairs collinear triangles by flipping their longest edge with the triangle on the
        /// other side, and removes those that cannot be flipped. Weld comes first so that triangles
        /// meeting along an edge share vertex indices, which the TopologyData lookups of common
        /// triangles and third vertices depend on. Triangles is changed in place during the loop;
        /// removed entries are set to null and filtered out at the end.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static void FixDegenerateTriangles (this Mesh mesh) {
            mesh.Weld();
            var T = new TopologyData (mesh, null, true);
            Point3D[] V = mesh.Vertices;
            var Triangles = mesh.Triangles;
            // Only the first triangle's type is checked; when triangles carry no normal indices,
            // the Normals array is cleared.
            if (Triangles.Length > 0 && mesh.Triangles[0] is not ITriangleSupportsNormals) { mesh.Normals = null; }

            int N_fixed = 0;
            int N_removed = 0;

            Vector3D area;

            foreach (var i0 in Triangles.Indices()) {
                var tri = Triangles[i0];
                var tX = tri.GetV();
                var P = tri.GetV().Select(i => V[i]);
                // Edge k runs from corner k to corner k+1, so Vs[0] and Vs[2] both touch corner 0
                // and their cross product is zero exactly when the three points are collinear or
                // two coincide.
                var Vs = new[] { new Vector3D(P.ElementAt(0), P.ElementAt(1)), new Vector3D(P.ElementAt(1), P.ElementAt(2)), new Vector3D(P.ElementAt(2), P.ElementAt(0)) };

                area = Vector3D.Cross(Vs[0], Vs[2]);
                if (!area.IsZero) {
                    area.Normalize();
                }
                // A zero cross product cannot be normalized, so it stays non-unit and marks the
                // triangle as degenerate.
                if (!area.IsUnit) {
                    
                    // Example: corners (0,0,0), (2,0,0), (1,0,0) give edge lengths 2, 1, 1, so
                    // index is 0. Then v1 is corner 0, v2 is corner 1, and v3, corner 2, lies
                    // between them on that longest edge.
                    int index = Vs.IndexOfBest(v => v.Length, Utils.OpGT<double>);
                    int i1 = index; // Longest edge
                    int i2 = (index + 1) % 3; // Next edge counter clock-wise
                    int i3 = (index + 2) % 3; // Third edge

                    int v1 = tX[i1]; // V index of start of longest edge
                    int v2 = tX[i2]; // V index of end of longest edge
                    int v3 = tX[i3]; // V index of the vertex not on the longest edge

                    // Get triangle across the longest edge of the collinear triangle.
                    var ct = T.GetCommonTriangles(v1, v2);

                    bool turned = false;

                    // The flip re-splits the quad v1, v3, v2, v3X. This triangle becomes (v1, v3X,
                    // v3) by replacing v2, and the neighbour becomes (v3, v2, v3X) by replacing
                    // v1, so the new shared edge runs from v3 to v3X. Only the first neighbour
                    // that qualifies is used.
                    foreach (var i1X in ct) {
                        if (i1X == i0) { continue; }
                        var tri2 = Triangles[i1X];
                        var v3X = T.GetThirdVertex(i1X, v1, v2);
                        // A neighbour whose third vertex is v3 covers the same three points, so
                        // flipping with it would not help.
                        if (v3X == v3) { continue; }

                        var tX2 = tri2.GetV();
                        var i2X = Array.IndexOf(tX2, v1);
                        var i3X = Array.IndexOf(tX2, v3X);
                        if (!Utils.TryCalculateTriangleNormal(tri2, V, out var area2)) { continue; } // If it is still degenerate -> no use
                        // Turn the edge between the 2 triangles, making the core quad into 2 new (hopefully non-collinear) triangles
                        tri.SetV(i2, v3X);
                        tri2.SetV(i2X, v3);

                        // T's triangles and per-vertex lists are updated in step: v1 and v2 each
                        // lose one triangle, v3 and v3X each gain one. Later GetCommonTriangles
                        // and GetThirdVertex calls in this loop depend on that. A neighbour
                        // changed here is tested again when the loop reaches its index, if that
                        // index comes later.
                        T.Triangles[i0].SetV(i2, v3X);
                        T.Triangles[i1X].SetV(i2X, v3);
                        T.R1Triangles[v1].Remove(i1X);
                        T.R1Triangles[v3X].Add(i0);

                        T.R1Triangles[v2].Remove(i0);
                        T.R1Triangles[v3].Add(i1X);

                        // For smooth triangles: Update normal mapping
                        if (tri is ITriangleSupportsNormals SmT_1) { if (tri2 is ITriangleSupportsNormals SmT_2) {
                            var n1 = SmT_1.GetN(i3); // Normal at the third vertex of the first triangle. Moves into the second triangle.
                            var n2 = SmT_2.GetN(i3X); // Normal at the third vertex of the second triangle. Moves into the first triangle.
                            // Positions i2 and i2X are where v3X and v3 were written, so the
                            // swapped corner normals sit with their vertices.
                            SmT_1.SetN(i2, n2);
                            SmT_2.SetN(i2X, n1);
                        }}
                        if (tri is ITriangleSupportsTextureCoords rTri_1) { if (tri2 is ITriangleSupportsTextureCoords rTri_2) {
                            var t1 = rTri_1.GetT(i3); // Tex-Coord at the third vertex of the first triangle. Moves into the second triangle.
                            var t2 = rTri_2.GetT(i3X); // Tex-Coord at the third vertex of the second triangle. Moves into the first triangle.
                            rTri_1.SetT(i2, t2);
                            rTri_2.SetT(i2X, t1);
                        }}

                        turned = true;
                        N_fixed += 1;
                        break;
                    }


                    // if the triangle could not be turned, remove it!
                    if (!turned) {
                        // A triangle that could not be flipped is first taken out of T's
                        // per-vertex lists so later neighbour searches in this loop cannot pick
                        // it, then nulled in both arrays.
                        T.R1Triangles[tri.V1].Remove(i0);
                        T.R1Triangles[tri.V2].Remove(i0);
                        T.R1Triangles[tri.V3].Remove(i0);
                        
                        Triangles[i0] = null;
                        T.Triangles[i0] = null;

                        N_removed += 1;
                    }
                } 

            }

            // Nulled entries are filtered out, and RemoveUnused drops any vertex left without a
            // triangle.
            var TRISt = Triangles.Where(t => t is not null).ToArray();
            mesh.Triangles = TRISt;
            RemoveUnused(mesh);
        }


        // Removes vertices, normals and texture coordinates that no triangle uses
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveUnused (this Mesh mesh) {
            // Normal and texture indices are compacted only if the first triangle's type supports
            // them and the matching array exists; a null or empty triangle array skips both. When
            // Vertices is set, Triangles must not be null, since the vertex pass iterates it.
            var T = mesh.Triangles;
            var V = mesh.Vertices;
            var UV = mesh.TextureCoords;
            var N = mesh.Normals;
            bool use_norms = T is not null && T.Length > 0 && T[0] is ITriangleSupportsNormals && N is not null;
            bool use_tex = T is not null && T.Length > 0 && T[0] is ITriangleSupportsTextureCoords && UV is not null;
            if (V is not null) {
                bool[] v_used = new bool[V.Length];
                // Each array is compacted in turn, and every triangle's indices are rewritten
                // through the map; an element that any triangle uses is kept, so no triangle is
                // given -1.
                foreach (var tri in T) { v_used[tri.V1] = v_used[tri.V2] = v_used[tri.V3] = true; }

                mesh.Vertices = CompactArray(mesh.Vertices, v_used, out var v_map);
                foreach (var tri in T) {
                    tri.V1 = v_map[tri.V1];
                    tri.V2 = v_map[tri.V2];
                    tri.V3 = v_map[tri.V3];
                }
            }
            if (use_norms) {
                bool[] n_used = new bool[N.Length];
                foreach (ITriangleSupportsNormals tri in T) {
                    n_used[tri.N1] = n_used[tri.N2] = n_used[tri.N3] = true;
                }
                mesh.Normals = CompactArray(mesh.Normals, n_used, out var n_map);
                foreach (ITriangleSupportsNormals tri in T) {
                    tri.N1 = n_map[tri.N1];
                    tri.N2 = n_map[tri.N2];
                    tri.N3 = n_map[tri.N3];
                }
            }
            if (use_tex) {
                bool[] uv_used = new bool[UV.Length];
                foreach (ITriangleSupportsTextureCoords tri in T) {
                    uv_used[tri.T1] = uv_used[tri.T2] = uv_used[tri.T3] = true;
                }
                mesh.TextureCoords = CompactArray(mesh.TextureCoords, uv_used, out var uv_map);
                foreach (ITriangleSupportsTextureCoords tri in T) {
                    tri.T1 = uv_map[tri.T1];
                    tri.T2 = uv_map[tri.T2];
                    tri.T3 = uv_map[tri.T3];
                }
            }


            // Keeps used elements in their original order and records old index to new index, with
            // -1 for dropped ones. Example: flags true, false, true keep elements 0 and 2 and give
            // the map 0, -1, 1.
            static TItem[] CompactArray<TItem> (TItem[] a, bool[] elem_used, out int[] map) {
                var result = new List<TItem>();
                map = new int[a.Length];

                foreach (var i in a.Indices()) {
                    if (elem_used[i]) {
                        result.Add(a[i]);
                        map[i] = result.Count - 1;
                    } else {
                        map[i] = -1;
                    }
                }

                return result.ToArray();
            }
        }


        /// <summary>
        /// Returns the indices of triangles that are the only user of at least one vertex. Per
        /// vertex, reverse_connections is 0 until a triangle is seen, the triangle index plus one
        /// after exactly one, and -1 after two or more; the +1 keeps triangle 0 distinct from none.
        /// Example: if only triangle 5 uses vertex 9, entry 9 ends at 6 and 5 is returned.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static SortedSet<int> FindLoneTriangles (IndexTriangle[] tris, int N_vertices) {
            var reverse_connections = new int[N_vertices];

            void ConnectVerts (int vx, int tri) {
                if (reverse_connections[vx] == 0) { reverse_connections[vx] = tri + 1; } else if (reverse_connections[vx] > 0) { reverse_connections[vx] = -1; }
            }

            foreach (var i in tris.Indices()) {
                var T = tris[i];
                ConnectVerts(T.V1, i);
                ConnectVerts(T.V2, i);
                ConnectVerts(T.V3, i);
            }

            var triangles_that_need_dynamic_neighbor_calculation = new SortedSet<int>();
            foreach (var i in reverse_connections.Indices()) {
                if (reverse_connections[i] > 0) {
                    triangles_that_need_dynamic_neighbor_calculation.Add(reverse_connections[i] - 1);
                }
            }

            return triangles_that_need_dynamic_neighbor_calculation;
        }

        

        /// <summary>
        /// Prepends cut points, leaving each point through the neighbour that is not the old head
        /// it came from. It stops at an open end (one neighbour), or when the next point is the
        /// tail, which closes a ring without a duplicate. More than two neighbours, such as at the
        /// cut point of a mesh edge shared by three crossed triangles, throws
        /// InvalidOperationException. Each step recurses once.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        static void AddFirst (int point, ref SectionBuilder builder) {
            // Reaching the other end of the loop means the section is closed.
            if (point == builder.Loop.Last.Value) { return; }
            var adj = builder.Adjacency[point];
            var prev = builder.Loop.First.Value;

            builder.Loop.AddFirst(point);
            if (adj.Count == 2) {
                if (adj[0] == prev) {
                    AddFirst(adj[1], ref builder);
                } else if (adj[1] == prev) {
                    AddFirst(adj[0], ref builder);
                } else { throw new InvalidOperationException(); }
            } else if (adj.Count == 1) {
                return; // Attached to only 1 vertex
            } else { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// Mirror of AddFirst that appends at the tail. Meeting the head appends it once more, so a
        /// closed section comes out with equal first and last points; on a ring, AddFirst has
        /// already walked everything and AddLast is called with the head itself.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        static void AddLast (int point, ref SectionBuilder builder) {
            // Reaching the head of the loop closes the path.
            if (point == builder.Loop.First.Value) { builder.Loop.AddLast(point); return; }
            var adj = builder.Adjacency[point];
            var prev = builder.Loop.Last.Value;

            builder.Loop.AddLast(point);
            if (adj.Count == 2) {
                if (adj[0] == prev) {
                    AddLast(adj[1], ref builder);
                } else if (adj[1] == prev) {
                    AddLast(adj[0], ref builder);
                } else { throw new InvalidOperationException(); }
            } else if (adj.Count == 1) {
                return; // Attached to only 1 vertex
            } else { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// v1 and v2 lie on the same side or both on the plane, and v3 is the odd vertex, so the
        /// segment joins the cut points on edges v1–v3 and v2–v3. Each edge key stores the smaller
        /// index first, so a neighbouring triangle with the opposite winding finds the same key.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        static void ProcessIntersection (int v1, int v2, int v3, double d1, double d2, double d3, ref SectionBuilder builder) {
            (int, int) edge1;
            if (v1 < v3) {
                edge1 = (v1, v3);
            } else {
                edge1 = (v3, v1);
            }

            (int, int) edge2;
            if (v2 < v3) {
                edge2 = (v2, v3);
            } else {
                edge2 = (v3, v2);
            }

            int p1;
            bool new1 = !builder.EdgePointIndex.TryGetValue(edge1, out p1);

            int p2;
            bool new2 = !builder.EdgePointIndex.TryGetValue(edge2, out p2);

            // The cut point sits at fraction d1/(d1+d3) from v1 toward v3. Example: d1 = 1 and d3
            // = 3 give ray 0.25 and X = 0.75·V1 + 0.25·V3. A vertex on the plane (d1 = 0) yields
            // that vertex itself.
            if (new1) { p1 = builder.CutPoints.Count; double ray = d1 / (d1 + d3); var X = (1 - ray) * builder.Vertices[v1] + ray * builder.Vertices[v3]; builder.CutPoints.Add(X); builder.EdgePointIndex.Add(edge1, p1); }
            if (new2) { p2 = builder.CutPoints.Count; double ray = d2 / (d2 + d3); var X = (1 - ray) * builder.Vertices[v2] + ray * builder.Vertices[v3]; builder.CutPoints.Add(X); builder.EdgePointIndex.Add(edge2, p2); }

            List<int> edg_list;
            // Each triangle's segment is recorded in both directions, so in a closed manifold
            // section every cut point ends with two neighbours.
            if (!builder.Adjacency.TryGetValue(p1, out edg_list)) { edg_list = new(); builder.Adjacency.Add(p1, edg_list); }
            List<int> edg_list2;
            if (!builder.Adjacency.TryGetValue(p2, out edg_list2)) { edg_list2 = new(); builder.Adjacency.Add(p2, edg_list2); }

            edg_list.Add(p2);
            edg_list2.Add(p1);
        }



        /// <summary>
        /// Tests meshes in order and returns the first one that matches every point. A point
        /// matches when any of three segments through it, along Y, X and Z and reaching maxDistance
        /// to each side, gets any result from FindClosestTriangle. An empty points array makes the
        /// first mesh match; if no mesh matches, InvalidOperationException is thrown.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static Mesh FindMeshByPoints (Mesh[] meshes, Point3D[] points, double maxDistance = 1) {
            Vector3D[] lines = new Vector3D[3] { Vector3D.AxisY * maxDistance, Vector3D.AxisX * maxDistance, Vector3D.AxisZ * maxDistance };
            // some vectors (in all directions)
            var identity = new Identity();
            foreach (Mesh m in meshes) {
                bool allHit = true;
                foreach (Point3D point in points) {
                    bool hit = false;
                    foreach (Vector3D vec in lines) {
                        // once for each vector
                        var ray = new Segment3D(point - vec, point + vec);
                        // in both directions
                        if (m.FindClosestTriangle(identity, ray).Any()) { hit = true; break; }
                        // mesh contains ray = point
                    }
                    if (!hit) { allHit = false; break; } // No rays hit -> no need to check other points.
                }
                // This mesh was the hit mesh for ALL points
                if (allHit) { return m; }
            }
            throw new InvalidOperationException(S.idk_wat_mesh);
        }

        /// <summary>
        /// Builds the result from mesh.cc&lt;Mesh&gt;() with the unselected triangles; duplicate
        /// indices are ignored and each index must be within the triangle array. Surviving
        /// triangles are renumbered in place, and only the vertices, normals and texture
        /// coordinates they use are kept, in order of first use. Example: if the first survivor
        /// uses vertices 7, 3, 9, they become 0, 1, 2.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static Mesh DeleteTriangles (Mesh mesh, IEnumerable<int> selected_triangles) {
            selected_triangles = selected_triangles.Distinct();
            int Total_tri = mesh.Triangles.Length;
            int Remove_tris = selected_triangles.Count();

            Remapper V = new Remapper();
            Remapper N = new Remapper();
            Remapper T = new Remapper();
            int remp_i = 0;

            // Create new triangles, skipping the selected ones
            var Tris_old = mesh.Triangles.ccItems();
            // Sized from the count of distinct indices, so each surviving triangle fills one slot
            // and remp_i ends at the array length.
            var Tris_new = new IndexTriangle[Total_tri - Remove_tris];

            foreach (var i in selected_triangles) { Tris_old[i] = null; }
            foreach (var T_old in Tris_old) {
                if (T_old is not null) {
                    T_old.V1 = V.MapItem(T_old.V1);
                    T_old.V2 = V.MapItem(T_old.V2);
                    T_old.V3 = V.MapItem(T_old.V3);

                    // Normal indices are mapped only for SmoothTriangle, and texture indices only
                    // for RichSmoothTriangle or RichTriangle; each kind has its own Remapper, so
                    // the three index spaces stay separate.
                    if (T_old is SmoothTriangle sTri) {
                        sTri.N1 = N.MapItem(sTri.N1);
                        sTri.N2 = N.MapItem(sTri.N2);
                        sTri.N3 = N.MapItem(sTri.N3);
                    }
                    if (T_old is RichSmoothTriangle rsTri) {
                        rsTri.T1 = T.MapItem(rsTri.T1);
                        rsTri.T2 = T.MapItem(rsTri.T2);
                        rsTri.T3 = T.MapItem(rsTri.T3);
                    } else if( T_old is RichTriangle rTri) {
                        rTri.T1 = T.MapItem(rTri.T1);
                        rTri.T2 = T.MapItem(rTri.T2);
                        rTri.T3 = T.MapItem(rTri.T3);
                    }

                    Tris_new[remp_i] = T_old;
                    remp_i += 1;

                }
            }
            var mesh2= mesh.cc<Mesh>();
            mesh2.Triangles = Tris_new;
            // Remap returns null for a null source array, so a mesh without normals or texture
            // coordinates keeps them null.
            mesh2.Vertices = V.Remap(mesh.Vertices);
            mesh2.Normals = N.Remap(mesh.Normals);
            mesh2.TextureCoords = T.Remap(mesh.TextureCoords);


            return mesh2;
        }

        /// <summary>
        /// Hands out new indices in order of first request, then gathers array entries in that new
        /// order. LUT maps old to new and LUT_reverse maps new to old. Every used index must pass
        /// through MapItem before Remap, and the source array must contain every recorded old
        /// index.
        /// </summary>
        public class Remapper {
            Dictionary<int, int> LUT;
            Dictionary<int, int> LUT_reverse;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public int MapItem (int index) {
                int mapped;
                if (!LUT.TryGetValue(index, out mapped)) {
                    // The new index is the count before insertion, so new indices run 0, 1, 2
                    // without gaps, and repeated requests return the same value.
                    mapped = LUT.Count;
                    LUT.Add(index, mapped);
                    LUT_reverse.Add(mapped, index);
                }
                return mapped;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public T[] Remap<T> (T[] array) {
                if (array is null) return null;
                var ret = new T[LUT.Count];

                foreach (var i in ret.Indices()) { ret[i] = array[LUT_reverse[i]]; }

                return ret;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Remapper () {
                LUT = new Dictionary<int, int>();
                LUT_reverse = new Dictionary<int, int>();
            }
        }

        /// <summary>
        /// State shared by one FastSection call, passed by ref through ProcessIntersection,
        /// AddFirst and AddLast. CutPoints holds cut positions, EdgePointIndex maps a sorted
        /// vertex-index pair to its edge's cut point, Adjacency maps a cut point to the cut points
        /// it is joined to by triangle segments, Loop holds the final ordered chain, and Vertices
        /// are the mesh vertices being cut.
        /// </summary>
        private struct SectionBuilder {
            public Dictionary<int, List<int>> Adjacency;
            public LinkedList<int> Loop;
            public Dictionary<(int, int), int> EdgePointIndex;
            public List<Point3D> CutPoints;
            public Point3D[] Vertices;
        }
    }
}
