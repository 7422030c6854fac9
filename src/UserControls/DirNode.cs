/*
 * A tree node for a directory that stores its path and display name and labels itself with the
 * display name passed through the DirFormat template imported from ModifierPicker.
 */
using System.Windows.Forms;

using static QuaviRio.UserControls.ModifierPicker;

namespace QuaviRio.UserControls
{
    public class DirNode : TreeNode
    {
        public string DirPath
        {
            get;
            private set;
        }

        public string DirDisplayName
        {
            get;
            private set;
        }

        public DirNode(string path, string displayName)
        {
            DirPath = path;
            DirDisplayName = displayName;

            // The label is built only here; the name's setter is private, so it is never rebuilt
            // later.
            Text = string.Format(DirFormat, DirDisplayName);
        }
    }
}
