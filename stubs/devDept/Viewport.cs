// Stand-in for the parts of the devDept Eyeshot CAD control around its view control (not served by any registry):
// Viewport, Camera (a look-at camera with the matrices it reports), the navigation, grid, toolbar, icon and display
// settings, work units, labels, and the devDept.Graphics settings and materials. Plain data holders with the members
// QuaviRio calls; the drawing is in ViewportLayout.cs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Graphics
{
	public class Material : IDisposable, ICloneable
	{
		public string Name { get; set; }
		public Color Diffuse { get; set; } = Color.LightGray;
		public Color Ambient { get; set; } = Color.Gray;
		public Color Specular { get; set; } = Color.White;
		public Image TextureImage { get; set; }
		public bool RepeatX { get; set; } = true;
		public bool RepeatY { get; set; } = true;
		public bool TextureImageOverExposure { get; set; } = true;
		public Material() { }
		public Material(string name) { Name = name; }
		public Material(Image texture) { TextureImage = texture; }
		public Material(string name, Color diffuse) { Name = name; Diffuse = diffuse; }
		/// <summary>The stand-in holds no graphics resources for a material.</summary>
		public void Dispose() { }
		public object Clone() => new Material(Name, Diffuse) { Ambient = Ambient, Specular = Specular, TextureImage = TextureImage, RepeatX = RepeatX, RepeatY = RepeatY };
	}

	public class LightSettings
	{
		public Vector3D Direction { get; set; }
		public Color Diffuse { get; set; } = Color.Silver;
		public Color Specular { get; set; } = Color.Gray;
		public bool Active { get; set; } = true;
		public bool Stationary { get; set; } = true;
		public bool YieldShadow { get; set; }
		public lightType Type { get; set; } = lightType.Directional;
		public Point3D Position { get; set; } = new Point3D();
		public double SpotHalfAngle { get; set; }
		public double SpotExponent { get; set; }
		public double ConstantAttenuation { get; set; } = 1;
		public double LinearAttenuation { get; set; }
		public double QuadraticAttenuation { get; set; }
		public LightSettings(Vector3D direction) { Direction = direction; }
		public LightSettings(Vector3D direction, Color diffuse, Color specular, bool active, bool stationary, bool yieldShadow, lightType type,
			Point3D position, double spotHalfAngle, double spotExponent, double constantAttenuation, double linearAttenuation, double quadraticAttenuation)
		{
			Direction = direction; Diffuse = diffuse; Specular = specular; Active = active; Stationary = stationary; YieldShadow = yieldShadow; Type = type;
			Position = position; SpotHalfAngle = spotHalfAngle; SpotExponent = spotExponent;
			ConstantAttenuation = constantAttenuation; LinearAttenuation = linearAttenuation; QuadraticAttenuation = quadraticAttenuation;
		}
	}

	public class BackgroundSettings
	{
		public backgroundStyleType StyleMode { get; set; }
		public Color TopColor { get; set; } = Color.White;
		public Color IntermediateColor { get; set; } = Color.Transparent;
		public Color BottomColor { get; set; } = Color.White;
		public double IntermediateColorPosition { get; set; } = 0.5;
		public Image Image { get; set; }
		public colorThemeType ColorTheme { get; set; }
		public double Opacity { get; set; } = 1;
		public BackgroundSettings() { }
		public BackgroundSettings(backgroundStyleType style, Color top, Color intermediate, Color bottom, double intermediatePosition, Image image, colorThemeType theme, double opacity)
		{
			StyleMode = style; TopColor = top; IntermediateColor = intermediate; BottomColor = bottom; IntermediateColorPosition = intermediatePosition;
			Image = image; ColorTheme = theme; Opacity = opacity;
		}
	}

	/// <summary>The drawing state of the (absent) graphics engine: a model-view matrix stack only.</summary>
	public class RenderContextBase
	{
		readonly Stack<depthStencilStateType> states = new Stack<depthStencilStateType>();
		public depthStencilStateType State { get; private set; }
		/// <summary>The model-view matrix, 16 values column by column (as Camera.ModelViewMatrix).</summary>
		public double[] ModelView { get; set; } = ColumnMajor(new Transformation());
		static double[] ColumnMajor(Transformation t) { var m = new double[16]; for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) m[c * 4 + r] = t[r, c]; return m; }
		public double[] CurrentModelViewMatrix() => (double[])ModelView.Clone();
		public void PushDepthStencilState() => states.Push(State);
		public void PopDepthStencilState() { if (states.Count > 0) State = states.Pop(); }
		public void SetState(depthStencilStateType s) => State = s;
		/// <summary>Post-multiplies the model-view matrix by a translation.</summary>
		public void TranslateMatrixModelView(double x, double y, double z) => ModelView = ColumnMajor(new Transformation(ModelView, false) * new Translation(x, y, z));
	}
}

