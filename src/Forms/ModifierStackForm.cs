/*
 * Tool window showing the modifiers of a ModifierStack in a checked list, one row per modifier in
 * stack order. The rows are rebuilt when the stack raises ModifiersChanged or its list reports an
 * added or deleted item. Ticking a row sets that modifier's Enabled. The buttons pass the selected
 * row's index to the stack's RemoveAt, InsertionMove and BeginEdit, and then reselect a row. Every
 * handler treats a row index as a modifier index, so the rows must stay in step with the stack.
 */
using System;
using System.Windows.Forms;
using QuaviRio.Modification;

namespace QuaviRio.Forms
{
    /// <summary>
    /// Tool window listing the modifier stack of the active piece: each row can be enabled or
    /// disabled (its box), edited, moved up or down, or removed, all through the ModifierStack's own
    /// members.
    /// Closing only hides it, since MainForm toggles Visible.
    /// </summary>
    public class ModifierStackForm : Form
    {
        public Panel MainPanel;
        private CheckedListBox modifiersList;
        private FlowLayoutPanel buttonPanel;
        private Button editButton;
        private Button upButton;
        private Button downButton;
        private Button removeButton;

        private ModifierStack modifierStack;
        /// <summary>
        /// Set while the rows are rebuilt, so any ItemCheck raised by adding ticked rows is not
        /// written back to the modifiers.
        /// </summary>
        private bool filling;

        /// <summary>
        /// Moves both subscriptions from the old stack to the new one, so a replaced stack no
        /// longer rebuilds this view. It then rebuilds at once; null leaves the list empty.
        /// </summary>
        public ModifierStack ModifierStack
        {
            get => modifierStack;
            set
            {
                if (modifierStack != null)
                {
                    modifierStack.ModifiersChanged -= ModifierStack_ModifiersChanged;
                    modifierStack.Modifiers.ListChanged -= Modifiers_ListChanged;
                }
                modifierStack = value;
                if (modifierStack != null)
                {
                    modifierStack.ModifiersChanged += ModifierStack_ModifiersChanged;
                    modifierStack.Modifiers.ListChanged += Modifiers_ListChanged;
                }
                UpdateModifiersView();
            }
        }

        public int RowCount => modifiersList.Items.Count;

        public ModifierStackForm(MainForm mf)
        {
            InitializeComponent();
            // Owned by MainForm, so it stays above that window and is minimised with it.
            Owner = mf;
        }

        /// <summary>Re-reads the rows from the stack: name, description and the enabled box of each modifier.</summary>
        public void UpdateModifiersView()
        {
            // The selection is kept across the rebuild by index and clamped to the new last row.
            // For example, with row 4 of 5 selected and one modifier gone, row 3 is selected. With
            // no rows, Select gets -1 and only the buttons are refreshed.
            int index = modifiersList.SelectedIndex;
            filling = true;
            modifiersList.BeginUpdate();
            modifiersList.Items.Clear();
            if (modifierStack != null)
                foreach (Modifier m in modifierStack.Modifiers)
                    modifiersList.Items.Add(string.IsNullOrEmpty(m.Description) ? m.AgentDisplayName : m.AgentDisplayName + " - " + m.Description, m.Enabled);
            modifiersList.EndUpdate();
            filling = false;
            Select(Math.Min(index, modifiersList.Items.Count - 1));
        }

        private void Select(int index)
        {
            if (index >= 0 && index < modifiersList.Items.Count)
                modifiersList.SelectedIndex = index;
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            int i = modifiersList.SelectedIndex;
            int count = modifierStack?.Modifiers.Count ?? 0;
            // Rows above FirstMovable can be neither removed nor moved, and Up is off where it
            // would carry a row above FirstMovable. For example, with FirstMovable 1, four rows
            // and row 1 selected, Remove and Down are on and Up is off.
            bool movable = modifierStack != null && i >= modifierStack.FirstMovable && i < count;
            // Without a stack, count is 0, so the index checks fail before the indexer is reached.
            editButton.Enabled = i >= 0 && i < count && (modifierStack.Modifiers[i].Flags & ModifierFlags.NotEditable) == 0;
            removeButton.Enabled = movable;
            upButton.Enabled = movable && i - 1 >= modifierStack.FirstMovable;
            downButton.Enabled = movable && i + 1 < count;
        }

        private void ModifierStack_ModifiersChanged(object sender, EventArgs e)
        {
            UpdateModifiersView();
        }

        /// <summary>The stack adds and removes modifiers without reporting ModifiersChanged; the list itself does.</summary>
        private void Modifiers_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            // Other kinds of list change, such as an item being changed in place, do not rebuild
            // the rows.
            if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemAdded || e.ListChangedType == System.ComponentModel.ListChangedType.ItemDeleted)
                UpdateModifiersView();
        }

        private async void removeButton_Click(object sender, EventArgs e)
        {
            int i = modifiersList.SelectedIndex;
            await modifierStack.RemoveAt(i);
            // Runs after the removal has finished and keeps the same index, clamped to the last
            // row, so the following modifier becomes selected.
            Select(Math.Min(i, modifiersList.Items.Count - 1));
        }

        private async void upButton_Click(object sender, EventArgs e)
        {
            int i = modifiersList.SelectedIndex;
            await modifierStack.InsertionMove(i, i - 1);
            // Runs after the awaited move, so the moved modifier stays selected at its new index.
            Select(i - 1);
        }

        private async void downButton_Click(object sender, EventArgs e)
        {
            int i = modifiersList.SelectedIndex;
            await modifierStack.InsertionMove(i, i + 1);
            Select(i + 1);
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            modifierStack.BeginEdit(modifiersList.SelectedIndex);
        }

        private void modifiersList_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // The stack reacts to the modifier's own Enabled change.
            if (!filling)
                modifierStack.Modifiers[e.Index].Enabled = e.NewValue == CheckState.Checked;
        }

        private void modifiersList_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a close by the user is turned into Hide, which keeps the form and its stack
            // subscriptions alive. Closes for other reasons go ahead as usual.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.MainPanel = new System.Windows.Forms.Panel();
            this.modifiersList = new System.Windows.Forms.CheckedListBox();
            this.buttonPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.editButton = new System.Windows.Forms.Button();
            this.upButton = new System.Windows.Forms.Button();
            this.downButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this.MainPanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPanel
            // 
            this.MainPanel.Controls.Add(this.modifiersList);
            this.MainPanel.Controls.Add(this.buttonPanel);
            this.MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainPanel.Name = "MainPanel";
            this.MainPanel.TabIndex = 0;
            // 
            // modifiersList
            // 
            this.modifiersList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.modifiersList.FormattingEnabled = true;
            this.modifiersList.IntegralHeight = false;
            this.modifiersList.Name = "modifiersList";
            this.modifiersList.TabIndex = 0;
            this.modifiersList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.modifiersList_ItemCheck);
            this.modifiersList.SelectedIndexChanged += new System.EventHandler(this.modifiersList_SelectedIndexChanged);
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
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
