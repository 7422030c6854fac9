/*
 * Builds a closed NURBS board surface from the edge nodes around an apex node, meshes it, and uses
 * the board's height over the piece to deform the piece mesh; it also saves and loads presets.
 * UpdateCageAndDeform reads the edge joints and the apex, redraws the cage rectangle, builds the
 * surface, stores its mesh in Surf, shows profile curves, clears cageVertices and then calls
 * Deform. Deform reads Surf, OriginalMesh, variant and displacement, and either writes new
 * vertices into Piece.Mesh or restores the original ones. Loading a preset ends with
 * UpdateCageAndDeform, so the preset takes effect at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using YamlDotNet.RepresentationModel;
using System.IO;
using System.Collections;
using System.Collections.Concurrent;
using QuaviRio;
using QuaviRio.Utility;
using QuaviRio.Utility.Controls;
using MathNet.Numerics.LinearAlgebra.Single;
using devDept.Graphics;
using System.Diagnostics;
using Newtonsoft.Json;
using QuaviRio.Topology;
using QuaviRio.Modification;
using Converter = System.ComponentModel.ReferenceConverter;
using System.Runtime.CompilerServices;
using Entity = devDept.Eyeshot.Entities.Entity;
using static QuaviRio.Utility.Utils;
using static System.Math;
using MathNet.Numerics.LinearAlgebra;
#pragma warning disable IDE1006

#pragma warning disable 169
namespace QuaviRio.Special {
    public partial class Deformation : Form, IModifierAgent, ISpecialForm {

        /// <summary>
        /// Moves the node data (not the joints) of every EdgeNode and ApexNode found on a viewport
        /// Joint by the given transformation; other PointNode kinds are left in place.
        /// UpdateCageAndDeform later copies node positions back onto their joints.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void TransformNodes(Transformation trans) {
            // The loop only visits joints currently in the viewport, so the apex is added first to
            // make sure its ApexNode is transformed too.
            if (Viewport.Entities.Contains(Apex) == false) {
                AddToViewport(Apex);
            }
            foreach (var j in Viewport.Entities.OfType<Joint>()) {
                if (j.EntityData is PointNode p) {
                    if (p is EdgeNode || p is ApexNode) {
                        p.Position = trans * p.Position;
                    }
                }
            }
        }


        public void UpdateCageAndDeform() {
            var sw = new Stopwatch(); long prev = 0;
            Console.WriteLine("Updating Deformation cage");
            sw.Start();

            void Feedback(string s) {
                var cur = sw.ElapsedMilliseconds;
                Console.WriteLine((prev / 1000f).ToString("0.##") + " - " + s);
                prev = cur;
            }

            // Everything drawn is lifted by DZ, 30 along Y, while node data stays in mesh
            // coordinates; Deform subtracts DZ again before comparing the board with the mesh.
            var DZ = new Vector3D(0, 30, 0);
            var apex = (ApexNode)Apex.EntityData;
            Apex.Position = apex.Position + DZ;
            var edges = GetEdges(); int n = edges.Count;
            // NV is the degree along the edge loop. R = n + NV rows, because the first NV edges
            // are repeated at the end through i % n to close the loop: with n = 5, rows 0..7 use
            // edges 0,1,2,3,4,0,1,2.
            int NV = 3, R = n + NV;
            int degreeU = 3, degreeV = 4;
            // With NV or fewer edges the closed loop cannot be built, so the curves and Surf are
            // cleared; Deform then restores the original mesh.
            if (n <= NV) {// Invalid configuration
                SetLeftCurves(new Curve[0]);
                SetRightCurves(new Curve[0]);
                Surf = null;
            }
            else {
                MakeBoardCurve();
            }
            void MakeBoardCurve() {
                foreach (var joint in edges) {// Sync edge positions
                    var edge = (EdgeNode)joint.EntityData;
                    joint.Position = edge.Position + DZ;
                }

                // The cage is the XZ bounding box of the edge joints, padded by 5 on each side in
                // X and Z.
                var box = GetBoundingBox(edges.Select(j => j.Position).ToArray());
                var dz = new Vector3D(5, 0, 5);
                box.Item1 -= dz; box.Item2 += dz;
                var d = new Vector3D(box.Item1, box.Item2);

                // The four corners lie at the lifted height DZ.Y; three cage edges and the bottom
                // guide line p0–p3 close the rectangle.
                var p0 = new Point3D(box.Item1.X, DZ.Y, box.Item1.Z);
                var p1 = new Point3D(box.Item1.X, DZ.Y, box.Item2.Z);
                var p2 = new Point3D(box.Item2.X, DZ.Y, box.Item2.Z);
                var p3 = new Point3D(box.Item2.X, DZ.Y, box.Item1.Z);

                // The lines are created on the first call; later calls remove them, move their
                // endpoints and add them again so the viewport shows the new positions.
                if (cageEdge1 == null) {  // Updating lines
                    cageEdge1 = new Line(p0, p1);
                    cageEdge2 = new Line(p1, p2);
                    cageEdge3 = new Line(p2, p3);
                    bottomGuideLine = new Line(p0, p3);
                    AddToViewport(cageEdge1);
                    AddToViewport(cageEdge2);
                    AddToViewport(cageEdge3);
                    AddToViewport(bottomGuideLine);
                }
                else {
                    RemoveFromViewport(cageEdge1);
                    RemoveFromViewport(cageEdge2);
                    RemoveFromViewport(cageEdge3);
                    RemoveFromViewport(bottomGuideLine);
                    cageEdge1.StartPoint = p0;
                    cageEdge1.EndPoint = p1;
                    cageEdge2.StartPoint = p1;
                    cageEdge2.EndPoint = p2;
                    cageEdge3.StartPoint = p2;
                    cageEdge3.EndPoint = p3;
                    bottomGuideLine.StartPoint = p0;
                    bottomGuideLine.EndPoint = p3;
                    AddToViewport(cageEdge1);
                    AddToViewport(cageEdge2);
                    AddToViewport(cageEdge3);
                    AddToViewport(bottomGuideLine);
                }
                // The knot count r is the number of rows plus NV plus one. With n = 5: R = 8, r =
                // 12, k = 5, eta = 0.2, giving knots 0,0,0,0,.2,.4,.6,.8,1,1,1,1.
                int r = R + NV + 1, k = r - 2 * NV - 1;
                var eta = 1 / (double)k;
                var knotsV = new double[r];
                knotsV.Init(i => i < degreeV ? 0 : i >= r - degreeV ? 1 : (i - degreeV + 1) * eta);
                // The cross direction has four control columns per row (edge, two profiles, apex),
                // fitted with degree degreeU.
                var knotsU = NurbsBase.UniformKnotVector(degreeU, degreeV);
                var ctrlPoints = new Point4D[R];
                foreach (var i in ctrlPoints.Indices()) {
                    var edge = edges[i % n].EntityData as EdgeNode;
                    var child = edge.Children[1];
                    ctrlPoints[i] = new Point4D(edge.Position + DZ);
                }
                // Row i holds, in order, the edge point, its first two profile children and the
                // apex, all in homogeneous form.
                var ctrlPoints2D = new Point4D[R, 4];
                var cntr = apex.Position.ToPoint4D(apex.W);
                for (int i = 0; i < R; i++) {
                    var edge = edges[i % n].EntityData as EdgeNode;
                    ctrlPoints2D[i, 0] = edge.Position.ToPoint4D(edge.W);
                    for (int j = 0; j < 2; j++) {
                        var profile = edge.Children[j];
                        var profW = profile.W;
                        // A profile's X and Z lie between the edge and the apex at fraction
                        // profile.U, and its Y is taken as is: with U = 0.5, edge.X = 10 and
                        // apex.X = 0, profX = 5.
                        var profX = profile.U * (apex.X - edge.X) + edge.X;
                        var profY = profile.Y;
                        var profZ = profile.U * (apex.Z - edge.Z) + edge.Z;
                        // Coordinates are premultiplied by the weight: W = 2 and (5,3,1) become
                        // (10,6,2,2). A weight of 1 skips the multiplication.
                        var p = profW == 1
                            ? new Point4D(profX, profY, profZ, 1)
                            : new Point4D(profX * profW, profY * profW, profZ * profW, profW);
                        ctrlPoints2D[i, 1 + j] = p;
                        // Any profile handle joint is moved to the profile point, lifted by DZ
                        // like the rest of the display.
                        if (profile.Joint != null) {
                            profile.Joint.Position = new Point3D(profX, profY + DZ.Y, profZ);
                        }
                    }
                    ctrlPoints2D[i, 3] = cntr.cc();
                }

                // The loop direction uses degree NV with knotsV, and the cross direction uses
                // degreeU with knotsU. The mesh is lifted by DZ, so Surf holds display
                // coordinates.
                var surface = new Surface(NV, knotsV, degreeU, knotsU, ctrlPoints2D.cc());
                AddToViewport(surface);
                RemoveFromViewport(surface);
                var mesh = surface.ConvertToMesh(0, 0, Mesh.natureType.MulticolorSmooth, true);
                mesh.Translate(DZ);
                Surf = mesh;
                Console.WriteLine("Generated a board with " + Surf.Triangles.Length);

                // Show profile curves
                double u0 = surface.DomainU.t0, u1 = surface.DomainU.t1;
                // The profile curves are straight lines across the whole U domain at fixed V,
                // mapped onto the board with LiftCurve and lifted by DZ. With a V domain of 0..1
                // they sit at v = 0, .32, .50 and .68.
                double v0 = surface.DomainV.t0, v1 = surface.DomainV.t1;
                var dv = v1 - v0;
                var curves = new Curve[4];
                var vs = new[] { 0, .32, .50, .68 }.Map(f => v0 + f * dv);
                for (var i = 0; i < curves.Length; i++) {
                    var v = vs[i];
                    var curve = new Line(new Point3D(u0, v), new Point3D(u1, v))
                        .GetNurbsForm();
                    var curve3 = surface.LiftCurve(curve, 1).GetNurbsForm();
                    curve3.Translate(DZ);
                    curves[i] = curve3;
                }
                SetLeftCurves(curves);

            } // End of MakeBoardCurve
            // Clearing cageVertices makes Deform recompute the smoothed cage against the new board
            // instead of reusing a stale one.
            Feedback("Mesh generated");
            cageVertices = null;
            Deform();
        }

        /// <summary> For deforming the mesh with different variants. </summary>
        public void Deform() {
            var sw = new Stopwatch(); long prev = 0;
            Console.WriteLine("Updating Deformation mesh");
            sw.Start();

            void Feedback(string s) {
                var cur = sw.ElapsedMilliseconds;
                Console.WriteLine((prev / 1000f).ToString("0.##") + " - " + s);
                prev = cur;
            }
            var mesh = Piece.Mesh;

            var DZ = new Vector3D(0, 30, 0);

            // Nothing happens while deformation is locked or before an original mesh exists.
            if (deformLocked || OriginalMesh == null) { return; }
            // Since && binds before ||, the revert branch runs when there is no board, or in
            // Displacement mode with zero displacement and smoothing off. Vertices are copied back
            // only if an earlier pass changed them.
            if (Surf == null || variant == Variants.Displacement && displacement.IsZero && !enabledCheck.Checked) {
                if (hasDeformedVertices) { // Revert the changes made by prev. reg.
                    hasDeformedVertices = false;
                    mesh.Vertices = OriginalMesh.Vertices.ccItems();
                    if (mesh.Normals == null) {
                        mesh.UpdateNormals();
                    }
                }
            }
            else {
                hasDeformedVertices = true;
                var originalVertices = OriginalMesh.Vertices;
                var newVertices = new Point3D[originalVertices.Length];
                Point3D[] fitted = null;
                if (variant == Variants.Shrinkwrap) {
                    // Shrinkwrap measures heights from the host form's fitted vertices;
                    // Displacement measures them from the original vertices.
                    fitted = HostForm.GetFittedVertices(null);
                }
                var subjectVertices = variant == Variants.Shrinkwrap ? fitted : originalVertices;
                // Surf is stored lifted by DZ, so the board is shifted back into mesh coordinates
                // before heights are measured.
                var negCoord = Surf.Vertices
                    .Select(v => v - DZ)
                    .ToArray();
                Shrinkwrapper shrinkwrapper =
                    new Shrinkwrapper(Viewport, Surf.Triangles, negCoord, subjectVertices, 2d);

                // Each vertex gets a nullable height under the board. Null entries are copied
                // unchanged below, and only entries above zero join the smoothing.
                var heightMap = shrinkwrapper.GetHeightMapY();
                switch (variant) {
                    case Variants.Displacement:
                        IList<Point3D> verticesToDisplace = originalVertices;
                        // With smoothing on, vertices with positive height are smoothed using
                        // their heights as weights, for attemptsUpDown passes. The topology is
                        // built once and reused, and the result is cached in cageVertices until
                        // the cage is rebuilt.
                        if (enabledCheck.Checked) {
                            if (cageVertices == null) {
                                if (topology == null) {
                                    topology = new TopologyData(OriginalMesh, Viewport, false);
                                    smoothingNeighbors = topology.GetSmoothingNeighbors();
                                }
                                var active = originalVertices.Indices().Where(i => heightMap[i] > 0).ToList();
                                cageVertices = topology.SmoothSpecificVerticesWeighted(smoothingNeighbors, originalVertices, null,
                                    active, (int)attemptsUpDown.Value, heightMap.Select(d => d ?? 0).ToArray(), SmoothingVariant.Smooth);

                            }
                            verticesToDisplace = cageVertices;
                            // Heights are measured again from the smoothed vertices, so each
                            // offset matches the point it is applied to.
                            shrinkwrapper.SourceVertices = cageVertices;
                            heightMap = shrinkwrapper.GetHeightMapY();
                        }
                        for (int i = 0; i < newVertices.Length; i++) {
                            var o = heightMap[i];
                            if (o != null) {
                                // The offset is a tenth of the height times the displacement
                                // vector: height 20 and displacement (0,-1,0) move the vertex by
                                // (0,-2,0).
                                var displaced = verticesToDisplace[i] + (o.Value / 10) * displacement;
                                newVertices[i] = displaced;
                            }
                            else {
                                newVertices[i] = verticesToDisplace[i].cc();
                            }
                        }
                        mesh.Vertices = newVertices;
                        break;
                    case Variants.Shrinkwrap:
                        Assert(!InvokeRequired);
                        // The region's weight is its height under the board, a tenth per mm as above.
                        var context = new DeformContext { Owner = this, Vertices = newVertices, OriginalVertices = originalVertices, TargetVertices = fitted, TargetMesh = mesh,
                            MetaWeights2 = heightMap.Select(o => (o ?? 0) / 10).ToArray() };
                        // The deformation context is applied on the viewport's thread; it fills
                        // newVertices and writes into the target mesh.
                        Viewport.InvokeAsRequired(context.ApplyDeformation);
                        break;
                }
                // Normals are rebuilt only when the mesh has none after its vertices were
                // replaced.
                if (mesh.Normals == null) {
                    mesh.UpdateNormals();
                }
            }

            // The piece is redrawn on the viewport's thread, and only while this form is visible.
            if (Visible) {
                Assert(!InvokeRequired);
                Viewport.InvokeAsRequired(() => {
                    Console.WriteLine("AAAAAAA");
                    Viewport.RedrawPiece();
                });
            }
            Feedback("Mesh synced");
        }

        /// <summary>
        /// An external process is started on the presets folder only if that folder exists.
        /// </summary>
        void OpenPresetsFolder(object sender, EventArgs e) {
            if (Directory.Exists(PresetsFolder)) {
                Process.Start(Base64("Ltjapes90zVmAktj4qY"), PresetsFolder);
            }
        }
        /// <summary>
        /// The dialog starts in the presets folder, asks before overwriting and adds the preset
        /// extension; the file is written only after OK.
        /// </summary>
        void ShowSavePresetDialog(object sender, EventArgs e) {
            using (var dlg = new SaveFileDialog()) {
                dlg.Title = Base64("v38USrdwkTaPvebtfk2");
                dlg.OverwritePrompt = true;
                dlg.CheckPathExists = true;
                dlg.AddExtension = true;
                dlg.Filter = PresetsFilter;
                dlg.InitialDirectory = PresetsFolder;
                if (dlg.ShowDialog(this) == DialogResult.OK) {
                    SavePresetToFile(dlg.FileName);
                }
            }
        }

        /// <summary>
        /// The text comes from SavePresetString. If the write fails, an error box appears and the
        /// picker selection stays as it was; on success the picker selects the new file.
        /// </summary>
        public void SavePresetToFile(string fileName) {
            var text = SavePresetString();
            try {
                File.WriteAllText(fileName, text);
            }
            catch (Exception e) {
                MessageBox.Show(string.Format(Base64("cAeWsKpO26jaScXzNTrVCuY"), fileName, e),
                    Base64("xcwqbGfAR65"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            presetPicker.SelectedFile = fileName;
        }

        /// <summary>
        /// A failed read shows a message and returns before anything is applied. Otherwise the
        /// preset is applied, and the cage and deformation are rebuilt so the view matches it.
        /// </summary>
        public void LoadPresetFromFile(string fileName) {
            string presetString;
            try {
                presetString = File.ReadAllText(fileName);
            }
            catch (Exception e) {
                MessageBox.Show(string.Format(Base64("4RTEtInFf0z8DHGHPeobGNYUyS"), fileName, e),
                    Base64("xcwqbGfAR65"));
                return;
            }
            LoadPresetString(presetString);
            UpdateCageAndDeform();
        }

        /// <summary>
        /// The designer components are released only on an explicit dispose, before the base form
        /// disposes itself.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }/* Deformation */
}
