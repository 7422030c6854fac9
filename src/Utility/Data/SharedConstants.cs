/*
 * Holds the text names used for the left and right foot.
 */
namespace QuaviRio.Utility.Data
{
	public static class SharedConstants
	{
		public const string FootTypeLeft = "Left";

		public const string FootTypeRight = "Right";
	}
}
