/*
 * Holds four fixed PNG file names as compile-time constants under one static class.
 */
namespace QuaviRio;

public static class MagicFileNames
{
	public const string FootDefaultImage = "FootDefaultImage.png";

	public const string DefaultImage = "DefaultImage.png";

	public const string ProjectedImage = "ProjectedImage.png";

	public const string Obj_FootDefaultImage = "Obj_FootDefaultImage.png";
}
