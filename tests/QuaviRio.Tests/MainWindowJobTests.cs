using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using QuaviRio.Data;
using QuaviRio.Forms;
using QuaviRio.Special;
using QuaviRio.UserControls;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using Xunit;
using static QuaviRio.Tests.DialogTests;

namespace QuaviRio.Tests
{
	/// <summary>The jobs of the main window's controls, each through the handler its control runs.</summary>
	public class MainWindowJobTests
	{
		/// <summary>What a click on the control runs (the window is not shown, so PerformClick would not).</summary>
		internal static void Click(object control) => control.GetType().GetMethod("OnClick", AnyMember).Invoke(control, new object[] { EventArgs.Empty });

		/// <summary>The mesh as an ASCII STL file.</summary>
		static void WriteStl(Mesh m, string path) => OpenExportTests.WriteStl(path, m.Triangles.Select(t => new[] { m.Vertices[t.V1], m.Vertices[t.V2], m.Vertices[t.V3] }));

		static (double, double, double)[] Vertices(WorkPiece piece) => piece.Mesh.Vertices.Select(p => (p.X, p.Y, p.Z)).ToArray();

		/// <summary>
		/// A licensed window (OpenExportTests.Form) with what its OnLoad adds past the licence check (the
		/// tool window, the layers, the key bindings), and what the open and Points leave for a right foot:
		/// its side data, no modifiers picked, the foot aligned (heel at the origin, toes toward +Z, its
		/// sole y = x²/60.5) and an insole (ModifierTests.Insole) under it, both with their landmarks.
		/// </summary>
		static MainForm Designed()
		{
			var mf = OpenExportTests.Form();
			mf.ModifiersWin = new ModifierStackForm(mf);
			mf.TempLayer = new MainForm.VpLayer(mf, "Temp", false, false, Color.Black);
			mf.InvokeAllInstanceMethodsWithOnInitAttribute();
			mf.SelectedModifiers = "";
			mf.workset.AuxData = new InsoleAuxData { Metrics = new AuxMetrics { IsRight = true }, FileKind = FileKind.Foot };
			var foot = ModifierTests.Insole();
			foot.TransformBy(new Scaling(1.1, 10, 1));
			mf.foot.Mesh = foot;
			mf.insole.Mesh = ModifierTests.Insole();
			foreach (var w in new[] { mf.foot, mf.insole })
				(w[RefPoint.Heel], w[RefPoint.Mtp1], w[RefPoint.Mtp5], w[RefPoint.Arch]) = (new Point3D(0, 0, 30), new Point3D(30, 0, 180), new Point3D(-30, 0, 170), new Point3D(15, 10, 100));
			return mf;
		}

		[Fact]
		public void FwdBackLeftRightAndRotateButtonsMoveTheFootByTheirStepsAndLeaveTheInsole()
		{
			var mf = Designed();
			var insole = Vertices(mf.insole);
			foreach (var (button, step) in new (string, Transformation)[] {
				("button_moveforward", new Translation(0, 0, 0.5)), ("button_moveback", new Translation(0, 0, -0.5)),
				("button_moveleft", new Translation(0.5, 0, 0)), ("button_moveright", new Translation(-0.5, 0, 0)),
				("rotateLeftButton", new Rotation(Math.PI / 720, Vector3D.AxisY)), ("rotateRightButton", new Rotation(-Math.PI / 720, Vector3D.AxisY)) })
			{
				var expected = mf.foot.Mesh.Vertices.Select(p => step * p).ToArray();
				Click(Field<Button>(mf, button));
				Assert.All(expected.Zip(mf.foot.Mesh.Vertices, (e, p) => e.DistanceTo(p)), d => Assert.True(d < 1e-9, button));
				Assert.Equal(insole, Vertices(mf.insole));
			}
		}

		[Fact]
		public void ViewButtonsGridBoxesAndGuideLinesBoxSetTheCameraAndTheLayers()
		{
			// Any message the job shows is answered.
			MainFormTests.OnOwnThread(_ => { }, () =>
			{
				var mf = Designed();
				var guides = Field<CheckBox>(mf, "ViewFitCheckBox");
				guides.Checked = true;
				Assert.Contains(mf.Viewport.Entities, e => e.LayerName == "VP_LAYER_Preffered_Zone");
				guides.Checked = false;
				Assert.False(mf.Viewport.Layers.Contains("VP_LAYER_Preffered_Zone"));

				foreach (var (box, grid) in new[] { ("GridZCheckBox", 0), ("GridYCheckBox", 1) })
					foreach (var on in new[] { true, false })
					{
						Field<CheckBox>(mf, box).Checked = on;
						Assert.Equal(on, mf.Viewport.Grids[grid].Visible);
					}

				// The left view is the program's own (along +Y, as the rear one); the others are the named views.
				foreach (var (button, toEye) in new[] { ("button_topview", Vector3D.AxisZ), ("button_leftview", Vector3D.AxisY), ("button_bottomview", -Vector3D.AxisZ),
					("button_rearview", Vector3D.AxisY), ("button_frontview", -Vector3D.AxisY), ("button_rightview", Vector3D.AxisX) })
				{
					Click(Field<Button>(mf, button));
					Assert.True((mf.Viewport.Camera.ViewNormal - toEye).Length < 1e-9, button);
				}
			});
		}

