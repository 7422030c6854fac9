/*
 * Collects insole preset options in a dialog. Three radio groups choose the length, width and
 * height scaling modes, and spinners supply the shoe size, the size range and the margins. The
 * constructor builds the controls and then runs each state handler once, so the shoe-size controls
 * match the default radio choices. The shoe-size checkbox is cycled by hand through three states,
 * and that state decides whether the range checkbox and its spinners are enabled. OK turns the
 * control values into an InsolePresetOptions and closes the dialog only when every radio group has
 * a selection.
 */
using QuaviRio.Utility;
using static QuaviRio.Utility.Data.InsolePreset;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Drawing;

namespace QuaviRio.Forms
{
    public partial class CreateInsolePreset : Form
    {
        private InsolePresetOptions insolePresetOptions;
        private Dictionary<Control, Color> controlColors;

        /// <summary>
        /// Assigned in the shown code only by TryCreateOptions, so after an OK close it holds the
        /// values the controls had at that moment.
        /// </summary>
        public InsolePresetOptions InsolePresetOptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return insolePresetOptions;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal set
            {
                insolePresetOptions = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private LengthScalingMode? GetLengthScalingMode()
        {
            {
                // Buttons are tested in order and the first checked one wins; null means none is
                // checked, which makes TryCreateOptions fail.
                if (!lengthIn2DimensionsRadioButton.Checked)
                {
                    if (!archLengthRiehleRadioButton.Checked)
                    {
                        return null;
                    }

                    return LengthScalingMode.ArchLengthRiehle;
                }

                return LengthScalingMode.LengthIn2Dimensions;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private WidthScalingMode? GetWidthScalingMode()
        {
            {
                // The same first-checked-wins test as the length group, across three buttons.
                if (!widthAtSpecificLocationsRadioButton.Checked)
                {
                    if (!widthAtAllBoundingBoxesRadioButton.Checked)
                    {
                        if (!widthAtEndOfSomeBoundingBoxesRadioButton.Checked)
                        {
                            return null;
                        }

                        return WidthScalingMode.WidthAtEndOfSomeBoundingBoxes;
                    }

                    return WidthScalingMode.WidthAtLocationsOfAllBoundingBoxes;
                }

                return WidthScalingMode.WidthAtSpecificLocations;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private HeightScalingMode? GetHeightScalingMode()
        {
            {
                if (!heightAtLastCopRadioButton.Checked)
                {
                    if (!heightInMedialSideRadioButton.Checked)
                    {
                        return null;
                    }

                    return HeightScalingMode.HeightInMedialSideAtCopRl;
                }

                return HeightScalingMode.HeightInActualAtLastCopActualLocation;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CreateInsolePreset()
        {
            controlColors = new Dictionary<Control, Color>();
            InitializeComponent();
            // Must follow InitializeComponent because the handlers it calls read and set the
            // designer-created controls.
            UpdateControlStates();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryCreateOptions()
        {
            {
                InsolePresetOptions options = new InsolePresetOptions();

                LengthScalingMode? lengthScalingMode = GetLengthScalingMode();
                WidthScalingMode? widthScalingMode = GetWidthScalingMode();
                HeightScalingMode? heightScalingMode = GetHeightScalingMode();

                // Any group with no selection returns false and leaves InsolePresetOptions
                // untouched, so the dialog stays open.
                if (!lengthScalingMode.HasValue || !widthScalingMode.HasValue || !heightScalingMode.HasValue)
                {
                    return false;
                }

                options.LengthScaling = lengthScalingMode.Value;
                options.WidthScaling = widthScalingMode.Value;
                options.HeightScaling = heightScalingMode.Value;

                // CheckBox.Checked is also true in the Indeterminate state, so HasShoeSize is true
                // whenever arch length Riehle has forced that state. The size values below are
                // copied even when their boxes are off, so readers must test the Has flags.
                options.HasShoeSize = shoeSizeCheckBox.Checked;
                options.ShoeSize = (double)shoeSizeNumericUpDown.Value;
                options.HasShoeSizeRange = shoeSizeRangeCheckBox.Checked;
                options.ShoeSizeMin = (double)shoeSizeMinNumericUpDown.Value;
                options.ShoeSizeMax = (double)shoeSizeMaxNumericUpDown.Value;

                // The designer limits both margins to the range -50 to 50.
                options.ForefootMargin = (double)forefootMarginNumericUpDown.Value;
                options.RearfootMargin = (double)rearfootMarginNumericUpDown.Value;

                InsolePresetOptions = options;
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void okButton_Click(object sender, EventArgs e)
        {
            {
                if (TryCreateOptions())
                {
                    // The OK button has no DialogResult of its own, so the form closes only when
                    // this line runs.
                    DialogResult = DialogResult.OK;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateControlStates()
        {
            // The handlers ignore their arguments, so nulls are fine. The order matters: the radio
            // handler sets the shoe-size state first, which then decides the range checkbox's
            // Enabled, which the last call reads.
            archLengthRiehleRadioButton_CheckedChanged(null, null);
            shoeSizeCheckBox_CheckStateChanged(null, null);
            shoeSizeRangeCheckBox_CheckedChanged(null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void archLengthRiehleRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            bool archLengthRiehle = archLengthRiehleRadioButton.Checked;

            // A box the user has checked is left alone. Otherwise it becomes Indeterminate while
            // Riehle is selected and Unchecked when it is not, since CheckedChanged also fires on
            // deselection.
            if (shoeSizeCheckBox.CheckState != CheckState.Checked)
            {
                shoeSizeCheckBox.CheckState = archLengthRiehle ? CheckState.Indeterminate : CheckState.Unchecked;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void shoeSizeCheckBox_Click(object sender, EventArgs e)
        {
            // AutoCheck is off, so the toggling happens here. Checked goes to the unchecked state
            // and any other state goes to Checked; with Riehle selected, clicks cycle
            // Indeterminate → Checked → Indeterminate.
            CheckState uncheckedState = archLengthRiehleRadioButton.Checked ? CheckState.Indeterminate : CheckState.Unchecked;
            shoeSizeCheckBox.CheckState = shoeSizeCheckBox.CheckState == CheckState.Checked ? uncheckedState : CheckState.Checked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void shoeSizeCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            // Indeterminate counts as enabled, so the size spinner stays usable while Riehle is
            // selected.
            bool enabled = shoeSizeCheckBox.CheckState != CheckState.Unchecked;

            shoeSizeNumericUpDown.Enabled = enabled;
            shoeSizeRangeCheckBox.Enabled = enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void shoeSizeRangeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // This handler is also wired to EnabledChanged, so disabling the range checkbox
            // through the shoe-size box also disables min and max, even while the range checkbox
            // stays checked.
            bool rangeEnabled = shoeSizeRangeCheckBox.Checked && shoeSizeRangeCheckBox.Enabled;

            shoeSizeMaxNumericUpDown.Enabled = rangeEnabled;
            shoeSizeMinNumericUpDown.Enabled = rangeEnabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void mainFlowLayoutPanel_Paint(object sender, PaintEventArgs e)
        {
        }
    }
}
