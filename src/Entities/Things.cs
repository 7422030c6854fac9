using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Newtonsoft.Json;
using QuaviRio.Utility;

namespace QuaviRio.Entities
{
	/// <summary> Colours of a thing in its states. </summary>
	public class ColorSet
	{
		public Color Neutral, Hot, Active, Selected;
	}

	/// <summary> A control point of a curve thing, kept by the triangle it lies in (barycentric U, V of V2, V3). </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class CurveControlPoint
	{
		public Point3D Position;

		/// <summary> The position as written in a preset: its three coordinates. </summary>
		[JsonProperty(nameof(Position))]
		double[] Coordinates
		{
			get => Position == null ? null : new[] { Position.X, Position.Y, Position.Z };
			set => Position = value == null ? null : new Point3D(value[0], value[1], value[2]);
		}
		[JsonProperty] public int Triangle = -1;
		[JsonProperty] public double U, V;

		/// <summary> Set by the owning thing: the triangle location is written only with the UV data. </summary>
		internal CurveThing Owner;

		public bool ShouldSerializeTriangle() => Owner == null || Owner._SerializeUV;
		public bool ShouldSerializeU() => ShouldSerializeTriangle();
		public bool ShouldSerializeV() => ShouldSerializeTriangle();

		/// <summary> Puts the point back where its triangle location says on this mesh; false if the triangle is not there. </summary>
		public bool UpdatePositionFromTriangleLocation(Mesh mesh)
		{
			if (Triangle < 0 || Triangle >= mesh.Triangles.Length)
				return false;
			var t = mesh.Triangles[Triangle];
			Point3D a = mesh.Vertices[t.V1], b = mesh.Vertices[t.V2], c = mesh.Vertices[t.V3];
			double w = 1 - U - V;
			Position = new Point3D(w * a.X + U * b.X + V * c.X, w * a.Y + U * b.Y + V * c.Y, w * a.Z + U * b.Z + V * c.Z);
			return true;
		}

		/// <summary> Moves the point to the closest point of the mesh and keeps that triangle location; false on an empty mesh. </summary>
		public bool UpdateTriangleLocation(Mesh mesh)
		{
			double best = double.MaxValue;
			for (int i = 0; i < mesh.Triangles.Length; i++)
			{
				var t = mesh.Triangles[i];
				var (q, u, v) = ClosestOnTriangle(Position, mesh.Vertices[t.V1], mesh.Vertices[t.V2], mesh.Vertices[t.V3]);
				double d = q.DistanceTo(Position);
				if (d < best)
				{
					best = d;
					Triangle = i;
					U = u;
					V = v;
				}
			}
			return best < double.MaxValue && UpdatePositionFromTriangleLocation(mesh);
		}

		/// <summary> The point of triangle abc closest to p, with its barycentric weights of b and c. </summary>
		static (Point3D, double, double) ClosestOnTriangle(Point3D p, Point3D a, Point3D b, Point3D c)
		{
			var ab = new Vector3D(a, b);
			var ac = new Vector3D(a, c);
			var ap = new Vector3D(a, p);
			double d1 = Vector3D.Dot(ab, ap), d2 = Vector3D.Dot(ac, ap);
			if (d1 <= 0 && d2 <= 0) return (a, 0, 0);
			var bp = new Vector3D(b, p);
			double d3 = Vector3D.Dot(ab, bp), d4 = Vector3D.Dot(ac, bp);
			if (d3 >= 0 && d4 <= d3) return (b, 1, 0);
			double vc = d1 * d4 - d3 * d2;
			if (vc <= 0 && d1 >= 0 && d3 <= 0)
			{
				double s = d1 / (d1 - d3);
				return (a + s * ab, s, 0);
			}
			var cp = new Vector3D(c, p);
			double d5 = Vector3D.Dot(ab, cp), d6 = Vector3D.Dot(ac, cp);
			if (d6 >= 0 && d5 <= d6) return (c, 0, 1);
			double vb = d5 * d2 - d1 * d6;
			if (vb <= 0 && d2 >= 0 && d6 <= 0)
			{
				double s = d2 / (d2 - d6);
				return (a + s * ac, 0, s);
			}
			double va = d3 * d6 - d5 * d4;
			if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0)
			{
				double s = (d4 - d3) / (d4 - d3 + d5 - d6);
				return (b + s * new Vector3D(b, c), 1 - s, s);
			}
			double den = 1 / (va + vb + vc);
			double v = vb * den, w = vc * den;
			return (a + v * ab + w * ac, v, w);
		}
	}

	/// <summary>
	/// A closed curve drawn on a mesh through control points; the trim regions of AFOTrim are
	/// curve things. It shows itself as a polyline and a joint per control point.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class CurveThing
	{
		[JsonProperty] public List<CurveControlPoint> ControlPoints = new List<CurveControlPoint>();
		[JsonProperty] public bool IsInverted;

		/// <summary> While set, the control points are written with their triangle locations. </summary>
		public bool _SerializeUV;

		/// <summary> The mesh the curve is drawn on, and the mesh left after it cut. </summary>
		public Mesh MeshIn, MeshOut;

		/// <summary> The polyline and joints shown for the curve. </summary>
		public readonly List<Entity> Entities = new List<Entity>();

		internal ThingController Controller;

		public bool IsClosed => ControlPoints.Count >= 3;

		/// <summary> The closed loop through the control points (first point not repeated). </summary>
		public Point3D[] GetPolyline() => ControlPoints.Select(c => c.Position).ToArray();

		/// <summary>
		/// Places every control point on the mesh: by its triangle location when it has one on this
		/// mesh, else at the closest point. True when all of them lie on the mesh.
		/// </summary>
		public bool UpdateControlPointPositions(Mesh mesh)
		{
			if (mesh == null || mesh.Triangles == null || mesh.Triangles.Length == 0)
				return false;
			bool all = true;
			foreach (var cp in ControlPoints)
			{
				cp.Owner = this;
				if (cp.Position == null && !cp.UpdatePositionFromTriangleLocation(mesh))
					all = false;
				else if (cp.Position != null && !cp.UpdateTriangleLocation(mesh))
					all = false;
			}
			return all;
		}

		public void TransformBy(Transformation xform)
		{
			foreach (var cp in ControlPoints)
				if (cp.Position != null)
					cp.Position = xform * cp.Position;
		}

		/// <summary> Ends a change: the triangle locations go back to being written only with the UV data. </summary>
		public void Settle()
		{
			foreach (var cp in ControlPoints)
				cp.Owner = this;
		}

		/// <summary> Rebuilds the shown polyline and joints from the control points. </summary>
		public void UpdateEntities()
		{
			var vp = Controller?.Viewport;
			foreach (var e in Entities)
				vp?.Entities.Remove(e);
			Entities.Clear();
			var points = GetPolyline().Where(p => p != null).ToList();
			if (points.Count > 1)
			{
				if (IsClosed)
					points.Add(points[0]);
				Entities.Add(new LinearPath(points.Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray()));
			}
			foreach (var p in GetPolyline().Where(p => p != null))
				Entities.Add(new Joint(p, 1.5, 1));
			var color = Controller == null ? Color.Black : Controller.ColorOf(this);
			foreach (var e in Entities)
			{
				e.Color = color;
				e.ColorMethod = colorMethodType.byEntity;
				vp?.Entities.Add(e);
			}
		}

		public void UpdateLiveEntities() => UpdateEntities();
	}

	/// <summary>
	/// Keeps the curve things of a tool, the active one, and the viewport input that edits it: a
	/// left click on the active thing's mesh adds a control point, Backspace takes the last one
	/// off, Delete asks to delete the thing.
	/// </summary>
	public class ThingController : IDisposable
	{
		public class ThingEventArgs : EventArgs
		{
			public CurveThing Thing;

			public ThingEventArgs(CurveThing thing)
			{
				Thing = thing;
			}
		}

		/// <summary> The translucent mesh shown under the active thing. </summary>
		public class ThingEntities
		{
			readonly ViewportLayout vp;
			Mesh ghost;

			internal ThingEntities(ViewportLayout vp)
			{
				this.vp = vp;
			}

			public Mesh GhostMesh
			{
				set
				{
					if (ghost != null)
						vp.Entities.Remove(ghost);
					ghost = value?.cc();
					if (ghost != null)
					{
						ghost.Color = Color.FromArgb(48, Color.Gray);
						ghost.ColorMethod = colorMethodType.byEntity;
						ghost.Selectable = false;
						vp.Entities.Add(ghost);
					}
				}
			}
		}

		public readonly ViewportLayout Viewport;
		readonly Debouncer deb;
		public readonly List<CurveThing> Things = new List<CurveThing>();
		public readonly ThingEntities Entities;
		public CurveThing ActiveThing { get; private set; }
		public ColorSet Colors = new ColorSet { Neutral = Color.Black, Active = Color.DeepSkyBlue };

		public event EventHandler<ThingEventArgs> ThingChanged;
		public event EventHandler<ThingEventArgs> ActiveThingChanged;
		public event EventHandler<ThingEventArgs> DeletingThing;

		public ThingController(ViewportLayout vp, Debouncer deb)
		{
			Viewport = vp;
			this.deb = deb;
			Entities = new ThingEntities(vp);
			vp.MouseDown += OnMouseDown;
			vp.KeyDown += OnKeyDown;
		}

		internal Color ColorOf(CurveThing t) => t == ActiveThing ? Colors.Active : Colors.Neutral;

		public void Add(CurveThing thing)
		{
			thing.Controller = this;
			Things.Add(thing);
			thing.UpdateEntities();
		}

		public void AddAndActivate(CurveThing thing)
		{
			Add(thing);
			TrySetActiveThing(thing, true);
		}

		public void Remove(CurveThing thing)
		{
			if (!Things.Remove(thing))
				return;
			foreach (var e in thing.Entities)
				Viewport.Entities.Remove(e);
			thing.Entities.Clear();
			if (thing == ActiveThing)
				TrySetActiveThing(null, true);
		}

		public void Clear()
		{
			foreach (var t in Things.ToArray())
				Remove(t);
		}

		/// <summary> Makes the thing (one of these, or null) the active one; raises ActiveThingChanged when asked. </summary>
		public bool TrySetActiveThing(CurveThing thing, bool raise)
		{
			if (thing != null && !Things.Contains(thing))
				return false;
			var old = ActiveThing;
			ActiveThing = thing;
			old?.UpdateEntities();
			thing?.UpdateEntities();
			if (raise)
				ActiveThingChanged?.Invoke(this, new ThingEventArgs(thing));
			return true;
		}

		bool Editing => ActiveThing != null && MainForm.Instance?.TopVerb == Verb.TrimOrthosis;

		void OnMouseDown(object sender, MouseEventArgs e)
		{
			if (!Editing || e.Button != MouseButtons.Left || ActiveThing.MeshIn == null)
				return;
			if (Viewport.FindClosestTriangle(ActiveThing.MeshIn, e.Location, out Point3D p, out int tri) == 0 || p == null)
				return;
			var thing = ActiveThing;
			deb.EnqueueSync(() =>
			{
				var cp = new CurveControlPoint { Position = p, Owner = thing };
				cp.UpdateTriangleLocation(thing.MeshIn);
				thing.ControlPoints.Add(cp);
				Changed(thing);
			});
		}

		void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (!Editing)
				return;
			var thing = ActiveThing;
			if (e.KeyCode == Keys.Back && thing.ControlPoints.Count > 0)
			{
				deb.EnqueueSync(() =>
				{
					thing.ControlPoints.RemoveAt(thing.ControlPoints.Count - 1);
					Changed(thing);
				});
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Delete)
			{
				DeletingThing?.Invoke(this, new ThingEventArgs(thing));
				e.Handled = true;
			}
		}

		void Changed(CurveThing thing)
		{
			thing.UpdateEntities();
			ThingChanged?.Invoke(this, new ThingEventArgs(thing));
			Viewport.Invalidate();
		}

		public void Dispose()
		{
			Viewport.MouseDown -= OnMouseDown;
			Viewport.KeyDown -= OnKeyDown;
			Entities.GhostMesh = null;
			foreach (var t in Things)
				foreach (var e in t.Entities)
					Viewport.Entities.Remove(e);
		}
	}
}