		[Fact]
		public void EditMeshThenAPickedTriangleIsRemovedByDelete()
		{
			var mf = Designed();
			int triangles = mf.foot.Mesh.Triangles.Length;
			// The sole view, fitted: the foot lies under the middle of the viewport.
			Click(Field<Button>(mf, "button_frontview"));
			Click(Field<CheckBox>(mf, "footMeshCheckBox"));
			var vp = mf.Viewport;
			typeof(Control).GetMethod("OnMouseClick", AnyMember).Invoke(vp, new object[] { new MouseEventArgs(MouseButtons.Left, 1, vp.Width / 2 + 5, vp.Height / 2, 0) });
			typeof(Control).GetMethod("OnKeyDown", AnyMember).Invoke(mf, new object[] { new KeyEventArgs(Keys.Delete) });
			Assert.Equal(triangles - 1, mf.foot.Mesh.Triangles.Length);
		}

		/// <summary>
		/// A custom insole (an STL with its .aux data, where the dialog's preset list would name it) is
		/// oriented and scaled onto the foot: its metatarsal heads, 50 apart at 150, land on the foot's (60 apart
		/// at 180), so it grows by 1.2 in width and length.
		/// </summary>
		[Fact]
		public void InsoleButtonGivesTheFootTheCustomInsoleScaledToItsLandmarks()
		{
			// Any message the job shows is answered.
			MainFormTests.OnOwnThread(_ => { }, () =>
			{
				var mf = Designed();
				var stl = Path.Combine(Path.GetTempPath(), "QuaviRio-insole-" + Guid.NewGuid().ToString("N") + ".stl");
				var size = mf.insole.BoxSize;
				WriteStl(mf.insole.Mesh, stl);
				new InsoleAuxData { Metrics = new AuxMetrics { IsRight = true, HeelCenter = new Point3D(0, 0, 25), Mtp1 = new Point3D(25, 0, 150),
					Mtp5 = new Point3D(-25, 0, 140), Arch = new Point3D(12, 10, 85) } }.WriteToJsonFile(Path.ChangeExtension(stl, ".aux"));
				// No insole yet, as after the open.
				(mf.insole.Mesh, mf.insole.RefPoints) = (null, new Point3D[WorkPiece.RefPointsLength]);
				mf.workset.CustomInsoleFileName = stl;
				Click(Field<Button>(mf, "button_moldGeneration"));
				Assert.Equal((30.0, 0.0, 180.0), (mf.insole[RefPoint.Mtp1].X, mf.insole[RefPoint.Mtp1].Y, mf.insole[RefPoint.Mtp1].Z));
				Assert.Equal((-30.0, 0.0, 168.0), (mf.insole[RefPoint.Mtp5].X, mf.insole[RefPoint.Mtp5].Y, mf.insole[RefPoint.Mtp5].Z));
				Assert.Equal(1.2 * size.X, mf.insole.BoxSize.X, 3);
				Assert.Equal(1.2 * size.Z, mf.insole.BoxSize.Z, 3);
			});
		}

		/// <summary>
		/// As in the program, the awaits of the window's handlers come back on its message loop. (Mono's
		/// WindowsFormsSynchronizationContext, which every new control installs, posts to the thread that
		/// made the first one.)
		/// </summary>
		sealed class ThisThreadContext : SynchronizationContext
		{
			readonly Control loop = new Control();
			public ThisThreadContext() => loop.CreateControl();
			public override void Post(SendOrPostCallback d, object state) => loop.BeginInvoke(d, state);
		}

