using System.IO;

namespace QuaviRio
{
    /// <summary>
    /// Names the image settings window compares texture and material names with, and the image
    /// file types it lists. The texture and material names are those of MagicFileNames and
    /// MaterialNames.
    /// </summary>
    public static class AppConst
    {
        public const string VIRTUAL_IMAGE_FILE_NAME = MagicFileNames.ProjectedImage;
        public const string INSOLE_EXT = MagicFileNames.DefaultImage;
        public const string FOOT_EXT = MagicFileNames.FootDefaultImage;

        public const string DM_INSOLE_WITH_VIRTUAL = MaterialNames.Projection;
        public const string DM_INSOLE_WITH_IMAGE = MaterialNames.InsoleAux;
        public const string FM_INSOLE_WITH_IMAGE = MaterialNames.FootAux;

        public const string JPG_EXT = ".jpg";
        public const string JPEG_EXT = ".jpeg";
        public const string PNG_EXT = ".png";
        public const string BITMAP_EXT = ".bmp";
        public const string FILE_FILTER_FOR_DIPLAYING_JPEG_PNG_BITMAP_FILES_IN_OPEN_FILE_DIALOG =
            "Image files (*.jpg;*.jpeg;*.png;*.bmp)|*.jpg;*.jpeg;*.png;*.bmp";

        public static readonly string PATH_SEPARATOR = Path.DirectorySeparatorChar.ToString();
        public const string DPI_FORMAT = "{0:0.###}";
    }
}
