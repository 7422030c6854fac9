using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using LogicNP.CryptoLicensing;
using Newtonsoft.Json;
using QuaviRio.Data;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using Xunit;

namespace QuaviRio.Tests
{
	public class OpenExportTests : IDisposable
	{
		readonly Func<JsonSerializerSettings> savedJsonSettings = JsonConvert.DefaultSettings;
		static readonly string Dir = Path.Combine(Path.GetTempPath(), "QuaviRio-OpenExport-" + Guid.NewGuid().ToString("N"));

		/// <summary>A 4 x 4 grid, curved, at X &lt; 0 (LoadMeshFile mirrors meshes with a positive X; ExportFiles takes the insole from 11 vertices on).</summary>
		static readonly Point3D[] P = Enumerable.Range(0, 16).Select(k => new Point3D(-1 - 10 * (k % 4), 10 * (k / 4), (k % 4) * (k / 4))).ToArray();
		static readonly int[][] T = Enumerable.Range(0, 9).SelectMany(c => new[] { c / 3 * 4 + c % 3 }.SelectMany(a => new[] { new[] { a, a + 1, a + 4 }, new[] { a + 1, a + 5, a + 4 } })).ToArray();

		/// <summary>Cancels any dialog a failing job shows, as a user would, so that no test blocks.</summary>
		readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };

		/// <summary>The JSON settings Startup.Program sets before anything is written (shared static state).</summary>
		public OpenExportTests()
		{
			closer.Tick += (s, e) =>
			{
				foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
					f.DialogResult = DialogResult.Cancel;
			};
			closer.Start();
			JsonConvert.DefaultSettings = () => new JsonSerializerSettings
			{
				Formatting = Formatting.Indented,
				Converters = { new IVertexConverter(), new TextureMappingDataCreationConverter(), new ImagePngStringConverter() }
			};
		}

		public void Dispose()
		{
			closer.Stop();
			closer.Dispose();
			JsonConvert.DefaultSettings = savedJsonSettings;
		}

		static string F(double d) => d.ToString(CultureInfo.InvariantCulture);

		/// <summary>The triangles (three points each) as an ASCII STL file.</summary>
		internal static void WriteStl(string path, IEnumerable<Point3D[]> triangles) => File.WriteAllText(path, "solid t\n" + string.Concat(triangles.Select(t => "facet normal 0 0 0\nouter loop\n"
			+ string.Concat(t.Select(p => $"vertex {F(p.X)} {F(p.Y)} {F(p.Z)}\n")) + "endloop\nendfacet\n")) + "endsolid t\n");

		static string[] Triangles(Mesh m) => m.Triangles.Select(t => string.Join(";", new[] { t.V1, t.V2, t.V3 }
			.Select(i => m.Vertices[i]).Select(p => $"{F(Math.Round(p.X, 3))},{F(Math.Round(p.Y, 3))},{F(Math.Round(p.Z, 3))}"))).OrderBy(s => s).ToArray();

		static string[] Expected => new Mesh(P, T.Select(t => new IndexTriangle(t[0], t[1], t[2])).ToArray()) is var m ? Triangles(m) : null;

		/// <summary>A main window as after start-up: its licence (refused, as the stand-in does) and a workset with an insole.</summary>
		internal static MainForm Form()
		{
			var mf = new MainForm();
			mf.licForm = new LicenseForm { license = new CryptoLicense { LicenseCode = "entered-key" } };
			mf.workset = new WorkSet(mf) { IsRight = true };
			mf.foot = mf.workset.Foot;
			mf.insole = mf.workset.Insole;
			mf.insole.Mesh = new Mesh(P, T.Select(t => new IndexTriangle(t[0], t[1], t[2])).ToArray());
			typeof(MainForm).GetMethod("SetActivePiece", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mf, new object[] { mf.insole });
			return mf;
		}

		[Fact]
		public void LoadMeshFile_reads_STL_and_OBJ_the_test_writes()
		{
			Directory.CreateDirectory(Dir);
			string stl = Path.Combine(Dir, "scan.stl"), obj = Path.Combine(Dir, "scan2.obj");
			WriteStl(stl, T.Select(t => t.Select(i => P[i]).ToArray()));
			File.WriteAllText(obj, string.Concat(P.Select(p => $"v {F(p.X)} {F(p.Y)} {F(p.Z)}\n")) + string.Concat(T.Select(t => $"f {t[0] + 1} {t[1] + 1} {t[2] + 1}\n")));
			new InsoleAuxData { FileKind = FileKind.Insole }.WriteToJsonFile(Path.ChangeExtension(obj, ".aux"));
			using (var vp = new MyViewportLayout())
			{
				var mesh = MainForm.LoadMeshFile(stl, FileTypes.STL, vp, out var aux, out _);
				Assert.Equal(Expected, Triangles(mesh));
				Assert.Null(aux);
				mesh = MainForm.LoadMeshFile(obj, FileTypes.OBJ, vp, out aux, out _);
				Assert.Equal(Expected, Triangles(mesh));
				Assert.Equal(FileKind.Insole, aux.FileKind);
			}
		}

