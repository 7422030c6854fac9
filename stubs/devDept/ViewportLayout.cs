// Stand-in for devDept.Eyeshot.ViewportLayout, the 3D view control of the devDept Eyeshot CAD control (not served
// by any registry). A plain UserControl: it keeps entities, layers, materials, blocks, labels and settings, raises
// its events, runs work units on a BackgroundWorker (WorkCompleted on the UI thread), and paints only its background
// and the triangle edges of visible meshes projected through the current camera. Picking casts the eye ray through
// the pixel at the triangles.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Labels;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	public class ViewportLayout : UserControl, ISupportInitialize
	{
		public enum assemblySelectionType { Leaf }
		public class SelectionChangedEventArgs : EventArgs { }
		public class CameraMoveEventArgs : EventArgs
		{
			public Viewport Viewport { get; }
			public CameraMoveEventArgs(Viewport v) { Viewport = v; }
		}
		public delegate void CameraMoveEventHandler(object sender, CameraMoveEventArgs e);
		public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

		public event WorkCompletedEventHandler WorkCompleted;
		public event SelectionChangedEventHandler SelectionChanged;
		public event CameraMoveEventHandler CameraMoveEnd;

		Viewport defaultViewport;
		public ViewportLayout()
		{
			Entities = new EntityList(this);
			Layers = new LayerKeyedCollection(this);
			DoubleBuffered = true;
			foreach (cursorType c in Enum.GetValues(typeof(cursorType))) CursorTypes[c] = Cursors.Default;
			CursorTypes[cursorType.PlaneSnap] = CursorTypes[cursorType.SplineSnap] = Cursors.Cross;
		}

		public EntityList Entities { get; }
		public LayerKeyedCollection Layers { get; }
		public MaterialKeyedCollection Materials { get; } = new MaterialKeyedCollection();
		public BlockKeyedCollection Blocks { get; } = new BlockKeyedCollection();
		public LabelList Labels { get; } = new LabelList();
		public List<Viewport> Viewports { get; } = new List<Viewport>();
		public Viewport ActiveViewport => Viewports.Count > 0 ? Viewports[0] : defaultViewport ?? (defaultViewport = new Viewport());
		public Camera Camera { get => ActiveViewport.Camera; set => ActiveViewport.Camera = value; }
		public BackgroundSettings Background { get => ActiveViewport.Background; set => ActiveViewport.Background = value; }
		public Grid[] Grids { get => ActiveViewport.Grids; set => ActiveViewport.Grids = value; }
		public ZoomSettings Zoom => ActiveViewport.Zoom;
		public RotateSettings Rotate => ActiveViewport.Rotate;
		public CoordinateSystemIcon CoordinateSystemIcon => ActiveViewport.CoordinateSystemIcon;
		public OriginSymbol OriginSymbol => ActiveViewport.OriginSymbol;
		public displayType DisplayMode { get => ActiveViewport.DisplayMode; set => ActiveViewport.DisplayMode = value; }
		public DisplayModeSettingsRendered Rendered { get; set; } = new DisplayModeSettingsRendered();
		public BackfaceSettings Backface { get; } = new BackfaceSettings();
		public BoundingBoxSettings BoundingBox { get; } = new BoundingBoxSettings();
		public ButtonStyleSettings ButtonStyle { get; } = new ButtonStyleSettings();
		public Material DefaultMaterial { get; set; } = new Material("Default");
		public Dictionary<cursorType, Cursor> CursorTypes { get; } = new Dictionary<cursorType, Cursor>();
		public Cursor GetDefaultCursor() => CursorTypes[cursorType.Default];
		public RenderContextBase renderContext { get; } = new RenderContextBase();
		public LightSettings Light1 { get; set; } = new LightSettings(new Vector3D(-1, -1, -1));
		public LightSettings Light2 { get; set; } = new LightSettings(new Vector3D(1, -1, -1));
		public LightSettings Light3 { get; set; } = new LightSettings(new Vector3D(0, 1, -1));
		public LightSettings Light4 { get; set; } = new LightSettings(new Vector3D(0, 0, 1)) { Active = false };
		public LightSettings Light5 { get; set; } = new LightSettings(new Vector3D(0, 0, -1)) { Active = false };
		public LightSettings Light6 { get; set; } = new LightSettings(new Vector3D(1, 0, 0)) { Active = false };
		public LightSettings Light7 { get; set; } = new LightSettings(new Vector3D(-1, 0, 0)) { Active = false };
		public LightSettings Light8 { get; set; } = new LightSettings(new Vector3D(0, 1, 0)) { Active = false };
		public actionType ActionMode { get; set; }
		public assemblySelectionType AssemblySelectionMode { get; set; }
		public ProgressBar ProgressBar { get; set; }
		public ShortcutKeysSettings ShortcutKeys { get; set; }
		public BorderSettings ViewportBorder { get; set; }
		public orientationType OrientationMode { get; set; }
		public linearUnitsType Units { get; set; }
		public bool AntiAliasing { get; set; }
		public bool AskForAntiAliasing { get; set; }
		public bool ShowCurveDirection { get; set; }
		public bool ShowLabels { get; set; } = true;
		public bool AnimateCamera { get; set; }
		public bool WriteDepthForTransparents { get; set; }
		public waitCursorType WaitCursorMode { get; set; }
		public viewportLayoutType LayoutMode { get; set; }

		public void BeginInit() { }
		public void EndInit() { }
		/// <summary>The product key of the original control; the stand-in needs none.</summary>
		public void Unlock(string key) { }

		/// <summary>Empties the scene.</summary>
		public void Clear()
		{
			Entities.SetCurrent(null, false);
			Entities.RootItems.Clear();
			Blocks.Clear();
			Labels.Clear();
			Invalidate();
		}

		// ---- scene bounds and camera ----

		Point3D sceneMin, sceneMax;
		internal void UpdateSceneBounds()
		{
			var pts = EntityList.AllOf(Entities.RootItems).Count() == 0 ? new List<Point3D>() :
				Entities.RootItems.Where(e => e.Visible && IsLayerVisible(e)).SelectMany(e => e.BoundPoints(null)).ToList();
			if (pts.Count == 0) { sceneMin = sceneMax = null; return; }
			Geometry.Utility.BoundingBox(pts, out sceneMin, out sceneMax);
		}
		bool IsLayerVisible(Entity e) => Layers[e.LayerName]?.Visible ?? true;

		(Point3D, Point3D) SceneExtents()
		{
			if (BoundingBox.OverrideSceneExtents) return (BoundingBox.Min, BoundingBox.Max);
			UpdateSceneBounds();
			return (sceneMin ?? new Point3D(-50, -50, -50), sceneMax ?? new Point3D(50, 50, 50));
		}

		/// <summary>Moves the camera back until the scene's bounding sphere fills the view.</summary>
		public void ZoomFit()
		{
			var (min, max) = SceneExtents();
			var c = Point3D.MidPoint(min, max);
			var r = Math.Max(min.DistanceTo(max) / 2, 1e-3);
			Camera.Target = c;
			var half = Camera.AngleOfView * Math.PI / 360;
			Camera.Distance = Camera.ProjectionMode == projectionType.Perspective ? r / Math.Sin(half) : 2.2 * r;
			Camera.ZoomFactor = 1;
			OnCameraMoved();
		}
		/// <summary>The stand-in draws without a depth buffer, so there are no near and far planes to move; it redraws.</summary>
		public void AdjustNearAndFarPlanes() => Invalidate();

		static readonly Dictionary<viewType, (Vector3D dir, Vector3D up)> views = new Dictionary<viewType, (Vector3D, Vector3D)>
		{
			[viewType.Top] = (new Vector3D(0, 0, 1), new Vector3D(0, 1, 0)),
			[viewType.Bottom] = (new Vector3D(0, 0, -1), new Vector3D(0, -1, 0)),
			[viewType.Front] = (new Vector3D(0, -1, 0), new Vector3D(0, 0, 1)),
			[viewType.Rear] = (new Vector3D(0, 1, 0), new Vector3D(0, 0, 1)),
			[viewType.Back] = (new Vector3D(0, 1, 0), new Vector3D(0, 0, 1)),
			[viewType.Left] = (new Vector3D(-1, 0, 0), new Vector3D(0, 0, 1)),
			[viewType.Right] = (new Vector3D(1, 0, 0), new Vector3D(0, 0, 1)),
			[viewType.Isometric] = (new Vector3D(1, -1, 1), new Vector3D(-1, 1, 2)),
			[viewType.Trimetric] = (new Vector3D(1, -2, 1.5), new Vector3D(-1.5, 3, 5)),
			[viewType.Dimetric] = (new Vector3D(1, -1, 0.7), new Vector3D(-0.7, 0.7, 2)),
		};
		public void SetView(viewType view) => SetView(view, false, false);
		public void SetView(viewType view, bool zoomFit, bool animate)
		{
			var (dir, up) = views.TryGetValue(view, out var v) ? v : views[viewType.Trimetric];
			SetView(dir, up, zoomFit, animate, 0, false);
		}
		/// <summary>Turns the camera so that <paramref name="viewDirection"/> points out of the screen toward the eye and <paramref name="up"/> is up.</summary>
		public void SetView(Vector3D viewDirection, Vector3D up, bool zoomFit, bool animate, int frames, bool x)
		{
			var back = new Vector3D(viewDirection.X, viewDirection.Y, viewDirection.Z); back.Normalize();
			var right = Vector3D.Cross(up, back);
			if (!right.Normalize()) { right = Vector3D.Cross(Vector3D.AxisY, back); if (!right.Normalize()) right = Vector3D.AxisX; }
			var u = Vector3D.Cross(back, right);
			Camera.Rotation = FromAxes(right, u, back);
			if (zoomFit) ZoomFit(); else OnCameraMoved();
		}
		public void SetView(Quaternion rotation, Point3D target, double distance, double zoomFactor)
		{
			Camera.Rotation = rotation; Camera.Target = target; Camera.Distance = distance; Camera.ZoomFactor = zoomFactor;
			OnCameraMoved();
		}
		static Quaternion FromAxes(Vector3D x, Vector3D y, Vector3D z)
		{
			double m00 = x.X, m11 = y.Y, m22 = z.Z, tr = m00 + m11 + m22;
			if (tr > 0) { var s = Math.Sqrt(tr + 1) * 2; return new Quaternion((y.Z - z.Y) / s, (z.X - x.Z) / s, (x.Y - y.X) / s, s / 4); }
			if (m00 > m11 && m00 > m22) { var s = Math.Sqrt(1 + m00 - m11 - m22) * 2; return new Quaternion(s / 4, (y.X + x.Y) / s, (z.X + x.Z) / s, (y.Z - z.Y) / s); }
			if (m11 > m22) { var s = Math.Sqrt(1 + m11 - m00 - m22) * 2; return new Quaternion((y.X + x.Y) / s, s / 4, (z.Y + y.Z) / s, (z.X - x.Z) / s); }
			var s2 = Math.Sqrt(1 + m22 - m00 - m11) * 2; return new Quaternion((z.X + x.Z) / s2, (z.Y + y.Z) / s2, s2 / 4, (x.Y - y.X) / s2);
		}
		void OnCameraMoved()
		{
			CameraMoveEnd?.Invoke(this, new CameraMoveEventArgs(ActiveViewport));
			Invalidate();
		}

		// ---- projection ----

		/// <summary>Screen position (pixels) and depth (distance in front of the eye) of a world point.</summary>
		internal PointF WorldToScreen(Point3D p, out double depth) => WorldToScreen(p, ClientSize, out depth);
		PointF WorldToScreen(Point3D p, Size size, out double depth)
		{
			var cam = Camera;
			var d = p - cam.Location;
			double x = Vector3D.Dot(d, cam.Right), y = Vector3D.Dot(d, cam.Up);
			depth = -Vector3D.Dot(d, cam.ViewNormal);
			var f = PixelsPerUnit(size, depth);
			return new PointF((float)(size.Width / 2.0 + x * f), (float)(size.Height / 2.0 - y * f));
		}
		double PixelsPerUnit(Size size, double depth)
		{
			var cam = Camera;
			var h = Math.Max(size.Height, 1);
			var zoom = cam.ZoomFactor <= 0 ? 1 : cam.ZoomFactor;
			// The zoom factor scales the parallel projection only; the perspective one follows the distance.
			if (cam.ProjectionMode == projectionType.Perspective)
				return h / (2 * Math.Tan(cam.AngleOfView * Math.PI / 360) * Math.Max(depth, 1e-6));
			return h / Math.Max(cam.Distance, 1e-6) * zoom;
		}
		/// <summary>The eye ray through a pixel: its start and unit direction.</summary>
		internal void ScreenRay(System.Drawing.Point pt, out Point3D origin, out Vector3D dir)
		{
			var cam = Camera;
			var size = ClientSize;
			double sx = pt.X - size.Width / 2.0, sy = size.Height / 2.0 - pt.Y;
			if (cam.ProjectionMode == projectionType.Perspective)
			{
				var f = PixelsPerUnit(size, 1);
				origin = cam.Location;
				dir = cam.Right * (sx / f) + cam.Up * (sy / f) - cam.ViewNormal;
			}
			else
			{
				var f = PixelsPerUnit(size, 1);
				origin = cam.Location + cam.Right * (sx / f) + cam.Up * (sy / f);
				dir = -cam.ViewNormal;
			}
			dir.Normalize();
		}

		/// <summary>Where the eye ray through a pixel meets the plane; false when parallel.</summary>
		public bool ScreenToPlane(System.Drawing.Point pt, Plane plane, out Point3D p)
		{
			ScreenRay(pt, out var o, out var d);
			return plane.Intersection(new Segment3D(o, o + d), out p);
		}

		// ---- picking ----

		/// <summary>The visible meshes of an entity (itself, or inside a block reference) with their placement.</summary>
		IEnumerable<(Mesh mesh, Transformation t, Stack<BlockReference> parents)> MeshesOf(Entity e, Transformation t, Stack<BlockReference> parents)
		{
			if (!e.Visible || !IsLayerVisible(e)) yield break;
			if (e is Mesh m) yield return (m, t, parents);
			else if (e is BlockReference br && br.Block != null)
			{
				var p = new Stack<BlockReference>(parents.Reverse()); p.Push(br);
				foreach (var c in br.Block.Entities.RootItems.ToList())
					foreach (var x in MeshesOf(c, t * br.Transformation, p)) yield return x;
			}
		}
		IEnumerable<(Mesh mesh, Transformation t, Stack<BlockReference> parents)> VisibleMeshes() =>
			Entities.RootItems.ToList().SelectMany(e => MeshesOf(e, new Identity(), new Stack<BlockReference>()));

		/// <summary>
		/// The entities of the current level (the root, or the block of the current block reference) whose triangles lie
		/// under the pixel, nearest first; a block reference stands for the meshes inside it.
		/// </summary>
		public IList<SelectedItem> GetAllItemsUnderMouseCursor(System.Drawing.Point pt, bool firstOnly = false)
		{
			ScreenRay(pt, out var o, out var d);
			var seg = new Segment3D(o, o + d * 1e7);
			Transformation placement = new Identity();
			foreach (var br in Entities.Parents) placement = placement * br.Transformation;
			var parents = new Stack<BlockReference>(Entities.Parents);
			var hits = new List<(double, SelectedItem)>();
			foreach (var e in Entities.ToList())
			{
				if (!e.Selectable) continue;
				var best = MeshesOf(e, placement, parents).Select(x => x.mesh.FindClosestTriangle(x.t, seg)).Where(h => h.Count > 0).Select(h => h[0]).OrderBy(h => h.Distance).FirstOrDefault();
				if (best != null) hits.Add((best.Distance, new SelectedItem(e, parents, e is Mesh ? best.TriangleIndex : -1)));
			}
			return hits.OrderBy(h => h.Item1).Select(h => h.Item2).ToList();
		}
		/// <summary>The nearest entity under the pixel, or an item holding null.</summary>
		public SelectedItem GetItemUnderMouseCursor(System.Drawing.Point pt, bool firstOnly = true) =>
			GetAllItemsUnderMouseCursor(pt, firstOnly).FirstOrDefault() ?? new SelectedItem(null, new Stack<BlockReference>());
		/// <summary>Index of the label drawn under the pixel, or -1.</summary>
		public int GetLabelUnderMouseCursor(System.Drawing.Point pt)
		{
			for (int i = Labels.Count - 1; i >= 0; i--)
			{
				var l = Labels[i];
				if (!l.Visible) continue;
				var r = LabelRect(l);
				if (r.Contains(pt)) return i;
			}
			return -1;
		}
		RectangleF LabelRect(Labels.Label l)
		{
			var s = WorldToScreen(l.AnchorPoint, out _);
			var size = l.Size;
			return new RectangleF(s.X - size.Width / 2f, s.Y - size.Height / 2f, size.Width, size.Height);
		}
		/// <summary>The triangles of the mesh under the pixel, nearest first.</summary>
		public List<HitTriangle> FindClosestTriangle(IFace face, System.Drawing.Point pt)
		{
			ScreenRay(pt, out var o, out var d);
			Transformation placement = new Identity();
			foreach (var br in Entities.Parents) placement = placement * br.Transformation;
			return ((Mesh)face).FindClosestTriangle(placement, new Segment3D(o, o + d * 1e7));
		}
		/// <summary>Ray-casts the pixel into the mesh: the number of triangles hit (0 for none), the nearest point and triangle.</summary>
		public int FindClosestTriangle(IFace face, System.Drawing.Point pt, out Point3D point, out int triangleIndex)
		{
			var hits = FindClosestTriangle(face, pt);
			point = hits.Count > 0 ? hits[0].IntersectionPoint : null;
			triangleIndex = hits.Count > 0 ? hits[0].TriangleIndex : -1;
			return hits.Count;
		}

		/// <summary>
		/// Solids of the text's glyphs (outlines of the system sans-serif font) swept by <paramref name="amount"/> along the text
		/// plane's normal; the counters of letters are cut out of them.
		/// </summary>
		public Entity[] ExtrudeText(Text text, double deviation, double amount, bool x)
		{
			// The deviation argument is not used: glyph outlines are flattened with a fixed 0.5
			// tolerance at a 100-unit glyph size before scaling, while Eyeshot tessellates the
			// text curves within the given deviation.
			var figures = new List<List<Point2D>>();
			using (var path = new System.Drawing.Drawing2D.GraphicsPath())
			using (var family = new FontFamily(System.Drawing.Text.GenericFontFamilies.SansSerif))
			{
				path.AddString(text.TextString ?? "", family, (int)FontStyle.Regular, 100f, new PointF(0, 0), StringFormat.GenericTypographic);
				path.Flatten(null, 0.5f);
				if (path.PointCount == 0) return new Entity[0];
				var b = path.GetBounds();
				double s = text.Height / 100.0, cx, cy;
				var al = text.Alignment.ToString();
				if (al.Contains("Center")) cx = b.X + b.Width / 2; else if (al.Contains("Right")) cx = b.Right; else cx = b.X;
				if (al.StartsWith("Middle")) cy = b.Y + b.Height / 2; else if (al.StartsWith("Top")) cy = b.Y; else cy = b.Bottom;
				var pts = path.PathPoints;
				var types = path.PathTypes;
				for (int i = 0; i < pts.Length; i++)
				{
					if ((types[i] & 0x7) == 0) figures.Add(new List<Point2D>());
					figures[figures.Count - 1].Add(new Point2D((pts[i].X - cx) * s, (cy - pts[i].Y) * s));
				}
			}
			figures.RemoveAll(f => f.Count < 3);
			bool Inside(Point2D p, List<Point2D> poly)
			{
				bool c = false;
				for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
					if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y) && p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X) c = !c;
				return c;
			}
			Solid Prism(List<Point2D> f, double lift, double depth)
			{
				var plane = (Plane)text.Plane.Clone();
				plane.Translate(plane.AxisZ * lift);
				var m = Mesh.CreatePlanar(plane, f, Mesh.natureType.Plain);
				if (m.Triangles.Length == 0) return null;
				m.ExtrudePlanar(plane.AxisZ * depth);
				return m.ConvertToSolid();
			}
			// A figure inside an odd number of others is a counter (a hole of the figure around it).
			var depthOf = figures.Select(f => figures.Count(g => g != f && Inside(f[0], g))).ToList();
			var res = new List<Entity>();
			for (int i = 0; i < figures.Count; i++)
			{
				if (depthOf[i] % 2 == 1) continue;
				var solid = Prism(figures[i], 0, amount);
				if (solid == null) continue;
				var margin = Math.Abs(amount) * 0.01;
				for (int j = 0; j < figures.Count; j++)
					if (depthOf[j] == depthOf[i] + 1 && Inside(figures[j][0], figures[i]) && Prism(figures[j], -Math.Sign(amount) * margin, amount + 2 * Math.Sign(amount) * margin) is Solid hole)
						solid = Solid.Difference(solid, hole, 0)[0];
				solid.CopyAttributes(text);
				res.Add(solid);
			}
			return res.ToArray();
		}

		// ---- work units ----

		BackgroundWorker worker;
		/// <summary>Runs the work unit's DoWork on a BackgroundWorker; WorkCompleted is raised on the UI thread.</summary>
		public void StartWork(WorkUnit unit)
		{
			var w = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
			worker = w;
			w.DoWork += (s, e) => unit.RunDoWork(w, e);
			w.RunWorkerCompleted += (s, e) =>
			{
				worker = null;
				unit.Cancelled = e.Cancelled;
				unit.Error = e.Error;
				if (e.Error != null) { unit.RunWorkFailed(e.Error); return; }
				if (!e.Cancelled) unit.RunWorkCompleted(this);
				WorkCompleted?.Invoke(this, new WorkCompletedEventArgs(unit));
				Invalidate();
			};
			w.RunWorkerAsync();
		}
		/// <summary>Runs the work unit on the calling thread, then its completion.</summary>
		public void DoWork(WorkUnit unit)
		{
			var w = new BackgroundWorker();
			var e = new DoWorkEventArgs(null);
			unit.RunDoWork(w, e);
			unit.Cancelled = e.Cancel;
			if (!e.Cancel) unit.RunWorkCompleted(this);
			WorkCompleted?.Invoke(this, new WorkCompletedEventArgs(unit));
		}


		// ---- drawing ----

		/// <summary>Draws the scene into a bitmap of <paramref name="size"/> showing the <paramref name="region"/> of the control.</summary>
		public Bitmap RenderToBitmap(Rectangle region, Size size, bool transparentBackground, bool x)
		{
			var full = new Bitmap(Math.Max(1, ClientSize.Width), Math.Max(1, ClientSize.Height));
			using (var g = System.Drawing.Graphics.FromImage(full)) DrawScene(g, ClientSize, !transparentBackground);
			var bmp = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
			using (var g = System.Drawing.Graphics.FromImage(bmp)) g.DrawImage(full, new Rectangle(System.Drawing.Point.Empty, bmp.Size), region, GraphicsUnit.Pixel);
			full.Dispose();
			return bmp;
		}
		public Bitmap RenderToBitmap(RectangleF region, Size size, bool transparentBackground, bool x) => RenderToBitmap(Rectangle.Round(region), size, transparentBackground, x);

		protected override void OnPaintBackground(PaintEventArgs e) { }

		// Plain navigation: the wheel zooms, the middle button turns the view about the target.
		System.Drawing.Point? dragFrom;
		/// <summary>
		/// Panning is not handled here even when Pan is enabled, unlike Eyeshot, which pans the
		/// view with the mouse.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (Zoom.Enabled) { Camera.Distance *= Math.Pow(0.9, e.Delta / 120.0); OnCameraMoved(); }
			base.OnMouseWheel(e);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Middle) dragFrom = e.Location;
			base.OnMouseDown(e);
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (dragFrom is System.Drawing.Point from && e.Button == MouseButtons.Middle && Rotate.Enabled)
			{
				var turn = new Rotation(-(e.X - from.X) * 0.01, Camera.Up) * new Rotation(-(e.Y - from.Y) * 0.01, Camera.Right);
				SetView(turn * Camera.ViewNormal, turn * Camera.Up, false, false, 0, false);
				dragFrom = e.Location;
			}
			base.OnMouseMove(e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			dragFrom = null;
			base.OnMouseUp(e);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			DrawScene(e.Graphics, ClientSize, true);
			base.OnPaint(e);
		}

		/// <summary>
		/// The lights, materials, display mode and rendered-mode settings are not read, and faces
		/// are neither filled nor hidden behind each other, while Eyeshot shades the faces with its
		/// lights and materials in rendered mode.
		/// </summary>
		void DrawScene(System.Drawing.Graphics g, Size size, bool background)
		{
			var bg = Background;
			var rect = new Rectangle(System.Drawing.Point.Empty, size);
			if (background && rect.Width > 0 && rect.Height > 0)
			{
				// Any style other than Solid becomes a two-color vertical gradient; the
				// intermediate color and its position, the background image and the opacity are
				// not used in this stub, unlike Eyeshot.
				if (bg.StyleMode == backgroundStyleType.Solid) using (var b = new SolidBrush(bg.TopColor)) g.FillRectangle(b, rect);
				else using (var b = new System.Drawing.Drawing2D.LinearGradientBrush(rect, bg.TopColor, bg.BottomColor, 90f)) g.FillRectangle(b, rect);
			}
			// The edges are rasterised straight into a pixel buffer: GDI+ calls per triangle are too slow for scans.
			if (size.Width > 0 && size.Height > 0)
			{
				int w = size.Width, h = size.Height;
				var buf = new int[w * h];
				foreach (var (m, t, _) in VisibleMeshes().OrderBy(x => x.mesh.GetEntityInfo().DrawPass))
				{
					var color = m.ColorMethod == colorMethodType.byEntity ? m.Color : Layers[m.LayerName]?.Color ?? Color.Black;
					if (color.A == 0) continue;
					int argb = Color.FromArgb(255, color).ToArgb();
					var v = m.Vertices;
					var sx = new int[v.Length]; var sy = new int[v.Length];
					var front = new bool[v.Length];
					for (int i = 0; i < v.Length; i++)
					{
						var p = WorldToScreen(t * v[i], size, out var depth);
						front[i] = depth > 0 && Math.Abs(p.X) < 1e6 && Math.Abs(p.Y) < 1e6;
						sx[i] = (int)p.X; sy[i] = (int)p.Y;
					}
					foreach (var tri in m.Triangles)
					{
						if (!front[tri.V1] || !front[tri.V2] || !front[tri.V3]) continue;
						Line(tri.V1, tri.V2); Line(tri.V2, tri.V3); Line(tri.V3, tri.V1);
					}
					void Line(int a, int b)
					{
						int x0 = sx[a], y0 = sy[a], x1 = sx[b], y1 = sy[b];
						if ((x0 < 0 && x1 < 0) || (y0 < 0 && y1 < 0) || (x0 >= w && x1 >= w) || (y0 >= h && y1 >= h)) return;
						int dx = Math.Abs(x1 - x0), dy = -Math.Abs(y1 - y0), stx = x0 < x1 ? 1 : -1, sty = y0 < y1 ? 1 : -1, err = dx + dy;
						while (true)
						{
							if (x0 >= 0 && y0 >= 0 && x0 < w && y0 < h) buf[y0 * w + x0] = argb;
							if (x0 == x1 && y0 == y1) break;
							int e2 = 2 * err;
							if (e2 >= dy) { err += dy; x0 += stx; }
							if (e2 <= dx) { err += dx; y0 += sty; }
						}
					}
				}
				using (var bmp = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
				{
					var data = bmp.LockBits(new Rectangle(0, 0, w, h), System.Drawing.Imaging.ImageLockMode.WriteOnly, bmp.PixelFormat);
					for (int y = 0; y < h; y++) System.Runtime.InteropServices.Marshal.Copy(buf, y * w, data.Scan0 + y * data.Stride, w);
					bmp.UnlockBits(data);
					g.DrawImageUnscaled(bmp, 0, 0);
				}
			}
			if (ShowLabels)
				foreach (var l in Labels.Where(l => l.Visible))
				{
					var r = LabelRect(l);
					l.OnScreenPosition = new PointF(r.X + r.Width / 2, size.Height - (r.Y + r.Height / 2));
					l.Draw(g, r.Location);
				}
		}
	}
}
