/*
 * Polls a web service on a fixed interval from an async loop and records whether the last check
 * got the expected reply. After each check that does not throw a WebException, it also updates the
 * license form's connection status. Start keeps looping until Stop cancels the shared token
 * source. The pending delay then throws TaskCanceledException, which ends the loop, clears the
 * flag and resets the source to null so Start can be called again.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static G8P716YXoYGIMWpPcOM.eravZIYaN3RR2HwMKfX;

namespace QuaviRio.BackgroundServices
{
	public class LicenseServicePoller
	{
		private readonly MainForm m_instance;

		private readonly int m_period;

		private CancellationTokenSource m_pollerStopper;

		private bool is_server_responsive;

		public bool IsServerResponsive
		{
			get
			{
				return is_server_responsive;
			}
			set
			{
				is_server_responsive = value;
			}
		}

		/// <summary>
		/// The period is in milliseconds, since it is passed straight to Task.Delay; the default of
		/// 120000 is two minutes.
		/// </summary>
		public LicenseServicePoller(int period = 120000)
		{
			i55cQ8SY7L6AQx9PZQ4.gpeXJkSQXcT6S4dIpxT.qYYhwM4zx8O7V();
			m_instance = MainForm.Instance;
			m_period = period;
		}

		public async void Start()
		{
			// A non-null source means a poll loop is already running, so a second Start throws
			// instead of starting another loop.
			if (m_pollerStopper != null)
			{
				throw new InvalidOperationException(qcC1JTe9lc(49462));
			}
			try
			{
				m_pollerStopper = new CancellationTokenSource();
				CancellationToken token = m_pollerStopper.Token;
				_ = m_instance.Lic;
				LicenseForm licForm = m_instance.licForm;
				do
				{
					try
					{
						IsServerResponsive = await IsWebServiceResponsiveAsync(token);
						licForm.ChangeConnectionStatus(color_not_black: true);
					}
					catch (WebException)
					{
						IsServerResponsive = false;
					}
					await Task.Delay(m_period, token);
				}
				while (!m_pollerStopper.IsCancellationRequested);
			}
			catch (TaskCanceledException)
			{
			}
			IsServerResponsive = false;
			m_pollerStopper = null;
		}

		public void Stop()
		{
			if (m_pollerStopper != null && !m_pollerStopper.IsCancellationRequested)
			{
				m_pollerStopper.Cancel();
			}
		}

		private async Task<bool> IsWebServiceResponsiveAsync(CancellationToken ct)
		{
			// The server counts as responsive only when the reply string equals the expected value
			// exactly; any other reply gives false.
			return await m_instance.ServiceRequestAsync(qcC1JTe9lc(47182), new Dictionary<string, string> { 
			{
				qcC1JTe9lc(49426),
				""
			} }, ct) == qcC1JTe9lc(4252);
		}
	}
}