		/// <summary>
		/// Fit (the full-contact version picked in the open dialog) brings the insole onto the foot's sole; the Tweak window's maximum-fit slider
		/// changes the fit, and Cancel brings back the fit and its settings.
		/// </summary>
		[Fact]
		public void FitButtonFitsTheInsoleToTheFootAndTheTweakWindowChangesTheFitUntilCancel()
		{
			MainFormTests.OnOwnThread(_ => { }, () =>
			{
				var mf = Designed();
				mf.workset.PerfectFitVersion = E_PerfectFitVersion.V16;
				SynchronizationContext.SetSynchronizationContext(new ThisThreadContext());
				double Gap() => mf.insole.Mesh.Vertices.Average(p => Math.Abs(p.Y - p.X * p.X / 60.5));
				double gap = Gap();
				Click(Field<Button>(mf, "button_perfectfit"));
				WaitFor(() => mf.insole.ModifierStack != null);
				Assert.True(Gap() < gap / 3);
				var fitted = Vertices(mf.insole);

				Click(Field<Button>(mf, "button_tweakfit"));
				var tweak = Application.OpenForms.OfType<TweakFitForm>().Single();
				var maxFit = Field<TrackBar>(tweak, "maxFitTrack");
				maxFit.Value = 20;
				typeof(TrackBar).GetMethod("OnScroll", AnyMember).Invoke(maxFit, new object[] { EventArgs.Empty });
				Assert.NotEqual(fitted, Vertices(mf.insole));
				Click(Field<Button>(tweak, "cancelButton"));
				Assert.Equal(fitted, Vertices(mf.insole));
				Assert.Equal(1, mf.FullContactSettings.MaxFit);
			});
		}

		/// <summary>
		/// The note window: shown and hidden by its box; Load reads a note file (which enables Save), and
		/// Save writes the typed text to it.
		/// </summary>
		[Fact]
		public void NoteBoxShowsAndHidesTheNoteWhoseLoadReadsAndSaveWritesTheText()
		{
			var rtf = Path.Combine(Path.GetTempPath(), "QuaviRio-note-" + Guid.NewGuid().ToString("N") + ".rtf");
			File.WriteAllText(rtf, @"{\rtf1\ansi Heel cup 2 mm\par}");
			using (var picture = new Bitmap(8, 8))
				picture.Save(Path.ChangeExtension(rtf, null) + "_FULL.jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
			MainFormTests.OnOwnThread(_ => { }, () =>
			{
				var mf = OpenExportTests.Form();
				var box = Field<CheckBox>(mf, "checkBox_ShowRtf");
				box.Checked = true;
				Assert.True(mf.rtfLoader.Visible);
				box.Checked = false;
				Assert.False(mf.rtfLoader.Visible);

				var note = mf.rtfLoader;
				Click(Field<Button>(note, "button_Load"));
				Assert.Equal("Heel cup 2 mm", note.richTextBox_RTFLoader.Text.Trim());
				Assert.NotNull(Field<PictureBox>(note, "FullPictureBox").Image);
				note.richTextBox_RTFLoader.Text = "Heel cup 3 mm";
				Click(Field<Button>(note, "button_Save"));
				Assert.Contains("Heel cup 3 mm", File.ReadAllText(rtf));
				// The pictures are found beside a note whose extension is in capitals too.
				var capitals = Path.ChangeExtension(rtf, ".RTF");
				File.Copy(rtf, capitals);
				note.rtfFilePath = capitals;
				Field<PictureBox>(note, "FullPictureBox").Image = null;
				note.LoadRtfFile();
				Assert.NotNull(Field<PictureBox>(note, "FullPictureBox").Image);
			}, rtf);
		}

		/// <summary>An insole file opened, and a photo beside it: the image-settings window lists the photo.</summary>
		[Fact]
		public void ImageSettingsWindowListsTheImagesBesideTheOpenedFile()
		{
			var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "QuaviRio-images-" + Guid.NewGuid().ToString("N"))).FullName;
			var stl = Path.Combine(dir, "insole.stl");
			WriteStl(ModifierTests.Insole(), stl);
			using (var image = new Bitmap(8, 8))
				image.Save(Path.Combine(dir, "photo.png"), System.Drawing.Imaging.ImageFormat.Png);
			var insoleTab = MainFormTests.Pick(stl, FileTypes.STL, form =>
				Field<TabControl>(form, "tabControl_mainTabSelect").SelectedTab = Field<TabPage>(form, "tabPage3"));
			MainFormTests.OnOwnThread(insoleTab, () =>
			{
				var mf = MainFormTests.Open();
				Click(Field<CheckBox>(mf, "ImageSettingsButton"));
				var settings = Application.OpenForms.OfType<ImageSettingsForm>().Single();
				var files = Field<TreeView>(settings, "tvFiles");
				Assert.Equal(new[] { "photo.png" }, files.Nodes[2].Nodes.Cast<FileNode>().Select(n => n.DisplayName));
				// No image chosen yet, and the file dialog cancelled: the insole keeps having none.
				mf.InsoleTextureCheckBox.Checked = true;
				Click(Field<Button>(settings, "pb_set_image_file"));
				Assert.Null(mf.insole.Mesh.MaterialName);
			});
		}
	}
}
