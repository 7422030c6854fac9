/*
 * Exposes the program's shared localized strings and two bitmaps as static properties over one
 * embedded resource table. Every property forwards to the lazily created ResourceManager. It looks
 * up the entry whose key is the property's own name, written with nameof, and passes Culture.
 * Nothing is cached apart from the manager, so each read of a property performs a fresh lookup.
 * The properties can be read in any order, and the first read of any of them creates the manager.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace QuaviRio.Utility
{
	/// <summary>
	/// The shared captions, messages, file-type descriptions and file names, read from
	/// SharedResources.resx beside this file. Callers also look entries up by name through
	/// ResourceManager.
	/// </summary>
	public static class SharedResources
	{
		/// <summary>
		/// Backing field for ResourceManager; it stays null until the first property read, when the
		/// ??= below fills it.
		/// </summary>
		private static ResourceManager resourceMan;

		/// <summary>
		/// The base name must equal the embedded resource's full manifest name, and the type's
		/// assembly picks the assembly that holds it; if either does not match, lookups throw
		/// MissingManifestResourceException on first use.
		/// </summary>
		public static ResourceManager ResourceManager => resourceMan ??= new ResourceManager("QuaviRio.Utility.SharedResources", typeof(SharedResources).Assembly);

		/// <summary>
		/// Getter-only with no initializer, so it stays null; a null culture makes every lookup use
		/// the calling thread's CurrentUICulture, then fall back through parent cultures to the
		/// neutral resources.
		/// </summary>
		public static CultureInfo Culture { get; }

		/// <summary>
		/// Each string property uses its own name as the key, so renaming a property silently
		/// changes the key it asks for; unless the resx entry is renamed too, GetString returns
		/// null instead of throwing.
		/// </summary>
		public static string BaseSettingsForm_BaseFcSettings_Yes => ResourceManager.GetString(nameof(BaseSettingsForm_BaseFcSettings_Yes), Culture);
		public static string Global_No => ResourceManager.GetString(nameof(Global_No), Culture);
		public static string Caption_AligningAndTrimmingFoot => ResourceManager.GetString(nameof(Caption_AligningAndTrimmingFoot), Culture);
		public static string Caption_ExportingFile => ResourceManager.GetString(nameof(Caption_ExportingFile), Culture);
		public static string Caption_ImportingInsole => ResourceManager.GetString(nameof(Caption_ImportingInsole), Culture);
		public static string Caption_LicenseValidation => ResourceManager.GetString(nameof(Caption_LicenseValidation), Culture);
		public static string Caption_LoadingFile => ResourceManager.GetString(nameof(Caption_LoadingFile), Culture);
		public static string Caption_SavingFile => ResourceManager.GetString(nameof(Caption_SavingFile), Culture);
		public static string Caption_ShowingMeasurements => ResourceManager.GetString(nameof(Caption_ShowingMeasurements), Culture);
		public static string Caption_Uploading => ResourceManager.GetString(nameof(Caption_Uploading), Culture);
		public static string Chirality_Left => ResourceManager.GetString(nameof(Chirality_Left), Culture);
		public static string Chirality_Right => ResourceManager.GetString(nameof(Chirality_Right), Culture);
		public static string DialogTitle_SaveFile => ResourceManager.GetString(nameof(DialogTitle_SaveFile), Culture);
		public static string DialogTitle_SaveInsolePreset => ResourceManager.GetString(nameof(DialogTitle_SaveInsolePreset), Culture);
		/// <summary>
		/// The FN_ entries are file names held as ordinary resource strings, so their values may
		/// differ per culture like any other entry, and they are looked up again on every read.
		/// </summary>
		public static string FN_ZippedAuxData => ResourceManager.GetString(nameof(FN_ZippedAuxData), Culture);
		public static string FN_ZippedMesh => ResourceManager.GetString(nameof(FN_ZippedMesh), Culture);
		public static string FN_ZippedStlMesh => ResourceManager.GetString(nameof(FN_ZippedStlMesh), Culture);
		public static string GPS_FileExtension => ResourceManager.GetString(nameof(GPS_FileExtension), Culture);
		public static string FileType_Mesh_DAT_Vorum => ResourceManager.GetString(nameof(FileType_Mesh_DAT_Vorum), Culture);
		public static string FileType_Mesh_OBJ_Wavefront => ResourceManager.GetString(nameof(FileType_Mesh_OBJ_Wavefront), Culture);
		public static string FileType_Mesh_PNG => ResourceManager.GetString(nameof(FileType_Mesh_PNG), Culture);
		public static string FileType_Mesh_STL => ResourceManager.GetString(nameof(FileType_Mesh_STL), Culture);
		public static string FileType_Mesh_Supported => ResourceManager.GetString(nameof(FileType_Mesh_Supported), Culture);
		public static string FileType_Mesh_WebGL => ResourceManager.GetString(nameof(FileType_Mesh_WebGL), Culture);
		public static string FileType_Mesh_ZIP => ResourceManager.GetString(nameof(FileType_Mesh_ZIP), Culture);
		public static string FileType_QuaviRioOrthoticsArchive => ResourceManager.GetString(nameof(FileType_QuaviRioOrthoticsArchive), Culture);
		/// <summary>
		/// FormattedMessage_ entries come back as raw resource text; any placeholders in them are
		/// left for the caller to fill, for example with string.Format.
		/// </summary>
		public static string FormattedMessage_DirectoryDoesNotAppearToExistDoYouWishToCreateItNow => ResourceManager.GetString(nameof(FormattedMessage_DirectoryDoesNotAppearToExistDoYouWishToCreateItNow), Culture);
		public static string FormattedMessage_FailedToAcquireVendorSpecificDropBoxToken => ResourceManager.GetString(nameof(FormattedMessage_FailedToAcquireVendorSpecificDropBoxToken), Culture);
		public static string FormattedMessage_FailedToLocateTheInsolePresetInPresetsArchive => ResourceManager.GetString(nameof(FormattedMessage_FailedToLocateTheInsolePresetInPresetsArchive), Culture);
		public static string FormattedMessage_FileExportedTo => ResourceManager.GetString(nameof(FormattedMessage_FileExportedTo), Culture);
		public static string FormattedMessage_GracePeriodDaysRemaining => ResourceManager.GetString(nameof(FormattedMessage_GracePeriodDaysRemaining), Culture);
		public static string FormattedMessage_PossiblyWrongFoot => ResourceManager.GetString(nameof(FormattedMessage_PossiblyWrongFoot), Culture);
		public static string Message_ErrorColon => ResourceManager.GetString(nameof(Message_ErrorColon), Culture);
		public static string Message_ErrorWhileExporting => ResourceManager.GetString(nameof(Message_ErrorWhileExporting), Culture);
		public static string Message_FailedToGenerateNormalsForImportedInsolePresetMesh => ResourceManager.GetString(nameof(Message_FailedToGenerateNormalsForImportedInsolePresetMesh), Culture);
		public static string Message_FailedToSaveFile => ResourceManager.GetString(nameof(Message_FailedToSaveFile), Culture);
		public static string Message_FileSavedSuccessfully => ResourceManager.GetString(nameof(Message_FileSavedSuccessfully), Culture);
		public static string Message_FileUploadedSuccessfully => ResourceManager.GetString(nameof(Message_FileUploadedSuccessfully), Culture);
		public static string Message_GracePeriodExceeded => ResourceManager.GetString(nameof(Message_GracePeriodExceeded), Culture);
		public static string Message_InvalidLicense => ResourceManager.GetString(nameof(Message_InvalidLicense), Culture);
		public static string Message_LicenseServiceActivationFailed => ResourceManager.GetString(nameof(Message_LicenseServiceActivationFailed), Culture);
		public static string Message_NoQuaviRioZipFileWasFound => ResourceManager.GetString(nameof(Message_NoQuaviRioZipFileWasFound), Culture);
		public static string Message_OneOfTheCrossSectionsWasEmpty => ResourceManager.GetString(nameof(Message_OneOfTheCrossSectionsWasEmpty), Culture);
		/// <summary>
		/// The key is this identifier exactly as spelled, so editing the property name here or the
		/// entry name in the resx alone breaks the match and yields null.
		/// </summary>
		public static string Message_OrderIDIsACumpolsoryField => ResourceManager.GetString(nameof(Message_OrderIDIsACumpolsoryField), Culture);
		public static string Message_PleaseEnterClinicID => ResourceManager.GetString(nameof(Message_PleaseEnterClinicID), Culture);
		public static string Message_PleaseEnterLicenseKey => ResourceManager.GetString(nameof(Message_PleaseEnterLicenseKey), Culture);
		public static string Message_PleaseEnterValidShoeSizeValue => ResourceManager.GetString(nameof(Message_PleaseEnterValidShoeSizeValue), Culture);
		public static string Message_PleaseSelectAFileToOpen => ResourceManager.GetString(nameof(Message_PleaseSelectAFileToOpen), Culture);
		public static string Message_PleaseSelectLeftOrRightFoot => ResourceManager.GetString(nameof(Message_PleaseSelectLeftOrRightFoot), Culture);
		public static string Message_SelectMeshFileInArchive => ResourceManager.GetString(nameof(Message_SelectMeshFileInArchive), Culture);
		public static string Message_TrimmingFailedUnexpectedly => ResourceManager.GetString(nameof(Message_TrimmingFailedUnexpectedly), Culture);
		public static string Message_UnableToImportInsole => ResourceManager.GetString(nameof(Message_UnableToImportInsole), Culture);
		public static string Message_UnsupportedFileContent => ResourceManager.GetString(nameof(Message_UnsupportedFileContent), Culture);
		public static string Message_UnsupportedFileExtension => ResourceManager.GetString(nameof(Message_UnsupportedFileExtension), Culture);
		public static string Message_UploadFailedPleaseCheckConnection => ResourceManager.GetString(nameof(Message_UploadFailedPleaseCheckConnection), Culture);
		public static string Message_UploadWasCanceled => ResourceManager.GetString(nameof(Message_UploadWasCanceled), Culture);
		public static string ScanMessage_UploadCompleted => ResourceManager.GetString(nameof(ScanMessage_UploadCompleted), Culture);
		public static string ViewCommon_Back => ResourceManager.GetString(nameof(ViewCommon_Back), Culture);
		public static string ViewCommon_Bottom => ResourceManager.GetString(nameof(ViewCommon_Bottom), Culture);
		public static string ViewCommon_Front => ResourceManager.GetString(nameof(ViewCommon_Front), Culture);
		public static string ViewCommon_Top => ResourceManager.GetString(nameof(ViewCommon_Top), Culture);
		public static string ViewTechnical_Lateral => ResourceManager.GetString(nameof(ViewTechnical_Lateral), Culture);
		public static string ViewTechnical_Medial => ResourceManager.GetString(nameof(ViewTechnical_Medial), Culture);
		public static string View_XNeg => ResourceManager.GetString(nameof(View_XNeg), Culture);
		public static string View_XPos => ResourceManager.GetString(nameof(View_XPos), Culture);
		public static string View_YNeg => ResourceManager.GetString(nameof(View_YNeg), Culture);
		public static string View_YPos => ResourceManager.GetString(nameof(View_YPos), Culture);
		public static string View_ZNeg => ResourceManager.GetString(nameof(View_ZNeg), Culture);
		public static string View_ZPos => ResourceManager.GetString(nameof(View_ZPos), Culture);

		/// <summary>
		/// GetObject returns object, so the cast throws InvalidCastException if the entry holds
		/// another type; a missing entry gives null, which the cast passes through as a null
		/// Bitmap.
		/// </summary>
		public static Bitmap GearSmall => (Bitmap)ResourceManager.GetObject(nameof(GearSmall), Culture);
		/// <summary>
		/// Same lookup as GearSmall: the key is the property name, and the entry must hold a Bitmap
		/// for the cast to succeed.
		/// </summary>
		public static Bitmap Open => (Bitmap)ResourceManager.GetObject(nameof(Open), Culture);
	}
}
