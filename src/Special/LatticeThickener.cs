using System;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using QuaviRio.Topology;

namespace QuaviRio.Special
{
    /// <summary>
    /// The lattice that fills a piece, as one mesh of struts.
    /// </summary>
    public class OctFiller
    {
        public Mesh LatticeMesh;
    }

    /// <summary>
    /// Thickens the struts of a filler's lattice locally: each vertex keeps its own thickness, never
    /// below MinThickness, and sits that far (less MinThickness) out along its normal from where it
    /// started. AlphaMesh is the untouched lattice, the surface the brush moves on.
    /// </summary>
    public class LatticeThickener
    {
        public readonly OctFiller Filler;
        public readonly double MinThickness;
        public readonly Mesh AlphaMesh;
        public readonly double[] Thickness;
        readonly Point3D[] baseVertices;
        readonly Vector3D[] normals;

        public LatticeThickener(OctFiller filler, double minThickness)
        {
            Filler = filler;
            MinThickness = minThickness;
            AlphaMesh = (Mesh)filler.LatticeMesh.Clone();
            baseVertices = AlphaMesh.Vertices;
            normals = TopologyData.GetTriangleAndVertexNormals(AlphaMesh.Triangles, baseVertices).ver.ToArray();
            Thickness = new double[baseVertices.Length];
            for (int i = 0; i < Thickness.Length; i++)
                Thickness[i] = minThickness;
        }

        /// <summary>
        /// Adds effect to the thickness of every vertex within radius of the point, fading to
        /// nothing at the radius (a negative effect thins).
        /// </summary>
        public void ChangeAroundPoint(Point3D point, double effect, double radius)
        {
            if (point == null)
                return;
            var verts = Filler.LatticeMesh.Vertices;
            for (int i = 0; i < baseVertices.Length; i++)
            {
                double d = baseVertices[i].DistanceTo(point);
                if (d >= radius)
                    continue;
                Thickness[i] = Math.Max(MinThickness, Thickness[i] + effect * (1 - d / radius));
                verts[i] = baseVertices[i] + normals[i] * (Thickness[i] - MinThickness);
            }
            Filler.LatticeMesh.Vertices = verts;
        }
    }
}
