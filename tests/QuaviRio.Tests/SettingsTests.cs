/*
 * Checks that a value saved to the application settings survives a reload, then puts back and
 * saves the previous value so later runs see it unchanged.
 */
using QuaviRio.Properties;
using Xunit;

namespace QuaviRio.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void ValueWrittenUnderHiddenKeyIsReadBackAfterSaveAndReload()
		{
			string before = Settings.Default.SelectedModifiers;
			try
			{
				Settings.Default.SelectedModifiers = "Smooth_presets\\soft.txt";
				Settings.Default.Save();
				// The unsaved change proves that Reload rereads the stored value.
				Settings.Default.SelectedModifiers = "changed";
				Settings.Default.Reload();
				Assert.Equal("Smooth_presets\\soft.txt", Settings.Default.SelectedModifiers);
			}
			finally
			{
				Settings.Default.SelectedModifiers = before;
				Settings.Default.Save();
			}
		}
	}
}
