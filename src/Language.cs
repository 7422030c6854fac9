namespace QuaviRio
{
	/// <summary>
	/// The program's texts looked up by key in the string resources (Properties/Resources.resx);
	/// a key without an entry gives the key itself.
	/// </summary>
	public sealed class Language
	{
		public static readonly Language Instance = new Language();

		public enum ResourceString
		{
			SolidifyTool
		}

		public string GetResource(ResourceString key)
		{
			return Properties.Resources.ResourceManager.GetString(key.ToString()) ?? key.ToString();
		}
	}
}
