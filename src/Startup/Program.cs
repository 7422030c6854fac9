/*
 * Starts the application: sets default JSON settings, enables visual styles, calls
 * ModifierAgents.Test, then opens the main form when a language loads, or the language setup form
 * otherwise, restarting the process if setup ends with OK.
 */
using System;

using QuaviRio;
using QuaviRio.Utility;
using QuaviRio.Modification;
using Newtonsoft.Json;
using QuaviRio.Utility.Data;

namespace Startup
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		internal static void Main()
		{
			// Every JsonConvert call made without its own settings uses indented output and these
			// three converters.
			JsonConvert.DefaultSettings = () => new JsonSerializerSettings
			{
				Formatting = Formatting.Indented,
				Converters =
				{
					new IVertexConverter(),
					new TextureMappingDataCreationConverter(),
					new ImagePngStringConverter()
				}
			};

			System.Windows.Forms.Application.EnableVisualStyles();
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

			ModifierAgents.Test();

			if (LanguageSetup.TryLoadLanguage())
			{
				System.Windows.Forms.Application.Run(new MainForm());
			}
			else
			{
				var languageSetup = new LanguageSetup();
				System.Windows.Forms.Application.Run(languageSetup);
				if (languageSetup.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					// Restarting sends the next launch through TryLoadLanguage again with the
					// chosen language.
					System.Windows.Forms.Application.Restart();
				}
			}
		}
	}
}
