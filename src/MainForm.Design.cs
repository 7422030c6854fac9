using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using QuaviRio.Utility;    
using Point = System.Drawing.Point;
using InputUnits = QuaviRio.Utility.Data.LUnit;

namespace QuaviRio
{
	public partial class MainForm : Form
	{
        #region Functions in the DESIGN tab of the GUI


        #region Normals for Eyeshot meshes
        // Flips triangles whose normal points towards the inside of the foot and rebuilds the mesh normals
        public void BruteForceNormals(Mesh mesh)
        {
            // Welding first merges duplicate vertices so that shared edges use one index before
            // the winding is checked.
            mesh.Weld();

            var V = mesh.Vertices;
            var T = mesh.Triangles;

            // The vertex-normal branch reads the old normals, so they must exist before the first
            // use.
            if (mesh.Normals is null)
                mesh.UpdateNormals();

            var Nold = new DirectionArrayHolder { Directions = mesh.Normals };
            var foot_middle = new DirectionHolder();
            var calcedTriNormal = default(Vector3D);
            #region New normals generator:
            // Only the first triangle is checked, so the mesh is taken to hold only one triangle
            // type.
            if (T[0] is ITriangleSupportsNormals)
            {
                var tris = new List<IndexTriangle>();
                var normals = new NormalResult { Vectors = new Vector3D[Nold.Directions.Length] };

                foreach (var i in T.Indices())
                {
                    var tri = T[i].cc();
                    var vn = (ITriangleSupportsNormals)tri;
                    var tricenter = (V[tri.V1] + V[tri.V2] + V[tri.V3]) / 3;
                    // Points from the triangle centre back to an axis point: X is dropped, Y is
                    // lowered by 50, and Z is clamped between heel and MTP1, so toe and heel caps
                    // point outward along Z and not sideways towards the middle.
                    foot_middle.Direction = new Vector3D(tricenter.X, tricenter.Y - 50, tricenter.Z - Utils.Clamp(tricenter.Z, foot[RefPoint.Heel].Z, foot[RefPoint.Mtp1].Z));
                    // ... where 50 is an attunment for differences of arch heights
                    if (QuaviRio.Utility.Utils.TryCalculateTriangleNormal(tri, V, out calcedTriNormal))
                    {
                        // A negative dot product means the triangle faces the foot axis, so its
                        // winding and its vertex normal indices are swapped to turn it outward.
                        if (calcedTriNormal * foot_middle.Direction < 0)
                        {
                            // and when normal, calculated from triangle, differs from direction that
                            // points on mesh's outside, it is incorrect, thus change it to -1 * itself:
                            (tri.V2, tri.V3) = (tri.V3, tri.V2);
                            (vn.N2, vn.N3) = (vn.N3, vn.N2);
                        }
                        // Triangles whose normal cannot be computed are left out of the rebuilt
                        // mesh, so degenerate faces vanish here.
                        tris.Add(tri);
                    }

                    // Every vertex normal is re-oriented, even for dropped triangles, so that the
                    // normals array keeps the length of the old one and indices stay valid.
                    OrientNormal(tri.V1, vn.N1, ref Nold, ref normals, ref foot_middle);
                    OrientNormal(tri.V2, vn.N2, ref Nold, ref normals, ref foot_middle);
                    OrientNormal(tri.V3, vn.N3, ref Nold, ref normals, ref foot_middle);
                }

                mesh.Triangles = tris.ToArray();
                mesh.Normals = normals.Vectors;
            #endregion
            } else {
                var normals = new List<Vector3D>(T.Length);
                var tris = new List<IndexTriangle>(T.Length);
                foreach (var i in T.Indices())
                {
                    var tri = T[i].cc();
                    var tricenter = (V[tri.V1] + V[tri.V2] + V[tri.V3]) / 3;
                    // Same outward reference direction as the vertex-normal branch; here one
                    // normal per face is stored, in the same order as the kept triangles.
                    var middleDirection = new Vector3D(tricenter.X, tricenter.Y - 50, tricenter.Z - Utils.Clamp(tricenter.Z, foot[RefPoint.Heel].Z, foot[RefPoint.Mtp1].Z));
                    // ... where 50 is an attunment for differences of arch heights
                    if (QuaviRio.Utility.Utils.TryCalculateTriangleNormal(tri, V, out calcedTriNormal))
                    {
                        if (middleDirection * calcedTriNormal < 0)
                        {
                            // The stored normal and the winding are flipped together so the face
                            // normal and the vertex order stay consistent.
                            calcedTriNormal.Negate();
                            (tri.V2, tri.V3) = (tri.V3, tri.V2);
                        }
                        tris.Add(tri);
                        normals.Add(calcedTriNormal);
                    }
                }
                mesh.Triangles = tris.ToArray();
                mesh.Normals = normals.ToArray();
            }

            Viewport.Entities.Regen();
        }
        #endregion
        // Calculation of face's mesh coordinates on it's position where is the mouse cursor (since .NET can't get real mouse coordinates on surfaces)
        public bool PointOnEntity(Mesh m, Point p, out Point3D P, out Vector3D N)
        {
            Viewport.FindClosestTriangle(m, p, out P, out var ti);

            if (ti > -1)
            {
                if (m.Triangles[ti] is ITriangleSupportsNormals vertexTriangle)
                {
                    // The three vertex normals are summed and normalised to give a smooth normal
                    // at the picked triangle.
                    N = m.Normals[vertexTriangle.N1] + m.Normals[vertexTriangle.N2] + m.Normals[vertexTriangle.N3];  
                    N.Normalize();

                }
                else
                {
                    N = m.Normals[ti];
                }
                return true;
            }
            else
            {
                // A zero normal together with false tells the caller that no triangle is under the
                // cursor.
                N = new Vector3D(0, 0, 0);
                return false;
            }
        }

