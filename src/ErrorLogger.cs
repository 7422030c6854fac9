/*
 * Appends plain-text error reports to a log file under the user's profile folder. Both write paths
 * hold a shared lock and open the file in append mode, so entries build up across runs. One
 * overload writes a bare message. The other expands an exception into labelled sections, adds a
 * timestamp, and ends with the same separator line.
 */
using System;
using System.IO;
using System.Linq;

public class ErrorLogger
{
	/// <summary>
	/// Both write methods lock on this object, so concurrent callers cannot interleave their lines
	/// in the file.
	/// </summary>
	private static object lockObject = new object();

	private static object lamLockObject = new object();

	/// <summary>
	/// Recomputed on every access. If the profile folder is missing and cannot be created, the
	/// folder switches to a subfolder of local application data named by a string-table entry.
	/// </summary>
	public static string LogLocation
	{
		get
		{
			string text = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			if (!Directory.Exists(text))
			{
				try
				{
					Directory.CreateDirectory(text);
				}
				catch (Exception)
				{
					text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringTable.StringTable.FWl1mr5TH8(396));
				}
			}
			return Path.Combine(text, StringTable.StringTable.FWl1mr5TH8(442));
		}
	}

	public static void WriteError(string msg)
	{
		lock (lockObject)
		{
			using (FileStream f = new FileStream(LogLocation, FileMode.Append, FileAccess.Write))
			{
				using (StreamWriter streamWriter = new StreamWriter(f))
				{
					streamWriter.Write(msg + Environment.NewLine);
					streamWriter.Write(StringTable.StringTable.FWl1mr5TH8(476) + Environment.NewLine);
				}
			}
		}
	}

	/// <summary>
	/// ex must not be null, because its InnerException is read first. Without an inner exception,
	/// that section is written as an empty line.
	/// </summary>
	public static void WriteError(string msg, Exception ex)
	{
		if (ex.InnerException != null)
		{
			WriteError(ex.Message, ex.StackTrace, msg, ex.InnerException.Message);
		}
		else
		{
			WriteError(ex.Message, ex.StackTrace, msg, "");
		}
	}

	/// <summary>
	/// line1 carries the exception message, not the caller's msg. Sections go out in a fixed order:
	/// caller message, exception message, inner message, stack trace, then a closing line, a
	/// timestamp and the separator.
	/// </summary>
	private static void WriteError(string line1, string stackTrace, string msg, string subMsg)
	{
		lock (lockObject)
		{
			using (FileStream f = new FileStream(LogLocation, FileMode.Append, FileAccess.Write))
			{
				using (StreamWriter streamWriter = new StreamWriter(f))
				{
					streamWriter.Write(StringTable.StringTable.FWl1mr5TH8(662) + Environment.NewLine);
					streamWriter.Write(msg + Environment.NewLine);
					streamWriter.Write(Environment.NewLine);
					streamWriter.Write(StringTable.StringTable.FWl1mr5TH8(680) + Environment.NewLine);
					streamWriter.Write(line1 + Environment.NewLine);
					streamWriter.Write(Environment.NewLine);
					streamWriter.Write(StringTable.StringTable.FWl1mr5TH8(702) + Environment.NewLine);
					streamWriter.Write(subMsg + Environment.NewLine);
					streamWriter.Write(Environment.NewLine);
					streamWriter.Write(StringTable.StringTable.FWl1mr5TH8(736) + Environment.NewLine);
					streamWriter.Write(stackTrace + Environment.NewLine);
					streamWriter.Write(StringTable.StringTable.FWl1mr5TH8(764) + Environment.NewLine);
					// DateTime.Now gives local time, formatted with the current culture.
					streamWriter.Write(StringTable.StringTable.FWl1mr5TH8(950) + DateTime.Now.ToString() + Environment.NewLine);
					streamWriter.Write(StringTable.StringTable.FWl1mr5TH8(476) + Environment.NewLine);
					streamWriter.Close();
				}
				f.Close();
			}
		}
	}
}
