// Stand-in for the enumerations of the devDept Eyeshot CAD control (devDept.Eyeshot, devDept.Eyeshot.Entities,
// devDept.Graphics) that QuaviRio names; only the members it uses.
namespace devDept.Graphics
{
	public enum backgroundStyleType { Solid, LinearGradient, BottomToTopGradient }
	public enum colorThemeType { Auto, Light, Dark }
	public enum projectionType { Perspective, Orthographic }
	public enum lightType { Directional, Point, Spot }
	public enum orientationType { UpAxisY, UpAxisZ }
	public enum shadowType { None, Realistic }
	public enum realisticShadowQualityType { Low, Medium, High }
	public enum backfaceColorMethodType { EntityColor, SingleColor, Cull }
	public enum depthStencilStateType { Default, DepthTestOff }
}

namespace devDept.Eyeshot
{
	public enum displayType { Wireframe, Shaded, Rendered, Flat, HiddenLines }
	public enum viewType { Top, Bottom, Front, Rear, Left, Right, Back, Isometric, Trimetric, Dimetric, Other }
	public enum coordinateSystemPositionType { TopLeft, TopRight, BottomLeft, BottomRight }
	public enum originSymbolStyleType { Ball, CoordinateSystem }
	public enum mouseButtonsZPR { None, Left, Middle, Right }
	public enum modifierKeys { None, Shift, Ctrl, Alt }
	public enum rotationType { Trackball, Turntable }
	public enum rotationCenterType { ViewportCenter, CursorLocation, Point }
	public enum zoomStyleType { AtCursorLocation, ViewportCenter }
	public enum actionType { None, SelectByPick, SelectVisibleByPick, SelectByBox, SelectVisibleByBox }
	public enum cursorType { Default, PlaneSnap, SplineSnap }
	public enum waitCursorType { Off, NoWait, Wait }
	public enum elementPositionType { Inside, Outside }
	public enum arrowheadType { Arrow, DotSmall, None }
	public enum textureMappingType { Flat, Planar, Cylindrical, Spherical }
	public enum silhouettesDrawingType { None, Never, LastFrame, Always }
	public enum viewportLayoutType { Single, TwoVertical, TwoHorizontal, FourViewports }
	public enum edgeColorMethodType { EntityColor, SingleColor }
}

namespace devDept.Eyeshot.Entities
{
	public enum colorMethodType { byLayer, byEntity, byParent }
	public enum regenType { RegenOnly, RegenAndCompile, AlwaysRegen, CompileOnly }
	public enum booleanFailureType { None, Generic, Open, Intersection }
}
