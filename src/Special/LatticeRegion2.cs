using System;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using QuaviRio.Utility;

namespace QuaviRio.NewLattice
{
    /// <summary>
    /// A flat grid of lattice cells over a region: CellCounts grid points per axis (X along X, Y
    /// along Z, Z one layer), cells CellSize wide from Origin, each with a density from 0 to 1.
    /// </summary>
    public class Lattice
    {
        public Vec3I CellCounts;
        public Point3D Origin;
        public double CellSize;
        public double[,] Density;

        public Point3D CellCenter(int x, int y) => new Point3D(Origin.X + (x + 0.5) * CellSize, Origin.Y, Origin.Z + (y + 0.5) * CellSize);
    }

    /// <summary>
    /// The region of a piece that a lattice fills, edited with a density brush: Canvas is the
    /// surface the brush ball moves on, IntersectedFrustum the volume the lattice fills.
    /// </summary>
    public class LatticeRegion2
    {
        public const double DensityStep = 0.1;

        public Mesh Canvas;
        public Mesh IntersectedFrustum;
        public Lattice Lattice;
        public Joint Ball;
        public double BrushSize;

        public void SetBallRadius(double radius)
        {
            BrushSize = radius;
            if (Ball != null)
                Ball.Radius = radius;
        }

        /// <summary>
        /// Raises the density of the cells whose centres lie within the brush of the point, most at
        /// the point and nothing at the brush's rim.
        /// </summary>
        public void ChangeAroundPoint(Point3D point)
        {
            if (point == null)
                return;
            var d = Lattice.Density;
            for (int x = 0; x < d.GetLength(0); x++)
                for (int y = 0; y < d.GetLength(1); y++)
                {
                    var c = Lattice.CellCenter(x, y);
                    double dist = Math.Sqrt((c.X - point.X) * (c.X - point.X) + (c.Z - point.Z) * (c.Z - point.Z));
                    if (dist < BrushSize)
                        d[x, y] = Math.Min(1, d[x, y] + DensityStep * (1 - dist / BrushSize));
                }
        }

        /// <summary>
        /// One flat square per cell, coloured from blue (density 0) to red (density 1).
        /// </summary>
        public Mesh[,] GenerateDummyLattice()
        {
            var d = Lattice.Density;
            var meshes = new Mesh[d.GetLength(0), d.GetLength(1)];
            double h = Lattice.CellSize / 2;
            for (int x = 0; x < d.GetLength(0); x++)
                for (int y = 0; y < d.GetLength(1); y++)
                {
                    var c = Lattice.CellCenter(x, y);
                    var quad = new Mesh(new[] { new Point3D(c.X - h, c.Y, c.Z - h), new Point3D(c.X + h, c.Y, c.Z - h), new Point3D(c.X + h, c.Y, c.Z + h), new Point3D(c.X - h, c.Y, c.Z + h) },
                        new[] { new IndexTriangle(0, 2, 1), new IndexTriangle(0, 3, 2) });
                    int heat = (int)Math.Round(255 * d[x, y]);
                    quad.ColorMethod = colorMethodType.byEntity;
                    quad.Color = Color.FromArgb(heat, 0, 255 - heat);
                    meshes[x, y] = quad;
                }
            return meshes;
        }
    }
}
