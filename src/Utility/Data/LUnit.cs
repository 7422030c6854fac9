namespace QuaviRio.Utility.Data
{
	/// <summary>
	/// Length unit of an imported file. UNKNOWN (-1, the setting's default) lets the loader guess;
	/// FROM_IMAGE takes the scale from the image; NONE and ANY leave the scale to the loader. These
	/// markers are negative; the real units (MM to INCH) are the values that the unit table maps.
	/// </summary>
	public enum LUnit
	{
		UNKNOWN = -1,
		NONE = -2,
		MM = 1,
		CM,
		M,
		INCH,
		FROM_IMAGE = -3,
		ANY = -4,
		mm = MM,
		Meter = M,
		Photo = FROM_IMAGE
	}
}
