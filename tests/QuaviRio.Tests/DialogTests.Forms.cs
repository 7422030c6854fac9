using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using QuaviRio.Forms;
using QuaviRio.Modification;
using QuaviRio.Special;
using static QuaviRio.Utility.Data.InsolePreset;
using Xunit;

namespace QuaviRio.Tests
{
	public partial class DialogTests
	{
		/// <summary>A designer field of a form, by its variable name.</summary>
		static T Field<T>(object form, string name) =>
			(T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);

		/// <summary>Pumps the message loop until the stack's async work has left the condition true.</summary>
		static void WaitFor(Func<bool> condition)
		{
			var until = DateTime.Now.AddSeconds(20);
			while (!condition() && DateTime.Now < until)
				Application.DoEvents();
			Assert.True(condition());
		}

		[Fact]
		public void CreateInsolePresetReturnsTheOptionsTheUserSet()
		{
			using (var form = new CreateInsolePreset())
			{
				form.Shown += (s, e) => {
					Field<RadioButton>(form, "archLengthRiehleRadioButton").Checked = true;
					Field<RadioButton>(form, "widthAtAllBoundingBoxesRadioButton").Checked = true;
					Field<RadioButton>(form, "heightInMedialSideRadioButton").Checked = true;
					Field<CheckBox>(form, "shoeSizeCheckBox").CheckState = CheckState.Checked;
					Field<NumericUpDown>(form, "shoeSizeNumericUpDown").Value = 42;
					Field<CheckBox>(form, "shoeSizeRangeCheckBox").Checked = true;
					Field<NumericUpDown>(form, "shoeSizeMinNumericUpDown").Value = 40;
					Field<NumericUpDown>(form, "shoeSizeMaxNumericUpDown").Value = 44;
					Field<NumericUpDown>(form, "forefootMarginNumericUpDown").Value = 3;
					Field<NumericUpDown>(form, "rearfootMarginNumericUpDown").Value = -2;
					Field<Button>(form, "okButton").PerformClick();
				};
				Assert.Equal(DialogResult.OK, form.ShowDialog());
				InsolePresetOptions o = form.InsolePresetOptions;
				Assert.Equal(LengthScalingMode.ArchLengthRiehle, o.LengthScaling);
				Assert.Equal(WidthScalingMode.WidthAtLocationsOfAllBoundingBoxes, o.WidthScaling);
				Assert.Equal(HeightScalingMode.HeightInMedialSideAtCopRl, o.HeightScaling);
				Assert.True(o.HasShoeSize);
				Assert.True(o.HasShoeSizeRange);
				Assert.Equal((42.0, 40.0, 44.0, 3.0, -2.0), (o.ShoeSize, o.ShoeSizeMin, o.ShoeSizeMax, o.ForefootMargin, o.RearfootMargin));
			}
		}

		[Fact]
		public void CreateInsolePresetStaysOpenWhileAScalingModeIsMissing()
		{
			using (var form = new CreateInsolePreset())
			{
				bool stayedOpen = false;
				form.Shown += (s, e) => {
					Field<RadioButton>(form, "widthAtSpecificLocationsRadioButton").Checked = false;
					Field<Button>(form, "okButton").PerformClick();
					stayedOpen = form.DialogResult == DialogResult.None;
					Field<Button>(form, "cancelButton").PerformClick();
				};
				Assert.Equal(DialogResult.Cancel, form.ShowDialog());
				Assert.True(stayedOpen);
				Assert.Null(form.InsolePresetOptions);
			}
		}

		static Mesh Plate()
		{
			var v = new Point3D[] { new Point3D(-40, 0, 0), new Point3D(40, 0, 0), new Point3D(-40, 0, 250), new Point3D(40, 0, 250) };
			return new Mesh(v, new[] { new IndexTriangle(0, 2, 1), new IndexTriangle(1, 2, 3) });
		}

		[Fact]
		public void ModifierStackFormRemovesAndReordersTheModifiersOfAStack()
		{
			var mf = new MainForm();
			var piece = new WorkPiece(mf) { Mesh = Plate() };
			var stack = new ModifierStack(mf, piece, "");
			stack.AddModifier(typeof(Lengthen), "{\"Value\":10}", false, "a").Wait();
			stack.AddModifier(typeof(Expand), "{\"Value\":10,\"Method\":0}", false, "b").Wait();
			stack.AddModifier(typeof(Lengthen), "{\"Value\":5}", false, "c").Wait();
			using (var form = new ModifierStackForm(mf) { ModifierStack = stack })
			{
				form.Show();
				Assert.Equal(3, form.RowCount);
				var grid = Field<DataGridView>(form, "modifiersGrid");
				string Order() => string.Concat(stack.Modifiers.Select(m => m.Description));

				grid.CurrentCell = grid.Rows[2].Cells[1];
				Field<Button>(form, "upButton").PerformClick();
				WaitFor(() => Order() == "acb");

				grid.CurrentCell = grid.Rows[0].Cells[1];
				Field<Button>(form, "downButton").PerformClick();
				WaitFor(() => Order() == "cab");

				grid.CurrentCell = grid.Rows[1].Cells[1];
				Field<Button>(form, "removeButton").PerformClick();
				WaitFor(() => Order() == "cb");
				Assert.Equal(2, form.RowCount);
				Assert.Equal("c", grid.Rows[0].Cells[2].Value);
			}
		}
	}
}
