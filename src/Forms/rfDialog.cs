using System;
using System.Windows.Forms;

namespace QuaviRio.Forms
{
    /// <summary>
    /// Open-file dialog for one kind of file (foot or insole scan, 3D import, RTF order note).
    /// formSetupForOpen limits it to one extension ("" for any); FileName is the picked file.
    /// </summary>
    public class rfDialog : IDisposable
    {
        public enum fileType { FOOT_3D, INSOLE_3D, IMPORT_3D, RTF }

        private readonly OpenFileDialog dialog = new OpenFileDialog();

        public string FileName => dialog.FileName;

        public rfDialog(fileType type)
        {
            switch (type)
            {
                case fileType.FOOT_3D: dialog.Title = "Open foot scan"; break;
                case fileType.INSOLE_3D: dialog.Title = "Open insole"; break;
                case fileType.IMPORT_3D: dialog.Title = "Import 3D file"; break;
                case fileType.RTF: dialog.Title = "Open order note"; break;
            }
        }

        public void formSetupForOpen(string extension)
        {
            dialog.CheckFileExists = true;
            dialog.Multiselect = false;
            dialog.Filter = extension == "" ? "All files (*.*)|*.*"
                : string.Format("{0} files (*.{1})|*.{1}", extension.ToUpperInvariant(), extension.ToLowerInvariant());
        }

        public DialogResult ShowDialog() => dialog.ShowDialog();

        public void Dispose() => dialog.Dispose();
    }
}
