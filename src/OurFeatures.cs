/*
 * Feature bits that combine into one value; DoesNotMatter is zero, so it sets no bit.
 */
using System;

namespace QuaviRio;

[Flags]
public enum OurFeatures
{
	DoesNotMatter = 0x0,
	NewUser = 0x1,
	Student = 0x2,
	ExportCMOA = 0x4,
	NoUpload = 0x8,
	LocalExport = 0x10,
	ImportVorumDAT = 0x20,
	ImportProtectedZIP = 0x40,
	LocalExportLogged = 0x80,
	LocalExportNotLogged = 0x100
}
