namespace QuaviRio.Utility.Data
{
	/// <summary>
	/// What a file with aux data holds. The V1 names are the ones the export writes; they are the
	/// same kinds, so an exported insole is read back as an insole.
	/// </summary>
	public enum FileKind
	{
		Unknown,
		Foot,
		Insole,
		FootTexture,
		FootV1 = Foot,
		InsoleV1 = Insole
	}
}