        public bool PointOnEntity(IFace m, Point p, out Point3D P)
        {
            Viewport.FindClosestTriangle(m, p, out P, out var ti);
            return ti > -1;
        }
        #endregion

        // CURRENT ENTITY FUNCTION FOLLOW

        public void MakeRootCurrent()
        {
            if (Viewport.Entities.CurrentBlockReference != null)
                Viewport.Entities.SetCurrentStack(null, true);
            Viewport.Entities.Regen();
        }

        public void MakeFootCurrent()
        {
            // The root is restored first because SetCurrentStack needs a path from the top level
            // down to the piece's block reference.
            MakeRootCurrent();
            var s = new Stack<BlockReference>();
            s.Push(workset.Bref);
            s.Push(foot.Bref);
            Viewport.Entities.SetCurrentStack(s, true);
            Viewport.Entities.Regen();
        }

        public void MakeInsoleCurrent()
        {
            MakeRootCurrent();
            
            var s = new Stack<BlockReference>();
            s.Push(workset.Bref);
            s.Push(insole.Bref);
            Viewport.Entities.SetCurrentStack(s, true);
            Viewport.Entities.Regen();
        }
        // END ENTITY FUNCTIONS


        #region Functions used to Insert text
        public void Do_PlaceText(Mesh m, Point MP)
        {
            NoVerb();
            Viewport.Cursor = Viewport.CursorTypes[cursorType.Default];
            PointOnEntity(m, MP, out var p, out var n);
            Viewport.ActionMode = actionType.None;

            #region Text insertion into insole's mesh
            // Clone and extrude insole
            var insoleTemp = (Mesh)insole.Mesh.Clone();
            // The 5-unit downward extrusion gives the flat insole a thickness, so the text can be
            // cut into a closed solid.
            insoleTemp.ExtrudePlanar(0, -5, 0);
            // ... and make this solid from it
            var extrudedInsole = insoleTemp.ConvertToSolid();

            // Create 2D text
            var txt = new Text(0, 0, 0, engravingText, 15);
            txt.Alignment = devDept.Eyeshot.Entities.Text.alignmentType.MiddleCenter;
            // The text is laid from the XY plane into the XZ plane, lifted 1 unit along Y above
            // the picked point, and cut 3 deep, so it sinks about 2 units into the surface.
            var rot = new Rotation(90 * (Math.PI / 180), new Vector3D(-1, 0, 0));
            var trans = new Translation(p.X, p.Y + 1, p.Z);
            txt.TransformBy(trans * rot);
            // ... surface of the text
            foreach (Solid extr in Viewport.ExtrudeText(txt, 0,-3, true)) 
                extrudedInsole = Solid.Difference(extrudedInsole, extr, 0)[0]; 

            var Res = extrudedInsole.ConvertToMesh(true);
            // Replace the insole mesh with the engraved one
            insole.Mesh = Res;
            #endregion

            UpdateViewport();
        }
        #endregion

