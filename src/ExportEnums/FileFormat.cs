/*
 * Lists export file formats, with Unknown as the zero default.
 */
namespace QuaviRio.ExportEnums
{
	public enum FileFormat
	{
		Unknown,
		CMOA,
		STL,
		OBJ,
		WebGL
	}
}
