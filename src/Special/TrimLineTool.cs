using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace QuaviRio.Special
{
  partial class TrimLineTool
  {
    /// <summary>
    /// Persisted edit state, written by GetSerializedParameters and read back by DeserializeParams
    /// as JSON; ControlPointNormals must hold one entry per control point.
    /// </summary>
    public class TrimLineToolParams
    {
      public Point3D[] ControlPoints;
      public Vector3D[] ControlPointNormals;
    }

    /// <summary>
    /// Names of the viewport blocks the tool adds.
    /// </summary>
    static class Tags
    {
      public const string CurveBlock = nameof(CurveBlock);
    }
  }
}
