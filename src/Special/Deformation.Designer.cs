namespace QuaviRio.Special
{
    partial class Deformation
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Deformation));
            this.okButton = new System.Windows.Forms.Button();
            this.cancButton = new System.Windows.Forms.Button();
            this.previewTimer = new System.Windows.Forms.Timer(this.components);
            this.tooltip = new System.Windows.Forms.ToolTip(this.components);
            this.firstFlagBox = new System.Windows.Forms.CheckBox();
            this.optionCheckA = new System.Windows.Forms.CheckBox();
            this.lockCheckBox = new System.Windows.Forms.CheckBox();
            this.translateRadioButton = new System.Windows.Forms.RadioButton();
            this.firstModeRadio = new System.Windows.Forms.RadioButton();
            this.browseButton = new System.Windows.Forms.Button();
            this.offsetLabel = new System.Windows.Forms.Label();
            this.iterationsLabel = new System.Windows.Forms.Label();
            this.offsetUpDown = new QuaviRio.Utility.BetterNumericUpDown();
            this.displacementPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.enabledCheck = new System.Windows.Forms.CheckBox();
            this.attemptsUpDown = new QuaviRio.Utility.BetterNumericUpDown();
            this.attemptsLabel = new System.Windows.Forms.Label();
            this.variantGroupBox = new QuaviRio.Utility.BetterGroupBox();
            this.apexRadioButton = new System.Windows.Forms.RadioButton();
            this.displacementGroup = new QuaviRio.Utility.BetterGroupBox();
            this.apexLabel = new System.Windows.Forms.Label();
            this.stiffnessUpDown = new QuaviRio.Utility.BetterNumericUpDown();
            this.amountLabel = new System.Windows.Forms.Label();
            this.iterationsUpDown = new QuaviRio.Utility.BetterNumericUpDown();
            this.amountUpDown = new QuaviRio.Utility.BetterNumericUpDown();
            this.externalForceLabel = new System.Windows.Forms.Label();
            this.modeGroupBox = new QuaviRio.Utility.BetterGroupBox();
            this.presetPicker = new QuaviRio.Utility.Controls.CascadingFilePicker();
            this.cancelButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.variantPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.leftPanel = new System.Windows.Forms.Panel();
            this.rightPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.offsetUpDown)).BeginInit();
            this.displacementPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.attemptsUpDown)).BeginInit();
            this.variantGroupBox.SuspendLayout();
            this.displacementGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stiffnessUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iterationsUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.amountUpDown)).BeginInit();
            this.modeGroupBox.SuspendLayout();
            this.variantPanel.SuspendLayout();
            this.leftPanel.SuspendLayout();
            this.rightPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.okButton.Name = "okButton";
            this.tooltip.SetToolTip(this.okButton, resources.GetString("okButton.ToolTip"));
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OnApplyClickedEventHandler);
            // 
            // cancButton
            // 
            resources.ApplyResources(this.cancButton, "cancButton");
            this.cancButton.Name = "cancButton";
            this.tooltip.SetToolTip(this.cancButton, resources.GetString("cancButton.ToolTip"));
            this.cancButton.UseVisualStyleBackColor = true;
            this.cancButton.Click += new System.EventHandler(this.OnCancelClickedEventHandler);
            // 
            // previewTimer
            // 
            this.previewTimer.Interval = 16;
            // 
            // firstFlagBox
            // 
            resources.ApplyResources(this.firstFlagBox, "applyVarus");
            this.firstFlagBox.Checked = true;
            this.firstFlagBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.firstFlagBox.Name = "applyVarus";
            this.tooltip.SetToolTip(this.firstFlagBox, resources.GetString("applyVarus.ToolTip"));
            this.firstFlagBox.UseVisualStyleBackColor = true;
            this.firstFlagBox.CheckedChanged += new System.EventHandler(this.OnForceCheckedChanged);
            // 
            // optionCheckA
            // 
            resources.ApplyResources(this.optionCheckA, "applyFlexion");
            this.optionCheckA.Checked = true;
            this.optionCheckA.CheckState = System.Windows.Forms.CheckState.Checked;
            this.optionCheckA.Name = "applyFlexion";
            this.tooltip.SetToolTip(this.optionCheckA, resources.GetString("applyFlexion.ToolTip"));
            this.optionCheckA.UseVisualStyleBackColor = true;
            this.optionCheckA.CheckedChanged += new System.EventHandler(this.OnForceCheckedChanged);
            // 
            // lockCheckBox
            // 
            resources.ApplyResources(this.lockCheckBox, "applyLever");
            this.lockCheckBox.Checked = true;
            this.lockCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.lockCheckBox.Name = "applyLever";
            this.tooltip.SetToolTip(this.lockCheckBox, resources.GetString("applyLever.ToolTip"));
            this.lockCheckBox.UseVisualStyleBackColor = true;
            this.lockCheckBox.CheckedChanged += new System.EventHandler(this.OnForceCheckedChanged);
            // 
            // translateRadioButton
            // 
            resources.ApplyResources(this.translateRadioButton, "useFixedRotation");
            this.translateRadioButton.Checked = true;
            this.translateRadioButton.Name = "useFixedRotation";
            this.translateRadioButton.TabStop = true;
            this.tooltip.SetToolTip(this.translateRadioButton, resources.GetString("useFixedRotation.ToolTip"));
            this.translateRadioButton.UseVisualStyleBackColor = true;
            // 
            // firstModeRadio
            // 
            resources.ApplyResources(this.firstModeRadio, "useExternalRotation");
            this.firstModeRadio.Name = "useExternalRotation";
            this.tooltip.SetToolTip(this.firstModeRadio, resources.GetString("useExternalRotation.ToolTip"));
            this.firstModeRadio.UseMnemonic = false;
            this.firstModeRadio.UseVisualStyleBackColor = true;
            // 
            // browseButton
            // 
            resources.ApplyResources(this.browseButton, "saveRotationButton");
            this.browseButton.Name = "saveRotationButton";
            this.tooltip.SetToolTip(this.browseButton, resources.GetString("saveRotationButton.ToolTip"));
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.OnSaveRotationButtonClicked);
            // 
            // offsetLabel
            // 
            resources.ApplyResources(this.offsetLabel, "positionStatusLabelText");
            this.offsetLabel.Name = "positionStatusLabelText";
            this.tooltip.SetToolTip(this.offsetLabel, resources.GetString("positionStatusLabelText.ToolTip"));
            // 
            // iterationsLabel
            // 
            resources.ApplyResources(this.iterationsLabel, "statusLabelText");
            this.iterationsLabel.Name = "statusLabelText";
            this.tooltip.SetToolTip(this.iterationsLabel, resources.GetString("statusLabelText.ToolTip"));
            // 
            // offsetUpDown
            // 
            resources.ApplyResources(this.offsetUpDown, "flexionValue");
            this.offsetUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.offsetUpDown.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.offsetUpDown.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.offsetUpDown.Name = "flexionValue";
            this.tooltip.SetToolTip(this.offsetUpDown, resources.GetString("flexionValue.ToolTip"));
            this.offsetUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.offsetUpDown.ValueChanged += new System.EventHandler(this.OnOffsetValueChanged);
            // 
            // displacementPanel
            // 
            resources.ApplyResources(this.displacementPanel, "statusLabelWrapper");
            this.displacementPanel.Controls.Add(this.enabledCheck);
            this.displacementPanel.Controls.Add(this.attemptsUpDown);
            this.displacementPanel.Controls.Add(this.attemptsLabel);
            this.displacementPanel.Name = "statusLabelWrapper";
            this.tooltip.SetToolTip(this.displacementPanel, resources.GetString("statusLabelWrapper.ToolTip"));
            // 
            // enabledCheck
            // 
            resources.ApplyResources(this.enabledCheck, "checkForOutliers");
            this.enabledCheck.Name = "checkForOutliers";
            this.tooltip.SetToolTip(this.enabledCheck, resources.GetString("checkForOutliers.ToolTip"));
            this.enabledCheck.UseVisualStyleBackColor = true;
            this.enabledCheck.CheckedChanged += new System.EventHandler(this.OnEnabledCheckedChanged);
            // 
            // attemptsUpDown
            // 
            resources.ApplyResources(this.attemptsUpDown, "leverValue");
            this.attemptsUpDown.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.attemptsUpDown.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.attemptsUpDown.Name = "leverValue";
            this.tooltip.SetToolTip(this.attemptsUpDown, resources.GetString("leverValue.ToolTip"));
            this.attemptsUpDown.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.attemptsUpDown.ValueChanged += new System.EventHandler(this.OnAttemptsValueChanged);
            // 
            // attemptsLabel
            // 
            resources.ApplyResources(this.attemptsLabel, "flexionLabel");
            this.attemptsLabel.Name = "flexionLabel";
            this.tooltip.SetToolTip(this.attemptsLabel, resources.GetString("flexionLabel.ToolTip"));
            // 
            // variantGroupBox
            // 
            resources.ApplyResources(this.variantGroupBox, "rotationKindGroupbox");
            this.variantGroupBox.Controls.Add(this.translateRadioButton);
            this.variantGroupBox.Controls.Add(this.apexRadioButton);
            this.variantGroupBox.Controls.Add(this.firstModeRadio);
            this.variantGroupBox.Name = "rotationKindGroupbox";
            this.variantGroupBox.TabStop = false;
            this.tooltip.SetToolTip(this.variantGroupBox, resources.GetString("rotationKindGroupbox.ToolTip"));
            // 
            // apexRadioButton
            // 
            resources.ApplyResources(this.apexRadioButton, "modularMode");
            this.apexRadioButton.Name = "modularMode";
            this.tooltip.SetToolTip(this.apexRadioButton, resources.GetString("modularMode.ToolTip"));
            this.apexRadioButton.UseMnemonic = false;
            this.apexRadioButton.UseVisualStyleBackColor = true;
            // 
            // displacementGroup
            // 
            resources.ApplyResources(this.displacementGroup, "forceValueGroupbox");
            this.displacementGroup.Controls.Add(this.apexLabel);
            this.displacementGroup.Controls.Add(this.stiffnessUpDown);
            this.displacementGroup.Controls.Add(this.amountLabel);
            this.displacementGroup.Controls.Add(this.iterationsUpDown);
            this.displacementGroup.Controls.Add(this.amountUpDown);
            this.displacementGroup.Controls.Add(this.externalForceLabel);
            this.displacementGroup.Controls.Add(this.firstFlagBox);
            this.displacementGroup.Controls.Add(this.optionCheckA);
            this.displacementGroup.Controls.Add(this.lockCheckBox);
            this.displacementGroup.Name = "forceValueGroupbox";
            this.displacementGroup.TabStop = false;
            this.tooltip.SetToolTip(this.displacementGroup, resources.GetString("forceValueGroupbox.ToolTip"));
            // 
            // apexLabel
            // 
            resources.ApplyResources(this.apexLabel, "leverToleranceLabel");
            this.apexLabel.Name = "leverToleranceLabel";
            this.tooltip.SetToolTip(this.apexLabel, resources.GetString("leverToleranceLabel.ToolTip"));
            // 
            // stiffnessUpDown
            // 
            resources.ApplyResources(this.stiffnessUpDown, "leverUpper");
            this.stiffnessUpDown.DecimalPlaces = 2;
            this.stiffnessUpDown.Name = "leverUpper";
            this.tooltip.SetToolTip(this.stiffnessUpDown, resources.GetString("leverUpper.ToolTip"));
            this.stiffnessUpDown.ValueChanged += new System.EventHandler(this.OnForceValuesChanged);
            // 
            // amountLabel
            // 
            resources.ApplyResources(this.amountLabel, "leverUpperDescriptionLabel");
            this.amountLabel.Name = "leverUpperDescriptionLabel";
            this.tooltip.SetToolTip(this.amountLabel, resources.GetString("leverUpperDescriptionLabel.ToolTip"));
            // 
            // iterationsUpDown
            // 
            resources.ApplyResources(this.iterationsUpDown, "leverLower");
            this.iterationsUpDown.DecimalPlaces = 2;
            this.iterationsUpDown.Name = "leverLower";
            this.tooltip.SetToolTip(this.iterationsUpDown, resources.GetString("leverLower.ToolTip"));
            this.iterationsUpDown.ValueChanged += new System.EventHandler(this.OnForceValuesChanged);
            // 
            // amountUpDown
            // 
            resources.ApplyResources(this.amountUpDown, "amountUpDown");
            this.amountUpDown.DecimalPlaces = 2;
            this.amountUpDown.Name = "amountUpDown";
            this.tooltip.SetToolTip(this.amountUpDown, resources.GetString("amountUpDown.ToolTip"));
            this.amountUpDown.ValueChanged += new System.EventHandler(this.OnForceValuesChanged);
            // 
            // externalForceLabel
            // 
            resources.ApplyResources(this.externalForceLabel, "externalForceLabel");
            this.externalForceLabel.Name = "externalForceLabel";
            this.tooltip.SetToolTip(this.externalForceLabel, resources.GetString("externalForceLabel.ToolTip"));
            // 
            // modeGroupBox
            // 
            resources.ApplyResources(this.modeGroupBox, "positionFilebox");
            this.modeGroupBox.Controls.Add(this.presetPicker);
            this.modeGroupBox.Controls.Add(this.cancelButton);
            this.modeGroupBox.Controls.Add(this.saveButton);
            this.modeGroupBox.Name = "positionFilebox";
            this.modeGroupBox.TabStop = false;
            this.tooltip.SetToolTip(this.modeGroupBox, resources.GetString("positionFilebox.ToolTip"));
            // 
            // presetPicker
            // 
            resources.ApplyResources(this.presetPicker, "positionPath");
            this.presetPicker.FileFilter = "Text files|*.txt";
            this.presetPicker.Name = "positionPath";
            this.tooltip.SetToolTip(this.presetPicker, resources.GetString("positionPath.ToolTip"));
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "openPositionFileButton");
            this.cancelButton.Name = "openPositionFileButton";
            this.tooltip.SetToolTip(this.cancelButton, resources.GetString("openPositionFileButton.ToolTip"));
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.OpenPresetsFolder);
            // 
            // saveButton
            // 
            resources.ApplyResources(this.saveButton, "openPositionHandlerButton");
            this.saveButton.Name = "openPositionHandlerButton";
            this.tooltip.SetToolTip(this.saveButton, resources.GetString("openPositionHandlerButton.ToolTip"));
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.ShowSavePresetDialog);
            // 
            // variantPanel
            // 
            resources.ApplyResources(this.variantPanel, "statusGroupbox");
            this.variantPanel.Controls.Add(this.modeGroupBox);
            this.variantPanel.Controls.Add(this.browseButton);
            this.variantPanel.Controls.Add(this.displacementGroup);
            this.variantPanel.Controls.Add(this.leftPanel);
            this.variantPanel.Controls.Add(this.displacementPanel);
            this.variantPanel.Controls.Add(this.variantGroupBox);
            this.variantPanel.Controls.Add(this.rightPanel);
            this.variantPanel.Name = "statusGroupbox";
            this.tooltip.SetToolTip(this.variantPanel, resources.GetString("statusGroupbox.ToolTip"));
            // 
            // leftPanel
            // 
            resources.ApplyResources(this.leftPanel, "statusLabelWrappingPanel");
            this.leftPanel.Controls.Add(this.offsetLabel);
            this.leftPanel.Controls.Add(this.iterationsLabel);
            this.leftPanel.Controls.Add(this.offsetUpDown);
            this.leftPanel.Name = "statusLabelWrappingPanel";
            this.tooltip.SetToolTip(this.leftPanel, resources.GetString("statusLabelWrappingPanel.ToolTip"));
            // 
            // rightPanel
            // 
            resources.ApplyResources(this.rightPanel, "settingsWrappingPanel");
            this.rightPanel.Controls.Add(this.cancButton);
            this.rightPanel.Controls.Add(this.okButton);
            this.rightPanel.Name = "settingsWrappingPanel";
            this.tooltip.SetToolTip(this.rightPanel, resources.GetString("settingsWrappingPanel.ToolTip"));
            // 
            // Deformation
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancButton;
            this.Controls.Add(this.variantPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Deformation";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.tooltip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.offsetUpDown)).EndInit();
            this.displacementPanel.ResumeLayout(false);
            this.displacementPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.attemptsUpDown)).EndInit();
            this.variantGroupBox.ResumeLayout(false);
            this.variantGroupBox.PerformLayout();
            this.displacementGroup.ResumeLayout(false);
            this.displacementGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stiffnessUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iterationsUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.amountUpDown)).EndInit();
            this.modeGroupBox.ResumeLayout(false);
            this.variantPanel.ResumeLayout(false);
            this.variantPanel.PerformLayout();
            this.leftPanel.ResumeLayout(false);
            this.leftPanel.PerformLayout();
            this.rightPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
