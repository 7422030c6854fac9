using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Geometry;
using LogicNP.CryptoLicensing;
using Xunit;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using static QuaviRio.Tests.DialogTests;

namespace QuaviRio.Tests
{
	public class MainFormTests
	{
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

		/// <summary>
		/// Runs the job on a thread of its own (a quit that another test left posted on a shared thread
		/// would end a modal loop at once), where a timer answers the file-open dialog as
		/// <paramref name="answer"/> does, Mono's file dialogs with <paramref name="pick"/> when given,
		/// and cancels every other dialog, as a user would.
		/// </summary>
		internal static void OnOwnThread(Action<FileOpenForm> answer, Action job, string pick = null)
		{
			Exception failure = null;
			var thread = new System.Threading.Thread(() =>
			{
				using (var timer = new Timer { Interval = 300 })
				{
					timer.Tick += (s, e) =>
					{
						foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToArray())
							if (form is FileOpenForm open)
								answer(open);
							else if (pick != null && form.GetType().GetField("owner", AnyMember)?.GetValue(form) is FileDialog dialog)
							{
								// Into the file's folder first: Mono's dialog refuses a path typed in the virtual folder (Desktop://) it may have saved as its last one.
								var view = typeof(FileDialog).GetField("mwfFileView", AnyMember).GetValue(dialog);
								view.GetType().GetMethod("ChangeDirectory", new[] { typeof(object), typeof(string) }).Invoke(view, new object[] { null, Path.GetDirectoryName(pick) });
								((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", AnyMember).GetValue(dialog)).Text = pick;
								((Button)typeof(FileDialog).GetField("openSaveButton", AnyMember).GetValue(dialog)).PerformClick();
							}
							else
								form.DialogResult = DialogResult.Cancel;
					};
					timer.Start();
					failure = Record.Exception(job);
				}
			});
			thread.SetApartmentState(System.Threading.ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "the dialogs were not answered");
			Assert.Null(failure);
		}

		static void MouseDown(Control control, int x, int y) =>
			typeof(Control).GetMethod("OnMouseDown", AnyMember).Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });

		/// <summary>
		/// What a user does in the file-open dialog: picks the file (what Browse does once its file
		/// dialog has answered; that dialog stops at the hidden filter), the unit mm, the foot tab and
		/// the right side, fills in the rest, then OK.
		/// </summary>
		internal static Action<FileOpenForm> Pick(string file, FileType type, Action<FileOpenForm> fill = null) => form =>
		{
			typeof(FileOpenForm).GetField("m_file_ext", AnyMember).SetValue(form, Path.GetExtension(file));
			typeof(FileOpenForm).GetField("cadFileType", AnyMember).SetValue(form, type);
			var mesh = MainForm.LoadMeshFile(file, type, DialogTests.Field<ViewportLayout>(form, "viewportLayout1"), out var aux, out _);
			typeof(FileOpenForm).GetMethod("AddMeshToViewportLayout", AnyMember).Invoke(form, new object[] { mesh });
			DialogTests.Field<TextBox>(form, "textBox_Filename").Text = file;
			typeof(FileOpenForm).GetMethod("LoadAuxData", AnyMember).Invoke(form, new object[] { aux });
			typeof(FileOpenForm).GetMethod("UpdateInsolePresets", AnyMember).Invoke(form, new object[] { true });
			DialogTests.Field<RadioButton>(form, "radioButton_MM").Checked = true;
			DialogTests.Field<TabControl>(form, "tabControl_mainTabSelect").SelectedTab = DialogTests.Field<TabPage>(form, "tabPage2");
			DialogTests.Field<RadioButton>(form, "radioButton_Right").Checked = true;
			fill?.Invoke(form);
			DialogTests.Field<Button>(form, "SuccButton").PerformClick();
		};

		/// <summary>
		/// A mouse down on the Open button of a licensed window (as OpenExportTests.Form builds it, with
		/// the modifier window and the layer for the picked points that its OnLoad makes), with a file at
		/// the insole archive's (hidden) path so that the dialog lists the built-in presets.
		/// </summary>
		internal static MainForm Open()
		{
			var mf = OpenExportTests.Form();
			mf.ModifiersWin = new Forms.ModifierStackForm(mf);
			mf.DotsLayer = new MainForm.VpLayer(mf, "Dots", true, false, Color.Black);
			var archive = Path.Combine(Utils.AppData, StringTables.StringLookup.FWl1mr5TH8(4646));
			bool made = !File.Exists(archive);
			if (made)
			{
				Directory.CreateDirectory(Utils.AppData);
				File.WriteAllText(archive, "");
			}
			try
			{
				MouseDown(DialogTests.Field<Button>(mf, "button_openfile"), 10, 10);
			}
			finally
			{
				if (made)
					File.Delete(archive);
			}
			return mf;
		}