namespace devDept.Eyeshot.Labels
{
	public abstract class Label
	{
		public Point3D AnchorPoint { get; set; }
		public ContentAlignment Alignment { get; set; } = ContentAlignment.MiddleCenter;
		public bool Visible { get; set; } = true;
		public bool Selected { get; set; }
		protected Label(Point3D anchor) { AnchorPoint = anchor; }
		/// <summary>Where the label was last drawn: pixels from the viewport's left and bottom edges.</summary>
		public PointF OnScreenPosition { get; internal set; }
		internal abstract Size Size { get; }
		internal virtual void Draw(System.Drawing.Graphics g, PointF at) { }
	}

	public class ImageOnly : Label
	{
		public Bitmap Image { get; set; }
		public ImageOnly(Point3D anchor, Bitmap image) : base(anchor) { Image = image; }
		internal override Size Size => Image?.Size ?? Size.Empty;
		internal override void Draw(System.Drawing.Graphics g, PointF at) { if (Image != null) g.DrawImage(Image, at); }
	}

	public class LabelList : List<Label>
	{
		public void ClearSelection() { foreach (var l in this) l.Selected = false; }
		/// <summary>Labels hold no derived data: their screen positions are computed when the viewport draws them.</summary>
		public void Regen() { }
	}
}

// The files import these namespaces without using a type from them.
namespace devDept.Eyeshot.Control { static class Namespace { } }
namespace devDept.Eyeshot.Rendering { static class Namespace { } }

namespace devDept.Eyeshot
{
	using devDept.Eyeshot.Labels;

	/// <summary>A job run in the background by the viewport (StartWork); WorkCompleted runs on the UI thread.</summary>
	public abstract class WorkUnit
	{
		int progress;
		protected virtual void DoWork(BackgroundWorker worker, DoWorkEventArgs e) { }
		protected virtual void WorkCompleted(ViewportLayout viewportLayout) { }
		/// <summary>Called on the UI thread when DoWork threw; the default writes the error to the trace.</summary>
		protected virtual void WorkFailed(Exception ex) => System.Diagnostics.Trace.WriteLine(ex);
		internal void RunDoWork(BackgroundWorker worker, DoWorkEventArgs e) => DoWork(worker, e);
		internal void RunWorkCompleted(ViewportLayout v) => WorkCompleted(v);
		internal void RunWorkFailed(Exception ex) => WorkFailed(ex);
		public bool Cancelled { get; internal set; }
		public Exception Error { get; internal set; }
		/// <summary>Reports step <paramref name="i"/> of <paramref name="count"/> to the worker.</summary>
		protected void UpdateProgress(int i, int count, string text, BackgroundWorker worker)
		{
			if (worker != null && worker.WorkerReportsProgress && count > 0) worker.ReportProgress(Math.Min(100, i * 100 / count), text);
		}
		/// <summary>Counts one more finished step (thread-safe) of <paramref name="count"/> and reports it.</summary>
		protected void UpdateProgressParallel(int count, string text, BackgroundWorker worker)
		{
			var i = System.Threading.Interlocked.Increment(ref progress);
			UpdateProgress(i, count, text, worker);
		}
	}

