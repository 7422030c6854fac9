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

	/// <summary>One entry of the perfect-fit version list.</summary>
	public class PerfectFitVersionInfo
	{
		public E_PerfectFitVersion Value { get; }

		public string DisplayName => Value.ToString();

		public PerfectFitVersionInfo(E_PerfectFitVersion value)
		{
			Value = value;
		}
	}
}