        #region Select points on foot
        public void Do_SelectPointsOnFoot(Point mouse_point)
        {
            WorkPiece piece;
            if (workset.WorksetType == WorksetType.InsoleOnly) {
                MakeInsoleCurrent();
                piece = insole;
            } else {
                MakeFootCurrent();
                piece = foot;
            }

            // Picking happens inside the piece's block, so the point is in the piece's own
            // coordinates; the root is made current again before the marker is added.
            if (Viewport.GetItemUnderMouseCursor(mouse_point, true).Item is Mesh mesh)
            {
                PointOnEntity(mesh, mouse_point, out var p, out var n);

                MakeRootCurrent();

                var o = new Joint(p, 2, 1);
                Viewport.Entities.Add(o, DotsLayer.GetIndex());
                bool isDesignFromPhoto = workset.InputUnit == InputUnits.Photo && workset.IsDesignFromPhoto;
                RefPoint pointAfterClick = (RefPoint)(-1);
                // The point is stored before the next step is worked out, so the step code can
                // already read it.
                piece[PointToSelect] = p;
                switch (PointToSelect)
                {
                    case RefPoint.Arch:
                        if (workset.IsAFO)
                            pointAfterClick = RefPoint.Calf;
                        else if (workset.IsFoamBox)
                            pointAfterClick = RefPoint.FoamBoxCorner1;
                        else if (!isDesignFromPhoto)
                            pointAfterClick = RefPoint.Done;
                        else
                            pointAfterClick = RefPoint.BackHeel;
           
                        break;
                    case RefPoint.Mtp1:
                    case RefPoint.Mtp5:
                    case RefPoint.Heel:
                    // sequence of refernce points for other design types
                    case RefPoint.Calf:
                    case RefPoint.BackAnkle:
                    case RefPoint.LatMalleolus:
                    case RefPoint.MedMalleolus:
                    case RefPoint.FoamBoxCorner1:
                    case RefPoint.FoamBoxCorner2:
                        // These steps rely on the RefPoint enum listing each chain in click order,
                        // so the next value is the next point to ask for.
                        pointAfterClick = PointToSelect + 1;
                        break;
                    case RefPoint.BackHeel:
                    case RefPoint.FrontAnkle:
                    case RefPoint.FoamBoxCorner3:
                        pointAfterClick = RefPoint.Done;
                        break;
                    case RefPoint.Done: break;
                    case (RefPoint)(-1): break;
                }

                if (workset.IsAFO)
                    switch (pointAfterClick)
                    {
                        // The foot is aligned after the Arch click, before Calf is picked, so the
                        // later AFO points are picked on the aligned foot.
                        case RefPoint.Calf: // Add Calf
                            Viewport.Layers.Empty(DotsLayer.GetIndex());
                            if (workset.WorksetType == WorksetType.InsoleOnly) {
                                OrientInsole();
                            } else {
                                OrientFoot();
                            }
                            UpdateViewport(viewType.Back, true);
                            break;
                        case RefPoint.LatMalleolus: // Add LatMalleolus
                            UpdateViewport(workset.IsRight ? viewType.Right : viewType.Left, true);
                            break;
                        case RefPoint.MedMalleolus: // Add MedMalleolus
                            UpdateViewport(workset.IsRight ? viewType.Left : viewType.Right, true);
                            break;
                        case RefPoint.FrontAnkle: // Add FrontAnkle
                            UpdateViewport(viewType.Top, true);
                            break;
                        case RefPoint.Done: // Done
                            break;
                    }
                else
                    switch (pointAfterClick)
                    {
                        case RefPoint.Done: // Done
                            NoVerb();
                            Viewport.Layers.Empty(DotsLayer.GetIndex());
                            if (workset.IsFoamBox)
                            {
                                OrientFoot();
                                TrimFoot();
                            }
                            else if (isDesignFromPhoto)
                            {
                                if (workset.WorksetType == WorksetType.Both || workset.WorksetType == WorksetType.FootOnly)
                                    OrientFoot();
                                if (workset.WorksetType == WorksetType.InsoleOnly)
                                    OrientInsole();
                                EnableDisableControls(HideMsg.OrientImage);
                            }
                            else {
                               if (workset.WorksetType == WorksetType.InsoleOnly)
                               {
                                   OrientInsole();

                                   // Copying ref points coordinates to foot piece, because OrientFoot and TrimFoot were not called
                                   // Copying is supposed to make the design scaling work, same as it does in the .Photo desing
                                   CopyRefPoints(insole, foot);
                               }
                               else
                               {
                                   OrientFoot();
                                   TrimFoot();
                               }
                               
                            }
                            break;
                    }

                PointToSelect = pointAfterClick;
                SetReferencePointInfo(PointToSelect);
            }
            else
                MakeRootCurrent();
        }
        // END SELECT POINTS
        #endregion

