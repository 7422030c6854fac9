using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Triangulation;
using devDept.Geometry;
using devDept.Graphics;
using QuaviRio.Data;
using QuaviRio.Forms;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using LogicNP.CryptoLicensing;
using ZipEntry = Ionic.Zip.ZipEntry;

namespace QuaviRio
{
	/// <summary>
	/// The parts of MainForm that the other partial files use and none of them declares: the
	/// controls the designer creates, state fields, the small state holders of the extracted
	/// methods, and the helpers the open/import handlers call.
	/// </summary>
	public partial class MainForm : Form
	{
		#region Controls and fields declared nowhere else
		private Button button_moveback;
		private Label label_coordinatesXYZ;
		private CheckBox checkBoxAr_axis_z;

		// The designer creates the save button under its designer name; ShowExportMenu opens the
		// export menu at exportButton, so both names hold the same button.
		private Button button_save { get => exportButton; set => exportButton = value; }

		// The insole texture box is the designer's checkBoxAr_axis_z (wired to OnInsoleTextureChanged).
		private CheckBox MeasurementItemCheckBox => checkBoxAr_axis_z;

		// The fourth move button ("button_moveback") under the names the enable lists use.
		private Button backViewButton => button_moveback;
		private Button isoViewButton => button_moveback;

		// Controls of the enable lists that this window's designer does not create; they are
		// kept off the form so enabling them has no visible effect.
		private readonly Button panButton = new Button();
		private readonly ToolStripMenuItem newProjectToolStripMenu = new ToolStripMenuItem();

		// The file tools strip of the import code is the panel with the open and save buttons.
		private Control toolStrip_eastFileTools => bottomFlowPanel;

		// The import target of the surface import: the foot when the foot is the active piece.
		private RadioButton toolStripRadioButton_Foot => new RadioButton { Checked = ActivePieceIsFoot };

		private WorkPiece activePiece;
		// One degree in radians: the tilt step of the tilt buttons (set in the constructor).
		private double deltaAnglePhi;
		// Set while the foot mesh is in triangle-pick mode; the Delete key deletes only then.
		private bool footTrianglePickMode;
		private PatchStatus _patchStatus;

		private const string AS_IMAGE_MATERIAL_NAME = "image";

		private static string UploadMenuItem_Text => "Upload to Dropbox";

		public MyViewportLayout vp => Viewport;

		public CryptoLicense Lic => License;
		#endregion

		#region Helpers of the open, import and export code
		/// <summary>
		/// A plain material of one colour: its ambient, specular and diffuse parts are the colour
		/// scaled by the given factors (the stand-in renderer has no shininess to set).
		/// </summary>
		private static Material Simple_Material(System.Drawing.Color color, double ambient, double specular, double diffuse, int shininess)
		{
			System.Drawing.Color Scaled(double k) => System.Drawing.Color.FromArgb(color.A,
				Math.Min(255, (int)(color.R * k)), Math.Min(255, (int)(color.G * k)), Math.Min(255, (int)(color.B * k)));
			return new Material { Diffuse = Scaled(diffuse), Ambient = Scaled(ambient), Specular = Scaled(specular) };
		}

