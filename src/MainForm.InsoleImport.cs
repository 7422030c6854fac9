/*
 * Loads an insole mesh and fits it to the foot, either from a custom file whose auxiliary metrics
 * supply the insole's reference points, or from an OBJ preset in a password-protected zip archive
 * chosen by arch class and side. Each path drops the foot's bottom to Z = 0 and scales the insole
 * along X (width), Y (height) and Z (length) from ratios of foot to insole measurements, then
 * regenerates the viewport and refreshes the controls. When either path finishes, the insole takes
 * the foot's applied transform and texture mapping data. The remaining members find the preset
 * archive, test license features, build file dialog filters, keep the two dimension entities in
 * step with the viewport, and route mouse-down events by the current verb.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;

using Ionic.Zip;

using Newtonsoft.Json;

using QuaviRio.Data;

using QuaviRio.Utility;

using S = QuaviRio.Properties.Settings;
using static QuaviRio.Utility.Data.SharedKeyStrings;

using E_PF = QuaviRio.Utility.Data.E_PerfectFitVersion;

using QuaviRio.Utility.Data;
using QuaviRio.Topology;
using static QuaviRio.Topology.Extensions;
using static QuaviRio.Utility.Extensions;
using static System.Math;
using LogicNP.CryptoLicensing;
using QuaviRio.Special;

namespace QuaviRio
	{
	public partial class MainForm : Form
		{
		private void ImportInsole ( object sender, EventArgs e )
			{
			ArchCurveState curveState = default;
			// Both branches work on this trimmed foot mesh: triangles occluded from below are
			// removed (2 is passed as the last argument), then vertices left unused are dropped.
			foot.Mesh.Triangles = Shrinkwrapper.RemoveTrianglesOccludedFromBelow ( foot.Mesh.Triangles, foot.Mesh.Vertices, 2d );
			Topology.Utility.RemoveUnused ( foot.Mesh );
			string caption = StringTables.StringLookup.FWl1mr5TH8 ( 4310 );

			if ( workset.CustomInsoleFileName != null )
				{
				insole.Visible = false;
				string fileName = workset.CustomInsoleFileName;
				string extension = Path.GetExtension ( fileName ).ToLower ();
				Mesh mesh = null;
				InsoleAuxData auxData = null;
				// Any extension not listed for CMOA is loaded as STL.
				FileType fileType = FileTypes.CMOA.Extensions.Contains ( extension ) ? FileTypes.CMOA : FileTypes.STL;

				// Only InvalidOperationException is caught; on it the method returns with the
				// insole still hidden.
				try
					{
					mesh = LoadMeshFile ( fileName, fileType, Viewport, out auxData, out _ );
					}
				catch ( InvalidOperationException ex )
					{
					MessageBox.Show ( ex.Message, SharedResources.Caption_LoadingFile, MessageBoxButtons.OK, MessageBoxIcon.Error );
					return;
					}

				// The metrics and preset options come from the auxiliary data, so a file without
				// it cannot be fitted.
				if ( auxData == null )
					{
					MessageBox.Show ( string.Format ( StringTables.StringLookup.FWl1mr5TH8 ( 4356 ), workset.CustomInsoleFileName ), caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
					return;
					}

				Point3D boxMin, boxMax;
				// Only boxMin.Z is used further on, to drop the foot so its lowest point sits at Z
				// = 0.
				if ( workset.IsDesignFromPhoto )
					{
					var box = Utils.GetBoundingBox ( foot.RefPoints.Where ( DelegateCache.Instance2.IsNotNullPoint ).ToList () );
					boxMin = box.Item1;
					boxMax = box.Item2;
					}
				else
					{
					var box = Utils.GetBoundingBox ( foot.Mesh.Vertices );
					boxMin = box.Item1;
					boxMax = box.Item2;
					}

				workset.AuxData.InsolePresetOptions = auxData.InsolePresetOptions;
				// Must run before scaling, because the ratios below read the insole's Mtp1, Mtp5
				// and Heel points that this sets.
				ApplyMetrics ( auxData.Metrics );
				insole.Mesh = mesh;
				Utility.Extensions.SetColor ( insole.Mesh, Color.Violet );
				if ( workset != null && workset.IsDesignFromPhoto )
					Utility.Extensions.SetColor ( insole.Mesh, Color.FromArgb ( 127, Color.Violet ) );

				// Mirroring across the YZ plane negates X, turning a left insole into a right one
				// or the reverse.
				if ( auxData.Metrics.IsRight != workset.IsRight )
					insole.TransformBy ( new Mirror ( Plane.YZ ), true );

				OrientInsole ();

				InsolePreset.InsolePresetOptions options = workset.AuxData.InsolePresetOptions;
				InsolePreset.LengthScalingMode lengthMode = workset.LengthScalingMode;
				// Without preset options, width defaults to the metatarsal ratio and height is
				// left unscaled.
				InsolePreset.WidthScalingMode widthMode = options != null ? options.WidthScaling : InsolePreset.WidthScalingMode.Metatarsal;
				InsolePreset.HeightScalingMode heightMode = options != null ? options.HeightScaling : InsolePreset.HeightScalingMode.None;

				foot.TransformBy ( new Translation ( 0d, 0d, -boxMin.Z ), true );
				boxMax.Z -= boxMin.Z;
				boxMin.Z = 0d;

				// Measured after the foot is dropped to Z = 0, so it is the Mtp1 distance from the
				// foot's bottom.
				if ( !workset.MetatarsalLocation.HasValue )
					workset.MetatarsalLocation = foot [RefPoint.Mtp1].Z;

				double lengthScale;
				// In shoe size mode, 42 / 40 gives 1.05; otherwise 180 at the foot's Mtp1 over 165
				// at the insole's gives about 1.09. Shoe size mode with options requires
				// workset.ShoeSize, and the exception thrown here is not caught in this method.
				if ( lengthMode == InsolePreset.LengthScalingMode.ShoeSize && options != null )
					{
					if ( !workset.ShoeSize.HasValue )
						throw new InvalidOperationException ();

					lengthScale = workset.ShoeSize.Value / options.ShoeSize;
					}
				else
					lengthScale = workset.MetatarsalLocation.Value / insole [RefPoint.Mtp1].Z;

				double widthScale;
				// Every mode except Proportional, Contour included, first takes the ratio of the
				// Mtp1–Mtp5 X distances: 95 on the foot over 90 on the insole gives about 1.056.
				if ( widthMode != InsolePreset.WidthScalingMode.Proportional )
					{
					double footWidth = Abs ( foot [RefPoint.Mtp1].X - foot [RefPoint.Mtp5].X );
					double insoleWidth = Abs ( insole [RefPoint.Mtp1].X - insole [RefPoint.Mtp5].X );
					widthScale = footWidth / insoleWidth;
					}
				else
					widthScale = lengthScale;

				// Height follows the length scale unless the mode is None.
				double heightScale = heightMode == InsolePreset.HeightScalingMode.None ? 1d : lengthScale;

				Scaling scaling = new Scaling ( widthScale, heightScale, lengthScale );
				insole.TransformBy ( scaling, true );
				Viewport.Entities.Regen ();

				// Contour mode then adds a per-vertex X factor that varies along Z, on top of the
				// uniform width scale already applied.
				if ( widthMode == InsolePreset.WidthScalingMode.Contour )
					{
					double heelZ = foot [RefPoint.Heel].Z;
					double mtpZ = foot [RefPoint.Mtp5].Z;
					double span = mtpZ - heelZ;

					var (insoleHeelMin, insoleHeelMax) = XYSectionMinMaxX ( insole.Mesh, heelZ );
					var (insoleMtpMin, insoleMtpMax) = XYSectionMinMaxX ( insole.Mesh, mtpZ );
					var (footHeelMin, footHeelMax) = XYSectionMinMaxX ( foot.Mesh, heelZ );
					var (footMtpMin, footMtpMax) = XYSectionMinMaxX ( foot.Mesh, mtpZ );

					// The adjustment applies only if the foot's section straddles X = 0 at both
					// heel and Mtp5 heights. Otherwise the uniform scaling stands.
					if ( footHeelMin < 0d && footHeelMax > 0d && footMtpMin < 0d && footMtpMax > 0d )
						{
						// Preset margins widen the foot target. A heel width of 60 plus a margin
						// of 4 over an insole width of 58 gives about 1.103.
						double rearfootWidth = footHeelMax - footHeelMin + ( options != null ? options.RearfootMargin : 0d );
						double forefootWidth = footMtpMax - footMtpMin + ( options != null ? options.ForefootMargin : 0d );
						double insoleRearfootWidth = insoleHeelMax - insoleHeelMin;
						double insoleForefootWidth = insoleMtpMax - insoleMtpMin;
						double rearfootScale = rearfootWidth / insoleRearfootWidth;
						double forefootScale = forefootWidth / insoleForefootWidth;

						// The parameter range reaches span/8 beyond heel and Mtp5. With heel 40
						// and Mtp5 180 (span 140), it runs from 22.5 to 197.5.
						curveState.StartParameter = heelZ - span / 8d;
						curveState.EndParameter = mtpZ + span / 8d;
						// Eight knots fit a degree-3 curve with four control points. The control
						// values go from the rearfoot scale twice to the forefoot scale twice, so
						// the curve's factor moves from one to the other between the heel and Mtp5
						// heights.
						double [] knots = new double [] { curveState.StartParameter, curveState.StartParameter, curveState.StartParameter, heelZ, mtpZ, curveState.EndParameter, curveState.EndParameter, curveState.EndParameter };
						Point4D [] controlPoints = new double [] { rearfootScale, rearfootScale, forefootScale, forefootScale }
							.Select ( DelegateCache.Instance2.ToPoint4D2 ).ToArray ();
						curveState.Curve = new Curve ( 3, knots, controlPoints, true );

						// Each vertex's X is multiplied by the curve's value at that vertex's Z,
						// and the vertices are assigned back so the mesh takes the change.
						Point3D [] vertices = Utility.Extensions.ccItems<Point3D> ( insole.Mesh.Vertices );
						foreach ( Point3D vertex in vertices )
							vertex.X *= GetCurveX ( vertex.Z, ref curveState );
						insole.Mesh.Vertices = vertices;
						}
					}

				insole.Visible = true;
				StoreMaterialTextureData ( foot );
				Viewport.Entities.Regen ();
				UpdateViewport ( viewType.Rear, true, false );
				EnableDisableControls ( HideMsg.ReaderLoadInsole );
				}
			else
				{
				// The side string closes the archive entry name built below.
				string side = ( workset.IsRight ? StringTables.StringLookup.FWl1mr5TH8 ( 4546 ) : StringTables.StringLookup.FWl1mr5TH8 ( 4534 ) ) + workset.ArchiveInsoleSuffixes;
				lastClickX = 28;
				// With lastClickX set to 28, this allocates 24 mapping points.
				InsoleOptions.InsoleMappingPoints = new Point3D [lastClickX - 4];

				// Measured from the bottom of the foot's Bref box, since this path has not dropped
				// the foot yet.
				if ( !workset.MetatarsalLocation.HasValue )
					workset.MetatarsalLocation = foot [RefPoint.Mtp1].Z - foot.Bref.BoxMin.Z;

				double footWidth = foot.BoxSize.X;
				double archHeight = Abs ( foot [RefPoint.Arch].Y );
				double referenceLength = 165d;
				// Arch height is normalised to the 165 reference length. An arch of 12 with a
				// metatarsal location of 180 gives 12 × 165 / 180 = 11. Version1 classes that as
				// medium (low at 10 or below, high at 15 or above); other versions always use
				// medium.
				double archRatio = archHeight * referenceLength / workset.MetatarsalLocation.Value;

				if ( workset.PerfectFitVersion == E_PF.Version1 )
					{
					if ( archRatio <= 10d )
						workset.ArchHeightClass = Properties.Resources.LowArch;
					else if ( archRatio >= 15d )
						workset.ArchHeightClass = Properties.Resources.HighArch;
					else
						workset.ArchHeightClass = Properties.Resources.MediumArch;
					}
				else
					workset.ArchHeightClass = Properties.Resources.MediumArch;

				// Without an archive the method returns before the insole mesh is touched.
				if ( !TryGetInsoleArchivePath ( out string zipPath ) )
					{
					MessageBox.Show ( SharedResources.Message_UnableToImportInsole + StringTables.StringLookup.FWl1mr5TH8 ( 4560 ) + SharedResources.Message_NoQuaviRioZipFileWasFound, SharedResources.Caption_ImportingInsole, MessageBoxButtons.OK );
					return;
					}

				string entryName = StringTables.StringLookup.FWl1mr5TH8 ( 4566 ) + workset.ArchiveInsole + StringTables.StringLookup.FWl1mr5TH8 ( 1954 ) + workset.ArchHeightClass + StringTables.StringLookup.FWl1mr5TH8 ( 1954 ) + side;
				MemoryStream stream = new MemoryStream ();

				using ( ZipFile zip = ZipFile.Read ( zipPath ) )
					{
					zip.Password = QuavirioZipPassword;
					zip.Encryption = EncryptionAlgorithm.PkzipWeak;
					zip.StatusMessageTextWriter = Console.Out;
					// Entry names are matched case-insensitively; a missing entry ends the import
					// with a message.
					ZipEntry entry = zip.Entries.FirstOrDefault ( x => string.Equals ( x.FileName, entryName, StringComparison.OrdinalIgnoreCase ) );
					if ( entry == null )
						{
						MessageBox.Show ( string.Format ( SharedResources.FormattedMessage_FailedToLocateTheInsolePresetInPresetsArchive, entryName, StringTables.StringLookup.FWl1mr5TH8 ( 4584 ) ), caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
						return;
						}

					entry.Extract ( stream );
					// The stream is rewound so the OBJ reader starts at the first byte.
					stream.Position = 0;
					}

				ReadOBJ reader = new ReadOBJ ( stream, Mesh.edgeStyleType.Free );
				Viewport.DoWork ( reader );
				// The first entity read is taken as the insole mesh.
				insole.Mesh = (Mesh)reader.Entities [0];
				Viewport.Entities.Regen ();

				double insoleWidth = insole.BoxSize.X;
				InsoleOptions.InsoleSize = StringTables.StringLookup.FWl1mr5TH8 ( 4608 );
				double lengthScale = workset.MetatarsalLocation.Value / referenceLength;
				// 10 is taken off the insole width first. A foot of 100 against an insole of 110
				// gives 100 / 100 = 1. Length uses the same 165 reference as the arch ratio.
				double widthScale = footWidth / ( insoleWidth - 10d );
				double heightScale = lengthScale;
				Transformation scaling = new Scaling ( widthScale, heightScale, lengthScale );
				insole.TransformBy ( scaling, true );
				Viewport.Entities.Regen ();

				double fraction = 0.2;
				// These points sit at 20% and 80% of the box. For Z from 0 to 250, the section
				// planes cut at Z = 50 and Z = 200.
				Point3D upperPoint = ( 1d - fraction ) * insole.BoxMax + fraction * insole.BoxMin;
				Point3D lowerPoint = fraction * insole.BoxMax + ( 1d - fraction ) * insole.BoxMin;
				CompositeCurve upperSection = new CompositeCurve ( insole.Mesh.Section ( new Plane ( upperPoint, Vector3D.AxisZ ), 0d ) );
				CompositeCurve lowerSection = new CompositeCurve ( insole.Mesh.Section ( new Plane ( lowerPoint, Vector3D.AxisZ ), 0d ) );
				Viewport.Entities.Add ( upperSection );
				Viewport.Entities.Add ( lowerSection );

				// If the section near the top of the Z range reaches higher Y than the one near
				// the bottom, the insole is turned 180° about Y, which reverses both Z and X.
				if ( upperSection.BoxMax.Y > lowerSection.BoxMax.Y )
					{
					insole.TransformBy ( new Rotation ( PI, Vector3D.AxisY ), true );
					Viewport.Entities.Regen ();
					}

				Viewport.Entities.Remove ( upperSection );
				Viewport.Entities.Remove ( lowerSection );

				// Centres the foot's heel on X = 0 and the insole's box on X = 0, with both
				// bottoms at Z = 0.
				foot.TransformBy ( new Translation ( -foot [RefPoint.Heel].X, 0d, -foot.BoxMin.Z ), true );
				insole.TransformBy ( new Translation ( -( insole.BoxMax.X + insole.BoxMin.X ) / 2d, 0d, -insole.BoxMin.Z ), true );
				Utility.Extensions.SetColor ( insole.Mesh, Color.Violet );
				if ( workset != null && workset.IsDesignFromPhoto )
					Utility.Extensions.SetColor ( insole.Mesh, Color.FromArgb ( 127, Color.Violet ) );

				if ( insole.Mesh.Normals == null )
					{
					insole.Mesh.UpdateNormals ();
					insole.Mesh.FixNormals ();
					}

				// Casts a 20-long segment along Y through the heel to find the insole triangle
				// under it.
				Segment3D heelSegment = new Segment3D ( foot [RefPoint.Heel] - Vector3D.AxisY * 10d, foot [RefPoint.Heel] + Vector3D.AxisY * 10d );
				int triangleIndex = insole.Mesh.FindClosestTriangle ( new Identity (), heelSegment ) [0].TriangleIndex;

				// Triangles with their own normal indices are checked through N1; otherwise
				// normals are indexed by triangle. A normal with positive Y means the mesh faces
				// the wrong way, so all its normals are flipped.
				if ( insole.Mesh.Triangles [triangleIndex] is ITriangleSupportsNormals triangle )
					{
					if ( insole.Mesh.Normals [triangle.N1] * Vector3D.AxisY > 0d )
						Topology.Extensions.FlipNormals ( insole.Mesh );
					}
				else if ( insole.Mesh.Normals != null )
					{
					if ( insole.Mesh.Normals [triangleIndex] * Vector3D.AxisY > 0d )
						Topology.Extensions.FlipNormals ( insole.Mesh );
					}
				else
					throw new InvalidOperationException ( SharedResources.Message_FailedToGenerateNormalsForImportedInsolePresetMesh );

				UpdateViewport ( viewType.Rear, true, false );
				EnableDisableControls ( HideMsg.ReaderLoadInsole );
				}

			// Early returns above skip this.
			insole.AppliedTransform = foot.AppliedTransform;
			insole.TextureMappingData = foot.TextureMappingData;
			}

		public static bool TryGetInsoleArchivePath ( out string zipPath )
			{
			// The startup folder is checked before the app data folder. If neither holds the file,
			// zipPath is null and the result is false.
			string startupPath = Application.StartupPath + StringTables.StringLookup.FWl1mr5TH8 ( 4620 );
			string appDataPath = Path.Combine ( Utils.AppData, StringTables.StringLookup.FWl1mr5TH8 ( 4646 ) );

			if ( File.Exists ( startupPath ) )
				zipPath = startupPath;
			else if ( File.Exists ( appDataPath ) )
				zipPath = appDataPath;
			else
				zipPath = null;

			return zipPath != null;
			}

		/// <summary>
		/// Copies the insole's reference points from the metrics. BackHeel is set only for photo
		/// designs. The AFO points, which reuse Back for BackAnkle, are set only when IsAFO is
		/// true, and workset.IsAFO is only ever set to true here.
		/// </summary>
		private void ApplyMetrics ( AuxMetrics metrics )
			{
			insole [RefPoint.Mtp1] = metrics.Mtp1;
			insole [RefPoint.Mtp5] = metrics.Mtp5;
			insole [RefPoint.Heel] = metrics.HeelCenter;
			insole [RefPoint.Arch] = metrics.Arch;

			if ( workset.IsDesignFromPhoto )
				insole [RefPoint.BackHeel] = metrics.Back;

			if ( metrics.IsAFO )
				{
				insole [RefPoint.Calf] = metrics.Calf;
				insole [RefPoint.BackAnkle] = metrics.Back;
				insole [RefPoint.FrontAnkle] = metrics.Front;
				insole [RefPoint.LatMalleolus] = metrics.Lmalleolus;
				insole [RefPoint.MedMalleolus] = metrics.Mmalleolus;
				workset.IsAFO = metrics.IsAFO;
				}
			}

		public static bool IsFeaturePresent ( OurFeatures feat )
			{
			CryptoLicense license = Instance.License;
			// A license without features counts as zero, so every feature test fails.
			return Utility.Extensions.Has<OurFeatures> ( (OurFeatures)( license.HasFeatures ? (int)license.Features : 0 ), feat );
			}

		/// <summary>
		/// The optional first entry joins the distinct formatted extensions of all types under one
		/// label, followed by one entry per type. A separator goes between them only when both
		/// parts are non-empty. An empty list without the first entry gives "".
		/// </summary>
		public static string GetFileFormatFilter ( IList<FileType> types, bool includeAllAsFirstEntry )
			{
			string filter = "";

			if ( includeAllAsFirstEntry )
				{
				filter = filter + SharedResources.FileType_Mesh_Supported + StringTables.StringLookup.FWl1mr5TH8 ( 3560 );
				filter += string.Join ( StringTables.StringLookup.FWl1mr5TH8 ( 4698 ),
					types.SelectMany ( DelegateCache.Instance2.GetFileExtensions ).Distinct ().Select ( DelegateCache.Instance2.FormatExtension ) );
				}

			string entries = string.Join ( StringTables.StringLookup.FWl1mr5TH8 ( 3560 ), types.Select ( DelegateCache.Instance2.DescribeFileType ) );

			if ( filter != "" && entries != "" )
				filter += StringTables.StringLookup.FWl1mr5TH8 ( 3560 );

			filter += entries;
			return filter;
			}

		private MyDim GetPrimaryDimension ()
			{
			return primaryDimension;
			}

		/// <summary>
		/// Swaps the field first, then removes the old dimension from the viewport if it is there
		/// and adds the new one; null only clears. The secondary setter follows the same steps for
		/// heightDimension.
		/// </summary>
		private void SetPrimaryDimension ( MyDim value )
			{
			var temp = primaryDimension;
			primaryDimension = value;
			if ( temp != null && Viewport.Entities.Contains ( temp ) )
				Viewport.Entities.Remove ( temp );
			if ( value != null )
				Viewport.Entities.Add ( value );
			}

		private MyDim GetSecondaryDimension ()
			{
			return heightDimension;
			}

		private void SetSecondaryDimension ( MyDim value )
			{
			var temp = heightDimension;
			heightDimension = value;
			if ( temp != null && Viewport.Entities.Contains ( temp ) )
				Viewport.Entities.Remove ( temp );
			if ( value != null )
				Viewport.Entities.Add ( value );
			}

		private void OnViewportMouseDown ( object sender, MouseEventArgs e )
			{
			MouseButtons btn = e.Button;
			Keys mod = ModifierKeys;

			// A plain middle press switches a perspective camera to orthographic only while the
			// perspective check box is indeterminate.
			if ( btn == MouseButtons.Middle && mod == Keys.None )
				{
				if ( perspectiveCheckBox.CheckState == CheckState.Indeterminate &&
					Viewport.Camera.ProjectionMode == projectionType.Perspective )
					{
					Viewport.Camera.ProjectionMode = projectionType.Orthographic;
					Viewport.AdjustNearAndFarPlanes();
					Viewport.Refresh();
					}
				}

			// Addon1 hands the press to the special form and returns, so texture dragging is not
			// tried.
			if ( TopVerb == Verb.Addon1 )
				{
				specialForm?.vp_MouseDown ( sender, e );
				
				return;
				}

			if ( btn == MouseButtons.Left && mod == Keys.None )
				{
				switch ( TopVerb )
					{
					default: break;

					case Verb.Rotate_Mirror:
						Do_SelectPointsOnFoot ( e.Location );
						break;

					case Verb.Text:
						Do_PlaceText ( insole.Mesh, e.Location );
						break;

					case Verb.Paint:
						MakeRootCurrent ();

						int count = 0;
						var item =
							Viewport.GetItemUnderMouseCursor ( e.Location, true );
						// Makes each block reference under the cursor current in turn, descending
						// into nested blocks until the hit is no longer a block reference.
						while ( item?.Item is BlockReference block_ref )
							{
							count++;
							Viewport.Entities.SetCurrent ( block_ref, false );
							Viewport.Entities.Regen ();
							item = Viewport.GetItemUnderMouseCursor ( e.Location, true );
							}

						// Holds the hit point only when a mesh is under the cursor; otherwise it
						// is null. Root is then made current again and both dimensions are
						// cleared.
						clickedPoint = null;
						if ( item?.Item is Mesh mesh2 )
							if ( PointOnEntity ( mesh2, e.Location, out Point3D hp ) )
								clickedPoint = hp;
						MakeRootCurrent ();

						SetPrimaryDimension ( null );
						SetSecondaryDimension ( null );

						Viewport.Entities.Regen ();
						Viewport.Refresh ();
						break;
					}
				}
			// Reached for every press except under Addon1.
			TryStartDragTexture ( e );
			}
		}
	}
