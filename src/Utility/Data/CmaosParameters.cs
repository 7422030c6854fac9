namespace QuaviRio.Utility.Data
{
	/// <summary>
	/// The mesh inside an orthotics archive is an STL file named after the design: this suffix is
	/// added to the design name. Its extension matches SharedResources.FN_ZippedMesh, by which the
	/// loader finds the mesh again.
	/// </summary>
	public static class CmaosParameters
	{
		public const string Filename = ".stl";
	}
}
