// Stand-in for the enumerations of the devDept Eyeshot CAD control (devDept.Eyeshot, devDept.Eyeshot.Entities,
// devDept.Graphics) that QuaviRio names; only the members it uses.
namespace devDept.Graphics
{
	public enum backgroundStyleType { Solid, LinearGradient, BottomToTopGradient }
	public enum colorThemeType { Auto, Light }
	public enum projectionType { Perspective, Orthographic }
	public enum lightType { Directional, Point }
	public enum orientationType { UpAxisY, UpAxisZ }
	public enum shadowType { None, Realistic }
	public enum realisticShadowQualityType { Low, High }
	public enum backfaceColorMethodType { EntityColor, SingleColor, Cull }
	public enum depthStencilStateType { Default, DepthTestOff }
}

namespace devDept.Eyeshot
{
	public enum displayType { Wireframe, Shaded, Rendered, Flat }
	public enum viewType { Top, Bottom, Front, Rear, Left, Right, Back, Isometric, Trimetric, Dimetric }
	public enum coordinateSystemPositionType { TopLeft, TopRight, BottomLeft }
	public enum originSymbolStyleType { Ball }
	public enum mouseButtonsZPR { None, Left, Middle, Right }
	public enum modifierKeys { None, Shift, Ctrl, Alt }
	public enum rotationType { Trackball }
	public enum rotationCenterType { ViewportCenter, CursorLocation, Point }
	public enum zoomStyleType { AtCursorLocation, ViewportCenter }
	public enum actionType { None, SelectVisibleByPick }
	public enum cursorType { Default, PlaneSnap, SplineSnap }
	public enum waitCursorType { Off, NoWait, Wait }
	public enum elementPositionType { Inside, Outside }
	public enum arrowheadType { Arrow, DotSmall, None }
	public enum textureMappingType { Flat, Planar, Cylindrical, Spherical }
	public enum silhouettesDrawingType { None, Never, LastFrame }
	public enum viewportLayoutType { Single }
	public enum edgeColorMethodType { EntityColor, SingleColor }
}

namespace devDept.Eyeshot.Entities
{
	public enum colorMethodType { byLayer, byEntity }
	public enum regenType { RegenOnly, RegenAndCompile, AlwaysRegen }
	public enum booleanFailureType { None, Generic, Open, Intersection }
}
