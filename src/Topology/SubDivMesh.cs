using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace QuaviRio.Topology
{
    /// <summary>
    /// A smooth surface from a grid of control points, closed around its first index (a ring) and
    /// open along its second: each division refines the grid with the cubic B-spline (Catmull-Clark)
    /// masks, keeping the two open end rows in place.
    /// </summary>
    public class SubDivMesh
    {
        Point3D[,] grid;
        readonly bool smoothNormals;

        public SubDivMesh(Point3D[,] controlPoints, int divisions, bool smoothNormals = false)
        {
            this.smoothNormals = smoothNormals;
            grid = controlPoints;
            for (int d = 0; d < divisions; d++)
                grid = Refine(Refine(grid, true, 0), false, 1);
        }

        static Point3D Mix(Point3D a, Point3D b, Point3D c, double wa, double wb, double wc)
        {
            return new Point3D(wa * a.X + wb * b.X + wc * c.X, wa * a.Y + wb * b.Y + wc * c.Y, wa * a.Z + wb * b.Z + wc * c.Z);
        }

        /// <summary>
        /// Doubles the rows along one index: a row keeps (1, 6, 1) / 8 of itself and its
        /// neighbours, and a new row halfway between two rows is put in.
        /// </summary>
        static Point3D[,] Refine(Point3D[,] g, bool closed, int dim)
        {
            int n = g.GetLength(dim), m = g.GetLength(1 - dim);
            int count = closed ? 2 * n : 2 * n - 1;
            var r = dim == 0 ? new Point3D[count, m] : new Point3D[m, count];
            Point3D At(int i, int j) => dim == 0 ? g[(i + n) % n, j] : g[j, (i + n) % n];
            for (int j = 0; j < m; j++)
                for (int k = 0; k < count; k++)
                {
                    int i = k / 2;
                    Point3D p;
                    if (k % 2 == 1)
                        p = Mix(At(i, j), At(i + 1, j), At(i, j), 0.5, 0.5, 0);
                    else if (!closed && (i == 0 || i == n - 1))
                        p = Mix(At(i, j), At(i, j), At(i, j), 1, 0, 0);
                    else
                        p = Mix(At(i - 1, j), At(i, j), At(i + 1, j), 0.125, 0.75, 0.125);
                    if (dim == 0) r[k, j] = p; else r[j, k] = p;
                }
            return r;
        }

        public Mesh GetMesh()
        {
            int n = grid.GetLength(0), m = grid.GetLength(1);
            var vertices = new Point3D[n * m];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < m; j++)
                    vertices[i * m + j] = grid[i, j];
            var triangles = new List<IndexTriangle>();
            for (int i = 0; i < n; i++)
                for (int j = 0; j + 1 < m; j++)
                {
                    int a = i * m + j, b = (i + 1) % n * m + j;
                    triangles.Add(smoothNormals ? new SmoothTriangle(a, b, b + 1) : new IndexTriangle(a, b, b + 1));
                    triangles.Add(smoothNormals ? new SmoothTriangle(a, b + 1, a + 1) : new IndexTriangle(a, b + 1, a + 1));
                }
            var mesh = new Mesh(vertices, triangles.ToArray());
            mesh.UpdateNormals();
            return mesh;
        }
    }
}
