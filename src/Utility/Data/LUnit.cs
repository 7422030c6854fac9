namespace QuaviRio.Utility.Data
{
	/// <summary>
	/// Length unit of an imported file. UNKNOWN (-1, the setting's default) lets the loader guess;
	/// FROM_IMAGE takes the scale from the image; NONE and ANY leave the scale to the loader.
	/// </summary>
	public enum LUnit
	{
		UNKNOWN = -1,
		NONE,
		MM,
		CM,
		M,
		INCH,
		FROM_IMAGE,
		ANY,
		mm = MM,
		Meter = M,
		Photo = FROM_IMAGE
	}
}
