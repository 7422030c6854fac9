/*
 * Declares the known file types as public static fields and indexes them at type initialisation.
 * Each type has a name from the string table, a deferred resource lookup, and two feature
 * arguments, which some entries leave null. The static constructor gathers the fields by
 * reflection into All, then builds ByExtension from each type's extensions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuaviRio.Utility;

namespace QuaviRio
{
	public static class FileTypes
	{
		public static FileType ZIP = new FileType(StringTables.StringLookup.FWl1mr5TH8(976), () => SharedResources.FileType_Mesh_ZIP, OurFeatures.ImportProtectedZIP, null);

		public static FileType CMOA = new FileType(StringTables.StringLookup.FWl1mr5TH8(988), () => SharedResources.FileType_QuaviRioOrthoticsArchive, OurFeatures.DoesNotMatter, OurFeatures.ExportCMOA);

		public static FileType STL = new FileType(StringTables.StringLookup.FWl1mr5TH8(1012), () => SharedResources.FileType_Mesh_STL, OurFeatures.DoesNotMatter, OurFeatures.LocalExport);

		public static FileType ImageFile = new FileType(StringTables.StringLookup.FWl1mr5TH8(1024), () => SharedResources.FileType_Mesh_PNG, OurFeatures.DoesNotMatter, OurFeatures.LocalExport);

		public static FileType OBJ = new FileType(StringTables.StringLookup.FWl1mr5TH8(1068), () => SharedResources.FileType_Mesh_OBJ_Wavefront, OurFeatures.DoesNotMatter, OurFeatures.LocalExport);

		public static FileType WebGL = new FileType(StringTables.StringLookup.FWl1mr5TH8(1080), () => SharedResources.FileType_Mesh_WebGL, null, OurFeatures.LocalExport);

		public static FileType VorumDAT = new FileType(StringTables.StringLookup.FWl1mr5TH8(1094), () => SharedResources.FileType_Mesh_DAT_Vorum, OurFeatures.ImportVorumDAT, null);

		public static FileType[] All;

		public static Dictionary<string, List<FileType>> ByExtension;

		/// <summary>
		/// Static field initialisers run before this body, so every FileType field is already set
		/// when reflection reads it. A newly added public static FileType field is picked up
		/// automatically.
		/// </summary>
		static FileTypes()
		{
			// Reflection does not guarantee field order, so All's order is not fixed.
			All = (from a in typeof(FileTypes).GetFields(BindingFlags.Static | BindingFlags.Public)
				where a.FieldType == typeof(FileType)
				select (FileType)a.GetValue(null)).ToArray();
			ByExtension = new Dictionary<string, List<FileType>>();
			FileType[] all = All;
			foreach (FileType fileType in all)
			{
				string[] extensions = fileType.Extensions;
				foreach (string key in extensions)
				{
					// An extension listed by several types maps to one list holding all of them.
					// Keys use the dictionary's default case-sensitive comparison, so differently
					// cased extensions become separate entries.
					if (ByExtension.TryGetValue(key, out var value))
					{
						value.Add(fileType);
					}
					else
					{
						ByExtension.Add(key, new List<FileType> { fileType });
					}
				}
			}
		}
	}
}
