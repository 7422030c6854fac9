using devDept.Graphics;
using devDept.Geometry;
using devDept.Eyeshot.Entities;

using QuaviRio.Utility;

namespace QuaviRio.Special
{
    /// <summary>
    /// Little block that contains all of the information necessary for inverse profilefitting
    /// </summary>
    public abstract class Node
    {
        /// <summary>
        /// Joint that this node is bound to in the viewport.
        /// </summary>
        public Joint Joint;

        /// <summary>
        /// Position between the edge and the apex, with 0 at the edge and 1 at the apex, as the
        /// constructors set it.
        /// </summary>
        public double Along;

        public double Weight;
        /// <summary>
        /// Position in mm above nadir
        /// </summary>
        public double Height;

        /// <summary> Along, Height and Weight under the names the presets and the cage code use. </summary>
        public double U { get => Along; set => Along = value; }
        public double Y { get => Height; set => Height = value; }
        public double W { get => Weight; set => Weight = value; }
        /// <summary> Read through a Node reference (a profile selection) this is the height. </summary>
        public double Z => Height;

        /// <summary> Folds a wrapped position (X an angle in degrees) into [start, start + 360). </summary>
        public static Point3D Unwrap(Point3D p, double start)
        {
            return new Point3D(start + (((p.X - start) % 360) + 360) % 360, p.Y, p.Z);
        }

        /// <summary> A surface sample as a plain point of the flat weight mesh; its weight is kept apart. </summary>
        public static Point3D Wrap(Point3D p, double weight)
        {
            return new Point3D(p.X, p.Y, p.Z);
        }
    }



    public abstract class PointNode : Node
    {
        /// <summary>
        /// Position in mm left
        /// </summary>
        public double X;
        /// <summary>
        /// Position in mm back
        /// </summary>
        public double Z;

        /// <summary>
        /// Reading the position combines X, Height and Z; writing it sets only X and Z, so the
        /// height is left alone.
        /// </summary>
        public Point3D Position {get{ return new Point3D(X,Height,Z); } set{ X = value.X; Z = value.Z; } }
    }



    public class EdgeNode : PointNode
    {
        public ProfileNode[] Children;

        /// <summary> Position of the joint as shown (wrapped in wrapped mode). </summary>
        public Point3D position => Joint.Position;

        /// <summary> Shows or hides the joints of this edge node and its profile children. </summary>
        public bool EntitiesAreVisible
        {
            set
            {
                if (Joint != null) Joint.Visible = value;
                foreach (var c in Children)
                    if (c.Joint != null) c.Joint.Visible = value;
            }
        }

        public EdgeNode(Point3D position)
        {
            Position = position;
            Along = 0;
            Weight = 1;
            Height = 0;

            // Every edge node starts with two profile children at 0.4 and 0.6 of the way toward
            // the apex, the second raised to 10 mm.
            Children = new ProfileNode[2];

            Children[0] = new ProfileNode(this, 0.4, 0);
            Children[1] = new ProfileNode(this, 0.6, 10);
        }
    }
    /// <summary>
    /// Child root node about which everything else is fit
    /// </summary>
    public class ApexNode : PointNode
    {
        public ApexNode(Point3D position)
        {
            // The apex sits at the far end of every profile, starting 10 mm above nadir.
            Along = 1;
            Weight = 1;
            Height = 10;
            Position = position;
        }
    }
    /// <summary>
    /// Points in between a parent node on the edge and the apex node
    /// </summary>
    public class ProfileNode : Node
    {
        public EdgeNode Parent;
        /// <summary>
        /// The u argument becomes Along and the y argument becomes Height.
        /// </summary>
        public ProfileNode(EdgeNode parent, double u, double y)
        {
            Parent = parent;
            Along = u;
            Weight = 1;
            Height = y;
        }
    }
}
