// Entry point of the stand-ins assembly: starts the stand-in services named on the command line.
//   QuaviRio.Stubs.exe vendor-service [prefix] [data folder]
using System;
using System.IO;
using System.Threading;

namespace QuaviRio.Stubs
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			if (args.Length > 0 && args[0] == "vendor-service")
			{
				string prefix = args.Length > 1 ? args[1] : "http://127.0.0.1:8731/Service1.asmx/";
				string folder = args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "QuaviRio-VendorService");
				var service = new VendorService(prefix, folder);
				service.Start();
				Console.WriteLine($"Vendor service stand-in at {service.Prefix}, data in {service.DataFolder}");
				Thread.Sleep(Timeout.Infinite);
				return 0;
			}
			Console.Error.WriteLine("usage: QuaviRio.Stubs.exe vendor-service [prefix] [data folder]");
			return 1;
		}
	}
}
