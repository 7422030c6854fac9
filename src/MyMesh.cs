using System.Collections.Generic;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using QuaviRio.Utility;

namespace QuaviRio
{
	/// <summary>
	/// A copy of the foot mesh whose triangles the user picks one by one (or by box) while the
	/// viewport is in a select action mode; the Delete key then removes SelectedTriangles.
	/// </summary>
	public class MyMesh : Mesh
	{
		private readonly MyViewportLayout viewport;
		public readonly List<int> SelectedTriangles = new List<int>();
		public bool isSelectionByBox;

		public MyMesh(MyViewportLayout vp, Mesh mesh) : base(mesh.Vertices, mesh.Triangles)
		{
			viewport = vp;
			Normals = mesh.Normals;
			TextureCoords = mesh.TextureCoords;
			MaterialName = mesh.MaterialName;
			Color = mesh.Color;
			ColorMethod = mesh.ColorMethod;
			vp.MouseClick += OnViewportClick;
		}

		private void OnViewportClick(object sender, MouseEventArgs e)
		{
			// A mesh that is no longer the foot's (replaced or deleted) stops listening.
			if (viewport.FindForm() is MainForm form && form.foot?.Mesh != this)
			{
				viewport.MouseClick -= OnViewportClick;
				return;
			}
			if (e.Button != MouseButtons.Left || viewport.ActionMode != actionType.SelectVisibleByPick)
				return;
			viewport.FindClosestTriangle(this, e.Location, out Point3D hit, out int index);
			if (hit == null || index < 0)
				return;
			// A second pick of the same triangle takes it out of the selection again.
			if (!SelectedTriangles.Remove(index))
				SelectedTriangles.Add(index);
			CompileSelected(viewport.renderContext);
			viewport.Invalidate();
		}

		/// <summary>
		/// Marks the picked triangles: the selection is shown as this entity's selected state.
		/// </summary>
		public void CompileSelected(RenderContextBase renderContext)
		{
			Selected = SelectedTriangles.Count > 0;
		}
	}
}