	public class WorkCompletedEventArgs : EventArgs
	{
		public WorkUnit WorkUnit { get; }
		public WorkCompletedEventArgs(WorkUnit w) { WorkUnit = w; }
	}
	public delegate void WorkCompletedEventHandler(object sender, WorkCompletedEventArgs e);

	public class MouseButton
	{
		public mouseButtonsZPR Button { get; set; }
		public modifierKeys ModifierKey { get; set; }
		public MouseButton(mouseButtonsZPR button, modifierKeys key) { Button = button; ModifierKey = key; }
	}

	public class RotateSettings
	{
		public bool Enabled { get; set; } = true;
		public rotationCenterType RotationCenter { get; set; }
		public Point3D Center { get; set; } = new Point3D();
		public RotateSettings() { }
		/// <summary>
		/// Only the enabled flag, the rotation center type and the center point are kept; the mouse
		/// button, step angle, speed, rotation mode and show-center flag are dropped in this stub,
		/// while Eyeshot keeps each of them as a rotation setting.
		/// </summary>
		public RotateSettings(MouseButton button, double stepAngle, bool enabled, double speed, rotationType mode, rotationCenterType center, Point3D point, bool showCenter)
		{ Enabled = enabled; RotationCenter = center; Center = point; }
	}

	public class ZoomSettings
	{
		public bool Enabled { get; set; } = true;
		public zoomStyleType ZoomStyle { get; set; }
		public int FitMargin { get; set; } = 10;
		public ZoomSettings() { }
		/// <summary>
		/// Only the enabled flag, zoom style and fit margin are kept; the mouse button, step
		/// factor, reverse flags, speed, window color, perspective fit and dynamic flag are dropped
		/// here, unlike Eyeshot, which exposes them as zoom settings.
		/// </summary>
		public ZoomSettings(MouseButton button, int stepFactor, bool enabled, zoomStyleType style, bool reverse, double speed, Color windowColor,
			Camera.perspectiveFitType fit, bool reverseWheel, int fitMargin, bool dynamic)
		{ Enabled = enabled; ZoomStyle = style; FitMargin = fitMargin; }
	}

	public class PanSettings
	{
		public bool Enabled { get; set; } = true;
		public PanSettings() { }
		/// <summary>
		/// Only the enabled flag is kept; the mouse button and step factor are dropped, unlike
		/// Eyeshot, which keeps them as pan settings.
		/// </summary>
		public PanSettings(MouseButton button, int stepFactor, bool enabled) { Enabled = enabled; }
	}

	public class NavigationSettings
	{
		/// <summary>
		/// The body is empty, so the navigation mode, button, bounds and speeds are all dropped in
		/// this stub, unlike Eyeshot, which keeps them as navigation settings.
		/// </summary>
		public NavigationSettings(Camera.navigationType mode, MouseButton button, Point3D min, Point3D max, double speed, double rotationSpeed, double rangeSpeed) { }
	}

