namespace QuaviRio.Utility.Data
{
	/// <summary>
	/// Perfect-fit method. The number counts in the file-open dialog: 2 or lower offers the heel
	/// cup, 2 (Expert) the extra arch height, 3 (V16) the full-contact preset.
	/// </summary>
	public enum E_PerfectFitVersion
	{
		New_GP,
		Version1,
		Expert,
		V16,
		FC2,
		mixed
	}
}
