using System.Linq;
using QuaviRio.Entities;
using QuaviRio.Utility.HalfEdgeMeshes;

namespace QuaviRio.Utility
{
    public static partial class Utils
    {
        /// <summary>The closed line of a trim curve on the half-edge mesh it is to cut.</summary>
        public static PLine BuildPLine(CurveThing thing, HalfEdgeMesh mesh) => new PLine(mesh, thing.GetPolyline().Where(p => p != null).ToArray());
    }
}