	/// <summary>Designer settings the stand-in keeps but does not act on.</summary>
	public class ShortcutKeysSettings { public ShortcutKeysSettings(params Keys[] keys) { Keys = keys; } public Keys[] Keys { get; } }
	public class DisplayModeSettingsRendered
	{
		public bool ShowEdges { get; set; } = true;
		public bool ShowInternalWires { get; set; }
		public silhouettesDrawingType SilhouettesDrawingMode { get; set; }
		public shadowType ShadowMode { get; set; }
		public bool PlanarReflections { get; set; }
		public bool EnvironmentMapping { get; set; }
		public DisplayModeSettingsRendered() { }
		/// <summary>
		/// Only the edge, silhouette, reflection, shadow and environment-mapping switches are kept;
		/// edge color and method, thicknesses, the environment image and the shadow quality are
		/// dropped here, while Eyeshot uses them when it renders.
		/// </summary>
		public DisplayModeSettingsRendered(bool showEdges, edgeColorMethodType edgeColorMethod, Color edgeColor, float edgeThickness, float silhouetteThickness,
			silhouettesDrawingType silhouettes, bool planarReflections, shadowType shadow, Image environment, bool environmentMapping, bool realisticShadow, float planarReflectionsIntensity, realisticShadowQualityType quality)
		{ ShowEdges = showEdges; SilhouettesDrawingMode = silhouettes; PlanarReflections = planarReflections; ShadowMode = shadow; EnvironmentMapping = environmentMapping; }
	}
	/// <summary>
	/// The color, thickness and visibility are dropped by this empty constructor, while Eyeshot
	/// draws the viewport border with them.
	/// </summary>
	public class BorderSettings { public BorderSettings(Color color, int thickness, bool visible) { } }
	public class Legend { }
	public class BackfaceSettings
	{
		public Color Color { get; set; } = Color.Gray;
		public backfaceColorMethodType ColorMethod { get; set; }
	}
	public class ButtonStyleSettings { public int Size { get; set; } = 24; }
	public class BoundingBoxSettings
	{
		public bool OverrideSceneExtents { get; set; }
		public Point3D Min { get; set; } = new Point3D();
		public Point3D Max { get; set; } = new Point3D();
	}

	public class CoordinateSystemIcon
	{
		public bool Visible { get; set; }
		public Font LabelFont { get; set; }
		/// <summary>
		/// Only the visibility is kept; the colors, labels, position, size and lighting are dropped
		/// here, unlike Eyeshot, which draws the icon with them.
		/// </summary>
		public CoordinateSystemIcon(Color labelColor, Color xColor, Color yColor, Color zColor, string originLabel, string xLabel, string yLabel, string zLabel,
			bool visible, coordinateSystemPositionType position, int size, bool lighting) { Visible = visible; }
	}

	public class OriginSymbol
	{
		public bool Visible { get; set; }
		public Font LabelFont { get; set; }
		/// <summary>
		/// Only the visibility is kept; the size, style, colors, labels, font and lighting are
		/// dropped in this stub, unlike Eyeshot.
		/// </summary>
		public OriginSymbol(int size, originSymbolStyleType style, Color labelColor, Color xColor, Color yColor, Color zColor, string originLabel, string xLabel,
			string yLabel, string zLabel, bool visible, Font font, bool lighting) { Visible = visible; }
	}

	public class ViewCubeIcon
	{
		public Font Font { get; set; }
		public Quaternion InitialRotation { get; set; }
		public bool Visible { get; set; }
		/// <summary>The designer's many appearance settings, kept as given.</summary>
		public ViewCubeIcon(coordinateSystemPositionType position, bool visible, Color highlight, bool showRing, params object[] appearance) { Visible = visible; }
	}

	public class ToolBarButton
	{
		public enum styleType { PushButton, ToggleButton }
		public string ToolTipText { get; set; }
		public string Name { get; set; }
		public styleType Style { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Visible { get; set; } = true;
		public Image Image { get; set; }
		public ToolBarButton(Image image, string toolTip, string name, styleType style, bool enabled, bool visible, Image hover, Image pressed)
		{ Image = image; ToolTipText = toolTip; Name = name; Style = style; Enabled = enabled; Visible = visible; }
		public ToolBarButton(string toolTip, styleType style, bool enabled, bool visible) { ToolTipText = toolTip; Style = style; Enabled = enabled; Visible = visible; }
	}
	public class CancelToolBarButton : ToolBarButton { public CancelToolBarButton(string t, styleType s, bool e, bool v) : base(t, s, e, v) { } }
	public class HomeToolBarButton : ToolBarButton { public HomeToolBarButton(string t, styleType s, bool e, bool v) : base(t, s, e, v) { } }
	public class MagnifyingGlassToolBarButton : ToolBarButton { public MagnifyingGlassToolBarButton(string t, styleType s, bool e, bool v) : base(t, s, e, v) { } }
	public class ZoomWindowToolBarButton : ToolBarButton { public ZoomWindowToolBarButton(string t, styleType s, bool e, bool v) : base(t, s, e, v) { } }
	public class ZoomToolBarButton : ToolBarButton { public ZoomToolBarButton(string t, styleType s, bool e, bool v) : base(t, s, e, v) { } }
	public class PanToolBarButton : ToolBarButton { public PanToolBarButton(string t, styleType s, bool e, bool v) : base(t, s, e, v) { } }
	public class RotateToolBarButton : ToolBarButton { public RotateToolBarButton(string t, styleType s, bool e, bool v) : base(t, s, e, v) { } }
	public class ZoomFitToolBarButton : ToolBarButton { public ZoomFitToolBarButton(string t, styleType s, bool e, bool v) : base(t, s, e, v) { } }

