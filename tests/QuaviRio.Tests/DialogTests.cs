using System.Windows.Forms;
using Xunit;

namespace QuaviRio.Tests
{
	public partial class DialogTests
	{
		static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true)[0];

		/// <summary>Shows the box as GetClinicID does, types the text and presses OK, then Cancel if OK did not close it.</summary>
		static (DialogResult result, bool okEnabled, string value) TypeIntoClinicIdBox(string typed)
		{
			using (var form = new InputBoxForm("Uploading", "Please enter the clinic ID") { InvalidChars = "/\\", MinimumTextLength = 2 })
			{
				bool okEnabled = false;
				form.Shown += (s, e) => {
					Find<TextBox>(form, "valueTextBox").Text = typed;
					var ok = Find<Button>(form, "okButton");
					okEnabled = ok.Enabled;
					ok.PerformClick();
					if (form.DialogResult != DialogResult.OK)
						Find<Button>(form, "cancelButton").PerformClick();
				};
				var result = form.ShowDialog();
				return (result, okEnabled, form.Value);
			}
		}

		[Fact]
		public void InputBoxReturnsTheTypedText()
		{
			var (result, okEnabled, value) = TypeIntoClinicIdBox("AB12");
			Assert.True(okEnabled);
			Assert.Equal(DialogResult.OK, result);
			Assert.Equal("AB12", value);
		}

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
	}
}
