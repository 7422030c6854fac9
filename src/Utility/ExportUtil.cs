using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Dropbox.Api;
using Dropbox.Api.Files;

namespace QuaviRio.Utility
{
	/// <summary>
	/// Writes the exported files (mesh as STL or OBJ, or the viewport's image) and uploads an
	/// export folder to Dropbox.
	/// </summary>
	public static class ExportUtil
	{
		/// <summary>
		/// Writes the meshes of the viewport (only the selected ones when selectedOnly) to path.
		/// The format is the file type of the extension (FileTypes.ByExtension): OBJ, the
		/// viewport's image (PNG) for an image type, any other STL (binary, or text when ascii).
		/// Returns "" or the error.
		/// </summary>
		public static string WriteMeshFile(ViewportLayout vp, string path, bool selectedOnly, bool ascii)
		{
			try
			{
				var type = FileTypes.ByExtension.TryGetValue(Path.GetExtension(path).ToLower(), out var types) ? types.First() : FileTypes.STL;
				if (type == FileTypes.ImageFile)
				{
					using (var bmp = new Bitmap(Math.Max(1, vp.Width), Math.Max(1, vp.Height)))
					{
						vp.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
						bmp.Save(path, ImageFormat.Png);
					}
					return "";
				}
				var meshes = vp.Entities.OfType<Mesh>().Where(m => !selectedOnly || m.Selected).ToArray();
				if (meshes.Length == 0)
					return "There is no mesh to export.";
				var mesh = meshes[0];
				// Several meshes are written as one: their vertex indices are shifted past the
				// vertices of the meshes before them.
				if (meshes.Length > 1)
				{
					var vertices = meshes.SelectMany(m => m.Vertices).ToArray();
					int offset = 0;
					var triangles = meshes.SelectMany(m =>
					{
						int o = offset;
						offset += m.Vertices.Length;
						return m.Triangles.Select(t => new IndexTriangle(t.V1 + o, t.V2 + o, t.V3 + o));
					}).ToArray();
					mesh = new Mesh(vertices, triangles);
				}
				if (type == FileTypes.OBJ)
					WriteObj(mesh, path, null);
				else
					WriteMesh(mesh, path, ascii);
				return "";
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// Writes the mesh as STL: binary, or text when ascii.
		/// </summary>
		public static void WriteMesh(Mesh mesh, string path, bool ascii)
		{
			var v = mesh.Vertices;
			if (ascii)
			{
				var sb = new StringBuilder("solid mesh\n");
				foreach (var t in mesh.Triangles)
				{
					var n = Normal(v[t.V1], v[t.V2], v[t.V3]);
					sb.Append(string.Format(CultureInfo.InvariantCulture, "facet normal {0} {1} {2}\n outer loop\n", n.X, n.Y, n.Z));
					foreach (var p in new[] { v[t.V1], v[t.V2], v[t.V3] })
						sb.Append(string.Format(CultureInfo.InvariantCulture, "  vertex {0} {1} {2}\n", p.X, p.Y, p.Z));
					sb.Append(" endloop\nendfacet\n");
				}
				sb.Append("endsolid mesh\n");
				File.WriteAllText(path, sb.ToString());
				return;
			}
			using (var w = new BinaryWriter(File.Create(path)))
			{
				w.Write(new byte[80]);
				w.Write((uint)mesh.Triangles.Length);
				foreach (var t in mesh.Triangles)
				{
					var n = Normal(v[t.V1], v[t.V2], v[t.V3]);
					foreach (var c in new[] { n.X, n.Y, n.Z })
						w.Write((float)c);
					foreach (var p in new[] { v[t.V1], v[t.V2], v[t.V3] })
					{
						w.Write((float)p.X);
						w.Write((float)p.Y);
						w.Write((float)p.Z);
					}
					w.Write((ushort)0);
				}
			}
		}

		/// <summary>
		/// Writes the mesh as Wavefront OBJ; with values, each vertex line carries its value as
		/// the fourth (w) coordinate.
		/// </summary>
		public static void WriteObj(Mesh mesh, string path, double[] values)
		{
			var sb = new StringBuilder();
			var v = mesh.Vertices;
			for (int i = 0; i < v.Length; i++)
				sb.Append(values == null
					? string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}\n", v[i].X, v[i].Y, v[i].Z)
					: string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2} {3}\n", v[i].X, v[i].Y, v[i].Z, values[i]));
			foreach (var t in mesh.Triangles)
				sb.Append($"f {t.V1 + 1} {t.V2 + 1} {t.V3 + 1}\n");
			File.WriteAllText(path, sb.ToString());
		}

		private static Vector3D Normal(Point3D a, Point3D b, Point3D c)
		{
			var n = Vector3D.Cross(new Vector3D(a, b), new Vector3D(a, c));
			var length = n.Length;
			return length > 0 ? n / length : n;
		}

		/// <summary>
		/// Uploads every file under folder to Dropbox, each under its path relative to basePath.
		/// Returns "" or the error.
		/// </summary>
		public static async Task<string> UploadFolderToDropbox(string token, string folder, string basePath)
		{
			try
			{
				var root = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				using (var client = new DropboxClient(token))
					foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
					{
						var remote = Path.GetFullPath(file).Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/');
						if (!remote.StartsWith("/"))
							remote = "/" + remote;
						using (var stream = File.OpenRead(file))
							await client.Files.UploadAsync(new CommitInfo(remote, WriteMode.Add.Instance, true, null, false, null, false), stream);
					}
				return "";
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}
	}
}
