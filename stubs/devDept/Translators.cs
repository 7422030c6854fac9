// Stand-in for devDept.Eyeshot.Translators of the devDept Eyeshot CAD control (not served by any registry): the STL
// reader (binary and ASCII) and the Wavefront OBJ reader (v, vt, vn, f; materials from the .mtl file) that QuaviRio
// calls, as work units that produce a Mesh.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot.Translators
{
	public abstract class ReadFileAsync : WorkUnit
	{
		public Stream Stream { get; protected set; }
		protected readonly string FileName;
		public Entity[] Entities { get; protected set; } = new Entity[0];
		protected ReadFileAsync(string fileName) { FileName = fileName; Stream = File.OpenRead(fileName); }
		protected ReadFileAsync(Stream stream) { Stream = stream; }
		/// <summary>Reads the file on the calling thread.</summary>
		public void DoWork() => DoWork(null, new DoWorkEventArgs(null));
		/// <summary>
		/// The worker argument is not used, so this stub reports no progress and never checks for
		/// cancellation, while Eyeshot's file readers report their reading progress to the
		/// viewport's progress bar.
		/// </summary>
		protected override void DoWork(BackgroundWorker worker, DoWorkEventArgs e) => Read();
		protected abstract void Read();
		protected static double D(string s) => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	/// <summary>Reads an STL file (binary or ASCII) into one welded Mesh.</summary>
	public class ReadSTL : ReadFileAsync
	{
		public ReadSTL(string fileName) : base(fileName) { }

		protected override void Read()
		{
			var ms = new MemoryStream();
			if (Stream.CanSeek) Stream.Position = 0;
			Stream.CopyTo(ms);
			var bytes = ms.ToArray();
			var pts = new List<Point3D>();
			bool binary = bytes.Length >= 84 && 84 + 50L * BitConverter.ToUInt32(bytes, 80) == bytes.Length;
			if (binary)
			{
				var n = BitConverter.ToUInt32(bytes, 80);
				for (int i = 0; i < n; i++)
				{
					int o = 84 + i * 50 + 12;
					for (int k = 0; k < 3; k++, o += 12)
						pts.Add(new Point3D(BitConverter.ToSingle(bytes, o), BitConverter.ToSingle(bytes, o + 4), BitConverter.ToSingle(bytes, o + 8)));
				}
			}
			else
			{
				foreach (var line in Encoding.ASCII.GetString(bytes).Split('\n'))
				{
					var t = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					if (t.Length >= 4 && t[0] == "vertex") pts.Add(new Point3D(D(t[1]), D(t[2]), D(t[3])));
				}
				if (pts.Count == 0) throw new InvalidDataException("Not an STL file: " + FileName);
			}
			var tris = Enumerable.Range(0, pts.Count / 3).Select(i => new IndexTriangle(3 * i, 3 * i + 1, 3 * i + 2)).ToArray();
			var mesh = new Mesh(pts.ToArray(), tris);
			mesh.Weld();
			mesh.UpdateNormals();
			Entities = new Entity[] { mesh };
		}
	}

	/// <summary>Reads a Wavefront OBJ file (v, vt, vn, f, usemtl, mtllib) into one Mesh.</summary>
	public class ReadOBJ : ReadFileAsync
	{
		readonly Mesh.edgeStyleType edgeStyle = Mesh.edgeStyleType.Free;
		readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();
		public ReadOBJ(string fileName) : base(fileName) { }
		/// <summary>The flag's meaning is not known; LoadMeshFile passes false and then takes the texture from the material, so textures are always read.</summary>
		public ReadOBJ(string fileName, bool flag) : base(fileName) { }
		public ReadOBJ(Stream stream, Mesh.edgeStyleType edgeStyle) : base(stream) { this.edgeStyle = edgeStyle; }

		protected override void Read()
		{
			var v = new List<Point3D>();
			var vt = new List<PointF>();
			var vn = new List<Vector3D>();
			var tris = new List<IndexTriangle>();
			var normals = new Dictionary<int, Vector3D>();
			string material = null;
			if (Stream.CanSeek) Stream.Position = 0;
			var reader = new StreamReader(Stream);
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				var t = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (t.Length == 0 || t[0].StartsWith("#")) continue;
				switch (t[0])
				{
					case "v": v.Add(new Point3D(D(t[1]), D(t[2]), t.Length > 3 ? D(t[3]) : 0)); break;
					case "vt": vt.Add(new PointF((float)D(t[1]), t.Length > 2 ? (float)D(t[2]) : 0)); break;
					case "vn": vn.Add(new Vector3D(D(t[1]), D(t[2]), D(t[3]))); break;
					case "usemtl": material = t.Length > 1 ? t[1] : null; break;
					case "mtllib": if (FileName != null && t.Length > 1) ReadMtl(Path.Combine(Path.GetDirectoryName(FileName), line.Trim().Substring(6).Trim())); break;
					case "f":
						var corners = t.Skip(1).Select(c =>
						{
							var s = c.Split('/');
							int Idx(int k, int count) => s.Length > k && s[k] != "" ? (int.Parse(s[k]) is var i && i < 0 ? count + i : i - 1) : -1;
							return (v: Idx(0, v.Count), t: Idx(1, vt.Count), n: Idx(2, vn.Count));
						}).ToList();
						for (int k = 1; k + 1 < corners.Count; k++)
						{
							var (a, b, c) = (corners[0], corners[k], corners[k + 1]);
							foreach (var x in new[] { a, b, c }) if (x.n >= 0) normals[x.v] = vn[x.n];
							bool hasN = a.n >= 0 && b.n >= 0 && c.n >= 0, hasT = a.t >= 0 && b.t >= 0 && c.t >= 0;
							tris.Add(hasN && hasT ? new RichSmoothTriangle(a.v, b.v, c.v, a.v, b.v, c.v, a.t, b.t, c.t)
								: hasT ? new RichTriangle(a.v, b.v, c.v, a.t, b.t, c.t)
								: hasN ? new SmoothTriangle(a.v, b.v, c.v) : new IndexTriangle(a.v, b.v, c.v));
						}
						break;
				}
			}
			var nature = vt.Count > 0 ? (vn.Count > 0 ? Mesh.natureType.RichSmooth : Mesh.natureType.RichPlain) : vn.Count > 0 ? Mesh.natureType.Smooth : Mesh.natureType.Plain;
			var mesh = new Mesh(v.ToArray(), tris.ToArray(), nature) { EdgeStyle = edgeStyle, MaterialName = material };
			if (vt.Count > 0) mesh.TextureCoords = vt.ToArray();
			mesh.UpdateNormals();
			foreach (var kv in normals) { var n = (Vector3D)kv.Value.Clone(); n.Normalize(); mesh.Normals[kv.Key] = n; }
			Entities = new Entity[] { mesh };
		}

		void ReadMtl(string path)
		{
			if (!File.Exists(path)) return;
			Material cur = null;
			foreach (var line in File.ReadAllLines(path))
			{
				var t = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (t.Length < 2) continue;
				if (t[0] == "newmtl") materials[t[1]] = cur = new Material(t[1]);
				else if (cur == null) continue;
				else if (t[0] == "Kd") cur.Diffuse = Color.FromArgb((int)(255 * D(t[1])), (int)(255 * D(t[2])), (int)(255 * D(t[3])));
				else if (t[0] == "Ka") cur.Ambient = Color.FromArgb((int)(255 * D(t[1])), (int)(255 * D(t[2])), (int)(255 * D(t[3])));
				else if (t[0] == "map_Kd")
				{
					var img = Path.Combine(Path.GetDirectoryName(path), line.Trim().Substring(6).Trim());
					if (File.Exists(img)) using (var b = new Bitmap(img)) cur.TextureImage = new Bitmap(b);
				}
			}
		}

		/// <summary>Adds the materials named by the file's .mtl library to the viewport.</summary>
		public void FillMaterials(ViewportLayout viewport)
		{
			foreach (var kv in materials) viewport.Materials[kv.Key] = kv.Value;
		}
	}
}
