/*
 * Lists export destinations, with Unknown as the zero default.
 */
namespace QuaviRio.ExportEnums
{
	public enum Destination
	{
		Unknown,
		Local,
		Dropbox,
		Template
	}
}
