using System;
using System.Windows.Forms;
using QuaviRio.Modification;

namespace QuaviRio.Forms
{
    /// <summary>
    /// Tool window listing the modifier stack of the active piece: each row can be enabled or
    /// disabled, edited, moved up or down, or removed, all through the ModifierStack's own methods.
    /// Closing only hides it, since MainForm toggles Visible.
    /// </summary>
    public class ModifierStackForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        public Panel MainPanel;
        private DataGridView modifiersGrid;
        private DataGridViewCheckBoxColumn enabledColumn;
        private DataGridViewTextBoxColumn nameColumn;
        private DataGridViewTextBoxColumn descriptionColumn;
        private FlowLayoutPanel buttonPanel;
        private Button editButton;
        private Button upButton;
        private Button downButton;
        private Button removeButton;

        private ModifierStack modifierStack;

        public ModifierStack ModifierStack
        {
            get => modifierStack;
            set
            {
                if (modifierStack != null)
                    modifierStack.ModifiersChanged -= ModifierStack_ModifiersChanged;
                modifierStack = value;
                if (modifierStack != null)
                    modifierStack.ModifiersChanged += ModifierStack_ModifiersChanged;
                modifiersGrid.DataSource = modifierStack?.Modifiers;
                UpdateButtons();
            }
        }

        public int RowCount => modifiersGrid.RowCount;

        public ModifierStackForm(MainForm mf)
        {
            InitializeComponent();
            Owner = mf;
        }

        /// <summary>Re-reads the rows from the stack, e.g. after the list was changed without events.</summary>
        public void UpdateModifiersView()
        {
            int index = SelectedIndex;
            modifiersGrid.DataSource = null;
            modifiersGrid.DataSource = modifierStack?.Modifiers;
            Select(index);
        }

        private int SelectedIndex => modifiersGrid.CurrentRow?.Index ?? -1;

        private void Select(int index)
        {
            if (index >= 0 && index < modifiersGrid.RowCount)
                modifiersGrid.CurrentCell = modifiersGrid.Rows[index].Cells[nameColumn.Index];
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            int i = SelectedIndex;
            int count = modifierStack?.Modifiers.Count ?? 0;
            bool movable = modifierStack != null && i >= modifierStack.FirstMovable && i < count;
            editButton.Enabled = i >= 0 && i < count && (modifierStack.Modifiers[i].Flags & ModifierFlags.NotEditable) == 0;
            removeButton.Enabled = movable;
            upButton.Enabled = movable && i - 1 >= modifierStack.FirstMovable;
            downButton.Enabled = movable && i + 1 < count;
        }

        private void ModifierStack_ModifiersChanged(object sender, EventArgs e)
        {
            UpdateModifiersView();
        }

        private async void removeButton_Click(object sender, EventArgs e)
        {
            int i = SelectedIndex;
            await modifierStack.RemoveAt(i);
            Select(Math.Min(i, modifiersGrid.RowCount - 1));
        }

        private async void upButton_Click(object sender, EventArgs e)
        {
            int i = SelectedIndex;
            await modifierStack.InsertionMove(i, i - 1);
            Select(i - 1);
        }

        private async void downButton_Click(object sender, EventArgs e)
        {
            int i = SelectedIndex;
            await modifierStack.InsertionMove(i, i + 1);
            Select(i + 1);
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            modifierStack.BeginEdit(SelectedIndex);
        }

        private void modifiersGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // The Enabled box is committed at once, so the stack sees the toggle on the click.
            if (modifiersGrid.IsCurrentCellDirty && modifiersGrid.CurrentCell.OwningColumn == enabledColumn)
                modifiersGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void modifiersGrid_SelectionChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.MainPanel = new System.Windows.Forms.Panel();
            this.modifiersGrid = new System.Windows.Forms.DataGridView();
            this.enabledColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.descriptionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.editButton = new System.Windows.Forms.Button();
            this.upButton = new System.Windows.Forms.Button();
            this.downButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this.MainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.modifiersGrid)).BeginInit();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.Controls.Add(this.modifiersGrid);
            this.MainPanel.Controls.Add(this.buttonPanel);
            this.MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainPanel.Name = "MainPanel";
            this.MainPanel.TabIndex = 0;
            // 
            // modifiersGrid
            // 
            this.modifiersGrid.AllowUserToAddRows = false;
            this.modifiersGrid.AllowUserToDeleteRows = false;
            this.modifiersGrid.AllowUserToResizeRows = false;
            this.modifiersGrid.AutoGenerateColumns = false;
            this.modifiersGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.modifiersGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.enabledColumn,
            this.nameColumn,
            this.descriptionColumn});
            this.modifiersGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.modifiersGrid.MultiSelect = false;
            this.modifiersGrid.Name = "modifiersGrid";
            this.modifiersGrid.RowHeadersVisible = false;
            this.modifiersGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.modifiersGrid.TabIndex = 0;
            this.modifiersGrid.CurrentCellDirtyStateChanged += new System.EventHandler(this.modifiersGrid_CurrentCellDirtyStateChanged);
            this.modifiersGrid.SelectionChanged += new System.EventHandler(this.modifiersGrid_SelectionChanged);
            // 
            // enabledColumn
            // 
            this.enabledColumn.DataPropertyName = "Enabled";
            this.enabledColumn.FillWeight = 20F;
            this.enabledColumn.HeaderText = "On";
            this.enabledColumn.Name = "enabledColumn";
            // 
            // nameColumn
            // 
            this.nameColumn.DataPropertyName = "AgentDisplayName";
            this.nameColumn.FillWeight = 80F;
            this.nameColumn.HeaderText = "Modifier";
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            // 
            // descriptionColumn
            // 
            this.descriptionColumn.DataPropertyName = "Description";
            this.descriptionColumn.HeaderText = "Description";
            this.descriptionColumn.Name = "descriptionColumn";
            // 
            // buttonPanel
            // 
            this.buttonPanel.AutoSize = true;
            this.buttonPanel.Controls.Add(this.editButton);
            this.buttonPanel.Controls.Add(this.upButton);
            this.buttonPanel.Controls.Add(this.downButton);
            this.buttonPanel.Controls.Add(this.removeButton);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.TabIndex = 1;
            // 
            // editButton
            // 
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(60, 23);
            this.editButton.TabIndex = 0;
            this.editButton.Text = "Edit";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // upButton
            // 
            this.upButton.Name = "upButton";
            this.upButton.Size = new System.Drawing.Size(60, 23);
            this.upButton.TabIndex = 1;
            this.upButton.Text = "Up";
            this.upButton.UseVisualStyleBackColor = true;
            this.upButton.Click += new System.EventHandler(this.upButton_Click);
            // 
            // downButton
            // 
            this.downButton.Name = "downButton";
            this.downButton.Size = new System.Drawing.Size(60, 23);
            this.downButton.TabIndex = 2;
            this.downButton.Text = "Down";
            this.downButton.UseVisualStyleBackColor = true;
            this.downButton.Click += new System.EventHandler(this.downButton_Click);
            // 
            // removeButton
            // 
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new System.Drawing.Size(60, 23);
            this.removeButton.TabIndex = 3;
            this.removeButton.Text = "Remove";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // ModifierStackForm
            // 
            this.ClientSize = new System.Drawing.Size(300, 260);
            this.Controls.Add(this.MainPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "ModifierStackForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Modifiers";
            this.MainPanel.ResumeLayout(false);
            this.MainPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.modifiersGrid)).EndInit();
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
