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
	public class AfoModifierTests
	{
		static MainForm mf;

		/// <summary>
		/// An AFO-like shell: a tube of radius 30 round the Y axis from the sole (Y = 0) up to the
		/// calf (Y = 300), open at both ends, with the landmarks the AFO tools read.
		/// </summary>
		static WorkPiece Afo()
		{
			mf = mf ?? new MainForm();
			var v = new List<Point3D>();
			var t = new List<IndexTriangle>();
			const int na = 24, ny = 31;
			for (int k = 0; k < ny; k++)
				for (int i = 0; i < na; i++)
				{
					double a = 2 * Math.PI * i / na;
					v.Add(new Point3D(30 * Math.Sin(a), 10 * k, 30 * Math.Cos(a)));
				}
			for (int k = 0; k + 1 < ny; k++)
				for (int i = 0; i < na; i++)
				{
					int a = k * na + i, b = k * na + (i + 1) % na;
					t.Add(new IndexTriangle(a, a + na, b));
					t.Add(new IndexTriangle(b, a + na, b + na));
				}
			var piece = new WorkPiece(mf) { Mesh = new Mesh(v.ToArray(), t.ToArray()) };
			piece[RefPoint.Heel] = new Point3D(0, 0, 0);
			piece[RefPoint.Mtp1] = new Point3D(20, 0, 30);
			piece[RefPoint.Mtp5] = new Point3D(5, 0, 30);
			piece[RefPoint.BackAnkle] = new Point3D(0, 80, -30);
			piece[RefPoint.Calf] = new Point3D(0, 260, -30);
			piece[RefPoint.MedMalleolus] = new Point3D(30, 90, 0);
			piece[RefPoint.LatMalleolus] = new Point3D(-30, 90, 0);
			mf.workset = mf.workset ?? new WorkSet(mf);
			mf.workset.IsAFO = true;
			mf.insole = mf.foot = piece;
			// The working layers, as MainForm.OnLoad makes them.
			mf.TempLayer = new MainForm.VpLayer(mf, "Temp", false, false, System.Drawing.Color.Black);
			mf.DotsLayer = new MainForm.VpLayer(mf, "Dots", true, false, System.Drawing.Color.Black);
			return piece;
		}

		/// <summary> Applies the agent through a stack, checks the result, removes it and checks the shell is back. </summary>
		static async Task ApplyAndRemove(Type agent, string parameters, Action<Point3D[], Point3D[]> check)
		{
			var piece = Afo();
			var before = piece.Mesh.Vertices.Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray();
			var stack = piece.ModifierStack = new ModifierStack(mf, piece, "");
			await stack.AddModifier(agent, parameters, false);
			check(before, piece.Mesh.Vertices);
			await stack.RemoveAt(0);
			Assert.Equal(before.Select(p => (p.X, p.Y, p.Z)), piece.Mesh.Vertices.Select(p => (p.X, p.Y, p.Z)));
		}

		static double Extent(IEnumerable<Point3D> v, Func<Point3D, double> c) => v.Max(c) - v.Min(c);

		[Fact]
		public Task Heighten_raises_the_cone_above_the_back_ankle_by_its_percentage() => ApplyAndRemove(typeof(Heighten), "{\"Value\":10}",
			(b, a) =>
			{
				// Fixed point 300 is 220 above the back ankle: 10 % of twice that lifts the top by 44.
				Assert.Equal(344, a.Max(p => p.Y), 6);
				Assert.All(b.Zip(a, (p, q) => (p, q)).Where(x => x.p.Y <= 80), x => Assert.Equal(x.p.Y, x.q.Y, 6));
			});

		[Fact]
		public async Task Heighten_preview_that_would_sink_the_top_below_the_back_ankle_shows_the_shell_unchanged()
		{
			var piece = Afo();
			var stack = piece.ModifierStack = new ModifierStack(mf, piece, "");
			await stack.AddModifier(typeof(Heighten));
			var value = DialogTests.Field<System.Windows.Forms.NumericUpDown>(ModifierAgents.GetAgent(typeof(Heighten)), "valueInput");
			value.Value = 10;
			Assert.Equal(344, piece.Mesh.Vertices.Max(p => p.Y), 6);
			// -60 % would take the top 264 down, below the back ankle: the mesh falls back to the shell as it was, as its points do.
			value.Value = -60;
			Assert.Equal(300, piece.Mesh.Vertices.Max(p => p.Y), 6);
			stack.EditingModifier.CancelEdit();
		}

		[Fact]
		public Task AFOwiden_widens_ankle_and_calf_by_the_value() => ApplyAndRemove(typeof(AFOwiden), "{\"AnkelValue\":10,\"CalfSameAsAnkel\":true}",
			(b, a) => Assert.Equal(70, Extent(a.Where(p => Math.Abs(p.Y - 90) < 1e-9), p => p.X), 3));

		[Fact]
		public Task AFOTwist_turns_the_foot_by_its_angle() => ApplyAndRemove(typeof(AFOTwist), "{\"Angle\":0.1}",
			(b, a) => Assert.Contains(b.Zip(a, (p, q) => p.DistanceTo(q)), d => d > 0.1));

		// Deformation's preset keys are hidden strings, so only its empty preset can be given: the
		// default cage with no displacement leaves the shell as it is.
		[Fact]
		public Task Deformation_without_a_displacement_keeps_the_shell() => ApplyAndRemove(typeof(Deformation), "",
			(b, a) => Assert.Equal(b.Select(p => (p.X, p.Y, p.Z)), a.Select(p => (p.X, p.Y, p.Z))));

		[Fact]
		public Task AFODeformation_displaces_the_region_under_its_cage() => ApplyAndRemove(typeof(AFODeformation),
			"Common + Mtp1 = 20 , 0 , 30 Ordinates\nCommon + Mtp5 = 5 , 0 , 30 Ordinates\nCommon + Heel = 0 , 0 , 0 Ordinates\n" +
			"Antagonist + Offset = 10 , 0 , 30 Ordinates\nVariant + Direction = 0 , 4 , 0 Ordinates\n" +
			"Node + Offset = 0 , 0 , 20 Ordinates\nNode + Offset = 20 , 0 , 20 Ordinates\nNode + Offset = 20 , 0 , 40 Ordinates\nNode + Offset = 0 , 0 , 40 Ordinates\nNode + Offset = 10 , 0 , 45 Ordinates",
			(b, a) =>
			{
				var dy = b.Zip(a, (p, q) => q.Y - p.Y).ToArray();
				Assert.Contains(dy, d => d > 0.1);
				Assert.All(dy, d => Assert.InRange(d, -1e-9, 4 + 1e-9));
			});

		[Fact]
		public Task AFOTrim_cuts_the_shell_along_its_closed_region() => ApplyAndRemove(typeof(AFOTrim),
			"{\"TrimRegions\":[{\"ControlPoints\":[" + string.Join(",", Enumerable.Range(0, 8).Select(i =>
				FormattableString.Invariant($"{{\"Position\":[{30 * Math.Sin(i * Math.PI / 4):0.###},155,{30 * Math.Cos(i * Math.PI / 4):0.###}]}}"))) + "]}],\"PresetName\":\"\",\"IsRight\":false}",
			(b, a) =>
			{
				Assert.True(a.Length < b.Length);
				Assert.True(a.All(p => p.Y > 140) || a.All(p => p.Y < 170));
			});

		[Fact]
		public void Agents_without_arguments_are_their_own_variant()
		{
			Afo();
			Assert.IsType<Deformation>(ModifierAgents.GetAgent(typeof(Deformation)));
			Assert.IsType<AFODeformation>(ModifierAgents.GetAgent(typeof(AFODeformation)));
			Assert.Equal(typeof(AFORegionShrinkwrap), ModifierAgents.GetAgentType("AFORegionShrinkwrap"));
		}
	}
}
