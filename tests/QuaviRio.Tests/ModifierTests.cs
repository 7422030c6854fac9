using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using QuaviRio.Modification;
using QuaviRio.Special;
using Xunit;

namespace QuaviRio.Tests
{
	public class ModifierTests
	{
		static MainForm mf;

		/// <summary>
		/// An insole-like surface: 80 wide (X), 250 long (Z), its sides curving up.
		/// </summary>
		static Mesh Insole()
		{
			var v = new List<Point3D>();
			var t = new List<IndexTriangle>();
			const int nx = 9, nz = 26;
			for (int k = 0; k < nz; k++)
				for (int i = 0; i < nx; i++)
				{
					double x = -40 + 10 * i;
					v.Add(new Point3D(x, 0.002 * x * x, 10 * k));
				}
			for (int k = 0; k + 1 < nz; k++)
				for (int i = 0; i + 1 < nx; i++)
				{
					int a = k * nx + i;
					t.Add(new IndexTriangle(a, a + nx, a + 1));
					t.Add(new IndexTriangle(a + 1, a + nx, a + nx + 1));
				}
			return new Mesh(v.ToArray(), t.ToArray());
		}

		/// <summary>
		/// Applies the agent through a stack on a fresh insole, checks the result, then removes it
		/// again and checks that the insole is back as it was.
		/// </summary>
		static async Task ApplyAndRemove(Type agent, string parameters, Action<Point3D[], Point3D[]> check)
		{
			mf = mf ?? new MainForm();
			var piece = new WorkPiece(mf) { Mesh = Insole() };
			var before = piece.Mesh.Vertices.Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray();
			var stack = new ModifierStack(mf, piece, "");
			await stack.AddModifier(agent, parameters, false);
			Assert.Single(stack.Modifiers);
			check(before, piece.Mesh.Vertices);
			await stack.RemoveAt(0);
			Assert.Equal(before.Select(p => (p.X, p.Y, p.Z)), piece.Mesh.Vertices.Select(p => (p.X, p.Y, p.Z)));
		}

		static double Extent(Point3D[] v, Func<Point3D, double> c) => v.Max(c) - v.Min(c);

		[Fact]
		public void Registry_maps_serialized_and_alternative_names()
		{
			var names = new Dictionary<string, Type>
			{
				["Mirror"] = typeof(MirrorModifier), ["PerfectFit"] = typeof(TweakFitForm), ["Deform"] = typeof(Deformation),
				["Deformation"] = typeof(Deformation), ["AFODeform"] = typeof(AFODeformation), ["Skive"] = typeof(Skive),
				["Smooth"] = typeof(Smooth), ["Twist"] = typeof(Twist), ["AFOTwist"] = typeof(AFOTwist), ["Heighten"] = typeof(Heighten),
				["TrimLineTool"] = typeof(TrimLineTool), ["Widen"] = typeof(Widen), ["Lengthen"] = typeof(Lengthen),
				["Freeform"] = typeof(Freeform), ["AFOTrim"] = typeof(AFOTrim), ["HeelRaise"] = typeof(HeelRaise), ["Relief"] = typeof(Relief),
				["AFOWiden"] = typeof(AFOwiden), ["RegionShrinkwrap"] = typeof(RegionShrinkwrap), ["Solidify"] = typeof(Solidify), ["Expand"] = typeof(Expand),
			};
			foreach (var n in names)
				Assert.Equal(n.Value, ModifierAgents.GetAgentType(n.Key));
			Assert.Equal("Deform", ModifierAgents.GetName(typeof(Deformation)));
			Assert.Equal(typeof(Expand), ModifierAgents.GetAgentTypeFromFolderName("Expand_presets"));
		}

		[Fact]
		public Task Mirror_negates_x() => ApplyAndRemove(typeof(MirrorModifier), "",
			(b, a) => Assert.All(b.Zip(a, (p, q) => p.X + q.X), s => Assert.Equal(0, s, 6)));

		[Fact]
		public Task Solidify_adds_a_flat_base_below_the_surface() => ApplyAndRemove(typeof(Solidify), "",
			(b, a) =>
			{
				Assert.Equal(b.Min(p => p.Y) - Solidify.MinThickness, a.Min(p => p.Y), 6);
				Assert.True(a.Length > b.Length);
			});

		[Fact]
		public Task Expand_scales_width_and_length_by_its_value() => ApplyAndRemove(typeof(Expand), "{\"Value\":10,\"Method\":0}",
			(b, a) =>
			{
				Assert.Equal(Extent(b, p => p.X) + 10, Extent(a, p => p.X), 6);
				Assert.Equal(Extent(b, p => p.Z) + 10, Extent(a, p => p.Z), 6);
			});

		[Fact]
		public Task Lengthen_adds_its_value_to_the_length() => ApplyAndRemove(typeof(Lengthen), "{\"Value\":10}",
			(b, a) =>
			{
				Assert.Equal(Extent(b, p => p.Z) + 10, Extent(a, p => p.Z), 6);
				Assert.Equal(Extent(b, p => p.X), Extent(a, p => p.X), 6);
			});

		[Fact]
		public Task Relief_dips_by_its_depth_at_its_position_only() => ApplyAndRemove(typeof(Relief),
			"{\"Position\":{\"X\":0,\"Y\":0,\"Z\":100},\"Depth\":2,\"Radius\":15,\"FlatPart\":0.5}",
			(b, a) =>
			{
				int at = Array.FindIndex(b, p => p.X == 0 && p.Z == 100);
				Assert.Equal(b[at].Y - 2, a[at].Y, 6);
				Assert.Equal(b[0].Y, a[0].Y, 6);
			});
	}
}
