using devDept.Geometry;

namespace QuaviRio.Utility.Data
{
	/// <summary>
	/// Landmarks and flags of a foot or insole, in LengthUnit. Written into aux JSON and read from
	/// the older XML metrics files, so all members are public and settable.
	/// </summary>
	public class AuxMetrics
	{
		public LUnit LengthUnit;
		public bool IsAFO;
		public bool IsRight;
		public bool IsDesignfromPhoto;
		public Point3D HeelBack;
		public Point3D Mtp1;
		public Point3D Mtp5;
		public Point3D HeelCenter;
		public Point3D Arch;
		public Point3D Calf;
		public Point3D Back;
		public Point3D Front;
		public Point3D Lmalleolus;
		public Point3D Mmalleolus;
	}
}
