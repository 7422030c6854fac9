/*
 * Checks that texture settings, compressed meshes, metrics and whole aux-data files survive a JSON
 * write and read with their values intact. The static constructor installs the same default
 * serializer settings with custom converters, and the language runs it before any test in the
 * class. Each test builds its objects, sends them through Json.NET (in memory with RoundTrip, or
 * through a temporary file), and compares the fields that come back.
 */
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot;
using Newtonsoft.Json;
using QuaviRio.Modification;
using QuaviRio.Data;
using QuaviRio.Utility.Data;
using Xunit;

namespace QuaviRio.Tests
{
	public class DataTests
	{
		/// <summary>The JSON settings Startup.Program sets before anything is written.</summary>
		static DataTests()
		{
			// DefaultSettings is process-wide, so every later JsonConvert call without explicit
			// settings uses these converters, including calls from other test classes.
			JsonConvert.DefaultSettings = () => new JsonSerializerSettings
			{
				Formatting = Formatting.Indented,
				Converters = { new IVertexConverter(), new TextureMappingDataCreationConverter(), new ImagePngStringConverter() }
			};
		}

		/// <summary>
		/// Deserializes into the declared type T, so anything the serializer or its converters do
		/// not write comes back at its default.
		/// </summary>
		static T RoundTrip<T>(T value) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));

		[Fact]
		public void TextureInfoAsTheExportWritesItReadsBack()
		{
			// A 4x2 image with one coloured pixel in the last column of the second row, so the
			// pixel check below shows that pixel data survives, not only the size.
			var image = new Bitmap(4, 2);
			image.SetPixel(3, 1, Color.FromArgb(255, 10, 200, 30));
			// A quarter turn about X, which gives a non-identity matrix to compare after reading
			// back.
			var rotation = new Rotation(-System.Math.PI / 2, Vector3D.AxisX);
			var info = new TextureInfo
			{
				ImageFile = "temp.jpg",
				IsActive = true,
				Image = image,
				TextureMappingData = new TextureMappingData(textureMappingType.Flat, 0.5, 1, new Vector3D(-10, -5, 0), new Point3D(10, 5, 2), rotation),
				TextureTransformation = new Translation(1, 2, 3),
			};

			var back = RoundTrip(info);

			Assert.Equal("temp.jpg", back.ImageFile);
			Assert.True(back.IsActive);
			Assert.Equal(new Size(4, 2), back.Image.Size);
			Assert.Equal(Color.FromArgb(255, 10, 200, 30).ToArgb(), ((Bitmap)back.Image).GetPixel(3, 1).ToArgb());
			var m = back.TextureMappingData;
			Assert.Equal(textureMappingType.Flat, m.MappingType);
			Assert.Equal((0.5, 1.0), (m.ScaleX, m.ScaleY));
			Assert.Equal((-10.0, -5.0, 0.0), (m.Min.X, m.Min.Y, m.Min.Z));
			Assert.Equal((10.0, 5.0, 2.0), (m.Max.X, m.Max.Y, m.Max.Z));
			Assert.Equal(rotation.Matrix, m.Transformation.Matrix);
			Assert.Equal(new Translation(1, 2, 3).Matrix, back.TextureTransformation.Matrix);
		}

		[Fact]
		public void MeshAndMetricsKeptInAuxDataReadBack()
		{
			// Vertex 4 is a copy of vertex 2 (a seam).
			var mesh = new Mesh(new[] { new Point3D(0, 0, 0), new Point3D(1.25, 0, 0), new Point3D(0, 2, 0), new Point3D(0, 0, 3), new Point3D(0, 2, 0) },
				new[] { new IndexTriangle(0, 1, 2), new IndexTriangle(0, 4, 3) });
			var metrics = new AuxMetrics { LengthUnit = LUnit.Meter, IsRight = true, Mtp1 = new Point3D(1, 2, 3), Arch = null };

			// Two encodings of the same mesh: the first is expected to give back the exact
			// vertices and triangle indices, the second is checked through its vertex and triangle
			// accessors.
			var exact = RoundTrip(new CompressedMesh(mesh, false, false)).GetMesh(true);
			var small = RoundTrip(new CompressedMesh(mesh, true, true));
			var m = RoundTrip(metrics);

			Assert.Equal(mesh.Vertices, exact.Vertices);
			Assert.Equal(new[] { (0, 1, 2), (0, 4, 3) }, System.Array.ConvertAll(exact.Triangles, t => (t.V1, t.V2, t.V3)));
			Assert.Equal(1.25, small.GetVertices()[1].X);
			// With combineCopies the duplicate vertex 4 is replaced by vertex 2, its equal, so
			// triangle (0, 4, 3) reads back as (0, 2, 3).
			var seam = small.GetTriangles(combineCopies: true)[1];
			Assert.Equal((0, 2, 3), (seam.V1, seam.V2, seam.V3));
			// Written as LUnit.Meter but compared with LUnit.M.
			Assert.Equal((LUnit.M, true, 3.0), (m.LengthUnit, m.IsRight, m.Mtp1.Z));
			// A null landmark must stay null, not turn into a default point.
			Assert.Null(m.Arch);
		}

		[Fact]
		public void AuxDataWrittenByTheExportReadsBack()
		{
			var mesh = new Mesh(new[] { new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(0, 2, 0) }, new[] { new IndexTriangle(0, 1, 2) });
			var unmodified = new CompressedMesh(mesh, false, false);
			var aux = new InsoleAuxData
			{
				FileKind = FileKind.InsoleV1,
				LicenseID = "42",
				Metrics = new AuxMetrics { LengthUnit = LUnit.Meter, IsRight = true, Mtp1 = new Point3D(1, 2, 3) },
				TextureInfo = new TextureInfo { ImageFile = "temp.jpg", Image = new Bitmap(2, 2), TextureTransformation = new Translation(1, 2, 3) },
				UnmodifiedInsole = unmodified,
				// As PopulateAuxData stores the perfect-fit reference: only vertices, sharing the triangles.
				BasicInsole = new CompressedMesh { Vertices = unmodified.Vertices, VertexIndices = unmodified.VertexIndices },
				Modifiers = new[] { new ModifierInfo { AgentSerializedName = "Smooth", SerializedParams = "{\"Steps\":3}", Description = "smooth", Enabled = true } },
				InsolePresetOptions = new InsolePreset.InsolePresetOptions { HasShoeSize = true, ShoeSize = 42 },
			};
			// The real file path is used so that WriteToJsonFile and FromJsonFile are tested
			// together, as the export and import use them.
			string path = Path.GetTempFileName();
			aux.WriteToJsonFile(path);
			string json = File.ReadAllText(path);
			var back = InsoleAuxData.FromJsonFile(path);
			File.Delete(path);

			// Both meshes hold the same index array, yet the text holds only one VertexIndices
			// entry, so the shared array is written once.
			Assert.Single(Regex.Matches(json, "VertexIndices"));
			// After reading, the two meshes share one array instance again rather than holding two
			// equal copies.
			Assert.Same(back.UnmodifiedInsole.VertexIndices, back.BasicInsole.VertexIndices);
			Assert.Equal(mesh.Vertices, back.BasicInsole.GetVertices());
			Assert.Equal((FileKind.Insole, "42", LUnit.M, 3.0), (back.FileKind, back.LicenseID, back.Metrics.LengthUnit, back.Metrics.Mtp1.Z));
			// Entry [2, 3] of Translation(1, 2, 3) is its Z offset, 3.
			Assert.Equal(("temp.jpg", 2, 3.0), (back.TextureInfo.ImageFile, back.TextureInfo.Image.Width, back.TextureInfo.TextureTransformation[2, 3]));
			var mod = Assert.Single(back.Modifiers);
			Assert.Equal(("Smooth", "{\"Steps\":3}", "smooth", true), (mod.AgentSerializedName, mod.SerializedParams, mod.Description, mod.Enabled));
			Assert.Equal((true, 42.0), (back.InsolePresetOptions.HasShoeSize, back.InsolePresetOptions.ShoeSize));
		}
	}
}
