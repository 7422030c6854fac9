/*
 * Gathers MainForm helpers for the 3D viewport: signalling the end of a contour fit, refreshing
 * box-selected mold faces, restoring saved view settings, starting texture drags, clearing picked
 * dots and foot triangles, and building dimension entities. The dimension methods all follow one
 * pattern: they derive a plane and anchor points from their inputs, build MyDim entities, and add
 * them to the DimensionContext's entity list, spacing them by its Offset. Nested types add a
 * key-binding attribute and a viewport layer wrapper that creates its layer on first lookup. They
 * also add a modifier callback that locks the controls while an agent edits a piece, JSON tilt
 * settings, and the setup of a contour-fit work unit.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using QuaviRio.Modification;
using QuaviRio.Special;
using Newtonsoft.Json;

namespace QuaviRio
{
	public partial class MainForm : Form
	{
		public void ContourFit_Completed()
		{
			// Signals the fitting wait by setting fittingCompletion's result to true.
			fittingCompletion.SetResult(true);
		}

		private void Viewport_SelectionChanged(object sender, ViewportLayout.SelectionChangedEventArgs e)
		{
			// Regen runs before the verb check, so entity graphics follow the new selection in
			// every mode, not only in mold editing.
			Viewport.Entities.Regen();
			// The pattern match both checks the mesh type and binds m; any other verb or mesh type
			// stops after the regen.
			if (TopVerb == Verb.MoldEdit && foot.Mesh is MyMesh m)
				Do_SelectFacesByBox(m);
		}

		public void Do_SelectFacesByBox(MyMesh m)
		{
			// The flag is set even when nothing is selected; compiling and redrawing happen only
			// for a non-empty selection.
			m.isSelectionByBox = true;
			if (m.SelectedTriangles.Count > 0)
			{
				m.CompileSelected(Viewport.renderContext);
				Viewport.Invalidate();
				// Update after Invalidate repaints at once instead of waiting for the next paint
				// message.
				Viewport.Update();
			}
		}

		/// <summary>
		/// a is only read: visibility of both pieces, background, edge display and camera are
		/// copied back from its ViewState.
		/// </summary>
		private void RestoreViewSettings(ref CameraState a)
		{
			insole.Visible = a.ViewState.insole_Visible;
			foot.Visible = a.ViewState.foot_Visible;
			Viewport.Background = a.ViewState.Background;
			Viewport.Rendered.ShowEdges = a.ViewState.ShowEdges;
			Viewport.Camera = a.ViewState.Camera;
		}

		private void BeginTextureDrag(DragTextureModes mode, ref DragContext e)
		{
			var p = ActivePiece;
			var tmd = p?.TextureMappingData;
			// A null piece or null mapping data falls back to identity, so the plane is built from
			// AxisZ mapped through the applied transform and the inverse texture transformation.
			var tsform = tmd?.Transformation ?? new Identity();
			var textureMappingPlane = new Plane((p?.AppliedTransform ?? new Identity()) * tsform.Inverted() * Vector3D.AxisZ);
			var exists = tmd != null;
			var haveTextureCoords = p?.Mesh?.TextureCoords != null;
			var haveRpHeel = p?[RefPoint.Heel] != null;

			var isFromPhoto = workset.IsDesignFromPhoto;
			// p is checked for null here like in the lines above, so a null ActivePiece or mesh
			// leaves both flags false.
			var byFormBuilder = p?.Mesh?.MaterialName == StringTables.StringLookup.FWl1mr5TH8(2628);
			var isStockImage = p?.ImageFileName == StringTables.StringLookup.FWl1mr5TH8(9064);

			// A drag starts only when none is active and the piece has a heel reference point,
			// texture coordinates and mapping data.
			if (DragTextureMode == DragTextureModes.None && haveRpHeel && haveTextureCoords && exists)
				if (isFromPhoto || !byFormBuilder && !isStockImage)
					if (Viewport.ScreenToPlane(e.MouseArgs.Location, textureMappingPlane, out var wp))
					{
						DragTextureMode = mode;
						cuttingPlane = textureMappingPlane;
						dragWorldPoint = wp;
						dragStartPoint = e.MouseArgs.Location;
					}
		}

		internal static string Echo(string text)
		{
			return text;
		}

		internal static bool IsSupportedImageFile(string fileName)
		{
			// The extension is lower-cased first, so "a.JPG" matches, while ".jpeg" or a name with
			// no extension does not.
			return new[] { Echo(".png"), Echo(".jpg") }.Contains(Path.GetExtension(fileName).ToLower());
		}

		private static double GetCurveX(double a, ref ArchCurveState b)
		{
			// Out-of-range parameters are clamped to the curve's ends: with a range of 0 to 1, a =
			// 1.3 is evaluated at 1.
			double key = Utils.Clamp(a, b.StartParameter, b.EndParameter);
			return b.Curve.Evaluate(key).X;
		}

		private void ClearDots()
		{
			ClearInfoText();

			dotCount = 0;

			// GetIndex creates the dots layer if it is missing, so clearing works even before any
			// dot was placed.
			Viewport.Layers.Empty(DotsLayer.GetIndex());

			mirrorCheckBox2.Checked = false;
		}

		private void RemoveUnusedTriangles()
		{
			var mesh = foot.Mesh.cc<Mesh>();
			Topology.Utility.RemoveUnused(mesh);

			// The result of RemoveUnused is assigned back to the foot. The picked faces and the
			// pick mode are then reset, ending triangle picking.
			foot.Mesh = mesh;

			footMeshCheckBox.Checked = false;

			pickedFaceIndices.Clear();

			footTrianglePickMode = false;
		}

		private static void OrientNormal(int idx, int oppositeIdx, ref DirectionArrayHolder directions, ref NormalResult normals, ref DirectionHolder reference)
		{
			// Only an empty slot is filled; an existing normal is kept.
			if (normals.Vectors[oppositeIdx] != null)
				return;

			var replVec = directions.Directions[oppositeIdx].cc<Vector3D>();

			// The vector is flipped when it points against the reference: with reference (0,0,1),
			// direction (0,0,-2) gives a dot product of -2 and becomes (0,0,2). It is not
			// normalized.
			if (reference.Direction * replVec < 0)
				replVec.Negate();

			normals.Vectors[oppositeIdx] = replVec;
		}

		private void OnImageSettingsClosed(object sender, FormClosedEventArgs e)
		{
			// Drops the form reference and unchecks the toggle button once the settings window
			// closes.
			imageSettingsForm = null;
			ImageSettingsButton.Checked = false;
		}

		private void AddDimensionPair(Point3D p0, Point3D p3, Vector3D longVec, Vector3D arrowVec, double arrowOff, string textOverride, Point3D refPoint, ref DimensionContext mesaEdit)
		{
			// IndexOfBest is given Math.Abs and a greater-than test, so it picks the axis where
			// arrowVec is largest in magnitude: arrowVec (0.2,-0.9,0) gives 1.
			int minorAxis = arrowVec.ToArray().IndexOfBest<double, double>(Math.Abs, (a, b) => a > b);

			if (refPoint == null)
			{
				var re = p0.ToArray();
				// With a positive arrow, that coordinate becomes StartPoint plus arrowOff,
				// otherwise EndPoint minus arrowOff. For example, a StartPoint Y of 10 and
				// arrowOff 5 give a Y of 15.
				re[minorAxis] = (arrowVec[minorAxis] > 0 ? mesaEdit.StartPoint[minorAxis] + arrowOff : mesaEdit.EndPoint[minorAxis] - arrowOff);
				refPoint = new Point3D(re);
			}

			// Projects p0→p3 onto longVec: p0 (0,0,0), p3 (3,4,0) and longVec (1,0,0) give 3.
			var distance = new Vector3D(p0, p3) * longVec;
			// Decimals shrink as the length grows, clamped to 0..2: a length of 0.5 gives 2, 3
			// gives 1, and 150 gives 0.
			var cPrecision = Utils.Clamp(Utils.ceil(-Math.Log10(distance) + 1), 0, 2);

			// pp2 makes the second dimension as long as the measured one, and pp1 is the midpoint
			// where the main dimension line is placed.
			var pp2 = refPoint + longVec * distance;
			var pp1 = (refPoint + pp2) / 2;

			var dimMainDir = new MyDim(new Plane(refPoint, longVec, arrowVec), p0, p3, pp1, mesaEdit.Offset)
			{
				TextLocation = elementPositionType.Inside
			};
			// With ArrowheadSize 1 and Offset 0.5, lengths below 3 get outside arrows.
			dimMainDir.ArrowsLocation = dimMainDir.Distance >= 2 * dimMainDir.ArrowheadSize + 2 * mesaEdit.Offset	// если размер маленький - стрелочки надо рисовать наружу
					   ? elementPositionType.Inside : elementPositionType.Outside;
			dimMainDir.Precision = cPrecision;			//точность главного размера
			dimMainDir.Billboard = true;
			if (textOverride != null)
				dimMainDir.TextOverride = textOverride;
			mesaEdit.Entities.Add(dimMainDir);

			// The second dimension runs from refPoint to pp2 in the plane spanned by longVec and
			// longVec×arrowVec, reusing the main dimension's arrow placement and precision.
			var dimOrthoDir = new MyDim(new Plane(refPoint, longVec, Vector3D.Cross(longVec, arrowVec)), refPoint, pp2, (pp2 + refPoint) / 2, mesaEdit.Offset)
			{
				TextOverride = ""	//лучше ничего не показывать, иначе и самому не понятно, какой это размер и из какой плоскости проекция сделана
				, ArrowsLocation = dimMainDir.ArrowsLocation
				, Precision = cPrecision							//точность в проекции равна точности в главном направлении
				, ExtLineExt = -mesaEdit.Offset / 2
				, ExtLineOffset = mesaEdit.Offset / 2			//отступ размерной линии от определяющих точек
			};
			mesaEdit.Entities.Add(dimOrthoDir);

		}
		/// <summary>
		/// Draws p0–p3 as a dimension with dot ends and no text or extension lines, in a plane
		/// whose second axis is perpendicular to both the segment and AxisY.
		/// </summary>
		void AddLinearDimension(Point3D p0, Point3D p3, ref DimensionContext mesaEdit)
		{
			var longVec = new Vector3D(p0, p3);
			longVec.Normalize();
			var arrowVec = Vector3D.Cross(longVec, Vector3D.AxisY);
			arrowVec.Normalize();

			var pp2 = (p0 + p3) / 2;
			var dimMainDir = new MyDim(new Plane(p0, longVec, arrowVec), p0, p3, pp2, mesaEdit.Offset)
			{
				TextLocation = elementPositionType.Inside,
				ArrowsLocation = elementPositionType.Inside,
				TextOverride = "",
				ShowExtLine1 = false,
				ShowExtLine2 = false,
				LeftArrowhead = arrowheadType.DotSmall,
				RightArrowhead = arrowheadType.DotSmall,
				Billboard = true
			};
			mesaEdit.Entities.Add(dimMainDir);
		}
		private void MeasureCrossSections(Point3D p1, out Point3D[] ires, ref DimensionContext mesaEdit)
		{
			// The box corners found below are stored here so that its matching predicates can pick
			// section vertices.
			var uWwHqhpude = new BoundsHolder();

			var arrowVec = Vector3D.AxisZ;

			var secPlane = new Plane(p1, arrowVec);
			// Sections the insole with the horizontal plane through p1; every section entity is
			// cast to LinearPath.
			var ees = insole.Mesh.Section(secPlane, 1e-12).Cast<LinearPath>().ToArray();

			// An empty section only shows a warning, and the method then goes on with no vertices.
			if (!ees.Any())
			{
				var message = SharedResources.Message_OneOfTheCrossSectionsWasEmpty;
				MessageBox.Show(this, message, SharedResources.Caption_ShowingMeasurements, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			var res = ees.SelectMany(e => e.Vertices).ToArray();

			ires = res;
			(uWwHqhpude.ReferencePointA, uWwHqhpude.ReferencePointB) = Utils.GetBoundingBox(res);

			// p and q are the two box corners with Y set to mesaEdit.Height.
			var p = uWwHqhpude.ReferencePointA.With(x: null, y: mesaEdit.Height);
			var q = uWwHqhpude.ReferencePointB.With(x: null, y: mesaEdit.Height);
			var p2 = p.cc();
			var q1 = q.cc();

			// A single path is first oriented so that X grows along it. p2 is then its last vertex
			// matching corner A and q1 its first vertex matching corner B. With several paths, the
			// corners with Y set to StartPoint.Y are used.
			if (ees.Length == 1)
			{
					var le = ees.First();

					if (le.Vertices.Last().X < le.Vertices.First().X)
						le.Reverse();

					p2 = le.Vertices.Last(uWwHqhpude.MatchesReferencePointA);
					q1 = le.Vertices.First(uWwHqhpude.MatchesReferencePointB);
			}
			else
			{
				p2 = p.With(y: mesaEdit.StartPoint.Y);
				q1 = q.With(y: mesaEdit.StartPoint.Y);
			}

			var cutDimPlane = new Plane(q, -1 * Vector3D.AxisX, -1 * Vector3D.AxisY);
			// This dimension measures p2 to q1 with no text, in a plane with axes -X and -Y at q.
			// The next one measures p to q in the -X/Z plane with whole-number precision.
			var dimLCut = new MyDim(cutDimPlane, p2, q1, (q + p) / 2, mesaEdit.Offset) { Precision = 0, TextOverride = "" };
			mesaEdit.Entities.Add(dimLCut);

			var plncyl = new Plane(q, -1 * Vector3D.AxisX, Vector3D.AxisZ);

			var tm0 = (q + p) / 2;
			var ml6 = new MyDim(plncyl, p, q, tm0, mesaEdit.Offset) { ExtLineExt = -mesaEdit.Offset / 2, ExtLineOffset = mesaEdit.Offset / 2, Precision = 0};
			mesaEdit.Entities.Add(ml6);
		}

		[AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
		public class KeyBindAttribute : Attribute
		{
			private readonly Keys keyData;

			public Keys KeyData
			{
				get { return keyData; }
			}

			public KeyBindAttribute(Keys keyData)
			{
				this.keyData = keyData;
			}
		}

		public partial class VpLayer
		{
			private MainForm mainForm;
			private string layerName;
			private bool isVisible;
			private bool isExportable;
			private Color layerColor = Color.Black;
			public bool IsImage;

			public string Name
			{
				get { return layerName; }
				set { layerName = value; }
			}

			public Layer GetLayer()
			{
				return mainForm.Viewport.Layers[GetIndex()];
			}

			/// <summary>
			/// Finds the layer by name or creates it with the stored visibility, export flag and
			/// color. The settings apply only at creation, and GetLayer relies on this method, so
			/// it never indexes a missing layer.
			/// </summary>
			public int GetIndex()
			{
				int index = mainForm.Viewport.Layers.IndexOf(Name);
				if (index != -1)
					return index;

				var layer = new Layer(Name) { Visible = isVisible, Exportable = isExportable, Color = layerColor };
				index = mainForm.Viewport.Layers.Add(layer);
				return index;
			}

			public VpLayer(MainForm mf, string name, bool visible, bool exportable, Color color)
			{
				mainForm = mf;
				Name = name;
				isVisible = visible;
				isExportable = exportable;
				layerColor = color;
			}
		}

		public class DummyModifier : IModifierCallback
		{
			private MainForm owner;
			private WorkPiece workPiece;
			private Mesh originalMesh;
			private IModifierAgent agent;
			private string descriptionText;

			public string Description
			{
				get { return descriptionText; }
				set { descriptionText = value; }
			}

			/// <summary>
			/// There is no stack owner, and reading or writing ModifierData throws
			/// NotSupportedException.
			/// </summary>
			public IModifierStackCallback Owner
			{
				get { return null; }
			}

			public object ModifierData
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}

			public DummyModifier(MainForm mf, Type agentType, WorkPiece piece, string serializedParams)
			{
				owner = mf;
				workPiece = piece;
				agent = ModifierAgents.GetAgent(agentType);
				// originalMesh is taken before BeginEdit is called; CanceledEdit assigns it back
				// to the piece.
				originalMesh = piece.Mesh.cc<Mesh>();
				mf.EnableDisableControls(HideMsg.Lock);
				agent.BeginEdit(mf, this, piece, serializedParams);
			}

			public void ConfirmedEdit(string newParams)
			{
				// Confirming keeps whatever mesh the agent left, and both outcomes unlock the
				// controls and refresh the viewport.
				owner.EnableDisableControls(HideMsg.Unlock);
				owner.UpdateViewport(null, false, null);
			}

			public void CanceledEdit()
			{
				workPiece.Mesh = originalMesh;
				owner.EnableDisableControls(HideMsg.Unlock);
				owner.UpdateViewport(null, false, null);
			}
		}

		[JsonObject]
		public class TiltParams
		{
			public Twist.WedgeType Variant;
			public double Angle;
			public bool IsLateral;
			/// <summary>
			/// Newtonsoft runs these initializers, so JSON without these fields yields a laterality
			/// of 0.5 and an elevation of 10.
			/// </summary>
			public double DistalEndLaterality = 0.5;
			public double Elevation = 10d;
		}

		private partial class ContourFitWork : WorkUnit
		{
			private MainForm owner;
			public EntityList Entities;
			private Stopwatch stopwatch;
			private Mesh SourceMesh;
			private Mesh TargetMesh;
			private Point3D[] fitPoints;
			private int sliceCount;
			private double startOffset;
			private double endOffset;
			private double mtpHeight;
			private double stepSize;
			private double inverseStepSize;
			private bool isRight;
			private bool applyFootAdjust;
			private double archOffset;
			private E_PerfectFitVersion fitVersion;
			// The foot slices, one per step from the start to the end offset.
			private Mesh[] resultMeshes;
			private bool isFootProcessed;
			private bool buildColoredMesh;

			public ContourFitWork(MainForm form, double startOffset, double endOffset, int sliceCount)
			{
				// The foot and insole meshes and the Mtp5 height are read once, at construction.
				SourceMesh = form.foot.Mesh;
				TargetMesh = form.insole.Mesh;
				this.startOffset = startOffset;
				this.endOffset = endOffset;
				mtpHeight = form.foot[RefPoint.Mtp5].Z;
				this.sliceCount = sliceCount;
				// Slices are spaced evenly including both ends: start 0, end 90 and 10 slices give
				// a step of 10 and an inverse of 0.1.
				stepSize = (this.endOffset - this.startOffset) / (this.sliceCount - 1);
				inverseStepSize = 1d / stepSize;
				owner = form;
				isRight = form.workset.IsRight;
				stopwatch = new Stopwatch();
				Entities = new EntityList();
				fitVersion = form.workset.PerfectFitVersion;
				// Only the Expert version enables foot adjustment and uses the extra arch height;
				// other versions use 0.
				if (fitVersion == E_PerfectFitVersion.Expert)
				{
					applyFootAdjust = true;
					archOffset = form.workset.ExtraArchHeight;
					return;
				}
				applyFootAdjust = false;
				archOffset = 0d;
			}

			private void ReportProgress(BackgroundWorker worker)
			{
				// The step total is the slice count plus 3, plus 1 with foot adjustment; for
				// example, 10 Expert slices give 14.
				UpdateProgressParallel(sliceCount + 3 + (applyFootAdjust ? 1 : 0), StringTables.StringLookup.FWl1mr5TH8(32332), worker);
			}
		}
	}
}
