/*
 * Drives WinForms dialogs with no user present. Each test handles the form's Shown event, which
 * fires once the modal loop is running. There it sets controls, found by name or by designer field
 * through reflection, and clicks buttons. The test then checks what ShowDialog returned and what
 * the form exposes. Every path ends with a button that closes the form, so ShowDialog returns and
 * the test cannot hang.
 */
using System.Reflection;
using System.Windows.Forms;
using QuaviRio.Forms;
using Xunit;
using static QuaviRio.Utility.Data.InsolePreset;

namespace QuaviRio.Tests
{
	public partial class DialogTests
	{
		/// <summary>
		/// Find searches nested containers because of the true argument; indexing [0] throws if no
		/// control has that name.
		/// </summary>
		static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true)[0];

		/// <summary>
		/// Designer fields are private instance fields, so both public and non-public instance
		/// members are searched.
		/// </summary>
		internal const BindingFlags AnyMember = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		/// <summary>A designer field of a form, by its variable name.</summary>
		internal static T Field<T>(object form, string name) => (T)form.GetType().GetField(name, AnyMember).GetValue(form);

		/// <summary>Shows the box as GetClinicID does, types the text and presses OK, then Cancel if OK did not close it.</summary>
		static (DialogResult result, bool okEnabled, string value) TypeIntoClinicIdBox(string typed)
		{
			// Text containing a slash or backslash, or shorter than two characters, must not be
			// accepted.
			using (var form = new InputBoxForm("Uploading", "Please enter the clinic ID") { InvalidChars = "/\\", MinimumTextLength = 2 })
			{
				// Recorded before the click so a refused input can be told apart from a click that
				// had no effect.
				bool okEnabled = false;
				form.Shown += (s, e) => {
					Find<TextBox>(form, "valueTextBox").Text = typed;
					var ok = Find<Button>(form, "okButton");
					okEnabled = ok.Enabled;
					ok.PerformClick();
					// A disabled OK button ignores PerformClick and leaves DialogResult at None,
					// so Cancel is clicked to close the form.
					if (form.DialogResult != DialogResult.OK)
						Find<Button>(form, "cancelButton").PerformClick();
				};
				var result = form.ShowDialog();
				// Value is read after the dialog closes but before the using block disposes the
				// form.
				return (result, okEnabled, form.Value);
			}
		}

		[Fact]
		public void InputBoxReturnsTheTypedText()
		{
			// Four characters with no slash or backslash meet both rules.
			var (result, okEnabled, value) = TypeIntoClinicIdBox("AB12");
			Assert.True(okEnabled);
			Assert.Equal(DialogResult.OK, result);
			Assert.Equal("AB12", value);
		}

		/// <summary>
		/// Too short (empty and "A") and a forbidden slash ("A/B").
		/// </summary>
		[Theory]
		[InlineData("")]
		[InlineData("A")]
		[InlineData("A/B")]
		public void InputBoxRefusesTextItsCallerWouldReject(string typed)
		{
			var (result, okEnabled, _) = TypeIntoClinicIdBox(typed);
			Assert.False(okEnabled);
			Assert.Equal(DialogResult.Cancel, result);
		}

		[Fact]
		public void CreateInsolePresetReturnsTheOptionsTheUserSet()
		{
			using (var form = new CreateInsolePreset())
			{
				form.Shown += (s, e) => {
					Field<RadioButton>(form, "archLengthRiehleRadioButton").Checked = true;
					Field<RadioButton>(form, "widthAtAllBoundingBoxesRadioButton").Checked = true;
					Field<RadioButton>(form, "heightInMedialSideRadioButton").Checked = true;
					Field<CheckBox>(form, "shoeSizeCheckBox").CheckState = CheckState.Checked;
					Field<NumericUpDown>(form, "shoeSizeNumericUpDown").Value = 42;
					Field<CheckBox>(form, "shoeSizeRangeCheckBox").Checked = true;
					Field<NumericUpDown>(form, "shoeSizeMinNumericUpDown").Value = 40;
					Field<NumericUpDown>(form, "shoeSizeMaxNumericUpDown").Value = 44;
					Field<NumericUpDown>(form, "forefootMarginNumericUpDown").Value = 3;
					Field<NumericUpDown>(form, "rearfootMarginNumericUpDown").Value = -2;
					Field<Button>(form, "okButton").PerformClick();
				};
				Assert.Equal(DialogResult.OK, form.ShowDialog());
				InsolePresetOptions o = form.InsolePresetOptions;
				Assert.Equal(LengthScalingMode.ArchLengthRiehle, o.LengthScaling);
				Assert.Equal(WidthScalingMode.WidthAtLocationsOfAllBoundingBoxes, o.WidthScaling);
				Assert.Equal(HeightScalingMode.HeightInMedialSideAtCopRl, o.HeightScaling);
				Assert.True(o.HasShoeSize);
				Assert.True(o.HasShoeSizeRange);
				Assert.Equal((42.0, 40.0, 44.0, 3.0, -2.0), (o.ShoeSize, o.ShoeSizeMin, o.ShoeSizeMax, o.ForefootMargin, o.RearfootMargin));
			}
		}

		[Fact]
		public void CreateInsolePresetStaysOpenWhileAScalingModeIsMissing()
		{
			using (var form = new CreateInsolePreset())
			{
				bool stayedOpen = false;
				form.Shown += (s, e) => {
					// Clearing this button leaves no width mode chosen; OK must then keep the form
					// open with DialogResult None.
					Field<RadioButton>(form, "widthAtSpecificLocationsRadioButton").Checked = false;
					Field<Button>(form, "okButton").PerformClick();
					stayedOpen = form.DialogResult == DialogResult.None;
					Field<Button>(form, "cancelButton").PerformClick();
				};
				Assert.Equal(DialogResult.Cancel, form.ShowDialog());
				Assert.True(stayedOpen);
				// A cancelled dialog exposes no options.
				Assert.Null(form.InsolePresetOptions);
			}
		}
	}
}
