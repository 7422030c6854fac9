/*
 * A tree node for a file that labels itself either by bare file name or by the formatted display
 * name plus the path's tail. FromOther and Clone rebuild the node, so the label is recomputed.
 */
using System;
using System.IO;
using System.Windows.Forms;
using static QuaviRio.UserControls.ModifierPicker;

namespace QuaviRio.UserControls
{
    public class FileNode : TreeNode
    {
        public readonly string FilePath, DisplayName;
        public readonly bool FileNameOnly, ShowExtension;

        public FileNode(string path, string agentDisplayName, bool fileNameOnly = false, bool showExtension = false)
        {
            FilePath = path;
            DisplayName = agentDisplayName;
            FileNameOnly = fileNameOnly;
            ShowExtension = showExtension;
            // For "C:\x\y.txt", fileNameOnly gives "y.txt"; otherwise the formatted name is
            // followed by "\x\y.txt". That second form needs a separator in the path, because
            // IndexOf returning -1 makes Substring throw.
            var text = fileNameOnly
                ? Path.GetFileName(path)
                : $"{string.Format(DirFormat, DisplayName)}{path.Substring(path.IndexOf(Path.DirectorySeparatorChar))}";
            // Without showExtension the text is cut at the last dot, so "a\b.txt" becomes "a\b";
            // with no dot, the text is kept whole.
            text = showExtension || text.LastIndexOf('.') < 0 ? text : text.Substring(0, text.LastIndexOf('.'));
            base.Text = text;
        }

        public static FileNode FromOther(FileNode other, bool fileNameOnly, bool showExtension = false) =>
            new FileNode(other.FilePath, other.DisplayName, fileNameOnly, showExtension);

        /// <summary>
        /// The copy is built through the constructor with the stored flags, so its child nodes are
        /// not carried over.
        /// </summary>
        public override object Clone() => new FileNode(FilePath, DisplayName, FileNameOnly, ShowExtension);
    }
}
