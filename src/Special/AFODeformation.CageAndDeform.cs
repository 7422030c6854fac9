/*
 * Builds a closed cubic NURBS cage surface from edge, profile and apex nodes, then uses it to
 * deform the piece's mesh. UpdateCage places every node joint, builds the surface, and turns it
 * into a weight mesh that CalcScalar samples to give each mesh vertex a weight. Deform then either
 * shifts vertices by the displacement vector scaled by that weight, or blends them toward fitted
 * positions or hands the weights to the fitting callback. UpdateCage has to run before Deform,
 * because Deform relies on WeightMesh, vertexWeights and the cleared smoothing cache. Node
 * selection helpers and preset file handlers share the same form state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuaviRio.Modification;
using QuaviRio.Topology;
using QuaviRio.Utility;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using static QuaviRio.Utility.Utils;
using static QuaviRio.Utility.Extensions;
using colorMethodType = devDept.Eyeshot.Entities.colorMethodType;
using Color = System.Drawing.Color;

namespace QuaviRio.Special
{
	public partial class AFODeformation: Form, IModifierAgent
    {
		#region IModifierAgent
		
		/// <summary>
		/// The cage is rebuilt only when nodes changed, and alwaysDeform doubles as the accuracy
		/// flag, so a forced update also regenerates the surface at the finer 0.01 tolerance. The
		/// viewport refreshes even when no deformation is needed.
		/// </summary>
		public void UpdateCageAndDeform(bool alwaysDeform, bool nodesChanged = true)
        {
            if (nodesChanged)
            UpdateCage(alwaysDeform);
            if (alwaysDeform || NeedsDeformation())
            {
                Deform();
            }
            mf.UpdateViewport();
        }

        public void UpdateBoundingRectangle()
        {
            // With fewer than four edge nodes the bound lines are set to null, and the corner
            // fields keep their old values.
            if (EdgeNodes.Count < 4)
            {
                BoundX0 = BoundX1 = BoundZ0 = BoundZ1 = null;
                return;
            }
            Point3D BB1, BB2;
			// In wrapped mode the positions are unwrapped around ApexNode.X - 180 before the box
			// is taken, so the rectangle is measured in unwrapped space.
			if (WrappedMode)
			{
                (BB1, BB2) = EdgeNodes.Select(en => Node.Unwrap(en.Position, ApexNode.X - 180)).GetBoundingBox();
			}
			else
				(BB1, BB2) = EdgeNodes.Select(en => en.Position).GetBoundingBox();
            // Pads the box by 1 in X and 2 in Z on each side, so X 10..20 and Z 0..5 give a
            // rectangle over X 9..21 and Z -2..7. The Y padding is discarded, because every corner
            // takes its Y from S_HullAxisTangent.
            var dOffset = new Vector3D(1, 0, 2); //just extra space around cage
			var (minX, minY, minZ) = BB1 - dOffset;
			var (maxX, _  , maxZ) = BB2 + dOffset;
			var y = S_HullAxisTangent.Y;             //at height of the cage
            // Corners are named by their extremes: p0 is (minX, minZ), p1 is (minX, maxZ), p2 is
            // (maxX, minZ) and p3 is (maxX, maxZ). The BoundX lines run along constant X and the
            // BoundZ lines along constant Z.
            var p0 = new Point3D(minX, y, minZ);
            var p1 = new Point3D(minX, y, maxZ);
            var p2 = new Point3D(maxX, y, minZ);
            var p3 = new Point3D(maxX, y, maxZ);
            (BoundX0 = CreateBoundLine(p0, p1)).SetColor(Color.Blue);
            (BoundX1 = CreateBoundLine(p2, p3)).SetColor(Color.Blue);
            (BoundZ0 = CreateBoundLine(p0, p2)).SetColor(Color.Blue);
            (BoundZ1 = CreateBoundLine(p1, p3)).SetColor(Color.Blue);
            boundCornerX0Z0 = p0;
            boundCornerX0Z1 = p1;
            boundCornerX1Z0 = p2;
            boundCornerX1Z1 = p3;
            foreach (var c in new[]{ BoundX0, BoundX1, BoundZ0, BoundZ1 })
            {
                c.LineWeightMethod = colorMethodType.byLayer;
                c.LineWeight = 1.0f;
            }
        }

		/// <summary>builds all bezier curves and surface from points configuration
		/// also outputs shrinkwrapper</summary>
		public void UpdateCage(bool moreAccurate)
        {
			// Point joints are placed before profile joints, because in wrapped mode JointPosition
			// reads the parent's and the apex's joint positions.
			if (WrappedMode)
			{
                foreach (var n in AllPointNodes())
                {
                    // If the shrinkwrap finds no surface, the node keeps its own position with Y
                    // forced to 30 before wrapping.
                    var p = shrinkwrapper.ShrinkwrapInY(n.Position)
                        ?? n.Position.With(y: 30);
                    n.Joint.Position = tubeWrapping.WrapVertex(p);
                }
                foreach (var en in EdgeNodes)
                {
                    foreach (var pn in en.Children)
                    {
                        pn.Joint.Position = JointPosition(pn);
                    }
                }
			}
			else
            {
				// In flat mode a profile point lies at fraction U along the straight line from its
				// edge node to the apex. Its Y is then replaced by the profile's own Y, and it is
				// shifted by S_HullAxisTangent like the point nodes.
				var apex = ApexNode.Position;
                foreach (var n in AllPointNodes())
                {
                    n.Joint.Position = n.Position + S_HullAxisTangent;
                }
				foreach (var edge in EdgeNodes)
                {
                    var p = edge.Position;
                    foreach (var pro in edge.Children)
                    {
                        var v = p + pro.U * (apex - p);
                        v.Y = pro.Y;
                        pro.Joint.Position = v + S_HullAxisTangent;
                    }
                }
            }
            // Clearing the cache makes the next Deform recompute smoothing against the new
            // weights.
            smoothedVertices = null;
            var nodes = CollectNodes();  //node sequence for bezier
            UpdateBoundingRectangle();      //cage
            var nodeCount = nodes.Count;
            const int degreeU = 3;
            const int degreeV = 3;
            // Closes the surface in U by repeating the first three nodes. With five nodes this
            // gives eight control columns and twelve knots.
            var countU = nodeCount + degreeU;      //closed in U: first points repeated
            // V has four rows: the edge node, two profile rows from its children, and the apex.
            const int countV = 4;
            var knotCount = countU + degreeU + 1;
            // A closed cubic needs more than three distinct nodes. Below that, all cage output is
            // cleared, but the bound rectangle built just above remains.
            if (nodeCount <= degreeU)
            {
                var empty = Array.Empty<Curve>();
                ShowCurves(empty);
                ShowTransitionCurves(empty);
                Surf = null;
                WeightMesh = null;
                WeightShrinkwrapper = null;
                vertexWeights = null;
                EdgeCurves = null;
                ProfileCurves = null;
                return;
            }

            // Uniform unclamped knots (j - 3) / nodeCount: for five nodes they run -0.6, -0.4, …
            // 1.6, so the valid range knots[3]..knots[8] is exactly 0..1.
            var knotsU = range(knotCount).Select(j => (double)(j - degreeU) / nodeCount).ToArray();
            var knotsV = NurbsBase.UniformKnotVector(degreeV, countV);

            var apexPoint = ControlPoint(ApexNode);
            var pointGridFull = new Point4D[countU, countV];
            for (var u = 0; u < countU; u++)
            {
                var edgeNode = nodes[u % nodeCount];
                pointGridFull[u, 0] = ControlPoint(edgeNode);
                for (var i = 0; i < edgeNode.Children.Length; i++)
                {
                    var node = edgeNode.Children[i];
                    pointGridFull[u, 1 + i] = ProfileControlPoint(node);
                }
                // Every column ends at the same apex point, so the surface closes to a single
                // point at the far V end.
                pointGridFull[u, countV - 1] = apexPoint.cc();
            }
            
            var surface = new Surface(degreeU, knotsU, degreeV, knotsV, pointGridFull.cc());

            // Build mesh representation - we will use it later to calculate weights on vertices.
            surface.Regen(moreAccurate ? 0.01 : 0.5);
            // The weight mesh comes from this regenerated surface, so the tolerance chosen above
            // sets how finely vertex weights are sampled.
            PrepareWeightMesh(surface);

            ShowCurves(TopCurves());
            ShowTransitionCurves(TransitionCurves());
        }

        /// <summary> Deforms a mesh in accordance with a search of the target </summary>
        public void Deform()
        {
            // Deform touches form controls and viewport entities, so it must run on the UI thread.
            Utils.Assert(!InvokeRequired);
			var mesh = Piece.Mesh;
            // The smoothing strength is the solution step count, used only when smoothing is
            // checked and never below zero.
            var smoothPower = smoothingCheckBox.Checked ? (int)solutionSteps.Value : 0;
            if (smoothPower < 0)
                smoothPower = 0;
            var fd = DisplacementVector.cc();
            if (deformSuspended || OriginalMesh == null)
                return;
            // With no weights, or a zero displacement without smoothing, the original vertices are
            // restored once. Later calls return early and skip the regen.
            if (WeightMesh == null || (variant == Variants.Displacement && fd.IsZero && smoothPower == 0))
            {
                if (deformationShown)
                {
                    deformationShown = false;
                    mesh.Vertices = OriginalMesh.Vertices.ccArray();
                }
                else return;
            }
            else
            {
                deformationShown = true;

                #region Calculations
                var verticesExt = OriginalMesh.Vertices;
                var distances = Allscalars(verticesExt);
                if (variant == Variants.Displacement)
                {
                    Point3D[] verticesSmooth;
                    if (smoothPower != 0)
                    {
                        // The topology is built lazily once, and the smoothed vertices are cached
                        // until UpdateCage clears them. Weights are then resampled at the smoothed
                        // positions.
                        if (smoothedVertices == null)
                        {
                            topology = topology ?? new TopologyData(OriginalMesh, vp, false);
                            smoothedVertices = topology.SmoothSpecificVerticesWeighted(verticesExt, smoothPower, distances, SmoothingVariant.Vertex);
                        }
                        verticesSmooth = smoothedVertices;
                        distances = Allscalars(verticesSmooth);
                    }
                    else 
                        verticesSmooth = verticesExt;

                    bool colo = false; // for debug
                    var newVertices = new Point3D[verticesExt.Length];
                    for (var i = 0; i < newVertices.Length; i ++)
                    {
                        var wy = distances[i];
                        Point3D newVertex;
                        // Vertices with weight 0 keep their position, which is the smoothed one if
                        // smoothing ran.
                        if (wy == 0)
                        {
                            newVertex = verticesSmooth[i].cc();
                        }
                        else 
                        {
                            Vector3D offset;
                            // Wrapped mode uses only the Y component of the displacement, applied
                            // along each vertex normal. Flat mode applies the whole vector, so
                            // weight 0.5 with displacement (0, 4, 0) moves a vertex 2 in Y.
                            if (WrappedMode)
                                offset = fd.Y*vertexNormals[i];
                            else
                                offset = fd;
                            newVertex = verticesSmooth[i] + (wy * offset);
                        }
                        if (colo)
                            newVertices[i] = newVertex.ToPointRGB(ColorFromHsv(360.0 * wy, 1, 1, 1));
                        else
                            newVertices[i] = newVertex;
                    }
                    mesh.Vertices = newVertices;
                }
                else if (variant == Variants.Shrinkwrap)
                {
                    Utils.Assert(!InvokeRequired);
                    // Converts the percentage control to a fraction, so 50 becomes 0.5.
                    var target = (double) percentUpDown.Value / 100;
                    // When this modifier sits on the piece's own stack, vertices are blended
                    // directly toward the fitted result, scaled by both the target fraction and
                    // the vertex weight.
                    if (modifier.Owner != null && 
                        modifier.Owner == Piece.ModifierStack)
                    {
                        var fixVerts = mf.GetFittedVertices(null);
                        var newVertices = new Point3D[verticesExt.Length];
                        for (var i = 0; i < newVertices.Length; i ++)
                        {
                            var w = distances[i];
                            var initV = verticesExt[i];
                            // For example, initial Y 0, fitted Y 10, target 0.5 and weight 0.4
                            // give Y = 0 + 10 × 0.5 × 0.4 = 2.
                            newVertices[i] = w > 0 ? initV + (fixVerts[i] - initV) * target * w : initV.cc();
                        }
                        mesh.Vertices = newVertices;
                    }
                    else 
                    {
                        // Otherwise the target and weights are stored on both the callback and Pfd
                        // before fitting is triggered.
                        GetCallback().TargetWeight = mf.Pfd.RswTargetWeight = target;
                        GetCallback().MetaWeights = mf.Pfd.RswMetaWeights = distances;
                        mf.FadeFitting();
                    }
                }
                #endregion
            }
            // Normals are recomputed only when the mesh has none.
            if (mesh.Normals == null)
                mesh.UpdateNormals();
            vp.Entities.Regen();
        }
		
		#endregion

        private Point4D ControlPoint(PointNode node)
        {
            // Pairs the joint's current position with the node's weight W as a rational control
            // point.
            return node.Joint.Position.ToPoint4D(node.W);
        }

        private Point3D JointPosition(ProfileNode node)
        {
            return ProfilePosition(node, true);
        }

        private Point4D ProfileControlPoint(ProfileNode node)
        {
            return ProfilePosition(node, false).ToPoint4D(node.W);
        }

        private Point3D ProfilePosition(ProfileNode node, bool forJoint)
        {
            var index = Array.IndexOf(node.Parent.Children, node);
            var count = node.Parent.Children.Length;
            double u;
            // For joints in wrapped mode, U is squeezed into the child's own slot, index/count to
            // (index+1)/count. The slot is inset by a margin tied to the joint radius, so
            // neighbouring joints and the edge and apex joints do not overlap.
            if (WrappedMode & forJoint)
            {
                var t = node.U;
                var length = node.Parent.Joint.Position.DistanceTo(ApexNode.Joint.Position);
                double radius = node.Joint.Radius;
                var margin = Math.Min(2 * radius / length, 0.5 / (count + 1));
                var from = (double)index / count;
                var to = (double)(index + 1) / count;
                // Worked example: count 2, index 0, radius 1 and length 40 give margin min(0.05,
                // 0.1667) = 0.05. The slot becomes 0.05..0.475, and U 0.5 maps to 0.2625.
                from += index == 0 ? margin : 0.5 * margin;
                to -= index == count - 1 ? margin : 0.5 * margin;
                u = from + t * (to - from);
            }
            else
                u = node.U;
            // In wrapped mode the point on the straight joint-to-joint line is unwrapped,
            // projected onto the shrinkwrap target, and wrapped back.
            if (WrappedMode)
            {
                var apexJoint = ApexNode.Joint.Position;
                var edgeJoint = node.Parent.Joint.Position;
                var onLine = edgeJoint + u * (apexJoint - edgeJoint);
                var unwrapped = tubeWrapping.UnwrapVertex(onLine);
                var projected = shrinkwrapper.ShrinkwrapInY(unwrapped) ?? unwrapped;
                // Control points, not joints, are nudged 0.5 in Y, down for even children and up
                // for odd ones.
                if (!forJoint)
                    projected.Y += 0.5 * (index % 2 == 0 ? -1 : 1);
                return tubeWrapping.WrapVertex(projected);
            }
            // Flat mode uses node positions, not joints, matching the placement in UpdateCage.
            var apex = ApexNode.Position;
            var edge = node.Parent.Position;
            var v = edge + u * (apex - edge);
            v.Y = node.Y;
            return v + S_HullAxisTangent;
        }

        /// <summary>
        /// Keeps only nodes of type T and deselects the rest. The field is replaced by the new
        /// list, so other holders of the old list see it emptied.
        /// </summary>
        private void RetainSelectedNodes<T>() where T : Node
        {
            var list = new List<Node>();
            foreach (var node in selectedNodes)
            {
                if (node is T)
                    list.Add(node);
                else node.Joint.Selected = false;
            }
            selectedNodes.Clear();
            selectedNodes = list;
        }

        private void ClearSelection()
        {
            foreach (var node in selectedNodes)
            {
                node.Joint.Selected = false;
            }
            selectedNodes.Clear();
        }

        private void AddSelectedNode(Node n, bool multiselect, bool enforceSelect = false)
        {
            // A repeat click toggles the node off under multiselect. With enforceSelect and no
            // multiselect it becomes the only selection; otherwise the click changes nothing.
            if (selectedNodes.Contains(n))
            {
                if (multiselect)
                {
                    n.Joint.Selected = false;
                    selectedNodes.Remove(n);
                }
                else if (!multiselect && enforceSelect)
                {
                    ClearSelection();
                    selectedNodes.Add(n);
                    n.Joint.Selected = true;
                }
                return;
            }
            if (!multiselect)
                ClearSelection();
            else
            {
                // Multiselect never mixes point and profile nodes: adding one kind drops the
                // other.
                if (n is PointNode)
                {
                    RetainSelectedNodes<PointNode>();
                }
                else if (n is ProfileNode)
                {
                    RetainSelectedNodes<ProfileNode>();
                }
            }
            selectedNodes.Add(n);
            n.Joint.Selected = true;
        }

        private void AddAllPointNodesToSelection()
        {
            ClearSelection();
            foreach (var node in AllPointNodes())
            {
                selectedNodes.Add(node);
                node.Joint.Selected = true;
            }
        }

        private void AddAllEdgeNodesToSelection()
        {
            ClearSelection();
            foreach (var node in EdgeNodes)
            {
                selectedNodes.Add(node);
                node.Joint.Selected = true;
            }
        }

        /// Removes selected EdgeNodes together with their children
        private void RemoveSelectedNodes()
        {
            // Only point nodes are removed. Profile-only selections return at once, and a mixed
            // selection throws.
            var selPoints = selectedNodes.OfType<PointNode>().ToArray();
            var selProfiles = selectedNodes.OfType<ProfileNode>().ToArray();
            if (selPoints.Length == 0)
                return;
            else if (selPoints.Length > 0 && selProfiles.Length > 0)
                throw new InvalidOperationException();

            foreach (var pn in selPoints)
            {
                // Only EdgeNodes are deleted, together with the joints of their children. Other
                // selected point nodes stay selected.
                if (pn is EdgeNode en)
                {
                    foreach (var n in en.Children)
                    {
                        vp.Entities.Remove(n.Joint);
                        DeleteFromNodeList(n);
                    }
                    EdgeNodes.Remove(en);
                    vp.Entities.Remove(en.Joint);
                    DeleteFromNodeList(en);
                }
            }
            selectedNodes.Clear();
            foreach (var node in selPoints)
            {
                if (!(node is EdgeNode))
                    selectedNodes.Add(node);
            }
        }

        private double CalcScalar(Point3D n)
        {
            // Weights are only available once UpdateCage has built the weight mesh.
            if (WeightMesh == null)
                throw new InvalidOperationException();
            Point3D p;
            int index;
            if (WrappedMode) 
            {
                var unwrapped = tubeWrapping.UnwrapVertex(n);
                WeightShrinkwrapper.ShrinkwrapInY(unwrapped, out index, out p);
            }
            else
                WeightShrinkwrapper.ShrinkwrapInY(n, out index, out p);
            // A point that misses the weight mesh gets weight 0 and is not deformed.
            if (index == -1)
                return 0;
            // Combines the three per-vertex entrance values of the hit triangle with the
            // components of p.
            var r = (
                new Point3D(WeightMesh.Triangles[index].ToArray().Select(VertexEntrance).ToArray()))
                .Dot(p);
            if (!WrappedMode)
            {
                // In flat mode the weight is full at Y 45 or below and fades linearly to zero at Y
                // 65. A vertex at Y 55 gets k 0.5 and half its weight.
                int bordByY = 45;
                int biasLnY = 20;
                var dr = r;
                if (n.Y >= bordByY + biasLnY) dr = 0;
                else if (n.Y > bordByY)
                {
                    var k = (n.Y - bordByY) / biasLnY;
                    dr = r * (1 - k);
                }
                return dr;
            }
            else
                return r;
        }

        /// calculating on target mesh
        private double[] Allscalars(Point3D[] pnts)
        {
            // Returns one weight per input point, in the same order, so results can be indexed
            // alongside the vertex arrays.
            return pnts.Select(CalcScalar).ToArray();
        }

        private void PrepareWeightMesh(Surface surf)
        {
            using (new Benchmark("Weight mesh initialization: ", true, true))
            {
                // Regenerates with the coarse tolerance if the surface has no vertices yet.
                if (surf.Vertices == null)
                    surf.Regen(0.5);
                // Each surface vertex's UV gives one entrance value. These become both the mesh
                // vertex data and vertexWeights.
                var acwa = surf.Vertices.Cast<PointUv>().Select(GetEntrance).ToArray();
                Point3D[] verticesDef;
                IndexTriangle[] newIndices;
                double[] entrances;
                if (!WrappedMode)
                {
                    // Flat mode keeps the surface triangles and combines each vertex with its
                    // entrance through Node.Wrap.
                    verticesDef = surf.Vertices.Zip(acwa, Node.Wrap).ToArray();
                    newIndices = surf.Triangles.ccArray();
                    entrances = acwa;
                }
                else 
                {
                    (verticesDef, newIndices, entrances) = 
                        tubeWrapping.UnwrapMesh(surf.Vertices, surf.Triangles, acwa);
                }
                WeightMesh = new Mesh(verticesDef, newIndices);
                vertexWeights = entrances;
                WeightShrinkwrapper = new Shrinkwrapper(WeightMesh, 2);
            }
        }

        #region Callback

        private void OpenPresetsFolder_Click(object sender, EventArgs e)
        {
            // Explorer opens only when the presets folder exists; otherwise the click does
            // nothing.
            if (Directory.Exists(PresetsFolder))
                Process.Start("explorer.exe", PresetsFolder);
        }

        private void SavePreset_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog())
            {
                dialog.Title = "Save preset";
                dialog.OverwritePrompt = true;
                dialog.CheckPathExists = true;
                dialog.AddExtension = true;
                dialog.Filter = PresetsFilter;
                dialog.InitialDirectory = PresetsFolder;
                // The file is written only if the dialog is confirmed.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    SavePresetToFile(dialog.FileName);
            }
        }

        public void SavePresetToFile(string fileName)
        {
            var s = SavePresetString();
            try
            {
                File.WriteAllText(fileName, s);
            }
            catch (Exception e)
			{
			    // On a write failure the error is shown and the preset selector keeps its previous
			    // file.
			    MessageBox.Show($"Error saving the preset to the file \"{fileName}\"\n\n{e}",
			        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			    return; 
			}
            presetSelector.SelectedFile = fileName;
        }

        /// Checks presets file extension then parses this preset
        public void LoadPresetFromFile(string fileName)
        {
            string s;
            try
            {
                s = File.ReadAllText(fileName);
            }
            catch(Exception e)
			{
			    // A read failure shows the error and leaves the cage untouched.
			    MessageBox.Show($"Error loading a preset from the file \"{fileName}\"\n\n{e}",
			        "Error");
			    return; 
			}
            LoadPresetString(s, out _);
            // After a load, the cage is always fully rebuilt and the mesh deformed, whatever
            // changed.
            UpdateCageAndDeform(true, true);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's components only on explicit disposal, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
