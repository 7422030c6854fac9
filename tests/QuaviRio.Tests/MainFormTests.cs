using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LogicNP.CryptoLicensing;
using Xunit;
using QuaviRio.Utility;

namespace QuaviRio.Tests
{
	public class MainFormTests
	{
		const BindingFlags AnyMember = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		/// <summary>
		/// Answers the modal dialogs that start-up opens, as a user would: a key typed into the
		/// licence dialog and OK, then OK on every message box; each dialog is recorded.
		/// </summary>
		static Timer AnswerDialogs(List<string> seen)
		{
			var timer = new Timer { Interval = 300 };
			timer.Tick += (s, e) =>
			{
				foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToArray())
				{
					if (form is LicenseForm licenseForm)
					{
						seen.Add("LicenseForm");
						licenseForm.licenseKeyTextBox.Text = "QR-TEST-KEY-0001";
						((Button)typeof(LicenseForm).GetField("buttonOk", AnyMember).GetValue(licenseForm)).PerformClick();
					}
					else if (!(form is MainForm))
					{
						seen.Add("Message: " + form.Text);
						form.Close();
					}
				}
			};
			timer.Start();
			return timer;
		}

		static List<string> startSeen;
		static Exception startEnded;
		static MainForm startForm;

		/// <summary>
		/// Runs the program's start (Startup.Program.Main) once, on a thread of its own so that
		/// the Application.Exit of the refused licence ends only that thread's message loop.
		/// </summary>
		static void RunStartOnce()
		{
			if (startSeen != null)
				return;
			startSeen = new List<string>();
			var thread = new System.Threading.Thread(() =>
			{
				using (var timer = AnswerDialogs(startSeen))
					startEnded = Record.Exception(() => Startup.Program.Main());
				startForm = MainForm.Instance;
			});
			thread.SetApartmentState(System.Threading.ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "the program did not end");

			// The loaded main window saves the settings on every change from then on; the other
			// tests of this process change settings without wanting them saved.
			var cache = typeof(MainForm).GetNestedType("DelegateCache", BindingFlags.NonPublic);
			var instance = cache.GetField("Instance2", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			Properties.Settings.Default.PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)Delegate.CreateDelegate(
				typeof(System.ComponentModel.PropertyChangedEventHandler), instance, cache.GetMethod("SaveSettingsOnChange", AnyMember));
		}

		[Fact]
		public void StartShowsMainWindowThenLicenceDialogRefusesTypedKeyAndEnds()
		{
			RunStartOnce();

			// Main returned: the refused licence ended the program (Application.Exit in
			// EnsureLicensed). Mono's Application.Run then meets the main form already disposed.
			Assert.True(startEnded == null || startEnded is ObjectDisposedException, startEnded?.ToString());
			// OnLoad of the main window created the licence form and ran the check: the dialog
			// came first, and the key was refused with the code's own message (captioned with the
			// licence dialog's title).
			Assert.NotNull(startForm.licForm);
			Assert.Equal("LicenseForm", startSeen.First());
			Assert.Contains("Message: " + startForm.licForm.Text, startSeen);
			Assert.NotEqual(LicenseStatus.Valid, startForm.License.Status);
		}

		[Fact]
		public void KeysBoundThroughKeyBindReachTheirMethods()
		{
			using (var mainForm = new MainForm())
			{
				// OnLoad runs the [OnInit] methods this way; BindKeyActions is one of them.
				mainForm.InvokeAllInstanceMethodsWithOnInitAttribute();
				var onKeyDown = typeof(Control).GetMethod("OnKeyDown", AnyMember);
				var perspective = (CheckBox)typeof(MainForm).GetField("perspectiveCheckBox", AnyMember).GetValue(mainForm);

				perspective.CheckState = CheckState.Unchecked;
				onKeyDown.Invoke(mainForm, new object[] { new KeyEventArgs(Keys.P) });
				Assert.Equal(CheckState.Checked, perspective.CheckState);

				bool originVisible = mainForm.Viewport.OriginSymbol.Visible;
				onKeyDown.Invoke(mainForm, new object[] { new KeyEventArgs(Keys.O) });
				Assert.NotEqual(originVisible, mainForm.Viewport.OriginSymbol.Visible);

				bool axesVisible = mainForm.Viewport.CoordinateSystemIcon.Visible;
				onKeyDown.Invoke(mainForm, new object[] { new KeyEventArgs(Keys.C) });
				Assert.NotEqual(axesVisible, mainForm.Viewport.CoordinateSystemIcon.Visible);

				// A key bound to nothing leaves the form as it was.
				onKeyDown.Invoke(mainForm, new object[] { new KeyEventArgs(Keys.Q) });
				Assert.Equal(CheckState.Checked, perspective.CheckState);
			}
		}

		[Fact]
		public void MouseDownOnTheWindowOpensTheFileOpenDialog()
		{
			var seen = new List<string>();
			bool noScene = false;
			// A thread of its own: a quit that another test left posted on a shared thread would
			// end the modal loop at once.
			var thread = new System.Threading.Thread(() =>
			{
				using (var timer = new Timer { Interval = 300 })
				using (var mainForm = new MainForm())
				{
					timer.Tick += (s, e) =>
					{
						foreach (var form in Application.OpenForms.OfType<FileOpenForm>().Where(f => f.Visible && f.Modal).ToArray())
						{
							seen.Add("FileOpenForm");
							form.DialogResult = DialogResult.Cancel;
						}
					};
					timer.Start();
					typeof(Control).GetMethod("OnMouseDown", AnyMember).Invoke(mainForm,
						new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 700, 0) });
					// Cancelled: the window keeps its empty scene.
					noScene = mainForm.workset == null;
				}
			});
			thread.SetApartmentState(System.Threading.ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "the dialog was not answered");
			Assert.Equal(new[] { "FileOpenForm" }, seen);
			Assert.True(noScene);
		}
	}
}