	public class ToolBar
	{
		public enum positionType { HorizontalTopCenter }
		public positionType Position { get; set; }
		public bool Visible { get; set; }
		public List<ToolBarButton> Buttons { get; }
		public ToolBar(positionType position, bool visible, ToolBarButton[] buttons) { Position = position; Visible = visible; Buttons = buttons.ToList(); }
	}

	public class ProgressBar
	{
		public enum styleType { Linear, Circular }
		public string Text { get; set; }
		public bool Visible { get; set; }
		/// <summary>
		/// Only the text and visibility are kept; the style, size, colors, thickness and cancel
		/// button are dropped here, unlike Eyeshot, which draws its progress bar with them.
		/// </summary>
		public ProgressBar(styleType style, int size, string text, Color textColor, Color background, Color foreground, double thickness, bool lighting, CancelToolBarButton cancel, bool visible)
		{ Text = text; Visible = visible; }
	}

	/// <summary>A drawing grid in a plane.</summary>
	public class Grid
	{
		/// <summary>The grid's corners in its plane's coordinates.</summary>
		public Point2D Min { get; set; } = new Point2D(-100, -100);
		public Point2D Max { get; set; } = new Point2D(100, 100);
		public double Step { get; set; } = 10;
		public Plane Plane { get; set; } = Plane.XY;
		public Color MajorLinesColor { get; set; } = Color.Gray;
		public Color MinorLinesColor { get; set; } = Color.DarkGray;
		public bool Visible { get; set; } = true;
		public bool AutoSize { get; set; }
		public Grid() { }
		/// <summary>
		/// The border color, auto-step, fill, line weight, line limits, minor count, fill and
		/// background colors and lighting are dropped in this stub, while Eyeshot keeps them as
		/// grid settings.
		/// </summary>
		public Grid(Point2D min, Point2D max, double step, Plane plane, Color major, Color minor, Color border, bool visible, bool autoSize, bool autoStep,
			bool fill, int lineWeight, int maxLines, int minorPerMajor, Color fillColor, Color background, bool lighting)
		{ Min = min; Max = max; Step = step; Plane = plane; MajorLinesColor = major; MinorLinesColor = minor; Visible = visible; AutoSize = autoSize; }
	}

