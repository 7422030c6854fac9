/*
 * Lists exported product kinds, with Unknown as the zero default.
 */
namespace QuaviRio.ExportEnums
{
	public enum ProductType
	{
		Unknown,
		Insole,
		AFO
	}
}
