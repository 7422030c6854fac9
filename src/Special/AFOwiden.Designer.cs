namespace QuaviRio.Special
{
    partial class AFOwiden
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vinduekode genereret af Designer

        /// <summary>
        /// Påkrævet metode til designer support - ret ikke
        /// indholdet i denne metode med kodeeditoren.
        /// </summary>
        private void InitializeComponent()
        {
            this.FormLabel = new System.Windows.Forms.Label();
            this.ApplyLabel = new System.Windows.Forms.Label();
            this.FormNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.BaseTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.AnkelCheckBox = new System.Windows.Forms.CheckBox();
            this.CalfNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.CalfLabel = new System.Windows.Forms.Label();
            this.AnkelLabel = new System.Windows.Forms.Label();
            this.ButtonsTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.FarLabel = new System.Windows.Forms.Label();
            this.ToeLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.FormNumericUpDown)).BeginInit();
            this.BaseTableLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CalfNumericUpDown)).BeginInit();
            this.ButtonsTableLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // FormLabel
            // 
            this.FormLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.FormLabel.AutoSize = true;
            this.FormLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.FormLabel.Location = new System.Drawing.Point(181, 5);
            this.FormLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 7);
            this.FormLabel.Name = "FormLabel";
            this.FormLabel.Size = new System.Drawing.Size(29, 15);
            this.FormLabel.TabIndex = 3;
            this.FormLabel.Text = "mm";
            this.FormLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ApplyLabel
            // 
            this.ApplyLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ApplyLabel.AutoSize = true;
            this.ApplyLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ApplyLabel.Location = new System.Drawing.Point(3, 5);
            this.ApplyLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 7);
            this.ApplyLabel.Name = "ApplyLabel";
            this.ApplyLabel.Size = new System.Drawing.Size(106, 15);
            this.ApplyLabel.TabIndex = 3;
            this.ApplyLabel.Text = "Heel and Toe Width";
            this.ApplyLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FormNumericUpDown
            // 
            this.FormNumericUpDown.Location = new System.Drawing.Point(115, 3);
            this.FormNumericUpDown.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.FormNumericUpDown.Name = "FormNumericUpDown";
            this.FormNumericUpDown.Size = new System.Drawing.Size(60, 23);
            this.FormNumericUpDown.TabIndex = 4;
            this.FormNumericUpDown.ValueChanged += new System.EventHandler(this.AnkelNumericUpDown_ValueChanged);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.okButton.Location = new System.Drawing.Point(71, 4);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.cancelButton.Location = new System.Drawing.Point(156, 4);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // BaseTableLayout
            // 
            this.BaseTableLayout.AutoSize = true;
            this.BaseTableLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BaseTableLayout.ColumnCount = 4;
            this.BaseTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.BaseTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.BaseTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.BaseTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.BaseTableLayout.Controls.Add(this.FormLabel, 2, 0);
            this.BaseTableLayout.Controls.Add(this.ApplyLabel, 0, 0);
            this.BaseTableLayout.Controls.Add(this.FormNumericUpDown, 1, 0);
            this.BaseTableLayout.Controls.Add(this.AnkelCheckBox, 3, 1);
            this.BaseTableLayout.Controls.Add(this.CalfNumericUpDown, 1, 1);
            this.BaseTableLayout.Controls.Add(this.CalfLabel, 2, 1);
            this.BaseTableLayout.Controls.Add(this.AnkelLabel, 0, 1);
            this.BaseTableLayout.Controls.Add(this.ButtonsTableLayout, 1, 2);
            this.BaseTableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BaseTableLayout.Location = new System.Drawing.Point(3, 3);
            this.BaseTableLayout.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.BaseTableLayout.Name = "BaseTableLayout";
            this.BaseTableLayout.RowCount = 3;
            this.BaseTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.BaseTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.BaseTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.BaseTableLayout.Size = new System.Drawing.Size(352, 91);
            this.BaseTableLayout.TabIndex = 8;
            // 
            // AnkelCheckBox
            // 
            this.AnkelCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.AnkelCheckBox.AutoSize = true;
            this.AnkelCheckBox.Checked = true;
            this.AnkelCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.AnkelCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.AnkelCheckBox.Location = new System.Drawing.Point(216, 33);
            this.AnkelCheckBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.AnkelCheckBox.Name = "AnkelCheckBox";
            this.AnkelCheckBox.Size = new System.Drawing.Size(100, 19);
            this.AnkelCheckBox.TabIndex = 6;
            this.AnkelCheckBox.Text = "Same as ankle";
            this.AnkelCheckBox.UseVisualStyleBackColor = true;
            this.AnkelCheckBox.CheckedChanged += new System.EventHandler(this.AnkelCheckBox_CheckedChanged);
            // 
            // CalfNumericUpDown
            // 
            this.CalfNumericUpDown.Enabled = false;
            this.CalfNumericUpDown.Location = new System.Drawing.Point(115, 32);
            this.CalfNumericUpDown.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            -2147483648});
            this.CalfNumericUpDown.Name = "CalfNumericUpDown";
            this.CalfNumericUpDown.Size = new System.Drawing.Size(60, 23);
            this.CalfNumericUpDown.TabIndex = 0;
            this.CalfNumericUpDown.ValueChanged += new System.EventHandler(this.CalfNumericUpDown_ValueChanged);
            // 
            // CalfLabel
            // 
            this.CalfLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.CalfLabel.AutoSize = true;
            this.CalfLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.CalfLabel.Location = new System.Drawing.Point(181, 34);
            this.CalfLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 7);
            this.CalfLabel.Name = "CalfLabel";
            this.CalfLabel.Size = new System.Drawing.Size(29, 15);
            this.CalfLabel.TabIndex = 3;
            this.CalfLabel.Text = "mm";
            this.CalfLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // AnkelLabel
            // 
            this.AnkelLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.AnkelLabel.AutoSize = true;
            this.AnkelLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.AnkelLabel.Location = new System.Drawing.Point(3, 34);
            this.AnkelLabel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 7);
            this.AnkelLabel.Name = "AnkelLabel";
            this.AnkelLabel.Size = new System.Drawing.Size(99, 15);
            this.AnkelLabel.TabIndex = 3;
            this.AnkelLabel.Text = "Ankle widening:";
            this.AnkelLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ButtonsTableLayout
            // 
            this.ButtonsTableLayout.ColumnCount = 2;
            this.BaseTableLayout.SetColumnSpan(this.ButtonsTableLayout, 3);
            this.ButtonsTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 63.91304F));
            this.ButtonsTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 36.08696F));
            this.ButtonsTableLayout.Controls.Add(this.cancelButton, 1, 0);
            this.ButtonsTableLayout.Controls.Add(this.okButton, 0, 0);
            this.ButtonsTableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ButtonsTableLayout.Location = new System.Drawing.Point(115, 61);
            this.ButtonsTableLayout.Name = "ButtonsTableLayout";
            this.ButtonsTableLayout.RowCount = 1;
            this.ButtonsTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.ButtonsTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.ButtonsTableLayout.Size = new System.Drawing.Size(234, 30);
            this.ButtonsTableLayout.TabIndex = 7;
            // 
            // FarLabel
            // 
            this.FarLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.FarLabel.Location = new System.Drawing.Point(129, 35);
            this.FarLabel.Name = "FarLabel";
            this.FarLabel.Size = new System.Drawing.Size(100, 23);
            this.FarLabel.TabIndex = 6;
            // 
            // ToeLabel
            // 
            this.ToeLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.ToeLabel.Location = new System.Drawing.Point(6, 35);
            this.ToeLabel.Name = "ToeLabel";
            this.ToeLabel.Size = new System.Drawing.Size(100, 23);
            this.ToeLabel.TabIndex = 7;
            // 
            // AFOwiden
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(358, 97);
            this.Controls.Add(this.BaseTableLayout);
            this.Controls.Add(this.FarLabel);
            this.Controls.Add(this.ToeLabel);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AFOwiden";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Toe/Heel width";
            ((System.ComponentModel.ISupportInitialize)(this.FormNumericUpDown)).EndInit();
            this.BaseTableLayout.ResumeLayout(false);
            this.BaseTableLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CalfNumericUpDown)).EndInit();
            this.ButtonsTableLayout.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label FormLabel;
        private System.Windows.Forms.Label ApplyLabel;
        private System.Windows.Forms.NumericUpDown FormNumericUpDown;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TableLayoutPanel BaseTableLayout;
        private System.Windows.Forms.CheckBox AnkelCheckBox;
        private System.Windows.Forms.NumericUpDown CalfNumericUpDown;
        private System.Windows.Forms.Label CalfLabel;
        private System.Windows.Forms.Label AnkelLabel;
        private System.Windows.Forms.Label FarLabel;
        private System.Windows.Forms.Label ToeLabel;
        private System.Windows.Forms.TableLayoutPanel ButtonsTableLayout;
    }
}
