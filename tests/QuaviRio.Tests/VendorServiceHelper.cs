using System;
using System.Configuration;
using System.IO;
using System.Threading;
using QuaviRio.Stubs;

namespace QuaviRio.Tests
{
	/// <summary>
	/// Starts the vendor-service stand-in on 127.0.0.1 at the address that MainForm reads
	/// (appSettings VendorServiceBaseUrl in the tests' App.config), with a fresh data folder. Mono
	/// keeps appSettings read-only, so the port is the configured one; while another test run holds
	/// it, this waits until it is free. Stop the service at the end of the test.
	/// </summary>
	internal static class VendorServiceHelper
	{
		public static VendorService Start()
		{
			string folder = Path.Combine(Path.GetTempPath(), "QuaviRio-VendorService-" + Guid.NewGuid().ToString("N"));
			for (int attempt = 0; ; attempt++)
			{
				var service = new VendorService(ConfigurationManager.AppSettings["VendorServiceBaseUrl"], folder);
				try
				{
					service.Start();
					return service;
				}
				catch (Exception) when (attempt < 150)
				{
					Thread.Sleep(200);
				}
			}
		}
	}
}