        #region Orient foot command
        // This function rotates and positions the foot piece so that the heel becomes the origin and the plantar normal becomes the Up vector.
        public void OrientFoot()
        {
            WorkPiece piece;
            if (workset.WorksetType == WorksetType.InsoleOnly)
                piece = insole;
            else piece = foot;

            // Get heel point
            var p = piece[RefPoint.Heel];

            // Middle point between the heel and the midpoint of the two MTPs, used to tell which
            // side the arch lies on.
            var middle = ((piece[RefPoint.Mtp1] + piece[RefPoint.Mtp5]) / 2 + p) / 2;
            // Vector from heel to first MTP
            var v1 = new Vector3D(p, piece[RefPoint.Mtp1]);
            // Vector from heel to fifth MTP
            var v2 = new Vector3D(p, piece[RefPoint.Mtp5]);
            var v3 = new Vector3D(middle, piece[RefPoint.Arch]); // direction of an arch
            // mid vector by the two MTPs
            var v4 = v1 + v2;
            v4.Normalize();
            // the new up vector
            var zp = Vector3D.Cross(v1, v2);
            zp.Normalize();
            // Invert it
            if (workset.IsRight) zp.Negate();
            // Check if the foot appears as right or left (through the arch). If so ask the user. 
            if (Vector3D.Dot(v3, zp) < 0)
                if (MessageBox.Show(string.Format(SharedResources.FormattedMessage_PossiblyWrongFoot, LocalizedChirality(workset.IsRight), LocalizedChirality(!workset.IsRight)),
                    SharedResources.Caption_AligningAndTrimmingFoot, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    workset.IsRight = !workset.IsRight;
                    InsoleOptions.InsoleType = Utils.Chirality(workset.IsRight);  
                    // change and invert the Up vector
                    zp.Negate();
                }
            // The other egde vector of the vertical plane
            var xp = Vector3D.Cross(zp, v4);
            xp.Normalize();

            Viewport.Entities.Regen();
            Viewport.Entities.UpdateBoundingBox();
            // This box is never used below.
            var bboxWithoutOffset = Utils.GetBoundingBox((piece.Mesh.Vertices));
            // The frame is the heel with axes xp, zp, v4; its inverse moves the heel to the
            // origin, with v4 along Z and zp along Y.
            var transform = new Transformation(p, xp, zp, v4);
            transform.Invert();

            if (workset.InputUnit == InputUnits.Photo)
            {
                var s = new Scaling(GuesstimateScaleFactor(piece, false));

                // The scale is applied after the inverse, so it acts in the aligned frame around
                // the heel.
                transform = s * transform;
            }
            
            piece.TransformBy(transform, true);
            Viewport.Entities.Regen();
            Viewport.Entities.UpdateBoundingBox();
            UpdateViewport(viewType.Trimetric, true, false);

            EnableDisableControls(HideMsg.TrimAlign);   // due to button have been changed it is neccesary to check if buttons' state need to be changed
        }
        #endregion

        #region Trim foot
        public void TrimFoot()
        {
            WorkPiece piece;
            if (workset.WorksetType == WorksetType.InsoleOnly)
                piece = insole;
            else piece = foot;

            // Get heel point
            var p = piece[RefPoint.Heel];

            var middle = ((piece[RefPoint.Mtp1] + piece[RefPoint.Mtp5]) / 2 + p) / 2;
            var v3 = new Vector3D(middle, piece[RefPoint.Arch]); // direction of an arch, currently unused
            var v1 = new Vector3D(p, piece[RefPoint.Mtp1]);
            var v2 = new Vector3D(p, piece[RefPoint.Mtp5]);
            var zp = Vector3D.Cross(v1, v2); // TARGET
            zp.Normalize();
            // Must match the up vector sign in OrientFoot so the trimming plane is on the same
            // side.
            if (workset.IsRight) zp.Negate();

            // mid vector by the two MTPs
            var v4 = v1 + v2;
            v4.Normalize();
            var xp = Vector3D.Cross(zp, v4);
            xp.Normalize();

            // Plane used for the intersection
            var planeFilter = new PlaneDistanceFilter();
            if (workset.IsFoamBox)
            {
                planeFilter.Plane = new Plane(piece[RefPoint.FoamBoxCorner1], piece[RefPoint.FoamBoxCorner2], piece[RefPoint.FoamBoxCorner3]);

                // position the plane below the foot
                planeFilter.Plane.Translate(zp * (-5));
            }
            else if (workset.IsAFO)
            {
                // For an AFO the cut height follows the calf point, 10 units above its Y.
                workset.TrimmingDistance = piece[RefPoint.Calf].Y + 10;
                planeFilter.Plane = new Plane(middle + zp * workset.TrimmingDistance, zp);
            }
            else
            {
                planeFilter.Plane = new Plane(middle + zp * workset.TrimmingDistance, zp); // plane for simple trimming
            }

            Viewport.Entities.Regen();
            Viewport.Entities.UpdateBoundingBox();
            // Array of important points that we don't want to lose in trimming.
            var pointsToCutAt = new[] { foot[RefPoint.Heel], foot[RefPoint.Mtp1], foot[RefPoint.Mtp5] };
            Mesh fm;

            // Place the plane in the proper side.
            if (planeFilter.Plane.AxisZ.Y < 0) planeFilter.Plane.AxisZ *= -1;
            // Try to get the intersectiona and see if there is any failure
            switch (foot.Mesh.SplitBy(planeFilter.Plane, false, out Mesh[] solids))
            {
                // A split without failure is used, and only one piece below the plane is accepted.
                case booleanFailureType.None:
                    Mesh[] meshes = solids.Where(planeFilter.IsBelowPlane).ToArray();
                    if (meshes.Length == 1)
                    {
                        fm = Topology.Utility.RemoveDisjoint(meshes[0], pointsToCutAt);
                    }
                    else
                    {
                        MessageBox.Show(SharedResources.Message_TrimmingFailedUnexpectedly, SharedResources.Caption_AligningAndTrimmingFoot, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    break;
                case booleanFailureType.Generic:
                    // When no split happened, only the pieces holding the heel and MTPs are kept.
                    fm = Topology.Utility.RemoveDisjoint(foot.Mesh, pointsToCutAt);
                    break;
                default:
                    MessageBox.Show(SharedResources.Message_TrimmingFailedUnexpectedly, SharedResources.Caption_AligningAndTrimmingFoot, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
            }

            fm.Weld();
            fm.UpdateNormals();
            foot.Mesh = fm;

            // Normals are rebuilt after welding so that the trimmed edge faces outward too.
            RecomputeFootNormals(false, false);

            if (workset.InputUnit == InputUnits.Photo && !workset.IsDesignFromPhoto)
            {
                // Photo scans are scaled after trimming, when the lowest Z is the heel.
                foot.TransformBy(new Scaling(GuesstimateScaleFactor(piece, true)), true);
            }
            Viewport.Entities.Regen();
            UpdateViewport(viewType.Trimetric, true, false);

            EnableDisableControls(HideMsg.TrimAlign);   // due to button have been changed it is neccesary to check if buttons' state need to be changed
        }
        #endregion

        #region Guesstimation mischief

        /// <summary>
        /// Returns the factor that turns model units into millimetres from the shoe size or the
        /// metatarsal length. The first branch measures along the aligned axis; the second uses the
        /// raw clicked points.
        /// </summary>
        public double GuesstimateScaleFactor(WorkPiece piece, bool isAlignedAndTrimmed)
        {
            double scaleFactor;
            if (isAlignedAndTrimmed || workset.IsDesignFromPhoto)
            {
                var mtp1Point = piece[RefPoint.Mtp1];
                var mtp2Point = piece[RefPoint.Mtp5];
                double realDistance;
                double modelDistance;
                if (workset.IsDesignFromPhoto)
                {
                    var p = piece[RefPoint.BackHeel];
                    var middle = (mtp1Point + mtp2Point) / 2;
                    // Throws when the back heel and the MTP midpoint coincide, since there is then
                    // no direction to measure along.
                    var upMidVector = new Vector3D(p, middle).NormalizedOrThrow();
                    // Both points are projected onto the same axis so that their difference is the
                    // heel-to-MTP length along the foot.
                    realDistance = Vector3D.Dot(p, upMidVector);
                    modelDistance = Vector3D.Dot(mtp1Point, upMidVector);
                }
                else
                {
                    // Unused vertices are dropped before the box is taken, otherwise vertices left
                    // over from trimming would push BoxMin.Z below the real heel.
                    Topology.Utility.RemoveUnused(piece.Mesh);
                    piece.Mesh.UpdateBoundingBox(null);
                    // Here the foot has already been aligned so that +Z runs from heel towards the
                    // MTPs, which makes the lowest Z of the trimmed mesh the back of the heel.
                    realDistance = piece.Mesh.BoxMin.Z; // Assuming that box min z is same as back heel is same as zero
                    modelDistance = mtp1Point.Z;
                }

                var modelHeight = modelDistance - realDistance; // distance from BackHeel to MTP1, as measured in the model
                double realHeight;
                // A shoe size is preferred over a metatarsal length when both are set; zero or
                // null counts as not set.
                if (workset.ShoeSize != null && workset.ShoeSize > 0)
                {
                    // EU shoe size to length in millimetres: one size step is 20/3 mm, so size 42
                    // gives 42 * 20 / 3 = 280 mm.
                    var shoeLength = (double)workset.ShoeSize * 20 / 3; // shoe sizes are measured in millimeters, EU. https://en.wikipedia.org/wiki/Shoe_size
                    // The metatarsal heads are taken to sit at 2/3 of the shoe length, so size 42
                    // gives 280 * 0.6667 ≈ 186.7 mm from the back of the shoe.
                    var mtpX = 0.5 + 1.0 / 6; // expected location of mtp in shoe
                    realHeight = mtpX * shoeLength;
                }
                else if (workset.MetatarsalLocation != null && workset.MetatarsalLocation > 0)
                {
                    realHeight = (double)workset.MetatarsalLocation;
                }
                else
                {
                    // Scaling needs one of the two real-world measures; callers must make sure one
                    // is entered before aligning a photo design.
                    throw new InvalidOperationException();
                }
                // Non-positive or equal model distances give a negative, NaN or infinite factor;
                // the latter two are caught below.
                scaleFactor = realHeight / modelHeight;
                // normally it is never going to trigger, keeping as an assert to catch implementation errors later
                if (double.IsNaN(scaleFactor) || double.IsInfinity(scaleFactor))
                {
                    throw new InvalidOperationException();
                }
            }
            else
            {
                // Straight-line heel-to-MTP1 distance in model units, used when the foot is not
                // yet aligned, so no axis can be assumed.
                var modelMetatarsal = piece[RefPoint.Heel].DistanceTo(piece[RefPoint.Mtp1]);
                double realMetatarsal;
                if (workset.ShoeSize != null && workset.ShoeSize > 0)
                {
                    var shoeLength = (double)workset.ShoeSize * 20 / 3; // shoe sizes are measured in millimeters, EU. https://en.wikipedia.org/wiki/Shoe_size
                    // Same 2/3 estimate reduced to 85%, so size 42 gives 280 * 2/3 * 0.85 ≈ 158.7
                    // mm expected heel-to-MTP1 distance.
                    realMetatarsal = shoeLength * (0.5 + 1.0 / 6) * 0.85; // found to be too much excess correction, taking 85% of it
  
                }
                else if (workset.MetatarsalLocation != null)
                {
                    // A typed metatarsal length gets the same 85% reduction as a shoe size, so 180
                    // mm becomes 153 mm.
                    realMetatarsal = (double)workset.MetatarsalLocation * 0.85;
                }
                else
                {
                    throw new InvalidOperationException();
                }

                // Ratio of expected to clicked heel-to-MTP1 distance; a model distance of 80 with
                // a real value of 158.7 scales by about 1.98. Coincident Heel and Mtp1 points give
                // a zero distance, and this branch has no NaN or infinity check.
                scaleFactor = realMetatarsal / modelMetatarsal;
            }

            return scaleFactor;
        }

        public void CopyRefPoints(WorkPiece from, WorkPiece to)
        {
            to.RefPoints = from.RefPoints.ccItems();
        }
        #endregion
    }
}
