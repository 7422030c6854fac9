/*
 * Shows two trees side by side: the left lists .txt files found under four fixed category folders
 * below a per-user application-data directory, and the right holds an ordered list picked from
 * them. Entries reach the right tree by the add button, right-click, double-click or dragging, and
 * leave it by the remove button, the Delete key, right-click or double-click. Up and down buttons
 * and dragging reorder it. Serialize and Deserialize turn the right tree into and from a
 * '|'-joined string of paths relative to that directory. OnShown and OnHidden are passed to
 * MyOnShowHide at load: the first rebuilds the left tree and restores its expanded folders, the
 * second writes them to a state file.
 */
using QuaviRio.Modification;
using QuaviRio.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using static QuaviRio.Utility.Extensions;
using static QuaviRio.Utility.Utils;

namespace QuaviRio.UserControls
{
    public class ModifierPicker : UserControl
    {
        /// <summary>
        /// File name of the saved expansion state, resolved under AppDataSubDir by
        /// MakePathAbsolute; it holds one DirPath per line.
        /// </summary>
        public const string ExpansionStateFile = ".expansionstate";
        public static string DirFormat = "{0}";

        public static string AppData = 
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        /// <summary>
        /// Root for every stored relative path: the category folders, the paths in the serialized
        /// string and the state file all live below it.
        /// </summary>
        public static string AppDataSubDir = 
            Path.Combine(AppData, "Jalterex", "FotAppen");

        /// <summary>
        /// Two-pixel line placed inside selectedTree during a drag to mark where the dropped entry
        /// will be inserted.
        /// </summary>
        Label dropIndicator;
        /// <summary>
        /// Cached list of expanded DirPath values. It stays null until the file is read or a save
        /// happens, and while it is set RestoreExpansionState does not touch the disk.
        /// </summary>
        string[] expansionState;

        private IContainer components;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button moveDownButton;
        private System.Windows.Forms.Button moveUpButton;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.Label selectedLabel;
        private System.Windows.Forms.Label availableLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Panel orderButtonsPanel;
        private System.Windows.Forms.TreeView availableTree;
        private System.Windows.Forms.Panel addButtonPanel;
        private System.Windows.Forms.TreeView selectedTree;

        #region Where the magic happens