		static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), "QuaviRio-open-" + Guid.NewGuid().ToString("N") + extension);

		[Fact]
		public void MouseDownOnTheOpenButtonOpensTheFileOpenDialog()
		{
			var seen = new List<string>();
			bool noScene = false;
			OnOwnThread(form => { seen.Add("FileOpenForm"); form.DialogResult = DialogResult.Cancel; }, () =>
			{
				using (var mainForm = new MainForm())
				{
					MouseDown(DialogTests.Field<Button>(mainForm, "button_openfile"), 10, 10);
					// Cancelled: the window keeps its empty scene.
					noScene = mainForm.workset == null;
				}
			});
			Assert.Equal(new[] { "FileOpenForm" }, seen);
			Assert.True(noScene);
		}

		/// <summary>
		/// A foot-like scan (an ellipsoid 90 wide, 70 high, 250 long, its sole toward -Y) opens into the
		/// view that the open picks (the sole, toes up, the medial side right). Points, then four left
		/// clicks where the foot is drawn (first and fifth metatarsal heads, heel, arch) set its
		/// landmarks; then the foot is aligned (heel at the origin, sole on Y = 0) and trimmed at the
		/// arch height.
		/// </summary>
		[Fact]
		public void PointsThenFourClicksOnTheOpenedFootSetItsLandmarksAndAlignAndTrimIt()
		{
			var stl = TempFile(".stl");
			Point3D P(int i, int j) => new Point3D(-45 + 45 * Math.Sin(Math.PI * i / 24) * Math.Cos(Math.PI * j / 8),
				35 + 35 * Math.Sin(Math.PI * i / 24) * Math.Sin(Math.PI * j / 8), 125 - 125 * Math.Cos(Math.PI * i / 24));
			OpenExportTests.WriteStl(stl, from i in Enumerable.Range(0, 24) from j in Enumerable.Range(0, 16)
										  from t in new[] { new[] { P(i, j), P(i + 1, j), P(i + 1, j + 1) }, new[] { P(i, j), P(i + 1, j + 1), P(i, j + 1) } }
										  select t);
			OnOwnThread(Pick(stl, FileTypes.STL), () =>
			{
				var mf = Open();
				// The open has enabled Points (in the window as OnLoad leaves it, enabled).
				mf.Enabled = true;
				Assert.True(DialogTests.Field<CheckBox>(mf, "mirrorCheckBox2").Enabled);
				var vp = mf.Viewport;
				var drawn = new List<System.Drawing.Point>();
				using (var bmp = vp.RenderToBitmap(vp.ClientRectangle, vp.ClientSize, true, false))
					for (int y = 0; y < bmp.Height; y++)
						for (int x = 0; x < bmp.Width; x++)
							if (bmp.GetPixel(x, y).A > 0)
								drawn.Add(new System.Drawing.Point(x, y));
				Assert.NotEmpty(drawn);
				int x0 = drawn.Min(p => p.X), x1 = drawn.Max(p => p.X), y0 = drawn.Min(p => p.Y), y1 = drawn.Max(p => p.Y);

				MainWindowJobTests.Click(DialogTests.Field<CheckBox>(mf, "mirrorCheckBox2"));
				foreach (var (fx, fy) in new[] { (0.75, 0.3), (0.25, 0.33), (0.5, 0.85), (0.95, 0.55) })
					MouseDown(vp, (int)(x0 + fx * (x1 - x0)), (int)(y0 + fy * (y1 - y0)));

				Assert.NotNull(mf.foot[RefPoint.Arch]);
				Assert.Equal(0, mf.foot[RefPoint.Heel].DistanceTo(Point3D.Origin), 6);
				Assert.True(mf.foot[RefPoint.Mtp1].Z > 100 && Math.Abs(mf.foot[RefPoint.Mtp1].Y) < 1e-6 && Math.Abs(mf.foot[RefPoint.Mtp5].Y) < 1e-6);
				Assert.Equal(mf.workset.TrimmingDistance, mf.foot.Mesh.Vertices.Max(p => p.Y), 6);
			});
		}

		/// <summary>
		/// An image with a shoe size opens as a photo design: the picture, on a plane, is the foot.
		/// (The open then stops at the preset step: see README, hidden strings.)
		/// </summary>
		[Fact]
		public void AnImageWithAShoeSizeOpensAsAPhotoDesign()
		{
			var png = TempFile(".png");
			using (var image = new Bitmap(100, 250))
				image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
			OnOwnThread(Pick(png, FileTypes.ImageFile, form =>
			{
				DialogTests.Field<RadioButton>(form, "radioButton_ShoeSize").Checked = true;
				DialogTests.Field<NumericUpDown>(form, "numericUpDown_ShoeSize").Value = 42;
			}), () =>
			{
				var mf = Open();
				Assert.True(mf.workset.IsDesignFromPhoto);
				Assert.Equal(LUnit.Photo, mf.workset.InputUnit);
				Assert.Equal(42, mf.workset.ShoeSize);
				Assert.Equal(new Size(100, 250), mf.foot.TextureImage.Size);
			});
		}

		/// <summary>
		/// The scale of a photo design measures from the back of the heel towards the middle of both
		/// metatarsal heads; an unaligned photo scan whose shoe size is zero (unset) takes the
		/// metatarsal length entered instead.
		/// </summary>
		[Fact]
		public void PhotoScaleMeasuresTowardsBothMetatarsalHeadsAndTakesTheMetatarsalLengthWhenTheShoeSizeIsZero()
		{
			using (var mf = new MainForm())
			{
				var piece = new WorkPiece(mf);
				piece[RefPoint.BackHeel] = piece[RefPoint.Heel] = new Point3D(0, 0, 0);
				piece[RefPoint.Mtp1] = new Point3D(-30, 0, 180);
				piece[RefPoint.Mtp5] = new Point3D(30, 0, 160);
				mf.workset = new WorkSet(mf) { IsDesignFromPhoto = true, ShoeSize = 42 };
				// Size 42 puts the metatarsal heads 280 * 2/3 from the heel; MTP1 lies 180 along the axis to their middle.
				Assert.Equal(280.0 * 2 / 3 / 180, mf.GuesstimateScaleFactor(piece, false), 9);
				mf.workset = new WorkSet(mf) { ShoeSize = 0, MetatarsalLocation = 180 };
				piece[RefPoint.Mtp1] = new Point3D(0, 0, 90);
				Assert.Equal(180 * 0.85 / 90, mf.GuesstimateScaleFactor(piece, false), 9);
			}
		}

		/// <summary>An OBJ scan whose .mtl names a texture image opens with that image on the foot.</summary>
		[Fact]
		public void ATexturedObjScanGivesTheFootItsTexture()
		{
			var obj = TempFile(".obj");
			using (var image = new Bitmap(64, 32))
				image.Save(Path.ChangeExtension(obj, ".png"), System.Drawing.Imaging.ImageFormat.Png);
			File.WriteAllText(Path.ChangeExtension(obj, ".mtl"), "newmtl skin\nKd 1 1 1\nmap_Kd " + Path.GetFileName(Path.ChangeExtension(obj, ".png")) + "\n");
			File.WriteAllText(obj, "mtllib " + Path.GetFileName(Path.ChangeExtension(obj, ".mtl")) + "\nv -10 0 0\nv -10 0 100\nv -50 0 0\nvt 0 0\nvt 0 1\nvt 1 0\nusemtl skin\nf 1/1 2/2 3/3\n");
			OnOwnThread(Pick(obj, FileTypes.OBJ), () => Assert.Equal(new Size(64, 32), Open().foot.TextureImage?.Size));
		}

		/// <summary>A scan with an .rtf note in its folder opens with that note in the note window.</summary>
		[Fact]
		public void AScanWithANoteBesideItOpensWithTheNote()
		{
			var dir = TempFile("");
			var obj = Path.Combine(dir, "foot12.obj");
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "note.rtf"), @"{\rtf1\ansi Left heel pain}");
			File.WriteAllText(obj, "v -10 0 0\nv -10 0 100\nv -50 0 0\nf 1 2 3\n");
			OnOwnThread(Pick(obj, FileTypes.OBJ), () => Assert.Contains("Left heel pain", Open().rtfLoader.richTextBox_RTFLoader.Text));
		}
	}
}
