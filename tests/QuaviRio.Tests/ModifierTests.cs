/*
 * Tests of the modifier agents and the modifier stack that applies them to a synthetic insole
 * mesh. Each geometric test goes through ApplyAndRemove: it builds a fresh insole, adds one agent
 * with JSON parameters, checks the changed vertices against a copy of the old ones by index, then
 * removes the modifier and expects the exact old mesh back. The static mf is shared by every test;
 * NewInsole reuses its workset but replaces the foot and insole pieces each time. The UI tests
 * click main-window controls through reflection, with a timer that cancels any modal dialog so
 * that a test fails rather than hangs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using QuaviRio.Modification;
using QuaviRio.Special;
using Xunit;
using static QuaviRio.Tests.DialogTests;

namespace QuaviRio.Tests
{
	public class ModifierTests
	{
		/// <summary>
		/// Shared by all tests in the class and created by whichever test needs it first. Later
		/// tests see the workset and settings that earlier tests left on it.
		/// </summary>
		static MainForm mf;

		/// <summary>The JSON settings Startup.Program sets, in which the agents read their parameters.</summary>
		static ModifierTests()
		{
			// The static constructor runs before any test of the class, so every parameter string
			// and each Json() call goes through these converters.
			Newtonsoft.Json.JsonConvert.DefaultSettings = () => new Newtonsoft.Json.JsonSerializerSettings
			{
				Converters = { new QuaviRio.Utility.Data.IVertexConverter(), new QuaviRio.Utility.Data.TextureMappingDataCreationConverter(), new QuaviRio.Utility.Data.ImagePngStringConverter() }
			};
		}

		/// <summary>
		/// An insole-like surface: an oval 80 wide (X) and 250 long (Z), its sides curving up.
		/// </summary>
		internal static Mesh Insole(int nx = 9, int nz = 26)
		{
			// The vertices form a grid of nz rows along Z, each holding nx points across X, so
			// vertex (k, i) has index k * nx + i. With the defaults, vertex 90 is the leftmost
			// point of the row at Z = 100, and vertex 94 is its middle.
			var v = new List<Point3D>();
			var t = new List<IndexTriangle>();
			for (int k = 0; k < nz; k++)
				for (int i = 0; i < nx; i++)
				{
					// With nz = 26, rows lie every 10 along Z, from 0 to 250. The divisor 125.5
					// keeps the square root above zero at both ends: at Z = 0 the half-width is
					// about 3.6, not 0. No row falls at Z = 125, so the widest rows (Z = 120 and
					// 130) are about 39.97 wide on each side.
					double z = 250.0 / (nz - 1) * k, w = 40 * Math.Sqrt(1 - Math.Pow((z - 125) / 125.5, 2));
					// Columns run from -w to w. With nx = 9, column 4 gives 2*4/8 - 1 = 0, so X is
					// exactly 0, which the exact == lookups in the tests rely on.
					double x = w * (2.0 * i / (nx - 1) - 1);
					// The sides curve up as 0.002 x², so the lowest Y is 0 on the middle column
					// and about 3.2 at the widest edge.
					v.Add(new Point3D(x, 0.002 * x * x, z));
				}
			for (int k = 0; k + 1 < nz; k++)
				for (int i = 0; i + 1 < nx; i++)
				{
					// Each grid cell becomes two triangles with the same winding. The defaults
					// give 2 * 8 * 25 = 400 triangles.
					int a = k * nx + i;
					t.Add(new IndexTriangle(a, a + nx, a + 1));
					t.Add(new IndexTriangle(a + 1, a + nx, a + nx + 1));
				}
			return new Mesh(v.ToArray(), t.ToArray());
		}

		/// <summary>
		/// A fresh insole on a right foot: heel at the back, the metatarsal heads 150 to 160 further
		/// on, the reference points on both pieces.
		/// </summary>
		static WorkPiece NewInsole(int nx = 9, int nz = 26)
		{
			// The workset is made only once, so IsRight is set only when it is created.
			mf = mf ?? new MainForm();
			mf.workset = mf.workset ?? new WorkSet(mf) { IsRight = true };
			// New foot and insole pieces on every call, so no test sees another test's modified
			// mesh.
			mf.foot = new WorkPiece(mf);
			var piece = mf.insole = new WorkPiece(mf) { Mesh = Insole(nx, nz) };
			foreach (var w in new[] { mf.foot, piece })
			{
				// Both pieces get the same reference points. The heel matches the grid row at Z =
				// 20, and the midpoint of heel and Mtp5 is Z = 95; the Skive test uses it. The
				// midpoint of the metatarsal heads is Z = 175, which the Twist test uses.
				w[RefPoint.Heel] = new Point3D(0, 0, 20);
				w[RefPoint.Mtp1] = new Point3D(-30, 0, 180);
				w[RefPoint.Mtp5] = new Point3D(30, 0, 170);
			}
			return piece;
		}

		/// <summary>
		/// Applies the agent through a stack on a fresh insole, checks the result, then removes it
		/// again and checks that the insole is back as it was.
		/// </summary>
		static async Task ApplyAndRemove(Type agent, string parameters, Action<Point3D[], Point3D[]> check, int nx = 9, int nz = 26)
		{
			var piece = NewInsole(nx, nz);
			// Copies each vertex, so the final comparison does not depend on whether the agent
			// changes the old Point3D objects.
			var before = piece.Mesh.Vertices.Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray();
			var stack = new ModifierStack(mf, piece, "");
			await stack.AddModifier(agent, parameters, false);
			Assert.Single(stack.Modifiers);
			// The check receives the old and current vertices, paired by index.
			check(before, piece.Mesh.Vertices);
			await stack.RemoveAt(0);
			// Removal must restore every coordinate exactly, with no tolerance.
			Assert.Equal(before.Select(p => (p.X, p.Y, p.Z)), piece.Mesh.Vertices.Select(p => (p.X, p.Y, p.Z)));
		}

		/// <summary>
		/// Parameters as the program writes them (points in the JSON form its settings give).
		/// </summary>
		static string Json(object parameters) => Newtonsoft.Json.JsonConvert.SerializeObject(parameters);

		/// <summary>
		/// The span of one coordinate over the vertices. For the default insole, the Z extent is
		/// 250 and the X extent is a little under 80.
		/// </summary>
		static double Extent(Point3D[] v, Func<Point3D, double> c) => v.Max(c) - v.Min(c);

		/// <summary>Clicks a control of the main window, the insole being the active piece.</summary>
		static void Click(object form, string control)
		{
			// AnyMember comes from DialogTests; SetActivePiece is not public, so it is invoked by
			// reflection.
			typeof(MainForm).GetMethod("SetActivePiece", AnyMember).Invoke(mf, new object[] { mf.insole });
			// A dialog that a wrongly wired control opens is cancelled, so that the test fails instead of waiting.
			using var closer = new Timer { Interval = 200, Enabled = true };
			// Each tick cancels every modal form open at that moment. The using declaration
			// disposes the timer when Click returns.
			closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.DialogResult = DialogResult.Cancel);
			MainWindowJobTests.Click(Field<Control>(form, control));
		}

		[Fact]
		public void Registry_maps_serialized_and_alternative_names()
		{
			// Both "Deform" and "Deformation" map to Deformation; GetName must return "Deform" for
			// that type.
			var names = new Dictionary<string, Type>
			{
				["Mirror"] = typeof(MirrorModifier), ["PerfectFit"] = typeof(TweakFitForm), ["Deform"] = typeof(Deformation),
				["Deformation"] = typeof(Deformation), ["AFODeform"] = typeof(AFODeformation), ["Skive"] = typeof(Skive),
				["Smooth"] = typeof(Smooth), ["Twist"] = typeof(Twist), ["AFOTwist"] = typeof(AFOTwist), ["Heighten"] = typeof(Heighten),
				["TrimLineTool"] = typeof(TrimLineTool), ["Widen"] = typeof(Widen), ["Lengthen"] = typeof(Lengthen),
				["Freeform"] = typeof(Freeform), ["AFOTrim"] = typeof(AFOTrim), ["HeelRaise"] = typeof(HeelRaise), ["Relief"] = typeof(Relief),
				["AFOWiden"] = typeof(AFOwiden), ["RegionShrinkwrap"] = typeof(RegionShrinkwrap), ["Solidify"] = typeof(Solidify), ["Expand"] = typeof(Expand),
				["AFORegionShrinkwrap"] = typeof(AFORegionShrinkwrap),
			};
			// The registry is only queried after a main window exists.
			mf = mf ?? new MainForm();
			foreach (var n in names)
				Assert.Equal(n.Value, ModifierAgents.GetAgentType(n.Key));
			Assert.Equal("Deform", ModifierAgents.GetName(typeof(Deformation)));
			// A preset folder name, the agent name with "_presets", maps back to the agent.
			Assert.Equal(typeof(Expand), ModifierAgents.GetAgentTypeFromFolderName("Expand_presets"));
			// Every registered agent can be made, and is made once.
			Assert.All(names.Values.Distinct(), t => Assert.Same(ModifierAgents.GetAgent(t), ModifierAgents.GetAgent(t)));
		}

		[Fact]
		public Task Mirror_negates_x() => ApplyAndRemove(typeof(MirrorModifier), "",
			(b, a) => Assert.All(b.Zip(a, (p, q) => p.X + q.X), s => Assert.Equal(0, s, 6)));

		[Fact]
		public Task Solidify_adds_a_flat_base_below_the_surface() => ApplyAndRemove(typeof(Solidify), "",
			(b, a) =>
			{
				// The insole's lowest Y is 0 on its middle column, so the new base must sit at
				// -MinThickness. The base adds vertices, so the after array is longer.
				Assert.Equal(b.Min(p => p.Y) - Solidify.MinThickness, a.Min(p => p.Y), 6);
				Assert.True(a.Length > b.Length);
			});

		[Fact]
		public Task Expand_scales_width_and_length_by_its_value() => ApplyAndRemove(typeof(Expand), "{\"Value\":10,\"Method\":0}",
			(b, a) =>
			{
				// With Value 10, the width of about 80 and the length of 250 each grow by 10.
				Assert.Equal(Extent(b, p => p.X) + 10, Extent(a, p => p.X), 6);
				Assert.Equal(Extent(b, p => p.Z) + 10, Extent(a, p => p.Z), 6);
			});

		[Fact]
		public Task Lengthen_adds_its_value_to_the_length() => ApplyAndRemove(typeof(Lengthen), "{\"Value\":10}",
			(b, a) =>
			{
				// The length goes from 250 to 260 while the width stays the same.
				Assert.Equal(Extent(b, p => p.Z) + 10, Extent(a, p => p.Z), 6);
				Assert.Equal(Extent(b, p => p.X), Extent(a, p => p.X), 6);
			});

		[Fact]
		public Task Relief_dips_by_its_depth_at_its_position_only() => ApplyAndRemove(typeof(Relief),
			Json(new { Position = new Point3D(0, 0, 100), Depth = 2, Radius = 15, FlatPart = 0.5 }),
			(b, a) =>
			{
				// (0, 0, 100) is an exact grid vertex, index 94, so the lookup compares with ==.
				// Vertex 0 lies 100 away, outside the 15 radius.
				int at = Array.FindIndex(b, p => p.X == 0 && p.Z == 100);
				Assert.Equal(b[at].Y - 2, a[at].Y, 6);
				Assert.Equal(b[0].Y, a[0].Y, 6);
			});
	
		[Fact]
		public Task Freeform_moves_the_point_at_its_position_by_its_displacement() => ApplyAndRemove(typeof(Freeform),
			Json(new { position = new Point3D(0, 0, 100), displacement = new Vector3D(0, 3, 0), limit_distance = false, max_distance = 10, radius = 15 }),
			(b, a) =>
			{
				int at = Array.FindIndex(b, p => p.X == 0 && p.Z == 100);
				Assert.Equal(b[at].Y + 3, a[at].Y, 6);
				Assert.Equal(b[0].Y, a[0].Y, 6);
			});

		[Fact]
		public Task Smooth_replays_its_recorded_offsets()
		{
			// One vertex (index 4) recorded 1 mm lower; every other offset zero.
			var delta = new byte[Insole().Vertices.Length * 12];
			// Each vertex takes 12 bytes, three 4-byte floats. Offset 4*12+4 is the second float
			// of vertex 4, the one the check reads as Y. The default insole has 234 vertices, so
			// the buffer holds 2808 bytes.
			BitConverter.GetBytes(-1f).CopyTo(delta, 4 * 12 + 4);
			// The offsets are packed by Utils.Zip and then sent as a JSON string.
			var parameters = Newtonsoft.Json.JsonConvert.SerializeObject(QuaviRio.Utility.Utils.Zip(delta));
			return ApplyAndRemove(typeof(Smooth), parameters, (b, a) =>
			{
				// Five decimals instead of six because the offset was stored as a float.
				Assert.Equal(b[4].Y - 1, a[4].Y, 5);
				Assert.Equal(b[5].Y, a[5].Y, 6);
			});
		}

		[Fact]
		public Task Twist_wedge_turns_the_insole_by_its_angle_about_its_axis() => ApplyAndRemove(typeof(Twist),
			"{\"Angle\":0.17453292519943295,\"Elevation\":0,\"Variant\":0,\"IsLateral\":false,\"DistalEndLaterality\":0.5}",
			(b, a) =>
			{
				// The axis runs from under the heel (Z = 0) to the middle of the metatarsal heads.
				var o = new Point3D(0, 0, 0);
				// From the origin to Z = 175, the axis is the Z axis itself, so the radial part of
				// a point is its (X, Y, 0).
				var axis = new Vector3D(o, new Point3D(0, 0, 175));
				axis.Normalize();
				// Removes the component along the axis: v minus axis times (v · axis).
				Vector3D Radial(Point3D p) { var v = new Vector3D(o, p); return v - axis * (v * axis); }
				// Row 10 (Z = 100), column 0, the leftmost point of that row.
				int i = 10 * 9;
				Vector3D rb = Radial(b[i]), ra = Radial(a[i]);
				Assert.Equal(rb.Length, ra.Length, 6);
				// A turn about the axis keeps the radial distance and turns it by 10 degrees,
				// compared here to four decimals.
				Assert.Equal(10, Vector3D.AngleBetween(rb, ra) * 180 / Math.PI, 4);
			});

		[Fact]
		public Task Widen_adds_its_value_to_the_width() => ApplyAndRemove(typeof(Widen), "{\"BackSameAsFront\":true,\"FrontValue\":4}",
			(b, a) =>
			{
				// The rows through the heel (Z = 20) and the fifth metatarsal head (Z = 170) each gain about
				// 4 (the blend between them is a smooth curve).
				foreach (var z in new[] { 20, 170 })
					Assert.Equal(Extent(b.Where(p => p.Z == z).ToArray(), p => p.X) + 4, Extent(a.Where((p, i) => b[i].Z == z).ToArray(), p => p.X), 1);
				// Widening keeps the Z extent of 250.
				Assert.Equal(Extent(b, p => p.Z), Extent(a, p => p.Z), 6);
			});

		[Fact]
		public Task Skive_builds_up_the_rearfoot_only() => ApplyAndRemove(typeof(Skive),
			"{\"RollDegrees\":15,\"PitchDegrees\":0,\"SkiveDepth\":4,\"FadeDepth\":2,\"IsMedial\":true}",
			(b, a) =>
			{
				// The forefoot (in front of the midpoint of heel and fifth metatarsal) keeps its shape.
				Assert.All(Enumerable.Range(0, b.Length).Where(i => b[i].Z >= 95), i => Assert.Equal(b[i].Y, a[i].Y, 6));
				// At least one rearfoot vertex has to rise by more than 1.
				Assert.Contains(Enumerable.Range(0, b.Length), i => a[i].Y > b[i].Y + 1);
			});

		[Fact]
		public Task HeelRaise_lifts_the_heel_by_its_height() => ApplyAndRemove(typeof(HeelRaise), "{\"ByAngle\":false,\"Height\":10,\"Radius\":20}",
			(b, a) =>
			{
				// The heel vertex at Z = 20 is index 22. Its rise is compared to one decimal,
				// while every row from Z = 200 on must stay unchanged.
				int heel = Array.FindIndex(b, p => p.X == 0 && p.Z == 20);
				Assert.Equal(b[heel].Y + 10, a[heel].Y, 1);
				Assert.All(Enumerable.Range(0, b.Length).Where(i => b[i].Z >= 200), i => Assert.Equal(b[i].Y, a[i].Y, 6));
			});

		[Fact]
		public Task TrimLineTool_cuts_the_insole_along_its_line()
		{
			// A loop from 30 behind to 200 along the insole, on its surface (the finer insole: the tool's
			// edge extrapolation smooths per vertex, which folds the coarse one's heel inward).
			var points = new[] { (0.0, 30.0), (25, 40), (30, 110), (25, 190), (0, 200), (-25, 190), (-30, 110), (-25, 40) }
				.Select(q => new Point3D(q.Item1, 0.002 * q.Item1 * q.Item1, q.Item2)).ToArray();
			// Every normal is +Y. Json writes the points with the converters set up in the static
			// constructor.
			var parameters = Json(new TrimLineTool.TrimLineToolParams { ControlPoints = points, ControlPointNormals = points.Select(p => new Vector3D(0, 1, 0)).ToArray() });
			return ApplyAndRemove(typeof(TrimLineTool), parameters, (b, a) =>
			{
				// Trimming drops vertices, and the rounded Z range must become 30 to 200. The loop
				// reaches only |X| = 30, narrower than the insole.
				Assert.True(a.Length < b.Length);
				Assert.Equal(30, a.Min(p => p.Z), 0);
				Assert.Equal(200, a.Max(p => p.Z), 0);
				Assert.True(Extent(a, p => p.X) < Extent(b, p => p.X));
			}, 21, 126);
		}

		[Fact]
		public async Task A_saved_stack_replays_from_the_insoles_aux_data()
		{
			var piece = NewInsole();
			var before = piece.Mesh.Vertices.Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray();
			var aux = new QuaviRio.Data.InsoleAuxData
			{
				UnmodifiedInsole = new QuaviRio.Utility.Data.CompressedMesh(piece.Mesh, false, false),
				Modifiers = new[]
				{
					new ModifierInfo { AgentSerializedName = "Lengthen", SerializedParams = Json(new { Value = 10 }), Enabled = true },
					new ModifierInfo { AgentSerializedName = "Mirror", SerializedParams = "", Enabled = true },
				},
			};
			// The stack is built from aux data that holds the untouched mesh and the modifier list
			// with serialized names; UpdateAll replays them in order.
			var stack = new ModifierStack(mf, piece, aux);
			await stack.UpdateAll();
			var after = piece.Mesh.Vertices;
			Assert.Equal(Extent(before, p => p.Z) + 10, Extent(after, p => p.Z), 6);
			// The Lengthen result shows in the Z extent, and the mirror turns the old largest X
			// into the new smallest.
			Assert.Equal(-before.Max(p => p.X), after.Min(p => p.X), 6);
		}

		[Fact]
		public async Task A_modifier_added_before_a_terminating_one_leaves_that_one_applied()
		{
			var piece = NewInsole();
			var before = piece.Mesh.Vertices.Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray();
			var stack = new ModifierStack(mf, piece, "");
			await stack.AddModifier(typeof(MirrorModifier), "", false);
			await stack.AddModifier(typeof(Lengthen), Json(new { Value = 10 }), false);
			// Lengthen was added after Mirror but is listed before it.
			Assert.Equal(new[] { typeof(Lengthen), typeof(MirrorModifier) }, stack.Modifiers.Select(m => m.AgentType));
			Assert.Equal(Extent(before, p => p.Z) + 10, Extent(piece.Mesh.Vertices, p => p.Z), 6);
			// Both effects hold together: the length grows by 10 and X is negated vertex by
			// vertex.
			Assert.All(before.Zip(piece.Mesh.Vertices, (p, q) => p.X + q.X), s => Assert.Equal(0, s, 6));
		}

		[Fact]
		public void Twist_Skive_Deform_and_Thicken_buttons_change_the_insole_through_their_tool()
		{
			// Twist and Deform open with nothing to do; the user sets an angle or a lift (5).
			foreach (var (button, agent, value) in new[] { ("button_twist", typeof(Twist), "fieldAngle"), ("button_skiving", typeof(Skive), null),
				("button_deform", typeof(Deformation), "stiffnessUpDown"), ("button_thicken", typeof(Solidify), null) })
			{
				var piece = NewInsole();
				var before = piece.Mesh.Vertices.Select(p => (p.X, p.Y, p.Z)).ToArray();
				// The buttons act on the piece's own ModifierStack, so it is set before the click.
				var stack = piece.ModifierStack = new ModifierStack(mf, piece, "");
				Click(mf, button);
				if (value != null)
					Field<NumericUpDown>(ModifierAgents.GetAgent(agent), value).Value = 5;
				Assert.Equal(agent, stack.Modifiers.Single().AgentType);
				Assert.NotEqual(before, piece.Mesh.Vertices.Select(p => (p.X, p.Y, p.Z)));
				// An open edit is cancelled so that the next iteration starts with no editor open.
				stack.EditingModifier?.CancelEdit();
			}
		}

		[Fact]
		public void Deformations_Enter_key_confirms_and_Escape_cancels()
		{
			mf = mf ?? new MainForm();
			var deform = (Form)ModifierAgents.GetAgent(typeof(Deformation));
			Assert.Equal("okButton", ((Control)deform.AcceptButton).Name);
			Assert.Equal("cancButton", ((Control)deform.CancelButton).Name);
		}

		[Fact]
		public void The_modifier_window_lists_what_a_button_adds()
		{
			var piece = NewInsole();
			// As the program sets it up once the insole has its stack.
			mf.ModifiersWin = new QuaviRio.Forms.ModifierStackForm(mf) { ModifierStack = piece.ModifierStack = new ModifierStack(mf, piece, "") };
			Click(mf, "button_thicken");
			Assert.Equal(1, mf.ModifiersWin.RowCount);
		}

		[Fact]
		public void The_tweak_windows_new_region_is_shrinkwrapped()
		{
			// As after a perfect fit: the fitted insole lies 10 above the reference one.
			var piece = NewInsole();
			piece.ModifierStack = new ModifierStack(mf, piece, "");
			Point3D[] Up(double d) => piece.Mesh.Vertices.Select(p => new Point3D(p.X, p.Y + d, p.Z)).ToArray();
			// All fitted arrays lie 10 above the reference ones, as the comment above describes.
			mf.Pfd = new QuaviRio.Data.PerfectFitData { Reference_Basic = Up(0), Reference_ContourFitted = Up(0), Shrinkwrapped = Up(10), Shrinkwrapped_BasicEdge = Up(10), Shrinkwrapped_ContourFittedEdge = Up(10) };
			mf.InsoleTopology = new QuaviRio.Topology.TopologyData(piece.Mesh, mf.Viewport, false);
			mf.InsoleTopology.CompileVertexNormals();
			// The new region's cage lies around the middle of the metatarsal heads (X = 0, Z = 155).
			int at = Array.FindIndex(piece.Mesh.Vertices, p => p.X == 0 && p.Z == 150);
			Click(mf, "button_tweakfit");
			var tweak = Application.OpenForms.OfType<TweakFitForm>().Single();
			// The Y value is read after the tweak form opens, so only the new region's rise is
			// measured.
			double faded = piece.Mesh.Vertices[at].Y;
			Click(tweak, "editRegionButton");
			// The region has to rise by at least 1 and no more than the gap of 10.
			Assert.InRange(piece.Mesh.Vertices[at].Y - faded, 1, 10);
			((IModifierAgent)ModifierAgents.GetAgent(typeof(RegionShrinkwrap))).ConfirmEdit();
			Assert.True(tweak.Enabled);
			// StopSpecial closes the tweak mode, so later tests do not find its form open.
			mf.StopSpecial();
		}

		[Fact]
		public async Task Each_editable_agent_opens_its_form_and_cancelling_leaves_nothing()
		{
			foreach (var agent in new[] { typeof(Lengthen), typeof(Widen), typeof(Expand), typeof(Skive), typeof(Smooth), typeof(Twist), typeof(HeelRaise) })
			{
				var piece = NewInsole();
				var before = piece.Mesh.Vertices.Select(p => (p.X, p.Y, p.Z)).ToArray();
				var stack = new ModifierStack(mf, piece, "");
				// Without parameters the agent opens its form for editing.
				await stack.AddModifier(agent);
				Assert.True(((System.Windows.Forms.Form)ModifierAgents.GetAgent(agent)).Visible, agent.Name);
				stack.EditingModifier.CancelEdit();
				// Cancelling the edit removes the modifier and restores every vertex exactly.
				Assert.Empty(stack.Modifiers);
				Assert.Equal(before, piece.Mesh.Vertices.Select(p => (p.X, p.Y, p.Z)));
			}
		}
	}
}