		private static bool CompareFileNames(string a, string b, bool caseSensitive)
		{
			return string.Equals(a, b, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The path of name in folder; when that file exists, " (2)", " (3)"... is added before
		/// the extension until the name is free.
		/// </summary>
		public static string GetUniqueFileName(string folder, string name)
		{
			var path = Path.Combine(folder ?? "", name);
			var stem = Path.GetFileNameWithoutExtension(name);
			var ext = Path.GetExtension(name);
			for (int i = 2; File.Exists(path); i++)
				path = Path.Combine(folder ?? "", $"{stem} ({i}){ext}");
			return path;
		}

		private void SetFootEnabled()
		{
			if (foot?.Mesh == null)
				return;
			SetActivePiece(foot);
			EnableDisableControls(HideMsg.openedFoot);
		}

		private void SetInsoleEnabled()
		{
			if (insole?.Mesh == null)
				return;
			SetActivePiece(insole);
			EnableDisableControls(HideMsg.openedInsole);
		}

		private void ClearEventActions()
		{
			NoVerb();
		}

		private void ClearLargeHighlights()
		{
			Viewport.Layers.Empty(TempLayer.GetIndex());
		}

		// The depth and view controls of this window are the view panel's buttons and grids.
		private void EnableClipDepthTrackBars()
		{
			layoutTable.Enabled = true;
		}

		// The "zoom fit" job: fit the view to the shown pieces.
		private void UpdateWorkPiece()
		{
			UpdateViewport(null, true);
		}

		private void RefreshViewport()
		{
			Viewport.Refresh();
		}

		/// <summary>
		/// Opens an order note (.rtf) and shows it in the RTF window.
		/// </summary>
		private void openRTF(bool alwaysShow = false)
		{
			using (var rf = new rfDialog(rfDialog.fileType.RTF))
			{
				rf.formSetupForOpen("RTF");
				if (rf.ShowDialog() == DialogResult.OK)
					InitRtfLoader(rf.FileName, alwaysShow);
			}
		}

		/// <summary>
		/// Saves the foot to the file it was loaded from (or one the user picks).
		/// </summary>
		private Task Save()
		{
			foot.SaveToFile();
			return Task.CompletedTask;
		}

		/// <summary>
		/// Runs the full-contact shrinkwrap; FullContact polls the status until it is done.
		/// </summary>
		private async void RecalcIndirect(FullContactSettings opt)
		{
			FullContactSettings = opt;
			_patchStatus = PatchStatus.Subdividing;
			try
			{
				await FullContactShrinkwrap();
			}
			finally
			{
				_patchStatus = PatchStatus.None;
			}
		}

		/// <summary>
		/// The foot is drawn see-through while the insole is there to be fitted, opaque otherwise.
		/// </summary>
		public void UpdateMeshTransparency()
		{
			if (foot?.Mesh == null)
				return;
			int alpha = insole?.Mesh != null ? 127 : 255;
			foot.Mesh.Color = System.Drawing.Color.FromArgb(alpha, foot.Mesh.Color);
			Viewport.Entities.Regen();
			Viewport.Invalidate();
		}

		public Task<string> ServiceRequestAsync(string methodName, Dictionary<string, string> args, CancellationToken ct)
		{
			return Task.Run(() => ServiceRequest(methodName, args.Select(a => (a.Key, a.Value)).ToArray()), ct);
		}

		private void BeginTextureDrag(DragTextureModes mode, MouseEventArgs e)
		{
			var context = new DragContext { MouseArgs = e };
			BeginTextureDrag(mode, ref context);
		}

		private void RestoreViewSettings(ref (bool, bool, BackgroundSettings, bool, Camera) viewState)
		{
			var state = new CameraState { ViewState = viewState };
			RestoreViewSettings(ref state);
		}
		#endregion

		#region State holders of the extracted methods
		private enum PatchStatus
		{
			None,
			Subdividing,
			TryingPatch,
			Cleaning
		}

		private struct DragContext
		{
			public MouseEventArgs MouseArgs;
		}

		private struct CameraState
		{
			public (bool insole_Visible, bool foot_Visible, BackgroundSettings Background, bool ShowEdges, Camera Camera) ViewState;
		}

		private struct ArchCurveState
		{
			public double StartParameter;
			public double EndParameter;
			public Curve Curve;
		}

		private struct DimensionContext
		{
			public MainForm Form;
			public Point3D StartPoint;
			public Point3D EndPoint;
			public double Height;
			public double Offset;
			public List<Entity> Entities;
		}

		/// <summary>
		/// The X extremes of a cross-section: A is the box minimum, B the box maximum.
		/// </summary>
		private sealed class BoundsHolder
		{
			public Point3D ReferencePointA;
			public Point3D ReferencePointB;

			internal bool MatchesReferencePointA(Point3D p) => p.X == ReferencePointA.X;

			internal bool MatchesReferencePointB(Point3D p) => p.X == ReferencePointB.X;
		}

		private struct DirectionHolder
		{
			public Vector3D Direction;
		}

		private struct DirectionArrayHolder
		{
			public Vector3D[] Directions;
		}

		private struct NormalResult
		{
			public Vector3D[] Vectors;
		}

		private struct MeshHolder
		{
			public Mesh Mesh;
		}

		private struct FormHolder
		{
		}

		/// <summary>
		/// The entries of an archive that belong to one mesh: the mesh and its side data share
		/// the file name before the extension.
		/// </summary>
		private class ArchiveExtractionState
		{
			public string Prefix;

			internal bool MatchesPrefix(ZipEntry entry)
			{
				return Path.GetFileName(entry.FileName).StartsWith(Prefix, StringComparison.OrdinalIgnoreCase);
			}
		}

		private sealed class ZipExtractionState : ArchiveExtractionState
		{
		}

		/// <summary>
		/// Puts the surface that the ball-pivoting work rebuilt into the target piece.
		/// </summary>
		private sealed class BallPivotingCompletion
		{
			public MainForm Owner2;
			public WorkPiece TargetPiece;
			public Mesh SourceMesh;
			public BallPivoting Triangulator;

			internal void OnWorkCompleted(object sender, WorkCompletedEventArgs e)
			{
				if (e.WorkUnit != Triangulator)
					return;
				Owner2.Viewport.WorkCompleted -= OnWorkCompleted;
				var mesh = Triangulator.Result;
				if (mesh == null)
					return;
				mesh.Color = SourceMesh.Color;
				mesh.ColorMethod = SourceMesh.ColorMethod;
				mesh.MaterialName = SourceMesh.MaterialName;
				TargetPiece.Mesh = mesh;
				Owner2.UpdateViewport();
			}
		}

		/// <summary>
		/// Keeps the pieces of a split mesh that lie below the trimming plane (against its normal).
		/// </summary>
		private sealed class PlaneDistanceFilter
		{
			public Plane Plane;

			internal bool IsBelowPlane(Mesh mesh)
			{
				var n = Plane.AxisZ;
				var o = Plane.Origin;
				return mesh.Vertices.Average(p => (p.X - o.X) * n.X + (p.Y - o.Y) * n.Y + (p.Z - o.Z) * n.Z) < 0;
			}
		}

		/// <summary>
		/// The variant of the tilt buttons' own Twist modifier: a new TiltParams holds it.
		/// </summary>
		private static class MirrorVariant
		{
			public const QuaviRio.Special.Twist.WedgeType Arch = default;
		}

		private sealed partial class DelegateCache
		{
			internal static readonly DelegateCache Instance2 = new DelegateCache();
		}

		private sealed partial class MouseDragHandler
		{
			public MainForm Owner2 { set => Owner = value; }
		}

		public partial class VpLayer
		{
			public VpLayer()
			{
			}

			public VpLayer(string name)
			{
				Name = name;
			}

			public bool Visible { set => isVisible = value; }

			public int Index => GetIndex();

			public Layer Layer => GetLayer();

			public void Empty()
			{
				mainForm.Viewport.Layers.Empty(GetIndex());
			}
		}

		private sealed partial class FootTextureContext
		{
			public string BasePath;

			public string MaterialName { set => OriginalMaterialName = value; }

			public string[] CandidateFiles { set => TextureFileCandidates = value; }

			internal void ApplyTextureInfo(TextureInfo textureInfo)
			{
				var formHolder = new FormHolder();
				ApplyTextureInfo(textureInfo, ref formHolder);
			}

			internal void LoadTextureFromFile(string fileName)
			{
				var formHolder = new FormHolder();
				LoadTextureFromFile(fileName, ref formHolder);
			}

			/// <summary>
			/// Takes the foot texture from the mesh's own material: its image when it has one,
			/// else the material alone.
			/// </summary>
			internal void ApplyFootMaterial(Mesh mesh)
			{
				var formHolder = new FormHolder();
				var meshHolder = new MeshHolder { Mesh = mesh };
				if (FootMaterial.TextureImage != null)
					ApplyExistingFootTexture(ref formHolder, ref meshHolder);
				else
					ApplyMaterialWithoutMapping(ref formHolder, ref meshHolder);
			}
		}

		#endregion
	}
}
