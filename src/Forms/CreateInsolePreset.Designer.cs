namespace QuaviRio.Forms
{
    partial class CreateInsolePreset
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateInsolePreset));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.mainFlowLayoutPanel = new QuaviRio.Utility.Controls.BetterFlowLayoutPanel();
            this.headerLabel = new System.Windows.Forms.Label();
            this.lengthScalingGroupBox = new QuaviRio.Utility.BetterGroupBox();
            this.shoeSizeTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.shoeSizeNumericUpDown = new QuaviRio.Utility.BetterNumericUpDown();
            this.shoeSizeRangeCheckBox = new System.Windows.Forms.CheckBox();
            this.shoeSizeCheckBox = new System.Windows.Forms.CheckBox();
            this.shoeSizeRangePanel = new System.Windows.Forms.Panel();
            this.shoeSizeRangeSeparatorLabel = new System.Windows.Forms.Label();
            this.shoeSizeMinNumericUpDown = new QuaviRio.Utility.BetterNumericUpDown();
            this.shoeSizeMaxNumericUpDown = new QuaviRio.Utility.BetterNumericUpDown();
            this.lengthIn2DimensionsRadioButton = new System.Windows.Forms.RadioButton();
            this.archLengthRiehleRadioButton = new System.Windows.Forms.RadioButton();
            this.heightScalingGroupBox = new QuaviRio.Utility.BetterGroupBox();
            this.heightAtLastCopRadioButton = new System.Windows.Forms.RadioButton();
            this.heightInMedialSideRadioButton = new System.Windows.Forms.RadioButton();
            this.widthScalingGroupBox = new QuaviRio.Utility.BetterGroupBox();
            this.marginsGroupBox = new QuaviRio.Utility.BetterGroupBox();
            this.marginsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.forefootMarginLabel = new System.Windows.Forms.Label();
            this.rearfootMarginPanel = new System.Windows.Forms.Panel();
            this.rearfootMarginUnitLabel = new System.Windows.Forms.Label();
            this.rearfootMarginNumericUpDown = new QuaviRio.Utility.BetterNumericUpDown();
            this.forefootMarginPanel = new System.Windows.Forms.Panel();
            this.forefootMarginUnitLabel = new System.Windows.Forms.Label();
            this.forefootMarginNumericUpDown = new QuaviRio.Utility.BetterNumericUpDown();
            this.rearfootMarginLabel = new System.Windows.Forms.Label();
            this.widthAtSpecificLocationsRadioButton = new System.Windows.Forms.RadioButton();
            this.widthAtAllBoundingBoxesRadioButton = new System.Windows.Forms.RadioButton();
            this.widthAtEndOfSomeBoundingBoxesRadioButton = new System.Windows.Forms.RadioButton();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.mainFlowLayoutPanel.SuspendLayout();
            this.lengthScalingGroupBox.SuspendLayout();
            this.shoeSizeTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.shoeSizeNumericUpDown)).BeginInit();
            this.shoeSizeRangePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.shoeSizeMinNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.shoeSizeMaxNumericUpDown)).BeginInit();
            this.heightScalingGroupBox.SuspendLayout();
            this.widthScalingGroupBox.SuspendLayout();
            this.marginsGroupBox.SuspendLayout();
            this.marginsTableLayoutPanel.SuspendLayout();
            this.rearfootMarginPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rearfootMarginNumericUpDown)).BeginInit();
            this.forefootMarginPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.forefootMarginNumericUpDown)).BeginInit();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "GhS9YX04Ei");
            this.okButton.Name = "GhS9YX04Ei";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "Okc9LaBvUx");
            this.cancelButton.Name = "Okc9LaBvUx";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // mainFlowLayoutPanel
            // 
            resources.ApplyResources(this.mainFlowLayoutPanel, "uFV9Zk53Is");
            this.mainFlowLayoutPanel.Controls.Add(this.headerLabel);
            this.mainFlowLayoutPanel.Controls.Add(this.lengthScalingGroupBox);
            this.mainFlowLayoutPanel.Controls.Add(this.heightScalingGroupBox);
            this.mainFlowLayoutPanel.Controls.Add(this.widthScalingGroupBox);
            this.mainFlowLayoutPanel.Controls.Add(this.buttonPanel);
            this.mainFlowLayoutPanel.Name = "uFV9Zk53Is";
            this.mainFlowLayoutPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.mainFlowLayoutPanel_Paint);
            // 
            // headerLabel
            // 
            resources.ApplyResources(this.headerLabel, "GIN91cqdmk");
            this.headerLabel.Name = "GIN91cqdmk";
            this.headerLabel.Tag = "header";
            // 
            // lengthScalingGroupBox
            // 
            resources.ApplyResources(this.lengthScalingGroupBox, "HcC9TIVgyy");
            this.lengthScalingGroupBox.Controls.Add(this.shoeSizeTableLayoutPanel);
            this.lengthScalingGroupBox.Controls.Add(this.lengthIn2DimensionsRadioButton);
            this.lengthScalingGroupBox.Controls.Add(this.archLengthRiehleRadioButton);
            this.lengthScalingGroupBox.Name = "HcC9TIVgyy";
            this.lengthScalingGroupBox.TabStop = false;
            this.lengthScalingGroupBox.Tag = "radioButtonGroup";
            // 
            // shoeSizeTableLayoutPanel
            // 
            resources.ApplyResources(this.shoeSizeTableLayoutPanel, "u8nESiJE71");
            this.shoeSizeTableLayoutPanel.Controls.Add(this.shoeSizeNumericUpDown, 1, 0);
            this.shoeSizeTableLayoutPanel.Controls.Add(this.shoeSizeRangeCheckBox, 0, 1);
            this.shoeSizeTableLayoutPanel.Controls.Add(this.shoeSizeCheckBox, 0, 0);
            this.shoeSizeTableLayoutPanel.Controls.Add(this.shoeSizeRangePanel, 1, 1);
            this.shoeSizeTableLayoutPanel.Name = "u8nESiJE71";
            // 
            // shoeSizeNumericUpDown
            // 
            resources.ApplyResources(this.shoeSizeNumericUpDown, "c6Y9vCCIni");
            this.shoeSizeNumericUpDown.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.shoeSizeNumericUpDown.Name = "c6Y9vCCIni";
            // 
            // shoeSizeRangeCheckBox
            // 
            resources.ApplyResources(this.shoeSizeRangeCheckBox, "I9w9dbI9it");
            this.shoeSizeRangeCheckBox.Name = "I9w9dbI9it";
            this.shoeSizeRangeCheckBox.UseVisualStyleBackColor = true;
            this.shoeSizeRangeCheckBox.CheckedChanged += new System.EventHandler(this.shoeSizeRangeCheckBox_CheckedChanged);
            this.shoeSizeRangeCheckBox.EnabledChanged += new System.EventHandler(this.shoeSizeRangeCheckBox_CheckedChanged);
            // 
            // shoeSizeCheckBox
            // 
            resources.ApplyResources(this.shoeSizeCheckBox, "K5L9bstyOH");
            this.shoeSizeCheckBox.AutoCheck = false;
            this.shoeSizeCheckBox.Name = "K5L9bstyOH";
            this.shoeSizeCheckBox.UseVisualStyleBackColor = true;
            this.shoeSizeCheckBox.CheckStateChanged += new System.EventHandler(this.shoeSizeCheckBox_CheckStateChanged);
            this.shoeSizeCheckBox.Click += new System.EventHandler(this.shoeSizeCheckBox_Click);
            // 
            // shoeSizeRangePanel
            // 
            resources.ApplyResources(this.shoeSizeRangePanel, "N129sJZ60P");
            this.shoeSizeRangePanel.Controls.Add(this.shoeSizeRangeSeparatorLabel);
            this.shoeSizeRangePanel.Controls.Add(this.shoeSizeMinNumericUpDown);
            this.shoeSizeRangePanel.Controls.Add(this.shoeSizeMaxNumericUpDown);
            this.shoeSizeRangePanel.Name = "N129sJZ60P";
            // 
            // shoeSizeRangeSeparatorLabel
            // 
            resources.ApplyResources(this.shoeSizeRangeSeparatorLabel, "rEq9KOnmrW");
            this.shoeSizeRangeSeparatorLabel.Name = "rEq9KOnmrW";
            // 
            // shoeSizeMinNumericUpDown
            // 
            resources.ApplyResources(this.shoeSizeMinNumericUpDown, "GQn92aQtYr");
            this.shoeSizeMinNumericUpDown.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.shoeSizeMinNumericUpDown.Name = "GQn92aQtYr";
            // 
            // shoeSizeMaxNumericUpDown
            // 
            resources.ApplyResources(this.shoeSizeMaxNumericUpDown, "ly894jRppu");
            this.shoeSizeMaxNumericUpDown.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.shoeSizeMaxNumericUpDown.Name = "ly894jRppu";
            // 
            // lengthIn2DimensionsRadioButton
            // 
            resources.ApplyResources(this.lengthIn2DimensionsRadioButton, "qmv9AnsBWg");
            this.lengthIn2DimensionsRadioButton.Checked = true;
            this.lengthIn2DimensionsRadioButton.Name = "qmv9AnsBWg";
            this.lengthIn2DimensionsRadioButton.TabStop = true;
            this.lengthIn2DimensionsRadioButton.UseVisualStyleBackColor = true;
            // 
            // archLengthRiehleRadioButton
            // 
            resources.ApplyResources(this.archLengthRiehleRadioButton, "V8U9B6g4Go");
            this.archLengthRiehleRadioButton.Name = "V8U9B6g4Go";
            this.archLengthRiehleRadioButton.UseVisualStyleBackColor = true;
            this.archLengthRiehleRadioButton.CheckedChanged += new System.EventHandler(this.archLengthRiehleRadioButton_CheckedChanged);
            // 
            // heightScalingGroupBox
            // 
            resources.ApplyResources(this.heightScalingGroupBox, "ReP9HqCQ5o");
            this.heightScalingGroupBox.Controls.Add(this.heightAtLastCopRadioButton);
            this.heightScalingGroupBox.Controls.Add(this.heightInMedialSideRadioButton);
            this.heightScalingGroupBox.Name = "ReP9HqCQ5o";
            this.heightScalingGroupBox.TabStop = false;
            this.heightScalingGroupBox.Tag = "radioButtonGroup";
            // 
            // heightAtLastCopRadioButton
            // 
            resources.ApplyResources(this.heightAtLastCopRadioButton, "akp9W0dEnl");
            this.heightAtLastCopRadioButton.Checked = true;
            this.heightAtLastCopRadioButton.Name = "akp9W0dEnl";
            this.heightAtLastCopRadioButton.TabStop = true;
            this.heightAtLastCopRadioButton.UseVisualStyleBackColor = false;
            // 
            // heightInMedialSideRadioButton
            // 
            resources.ApplyResources(this.heightInMedialSideRadioButton, "dKX9FxtcdJ");
            this.heightInMedialSideRadioButton.Name = "dKX9FxtcdJ";
            this.heightInMedialSideRadioButton.UseVisualStyleBackColor = false;
            // 
            // widthScalingGroupBox
            // 
            resources.ApplyResources(this.widthScalingGroupBox, "UMG9tG4bMn");
            this.widthScalingGroupBox.Controls.Add(this.marginsGroupBox);
            this.widthScalingGroupBox.Controls.Add(this.widthAtSpecificLocationsRadioButton);
            this.widthScalingGroupBox.Controls.Add(this.widthAtAllBoundingBoxesRadioButton);
            this.widthScalingGroupBox.Controls.Add(this.widthAtEndOfSomeBoundingBoxesRadioButton);
            this.widthScalingGroupBox.Name = "UMG9tG4bMn";
            this.widthScalingGroupBox.TabStop = false;
            this.widthScalingGroupBox.Tag = "radioButtonGroup";
            // 
            // marginsGroupBox
            // 
            resources.ApplyResources(this.marginsGroupBox, "doIEGtvQiP");
            this.marginsGroupBox.Controls.Add(this.marginsTableLayoutPanel);
            this.marginsGroupBox.Name = "doIEGtvQiP";
            this.marginsGroupBox.TabStop = false;
            // 
            // marginsTableLayoutPanel
            // 
            resources.ApplyResources(this.marginsTableLayoutPanel, "SpdEndAjVs");
            this.marginsTableLayoutPanel.Controls.Add(this.forefootMarginLabel, 0, 0);
            this.marginsTableLayoutPanel.Controls.Add(this.rearfootMarginPanel, 1, 1);
            this.marginsTableLayoutPanel.Controls.Add(this.forefootMarginPanel, 1, 0);
            this.marginsTableLayoutPanel.Controls.Add(this.rearfootMarginLabel, 0, 1);
            this.marginsTableLayoutPanel.Name = "SpdEndAjVs";
            // 
            // forefootMarginLabel
            // 
            resources.ApplyResources(this.forefootMarginLabel, "S2V933sLIe");
            this.forefootMarginLabel.Name = "S2V933sLIe";
            // 
            // rearfootMarginPanel
            // 
            resources.ApplyResources(this.rearfootMarginPanel, "qh29xXj8it");
            this.rearfootMarginPanel.Controls.Add(this.rearfootMarginUnitLabel);
            this.rearfootMarginPanel.Controls.Add(this.rearfootMarginNumericUpDown);
            this.rearfootMarginPanel.Name = "qh29xXj8it";
            // 
            // rearfootMarginUnitLabel
            // 
            resources.ApplyResources(this.rearfootMarginUnitLabel, "zrR9zYkNJ3");
            this.rearfootMarginUnitLabel.Name = "zrR9zYkNJ3";
            // 
            // rearfootMarginNumericUpDown
            // 
            resources.ApplyResources(this.rearfootMarginNumericUpDown, "g7F9PkWSSU");
            this.rearfootMarginNumericUpDown.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.rearfootMarginNumericUpDown.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            -2147483648});
            this.rearfootMarginNumericUpDown.Name = "g7F9PkWSSU";
            // 
            // forefootMarginPanel
            // 
            resources.ApplyResources(this.forefootMarginPanel, "EkX9M92d17");
            this.forefootMarginPanel.Controls.Add(this.forefootMarginUnitLabel);
            this.forefootMarginPanel.Controls.Add(this.forefootMarginNumericUpDown);
            this.forefootMarginPanel.Name = "EkX9M92d17";
            // 
            // forefootMarginUnitLabel
            // 
            resources.ApplyResources(this.forefootMarginUnitLabel, "kikECyUlCx");
            this.forefootMarginUnitLabel.Name = "kikECyUlCx";
            // 
            // forefootMarginNumericUpDown
            // 
            resources.ApplyResources(this.forefootMarginNumericUpDown, "jeY9RO3rOv");
            this.forefootMarginNumericUpDown.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.forefootMarginNumericUpDown.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            -2147483648});
            this.forefootMarginNumericUpDown.Name = "jeY9RO3rOv";
            // 
            // rearfootMarginLabel
            // 
            resources.ApplyResources(this.rearfootMarginLabel, "EdQ9mQXMxt");
            this.rearfootMarginLabel.Name = "EdQ9mQXMxt";
            // 
            // widthAtSpecificLocationsRadioButton
            // 
            resources.ApplyResources(this.widthAtSpecificLocationsRadioButton, "SXy9705xqu");
            this.widthAtSpecificLocationsRadioButton.Checked = true;
            this.widthAtSpecificLocationsRadioButton.Name = "SXy9705xqu";
            this.widthAtSpecificLocationsRadioButton.TabStop = true;
            this.widthAtSpecificLocationsRadioButton.UseVisualStyleBackColor = true;
            // 
            // widthAtAllBoundingBoxesRadioButton
            // 
            resources.ApplyResources(this.widthAtAllBoundingBoxesRadioButton, "xsb9ukrTov");
            this.widthAtAllBoundingBoxesRadioButton.Name = "xsb9ukrTov";
            this.widthAtAllBoundingBoxesRadioButton.UseVisualStyleBackColor = true;
            // 
            // widthAtEndOfSomeBoundingBoxesRadioButton
            // 
            resources.ApplyResources(this.widthAtEndOfSomeBoundingBoxesRadioButton, "BrU9lYl95Z");
            this.widthAtEndOfSomeBoundingBoxesRadioButton.Name = "BrU9lYl95Z";
            this.widthAtEndOfSomeBoundingBoxesRadioButton.UseVisualStyleBackColor = true;
            // 
            // buttonPanel
            // 
            resources.ApplyResources(this.buttonPanel, "snj9QoujMo");
            this.buttonPanel.Controls.Add(this.okButton);
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Name = "snj9QoujMo";
            this.buttonPanel.Tag = "flowBreak";
            // 
            // CreateInsolePreset
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.mainFlowLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateInsolePreset";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.mainFlowLayoutPanel.ResumeLayout(false);
            this.mainFlowLayoutPanel.PerformLayout();
            this.lengthScalingGroupBox.ResumeLayout(false);
            this.lengthScalingGroupBox.PerformLayout();
            this.shoeSizeTableLayoutPanel.ResumeLayout(false);
            this.shoeSizeTableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.shoeSizeNumericUpDown)).EndInit();
            this.shoeSizeRangePanel.ResumeLayout(false);
            this.shoeSizeRangePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.shoeSizeMinNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.shoeSizeMaxNumericUpDown)).EndInit();
            this.heightScalingGroupBox.ResumeLayout(false);
            this.heightScalingGroupBox.PerformLayout();
            this.widthScalingGroupBox.ResumeLayout(false);
            this.widthScalingGroupBox.PerformLayout();
            this.marginsGroupBox.ResumeLayout(false);
            this.marginsGroupBox.PerformLayout();
            this.marginsTableLayoutPanel.ResumeLayout(false);
            this.marginsTableLayoutPanel.PerformLayout();
            this.rearfootMarginPanel.ResumeLayout(false);
            this.rearfootMarginPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rearfootMarginNumericUpDown)).EndInit();
            this.forefootMarginPanel.ResumeLayout(false);
            this.forefootMarginPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.forefootMarginNumericUpDown)).EndInit();
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton lengthIn2DimensionsRadioButton;
        private System.Windows.Forms.RadioButton widthAtEndOfSomeBoundingBoxesRadioButton;
        private System.Windows.Forms.Label rearfootMarginLabel;
        private System.Windows.Forms.Label forefootMarginLabel;
        private System.Windows.Forms.Label headerLabel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.ToolTip toolTip;
        private Utility.BetterNumericUpDown rearfootMarginNumericUpDown;
        private Utility.BetterNumericUpDown forefootMarginNumericUpDown;
        private System.Windows.Forms.RadioButton archLengthRiehleRadioButton;
        private Utility.BetterNumericUpDown shoeSizeNumericUpDown;
        private System.Windows.Forms.CheckBox shoeSizeCheckBox;
        private System.Windows.Forms.Panel forefootMarginPanel;
        private System.Windows.Forms.Panel rearfootMarginPanel;
        private System.Windows.Forms.Panel shoeSizeRangePanel;
        private System.Windows.Forms.CheckBox shoeSizeRangeCheckBox;
        private Utility.BetterNumericUpDown shoeSizeMaxNumericUpDown;
        private System.Windows.Forms.Label shoeSizeRangeSeparatorLabel;
        private Utility.BetterNumericUpDown shoeSizeMinNumericUpDown;
        private Utility.BetterGroupBox lengthScalingGroupBox;
        private Utility.BetterGroupBox widthScalingGroupBox;
        private System.Windows.Forms.RadioButton widthAtSpecificLocationsRadioButton;
        private System.Windows.Forms.RadioButton widthAtAllBoundingBoxesRadioButton;
        private Utility.BetterGroupBox heightScalingGroupBox;
        private System.Windows.Forms.RadioButton heightAtLastCopRadioButton;
        private System.Windows.Forms.RadioButton heightInMedialSideRadioButton;
        private Utility.Controls.BetterFlowLayoutPanel mainFlowLayoutPanel;
        private System.Windows.Forms.Panel buttonPanel;
        private System.Windows.Forms.Label rearfootMarginUnitLabel;
        private System.Windows.Forms.Label forefootMarginUnitLabel;
        private Utility.BetterGroupBox marginsGroupBox;
        private System.Windows.Forms.TableLayoutPanel shoeSizeTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel marginsTableLayoutPanel;
    }
}
