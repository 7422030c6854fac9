using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using devDept.Geometry;

namespace outlineFootNamespace
{
	/// <summary>
	/// The 2D outline of a foot that a scanner writes beside its 3D file ("..._outline.dat"): one
	/// point per line, X and Y in millimetres separated by blanks, tabs, commas or semicolons.
	/// </summary>
	public class SecondFootOutline
	{
		public Point2D[] MMContour = new Point2D[0];

		public void LoadFromFile(string fileName)
		{
			var points = new List<Point2D>();
			foreach (var line in File.ReadAllLines(fileName))
			{
				var parts = line.Split(new[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
				// Lines that do not start with two numbers (headers, comments) are skipped.
				if (parts.Length >= 2
					&& double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
					&& double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
					points.Add(new Point2D(x, y));
			}
			MMContour = points.ToArray();
		}
	}
}
