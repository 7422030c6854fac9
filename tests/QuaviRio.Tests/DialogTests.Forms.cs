using System;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using QuaviRio.Forms;
using QuaviRio.Modification;
using QuaviRio.Special;
using Xunit;

namespace QuaviRio.Tests
{
	public partial class DialogTests
	{
		/// <summary>Pumps the message loop until the stack's async work has left the condition true.</summary>
		static void WaitFor(Func<bool> condition)
		{
			var until = DateTime.Now.AddSeconds(20);
			while (!condition() && DateTime.Now < until)
				Application.DoEvents();
			Assert.True(condition());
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
