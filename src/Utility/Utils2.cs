/*
 * Copies public field values from one object onto another of the same runtime type, using
 * reflection.
 */
using System;
using System.Reflection;
using devDept.Eyeshot.Entities;
using System.Windows.Forms;
using devDept.Geometry;
using QuaviRio.Utility.HalfEdgeMeshes;

namespace QuaviRio.Utility
{
    public static class Utils2
    {

        public static void CopyFields(object source, object target)
        {
            Type type = source.GetType();
            if (target.GetType() != type) throw new InvalidOperationException("source and target must be the same type");
            // GetFields() returns only public fields, so private state and properties stay
            // untouched, and reference-typed values end up shared.
            foreach (FieldInfo fi in type.GetFields())
            {
                fi.SetValue(target, fi.GetValue(source));
            }
        }
    }

}