		[Fact]
		public void ExportFiles_writes_STL_and_CMOA_that_LoadMeshFile_reads_back()
		{
			var mf = Form();
			string stl = Path.Combine(Dir, "out", "insole.stl"), cmoa = Path.Combine(Dir, "out", "insole.cmoa");
			Assert.Equal("", MainForm.ExportFiles(mf, stl, FileTypes.STL));
			Assert.Equal("", MainForm.ExportFiles(mf, cmoa, FileTypes.CMOA, a => a.PerfectFitVersion = (E_PerfectFitVersion)1));
			using (var vp = new MyViewportLayout())
			{
				Assert.Equal(Expected, Triangles(MainForm.LoadMeshFile(stl, FileTypes.STL, vp, out _, out _)));
				// The aux data of an STL is its .json sibling, which FileOpenForm reads.
				Assert.True(InsoleAuxData.FromJsonFile(Path.ChangeExtension(stl, ".json")).Metrics.IsRight);
				Assert.Equal(Expected, Triangles(MainForm.LoadMeshFile(cmoa, FileTypes.CMOA, vp, out var aux, out _)));
				Assert.True(aux.Metrics.IsRight);
				Assert.Equal((E_PerfectFitVersion)1, aux.PerfectFitVersion);
			}
		}

		/// <summary>
		/// Runs on a thread of its own: the refused check ends with Application.Exit, which must not
		/// end the message loops of the other tests.
		/// </summary>
		[Fact]
		public void Export_menu_stops_at_the_refused_licence_check()
		{
			bool asked = false;
			Exception failure = null;
			var thread = new Thread(() =>
			{
				try
				{
					var mf = Form();
					using (var closer = new System.Windows.Forms.Timer { Interval = 200 })
					{
						closer.Tick += (s, e) =>
						{
							foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
							{
								asked |= f == mf.licForm;
								f.DialogResult = DialogResult.Cancel;
							}
						};
						closer.Start();
						// Past the check ExportFile would read the opened file's name, which this window lacks.
						typeof(MainForm).GetMethod("ExportFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mf, new object[] { false });
					}
				}
				catch (Exception e)
				{
					failure = e;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(TimeSpan.FromMinutes(1)), "the licence check did not end");
			// Mono posts the quit message of that Application.Exit to this thread: a throwaway
			// dialog takes it (or the closer ends it), so the next test's dialog stays open.
			using (var f = new Form())
				f.ShowDialog();
			Assert.Null(failure);
			Assert.True(asked);
		}

		[Fact]
		public void Upload_counting_reaches_the_service_and_a_failed_count_is_replayed_from_the_backlog()
		{
			var mf = Form();
			while (mf.PopOneFromUploadsBacklog() != null) { }
			var service = VendorServiceHelper.Start();
			try
			{
				Assert.Equal("Success", mf.Service_IncrementVendorUploads("scan_42_.stl"));
				Assert.Contains("scan_42_.stl", File.ReadAllText(service.UploadsFile));
			}
			finally
			{
				service.Stop();
			}
			Assert.Equal("Fail_pushedtobacklog", mf.Service_IncrementVendorUploads("late_42_.stl"));
			service = VendorServiceHelper.Start();
			try
			{
				mf.ProcessUploadsBacklog();
				Assert.Null(mf.PopOneFromUploadsBacklog());
				Assert.Contains("late_42_.stl", File.ReadAllText(service.UploadsFile));
			}
			finally
			{
				service.Stop();
			}
		}

		[Fact]
		public void Dropbox_upload_of_an_exported_insole_lands_in_the_stand_ins_folder()
		{
			var mf = Form();
			var settings = Properties.Settings.Default;
			var (clinic, token) = (settings.ClinicID, settings.lastUsedDropBoxToken);
			settings.ClinicID = "42";
			settings.lastUsedDropBoxToken = "token";
			try
			{
				var name = "upload" + Guid.NewGuid().ToString("N").Substring(0, 8);
				var target = Path.Combine(Path.GetTempPath(), "QuaviRio-Dropbox", name + "_DrNo42_1");
				// What UploadInsole runs after the licence check.
				mf.m_DropboxUtil = new DropboxUtil(mf);
				mf.m_DropboxUtil.InitQuaviRioDropBox(name + "_42_" + CmaosParameters.Filename);
				mf.Viewport.StartWork(mf.m_DropboxUtil);
				// The work clears its local export folder when the upload has finished.
				var local = Path.Combine(Path.GetTempPath(), "muhe_tmp", "export", Path.GetFileName(target));
				for (int i = 0; i < 200 && !(Directory.Exists(target) && !Directory.Exists(local)); i++)
				{
					Application.DoEvents();
					Thread.Sleep(50);
				}
				Assert.Equal("", mf.m_DropboxUtil.ErrorString);
				using (var vp = new MyViewportLayout())
					Assert.Equal(Expected, Triangles(MainForm.LoadMeshFile(Directory.GetFiles(target, "*.stl", SearchOption.AllDirectories).Single(), FileTypes.STL, vp, out _, out _)));
				Directory.Delete(target, true);
			}
			finally
			{
				(settings.ClinicID, settings.lastUsedDropBoxToken) = (clinic, token);
			}
		}
	}
}
