/*
 * Runs an interactive trim of a workpiece mesh. It grows a hidden skirt outward from the mesh
 * boundary and places draggable control points on it. From those points it fits a closed spline
 * that is snapped onto the skirt. It then replaces the workpiece mesh with the part of its
 * unwrapped, extruded skirt that falls inside a prism built from the unwrapped spline. BeginEdit
 * and Apply both run InitModifier, PrepareEdges, ProcessStaticMesh, ProcessWrappedMesh and
 * DeserializeParams in that order, because each step fills fields the next one reads. BeginEdit
 * then shows the form and hooks viewport events until ConfirmEdit or CancelEdit unhooks them,
 * while Apply cuts at once and tears its helper entities down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Reflection;
using System.Threading.Tasks;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Newtonsoft.Json;
using QuaviRio.Topology;
using static QuaviRio.Utility.Extensions;
using Point = devDept.Eyeshot.Entities.Point;
using Region = devDept.Eyeshot.Entities.Region;

namespace QuaviRio.Special
{
  using Modification;
  using Utility;
  using Utility.Data;

  [ModifierAgent("TrimLineTool")]
  public partial class TrimLineTool : Form, IModifierAgent
  {
    /// <summary>
    /// Set by InitModifier; every other method assumes these three references are already assigned.
    /// </summary>
    MainForm mf;
    ViewportLayout vp;
    WorkPiece wp;
    /// <summary>
    /// Never reassigned here; it is passed as the last argument of every UnwrapTrianglesAndVertices
    /// call.
    /// </summary>
    Vector3D up = new Vector3D(0, 0, 0);
    /// <summary>
    /// One-ring adjacency of mExtrapolatedEdge, rebuilt in ProcessStaticMesh and read by
    /// ProcessWrappedMesh, so both must describe the same vertex count.
    /// </summary>
    List<SortedSet<int>> oneRingVertices;
    List<SortedSet<int>> oneRingTriangles;

    #region Fields

    /// <summary>
    /// Boundary loop of the original mesh and its vertex normals, rotated by ExtrapolateEdge;
    /// RefitCurveInternal samples its default curve from them, and RedoCutting does nothing while
    /// they are null.
    /// </summary>
    Point3D[] controlPoints;
    Vector3D[] controlPointNormals;
    /// <summary>
    /// Point being dragged and its index in controlBlock; the same index addresses
    /// prevControlPointNormals. MouseUp resets both.
    /// </summary>
    Point cpHit = null;
    int hitId;
    /// <summary>
    /// Cleared on every mouse down, then given a single entry: a copy of the pressed point's
    /// position.
    /// </summary>
    Dictionary<Point, Point3D> oldPositions = new Dictionary<Point, Point3D>();

    /// <summary>
    /// Copy of the workpiece mesh, taken only in deep ProcessStaticMesh.
    /// </summary>
    Mesh m;
    //Processed mesh that will be unrapped
    Mesh mExtrapolatedEdge;

    /// <summary>
    /// controlCurve1 is the closed degree-1 polyline through the boundary; controlCurve2 is the red
    /// spline through the control points and their snapped midpoints, and is the curve the cut
    /// uses.
    /// </summary>
    Curve controlCurve1;
    Curve controlCurve2;
    /// <summary>
    /// Built by ProcessWrappedMesh; wrappedMeshIsInvalidated forces a rebuild after PrepareEdges,
    /// and cuttingSolidIsInvalidated is set whenever controlCurve2 changes and cleared by a
    /// successful cut, so ConfirmEdit only recuts when needed.
    /// </summary>
    Solid cuttingSolid;
    bool wrappedMeshIsInvalidated = false;
    bool cuttingSolidIsInvalidated = false;
    TubeWrappingInfo wrappingInfo;
    /// <summary>
    /// Written by PrintResult, which is compiled only in DEBUG builds.
    /// </summary>
    double Elapsed;

    /// <summary>
    /// Viewport settings saved at the start of an edit or drag and restored at its end.
    /// </summary>
    ViewportLayout.assemblySelectionType oldAssemblySelectionMode;
    waitCursorType oldWaitMode;
    /// <summary>
    /// Holds only the workpiece mesh's attributes, not its geometry, so the original colour can be
    /// put back after the edit.
    /// </summary>
    Mesh oldMesh;

    /// <summary>
    /// Maps a tag to the one entity this tool has put into the viewport under that tag; SetEntity
    /// keeps at most one entity per tag in the viewport.
    /// </summary>
    private Dictionary<string, Entity> tagged_entities = new Dictionary<string, Entity>();
    /// <summary>
    /// The block holds one Point per control point, in curve order; the reference shows them in the
    /// viewport. Both are null between ClearControlPoints and the next RefitCurveInternal.
    /// </summary>
    Block controlBlock;
    BlockReference controlBlockRef;
    /// <summary>
    /// Kept parallel to the block's points: entry k is the surface normal at point k.
    /// </summary>
    Vector3D[] prevControlPointNormals;
    IModifierCallback modifier;

    #endregion

    void ClearTaggedEntities()
    {
      // Entities are removed from the viewport first, then the map is emptied so later SetEntity
      // calls find nothing to replace.
      foreach (Entity e in tagged_entities.Values)
        vp.Entities.Remove(e);
      tagged_entities.Clear();
    }

    /// <summary>
    /// Read from the block each time, so drags are seen immediately; throws NullReferenceException
    /// while controlBlock is null, which is why callers check it first.
    /// </summary>
    IEnumerable<Point> ControlPoints => controlBlock.Entities.OfType<Point>();

    Point3D[] Points => ControlPoints.Select(p => p.Position).ToArray();

    /// <summary>
    /// Registers the block under Tags.CurveBlock and adds one reference to it; RefitCurveInternal
    /// calls this only when controlBlock is null.
    /// </summary>
    void InitControlBlock()
    {
      controlBlock = new Block();
      vp.Blocks.Add(Tags.CurveBlock, controlBlock);
      controlBlockRef = new BlockReference(Tags.CurveBlock);
      vp.Entities.Add(controlBlockRef);
    }



    /// <summary>
    /// Undoes InitControlBlock in reverse order; afterwards GetSerializedParameters and
    /// RecalculateControlCurveInternal throw until RefitCurveInternal recreates the block.
    /// </summary>
    void ClearControlPoints()
    {
      vp.Entities.Remove(controlBlockRef);
      controlBlockRef = null;
      vp.Blocks.Remove(Tags.CurveBlock);
      controlBlock = null;
    }


    public TrimLineTool()
    {
      InitializeComponent();

      // Closing the window is rerouted through TrimLineTool_FormClosing so the form can be reused.
      FormClosing += TrimLineTool_FormClosing;
    }


    #region IModifierAgent Implementation

    ModifierFlags IModifierAgent.Flags => ModifierFlags.Terminating;
    IModifierAgent Add1ToPureVirtualTable() { return this; }

    public void InitModifier(MainForm mf, IModifierCallback modifier, WorkPiece piece)
    {

      wp = piece;
      this.modifier = modifier;
      this.mf = mf;
      // The viewport is taken from the main form, so vp and mf always refer to the same window.
      this.vp = mf.Viewport;

      PropagateWorkPieceReference();
    }

    void PropagateWorkPieceReference()
    {
    }

    /// <summary>
    /// ProcessStaticMesh runs with deep set, so it saves the workpiece attributes and dims the
    /// workpiece. The UI steps go through InvokeAsRequired so showing the form and hooking events
    /// run on the form's thread.
    /// </summary>
    public void BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
    {

      InitModifier(mf, modifier, piece);

      oldAssemblySelectionMode = vp.AssemblySelectionMode;
      // Leaf mode lets a click resolve to a single Point inside the control block reference rather
      // than the whole reference.
      vp.AssemblySelectionMode = ViewportLayout.assemblySelectionType.Leaf;
      PrepareEdges();
      ProcessStaticMesh(piece.Mesh, true);
      ProcessWrappedMesh();
      DeserializeParams(serializedParams, true);

      this.InvokeAsRequired(() => {
        Show(mf);
        mf.UpdateViewport();
        MouseHooking();
      });

    }

    public void ConfirmEdit()
    {
      // The curve may have moved since the last cut, so the cut is redone first. Serialization has
      // to happen before UndoParametricEditInViewport, because that removes controlBlock and
      // GetSerializedParameters then throws.
      if (cuttingSolidIsInvalidated) RedoCutting(true);
      string parameters = GetSerializedParameters();
      UnMouseHooking();
      UndoParametricEditInViewport(true);
      this.Hide();
      modifier.ConfirmedEdit(parameters);
    }

    /// <summary>
    /// No cut is made here. Only the colour attributes saved in ProcessStaticMesh are restored, so
    /// a mesh already replaced by T or Cut! stays replaced.
    /// </summary>
    public void CancelEdit()
    {
      UnMouseHooking();
      UndoParametricEditInViewport(true);
      this.Hide();
      modifier.CanceledEdit();
    }

    /// <summary>
    /// Replays a stored edit without UI. Every step runs with deep false, so the workpiece colour
    /// and oldMesh are left alone, and the returned task is already complete because all work runs
    /// synchronously.
    /// </summary>
    public Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, string serializedParams)
    {

      InitModifier(mf, modifier, piece);

      vp.Entities.Regen();
      PrepareEdges();
      vp.Entities.Regen();

      ProcessStaticMesh(piece.Mesh, false);
      vp.Entities.Regen();
      ProcessWrappedMesh();
      vp.Entities.Regen();

      DeserializeParams(serializedParams, false);
      RedoCutting(false);
      UndoParametricEditInViewport(false);

      mf.UpdateViewport();
      return Task.FromResult(0);
    }

    #endregion

    /// <summary>
    /// Undos the altered visual graphics from the Trimming.
    /// Then sets the parameters back to normal.
    /// </summary>
    /// <param name="deep">If true, then can be considered as the end of the modification.</param>
    private void UndoParametricEditInViewport(bool deep)
    {
      // A shallow undo only removes the tool's viewport entities. A deep undo also restores the
      // selection mode and the attributes captured by a deep ProcessStaticMesh, which must have
      // run first.
      ClearControlPoints();
      ClearTaggedEntities();
      if (deep)
      {
        vp.AssemblySelectionMode = oldAssemblySelectionMode;

        //Restore the visual settings for the piece
        wp.Mesh.CopyAttributes(oldMesh);
        oldMesh = null;
      }
    }

    /// <summary>
    /// Acts as a blank constructor for the Modifier
    /// </summary>
    /// <param name="parameters">Serialized TrimLineToolParams</param>
    /// <param name="deep">If true, then the viewport is refreshed after the curves are built</param>
    private void DeserializeParams(string parameters, bool deep)
    {
      // An empty string means a fresh edit: RefitCurveInternal samples a default curve from the
      // boundary. Otherwise the saved points and normals are restored as they were.
      if (parameters == "")
      {
        RefitCurveInternal(null, null, deep);
        return;
      }

      TrimLineToolParams p = JsonConvert.DeserializeObject<TrimLineToolParams>(parameters);
      RefitCurveInternal(p.ControlPoints, p.ControlPointNormals, deep);
    }

    /// <summary>
    /// Serializes the Parameters of the modifier, for the Timeline, and for binary serialization.
    /// </summary>
    /// <returns>String that is the Serialized Version of the parameters</returns>
    private string GetSerializedParameters()
    {
      if (controlBlock == null)
        throw new InvalidOperationException();

      // Normals come from prevControlPointNormals, which DragControlPoint updates together with
      // each point, so the saved pairs stay aligned.
      TrimLineToolParams tltp = new TrimLineToolParams
      {
        ControlPoints = Points,
        ControlPointNormals = prevControlPointNormals
      };
      return JsonConvert.SerializeObject(tltp);
    }

    #region EventHandling

    /// <summary>
    /// Links Mouse and Key Events to the Viewport.
    /// </summary>
    private void MouseHooking()
    {
      // Each hook adds the handlers once; UnMouseHooking removes the same set, so one BeginEdit
      // must be paired with one ConfirmEdit or CancelEdit to avoid double handling.
      mf.InitVerb(Verb.Confirm_Cancel);
      vp.MouseDown += ViewportLayout_MouseDown;
      vp.MouseMove += ViewportLayout_MouseMove;
      vp.MouseUp += ViewportLayout_MouseUp;
      vp.MouseWheel += Vp_MouseWheel;
      vp.KeyDown += Vp_KeyDown;
    }

    /// <summary>
    /// Unlinks Mouse and Key Events from the Viewport.
    /// </summary>
    private void UnMouseHooking()
    {
      mf.NoVerb();
      vp.MouseDown -= ViewportLayout_MouseDown;
      vp.MouseMove -= ViewportLayout_MouseMove;
      vp.MouseUp -= ViewportLayout_MouseUp;
      vp.MouseWheel -= Vp_MouseWheel;
      vp.KeyDown -= Vp_KeyDown;
    }

    private void Vp_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
      // Every handler checks the top verb, so viewport input is ignored while another verb is
      // active.
      if (mf.TopVerb != Verb.Confirm_Cancel)
        return;

      Keys keyCode = e.KeyData;
      // KeyData includes modifier keys, so Shift+T or Ctrl+T do not trigger a recut; only a plain
      // T does.
      if (keyCode == Keys.T) RedoCutting(true);
    }

    private void ViewportLayout_MouseDown(object sender, MouseEventArgs e)
    {
      if (mf.TopVerb != Verb.Confirm_Cancel)
        return;

      if (e.Button == MouseButtons.Left)
      {
        // The first Point under the cursor starts a drag. The wait cursor is switched off for its
        // duration, and the point snaps immediately. A click on anything else just clears the
        // selection.
        var selected = vp.GetAllItemsUnderMouseCursor(e.Location);
        Block c = controlBlock;
        if (c == null)
          return;
        foreach (var item in selected)
          if (item.Item is Point p)
          {
            oldPositions.Clear();
            oldPositions[p] = p.Position.cc();
            cpHit = p;
            // IndexOf gives the point's position in the block, which is also its index into
            // prevControlPointNormals.
            hitId = c.Entities.IndexOf(p);

            vp.Entities.ClearSelection();
            p.SetSelection(true, item.Parents);
            oldWaitMode = vp.WaitCursorMode;
            vp.WaitCursorMode = waitCursorType.Off;
            DragControlPoint(e.Location);
            return;
          }
        vp.Entities.ClearSelection();
        vp.Entities.Regen();
        vp.Refresh();
      }
    }

    private void ViewportLayout_MouseMove(object sender, MouseEventArgs e)
    {
      if (mf.TopVerb != Verb.Confirm_Cancel)
        return;

      // Dragging continues only while the left button is held and MouseDown actually picked a
      // point.
      if (e.Button == MouseButtons.Left && cpHit != null)
        DragControlPoint(e.Location);
    }

    private void ViewportLayout_MouseUp(object sender, MouseEventArgs e)
    {
      if (mf.TopVerb != Verb.Confirm_Cancel)
        return;

      if (e.Button == MouseButtons.Left && cpHit != null)
      {
        // Ends the drag and restores the wait cursor mode saved in MouseDown.
        cpHit = null;
        hitId = -1;
        vp.WaitCursorMode = oldWaitMode;
      }
    }

    private void Vp_MouseWheel(object sender, MouseEventArgs e)
    {
      if (mf.TopVerb != Verb.Confirm_Cancel)
        return;
    }

    /// <summary>
    /// Sets an Entity to the Cache, converting Cached from Cuttings to Cache
    /// </summary>
    /// <param name="tag">Which Cache to Enter</param>
    /// <param name="entity">The Entity to set</param>
    private void SetEntity(string tag, Entity entity)
    {
      // The previous entity for the tag is taken out of the viewport if it is still there. The new
      // one is stored and added only when non-null, so passing null simply clears the tag.
      Entity cached = GetEntity(tag);

      if (cached != null)
      {
        int i = vp.Entities.IndexOf(cached);
        if (i != -1)
          vp.Entities.RemoveAt(i);
      }

      tagged_entities[tag] = entity;

      if (entity != null)
        vp.Entities.Add(entity);
    }

    /// <summary>
    /// Returns the cache of an Entity
    /// </summary>
    /// <param name="tag">The Cache to Lookup</param>
    /// <returns>Entity of the cache</returns>
    private Entity GetEntity(string tag)
    {
      if (!tagged_entities.TryGetValue(tag, out Entity entity))
        return null;
      return entity;

    }
    /// <summary>
    /// Sets the Entity to the <paramref name="fieldSelect"/> field.
    /// Only works for Field&lt;Entity&gt;
    /// </summary>
    /// <param name="fieldSelect">The Field to save it to</param>
    void SetEntity(Expression<Func<Entity>> fieldSelect)
    {
      // For a lambda such as () => controlCurve2, the body is a field access on the captured this,
      // which is a ConstantExpression. The tag becomes the field name and the entity its current
      // value; a local variable or a property would throw InvalidCastException.
      var body = (MemberExpression)fieldSelect.Body;
      var field = (FieldInfo)body.Member;
      string fieldName = field.Name;
      var expr = body.Expression;
      var val = ((ConstantExpression)expr).Value;
      var target = (Entity)field.GetValue(val);
      SetEntity(fieldName, target);
    }

    #endregion
    /// <summary>
    /// Because of Conditional, calls and their argument evaluation are removed from non-DEBUG
    /// builds.
    /// </summary>
    [Conditional("DEBUG")]
    void PrintResult(Stopwatch sw, string name = "unnamed")
    {
      double elapsed = sw.Elapsed.TotalMilliseconds;
      Elapsed = elapsed;
    }

    #region Cutting

    bool TryFindLastPreciseIntersection(IFace i, System.Drawing.Point pStatic, out Point3D p)
    {
      // Takes the first hit returned for the screen point and reports false when there is none.
      var hits = vp.FindClosestTriangle(i, pStatic);
      if (hits != null && hits.Count > 0)
      {
        p = hits[0].IntersectionPoint;
        return true;
      }
      else
      {
        p = null;
        return false;
      }
    }

    void DragControlPoint(System.Drawing.Point pStatic)
    {
      int polyId = hitId;
      var tohit = mExtrapolatedEdge;
      // Picks the skirt triangle under the cursor; index is that triangle's position in
      // mExtrapolatedEdge.Triangles.
      if (vp.FindClosestTriangle(tohit, pStatic, out Point3D cp, out int index) > 0)
      {
        // The hit is accepted only if the triangle normal has a positive dot product with the
        // point's stored normal. A hit on an opposite wall, whose normal points roughly the other
        // way, is rejected, and the stored normal follows the point as it moves.
        if (Utils.TryCalculateTriangleNormal(mExtrapolatedEdge.Triangles[index],
          mExtrapolatedEdge.Vertices, out Vector3D cpn)
          && cpn * prevControlPointNormals[polyId] > 0)
        {
          prevControlPointNormals[polyId] = cpn;
          cpHit.Position = cp;
          RecalculateControlCurveInternal(true);
        }
      }
    }

    void PrepareEdges()
    {
      // Builds the unwrapping frame from the Heel and Mtp1 reference points. For example, with
      // Heel at (0,0,0): min is (0,30,0), pc is (0,200,0) and pr is (0,130,100). If construction
      // fails, wrappingInfo and the flag are left unchanged.
      int l = 100;
      Point3D min = wp[RefPoint.Heel] + new Vector3D(0, 30, 0);
      Point3D pc = new Point3D(min.X, 200, min.Z);
      Point3D pl = new Point3D(min.X, min.Y, 2 * wp[RefPoint.Mtp1].Z);
      Point3D pr = min + new Vector3D(0, l, l);
      if (!TubeUnwrapping.ConstructWrappingInfo(pc, pl, pr, min, l,
        out TubeWrappingInfo info, out CompositeCurve c1))
        return;
      wrappingInfo = info;
      wrappedMeshIsInvalidated = true;
    }

    void ProcessStaticMesh(Mesh mesh, bool deep)
    {
      if (deep)
      {
        // Deep mode keeps a copy of the mesh and its attributes. It then re-colours the workpiece
        // with alpha 127 and the same RGB, so it shows half transparent during the edit.
        m = wp.Mesh.cc();
        oldMesh = new Mesh();
        oldMesh.CopyAttributes(wp.Mesh);
        wp.Mesh.Color = Color.FromArgb(127, wp.Mesh.Color);
      }

      var o = ExtrapolateEdge(mesh);

      mExtrapolatedEdge = o.Mesh;

      controlPoints = o.Points;
      controlPointNormals = o.Normals;

      var vertices = mExtrapolatedEdge.Vertices;
      var triangles = mExtrapolatedEdge.Triangles;
      // Adjacency must be rebuilt here, because ProcessWrappedMesh reads it for the new skirt
      // mesh.
      oneRingVertices = TopologyData.GetOneRingVertices(triangles, vertices.Length);
      oneRingTriangles = TopologyData.GetOneRingTriangles(triangles, vertices.Length);

      // The skirt is hidden but kept in the viewport under the tag "mExtrapolatedEdge";
      // DragControlPoint and RecalculateControlCurveInternal hit-test against it.
      mExtrapolatedEdge.Visible = false;
      SetEntity(() => mExtrapolatedEdge);
    }

    void ProcessWrappedMesh()
    {
      // Extrude as solid and cut with plane (repeated when cutter is changed)
      var wi = wrappingInfo;
      var mesh = mExtrapolatedEdge;
      var triangles = mesh.Triangles;
      var vertices = mesh.Vertices;
      // Flattens the skirt using the wrapping frame; the one-ring data must match this mesh.
      var data = TubeUnwrapping.UnwrapTrianglesAndVertices(
          triangles,
          vertices,
          wi,
          oneRingVertices,
          oneRingTriangles,
          up);

      Mesh M = new Mesh(data.Vertices, data.Triangles.ccItems()).cc();
      M.UpdateBoundingBox();
      // The lowest Y is recorded before extruding, because extrusion lowers the box.
      var y1V = M.BoxMin.Y;
      var cutRectMid = 1 * wi.RScale;

      // Extrusion goes along negative Y by 4·R·RScale.
      M.ExtrudePlanar(Vector3D.AxisY * -4 * wi.R * wi.RScale);

      cuttingSolid = Solid.FromTriangles(M.Vertices, M.Triangles, M.SmoothingAngle);
      // The cutting plane sits RScale below the original lowest Y, with a normal of negative Y.
      // For example, y1V = 5 and RScale = 2 put the plane at y = 3.
      cuttingSolid.CutBy(new Plane(new Point3D(0, y1V - cutRectMid, 0), -1 * Vector3D.AxisY));

      #region CuttingLogic
      cuttingSolid.UpdateBoundingBox();
      wrappedMeshIsInvalidated = false;
      #endregion CuttingLogic
    }

    void RefitCurveInternal(IList<Point3D> verts, IList<Vector3D> normals, bool deep)
    {
      // The first point is appended to close the loop, and the normals get the same treatment.
      // NormalAtLength evaluates normalCurve at a parameter found on controlCurve1, so both curves
      // need the same number of points.
      Point3D[] edgePoints = controlPoints.Concat(controlPoints.Take(1)).ToArray();
      Vector3D[] edgeNormals = controlPointNormals.Concat(controlPointNormals.Take(1)).ToArray();
      controlCurve1 = new Curve(1, edgePoints);
      Point3D[] normalPoints = edgeNormals;
      Curve normalCurve = new Curve(1, normalPoints);

      Point3D PointAtLength(double length)
      {
        if (!controlCurve1.GetParamFromLength(length, out double t))
          throw new InvalidOperationException();
        return controlCurve1.PointAt(t);
      }

      Vector3D NormalAtLength(double length)
      {
        if (!controlCurve1.GetParamFromLength(length, out double t))
          throw new InvalidOperationException();
        return normalCurve.PointAt(t).ToVector3D();
      }

      if (verts == null)
      {
        // Sample the edge curve evenly, then add samples around sharp corners
        double curveLength = controlCurve1.Length();
        // Twenty samples on a closed curve repeat the start, so count is 19 distinct samples. For
        // a length of 190 the step is 10, giving sample lengths 0, 10, … 180.
        const int numSamples = 20;
        int count = numSamples - 1;
        double step = curveLength / count;
        int Wrap(int index) => Utils.mod(index, count);

        List<double> lengths = Utils.range(0, count).Select(k => k * step).ToList();
        verts = lengths.Select(x => PointAtLength(x)).ToList();
        List<Vector3D> dirs = new List<Vector3D>();
        for (int i = 0; i < count; i++)
          dirs.Add(new Vector3D(verts[i], verts[Wrap(i + 1)]).NormalizedOrThrow());

        for (int i = 0; i < count; i++)
        {
          // The acos term is the interior angle at vertex i. A straight run gives π, and any
          // corner of 135° or sharper is refined. For example, a right-angle corner has a dot
          // product of 0, so acos(0) = 90° and it is refined.
          if (Math.Acos(-(dirs[Wrap(i - 1)] * dirs[i])) <= 0.75 * Math.PI)
          {
            double prev = lengths[Wrap(i - 1)];
            double cur = lengths[i];
            double next = lengths[Wrap(i + 1)];
            // When the previous sample lies past the wrap, the curve length is added before
            // averaging. With length 190, prev = 180 and cur = 0, before becomes (180 + 0 + 190) /
            // 2 = 185.
            double before = (prev + cur + (cur < prev ? curveLength : 0)) / 2;
            double after = (cur + next + (next < cur ? curveLength : 0)) / 2;
            // The new samples land at i and i+2, and the old vertex moves to i+1. The four
            // affected directions are recomputed. i-- makes the loop revisit index i, so a corner
            // keeps being refined until every angle exceeds 135°.
            lengths.Insert(i, before);
            lengths.Insert(i + 2, after);
            verts.Insert(i, PointAtLength(before));
            verts.Insert(i + 2, PointAtLength(after));
            dirs.Insert(i, null);
            dirs.Insert(i + 2, null);
            count += 2;
            for (int j = i - 1; j < i + 3; j++)
              dirs[Wrap(j)] = new Vector3D(verts[Wrap(j)], verts[Wrap(j + 1)]).NormalizedOrThrow();
            i--;
          }
        }
        // Normals are sampled at the final lengths, so there are exactly as many normals as
        // points.
        normals = lengths.Select(x => NormalAtLength(x)).ToList();
      }

      // From here, verts and normals come either from sampling or from saved parameters; their
      // counts must match for drags to index both.
      vp.Entities.Regen();
      if (controlBlock == null)
        InitControlBlock();
      var c = controlBlock;
      c.Entities.Clear();

      for (int i = 0; i < verts.Count; i++)
      {
        var p = new Point(verts[i], 16);
        c.Entities.Add(p);
      }
      // AlwaysRegen makes the reference regenerate on every Regen, so point moves inside the block
      // show up.
      controlBlockRef.RegenMode = regenType.AlwaysRegen;
      vp.Entities.Regen();
      // Copied into an array so DragControlPoint can replace single entries by index.
      prevControlPointNormals = normals.ToArray();
      controlCurve1.SetColor(Color.Cyan);
      controlCurve1.LineWeightMethod = colorMethodType.byEntity;
      controlCurve1.LineWeight = 2;
      SetEntity(() => controlCurve1);

      RecalculateControlCurveInternal(deep);
    }

    /// <summary>
    /// Rebuilds the cutting curve on the surface from the current control points.
    /// </summary>
    void RecalculateControlCurveInternal(bool deep)
    {

      // Requires the control block; it is rebuilt from whatever positions the points currently
      // hold.
      if (controlBlock == null)
        throw new InvalidOperationException();
      // Create points to interpolate curve

      Point3D[] temp = Points;

      // Closing the loop makes the spline end where it starts. Projecting each input point back
      // onto the spline gives its parameter, and a failed projection throws.
      Point3D[] c1vs = temp.Concat(temp.Take(1)).ToArray();
      Vector3D[] c1Ns = prevControlPointNormals.Concat(prevControlPointNormals.Take(1)).ToArray();

      int c1Len = c1vs.Length;

      var cprec = Curve.CubicSplineInterpolation(c1vs);

      double[] params1 = new double[c1Len];
      for (int i = 0; i < c1Len; i++)
      {
        if (cprec.Project(c1vs[i], out double t))
          params1[i] = t;
        else throw new InvalidOperationException();
      }

      //Setup a 'default', so that we can lookup the intersection from a translated triangle.
      Identity id = new Identity();
      // Original points go at even indices and snapped midpoints at odd ones, with the last entry
      // repeating the first. For example, 5 points give c1Len = 6 and 11 entries.
      Point3D[] c2vs = new Point3D[2 * c1Len - 1];
      for (int i = 0; i < c1Len - 1; i++)
      {
        c2vs[2 * i] = c1vs[i];

        //Find midpoint between two parameters
        double t1 = params1[i];
        double t2 = params1[i + 1];
        // The closing span's end parameter can wrap below its start, so the domain length is
        // added. With domain 0–1, t1 = 0.9 and t2 = 0 become 0.9 and 1, and the midpoint is 0.95.
        if (t2 < t1)
          t2 += cprec.Domain.Length;
        double m = (t1 + t2) / 2;

        //Find point & normal corresponding to midpoint
        Point3D pm = cprec.PointAt(m);
        // A segment reaching 20 times the averaged normal on each side of the spline midpoint is
        // intersected with the skirt, so every midpoint lies on the surface. A miss throws.
        Vector3D nm = (c1Ns[i] + c1Ns[i + 1]) / 2;

        //Find the closest precise intersection
        var snm = new Segment3D(pm + nm * 20, pm - nm * 20);
        var hits = mExtrapolatedEdge.FindClosestTriangle(id, snm);
        if (hits != null && hits.Count > 0)
        {
          c2vs[2 * i + 1] = hits[0].IntersectionPoint;
        }
        else
        {
          throw new InvalidOperationException();
        }
      }
      c2vs[2 * c1Len - 2] = c2vs[0];
      // The red spline is regenerated at 0.01 tolerance and tagged "controlCurve2", replacing the
      // previous one.
      controlCurve2 = Curve.CubicSplineInterpolation(c2vs);
      controlCurve2.SetColor(Color.Red);
      controlCurve2.Regen(0.01);
      controlCurve2.LineWeightMethod = colorMethodType.byEntity;
      controlCurve2.LineWeight = 2;
      SetEntity(() => controlCurve2);

      if (deep)
      {
        vp.Entities.Regen();
        vp.Refresh();
      }
      // Any change to controlCurve2 marks the last cut as stale.
      cuttingSolidIsInvalidated = true;
    }


    void RedoCutting(bool deep)
    {
      if (controlPoints == null)
      {
        return;
      }

      Stopwatch sw = new Stopwatch();
      sw.Start();

      // It is necessary to make sure that these are up to date
      if (wrappingInfo == null)
      {
        PrepareEdges();
      }
      TubeWrappingInfo wI = wrappingInfo;

      if (cuttingSolid == null || wrappedMeshIsInvalidated)
      {
        ProcessWrappedMesh();
      }

      var minY = cuttingSolid.BoxMin.Y;
      var maxY = cuttingSolid.BoxMax.Y;
      var r = wI.RScale;

      if (controlCurve2 == null)
      {
        RefitCurveInternal(null, null, deep);
      }

      //Map Points To Plane
      Point3D[] uwPoints = TubeUnwrapping.UnwrapVertices(controlCurve2.Vertices, wI).ToArray();
      foreach (Point3D p in uwPoints) p.Y = 0;

      Region reg = new Region(new Curve(1, uwPoints), Plane.ZX);
      // The prism starts r below the solid and is 2r taller than it. For example, minY = 0, maxY =
      // 10 and r = 1 place it at -1 with height 12.
      reg.Translate(0, minY - r, 0);
      var solid2 = reg.ExtrudeAsSolid(maxY - minY + 2 * r, 0.1);

      solid2.SetColor(Color.FromArgb(127, Color.Red));

      // Perform cutting

      int n = 5;
      bool cutSuccess = false;

      // A failed Boolean intersection is retried up to five times, with the prism nudged 0.001
      // along X each time. After the fifth failure an error message is shown.
      for (int i = 1; i <= n; i++)
      {
        var sols = Solid.Intersection(cuttingSolid, solid2, true);
        if (sols == null || sols.Length == 0)
        {
          if (i >= n) break;
          solid2.Translate(.001, 0, 0);
        }
        else
        {
          var cutResult = sols[0].ConvertToMesh();
          var resultVertices = cutResult.Vertices;
          var newTri = cutResult.Triangles;
          var triList = new List<IndexTriangle>();


          // A triangle is kept only if all three vertices lie above minY + 0.5r and its normal has
          // a non-negligible Y part. This drops the bottom and the walls parallel to Y; with minY
          // = 0 and r = 2 the cutoff is y = 1.
          var EPSILON = minY + 0.5 * r;
          foreach (var t in newTri)
          {
            if (resultVertices[t.V1].Y > EPSILON &&
              resultVertices[t.V2].Y > EPSILON &&
              resultVertices[t.V3].Y > EPSILON &&
              Utils.TryCalculateTriangleNormal(t, resultVertices, out Vector3D normal) &&
              Math.Abs(normal.Y) > 1e-6)
              triList.Add(new SmoothTriangle(t.V1, t.V2, t.V3));
          }

          cutResult.Vertices = resultVertices;
          cutResult.Triangles = triList.ToArray();
          Topology.Utility.RemoveUnused(cutResult);

          // The kept triangles are rewrapped into 3D. The mesh takes the workpiece's current
          // attributes, which the deep undo later overwrites with the saved ones, and is welded,
          // re-oriented and boundary-simplified before replacing the workpiece mesh.
          Mesh wrappedResult = new Mesh(TubeUnwrapping.Rewrap(cutResult.Vertices, wI).ToArray(), cutResult.Triangles.ccItems());
          wrappedResult.CopyAttributes(wp.Mesh);
          wrappedResult.Weld();
          wrappedResult.FixNormals();
          SimplifyEdge(wrappedResult);
          wp.Mesh = wrappedResult;


          if (deep)
          {
            mf.UpdateViewport();
          }
          cutSuccess = true;
          cuttingSolidIsInvalidated = false;
          break;

        }
      }

      if (!cutSuccess)
      {
        string mText = SharedResources.Message_TrimmingFailedUnexpectedly;
        string cText = Text;
        MessageBox.Show(mText, cText, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      sw.Stop();
    }

    /// <summary>
    /// Requires exactly one boundary loop, since Single throws otherwise. Passes repeat until one
    /// changes nothing. Deleted triangles become null and the adjacency sets are patched by hand;
    /// nulls are compacted at the end and orphaned vertices removed.
    /// </summary>
    public static void SimplifyEdge(Mesh mesh)
    {
      var tris = mesh.Triangles;
      var pts = mesh.Vertices;
      var t = pts.Length;
      var oneRingT = TopologyData.GetOneRingTriangles(tris, t);
      var oneRingP = TopologyData.GetOneRingVertices(tris, t);
      var bndIndex = TopologyData.GetEdgeLoops(tris, t).Single();

      int[] eIndexes = new int[3];

      const double threshold = 0.5;
      bool tryToKeepGoing = true;
      while (tryToKeepGoing)
      {
        tryToKeepGoing = false;
        for (int d = 0; d < bndIndex.Count; d++)
        {
          int BoundaryIndex(int offset) => Utils.mod(d + offset, bndIndex.Count);
          int v1 = bndIndex[d];
          var p1 = pts[v1];
          eIndexes[0] = v1;
          eIndexes[1] = bndIndex[Utils.mod(d + 1, bndIndex.Count)];
          eIndexes[2] = bndIndex[Utils.mod(d + 2, bndIndex.Count)];
          var adjVertices = oneRingP[v1];
          var adjTris = oneRingT[v1];
          // Merge candidates are any one-ring neighbours within 0.5 of v1, not only boundary
          // neighbours.
          var merge_regions = adjVertices.Select(x => new { i = x, p = pts[x] })
            .Where(x => x.p.DistanceTo(p1) < threshold).ToArray(); // Check if the distance is very small
          foreach (var x in merge_regions)
          {
            var v2 = x.i;
            tryToKeepGoing = true;
            adjVertices.Remove(v2);
            foreach (var v0 in oneRingT[v2].ToArray())
            {
              var tri = tris[v0];

              if (tri == null) continue;
              // A triangle containing both v1 and v2 collapses to an edge. It is removed from all
              // its vertices' sets, and v2 is unlinked from them.
              if (tri.ToArray().Contains(v1))
              {
                foreach (var s in tri.ToArray())
                {
                  oneRingT[s].Remove(v0);
                  oneRingP[s].Remove(v2);
                }
                tris[v0] = null;
              }
              else
              {
                // Any other triangle of v2 gets v2 replaced by v1. Its other vertices are relinked
                // to v1, and the triangle joins v1's set.
                tri.ReplaceVertexIndexFixed(v2, v1);
                foreach (var x2 in tri.ToArray())
                {
                  if (x2 != v1)
                  {
                    oneRingP[x2].Remove(v2);
                    oneRingP[x2].Add(v1);
                    adjVertices.Add(x2);
                  }
                }
                adjTris.Add(v0);
              }
            }

            oneRingT[v2] = null;
            oneRingP[v2] = null;
            for (int i = 0; i < bndIndex.Count; i++)
              if (bndIndex[i] == v2)
              {
                bndIndex.RemoveAt(i);
                // Removing an entry before d shifts d back so it still points at v1. For example,
                // d = 4 with v2 at index 2 gives d = 3.
                if (d > i) d -= 1;
                break;
              }
          }
          // Here we check if the part is already flat so that not too much of the part
          // is deleted.
          if (merge_regions.Length == 0)
          {
            foreach (var v2 in adjTris)
            {
              var tri = tris[v2];
              // if the tri is null by now then continue.
              if (tri == null) continue;
              var triIndexes = tri.ToArray();
              // Rotate the triangle indices so that v1 comes first, then count how many of
              // them follow the boundary loop from v1 onwards.
              var index = triIndexes.IndexOf(v1);

              // After rotation v1 is first. skipCount reaches 3 only when the triangle is exactly
              // v1 followed by the next two boundary vertices.
              var rotatedIndex = triIndexes.Skip(index).Concat(triIndexes.Take(index)).ToArray();

              int skipCount = 1;
              for (var i = 1; i < 3; i++)
              {
                if (rotatedIndex[i] != eIndexes[i]) break;
                skipCount++;
              }
              if (skipCount > 1)
              {
                var triPosition = rotatedIndex.Select(x => pts[x]).ToArray();
                // These are the three edge lengths. The flatness test uses the ratio of the two
                // shorter lengths to the longest: 3, 4, 6.5 gives 0.077 and is removed, while 3,
                // 4, 5 gives 0.4 and is kept.
                double[] triAngles = new[]
                {
                  new Vector3D(triPosition[0],triPosition[1]),
                  new Vector3D(triPosition[1],triPosition[2]),
                  new Vector3D(triPosition[2],triPosition[0]),
                }.Select(x => x.Length).ToArray();
                var v1Length = triAngles.IndexOfMax();
                var minIndex = triAngles.IndexOfMin();
                var other = 3 - v1Length - minIndex;
                var v1Angle = triAngles[v1Length];
                var minAngle = triAngles[minIndex];
                var otherAngle = triAngles[other];
                const double angleThreshold = 0.1;
                if (skipCount == 3 && (minAngle + otherAngle) / v1Angle - 1 <= angleThreshold)
                {
                  // The triangle is nearly flat: drop it together with the next boundary vertex.
                  int removeAt = BoundaryIndex(1);
                  int removed = bndIndex[removeAt];
                  // Removing the middle boundary vertex before d shifts d the same way as in the
                  // merge case.
                  bndIndex.RemoveAt(removeAt);
                  if (d > removeAt) d -= 1;
                  foreach (var s in tri.ToArray())
                  {
                    oneRingT[s].Remove(v2);
                    oneRingP[s].Remove(removed);
                  }
                  tris[v2] = null;
                  oneRingT[removed] = null;
                  oneRingP[removed] = null;
                  tryToKeepGoing = true;
                  // adjTris is v1's own set and has just been modified, so the enumeration must
                  // stop here.
                  break;
                }

              }
            }
          }
        }
      }

      mesh.Triangles = tris.Where(x => x != null).ToArray();
      // Compacts the triangles, then drops vertices no triangle uses any more.
      Topology.Utility.RemoveUnused(mesh);
    }
    #endregion

    #region Unrolling


    /// <summary>
    /// Only the first edge loop is extended, and all three results are null when it has one vertex
    /// or fewer. The returned mesh keeps every original vertex and triangle and appends the new
    /// rings.
    /// </summary>
    public static (Mesh Mesh, Point3D[] Points, Vector3D[] Normals) ExtrapolateEdge(Mesh m)
    {
      // 1. Compute the boundary edge and its vertex normals.
      // 2. Offset every edge vertex outwards, perpendicular to the edge and its normal.
      // 3. Smooth the offset curve.
      // 4. Add rings of vertices between the edge and the smoothed curve.
      // 5. Connect the rings with triangles.
      var tris = m.Triangles;
      var o_pts = m.Vertices;

      var edgeLoops = TopologyData.GetEdgeLoops(tris, o_pts.Length);
      var triAndVertNormal = TopologyData.GetTriangleAndVertexNormals(tris, o_pts);
      List<Vector3D> vertNormals = triAndVertNormal.Item2;
      if (edgeLoops[0].Count <= 1) return (null, null, null);

      const double l = 20; // Offset distance of the extrapolated edge
      var edgeAll = edgeLoops[0];
      var edgeC = edgeAll.Count;
      var edgeVs = edgeAll.Select(i => o_pts[i].cc()).ToArray();
      var edgeNs = edgeAll.Select(i => vertNormals[i].cc()).ToArray();

      // 1. Compute the edge directions and the total length of the edge.
      double totalLength = 0;
      // edgeDirs[i] points from the previous boundary vertex to vertex i. The perimeter is summed
      // as a side effect, so the selector must run exactly once per index.
      var edgeDirs = Utils.ArrayCyclicSelect(edgeC, i =>
      {
        var pp = new Vector3D(edgeVs[(int)(i - 1)], edgeVs[(int)i]);
        totalLength += pp.Length;
        return pp.NormalizedOrThrow();
      });

      // 2. Offset the edge outwards.
      var smoothVs = Utils.ArrayCyclicSelect(edgeC, i =>
      {
        // The sum of the incoming and outgoing directions approximates the tangent. Crossing it
        // with the vertex normal gives a direction perpendicular to both, along which the vertex
        // is offset by 20.
        var dir = (edgeDirs[(int)i] + edgeDirs[(int)(i + 1)]).Cross(edgeNs[(int)i]).NormalizedOrThrow();
        return edgeVs[(int)i] + dir * l;
      });

      // 3. Smooth the offset curve.
      for (int j = 0; j < 100; j++)
      {
        // Each of the 100 passes replaces every point with the midpoint of its two neighbours,
        // computed from the previous pass's array.
        smoothVs = Utils.ArrayCyclicSelect(edgeC, i => (smoothVs[(int)(i - 1)] + smoothVs[(int)(i + 1)]) / 2);
      }

      // 4. Add the rings of new vertices
      int l2 = (int)(l / (totalLength / edgeC));
      var pts = new Point3D[o_pts.Length + l2 * edgeC];
      Array.Copy(o_pts, pts, o_pts.Length);

      int idOffset = o_pts.Length;
      // Ring 0 reuses the original boundary indices; ring r ≥ 1 occupies the block starting at
      // idOffset + (r-1)·edgeC.
      int vId(int ring, int n) => ring == 0 ? edgeAll[n] : idOffset + (ring - 1) * edgeC + n;

      var radial = Utils.ArraySelect(edgeC, i => new Vector3D(edgeVs[i], smoothVs[i]));
      for (int i = 1; i <= l2; i++)
      {
        // Ring i sits at fraction i/l2 along each radial vector, so the last ring lies exactly on
        // the smoothed curve.
        var w = (double)i / l2;
        for (int j = 0; j < edgeC; j++)
          pts[vId(i, j)] = edgeVs[j] + w * radial[j];
      }


      // 5. Construct adjacent triangles to link up sets of points.
      List<IndexTriangle> tris2 = new List<IndexTriangle>();
      tris2.AddRange(tris);
      // The constructor is taken from the first existing triangle's type, so new triangles match
      // it; this needs at least one triangle.
      var makeTri = tris[0].GetType().GetConstructor<Func<int, int, int, IndexTriangle>>();
      for (int i = 0; i < l2; i++)
        for (ModInt e = new ModInt(0, edgeC); e < edgeC; e++)
        {
          var v123 = vId(i, (int)e);
          var v132 = vId(i, (int)(e - 1));
          var v232 = vId(i + 1, (int)(e - 1));
          var v231 = vId(i + 1, (int)e);

          // Each span between two rings becomes a quad split into two triangles that share the
          // diagonal v123–v232.
          var tri1 = makeTri(v123, v132, v232);
          var tri2 = makeTri(v232, v231, v123);
          tris2.Add(tri1);
          tris2.Add(tri2);
        }
      var result = new Mesh(pts.ToArray(), tris2.ToArray());

      //Now find the closest point in the middle, and then rotate the array there.
      Point3D closest = null;
      int closestIndex = 0;
      // The loop starts at the boundary vertex with Z below 40 and the smallest |X|, or at index 0
      // if none qualifies. Only the returned points and normals are rotated, not the mesh.
      foreach (var (i, ind) in edgeVs.WithIndex())
        if (i.Z < 40 && (closest == null || Math.Abs(i.X) < Math.Abs(closest.X)))
        {
          closest = i;
          closestIndex = ind;
        }

      // Offset the arrays
      edgeVs = edgeVs.Skip(closestIndex).Concat(edgeVs.Take(closestIndex)).ToArray();
      edgeNs = edgeNs.Skip(closestIndex).Concat(edgeNs.Take(closestIndex)).ToArray();


      return (result, edgeVs, edgeNs);
    }

    /// <summary>
    /// Extrudes the Mesh up/down
    /// </summary>
    /// <param name="mesh">The mesh whose edge is extruded</param>
    public static Mesh ExtrudeUp(Mesh mesh)
    {
      // Builds three rings beyond the boundary: one offset 2.5 along the same perpendicular that
      // ExtrapolateEdge uses, then two lifted by 2.5 and 5 along Y. Returns null when the first
      // loop has one vertex or fewer.
      var tris = mesh.Triangles;
      var pts = mesh.Vertices;
      mesh.UpdateBoundingBox();

      var edgeLoops = TopologyData.GetEdgeLoops(tris, pts.Length);
      var triAndVertNormal = TopologyData.GetTriangleAndVertexNormals(tris, pts);
      List<Vector3D> vertNormals = triAndVertNormal.Item2;
      if (edgeLoops[0].Count <= 1) return null;

      double sideLength = 7.5;
      var edgeAll = edgeLoops[0];
      var edgeC = edgeAll.Count;
      var edgeVs = edgeAll.Select(i => pts[i].cc()).ToArray();
      var edgeNs = edgeAll.Select(i => vertNormals[i].cc()).ToArray();

      var edgeDirs = Utils.ArrayCyclicSelect(edgeC, i => new Vector3D(edgeVs[(int)(i - 1)], edgeVs[(int)i]).NormalizedOrThrow());
      var inVecs = new Vector3D[edgeC];
      var upVec = Vector3D.AxisY;
      Utils.CyclicIndexLoop(edgeC, i => inVecs[(int)i] = (edgeDirs[(int)i] + edgeDirs[(int)(i + 1)]).Cross(edgeNs[(int)i]).NormalizedOrThrow());

      const int l = 4; // Number of vertex rings, including the edge itself
      const double inOffset = 2.5;
      int idOffset = pts.Length;
      int vId(int ring, int n) => ring == 0 ? edgeAll[n] : idOffset + (ring - 1) * edgeC + n;

      var vs2 = new Point3D[pts.Length + (l - 1) * edgeC];
      Array.Copy(pts, vs2, pts.Length);

      // Add the first ring, moved away from the edge
      for (int n = 0; n < edgeC; n++)
        vs2[vId(1, n)] = edgeVs[n] + inOffset * inVecs[n];
      // Add the vertices going up
      for (int i = 2; i < l; i++)
      {
        // For l = 4, w is 2.5 at i = 2 and 5 at i = 3.
        var w = (i - 1d) / (l - 1) * sideLength;
        for (int n = 0; n < edgeC; n++)
          vs2[vId(i, n)] = vs2[vId(1, n)] + w * upVec;
      }

      var tris2 = new List<IndexTriangle>();

      tris2.AddRange(tris);

      var makeTri = tris[0].GetType().GetConstructor<Func<int, int, int, IndexTriangle>>();

      for (int i = 0; i < l - 1; i++)
        for (ModInt e = new ModInt(0, edgeC); e < edgeC; e++)
        {
          var v123 = vId(i, (int)e);
          var v132 = vId(i, (int)(e - 1));
          var v232 = vId(i + 1, (int)(e - 1));
          var v231 = vId(i + 1, (int)e);

          var tri1 = makeTri(v123, v132, v232);
          var tri2 = makeTri(v232, v231, v123);
          tris2.Add(tri1);
          tris2.Add(tri2);
        }

      var m2 = new Mesh(vs2.ToArray(), tris2.ToArray());
      MainForm.ExtrudeToFlat(m2, new Vector3D(0, 50, 0));
      m2.Weld();
      // After extruding to flat and welding, vertices below Y 49 get 1 and the rest 0 in the array
      // handed to five rounds of SmoothVerticesCot.
      var ctrl = new double[m2.Vertices.Length];
      for (int i = 0; i < m2.Vertices.Length; i++)
        if (m2.Vertices[i].Y < 49)
          ctrl[i] = 1;
      var topo = new TopologyData(m2, null, false);
      m2.Vertices = topo.SmoothVerticesCot(m2.Vertices, 5, ctrl);
      return m2;
    }
    #endregion

    #region Finalize

    void TrimLineTool_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
      // A user close or an unspecified close is cancelled so the form stays alive for reuse; a
      // user close still cancels the edit. Other close reasons close normally.
      if(e.CloseReason == CloseReason.UserClosing || e.CloseReason == CloseReason.None)
      {
        e.Cancel = true;
      }
      if(e.CloseReason == CloseReason.UserClosing)
      {
        CancelEdit();
      }
    }

    /// <summary>
    /// Wired to the button labelled Ok.
    /// </summary>
    void okButton_Click(object sender, EventArgs e)
    {
      ConfirmEdit();
    }

    void cancelButton_Click(object sender, EventArgs e)
    {
      CancelEdit();
    }

    /// <summary>
    /// Lets the user recut on demand with a viewport refresh; this replaces wp.Mesh immediately.
    /// </summary>
    void btnCut_Click(object sender, EventArgs e)
    {
      RedoCutting(true);
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    #endregion
  }
}
