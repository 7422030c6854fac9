/*
 * Drives the program's dialogs and the modifier picker through their own controls, which the tests
 * fetch by field name with Field. WaitFor pumps the Windows Forms message loop so that handlers
 * awaiting async work can finish before their results are checked. Tests that touch process-wide
 * state (the synchronization context, the picker's preset folder, the saved settings) keep the old
 * value and put it back in a finally block, so the other tests see it unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using QuaviRio.Forms;
using QuaviRio.Modification;
using QuaviRio.Special;
using QuaviRio.UserControls;
using Xunit;

namespace QuaviRio.Tests
{
	public partial class DialogTests
	{
		/// <summary>Pumps the message loop until the stack's async work has left the condition true.</summary>
		internal static void WaitFor(Func<bool> condition)
		{
			// The 20-second limit ends the wait when the condition never holds, and the final
			// assert turns that into a failure. The condition is checked once more after the loop,
			// so it still passes if it became true on the last pump.
			var until = DateTime.Now.AddSeconds(20);
			while (!condition() && DateTime.Now < until)
				Application.DoEvents();
			Assert.True(condition());
		}

		static Mesh Plate()
		{
			// An 80 by 250 rectangle in the Y = 0 plane, from x -40 to 40 and z 0 to 250, made of
			// two triangles.
			var v = new Point3D[] { new Point3D(-40, 0, 0), new Point3D(40, 0, 0), new Point3D(-40, 0, 250), new Point3D(40, 0, 250) };
			return new Mesh(v, new[] { new IndexTriangle(0, 2, 1), new IndexTriangle(1, 2, 3) });
		}

		[Fact]
		public async Task ModifierStackFormRemovesAndReordersTheModifiersOfAStack()
		{
			var mf = new MainForm();
			var piece = new WorkPiece(mf) { Mesh = Plate() };
			var stack = new ModifierStack(mf, piece, "");
			await stack.AddModifier(typeof(Lengthen), "{\"Value\":10}", false, "a");
			await stack.AddModifier(typeof(Expand), "{\"Value\":10,\"Method\":0}", false, "b");
			await stack.AddModifier(typeof(Lengthen), "{\"Value\":5}", false, "c");
			// Kept so the finally block can restore it. Otherwise later tests on this thread would
			// post their continuations to this form's loop.
			var context = SynchronizationContext.Current;
			// As in the program, the buttons' awaits come back on the window's message loop.
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			try
			{
				using (var form = new ModifierStackForm(mf) { ModifierStack = stack })
				{
					form.Show();
					Assert.Equal(3, form.RowCount);
					var list = Field<CheckedListBox>(form, "modifiersList");
					string Stack() => string.Concat(stack.Modifiers.Select(m => m.Description));
					// Each row's last character is compared. With the descriptions "a", "b" and
					// "c", this gives the same string as Stack, so the list's order is checked
					// against the stack's.
					string Rows() => string.Concat(list.Items.Cast<string>().Select(t => t.Substring(t.Length - 1)));
					// Each button ends by selecting the row the modifier went to (after a remove, the next one).
					void Click(int row, string button, string expected, int selectedAfter)
					{
						list.SelectedIndex = row;
						Field<Button>(form, button).PerformClick();
						WaitFor(() => Stack() == expected && Rows() == expected && list.SelectedIndex == selectedAfter);
					}

					// Traced: "abc" with row 2 (c) moved up gives "acb", and c is now at 1. Then a
					// at row 0 moved down gives "cab", with a at 1. Removing row 1 (a) leaves "cb"
					// and selects the next row, b, still at index 1.
					Click(2, "upButton", "acb", 1);
					Click(0, "downButton", "cab", 1);
					Click(1, "removeButton", "cb", 1);
					Assert.Equal(2, form.RowCount);
				}
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(context);
			}
		}

		/// <summary>Every shown control has a size and lies inside its parent, unless the parent scrolls.</summary>
		static void AssertLaidOut(Control c)
		{
			foreach (Control k in c.Controls)
			{
				if (!k.Visible)
					continue;
				Assert.True(k.Width > 0 && k.Height > 0, k.Name);
				// Docked controls and children of an auto-scrolling parent may extend past the
				// client area, so only the others are bounded. The 2-pixel margin allows for edge
				// rounding.
				if (!(c is ScrollableControl sc && sc.AutoScroll) && k.Dock == DockStyle.None)
					Assert.True(k.Left >= 0 && k.Top >= 0 && k.Right <= c.ClientSize.Width + 2 && k.Bottom <= c.ClientSize.Height + 2, c.Name + "/" + k.Name + " " + k.Bounds);
				AssertLaidOut(k);
			}
		}

		[Fact]
		public void DialogsOpenWithTheirControlsLaidOut()
		{
			var mf = new MainForm();
			var forms = new Func<Form>[] {
				() => new FileOpenForm { Owner = mf }, () => new SettingsForm(), () => new RTFLoaderForm(),
				() => new CreateInsolePreset(), () => new ProgressBarForm(), () => new ModifierStackForm(mf),
			};
			foreach (var create in forms)
				using (var form = create())
				{
					form.Show();
					Application.DoEvents();
					Assert.True(form.Controls.Count > 0);
					AssertLaidOut(form);
				}
			// The file dialog's own handle setup passes the event on, as every form's does.
			using (var open = new FileOpenForm { Owner = mf })
			{
				bool created = false;
				open.HandleCreated += (s, e) => created = true;
				open.Show();
				Assert.True(created);
			}
		}

		[Fact]
		public void ModifierPickerListsItsCategoryPresetsAndKeepsTheOnesAdded()
		{
			string before = ModifierPicker.AppDataSubDir;
			// A fresh temporary folder means the tree shows only what this test writes, and the
			// finally block deletes it.
			ModifierPicker.AppDataSubDir = Path.Combine(Path.GetTempPath(), "picker-" + Guid.NewGuid().ToString("N"));
			try
			{
				Directory.CreateDirectory(Path.Combine(ModifierPicker.AppDataSubDir, "02_body"));
				File.WriteAllText(Path.Combine(ModifierPicker.AppDataSubDir, "02_body", "soft.txt"), "{}");
				using (var form = new Form())
				{
					var picker = new ModifierPicker();
					form.Controls.Add(picker);
					form.Show();
					Application.DoEvents();
					var available = Field<TreeView>(picker, "availableTree");
					// The picker lists these four categories. Only 02_body has a file, so
					// Nodes[1].Nodes[0] is soft.txt.
					Assert.Equal(new[] { "01_cad", "02_body", "03_make", "04_mod" }, available.Nodes.Cast<TreeNode>().Select(n => n.Text));
					available.SelectedNode = available.Nodes[1].Nodes[0];
					Field<Button>(picker, "addButton").PerformClick();
					string saved = picker.Serialize();
					// The added preset is saved as its path relative to the preset folder.
					Assert.Equal(Path.Combine("02_body", "soft.txt"), saved);
					picker.Deserialize(saved);
					Assert.Single(Field<TreeView>(picker, "selectedTree").Nodes);
				}
			}
			finally
			{
				Directory.Delete(ModifierPicker.AppDataSubDir, true);
				ModifierPicker.AppDataSubDir = before;
			}
		}

		[Fact]
		public void SettingsFormWritesTheSettingsItsPageShows()
		{
			string before = QuaviRio.Properties.Settings.Default.ClinicID;
			try
			{
				using (var form = new SettingsForm())
				{
					form.Show();
					var page = Field<SettingsTab>(form, "settingsTab");
					Field<TextBox>(page, "textBox_ClinicID").Text = "CL42";
					// Checked before closing: the page writes the setting as soon as the text
					// changes.
					Assert.Equal("CL42", QuaviRio.Properties.Settings.Default.ClinicID);
					Field<Button>(form, "closeButton").PerformClick();
					Assert.Equal(DialogResult.OK, form.DialogResult);
				}
			}
			finally
			{
				QuaviRio.Properties.Settings.Default.ClinicID = before;
			}
		}

		[Fact]
		public void SettingsPageSavesTheImageForwardChosenAndShowsItAgain()
		{
			string before = QuaviRio.Properties.Settings.Default.ImageSettings_ImageForward;
			try
			{
				using (var form = new SettingsForm())
				{
					form.Show();
					// The index is cast from the enum, so the items are expected in Directions
					// order.
					Field<ComboBox>(Field<SettingsTab>(form, "settingsTab"), "combobox_ImageForward").SelectedIndex = (int)Directions.Fwd;
				}
				// Checked after the form is disposed. The setting keeps the enum member's name,
				// and the second form must show it again.
				Assert.Equal(nameof(Directions.Fwd), QuaviRio.Properties.Settings.Default.ImageSettings_ImageForward);
				using (var form = new SettingsForm())
				{
					form.Show();
					Assert.Equal(nameof(Directions.Fwd), Field<ComboBox>(Field<SettingsTab>(form, "settingsTab"), "combobox_ImageForward").SelectedValue);
				}
			}
			finally
			{
				QuaviRio.Properties.Settings.Default.ImageSettings_ImageForward = before;
			}
		}
	}
}
