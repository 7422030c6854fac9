/*
 * Adds to the main form the keyboard shortcuts, the texture projection and mapping for the insole
 * and foot pieces, the filling of export metadata, and the lookup of upload credentials. At
 * startup, public methods marked with KeyBind are collected by reflection into a key-to-action
 * table, which the KeyDown handler consults. Texture edits go through TweakTextureMapping and are
 * cached per image file name in MaterialTextureDatas; PopulateAuxData later writes that cache out
 * with the active texture. PreExport and PostExport form a pair that opens and later closes the
 * current block reference on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QuaviRio.Data;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;

using BackfaceColorMethod = devDept.Graphics.backfaceColorMethodType;
using Image = System.Drawing.Image;
using Material = devDept.Graphics.Material;
using Point3D = devDept.Geometry.Point3D;
using Vector3D = devDept.Geometry.Vector3D;
using ViewType = devDept.Eyeshot.viewType;

using LogicNP.CryptoLicensing;

namespace QuaviRio {
	#region MainForm
	public partial class MainForm: Form {

		#region Directory Helpers
		/// <summary>
		/// A null path is ignored and a missing directory is a no-op; otherwise the directory is
		/// deleted recursively with all its contents.
		/// </summary>
		public static void DeleteDir(string path) {
			if (path == null) return;
			if (Directory.Exists(path))
				Directory.Delete(path, true);
		}
		/// <summary>
		/// Deletes first and then recreates, so the caller always gets an empty directory; a null
		/// path does nothing, and the returned info reporting a missing directory raises
		/// InvalidOperationException.
		/// </summary>
		public static void CreateAndEmptyDir(string path) {
			if (path == null) return;
			DeleteDir(path);
			if (!Directory.CreateDirectory(path).Exists)
				throw new InvalidOperationException("Failed to create directory.");
		}
		#endregion Directory Helpers

		#region Key Delegate Setup
		/// <summary>
		/// GetMethods with no flags returns public methods only, so only public methods marked with
		/// KeyBind are bound. Static methods become unbound delegates and instance methods are
		/// bound to this form. A marked method that is not a parameterless void throws in
		/// CreateDelegate, and two methods with the same KeyData make Dictionary.Add throw.
		/// </summary>
		[OnInit]
		void BindKeyActions() {
			var dict = new Dictionary<Keys, Action>();
			foreach (var method in GetType().GetMethods()) {
				var attribute = method.GetCustomAttribute<KeyBindAttribute>();
				if (attribute != null) {
					var del = (Action)(method.IsStatic ? method.CreateDelegate(typeof(Action)) : method.CreateDelegate(typeof(Action), this));
					dict.Add(attribute.KeyData, del);
				}
			}
			// keyActions is replaced only after every method has been bound, so a failure above
			// leaves the previous table in place.
			keyActions = dict;
		}
		void MainForm_KeyDown(object sender, KeyEventArgs eventArgs)
		{
			// While the Special verb is active, the special form sees the key first; if it sets
			// Handled, no bound action runs.
			if (TopVerb == Verb.Special)
			{
				specialForm?.vp_KeyDown(sender, eventArgs);
				if (eventArgs.Handled)
					return;
			}
			// KeyData includes the modifier flags, so Ctrl+N and Ctrl+Alt+N find different
			// entries; unbound keys are ignored.
			if (keyActions.TryGetValue(eventArgs.KeyData, out var action)) action();
		}
		#endregion Key Delegate Setup

		[KeyBind(Keys.Escape)]
		public void CancelCurrentOperation()
		{
			// The special form is stopped before NoVerb so that both are cleared on Escape.
			if (specialForm != null) StopSpecial(false);
			NoVerb();
		}
		[KeyBind(Keys.Delete)]
		public void DeleteSelectedTriangles() {
			// Works only in triangle pick mode, and only when the foot mesh is a MyMesh with at
			// least one selected triangle; otherwise the pick mode stays on.
			if (!footTrianglePickMode) return;
			if (foot.Mesh is MyMesh foottarget && foottarget.SelectedTriangles.Count > 0) {
				// The viewport action mode is reset before the foot mesh is swapped for the copy
				// without the selected triangles.
				Viewport.ActionMode = devDept.Eyeshot.actionType.None;
				var newfootmesh = Topology.Utility.DeleteTriangles(foot.Mesh, foottarget.SelectedTriangles);
				foot.Mesh = newfootmesh;
				footMeshCheckBox.Checked = false;
				NoVerb();
				UpdateViewport();
				footTrianglePickMode = false;
			}
		}
		[KeyBind(Keys.M)]
		public void Toggle_TapeMeasure() {
			// Measuring starts from no verb or from Special and stops when already measuring;
			// under any other verb the key does nothing.
			if (TopVerb == Verb.None || TopVerb == Verb.Special) InitVerb(Verb.Measure, () => { });
			else if (TopVerb == Verb.Measure) DeInitVerb();
		}
		[KeyBind(Keys.S)]
		public void Start_SmoothingTool() {
			// Follows the button's Enabled state, so the key is only available when the button is.
			if (button_smooth.Enabled)
				button_smooth.PerformClick();
		}
		[KeyBind(Keys.P)]
		public void Cycle_PerspectiveMode() {
			// Steps through the three CheckState values and wraps: Indeterminate (2) + 1 = 3, and
			// 3 % 3 = 0 gives Unchecked.
			perspectiveCheckBox.CheckState = (CheckState)(((int)perspectiveCheckBox.CheckState + 1) % 3);
		}
		[KeyBind(Keys.O)]
		public void Toggle_Origin_Visible() {
			var originSymbol = Viewport.OriginSymbol;
			originSymbol.Visible = !originSymbol.Visible;
			Viewport.Refresh();
		}
		[KeyBind(Keys.C)]
		public void Toggle_CoordinateAxes_Visible() {
			var coordinateAxes = Viewport.CoordinateSystemIcon;
			coordinateAxes.Visible = !coordinateAxes.Visible;
			UpdateViewport();
		}
		[KeyBind(Keys.D | Keys.Control)]
		public void Toggle_DebugLayer_Visible() {
			var layer = TempLayer.GetLayer();
			layer.Visible = !layer.Visible;
			UpdateViewport();
		}
		[KeyBind(Keys.F | Keys.Control)]
		public void Toggle_FootMesh_Visible() {
			// Does nothing unless both the insole and the foot have a mesh.
			if (insole.Mesh != null && foot.Mesh != null) {
				foot.Visible = !foot.Visible;
				Viewport.Entities.Regen();
				Viewport.Refresh();
			}
		}
		[KeyBind(Keys.W | Keys.Control)]
		public void Toggle_Wireframe_Visible() {
			var rendered = Viewport.Rendered;
			rendered.ShowInternalWires = !rendered.ShowInternalWires;
			Viewport.Refresh();
		}
		[KeyBind(Keys.B | Keys.Control)]
		public void Toggle_BackfaceColoring() {
			var backFace = Viewport.Backface;
			var cull = BackfaceColorMethod.Cull;
			var singleColor = BackfaceColorMethod.SingleColor;
			// Switches between Cull and SingleColor; any other current method is switched to Cull.
			backFace.ColorMethod = backFace.ColorMethod == cull ? singleColor : cull;
			Viewport.Refresh();
		}
		[KeyBind(Keys.N | Keys.Control)]
		public void FixFootNormals_A() => RecomputeFootNormals(false, true);

		/// <summary>
		/// Differs from FixFootNormals_A only in passing true as the first argument.
		/// </summary>
		[KeyBind(Keys.N | Keys.Control | Keys.Alt)]
		public void FixFootNormals_B() => RecomputeFootNormals(true, true);

		#region Image Projection and Mapping
		/// <summary>
		/// Renders the foot, seen from the right side with the insole hidden, into a bitmap and
		/// maps that bitmap flat onto the insole. The visibility, background, edge and camera
		/// values are captured first and restored near the end.
		/// </summary>
		public void Projection_InitTexture() {
			var viewState = (insole.Visible, foot.Visible, Viewport.Background.cc(), Viewport.Rendered.ShowEdges, Viewport.Camera.cc());
			insole.Visible = false;
			foot.Visible = true;
			Viewport.Entities.Regen();

			Point3D min = insole.BoxMin, max = insole.BoxMax;
			System.Drawing.RectangleF rec = new System.Drawing.RectangleF();
			int maxSize = 1024;
			Size pictureSize;
			Bitmap image;
			Transformation transform;
			TextureMappingData tmd;
			Point3D siz = insole.BoxSize;
			// The insole box is padded by a tenth of its height, scaled per axis. For example, Z =
			// 100 gives vSize = 10, so the box grows by 2.5 in X and by 5 in Z on each side.
			double vSize = siz.Z / 10;
			Vector3D v = new Vector3D(0.25, 0, 0.5) * vSize;

			min -= v; max += v;
			// When the box is long compared with its height, the Z range grows by rad, split
			// evenly above and below. For example, X = 300 and Z = 100 give rad = 500, so 250 is
			// added on each side.
			double rad = 2 * siz.X - siz.Z;
			if (rad > 0) {
				max.Z += rad / 2;
				min.Z -= rad / 2;
			}
			Viewport.Rendered.ShowEdges = false;
			Viewport.Camera.ProjectionMode = projectionType.Perspective;
			// Scene extents are overridden only while the view is fitted to this padded box, and
			// then set back to their earlier setting.
			bool ors = Viewport.BoundingBox.OverrideSceneExtents;
			Viewport.BoundingBox.OverrideSceneExtents = true;
			Viewport.BoundingBox.Min = min;
			Viewport.BoundingBox.Max = max;
			Viewport.Entities.UpdateBoundingBox();
			Viewport.AdjustNearAndFarPlanes();
			Viewport.SetView(ViewType.Right, true, false);
			Viewport.BoundingBox.OverrideSceneExtents = ors;

			Viewport.Background.StyleMode = backgroundStyleType.Solid;
			Viewport.Background.TopColor = Utils.ColorGamma(Color.Violet, 0.5);
			// The capture rectangle spans the viewport height minus both fit margins, is half as
			// wide, and is centered horizontally; it is rendered at 512×1024, the same 1:2 shape.
			rec.Height = Viewport.Height - 2 * Viewport.Zoom.FitMargin;
			rec.Width = rec.Height / 2;
			rec.X = (Viewport.Width - rec.Width) / 2;
			rec.Y = Viewport.Zoom.FitMargin;
			pictureSize = new Size(maxSize / 2, maxSize);
			image = Viewport.RenderToBitmap(rec, pictureSize, true, true);
			// The mapping uses a -90° rotation about X, with the padded box corners moved into
			// that rotated frame.
			transform = new devDept.Geometry.Rotation(-Math.PI / 2, Vector3D.AxisX);
			tmd = new TextureMappingData(textureMappingType.Flat, 0.5, 1, transform * min, transform * max, transform);
			Projection_InitMaterial(image);
			insole.MaterialName = insole.Mesh.MaterialName = "fitted_insole_material";
			insole.TextureImage = image;
			insole.ImageFileName = "temp.jpg";
			insole.TextureMappingData = tmd;
			// The applied transform is reset to identity before UpdateMapping, and the result is
			// cached under "temp.jpg".
			insole.AppliedTransform = new Identity();
			insole.UpdateMapping();
			StoreMaterialTextureData(insole);
			RestoreViewSettings(ref viewState);

			Viewport.Entities.Regen();
			Viewport.AdjustNearAndFarPlanes();
		}
		public void Projection_InitMaterial(Image image) {
			var mat = Viewport.DefaultMaterial.cc();
			mat.Diffuse = Color.White;
			mat.TextureImage = image;
			mat.TextureImageOverExposure = false;
			// Replace hands back any earlier material with this name, which is disposed; the null
			// check covers the case where there was none.
			Viewport.Materials.Replace("fitted_insole_material", mat)?.Dispose();
		}
		/// <summary>
		/// Entries are keyed by image file name: a null name stores nothing, and an existing name
		/// is overwritten. Mapping and transform go through cc(), while the image object is kept as
		/// is.
		/// </summary>
		public void StoreMaterialTextureData(WorkPiece piece) {
			var name = piece.ImageFileName;
			if (name != null)
				MaterialTextureDatas[name] = new MaterialTextureData() {
					Mapping = piece.TextureMappingData.cc(),
					Transform = piece.AppliedTransform.cc(),
					Image = piece.TextureImage
				};
		}
		public void RetriveMaterialTextureData(WorkPiece piece, string imageFileName, bool silent = false) {
			// When no entry exists, the piece is left unchanged and an open settings form is reset
			// to its defaults.
			if (MaterialTextureDatas.TryGetValue(imageFileName, out var data))
				ApplyMaterialTextureData(piece, imageFileName, data, silent);
			else if (imageSettingsForm != null) imageSettingsForm.SetDefaultFormSetting();
		}
		public void ApplyMaterialTextureData(WorkPiece piece, string imageFileName, MaterialTextureData data, bool silent = false) {
			piece.ImageFileName = imageFileName;
			piece.TextureImage = data.Image;
			piece.TextureMappingData = data.Mapping.cc();
			piece.AppliedTransform = data.Transform.cc();
			// When silent is true, the settings form is not refreshed.
			if (imageSettingsForm != null && !silent) imageSettingsForm.UpdateFormSetting(piece);
		}

		public void ChangeTexture(string fileName, Image texture, Vector3D imageForward, double dpi, bool flipped, WorkPiece piece) {
			var material = new Material(texture);
			string name;
			// Any piece other than the insole is treated as the foot, and its aux material and
			// material name are set accordingly.
			if (piece == insole) {
				workset.InsoleAuxMaterial = material;
				name = "fitted_insole_material";
			} else {
				workset.FootAuxMaterial = material;
				name = "fitted_foot_material";
			}
			piece.MaterialName = piece.Mesh.MaterialName = name;
			piece.ImageFileName = fileName;
			piece.TextureImage = texture;
			TweakTextureMapping(imageForward, dpi, flipped, piece);
		}
		public void TweakTextureMapping(Vector3D imageForward, double dpi, bool flipped, WorkPiece piece) {
			// Builds a rotation whose columns are mid, front and imageForward, with front being
			// -Z, or +Z when flipped. For example, front (0,0,-1) and imageForward (1,0,0) give
			// mid = (0,-1,0).
			var front = new Vector3D(0, 0, flipped ? 1 : -1);
			var mid = Vector3D.Cross(front, imageForward);
			var matrix = new double[4, 4];
			for (int i = 0; i < 3; i++) {
				matrix[i, 0] = mid[i];
				matrix[i, 1] = front[i];
				matrix[i, 2] = imageForward[i];
			}
			matrix[3, 3] = 1;
			var imageRot = new Transformation(matrix);
			// A null applied transform counts as identity; only its principal rotation is combined
			// with the image rotation.
			var transform = piece.AppliedTransform ?? new Identity();
			var rot = transform.GetPrincipalRotation();
			var NewRot = imageRot * rot;
			var texture = piece.TextureImage;
			// The longer image side gets scale 1; a 2000×1000 image gives 1 and 0.5. At 254 dpi
			// one pixel is 0.1 mm, so Max is (100,50) and Min is (-100,-50), centered on the
			// origin.
			double w = texture.Width, h = texture.Height, max = Math.Max(w, h);
			double widthScale = w / max, heightScale = h / max;
			double mmPerPixel = 25.4 / dpi;
			var Max = new Vector3D(w, h) * (mmPerPixel / 2);
			var Min = -1 * Max;
			piece.TextureMappingData = new TextureMappingData(textureMappingType.Flat, widthScale, heightScale, Min, Max, NewRot);
			piece.Mesh.ApplyFlatTextureMapping(piece.TextureMappingData, transform);
			StoreMaterialTextureData(piece);
			Viewport.Entities.Regen();
			Viewport.Refresh();
		}
		/// <summary>
		/// Takes the applied transform out of the mapping transformation, then snaps the mapped Z
		/// axis to a principal axis and returns it as the forward direction. flipped is true when
		/// the mapped Y axis points toward +Z. A piece without mapping data throws
		/// ArgumentNullException.
		/// </summary>
		public Vector3D GetImageForward(WorkPiece piece, out bool flipped) {
			var data = piece.TextureMappingData;
			if (data != null) {
				var result = data.Transformation ?? new Identity();
				var antiApplied = piece.AppliedTransform.Inverted();
				var transret = result * antiApplied;
				var upvec = (transret * Vector3D.AxisY).PrincipalAxis();
				flipped = upvec.Z > 0;
				return (transret * Vector3D.AxisZ).PrincipalAxis();
			}
			throw new ArgumentNullException();
		}
		public double GetImageDPI(Image image, TextureMappingData tmd) {
			double rpixels = image.Width;
			// The mapped X span divided by the image width gives mm per pixel. For example, 200 mm
			// over 2000 px is 0.1 mm, or 254 dpi, which is then multiplied by the transformation's
			// X scale, or by 1 when there is no transformation.
			double mmPerPixel = (tmd.Max - tmd.Min).X / rpixels;
			double dpi = 25.4 / mmPerPixel;
			double scale = tmd.Transformation?.ScaleFactorX ?? 1;
			return dpi * scale;
		}
		#endregion

		#region Publisher Specific Stuff
		#region InsoleAuxData Handling

		public static void PopulateAuxData(MainForm mf, InsoleAuxData aux) {
			aux.LicenseID = $"{mf.License.ID}";
			// The file kind follows the active piece, and the Back point becomes AfoBack for AFO
			// work sets.
			aux.FileKind = mf.ActivePiece == mf.insole ? FileKind.InsoleV1 : FileKind.FootV1;
			aux.Metrics = new AuxMetrics {
				LengthUnit = LUnit.Meter,
				IsAFO = mf.workset.IsAFO,
				IsRight = mf.workset.IsRight,
				IsDesignfromPhoto = mf.workset.IsDesignFromPhoto,
				HeelBack = Point3D.Origin, // deprecated
				Mtp1 = mf.foot[RefPoint.Mtp1],
				Mtp5 = mf.foot[RefPoint.Mtp5],
				HeelCenter = mf.foot[RefPoint.Heel],
				Arch = mf.foot[RefPoint.Arch],
				Calf = mf.foot[RefPoint.Calf],
				Back = mf.foot[mf.workset.IsAFO ? RefPoint.AfoBack : RefPoint.Back],
				Front = mf.foot[RefPoint.FrontAnkle],
				Lmalleolus = mf.foot[RefPoint.LatMalleolus],
				Mmalleolus = mf.foot[RefPoint.MedMalleolus],
			};
			// The foot mesh is embedded only when the insole is the active piece.
			if (mf.ActivePieceIsInsole && mf.foot.Mesh != null)
				aux.FootMesh = new CompressedMesh(mf.foot.Mesh, false, true);
			// The current insole texture is written as active. Every other cached texture is
			// written as inactive, skipping the entry with the current file name. TextureInfos
			// stays unset when the insole has no texture.
			if (mf.insole.TextureImage != null && mf.insole.TextureMappingData != null) {
				aux.TextureInfo = new TextureInfo {
					ImageFile = mf.insole.ImageFileName,
					TextureMappingData = mf.insole.TextureMappingData,
					TextureTransformation = mf.insole.AppliedTransform,
					Image = mf.insole.TextureImage,
					IsActive = true
				};
				aux.TextureInfos = new List<TextureInfo>();
				foreach (var (file, data) in mf.MaterialTextureDatas) {
					var name = file;
					if (name == mf.insole.ImageFileName) continue;
					var info = new TextureInfo {
						ImageFile = name,
						TextureMappingData = data.Mapping,
						TextureTransformation = data.Transform,
						Image = data.Image,
						IsActive = false,
					};
					aux.TextureInfos.Add(info);
				}
			}
			if (mf.foot.TextureImage != null && mf.foot.TextureMappingData != null) {
				string name;
				// As a side effect the foot's ImageFileName is set to "foot_material"; for
				// OBJ-loaded feet only the exported name differs.
				mf.foot.ImageFileName = name = "foot_material";
				if (mf.foot.LoadFileType == FileTypes.OBJ) name = "fotrekonstruktion.obj_0.jpg";
				aux.FootTextureInfo = new TextureInfo {
					ImageFile = name,
					TextureMappingData = mf.foot.TextureMappingData,
					TextureTransformation = mf.foot.AppliedTransform,
					Image = mf.foot.TextureImage,
					IsActive = true
				};
			}
			var am = mf.ActivePiece.ModifierStack;
			// Modifier data is written only when the active piece has a modifier stack, and the
			// basic insole vertices only when Pfd is set; that mesh carries no indices.
			if (am != null) {
				aux.UnmodifiedInsole = am.UnmodifiedMesh;
				aux.Modifiers = am.Modifiers.Select(m => m.GetInfo()).ToArray();
				if (mf.Pfd != null) {
					aux.BasicInsole = new CompressedMesh {
						Vertices = CompressedMesh.Encode3D(mf.Pfd.Reference_Basic).Zip(),
						VertexIndices = null,
					};
					aux.PerfectFitVersion = mf.workset.PerfectFitVersion;
					aux.FullContactSettings = mf.FullContactSettings;
				}
			}
		}
		#endregion InsoleAuxData Handling

		#region Pre & Post Export
		public void PreExport() {
			#region Impl
			// Called from another thread, the method re-runs itself synchronously on the UI thread
			// through Invoke.
			if (InvokeRequired) {
				Invoke(new MethodInvoker(PreExport));
				return;
			}
			// The insole is made current when it has more than 10 vertices, otherwise the foot;
			// PostExport closes the opened block reference and returns to the root.
			if (workset.Insole.Mesh.Vertices.Length > 10) MakeInsoleCurrent();
			else MakeFootCurrent();
			Viewport.Entities.OpenCurrentBlockReference();
			Viewport.Entities.Regen();
			#endregion Impl
		}
		public void PostExport() {
			#region Impl
			if (InvokeRequired) {
				Invoke(new MethodInvoker(PostExport));
				return;
			}
			Viewport.Entities.CloseCurrentBlockReference();
			MakeRootCurrent();
			Viewport.Entities.Regen();
			#endregion Impl
		}
		#endregion Pre & Post Export

		#region Uploading
		public bool GetDropBoxToken(out string token) { // returns false if the user doesn't want to proceed
			#region Impl
			token = "";
			var publisherToken = PublisherSpecific.DropBoxAccessToken ?? "";
			var lastToken = Properties.Settings.Default.lastUsedDropBoxToken ?? "";
			void Succeeded(string value) {
				Properties.Settings.Default.lastUsedDropBoxToken = value;
				Properties.Settings.Default.Save();
			}
			// The vendor token is tried first, and only with a valid license; when it is not empty
			// it is saved as the last used token.
			if (License.Status == LicenseStatus.Valid) token = Service_GetVendorDropBoxToken();
			if (token != "") {
				Succeeded(token);
				return true;
			}
			// Next comes the last saved token, used without asking. The publisher token is used
			// last, and only if the user answers Yes; in every other case the method returns false
			// with an empty token.
			if (lastToken != "") {
				token = lastToken;
				return true;
			} else if (publisherToken != "") {
				if (MessageBox.Show(string.Format(SharedResources.FormattedMessage_FailedToAcquireVendorSpecificDropBoxToken, PublisherSpecific.PublisherName), SharedResources.Caption_Uploading, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) {
					token = publisherToken;
					return true;
				} else return false;
			} else return false;
			#endregion Impl
		}
		public bool GetClinicID(out string clinicID) {
			#region Impl
			clinicID = Properties.Settings.Default.ClinicID ?? "";
			var length = 2;
			var invalids = SharedKeyStrings.InvalidClinicIdChars;
			// A stored ID is accepted when it has at least 2 characters and none of the invalid
			// ones. Otherwise the user is prompted under the same rules: OK saves and returns the
			// value, and any other result returns false with an empty ID.
			if (clinicID.Length < length || clinicID.Any(c => invalids.Contains(c))) {
				var mb = new InputBoxForm(SharedResources.Caption_Uploading, SharedResources.Message_PleaseEnterClinicID) {
					InvalidChars = invalids,
					MinimumTextLength = length
				};
				var result = mb.ShowDialog(this);
				if (result == DialogResult.OK) {
					clinicID = mb.Value;
					Properties.Settings.Default.ClinicID = clinicID;
					Properties.Settings.Default.Save();
					return true;
				} else {
					clinicID = "";
					return false;
				}
			} else return true;
			#endregion Impl
		}
		#endregion Uploading

		#endregion Publisher Specific Stuff
	}
	#endregion MainForm
}
