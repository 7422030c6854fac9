namespace QuaviRio.Utility.Data
{
	/// <summary>
	/// The passwords of the program's own archives, kept in this one place. PrimaryText guards the
	/// AES-256 orthotics archives (CMOA) that the export writes and the loader reads; SecondaryText
	/// the PKZip archives (protected ZIP scans and the insole preset archive).
	/// </summary>
	public static class ArchiveCredentials
	{
		public static class TextConstants
		{
			public const string PrimaryText = "QuaviRio-Orthotics-Archive-2026";

			public const string SecondaryText = "QuaviRio-Presets";
		}
	}
}
