/*
 * Checks that a language chosen in the language dialog persists: the test picks "da" and presses
 * OK, overwrites the setting in memory, reloads it, and expects TryLoadLanguage to set the UI
 * culture to "da".
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using QuaviRio.Properties;
using Xunit;

// The tests share Settings.Default and create forms: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuaviRio.Tests
{
	public class LanguageSetupTests
	{
		[Fact]
		public void LanguageChosenInTheDialogIsSavedAndFoundAtTheNextStart()
		{
			// Kept so the finally block can restore the shared settings and the thread's culture.
			string before = Settings.Default.UILanguage;
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				using (var form = new LanguageSetup())
				{
					form.Show();
					var combo = form.Controls.Find("cbLanguage", true).OfType<ComboBox>().Single();
					combo.SelectedItem = combo.Items.Cast<CultureInfo>().Single(c => c.Name == "da");
					form.Controls.Find("okButton", true).OfType<Button>().Single().PerformClick();
					Assert.Equal(DialogResult.OK, form.DialogResult);
				}
				// Overwriting before Reload makes the result depend on the stored value only.
				Settings.Default.UILanguage = "changed";
				Settings.Default.Reload();
				// Starting from the invariant culture proves TryLoadLanguage changed it.
				Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
				Assert.True(LanguageSetup.TryLoadLanguage());
				Assert.Equal("da", Thread.CurrentThread.CurrentUICulture.Name);
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = culture;
				Settings.Default.UILanguage = before;
				Settings.Default.Save();
			}
		}
	}
}
