using System;
using System.Linq;
using System.Threading.Tasks;
using devDept.Geometry;
using QuaviRio.Modification;

namespace QuaviRio.Special
{
    /// <summary>
    /// Turns the insole surface into a solid: its open edge is extruded down to a flat base
    /// MinThickness below the lowest point of the surface. Like the mirror it has no settings, ends
    /// the stack and is toggled by adding it again.
    /// </summary>
    [ModifierAgent(nameof(Solidify))]
    public class Solidify : IModifierAgent
    {
        public const double MinThickness = 3;

        public ModifierFlags Flags { get { return ModifierFlags.NotEditable | ModifierFlags.Terminating; } }

        public Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, String serializedParams)
        {
            var m = piece.Mesh;
            var baseY = m.Vertices.Min(p => p.Y) - MinThickness;
            var top = m.Vertices.Max(p => p.Y);
            // The edge goes past the base plane, then everything below the plane is pressed onto it.
            m.ExtrudePlanar(new Vector3D(0, baseY - top - MinThickness, 0));
            var verts = m.Vertices;
            foreach (var v in verts)
                if (v.Y < baseY)
                    v.Y = baseY;
            m.Vertices = verts;
            m.UpdateNormals();
            return Task.FromResult(true);
        }

        public void BeginEdit(MainForm mf, IModifierCallback modifier, WorkPiece piece, String serializedParams)
        {
            throw new NotSupportedException();
        }

        public void CancelEdit()
        {
            throw new NotSupportedException();
        }

        public void ConfirmEdit()
        {
            throw new NotSupportedException();
        }
    }
}
