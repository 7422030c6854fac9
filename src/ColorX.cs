using System;
using System.Drawing;

namespace QuaviRio
{
	/// <summary>
	/// A colour held as hue (degrees), saturation and value, so the hue can be stepped; Color gives
	/// it back as RGB.
	/// </summary>
	public class ColorX
	{
		public double H;
		public double S;
		public double V;

		public ColorX(int r, int g, int b)
		{
			double max = Math.Max(r, Math.Max(g, b)) / 255.0, min = Math.Min(r, Math.Min(g, b)) / 255.0, d = max - min;
			V = max;
			S = max > 0 ? d / max : 0;
			if (d == 0) H = 0;
			else if (max == r / 255.0) H = 60 * (((g - b) / 255.0 / d) % 6);
			else if (max == g / 255.0) H = 60 * ((b - r) / 255.0 / d + 2);
			else H = 60 * ((r - g) / 255.0 / d + 4);
		}

		public Color Color
		{
			get
			{
				double h = ((H % 360) + 360) % 360 / 60, c = V * S, x = c * (1 - Math.Abs(h % 2 - 1)), m = V - c;
				double r = 0, g = 0, b = 0;
				switch ((int)h)
				{
					case 0: r = c; g = x; break;
					case 1: r = x; g = c; break;
					case 2: g = c; b = x; break;
					case 3: g = x; b = c; break;
					case 4: r = x; b = c; break;
					default: r = c; b = x; break;
				}
				return Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
			}
		}
	}
}
