using QuaviRio.Modification;
using QuaviRio.Utility;
using QuaviRio.Utility.Controls;
using devDept.Geometry;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QuaviRio.Special
{
    public partial class AFODeformation : Form, IModifierAgent
    {
        #region -Designer

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AFODeformation));
            cancelButton = new Button();
            okButton = new Button();
            TimerDefault = new System.Windows.Forms.Timer(components);
            toolTip = new ToolTip(components);
            constraintCheckBox1 = new CheckBox();
            constraintCheckBox2 = new CheckBox();
            constraintCheckBox3 = new CheckBox();
            modeRadioButton1 = new RadioButton();
            modeRadioButton2 = new RadioButton();
            commandButton = new Button();
            percentLabel1 = new Label();
            percentLabel2 = new Label();
            percentUpDown = new BetterNumericUpDown();
            smoothingPanel = new FlowLayoutPanel();
            smoothingCheckBox = new CheckBox();
            breakDistanceUpDown = new BetterNumericUpDown();
            breakDistanceLabel = new Label();
            modeGroupBox = new BetterGroupBox();
            modeRadioButton3 = new RadioButton();
            offsetGroupBox = new BetterGroupBox();
            offsetLabel1 = new Label();
            offsetUpDown1 = new BetterNumericUpDown();
            offsetLabel2 = new Label();
            offsetUpDown2 = new BetterNumericUpDown();
            offsetUpDown3 = new BetterNumericUpDown();
            offsetLabel3 = new Label();
            presetGroupBox = new BetterGroupBox();
            presetFilePicker = new CascadingFilePicker();
            presetButton1 = new Button();
            presetButton2 = new Button();
            mainFlowPanel = new FlowLayoutPanel();
            optionCheckBox1 = new CheckBox();
            optionCheckBox2 = new CheckBox();
            percentPanel = new Panel();
            buttonPanel = new Panel();
            ((ISupportInitialize)percentUpDown).BeginInit();
            smoothingPanel.SuspendLayout();
            ((ISupportInitialize)breakDistanceUpDown).BeginInit();
            modeGroupBox.SuspendLayout();
            offsetGroupBox.SuspendLayout();
            ((ISupportInitialize)offsetUpDown1).BeginInit();
            ((ISupportInitialize)offsetUpDown2).BeginInit();
            ((ISupportInitialize)offsetUpDown3).BeginInit();
            presetGroupBox.SuspendLayout();
            mainFlowPanel.SuspendLayout();
            percentPanel.SuspendLayout();
            buttonPanel.SuspendLayout();
            SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new EventHandler(CancelButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(OkButton_Click);
            // 
            // TimerDefault
            // 
            TimerDefault.Interval = 16;
            // 
            // constraintCheckBox1
            // 
            resources.ApplyResources(constraintCheckBox1, "constraintCheckBox1");
            constraintCheckBox1.Checked = true;
            constraintCheckBox1.CheckState = CheckState.Checked;
            constraintCheckBox1.Name = "constraintCheckBox1";
            toolTip.SetToolTip(constraintCheckBox1, resources.GetString("constraintCheckBox1.ToolTip"));
            constraintCheckBox1.UseVisualStyleBackColor = true;
            constraintCheckBox1.CheckedChanged += new EventHandler(ConstraintCheckBox_CheckedChanged);
            // 
            // constraintCheckBox2
            // 
            resources.ApplyResources(constraintCheckBox2, "constraintCheckBox2");
            constraintCheckBox2.Checked = true;
            constraintCheckBox2.CheckState = CheckState.Checked;
            constraintCheckBox2.Name = "constraintCheckBox2";
            toolTip.SetToolTip(constraintCheckBox2, resources.GetString("constraintCheckBox2.ToolTip"));
            constraintCheckBox2.UseVisualStyleBackColor = true;
            constraintCheckBox2.CheckedChanged += new EventHandler(ConstraintCheckBox_CheckedChanged);
            // 
            // constraintCheckBox3
            // 
            resources.ApplyResources(constraintCheckBox3, "constraintCheckBox3");
            constraintCheckBox3.Checked = true;
            constraintCheckBox3.CheckState = CheckState.Checked;
            constraintCheckBox3.Name = "constraintCheckBox3";
            toolTip.SetToolTip(constraintCheckBox3, resources.GetString("constraintCheckBox3.ToolTip"));
            constraintCheckBox3.UseVisualStyleBackColor = true;
            constraintCheckBox3.CheckedChanged += new EventHandler(ConstraintCheckBox_CheckedChanged);
            // 
            // modeRadioButton1
            // 
            resources.ApplyResources(modeRadioButton1, "modeRadioButton1");
            modeRadioButton1.Checked = true;
            modeRadioButton1.Name = "modeRadioButton1";
            modeRadioButton1.TabStop = true;
            toolTip.SetToolTip(modeRadioButton1, resources.GetString("modeRadioButton1.ToolTip"));
            modeRadioButton1.UseVisualStyleBackColor = true;
            // 
            // modeRadioButton2
            // 
            resources.ApplyResources(modeRadioButton2, "modeRadioButton2");
            modeRadioButton2.Name = "modeRadioButton2";
            modeRadioButton2.UseMnemonic = false;
            modeRadioButton2.UseVisualStyleBackColor = true;
            // 
            // commandButton
            // 
            resources.ApplyResources(commandButton, "commandButton");
            commandButton.Name = "commandButton";
            commandButton.UseVisualStyleBackColor = true;
            commandButton.Click += new EventHandler(CommandButton_Click);
            // 
            // percentLabel1
            // 
            resources.ApplyResources(percentLabel1, "percentLabel1");
            percentLabel1.Name = "percentLabel1";
            // 
            // percentLabel2
            // 
            resources.ApplyResources(percentLabel2, "percentLabel2");
            percentLabel2.Name = "percentLabel2";
            // 
            // percentUpDown
            // 
            resources.ApplyResources(percentUpDown, "percentUpDown");
            percentUpDown.Increment = 5m;
            percentUpDown.Maximum = 100m;
            percentUpDown.Minimum = 0m;
            percentUpDown.Name = "percentUpDown";
            percentUpDown.Value = 100m;
            percentUpDown.ValueChanged += new EventHandler(PercentUpDown_ValueChanged);
            // 
            // smoothingPanel
            // 
            resources.ApplyResources(smoothingPanel, "smoothingPanel");
            smoothingPanel.Controls.Add(smoothingCheckBox);
            smoothingPanel.Controls.Add(breakDistanceUpDown);
            smoothingPanel.Controls.Add(breakDistanceLabel);
            smoothingPanel.Name = "smoothingPanel";
            // 
            // smoothingCheckBox
            // 
            resources.ApplyResources(smoothingCheckBox, "smoothingCheckBox");
            smoothingCheckBox.Name = "smoothingCheckBox";
            smoothingCheckBox.UseVisualStyleBackColor = true;
            smoothingCheckBox.CheckedChanged += new EventHandler(SmoothingCheckBox_CheckedChanged);
            // 
            // breakDistanceUpDown
            // 
            resources.ApplyResources(breakDistanceUpDown, "breakDistanceUpDown");
            breakDistanceUpDown.Maximum = 99m;
            breakDistanceUpDown.Minimum = 0m;
            breakDistanceUpDown.Name = "breakDistanceUpDown";
            breakDistanceUpDown.Value = 10m;
            breakDistanceUpDown.ValueChanged += new EventHandler(BreakDistanceUpDown_ValueChanged);
            // 
            // breakDistanceLabel
            // 
            resources.ApplyResources(breakDistanceLabel, "breakDistanceLabel");
            breakDistanceLabel.Name = "breakDistanceLabel";
            // 
            // modeGroupBox
            // 
            resources.ApplyResources(modeGroupBox, "modeGroupBox");
            modeGroupBox.Controls.Add(modeRadioButton1);
            modeGroupBox.Controls.Add(modeRadioButton3);
            modeGroupBox.Controls.Add(modeRadioButton2);
            modeGroupBox.Name = "modeGroupBox";
            modeGroupBox.TabStop = false;
            // 
            // modeRadioButton3
            // 
            resources.ApplyResources(modeRadioButton3, "modeRadioButton3");
            modeRadioButton3.Name = "modeRadioButton3";
            modeRadioButton3.UseMnemonic = false;
            modeRadioButton3.UseVisualStyleBackColor = true;
            // 
            // offsetGroupBox
            // 
            resources.ApplyResources(offsetGroupBox, "offsetGroupBox");
            offsetGroupBox.Controls.Add(offsetLabel1);
            offsetGroupBox.Controls.Add(offsetUpDown1);
            offsetGroupBox.Controls.Add(offsetLabel2);
            offsetGroupBox.Controls.Add(offsetUpDown2);
            offsetGroupBox.Controls.Add(offsetUpDown3);
            offsetGroupBox.Controls.Add(offsetLabel3);
            offsetGroupBox.Controls.Add(constraintCheckBox1);
            offsetGroupBox.Controls.Add(constraintCheckBox2);
            offsetGroupBox.Controls.Add(constraintCheckBox3);
            offsetGroupBox.Name = "offsetGroupBox";
            offsetGroupBox.TabStop = false;
            // 
            // offsetLabel1
            // 
            resources.ApplyResources(offsetLabel1, "offsetLabel1");
            offsetLabel1.Name = "offsetLabel1";
            // 
            // offsetUpDown1
            // 
            offsetUpDown1.DecimalPlaces = 2;
            resources.ApplyResources(offsetUpDown1, "offsetUpDown1");
            offsetUpDown1.Name = "offsetUpDown1";
            offsetUpDown1.ValueChanged += new EventHandler(OffsetUpDown_ValueChanged);
            // 
            // offsetLabel2
            // 
            resources.ApplyResources(offsetLabel2, "offsetLabel2");
            offsetLabel2.Name = "offsetLabel2";
            // 
            // offsetUpDown2
            // 
            offsetUpDown2.DecimalPlaces = 2;
            resources.ApplyResources(offsetUpDown2, "offsetUpDown2");
            offsetUpDown2.Name = "offsetUpDown2";
            offsetUpDown2.ValueChanged += new EventHandler(OffsetUpDown_ValueChanged);
            // 
            // offsetUpDown3
            // 
            offsetUpDown3.DecimalPlaces = 2;
            resources.ApplyResources(offsetUpDown3, "offsetUpDown3");
            offsetUpDown3.Name = "offsetUpDown3";
            offsetUpDown3.ValueChanged += new EventHandler(OffsetUpDown_ValueChanged);
            // 
            // offsetLabel3
            // 
            resources.ApplyResources(offsetLabel3, "offsetLabel3");
            offsetLabel3.Name = "offsetLabel3";
            // 
            // presetGroupBox
            // 
            resources.ApplyResources(presetGroupBox, "presetGroupBox");
            presetGroupBox.Controls.Add(presetFilePicker);
            presetGroupBox.Controls.Add(presetButton1);
            presetGroupBox.Controls.Add(presetButton2);
            presetGroupBox.Name = "presetGroupBox";
            presetGroupBox.TabStop = false;
            // 
            // presetFilePicker
            // 
            resources.ApplyResources(presetFilePicker, "presetFilePicker");
            presetFilePicker.FileFilter = PresetsFilter;
            presetFilePicker.Name = "presetFilePicker";
            // 
            // presetButton1
            // 
            resources.ApplyResources(presetButton1, "presetButton1");
            presetButton1.Name = "presetButton1";
            presetButton1.UseVisualStyleBackColor = true;
            presetButton1.Click += new EventHandler(PresetButton1_Click);
            // 
            // presetButton2
            // 
            resources.ApplyResources(presetButton2, "presetButton2");
            presetButton2.Name = "presetButton2";
            presetButton2.UseVisualStyleBackColor = true;
            presetButton2.Click += new EventHandler(PresetButton2_Click);
            // 
            // mainFlowPanel
            // 
            resources.ApplyResources(mainFlowPanel, "mainFlowPanel");
            mainFlowPanel.Controls.Add(presetGroupBox);
            mainFlowPanel.Controls.Add(optionCheckBox1);
            mainFlowPanel.Controls.Add(optionCheckBox2);
            mainFlowPanel.Controls.Add(commandButton);
            mainFlowPanel.Controls.Add(offsetGroupBox);
            mainFlowPanel.Controls.Add(percentPanel);
            mainFlowPanel.Controls.Add(smoothingPanel);
            mainFlowPanel.Controls.Add(modeGroupBox);
            mainFlowPanel.Controls.Add(buttonPanel);
            mainFlowPanel.Name = "mainFlowPanel";
            // 
            // optionCheckBox1
            // 
            resources.ApplyResources(optionCheckBox1, "optionCheckBox1");
            optionCheckBox1.Name = "optionCheckBox1";
            optionCheckBox1.UseVisualStyleBackColor = true;
            optionCheckBox1.CheckedChanged += new EventHandler(OptionCheckBox1_CheckedChanged);
            // 
            // optionCheckBox2
            // 
            resources.ApplyResources(optionCheckBox2, "optionCheckBox2");
            optionCheckBox2.Name = "optionCheckBox2";
            optionCheckBox2.UseVisualStyleBackColor = true;
            // 
            // percentPanel
            // 
            resources.ApplyResources(percentPanel, "percentPanel");
            percentPanel.Controls.Add(percentLabel1);
            percentPanel.Controls.Add(percentLabel2);
            percentPanel.Controls.Add(percentUpDown);
            percentPanel.Name = "percentPanel";
            // 
            // buttonPanel
            // 
            resources.ApplyResources(buttonPanel, "buttonPanel");
            buttonPanel.Controls.Add(okButton);
            buttonPanel.Controls.Add(cancelButton);
            buttonPanel.Name = "buttonPanel";
            // 
            // AFODeformation
            // 
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            Controls.Add(mainFlowPanel);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AFODeformation";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            FormClosing += new FormClosingEventHandler(AFODeformation_FormClosing);
            ((ISupportInitialize)percentUpDown).EndInit();
            smoothingPanel.ResumeLayout(false);
            smoothingPanel.PerformLayout();
            ((ISupportInitialize)breakDistanceUpDown).EndInit();
            modeGroupBox.ResumeLayout(false);
            modeGroupBox.PerformLayout();
            offsetGroupBox.ResumeLayout(false);
            offsetGroupBox.PerformLayout();
            ((ISupportInitialize)offsetUpDown1).EndInit();
            ((ISupportInitialize)offsetUpDown2).EndInit();
            ((ISupportInitialize)offsetUpDown3).EndInit();
            presetGroupBox.ResumeLayout(false);
            mainFlowPanel.ResumeLayout(false);
            mainFlowPanel.PerformLayout();
            percentPanel.ResumeLayout(false);
            percentPanel.PerformLayout();
            buttonPanel.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region -AUXILIARY Methods

        private static void WritePoint(string label, Point3D point, [Optional, DefaultParameterValue(true)] bool throwIfNull, ref SerializationState state)
        {
            // A null point either throws or writes nothing, not even the label.
            if (point == null)
            {
                if (throwIfNull)
                    throw new ArgumentNullException(Resources.PointArgumentNameCannotBeNull);
                else
                    return;
            }
            // A null label writes the point alone, with no prefix.
            if (label != null)
                state.Writer.Write(label + ": ");
            state.Writer.Write(Resources.SerializedPoint,
                point.X,
                point.Y,
                point.Z);
        }

        internal static Vector3D ToUnitVector(Point3D point)
        {
            Vector3D vector = new Vector3D(point.X, point.Y, point.Z);
            // A zero vector is returned as is, since it has no direction to normalize.
            if (!vector.IsZero)
                vector.Normalize();
            return vector;
        }

        private void StopWorkflowIfActive()
        {
            // Stops only a running workflow, so calling this when idle does nothing.
            if (WorkflowState != State.None)
                this.StopWorkflow();
        }

        private void AdjustHeadAndDeform()
        {
            this.AdjustingHead();
            // The head is adjusted first so the cage update and deformation use the adjusted head.
            this.UpdateCageAndDeform(true, true);
        }

        private void RedrawForcedDimensions()
        {
            // Dimensions are updated before the regen so the redraw shows the new values.
            UpdateForcedDimensions();
            vp.Entities.Regen();
            vp.Refresh();
        }

        #endregion

        #region -POINT SL Methods

        private void TrackingPointSL()
        {
            // Only starts tracking when no workflow is running, so an active capture is never
            // restarted.
            if (WorkflowState != State.None)
                return;
            System.Drawing.Point pt = vp.PointToClient(Cursor.Position);
            // In wrapped mode the plane follows the frame at the apex node; otherwise it passes
            // through the apex joint with the Y axis as its normal.
            if (WrappedMode)
            {
                Point3D position;
                Vector3D vector3D;
                this.GetWrappedFrame(ApexNode.Position, out position, out vector3D);
                trackingPlane = this.CreateWrappedPlane(position, vector3D);
            }
            else
                trackingPlane = new devDept.Geometry.Plane(ApexJoint.Position, Vector3D.AxisY);
            // If the cursor ray does not meet the plane, no capture starts and the workflow state
            // stays None.
            if (!vp.ScreenToPlane(pt, trackingPlane, out trackedPoint))
                return;
            WorkflowState = State.CapturingPoint;
            this.HideMouseArrow();
        }

        #endregion
    }
}
