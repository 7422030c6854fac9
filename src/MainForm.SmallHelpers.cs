/*
 * Holds small helper classes whose instance methods serve as predicates, projections, converters
 * and event handlers, each using fields that must be set before the method runs. It also holds the
 * full-contact shrinkwrap step. That step shrinkwraps a copy of the insole against the foot mesh,
 * sorts vertices by their flags and by height relative to the first MTP reference point, and
 * stores three reinterpolated vertex sets on Pfd. It then shows a coloured preview and, once
 * loaded, may apply a region shrinkwrap before fading and refreshing. Two click handlers add
 * HeelRaise or Freeform modifiers to the active piece's stack.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using QuaviRio.Data;
using QuaviRio.Modification;
using QuaviRio.Special;
using QuaviRio.Topology;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using ZipEntry = Ionic.Zip.ZipEntry;

namespace QuaviRio
{
    public partial class MainForm : Form
    {
        private sealed partial class DelegateCache
        {
            /// <summary>
            /// Keeps only file types whose ExportAllowed flag is set; HasExportPermission below
            /// returns the same flag.
            /// </summary>
            internal bool IsExportAllowed(FileType fileType)
            {
                return fileType.ExportAllowed;
            }

            /// <summary>
            /// Zero counts as non-negative, so index 0 passes.
            /// </summary>
            internal bool IsNonNegative(int value)
            {
                return value >= 0;
            }

            internal bool HasExportPermission(FileType fileType)
            {
                return fileType.ExportAllowed;
            }

            internal ModifierInfo GetModifierInfo(Modifier modifier)
            {
                return modifier.GetInfo();
            }

            /// <summary>
            /// Empty action for places that need a callback but have nothing to do.
            /// </summary>
            internal void NoOp()
            {
            }

            /// <summary>
            /// Builds a new IndexTriangle that carries over only the three vertex indices of the
            /// given one.
            /// </summary>
            internal IndexTriangle CopyTriangle(IndexTriangle triangle)
            {
                return new IndexTriangle(triangle.V1, triangle.V2, triangle.V3);
            }

            internal int GetBoundaryVertexCount(Hole hole)
            {
                return hole.BoundaryVertices.Count;
            }

            /// <summary>
            /// Only holes with fewer than 100 boundary vertices count as small; a hole with exactly
            /// 100 does not.
            /// </summary>
            internal bool IsSmallHole(Hole hole)
            {
                return hole.BoundaryVertices.Count < 100;
            }

            internal bool HasTriangle(IndexTriangle triangle)
            {
                return triangle != null;
            }

            internal IndexTriangle CloneTriangle(IndexTriangle triangle)
            {
                return triangle.cc();
            }

            /// <summary>
            /// Returns the mesh with more triangles, and first when the counts are equal. Example:
            /// 10 versus 12 triangles gives second; 12 versus 12 gives first.
            /// </summary>
            internal Mesh SelectSimplerMesh(Mesh first, Mesh second)
            {
                if (second.Triangles.Length <= first.Triangles.Length)
                    return first;
                return second;
            }

            internal bool HasControl(Control control)
            {
                return control != null;
            }

            /// <summary>
            /// Saves all application settings on any property change, whichever property it was.
            /// </summary>
            internal void SaveSettingsOnChange(object sender, PropertyChangedEventArgs e)
            {
                Properties.Settings.Default.Save();
            }

            internal double Identity(double value)
            {
                return value;
            }

            internal bool IsFileWithSuffix(ZipEntry entry)
            {
                // Matches entries whose name ends with a suffix taken from the string lookup
                // table.
                return entry.FileName.EndsWith(StringTables.StringLookup.FWl1mr5TH8(1012));
            }

            internal bool MatchesFileFilter(ZipEntry entry)
            {
                // Hands the entry name to the form's image file check.
                return MainForm.IsSupportedImageFile(entry.FileName);
            }

            internal string GetEntryFileName(ZipEntry entry)
            {
                return entry.FileName;
            }

            /// <summary>
            /// Compares exact runtime types, so any subtype of Point3D gives true and a plain
            /// Point3D gives false.
            /// </summary>
            internal bool IsOtherPointType(Point3D point)
            {
                return point.GetType() != typeof(Point3D);
            }

            /// <summary>
            /// The cast throws InvalidCastException when the runtime type is not Point2D; the
            /// result is built from the coordinate array that ToArray returns.
            /// </summary>
            internal Point3D ConvertFromPoint2D(Point3D point)
            {
                return new Point3D(((Point2D)point).ToArray());
            }

            /// <summary>
            /// The cast throws if the curve is not an Entity.
            /// </summary>
            internal IEnumerable<Point3D> GetCurveVertices(ICurve curve)
            {
                return ((Entity)curve).Vertices;
            }

            internal double GetXCoordinate(Point3D point)
            {
                return point.X;
            }

            internal bool IsNotNullPoint(Point3D point)
            {
                return point != null;
            }

            /// <summary>
            /// Passes the value and 0 to the two-argument Point4D constructor.
            /// </summary>
            internal Point4D ToPoint4D2(double value)
            {
                return new Point4D(value, 0d);
            }

            internal IEnumerable<string> GetFileExtensions(FileType fileType)
            {
                return fileType.Extensions;
            }

            /// <summary>
            /// Puts a lookup-table prefix before the extension; FormatExtensionItem does the same
            /// and is the one DescribeFileType uses.
            /// </summary>
            internal string FormatExtension(string extension)
            {
                return StringTables.StringLookup.FWl1mr5TH8(9450) + extension;
            }

            /// <summary>
            /// Result is the description, a lookup-table separator, and then every extension
            /// formatted by FormatExtensionItem and joined with a second lookup-table separator.
            /// </summary>
            internal string DescribeFileType(FileType fileType)
            {
                return fileType.Description + StringTables.StringLookup.FWl1mr5TH8(3560) +
                    string.Join(StringTables.StringLookup.FWl1mr5TH8(4698), fileType.Extensions.Select(FormatExtensionItem));
            }

            internal string FormatExtensionItem(string extension)
            {
                return StringTables.StringLookup.FWl1mr5TH8(9450) + extension;
            }

            /// <summary>
            /// AgentType must be exactly MirrorModifier, so subclasses of it do not match.
            /// </summary>
            internal bool IsMirrorModifier(Modifier modifier)
            {
                return modifier.AgentType == typeof(MirrorModifier);
            }

            internal bool IsGreaterThan(double first, double second)
            {
                return first > second;
            }

            internal IEnumerable<Point3D> GetPathVertices(LinearPath path)
            {
                return path.Vertices;
            }

            internal double GetYCoordinate(Point3D point)
            {
                return point.Y;
            }
        }

        /// <summary>
        /// Stores the preset options so that ApplyPresetOptions can run as a callback and write
        /// them onto each aux data it receives.
        /// </summary>
        private sealed class InsolePresetCapture
        {
            public InsolePreset.InsolePresetOptions PresetOptions;

            internal void ApplyPresetOptions(InsoleAuxData auxData)
            {
                auxData.InsolePresetOptions = PresetOptions;
            }
        }

        /// <summary>
        /// Delimiters must be set before IsDelimiter runs, and each call scans the array from the
        /// start.
        /// </summary>
        private sealed class ClinicIdValidator
        {
            public char[] Delimiters;

            internal bool IsDelimiter(char character)
            {
                return Delimiters.Contains(character);
            }
        }

        /// <summary>
        /// The index goes straight into Colors, so Colors needs an entry for every index passed.
        /// </summary>
        private sealed class ColoredPointFactory
        {
            public Color[] Colors;

            internal PointRGB ToColoredPoint(Point3D point, int index)
            {
                return new PointRGB(point.X, point.Y, point.Z, Colors[index]);
            }
        }

        private sealed class SmoothColorClosure
        {
            public Color Tint;

            internal PointRGB ToTintedPointRGB(Point3D point)
            {
                return new PointRGB(point.X, point.Y, point.Z, Tint);
            }
        }

        private sealed partial class MouseDragHandler
        {
            /// <summary>
            /// Owner and Sender must be set before the handlers are attached. Each handler ignores
            /// its own sender argument and passes the stored Sender to the owner's drag methods, so
            /// one instance serves one control.
            /// </summary>
            public MainForm Owner;
            public Control Sender;

            internal void ForwardMouseDown(object sender, MouseEventArgs e)
            {
                Owner.BeginControlDrag(Sender, e);
            }

            internal void ForwardMouseUp(object sender, MouseEventArgs e)
            {
                Owner.EndControlDrag(Sender, e);
            }

            internal void ForwardMouseMove(object sender, MouseEventArgs e)
            {
                Owner.ContinueControlDrag(Sender, e);
            }
        }

        /// <summary>
        /// Stores the form, request name and parameters so the service request can run with no
        /// arguments and the license string calls with one.
        /// </summary>
        private sealed class LicenseRequestContext
        {
            public MainForm OwnerForm;
            public string RequestName;
            public (string, string)[] Parameters;

            internal string InvokeServiceRequest()
            {
                return OwnerForm.ServiceRequest(RequestName, Parameters);
            }

            internal string EncryptLicenseString(string value)
            {
                return OwnerForm.License.EncryptString(value);
            }

            internal string DecryptLicenseString(string value)
            {
                return OwnerForm.License.DecryptString(value);
            }
        }

        /// <summary>
        /// Pfd.Reference_Basic must hold a point for every insole vertex, because the third variant
        /// reads it by vertex index.
        /// </summary>
        private async Task FullContactShrinkwrap()
        {
            VertexFlags[] flags;
            Mesh footMesh = foot.Mesh;
            Mesh insoleMesh = insole.Mesh.cc();
            // InsoleTopology is rebuilt from the live insole mesh with vertex normals compiled;
            // the local topology further down uses the copy.
            InsoleTopology = new TopologyData(insole.Mesh, Viewport, false);
            InsoleTopology.CompileVertexNormals();
            Mesh shrunkMesh = insoleMesh.cc();
            Console.WriteLine(StringTables.StringLookup.FWl1mr5TH8(32932));
            // Only vertices below this height can join a nonzero group.
            double mtpHeight = foot[RefPoint.Mtp1].Z;
            // flags gets one entry per vertex, and every loop below reads it by vertex index.
            new Shrinkwrapper(Viewport, footMesh, insoleMesh, shrunkMesh, 2d).PerformShrinkwrap(out flags);
            Point3D[] shrunkVertices = shrunkMesh.Vertices.ccItems();
            TopologyData topology = new TopologyData(insoleMesh, (ViewportLayout)null, false);
            Pfd.Reference_ContourFitted = insoleMesh.Vertices.ccItems();

            // Vertices below MTP height get group 3 for contact and group 1 for wrapped or
            // clamped; all others get 0. Contact is checked first, so it wins when several flags
            // are set. Example: a vertex at Z 5, with MTP height 20, flagged Wrapped and Clamped,
            // gets 1.
            int[] groupIds = new int[shrunkVertices.Length];
            for (int i = 0; i < shrunkVertices.Length; i++)
            {
                VertexFlags flag = flags[i];
                bool belowMtp = insoleMesh.Vertices[i].Z < mtpHeight;
                int groupId = 0;
                if (belowMtp && flag.Has(VertexFlags.Contact))
                    groupId = 3;
                else if (belowMtp && flag.Has(VertexFlags.Wrapped))
                    groupId = 1;
                else if (belowMtp && flag.Has(VertexFlags.Clamped))
                    groupId = 1;
                groupIds[i] = groupId;
            }

            List<List<int>> groupings = topology.GetGroupings(groupIds);
            // Keeps only groups that contain at least one contact vertex.
            List<List<int>> contactGroupings = groupings.Where(group => group.Any(index => flags[index].Has(VertexFlags.Contact))).ToList();

            // First variant: contact vertices keep their contour-fitted position and the rest take
            // the shrunk position. All groups are reinterpolated, and the colours from this pass
            // drive the preview.
            Point3D[] points = new Point3D[shrunkVertices.Length];
            for (int i = 0; i < points.Length; i++)
            {
                if (flags[i].Has(VertexFlags.Contact))
                    points[i] = Pfd.Reference_ContourFitted[i].cc();
                else
                    points[i] = shrunkVertices[i].cc();
            }
            Color[] colors;
            Pfd.Shrinkwrapped_ContourFittedEdge = topology.Reinterpolate(groupings, points, out colors);

            // Second variant starts from the shrunk positions only and reinterpolates just the
            // contact groups.
            for (int i = 0; i < points.Length; i++)
                points[i] = shrunkVertices[i].cc();
            Color[] contactColors;
            Pfd.Shrinkwrapped = topology.Reinterpolate(contactGroupings, points, out contactColors);

            // Third variant puts contact vertices back at their basic reference positions.
            for (int i = 0; i < points.Length; i++)
            {
                if (flags[i].Has(VertexFlags.Contact))
                    points[i] = Pfd.Reference_Basic[i].cc();
                else
                    points[i] = shrunkVertices[i].cc();
            }
            Pfd.Shrinkwrapped_BasicEdge = topology.Reinterpolate(contactGroupings, points, out contactColors);

            // The shrunk mesh takes the first variant's vertices and gets new normals before its
            // triangles feed the preview.
            shrunkMesh.Vertices = Pfd.Shrinkwrapped_ContourFittedEdge.ccItems();
            shrunkMesh.UpdateNormals();
            Mesh preview = Mesh_PlainRGB(Pfd.Shrinkwrapped_ContourFittedEdge, shrunkMesh.Triangles, colors);
            // Moved 50 units along negative Y before being added to the temporary layer.
            preview.Translate(0d, -50d, 0d);
            Viewport.Entities.Add(preview, TempLayer.GetIndex());
            footMesh.ComputeEdges();
            foot.Mesh = footMesh;

            // When not loaded, the Pfd results and the preview stay, but no region modifier, fade
            // or viewport update runs.
            if (!isLoaded)
                return;

            string regionParams = FullContactSettings.RegionShrinkwrapParams;
            // An empty parameter string skips the region shrinkwrap.
            if (regionParams != "")
                await new SimpleModifier(this, typeof(RegionShrinkwrap), insole, regionParams).Apply();

            FadeFitting();
            UpdateViewport(null, false, null);
        }

        /// <summary>
        /// Adds a HeelRaise modifier to the active piece's stack with empty strings and true as the
        /// other arguments.
        /// </summary>
        private async void OnHeelRaiseClick(object sender, EventArgs e) {
            await ActivePiece.ModifierStack.AddModifier(typeof(HeelRaise), "", true, "");
        }
        /// <summary>
        /// Same as the heel raise handler, but adds a Freeform modifier.
        /// </summary>
        private async void OnFreeformClick(object sender, EventArgs e) {
            await ActivePiece.ModifierStack.AddModifier(typeof(Freeform), "", true, "");
        }
    }
}