        /// <summary>
        /// Strips AppDataSubDir plus the one separator after it, so the path must start with that
        /// directory; e.g. AppDataSubDir + "\01_cad\a.txt" gives "01_cad\a.txt", while a shorter
        /// string makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string MakePathRelative(string path) =>
            path.Substring(AppDataSubDir.Length + 1) ??
            throw new InvalidOperationException();
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string MakePathAbsolute(string path) =>
            Path.Combine(AppDataSubDir, path);
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModifierPicker()
        {
            InitializeComponent();

            // Drawn in the tree's text color and hidden until SelectedTree_DragOver positions it.
            dropIndicator = new Label()
            {
                Text = "",
                AutoSize = false,
                Height = 2,
                Visible = false,
                BackColor = selectedTree.ForeColor
            };
            // Added as a child of selectedTree so that its Bounds, copied from node bounds in
            // DragOver, are in the tree's client coordinates.
            selectedTree.Controls.Add(dropIndicator);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // In the designer no show or hide handlers are attached, so the file system is not
            // read or written at design time.
            if (DesignMode) return;
            this.MyOnShowHide(OnShown, OnHidden);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnShown(object sender, EventArgs e)
        {
            // Restoring has to follow Populate because it matches saved paths against the freshly
            // built nodes; the update bracket keeps the tree from redrawing until both are done.
            availableTree.BeginUpdate();
            Populate();

            RestoreExpansionState();
            availableTree.EndUpdate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnHidden(object sender, EventArgs e) => SaveExpansionState();

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SaveExpansionState()
        {
            // Refreshes the in-memory cache as well as the file, so the next OnShown restores from
            // memory.
            expansionState = availableTree.Nodes.GetExpansionState<DirNode, string>(node => node.DirPath);
            var stateFileName = MakePathAbsolute(ExpansionStateFile);
            using var fileStream = 
                new FileStream(stateFileName, FileMode.OpenOrCreate);
            using var sw = new StreamWriter(fileStream);
            foreach (var line in expansionState) sw.WriteLine(line);
            // Flushed first so that Position counts every byte written before the length is
            // trimmed.
            sw.Flush();
            // OpenOrCreate does not truncate, so this cuts off any tail left over from a longer
            // earlier file.
            fileStream.SetLength(fileStream.Position);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void RestoreExpansionState()
        {
            if (expansionState is null)
            {
                var stateFileName = MakePathAbsolute(ExpansionStateFile);
                // A missing file means nothing has been saved yet: the cache stays null and no
                // node is expanded. Other IO errors propagate to the caller.
                try { expansionState = File.ReadAllLines(stateFileName); }
                catch (FileNotFoundException) { expansionState = null; return; }
            }

            availableTree.Nodes.SetExpansionState<DirNode, string>(node => node.DirPath, expansionState);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Serialize()
        {
            var sb = new StringBuilder();
            // Only top-level FileNode entries count, in on-screen order; e.g. entries
            // "01_cad\a.txt" and "02_body\b.txt" give "01_cad\a.txt|02_body\b.txt", and an empty
            // list gives "".
            var arr = selectedTree.Nodes.OfType<FileNode>().ToArray();

            for (int i = 0; i < arr.Length; i++)
            {
                if (i > 0) sb.Append('|');
                var node = arr[i];
                sb.Append(node.FilePath);
            }

            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Deserialize(string s)
        {
            selectedTree.Nodes.Clear();
            selectedTree.BeginUpdate();

            // An empty string means an empty list; without this check Split would yield one empty
            // path and add a blank entry.
            if (s != "")
            {
                foreach (string path in s.Split('|'))
                {
                    string folder = AddAgentName(path);
                    FileNode fileNode = new FileNode(path, folder);
                    selectedTree.Nodes.Add(fileNode);
                }
            }

            // Entries whose file is gone are kept but painted red, so the list survives a
            // Serialize round trip unchanged.
            foreach (FileNode fileNode in selectedTree.Nodes.OfType<FileNode>())
            {
                bool exists = File.Exists(MakePathAbsolute(fileNode.FilePath));
                fileNode.ForeColor = exists ? selectedTree.ForeColor : Color.Red;
            }

            if (selectedTree.Nodes.Count > 0)
                selectedTree.Nodes[0].EnsureVisible();

            selectedTree.EndUpdate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Populate()
        {
            // Fixed category folders, created when missing, so the left tree has these four roots
            // even on a fresh profile.
            string[] arr = new[] { "01_cad", "02_body", "03_make", "04_mod" };
            availableTree.Nodes.Clear();
            availableTree.BeginUpdate();

            foreach (string S in arr)
            {
                string folder = Path.Combine(AppDataSubDir, S);
                Directory.CreateDirectory(folder);

                // The category folders are not "<Agent>_presets" folders, so they show their own name.
                string agentName = S;

                // Roots use the bare category name as their DirPath, which matches what
                // MakePathRelative gives for deeper folders, so saved expansion keys line up
                // across every level.
                DirNode parent = new DirNode(S, agentName);
                availableTree.Nodes.Add(parent);
                PopulateDirectory(parent, folder, agentName);
            }

            if (availableTree.Nodes.Count > 0)
                availableTree.Nodes[0].EnsureVisible();

            availableTree.EndUpdate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void PopulateDirectory(DirNode parent, string folder, string agentName)
        {
            // Depth-first: subfolders are added and filled before the files of this level, and
            // only *.txt files are listed. Each file node gets the category name passed down from
            // Populate, not its own folder name.
            var directories = Directory.EnumerateDirectories(folder);
            var getFiles = Directory.EnumerateFiles(folder, "*.txt");

            foreach (var dir in directories)
            {
                // A folder node's DirPath is its path relative to AppDataSubDir; its text is just
                // the last folder name.
                var nextDir = new DirNode(MakePathRelative(dir), Path.GetFileName(dir));
                parent.Nodes.Add(nextDir);
                PopulateDirectory(nextDir, dir, agentName);
            }

            foreach (var file in getFiles)
            {
                var fileNode2 = new FileNode(MakePathRelative(file), agentName, true);
                parent.Nodes.Add(fileNode2);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddButton_Click(object sender, EventArgs e)
        {
            if (availableTree.SelectedNode is FileNode fr)
            {
                // Appends an entry built from the picked node at the end of the list; the left
                // tree keeps its own node.
                var fileNode = FileNode.FromOther(fr, default);
                selectedTree.Nodes.Add(fileNode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void RemoveButton_Click(object sender, EventArgs e) =>
            RemoveSelectedNode();
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RemoveSelectedNode()
        {
            if (selectedTree.SelectedNode is { } sNode)
            {
                // The index is read before removal so the selection moves to the entry that slid
                // into that slot, or to the new last entry; e.g. removing index 2 of 3 selects
                // index 1, and an emptied list clears the selection.
                int i = sNode.Index;
                sNode.Remove();
                var coll = selectedTree.Nodes;
                int count = coll.Count;
                selectedTree.SelectedNode = i < count ? coll[i] : count > 0 ? coll[count - 1] : null;
                selectedTree.Focus();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void MoveUpButton_Click(object sender, EventArgs e)
        {
            if (selectedTree.SelectedNode is not { } sNode) return;
            int i = sNode.Index;
            // Index 0 cannot move up, and -1 means the node is not in the list.
            if (i == -1 || i < 1) return;
            sNode.Remove();
            // Removal shifts later entries up, so inserting at i - 1 puts the node directly above
            // its former upper neighbor.
            selectedTree.Nodes.Insert(i - 1, sNode);
            selectedTree.SelectedNode = sNode;
            selectedTree.Focus();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void MoveDownButton_Click(object sender, EventArgs e)
        {
            if (selectedTree.SelectedNode is not { } sNode) return;
            int i = sNode.Index;
            int count = selectedTree.Nodes.Count;
            // The last index cannot move down; e.g. with 3 entries only indexes 0 and 1 pass.
            // After removal the count is 2, so inserting at i + 1 is at most the end.
            if (i == -1 || i > count - 2) return;
            sNode.Remove();
            selectedTree.Nodes.Insert(i + 1, sNode);
            selectedTree.SelectedNode = sNode;
            selectedTree.Focus();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AvailableTree_BeforeSelect(object sender, TreeViewCancelEventArgs e) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AvailableTree_AfterSelect(object sender, TreeViewEventArgs e) =>
            addButton.Enabled = availableTree.SelectedNode is FileNode;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SelectedTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Enables buttons by position: remove when anything is selected, up unless at the top,
            // down unless at the bottom.
            int index = selectedTree.SelectedNode is null ? -1 : selectedTree.SelectedNode.Index;
            int count = selectedTree.Nodes.Count;

            removeButton.Enabled = index != -1;
            moveUpButton.Enabled = index > 0;
            moveDownButton.Enabled = index != -1 && index < count - 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AvailableTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (e.Node is not FileNode fr) return;

                // Right-clicking a file both selects it on the left and appends it on the right,
                // selecting the new entry.
                availableTree.SelectedNode = e.Node;
                var fileNode = FileNode.FromOther(fr, default);
                selectedTree.Nodes.Add(fileNode);
                selectedTree.SelectedNode = fileNode;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AvailableTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (e.Node is not FileNode fr) return;

                availableTree.SelectedNode = e.Node;
                var fileNode = FileNode.FromOther(fr, default);
                selectedTree.Nodes.Add(fileNode);
                selectedTree.SelectedNode = fileNode;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SelectedTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Removes the clicked entry directly, whichever entry was selected before.
                e.Node.Remove();
                selectedTree.SelectedNode = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SelectedTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                e.Node.Remove();
                selectedTree.SelectedNode = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SelectedTree_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Delete)
                RemoveSelectedNode();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string AddAgentName(string s)
        {
            string path = s;
            // Returns the text before the first separator, the category folder; e.g.
            // "02_body\x\y.txt" gives "02_body", and a path without a separator is returned whole.
            int index = path.IndexOf(Path.DirectorySeparatorChar);
            string folder = index != -1 ? path.Substring(0, index) : path;
            // As in Populate, the category folder is the name shown.
            return folder;
        }

        #region Drag & Drop Events

        /// <summary>
        /// Wrapper whose type marks drags started in this control; DragOver and DragDrop accept
        /// only data of this type.
        /// </summary>
        class FileDragData
        {
            public FileNode DraggedNode;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public FileDragData(FileNode node) { DraggedNode = node; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SelectedTree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (e.Item is FileNode fileNode)
                {
                    selectedTree.SelectedNode = fileNode;

                    // A move works in two steps: the drop handler inserts a new node, and once
                    // DoDragDrop returns with Move in the result the original is removed here.
                    var dragResult = DoDragDrop
                        (new FileDragData(fileNode), DragDropEffects.Move | DragDropEffects.Scroll);

                    if ((dragResult & DragDropEffects.Move) != 0)
                        fileNode.Remove();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AvailableTree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (e.Item is FileNode fileNode)
                {
                    availableTree.SelectedNode = fileNode;

                    // Copy only, so the left tree keeps its node.
                    DoDragDrop
                        (new FileDragData(fileNode), DragDropEffects.Copy | DragDropEffects.Scroll);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SelectedTree_DragOver(object sender, DragEventArgs e)
        {
            if (e.AllowedEffect != 0 && e.Data.GetDataPresent(typeof(FileDragData)))
            {
                e.Effect = e.AllowedEffect;
                // Half a row height is added so the probe lands on the row below when the cursor
                // is in a row's lower half; e.g. with ItemHeight 16, pointing 10 pixels into row 3
                // probes row 4, marking the gap above row 4. The Y clamp keeps the probe inside
                // the tree.
                var point = selectedTree.PointToClient(new Point(e.X, e.Y + selectedTree.ItemHeight / 2));
                point.Y = point.Y.Clamp(0, selectedTree.Height);
                var p1 = selectedTree.GetNodeAt(point);
                if (p1 != null)
                {
                    var rectangle1 = p1.Bounds;
                    rectangle1.Height = 2;
                    rectangle1.Width = selectedTree.Width - rectangle1.X - 2;
                    // Shifted up one pixel except on the first row so the line sits across the gap
                    // between rows.
                    if (p1.Index > 0) rectangle1.Y -= 1;
                    dropIndicator.Bounds = rectangle1;
                    dropIndicator.Visible = true;
                }
                else if (selectedTree.Nodes.Count > 0)
                {
                    // Past the last entry the line goes at that entry's bottom edge, meaning
                    // append.
                    var node = selectedTree.Nodes[selectedTree.Nodes.Count - 1];
                    var rectangle2 = node.Bounds;
                    rectangle2.Y += rectangle2.Height;
                    rectangle2.Height = 2;
                    rectangle2.Width = selectedTree.Width - rectangle2.X - 2;
                    rectangle2.Y -= 1;
                    dropIndicator.Bounds = rectangle2;
                    dropIndicator.Visible = true;
                }
                else dropIndicator.Visible = false;
            }
            else e.Effect = DragDropEffects.None;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SelectedTree_DragDrop(object sender, DragEventArgs e)
        {
            // The effect matches the allowed effect only when DragOver accepted the data.
            if (e.Effect == e.AllowedEffect && e.Data.GetDataPresent(typeof(FileDragData)))
            {
                var fileNode1 = 
                    ((FileDragData)e.Data.GetData(typeof(FileDragData))).DraggedNode;
                var point = selectedTree.PointToClient(new Point(e.X, e.Y + selectedTree.ItemHeight / 2));
                point.Y = point.Y.Clamp(0, selectedTree.Height);
                var node = selectedTree.GetNodeAt(point);
                dropIndicator.Visible = false;
                TreeNode newNode;
                // A drag from within the list yields a node from cc and a drag from the left tree
                // one from FromOther; either way a new node is inserted here.
                if (fileNode1.TreeView == selectedTree)
                    newNode = fileNode1.cc();
                else
                    newNode = FileNode.FromOther(fileNode1, default);

                // No node under the probe means append at the end, otherwise insert before that
                // node, matching the line DragOver drew.
                selectedTree.Nodes.Insert(node?.Index ?? selectedTree.Nodes.Count, newNode);
                selectedTree.SelectedNode = newNode;
            }
        }

        /// <summary>
        /// Hides the marker when the drag leaves without dropping.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SelectedTree_DragLeave(object sender, EventArgs e) { dropIndicator.Visible = false; }

        #endregion Drag & Drop Events

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Releases designer-created components only on explicit disposal.
            if (disposing && (components != null)) { components.Dispose(); }

            base.Dispose(disposing);
        }

        #endregion Where the magic happens

        #region Autogenerated Shit
        /// <summary>
        /// Text, layout and sizes come from the resource file under the keys given here. Only
        /// selectedTree has AllowDrop set, so it is the only drop target, and the handlers above
        /// are tied to the trees and buttons by the event wiring below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModifierPicker));
            addButton = new System.Windows.Forms.Button();
            moveDownButton = new System.Windows.Forms.Button();
            moveUpButton = new System.Windows.Forms.Button();
            removeButton = new System.Windows.Forms.Button();
            panel1 = new System.Windows.Forms.Panel();
            flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            selectedLabel = new System.Windows.Forms.Label();
            availableLabel = new System.Windows.Forms.Label();
            tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            orderButtonsPanel = new System.Windows.Forms.Panel();
            availableTree = new System.Windows.Forms.TreeView();
            addButtonPanel = new System.Windows.Forms.Panel();
            selectedTree = new System.Windows.Forms.TreeView();
            tableLayoutPanel.SuspendLayout();
            orderButtonsPanel.SuspendLayout();
            addButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "TuK07bkfvC");
            this.addButton.FlatAppearance.BorderSize = 0;
            this.addButton.Name = "TuK07bkfvC";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // moveDownButton
            // 
            resources.ApplyResources(this.moveDownButton, "id90uPriOJ");
            this.moveDownButton.FlatAppearance.BorderSize = 0;
            this.moveDownButton.Name = "id90uPriOJ";
            this.moveDownButton.UseVisualStyleBackColor = true;
            this.moveDownButton.Click += new System.EventHandler(this.MoveDownButton_Click);
            // 
            // moveUpButton
            // 
            resources.ApplyResources(this.moveUpButton, "Np40HDpVNy");
            this.moveUpButton.FlatAppearance.BorderSize = 0;
            this.moveUpButton.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ButtonShadow;
            this.moveUpButton.Name = "Np40HDpVNy";
            this.moveUpButton.UseVisualStyleBackColor = true;
            this.moveUpButton.Click += new System.EventHandler(this.MoveUpButton_Click);
            // 
            // removeButton
            // 
            resources.ApplyResources(this.removeButton, "XTT0W8H8do");
            this.removeButton.FlatAppearance.BorderSize = 0;
            this.removeButton.Name = "XTT0W8H8do";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.RemoveButton_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "pj00FRJIGc");
            this.panel1.Name = "pj00FRJIGc";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "cfe0ZOn98X");
            this.flowLayoutPanel1.Name = "cfe0ZOn98X";
            // 
            // flowLayoutPanel2
            // 
            resources.ApplyResources(this.flowLayoutPanel2, "I3e0QPuBE3");
            this.flowLayoutPanel2.Name = "I3e0QPuBE3";
            // 
            // selectedLabel
            // 
            resources.ApplyResources(this.selectedLabel, "tFH0zUF0lA");
            this.selectedLabel.Name = "tFH0zUF0lA";
            // 
            // availableLabel
            // 
            resources.ApplyResources(this.availableLabel, "LZWeCs1Iy6");
            this.availableLabel.Name = "LZWeCs1Iy6";
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "OqVeGnDkey");
            this.tableLayoutPanel.Controls.Add(this.orderButtonsPanel, 1, 3);
            this.tableLayoutPanel.Controls.Add(this.selectedLabel, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.availableLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.availableTree, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.addButtonPanel, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.selectedTree, 1, 1);
            this.tableLayoutPanel.Name = "OqVeGnDkey";
            // 
            // orderButtonsPanel
            // 
            resources.ApplyResources(this.orderButtonsPanel, "wk9eS83pXQ");
            this.orderButtonsPanel.Controls.Add(this.moveDownButton);
            this.orderButtonsPanel.Controls.Add(this.moveUpButton);
            this.orderButtonsPanel.Controls.Add(this.removeButton);
            this.orderButtonsPanel.Name = "wk9eS83pXQ";
            // 
            // availableTree
            // 
            resources.ApplyResources(this.availableTree, "wP1enayp83");
            this.availableTree.Name = "wP1enayp83";
            this.tableLayoutPanel.SetRowSpan(this.availableTree, 2);
            this.availableTree.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.AvailableTree_ItemDrag);
            this.availableTree.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.AvailableTree_BeforeSelect);
            this.availableTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.AvailableTree_AfterSelect);
            this.availableTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.AvailableTree_NodeMouseClick);
            this.availableTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.AvailableTree_NodeMouseDoubleClick);
            // 
            // addButtonPanel
            // 
            resources.ApplyResources(this.addButtonPanel, "c1eeOv8cue");
            this.addButtonPanel.Controls.Add(this.addButton);
            this.addButtonPanel.Name = "c1eeOv8cue";
            // 
            // selectedTree
            // 
            this.selectedTree.AllowDrop = true;
            resources.ApplyResources(this.selectedTree, "CrJegQQsTe");
            this.selectedTree.FullRowSelect = true;
            this.selectedTree.Name = "CrJegQQsTe";
            this.tableLayoutPanel.SetRowSpan(this.selectedTree, 2);
            this.selectedTree.ShowLines = false;
            this.selectedTree.ShowPlusMinus = false;
            this.selectedTree.ShowRootLines = false;
            this.selectedTree.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.SelectedTree_ItemDrag);
            this.selectedTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.SelectedTree_AfterSelect);
            this.selectedTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.SelectedTree_NodeMouseClick);
            this.selectedTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.SelectedTree_NodeMouseDoubleClick);
            this.selectedTree.DragDrop += new System.Windows.Forms.DragEventHandler(this.SelectedTree_DragDrop);
            this.selectedTree.DragOver += new System.Windows.Forms.DragEventHandler(this.SelectedTree_DragOver);
            this.selectedTree.DragLeave += new System.EventHandler(this.SelectedTree_DragLeave);
            this.selectedTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SelectedTree_KeyDown);
            // 
            // ModifierPicker
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tableLayoutPanel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.flowLayoutPanel2);
            resources.ApplyResources(this, "$this");
            this.Name = "ModifierPicker";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.orderButtonsPanel.ResumeLayout(false);
            this.addButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
