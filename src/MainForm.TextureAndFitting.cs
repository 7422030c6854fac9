using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using QuaviRio.Data;
using QuaviRio.Forms;
using QuaviRio.Topology;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Transformation = devDept.Geometry.Transformation;
using Task = System.Threading.Tasks.Task;

namespace QuaviRio
{
    public partial class MainForm
    {
        [Obsolete]
        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        private void ApplyTextureMapping(WorkPiece workpiece, TextureMappingData texMapping, Transformation a)
        {
            var recalc = false;

            if (InsoleTextureCheckBox.Checked)
            {
                if (insole?.TextureMappingData != null)
                {
                    insole.TextureMappingData = texMapping;
                    insole.Mesh.ApplyFlatTextureMapping(texMapping, a);
                    StoreMaterialTextureData(insole);
                    recalc = true;
                }
            }

            if (FootTextureCheckBox.Checked)
            {
                if (foot?.TextureMappingData != null)
                {
                    foot.TextureMappingData = texMapping;
                    foot.Mesh.ApplyFlatTextureMapping(texMapping, a);

                    if (!recalc)
                        StoreMaterialTextureData(foot);
                }
            }

            if (imageSettingsForm != null)
            {
                imageSettingsForm.UpdateFormSetting(ActivePiece);
            }

            Viewport.Entities.Regen();
            Viewport.Refresh();
        }

        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        private static TextureInfo CreateTextureInfo(string file, Image image)
        {
            var itmax = (double) Math.Max(image.Width, image.Height);

            var fw = image.Width / itmax;
            var fh = image.Height / itmax;

            var dpiSetting = QuaviRio.Properties.Settings.Default.ImageSettings_DPI;
            var dpi = (double) dpiSetting;

            var mm_per_px = 25.4 / dpi;

            // scale bounding box of image depending on dpi
            var q_max = new Point3D(image.Width, image.Height, 0) * mm_per_px / 2;
            var q_min = -1 * q_max;

            // flip horizontally to cancel out the flip on uv-axis
            var rot_flip = new Rotation(Math.PI, ((Point3D) new Vector3D(-1, 1, 0)).NormalizedOrThrow());

            // rotate depending on chosen direction
            Directions of;
            var rot_horz = new Rotation(
                Utils.EuclMod(
                    ImageSettingsForm.GetDirectionVector(
                            Enum.TryParse<Directions>(
                                    QuaviRio.Properties.Settings.Default.ImageSettings_ImageForward,
                                    out of)
                                ? of
                                : Directions.Fwd)
                        .AngleInXY + Math.PI / 2,
                    2 * Math.PI),
                Vector3D.AxisZ);

            Transformation rot_metadefault;
            if (QuaviRio.Properties.Settings.Default.ImageSettings_FlipLeftRight)
            {
                rot_metadefault
                    = rot_horz
                      * new Rotation(Math.PI, Vector3D.AxisY)
                      * rot_flip;
            }
            else
            {
                rot_metadefault = rot_horz * rot_flip;
            }

            return new TextureInfo
            {
                IsActive = false,
                ImageFile = file,
                ImageDPI = dpi,
                TextureMappingData = new TextureMappingData(
                    textureMappingType.Flat, fw, fh, q_min, q_max, rot_metadefault)
            };
        }

        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        public void TryStartDragTexture(MouseEventArgs e)
        {
            var button = e.Button;
            var modifiers = ModifierKeys;

            if (button == MouseButtons.Left && modifiers == Keys.Control)
            {
                BeginTextureDrag(DragTextureModes.Translate, e);
            }
            else if (button == MouseButtons.Right && modifiers == Keys.Control)
            {
                BeginTextureDrag(DragTextureModes.Rotate, e);
            }
            else if (button == MouseButtons.Left && modifiers == Keys.Shift)
            {
                BeginTextureDrag(DragTextureModes.Scale, e);
            }
        }
        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        public void DragTexture(MouseEventArgs e, bool releasedButton)
        {
            var pHeel = ActivePiece[RefPoint.Heel];

            if (!Viewport.ScreenToPlane(e.Location, cuttingPlane, out var hit))
            {
                return;
            }

            Transformation t = null;
            if (DragTextureMode == DragTextureModes.Translate)
            {
                t = new Translation(new Vector3D(dragWorldPoint, hit));
            }
            else if (DragTextureMode == DragTextureModes.Rotate)
            {
                var v1 = new Vector3D(pHeel, dragWorldPoint);
                var v2 = new Vector3D(pHeel, hit);

                if (v1.IsZero || v2.IsZero)
                    return;

                v1.Normalize();
                v2.Normalize();

                var axis = Vector3D.AxisY;
                var y = Vector3D.Cross(v1, v2) * axis;
                var x = v1 * v2;

                t = new Rotation(Math.Atan2(y, x), axis);
            }
            else if (DragTextureMode == DragTextureModes.Scale)
            {
                t = new Scaling(hit.Z / dragWorldPoint.Z);
            }

            if (t == null)
            {
                return;
            }

            var texMapping = ActivePiece.TextureMappingData;
            var a0 = ActivePiece.AppliedTransform;

            var a = t * a0;

            ActivePiece.Mesh.ApplyFlatTextureMapping(texMapping, a);

            if (releasedButton)
            {
                ActivePiece.AppliedTransform = a;

                StoreMaterialTextureData(ActivePiece);
                if (imageSettingsForm != null && DragTextureMode == DragTextureModes.Scale)
                {
                    imageSettingsForm.DPI = GetImageDPI(ActivePiece.TextureImage, ActivePiece.TextureMappingData);
                }

                DragTextureMode = DragTextureModes.None;
            }

            Viewport.Entities.Regen();
            Viewport.Refresh();
        }

        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        public Mesh ExtrudeShrinkwrapTarget(Mesh mesh)
        {
            const double height = 70;
            var axis = Vector3D.AxisY;

            var m = mesh.cc();
            ExtrudeToFlat(m, axis * height);
            RemoveTop(m, height - 5);

            var tris = m.Triangles;
            var texcoo = m.TextureCoords;

            if (tris.Length != 0 && tris[0] is ITriangleSupportsTextureCoords && texcoo != null)
            {
                // add a dummy texture coordinate with weird values
                var c = texcoo.Length;
                var newcoords = new PointF[c + 1];
                Array.Copy(texcoo, newcoords, c);
                newcoords[c] = new PointF(-1, -1);

                // give the new vertices the new texture coordinate
                foreach (var tri in tris)
                {
                    var tri2 = (ITriangleSupportsTextureCoords) tri;
                    if (Utils.AllEqual(new[] {0, tri2.T1, tri2.T2, tri2.T3}))
                    {
                        tri2.T1 = tri2.T2 = tri2.T3 = c;
                    }
                }

                m.TextureCoords = newcoords;
            }

            m.RemoveDegenerateTriangles();

            BruteForceNormals(m);

            return m;
        }

        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        public async Task FullContact()
        {
            var opt = FullContactSettings;
            if (!opt.TightEdge)
                RecalcIndirect(opt);

            var watch = Stopwatch.StartNew();

            while (_patchStatus == PatchStatus.Subdividing ||
                   _patchStatus == PatchStatus.TryingPatch ||
                   _patchStatus == PatchStatus.Cleaning)
            {
                Console.WriteLine($@"{watch.ElapsedMilliseconds}/{_patchStatus}");
                await Task.Delay(500);
                RefreshViewport();
            }
        }
        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        public static Mesh Mesh_PlainRGB(
            Point3D[] vertices,
            IndexTriangle[] triangles,
            Color[] vertexColors)
        {
            var vertices2 = vertices
                .Select((vertex, i) => new PointRGB(vertex, vertexColors[i]))
                .ToArray();

            var triangles2 = triangles
                .Select(tri => new IndexTriangle(
                    tri.V1, tri.V2, tri.V3
                ))
                .ToArray();

            return new Mesh(vertices2, triangles2);
        }
        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        public static Mesh Mesh_SmoothRGB(
            Mesh mesh,
            Color color)
        {
            var vertices2 = mesh.Vertices
                .Select(vertex => new PointRGB(vertex, color))
                .ToArray();

            if (mesh.Triangles[0] is ITriangleSupportsNormals)
            {
                var triangles2 = new IndexTriangle[mesh.Triangles.Length];

                foreach (var (tri, i) in mesh.Triangles.WithIndex())
                {
                    var tri2 = (ITriangleSupportsNormals) tri;
                    triangles2[i] = new SmoothTriangle(tri.V1, tri.V2, tri.V3, tri2.N1, tri2.N2, tri2.N3);
                }

                return new Mesh(vertices2, triangles2)
                {
                    Normals = mesh.Normals.ccItems()
                };
            }

            throw new InvalidOperationException();
        }
        // ========================================================================
        // ========================================================================
        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        public Point3D[] GetFittedVertices(FullContactSettings? opt = null)
        {
            opt ??= FullContactSettings;

            if (opt == null || Pfd == null)
            {
                throw new InvalidOperationException();
            }

            if (!opt.TightEdge)
            {
                if (!opt.ContourFitting)
                {
                    return Pfd.Shrinkwrapped_BasicEdge;
                }

                return Pfd.Shrinkwrapped_ContourFittedEdge;
            }
            else
            {
                return Pfd.Shrinkwrapped;
            }
        }
        // ------------------------------------------------------------------------
        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        public Point3D[] GetReferenceVertices(FullContactSettings? opt = null)
        {
            opt ??= FullContactSettings;

            if (opt == null || Pfd == null)
            {
                throw new InvalidOperationException();
            }

            if (opt.ContourFitting)
            {
                return Pfd.Reference_ContourFitted;
            }

            return Pfd.Reference_Basic;
        }
        // ========================================================================
        // ========================================================================
        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        public void FadeFitting()
        {
            FadeFitting(FullContactSettings);
        }

        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        public void FadeFitting(FullContactSettings opt)
        {
            // interpolate between
            // - fitted vertices
            // - reference vertices

            var factors = new Point3D[Pfd.Reference_ContourFitted.Length];

            // ------------------------------------------------------------------------
            // distance from medial/lateral axis
            var mt1 = foot[RefPoint.Mtp1];
            var mt5 = foot[RefPoint.Mtp5];

            var pMid = (mt1 + mt5) / 2;
            var vMidLat = new Vector3D(mt1, mt5);

            var effAx = (Vector3D) Maths.CrossN(Vector3D.AxisY, vMidLat);

            if (workset.IsRight)
            {
                effAx.Negate();
            }

            var e1 = pMid.Length();
            var range = e1 * (1 - opt.FadeStart);

            // ------------------------------------------------------------------------
            var fitted_verts = GetFittedVertices(opt);
            var target_verts = GetReferenceVertices(opt);
            var weightsFr = new double[target_verts.Length];
            for (var i = 0; i < target_verts.Length; i++)
            {
                var pt = target_verts[i];

                var effLen = (Vector3D) new Vector3D(pMid, pt);

                var cFr = Utils.Clamp((effAx * effLen + e1 * opt.FadeStopOffset) / range, 0, 1);
                cFr = Maths.QWF(cFr);

                var weight = opt.MinFit + cFr * (opt.MaxFit - opt.MinFit);

                weightsFr[i] = weight;
            }

            Pfd.Weights = weightsFr;

            var weights = weightsFr.ToArray();

            var weightsR = Pfd.RswMetaWeights;
            if (weightsR != null && FullContactSettings.RegionShrinkwrapEnabled)
            {
                weights = new double[target_verts.Length];

                var rswTargetWeight = Pfd.RswTargetWeight;
                for (var i = 0; i < target_verts.Length; i++)
                {
                    weights[i] = weightsFr[i] + weightsR[i] * (rswTargetWeight - weightsFr[i]);
                }
            }

            for (var j = 0; j < target_verts.Length; j++)
            {
                var i = j;

                var targetPos = target_verts[i];
                var fittedPos = fitted_verts[i];
                var weight = weights[i];
                factors[i] = targetPos + weight * (fittedPos - targetPos);
            }

            insole.Mesh.Vertices = factors;

            var uTris = insole.ModifierStack?.UnmodifiedMesh?.GetTriangles(combineCopies: true);
            if (uTris != null)
            {
                insole.Mesh.Triangles = uTris;
            }

            SmoothFitted(opt.FillSteps, opt.SmoothSteps);

            Viewport.Entities.Regen();
            Viewport.Invalidate();
            Viewport.Update();
        }
        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        public void SmoothFitted(int fillSteps, int smoothSteps)
        {
            insole.Mesh.Vertices = InsoleTopology.SmoothVerticesSimple(
                insole.Mesh.Vertices,
                fillSteps,
                1,
                SmoothingVariant.Fill);


            insole.Mesh.Vertices = InsoleTopology.SmoothVerticesSimple(
                insole.Mesh.Vertices,
                smoothSteps,
                1,
                SmoothingVariant.Smooth);

            Viewport.Entities.Regen();
        }
        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        public bool FixHoles(Mesh m, double threshold = 2.0d, bool fixBigHoles = false)
        {
            Console.WriteLine(nameof(FixHoles));
            m.FixNormals();
            m.UpdateNormals();

            var topo = new TopologyData(m, Viewport, false);
            var valid = topo.ComputeHoles();
            if (!valid)
            {
                return false;
            }

            IEnumerable<Hole> holes = topo.Holes.OrderBy(hole => hole.CVertices.Count);
            if (!fixBigHoles)
            {
                holes = holes.Where(hole => hole.CVertices.Count <= 12);
            }

            foreach (var hole in holes)
            {
                hole.InitialPatch(threshold);
                if (hole.VCount > 0)
                {
                    hole.Refine(true);
                }
            }

            m.Vertices = topo.Vertices.ToArray();
            m.Triangles = topo.Triangles.Where(t => t != null).Select(t => t!).ToArray();

            return true;
        }
        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        public Mesh RemoveTrianglesFacing(Mesh m, Vector3D direction)
        {
            Console.WriteLine(nameof(RemoveTrianglesFacing));
            var trisKept = new List<IndexTriangle>();
            var normsKept = new List<Vector3D>();
            for (var i = 0; i < m.Triangles.Length; i++)
            {
                var normal = m.Normals[i];
                if (!(normal * direction > 0))
                {
                    trisKept.Add(m.Triangles[i]);
                    normsKept.Add(normal);
                }
            }

            m.Triangles = trisKept.ToArray();
            m.Normals = normsKept.ToArray();

            var fragsKept = m.SplitDisjointFixed();

            Mesh selected;
            if (fragsKept.Length > 0)
            {
                selected = fragsKept.Aggregate((m1, m2) => m1.Vertices.Length > m2.Vertices.Length ? m1 : m2);
            }
            else
            {
                selected = m;
            }

            selected.UpdateNormals();
            return selected;
        }

        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        public static void ExtrudeToFlat(Mesh m, Vector3D displacement)
        {
            Console.WriteLine(nameof(ExtrudeToFlat));
            static double getDot(Vector3D a, Vector3D b)
            {
                return Vector3D.Dot(a, b);
            }

            double getDotP(Point3D p, Vector3D v)
            {
                return getDot(new Vector3D(p.X, p.Y, p.Z), v);
            }

            var disLength = displacement.Length;
            var disNormal = displacement / disLength;
            var lowest = double.PositiveInfinity;
            foreach (var pt in m.Vertices)
            {
                var ept = getDotP(pt, disNormal);
                if (ept < lowest)
                {
                    lowest = ept;
                }
            }

            var disLength2 = displacement.Length;
            m.ExtrudePlanar(disNormal * (disLength - lowest));
            var verts = m.Vertices;

            for (var i = 0; i < verts.Length; i++)
            {
                var vv = verts[i];
                var e = getDotP(vv, disNormal);
                if (e > disLength2)
                {
                    verts[i] -= disNormal * (e - disLength2);
                }
            }

            m.Vertices = verts;
            m.UpdateNormals();
        }
        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        public static void RemoveTop(Mesh m, double height)
        {
            var trisKept = new List<IndexTriangle>();
            var normsKept = new List<Vector3D>();
            var shouldKeepBoth = m.Triangles.Length > 0 && m.Triangles[0] is ITriangleSupportsNormals;
            foreach (var (tri, i) in m.Triangles.WithIndex())
            {
                var ver1 = m.Vertices[tri.V1];
                var ver2 = m.Vertices[tri.V2];
                var ver3 = m.Vertices[tri.V3];

                var counter = 0;
                if (ver1.Y >= height)
                {
                    counter++;
                }

                if (ver2.Y >= height)
                {
                    counter++;
                }

                if (ver3.Y >= height)
                {
                    counter++;
                }

                if (counter != 3)
                {
                    trisKept.Add(tri);
                    if (!shouldKeepBoth)
                    {
                        normsKept.Add(m.Normals[i]);
                    }
                }
            }

            var save = m.Normals;
            m.Triangles = trisKept.ToArray();
            if (shouldKeepBoth)
            {
                m.Normals = save;
            }
            else
            {
                m.Normals = normsKept.ToArray();
            }
        }
        // ========================================================================
        // ========================================================================
        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        private IEnumerable<Control> AllControls()
        {
            return toolbarControls ??= new List<Control>
                {
                    button_openfile,
                    mirrorCheckBox,
                    mirrorCheckBox2,
                    button_moldGeneration,
                    panButton,
                    button_zoomfit,
                    button_widen,
                    button_lengthen,
                    footMeshCheckBox,
                    button_moveforward,
                    button_moveleft,
                    button_moveright,
                    isoViewButton,
                    rotateLeftButton,
                    rotateRightButton,
                    button_tiltleft,
                    button_tiltright,
                    button_perfectfit,
                    button_tweakfit
                }
                .Concat(ToolControls())
                .ToList();
        }
        #if OBFUSCATE
        [MethodImpl(MethodImplOptions.NoInlining)]
        #endif
        private List<Control> ToolControls()
        {
            return sideControls ??= new List<Control>
            {
                button_heeladjust,
                button_thicken,
                markButton,
                button_deform,
                button_skiving,
                button_smooth,
                button_twist,
                importButton
            };
        }
    }
}
