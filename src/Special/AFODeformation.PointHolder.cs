/*
 * Declares a private struct, nested in the AFO deformation form, that holds one 3D point.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QuaviRio.Modification;
using devDept.Geometry;
using devDept.Eyeshot.Translators;

namespace QuaviRio.Special
{
    /// <summary>
    ///     Represents functions for deforming an AFO.
    /// </summary>
    public partial class AFODeformation : Form, IModifierAgent
    {
        /// <summary>
        /// Auto layout lets the runtime order the fields, so this struct cannot be marshaled to
        /// unmanaged code.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct PointHolder
        {
            /// <summary>
            /// Assigning a holder copies the struct, so replacing this field on one copy leaves the
            /// other copies' field unchanged.
            /// </summary>
            public Point3D Point;
        }
    }
}
