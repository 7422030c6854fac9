using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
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
			var timer = new Timer { Interval = 300 };
			timer.Tick += (s, e) =>
			{
				foreach (var form in Application.OpenForms.OfType<FileOpenForm>().Where(f => f.Visible && f.Modal).ToArray())
				{
					seen.Add("FileOpenForm");
					form.DialogResult = DialogResult.Cancel;
				}
			};
			using (var mainForm = new MainForm())
			using (timer)
			{
				timer.Start();
				typeof(Control).GetMethod("OnMouseDown", AnyMember).Invoke(mainForm,
					new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 700, 0) });
				Assert.Equal(new[] { "FileOpenForm" }, seen);
				// Cancelled: the window keeps its empty scene.
				Assert.Null(mainForm.workset);
			}
		}

		static readonly Point3D[][] Triangles =
		{
			new[] { new Point3D(-10, 0, 0), new Point3D(-20, 0, 0), new Point3D(-10, 5, 30) },
			new[] { new Point3D(-20, 0, 0), new Point3D(-20, 5, 30), new Point3D(-10, 5, 30) },
			new[] { new Point3D(-10, 5, 30), new Point3D(-20, 5, 30), new Point3D(-15, 8, 60) },
			new[] { new Point3D(-15, 8, 60), new Point3D(-20, 5, 30), new Point3D(-22, 7, 55) },
		};

		static void AssertSameTriangles(Mesh mesh)
		{
			Assert.Equal(Triangles.Length, mesh.Triangles.Length);
			for (int i = 0; i < Triangles.Length; i++)
			{
				var t = mesh.Triangles[i];
				var corners = new[] { mesh.Vertices[t.V1], mesh.Vertices[t.V2], mesh.Vertices[t.V3] };
				for (int k = 0; k < 3; k++)
				{
					Assert.Equal(Triangles[i][k].X, corners[k].X, 4);
					Assert.Equal(Triangles[i][k].Y, corners[k].Y, 4);
					Assert.Equal(Triangles[i][k].Z, corners[k].Z, 4);
				}
			}
		}

		static string F(double d) => d.ToString(CultureInfo.InvariantCulture);

		[Fact]
		public void LoadMeshFileReadsTheTrianglesOfAnStlAndAnObj()
		{
			var dir = Path.Combine(Path.GetTempPath(), "QuaviRio-MainFormTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				var stl = Path.Combine(dir, "scan.stl");
				File.WriteAllText(stl, "solid scan\n" + string.Concat(Triangles.Select(t =>
					"facet normal 0 0 0\nouter loop\n" + string.Concat(t.Select(p => $"vertex {F(p.X)} {F(p.Y)} {F(p.Z)}\n")) + "endloop\nendfacet\n")) + "endsolid scan\n");
				var obj = Path.Combine(dir, "scan.obj");
				var points = Triangles.SelectMany(t => t).ToArray();
				File.WriteAllText(obj, string.Concat(points.Select(p => $"v {F(p.X)} {F(p.Y)} {F(p.Z)}\n"))
					+ "f 1 2 3\nf 4 5 6\nf 7 8 9\nf 10 11 12\n");

				using (var viewport = new Utility.MyViewportLayout())
				{
					AssertSameTriangles(MainForm.LoadMeshFile(stl, FileTypes.STL, viewport, out var stlAux, out _));
					Assert.Null(stlAux);
					AssertSameTriangles(MainForm.LoadMeshFile(obj, FileTypes.OBJ, viewport, out _, out _));
				}
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		/// <summary>
		/// A main window (not shown) with a licence object and a workset whose insole holds the
		/// test triangles and is the active piece, as after opening an insole.
		/// </summary>
		static MainForm FormWithInsole()
		{
			var mainForm = new MainForm();
			mainForm.licForm = new LicenseForm();
			mainForm.licForm.license = new CryptoLicense { LicenseCode = "QR-TEST-SERIAL" };
			mainForm.workset = new WorkSet(mainForm) { IsRight = true };
			mainForm.insole = mainForm.workset.Insole;
			mainForm.foot = mainForm.workset.Foot;
			var points = Triangles.SelectMany(t => t).Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray();
			// More than 10 vertices: ExportFiles takes the insole only then.
			mainForm.insole.Mesh = new Mesh(points, Enumerable.Range(0, Triangles.Length).Select(i => new IndexTriangle(3 * i, 3 * i + 1, 3 * i + 2)).ToArray());
			typeof(MainForm).GetMethod("SetActivePiece", AnyMember).Invoke(mainForm, new object[] { mainForm.insole });
			return mainForm;
		}

		[Fact]
		public void ExportFilesWritesStlAndCmoaThatLoadMeshFileReadsBack()
		{
			var dir = Path.Combine(Path.GetTempPath(), "QuaviRio-MainFormTests-" + Guid.NewGuid().ToString("N"));
			// The aux data is written with the JSON settings that the start sets.
			RunStartOnce();
			var seen = new List<string>();
			using (var timer = AnswerDialogs(seen))
			using (var mainForm = FormWithInsole())
				try
				{
					var stl = Path.Combine(dir, "design.stl");
					Assert.Equal("", MainForm.ExportFiles(mainForm, stl, FileTypes.STL));
					AssertSameTriangles(MainForm.LoadMeshFile(stl, FileTypes.STL, mainForm.Viewport, out _, out _));

					var cmoa = Path.Combine(dir, "design.cmoa");
					Assert.Equal("", MainForm.ExportFiles(mainForm, cmoa, FileTypes.CMOA));
					var mesh = MainForm.LoadMeshFile(cmoa, FileTypes.CMOA, mainForm.Viewport, out var aux, out _);
					AssertSameTriangles(mesh);
					Assert.NotNull(aux);
					Assert.True(aux.Metrics.IsRight);
					Assert.Equal(Utility.Data.FileKind.InsoleV1, aux.FileKind);
					Assert.Empty(seen);
				}
				finally
				{
					if (Directory.Exists(dir))
						Directory.Delete(dir, true);
				}
		}

		[Fact]
		public void UploadCountReachesTheVendorServiceAndAFailedOneIsReplayedFromTheBacklog()
		{
			using (var mainForm = FormWithInsole())
			{
				while (mainForm.PopOneFromUploadsBacklog() != null) { }
				var service = VendorServiceHelper.Start();
				try
				{
					Assert.Equal("Success", mainForm.Service_IncrementVendorUploads("left_7_.stl"));
					Assert.Equal(1, service.GetUploadCount("QR-TEST-SERIAL", "left_7_.stl"));
				}
				finally
				{
					service.Stop();
				}

				// With the service down the count goes to the backlog...
				Assert.Equal("Fail_pushedtobacklog", mainForm.Service_IncrementVendorUploads("right_7_.stl"));
				service = VendorServiceHelper.Start();
				try
				{
					// ...and is sent when the backlog is processed (as after a granted licence).
					mainForm.ProcessUploadsBacklog();
					Assert.Equal(1, service.GetUploadCount("QR-TEST-SERIAL", "right_7_.stl"));
					Assert.Null(mainForm.PopOneFromUploadsBacklog());
				}
				finally
				{
					service.Stop();
				}
			}
		}
	}
}
