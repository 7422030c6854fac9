// Stand-in for the vendor's web service (an ASMX-style service: HTTP GET <base>/<method>?name=value...,
// answered with one XML <string> element). It serves the two methods the program calls:
// IncrementFootUploads adds one to the count kept for that serial and name (uploads.txt in the data
// folder) and answers Success; GetFootDropBoxToken answers the token stored for that serial
// (tokens.txt in the data folder, one "serial token" line each; "" when none is stored).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading.Tasks;

namespace QuaviRio.Stubs
{
	public class VendorService
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly object fileLock = new object();

		public string Prefix { get; }
		public string DataFolder { get; }
		public string UploadsFile => Path.Combine(DataFolder, "uploads.txt");
		public string TokensFile => Path.Combine(DataFolder, "tokens.txt");

		/// <param name="prefix">The base address, ending in "/", e.g. http://127.0.0.1:8731/Service1.asmx/</param>
		public VendorService(string prefix, string dataFolder)
		{
			Prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
			DataFolder = dataFolder;
			listener.Prefixes.Add(Prefix);
		}

		public void Start()
		{
			Directory.CreateDirectory(DataFolder);
			listener.Start();
			Task.Run(Serve);
		}

		public void Stop() => listener.Close();

		private async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception) when (!listener.IsListening)
				{
					return;
				}
				catch (HttpListenerException)
				{
					continue;
				}
				try
				{
					Answer(context);
				}
				catch (Exception)
				{
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		private void Answer(HttpListenerContext context)
		{
			string method = context.Request.Url.AbsolutePath.TrimEnd('/');
			method = method.Substring(method.LastIndexOf('/') + 1);
			var query = context.Request.QueryString;
			string result;
			switch (method)
			{
				case "IncrementFootUploads":
					IncrementUploads(query["serial"] ?? "", query["name"] ?? "");
					result = "Success";
					break;
				case "GetFootDropBoxToken":
					result = GetToken(query["serial"] ?? "");
					break;
				default:
					context.Response.StatusCode = 404;
					return;
			}
			byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<string xmlns=\"http://tempuri.org/\">" + SecurityElement.Escape(result) + "</string>");
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.OutputStream.Write(body, 0, body.Length);
		}

		/// <summary>The count for a serial and name, as kept in uploads.txt (lines "serial name count", both escaped).</summary>
		public int GetUploadCount(string serial, string name)
		{
			lock (fileLock)
				return ReadCounts().TryGetValue(Key(serial, name), out int count) ? count : 0;
		}

		private void IncrementUploads(string serial, string name)
		{
			lock (fileLock)
			{
				var counts = ReadCounts();
				string key = Key(serial, name);
				counts[key] = (counts.TryGetValue(key, out int count) ? count : 0) + 1;
				File.WriteAllLines(UploadsFile, counts.Select(kv => kv.Key + " " + kv.Value));
			}
		}

		private static string Key(string serial, string name) => Uri.EscapeDataString(serial) + " " + Uri.EscapeDataString(name);

		private Dictionary<string, int> ReadCounts()
		{
			var counts = new Dictionary<string, int>();
			if (File.Exists(UploadsFile))
				foreach (string line in File.ReadAllLines(UploadsFile))
				{
					int at = line.LastIndexOf(' ');
					if (at > 0 && int.TryParse(line.Substring(at + 1), out int count))
						counts[line.Substring(0, at)] = count;
				}
			return counts;
		}

		private string GetToken(string serial)
		{
			lock (fileLock)
			{
				if (!File.Exists(TokensFile))
					return "";
				foreach (string line in File.ReadAllLines(TokensFile))
				{
					string[] parts = line.Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length == 2 && parts[0] == serial)
						return parts[1].Trim();
				}
				return "";
			}
		}
	}
}
