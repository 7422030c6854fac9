/*
 * Replaces a marker in text with a job ID, which is the first regex match in the current file's
 * name; text without the marker comes back unchanged.
 */
using QuaviRio.Utility;
using System;
using System.Text.RegularExpressions;
using static G8P716YXoYGIMWpPcOM.eravZIYaN3RR2HwMKfX;

namespace QuaviRio.Data
{
	public static class TextTransformer
	{
		public static string SpecialTextEval(string t)
		{
			if (t.Contains(qcC1JTe9lc(46362)))
			{
				return t.Replace(qcC1JTe9lc(46362), GetJobID());
			}
			return t;
		}

		public static string GetJobID()
		{
			string name = MainForm.Instance.file_info.Name;
			Regex regex = new Regex(qcC1JTe9lc(46380));
			Match match = regex.Match(name);
			// The match result is passed to Utils.Assert before its value is returned.
			Utils.Assert(match.Success, 31, qcC1JTe9lc(46410));
			return match.Value;
		}
	}
}
