/*
 * Names each message as a plain enum value, numbered from zero with ApplicationStart.
 */
namespace QuaviRio;

public enum HideMsg
{
	ApplicationStart,
	Lock,
	Unlock,
	openedFoot,
	openedInsole,
	TrimAlign,
	WriterLoadForm,
	WriterLoadInsole,
	ReaderLoadInsole,
	PerfectFit,
	MarkedInsolePoints,
	ExportOthers,
	Solidfy,
	Deformation,
	OrientInsole,
	OrientImage
}
