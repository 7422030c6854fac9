using System.Drawing;

namespace QuaviRio.Utility.Data
{
	/// <summary>
	/// What this build shows and uses as its publisher: titles, icon, logo and the publisher's
	/// Dropbox token. The icon and logo are blank placeholders.
	/// </summary>
	public static class PublisherSpecific
	{
		public static readonly string PublisherName = "QuaviRio";

		public static readonly string ApplicationTitle_Design = "QuaviRio Design";

		public static readonly Icon Icon_Design = Icon.FromHandle(new Bitmap(32, 32).GetHicon());

		public static readonly Bitmap CornerLogo = new Bitmap(64, 64);

		/// <summary>The token offered when no vendor token can be had; the Dropbox stand-in takes any token.</summary>
		public static readonly string DropBoxAccessToken = "QuaviRio-publisher-token";
	}
}
