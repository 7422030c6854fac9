/*
 * Builds a drop-down file picker whose menu is rebuilt from disk on each button click. The button
 * walks the folder tree under RootDirectory using the patterns derived from FileFilter. Each menu
 * item carries its full path in Tag, and picking one updates SelectedFile and the text box before
 * raising the event. Setting SelectedFile or TextBoxText in code raises nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QuaviRio.Utility.Controls
{
    /// <summary>
    /// A text box with a drop-down button. The button opens a menu of the files under
    /// RootDirectory that match FileFilter, each folder a sub-menu; picking one sets SelectedFile
    /// and the text (the file name without extension) and raises FilePickedFromMenu.
    /// </summary>
    public class CascadingFilePicker : UserControl
    {
        public class FileItemEventArgs : EventArgs
        {
            public readonly string FileName;

            public FileItemEventArgs(string fileName)
            {
                FileName = fileName;
            }
        }

        private TextBox textBox;
        private Button dropButton;
        private ContextMenuStrip menu;

        public event EventHandler<FileItemEventArgs> FilePickedFromMenu;

        /// <summary>An open-dialog filter ("Text files|*.txt") or bare patterns ("*.txt;*.cmed").</summary>
        public string FileFilter { get; set; } = "*.*";

        public string RootDirectory { get; set; }

        public string SelectedFile { get; set; }

        public string TextBoxText
        {
            get => textBox.Text;
            set => textBox.Text = value;
        }

        public CascadingFilePicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// For example, "Insoles|*.cmed;*.stl" gives { "*.cmed", "*.stl" }, while a null or empty
        /// filter, or one with only separators, falls back to "*.*".
        /// </summary>
        private string[] Patterns()
        {
            string filter = FileFilter ?? "";
            // In the "description|pattern" form the patterns follow the last separator.
            int bar = filter.LastIndexOf('|');
            string patterns = bar >= 0 ? filter.Substring(bar + 1) : filter;
            var result = patterns.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToArray();
            return result.Length > 0 ? result : new[] { "*.*" };
        }

        private void AddItems(ToolStripItemCollection items, string folder, string[] patterns)
        {
            // Sub-folders come first, sorted by path, and are filled recursively; a sub-menu is
            // kept only if something was added below it, so branches without matching files
            // disappear.
            foreach (string dir in Directory.GetDirectories(folder).OrderBy(d => d))
            {
                var sub = new ToolStripMenuItem(Path.GetFileName(dir));
                AddItems(sub.DropDownItems, dir, patterns);
                if (sub.DropDownItems.Count > 0)
                    items.Add(sub);
            }
            // A file matching more than one pattern is listed once because of Distinct; files are
            // sorted by full path.
            foreach (string file in patterns.SelectMany(p => Directory.GetFiles(folder, p)).Distinct().OrderBy(f => f))
            {
                var item = new ToolStripMenuItem(Path.GetFileNameWithoutExtension(file)) { Tag = file };
                item.Click += MenuItem_Click;
                items.Add(item);
            }
        }

        private void MenuItem_Click(object sender, EventArgs e)
        {
            // The Tag set in AddItems holds the full path, while the item's text shows only the
            // name.
            string file = (string)((ToolStripItem)sender).Tag;
            SelectedFile = file;
            TextBoxText = Path.GetFileNameWithoutExtension(file);
            FilePickedFromMenu?.Invoke(this, new FileItemEventArgs(file));
        }

        private void dropButton_Click(object sender, EventArgs e)
        {
            // Clearing first keeps items from piling up across clicks; with a missing root or no
            // matches the menu stays empty and is not shown.
            menu.Items.Clear();
            if (!string.IsNullOrEmpty(RootDirectory) && Directory.Exists(RootDirectory))
                AddItems(menu.Items, RootDirectory, Patterns());
            if (menu.Items.Count > 0)
                menu.Show(dropButton, 0, dropButton.Height);
        }

        private void InitializeComponent()
        {
            this.textBox = new System.Windows.Forms.TextBox();
            this.dropButton = new System.Windows.Forms.Button();
            this.menu = new System.Windows.Forms.ContextMenuStrip();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox.Name = "textBox";
            this.textBox.TabIndex = 0;
            // 
            // dropButton
            // 
            this.dropButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.dropButton.Name = "dropButton";
            this.dropButton.Size = new System.Drawing.Size(24, 20);
            this.dropButton.TabIndex = 1;
            this.dropButton.Text = "▼";
            this.dropButton.UseVisualStyleBackColor = true;
            this.dropButton.Click += new System.EventHandler(this.dropButton_Click);
            // 
            // menu
            // 
            this.menu.Name = "menu";
            // 
            // CascadingFilePicker
            // 
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.dropButton);
            this.Name = "CascadingFilePicker";
            this.Size = new System.Drawing.Size(200, 22);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
