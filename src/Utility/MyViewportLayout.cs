using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using devDept.Eyeshot;
using QuaviRio.Properties;

namespace QuaviRio.Utility
{
	/// <summary>
	/// The program's viewport: the Eyeshot layout plus the info text lines and the two corner logos
	/// drawn over the scene, and background colours that follow the settings.
	/// </summary>
	public class MyViewportLayout : ViewportLayout
	{
		public List<string> info_text = new List<string>();
		public Image logo_company;
		public Image logo_publisher;
		private Settings colorSettings;

		/// <summary>
		/// Takes the background colours from the settings now and whenever one of them changes.
		/// </summary>
		public void LinkColorSettings(Settings settings)
		{
			if (colorSettings != null)
				colorSettings.PropertyChanged -= OnColorSettingChanged;
			colorSettings = settings;
			if (settings != null)
				settings.PropertyChanged += OnColorSettingChanged;
		}

		private void OnColorSettingChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Settings.TopColor) || e.PropertyName == nameof(Settings.BottomColor))
				UpdateBackgroundColors();
		}

		public void UpdateBackgroundColors()
		{
			if (colorSettings == null)
				return;
			Background.TopColor = colorSettings.TopColor;
			Background.BottomColor = colorSettings.BottomColor;
			Invalidate();
		}

		/// <summary>
		/// Regenerates the entities of the edited piece and draws the scene again.
		/// </summary>
		public void RedrawPiece()
		{
			Entities.Regen();
			Invalidate();
			Update();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var g = e.Graphics;
			// Info lines stack from the top left; the publisher logo sits in the bottom right
			// corner and the sponsor logo to its left.
			float y = 8;
			foreach (var line in info_text.ToArray())
			{
				g.DrawString(line, Font, Brushes.Black, 8, y);
				y += Font.GetHeight(g) + 2;
			}
			int x = ClientSize.Width - 8;
			foreach (var logo in new[] { logo_publisher, logo_company })
			{
				if (logo == null)
					continue;
				x -= logo.Width;
				g.DrawImage(logo, x, ClientSize.Height - 8 - logo.Height, logo.Width, logo.Height);
				x -= 8;
			}
		}
	}
}
