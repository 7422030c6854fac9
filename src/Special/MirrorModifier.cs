/*
 * Reflects a workpiece's mesh across the ZY plane as an aggregate modifier that cannot be edited.
 * Apply finishes its work synchronously and returns an already completed task. Every edit entry
 * point throws NotSupportedException.
 */
using System;
using System.Threading.Tasks;
using devDept.Eyeshot;
using devDept.Geometry;
using QuaviRio.Modification;

namespace QuaviRio.Special
{
    /// <summary>
    /// This is a sample aggregate modifier for mirroring
    /// </summary>
    [ModifierAgent("Mirror")]
    public class MirrorModifier : IModifierAgent
    {
        /// <summary>
        /// NotEditable matches the edit methods below, each of which throws.
        /// </summary>
        public ModifierFlags Flags { get { return ModifierFlags.NotEditable | ModifierFlags.Terminating; } }

        public Task Apply(MainForm mf, IModifierCallback modifier, WorkPiece piece, String serializedParams)
        {
            // Reflects across the plane spanned by the Y and Z axes, changing the mesh in place.
            // serializedParams is ignored.
            piece.Mesh.TransformBy(new Mirror(Plane.ZY));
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
