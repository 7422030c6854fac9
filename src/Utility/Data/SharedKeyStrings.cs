using System.IO;
using System.Linq;

namespace QuaviRio.Utility.Data
{
	/// <summary>
	/// Keys and key-like strings shared by the program.
	/// </summary>
	public static class SharedKeyStrings
	{
		/// <summary>Licence key of the outside CAD library; none is held.</summary>
		public const string EyeshotProductActivationKey = "";

		/// <summary>Access token of the outside storage service; none is held.</summary>
		public const string QuavirioDropBoxAccessToken = "";

		/// <summary>The insole preset archive is read with the program's PKZip archive password.</summary>
		public const string QuavirioZipPassword = ArchiveCredentials.TextConstants.SecondaryText;

		/// <summary>
		/// The clinic ID becomes part of file and upload names, which are split at '_' and '-', so
		/// those and the characters no file name may hold are refused.
		/// </summary>
		public static readonly char[] InvalidClinicIdChars = Path.GetInvalidFileNameChars().Concat(new[] { '_', '-', ' ' }).ToArray();
	}
}
