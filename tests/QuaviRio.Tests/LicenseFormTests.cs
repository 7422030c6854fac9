using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace QuaviRio.Tests
{
	public class LicenseFormTests
	{
		/// <summary>
		/// The typed key is kept as the proto licence although it is refused, and nothing is saved
		/// as the activated licence. Runs on a thread of its own: the refusal ends with
		/// Application.Exit, which must not end the message loops of the other tests.
		/// </summary>
		[Fact]
		public void RefusedKeyIsKeptAsProtoLicenceButNeverSavedAsActivated()
		{
			string proto = null, activated = null, protoText = null, savedProto = null, savedActivated = null;
			bool activatedSaved = true;
			int messages = 0;
			Exception failure = null;
			var thread = new Thread(() =>
			{
				try
				{
					using var form = new LicenseForm();
					proto = form.ProtoLicenseFile;
					activated = form.ActivatedLicenseFile;
					savedProto = File.Exists(proto) ? File.ReadAllText(proto) : null;
					savedActivated = File.Exists(activated) ? File.ReadAllText(activated) : null;
					File.Delete(proto);
					File.Delete(activated);
					using var closer = new System.Windows.Forms.Timer { Interval = 100 };
					closer.Tick += (s, e) =>
					{
						foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToArray())
						{
							open.Close();
							messages++;
						}
					};
					form.Shown += (s, e) =>
					{
						form.licenseKeyTextBox.Text = "ABCD-EFGH-1234";
						form.AcceptButton.PerformClick();
					};
					closer.Start();
					form.CreateLicense();
					protoText = File.Exists(proto) ? File.ReadAllText(proto) : null;
					activatedSaved = File.Exists(activated);
				}
				catch (Exception e)
				{
					failure = e;
				}
				finally
				{
					foreach (var (file, text) in new[] { (proto, savedProto), (activated, savedActivated) })
						if (file != null)
						{
							File.Delete(file);
							if (text != null)
								File.WriteAllText(file, text);
						}
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(TimeSpan.FromMinutes(1)), "the licence check did not end");
			using (var drain = new Form())
			using (var t = new System.Windows.Forms.Timer { Interval = 300 })
			{
				t.Tick += (s, e) => drain.Close();
				t.Start();
				drain.ShowDialog();
			}
			Assert.Null(failure);
			Assert.Equal("ABCD-EFGH-1234", protoText);
			Assert.False(activatedSaved);
			Assert.True(messages > 0);
		}
	}
}
