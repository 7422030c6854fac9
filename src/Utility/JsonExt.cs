namespace QuaviRio.Utility
{
	/// <summary>
	/// Suffix of the side data (aux JSON) file written next to an exported mesh and inside an
	/// orthotics archive; its extension matches SharedResources.FN_ZippedAuxData.
	/// </summary>
	public static class JsonExt
	{
		public const string Filename = ".json";
	}
}