	/// <summary>
	/// A look-at camera: it looks at Target from Distance; Rotation turns the eye frame (right, up, back) from the world
	/// axes. Perspective uses the vertical angle of view (degrees); orthographic shows a height of Distance.
	/// </summary>
	public class Camera : ICloneable
	{
		public enum perspectiveFitType { Accurate }
		public enum navigationType { Examine }
		public Point3D Target { get; set; }
		public double Distance { get; set; }
		public Quaternion Rotation { get; set; }
		public projectionType ProjectionMode { get; set; }
		public double AngleOfView { get; set; } = 50;
		public double ZoomFactor { get; set; } = 1;
		public Camera() : this(new Point3D(), 600, new Quaternion(0, 0, 0, 1), projectionType.Perspective, 50, 1, false, 0.001) { }
		/// <summary>
		/// The handedness flag and near-plane distance are ignored by this stub, whereas Eyeshot's
		/// camera keeps them.
		/// </summary>
		public Camera(Point3D target, double distance, Quaternion rotation, projectionType projection, double angleOfView, double zoomFactor, bool rightHanded, double nearPlaneDistance)
		{
			Target = target; Distance = distance; Rotation = rotation; ProjectionMode = projection; AngleOfView = angleOfView; ZoomFactor = zoomFactor;
		}
		Transformation Rot => Rotation.ToTransformation();
		public Vector3D Right => Rot * Vector3D.AxisX;
		public Vector3D Up => Rot * Vector3D.AxisY;
		/// <summary>The direction out of the screen, from the target toward the eye.</summary>
		public Vector3D ViewNormal => Rot * Vector3D.AxisZ;
		public Point3D Location => Target + ViewNormal * Distance;
		/// <summary>World to eye coordinates, 16 values column by column.</summary>
		public double[] ModelViewMatrix
		{
			get
			{
				var t = new Transformation(Location, Right, Up, ViewNormal);
				t.Invert();
				var m = new double[16];
				for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) m[c * 4 + r] = t[r, c];
				return m;
			}
		}
		object ICloneable.Clone() => Clone();
		public Camera Clone() => new Camera((Point3D)Target.Clone(), Distance, new Quaternion(Rotation.X, Rotation.Y, Rotation.Z, Rotation.W), ProjectionMode, AngleOfView, ZoomFactor, false, 0.001);
	}

	/// <summary>One view of the layout with its own camera and decorations.</summary>
	public class Viewport
	{
		public class SavedViewsManager { public SavedViewsManager(int capacity) { } }
		public Camera Camera { get; set; } = new Camera();
		public BackgroundSettings Background { get; set; } = new BackgroundSettings();
		public displayType DisplayMode { get; set; } = displayType.Rendered;
		public Grid[] Grids { get; set; } = new Grid[0];
		public ToolBar[] ToolBars { get; set; } = new ToolBar[0];
		public RotateSettings Rotate { get; set; } = new RotateSettings();
		public ZoomSettings Zoom { get; set; } = new ZoomSettings();
		public PanSettings Pan { get; set; } = new PanSettings();
		public viewType InitialView { get; set; } = viewType.Trimetric;
		public CoordinateSystemIcon CoordinateSystemIcon { get; set; }
		public OriginSymbol OriginSymbol { get; set; }
		public ViewCubeIcon ViewCubeIcon { get; set; }
		public Legend[] Legends { get; set; } = new Legend[0];
		public Viewport() { }
		/// <summary>
		/// The location, size, the unnamed flags, navigation settings and saved-views manager are
		/// dropped here, whereas Eyeshot's viewport keeps its location and size and uses the other
		/// settings too.
		/// </summary>
		public Viewport(System.Drawing.Point location, Size size, BackgroundSettings background, Camera camera, ToolBar[] toolBars, displayType displayMode, bool a, bool b, bool c, bool d,
			Grid[] grids, bool e, RotateSettings rotate, ZoomSettings zoom, PanSettings pan, NavigationSettings navigation, SavedViewsManager saved, viewType initialView)
		{
			Background = background; Camera = camera; ToolBars = toolBars; DisplayMode = displayMode; Grids = grids; Rotate = rotate; Zoom = zoom; Pan = pan; InitialView = initialView;
		}
	}

	/// <summary>What the mouse points at: the entity and the block references it lies in.</summary>
	public class SelectedItem
	{
		public Entity Item { get; }
		public Stack<BlockReference> Parents { get; }
		public int TriangleIndex { get; }
		public SelectedItem(Entity item, Stack<BlockReference> parents, int triangle = -1) { Item = item; Parents = parents; TriangleIndex = triangle; }
	}
}
