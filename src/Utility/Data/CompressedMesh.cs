using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace QuaviRio.Utility.Data
{
	/// <summary>
	/// A mesh kept as zipped bytes: Vertices (X, Y, Z per vertex, as doubles or, when
	/// SinglePrecision, as floats), VertexIndices (V1, V2, V3 per triangle) and, when kept, the
	/// per-triangle Normals. Null parts are left out of the JSON.
	/// </summary>
	[Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
	public class CompressedMesh
	{
		public byte[] Vertices;
		public byte[] VertexIndices;
		public byte[] Normals;
		public bool SinglePrecision;

		public CompressedMesh()
		{
		}

		public CompressedMesh(Mesh mesh, bool singlePrecision, bool withNormals)
		{
			SinglePrecision = singlePrecision;
			Vertices = Encode3D(mesh.Vertices, singlePrecision).Zip();
			VertexIndices = EncodeTriangles(mesh.Triangles).Zip();
			if (withNormals && mesh.Normals != null && mesh.Normals.Length == mesh.Triangles.Length)
				Normals = Encode3D(mesh.Normals, singlePrecision).Zip();
		}

		public Point3D[] GetVertices() => Decode3D(Utils.Unzip(Vertices), SinglePrecision).Select(a => new Point3D(a[0], a[1], a[2])).ToArray();

		/// <summary>
		/// Fresh triangles, which callers may change. With combineCopies, triangles that use a copy
		/// of a vertex (another vertex at the very same place) use the first one instead, so the
		/// surface hangs together across seams.
		/// </summary>
		public IndexTriangle[] GetTriangles(bool combineCopies = false)
		{
			var tris = DecodeTriangles(Utils.Unzip(VertexIndices));
			if (combineCopies)
			{
				var vertices = GetVertices();
				var first = new Dictionary<(double, double, double), int>();
				var map = new int[vertices.Length];
				for (int i = 0; i < vertices.Length; i++)
				{
					var key = (vertices[i].X, vertices[i].Y, vertices[i].Z);
					if (!first.TryGetValue(key, out map[i]))
						first[key] = map[i] = i;
				}
				tris = tris.Select(t => new IndexTriangle(map[t.V1], map[t.V2], map[t.V3])).ToArray();
			}
			return tris;
		}

		/// <summary>
		/// Kept normals are restored; without them updateNormals computes new ones.
		/// </summary>
		public Mesh GetMesh(bool updateNormals)
		{
			var mesh = new Mesh(GetVertices(), GetTriangles());
			if (Normals != null)
				mesh.Normals = Decode3D(Utils.Unzip(Normals), SinglePrecision).Select(a => new Vector3D(a[0], a[1], a[2])).ToArray();
			else if (updateNormals)
				mesh.UpdateNormals();
			return mesh;
		}

		public static byte[] Encode3D(Point3D[] points) => Encode3D(points, false);

		public static byte[] Encode3D(Point3D[] points, bool singlePrecision)
		{
			var ms = new MemoryStream();
			using (var w = new BinaryWriter(ms))
				foreach (var p in points)
					for (int i = 0; i < 3; i++)
					{
						double d = i == 0 ? p.X : i == 1 ? p.Y : p.Z;
						if (singlePrecision) w.Write((float)d);
						else w.Write(d);
					}
			return ms.ToArray();
		}

		public static double[][] Decode3D(byte[] data, bool singlePrecision)
		{
			int size = singlePrecision ? 12 : 24;
			var r = new BinaryReader(new MemoryStream(data));
			var result = new double[data.Length / size][];
			for (int n = 0; n < result.Length; n++)
				result[n] = singlePrecision
					? new double[] { r.ReadSingle(), r.ReadSingle(), r.ReadSingle() }
					: new[] { r.ReadDouble(), r.ReadDouble(), r.ReadDouble() };
			return result;
		}

		public static byte[] EncodeTriangles(IndexTriangle[] triangles)
		{
			var data = new byte[triangles.Length * 12];
			for (int n = 0; n < triangles.Length; n++)
			{
				Buffer.BlockCopy(BitConverter.GetBytes(triangles[n].V1), 0, data, n * 12, 4);
				Buffer.BlockCopy(BitConverter.GetBytes(triangles[n].V2), 0, data, n * 12 + 4, 4);
				Buffer.BlockCopy(BitConverter.GetBytes(triangles[n].V3), 0, data, n * 12 + 8, 4);
			}
			return data;
		}

		/// <summary>Reads unzipped triangle indices as EncodeTriangles wrote them.</summary>
		public static IndexTriangle[] DecodeTriangles(byte[] data)
		{
			var result = new IndexTriangle[data.Length / 12];
			for (int n = 0; n < result.Length; n++)
				result[n] = new IndexTriangle(BitConverter.ToInt32(data, n * 12), BitConverter.ToInt32(data, n * 12 + 4), BitConverter.ToInt32(data, n * 12 + 8));
			return result;
		}
	}
}
