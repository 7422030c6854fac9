/*
 * Lets the user brush lattice thickness in the viewport through the LatticeThickener base. The
 * constructor sets the effect and ball radius, takes a violet cc of the filler's lattice mesh, and
 * puts the ball, AlphaMesh and that mesh on a freshly created edit layer. On mouse moves while the
 * top verb is LatticeTYPE, the ball follows the picked point on AlphaMesh. With the left button
 * held, ChangeAroundPoint is also applied there, and the filler's vertices replace the displayed
 * mesh's vertices before a redraw.
 */
#region
using System;
using System.Collections.Generic;
using System.Drawing;
using QuaviRio.Utility;
using QuaviRio.Utility.Data;
using QuaviRio.Utility.Topology;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Vec3I = QuaviRio.Utility.Vec3I;
using System.Windows.Forms;
#endregion



namespace QuaviRio.Special
{
    public class LatticeEditor : LatticeThickener
    {
        MyViewportLayout _vp;
        MainForm _mf;

        public Joint Ball;
        private Point3D _position;

        public Mesh LatticeMesh;
        public double Effect;

        public Layer EditLayer;
        public string EditLayerName;
        public LatticeEditor(OctFiller filler, double effect, double size, MyViewportLayout vp, MainForm mf, double minThickness = 0.5 ) : base(filler, minThickness)
        {
            // This uses the same layer name as HeatmapEditor, so constructing either editor
            // removes a layer of that name left by the other.
            EditLayerName = "HeatmapEditLayer";

            _vp = vp;
            _mf = mf;

            SetEffect(effect);

            Ball = new Joint(Point3D.Origin, 0, 3);
            SetBall(size);
            Ball.ColorMethod = colorMethodType.byEntity;
            Ball.MaterialName = "PosBall";

            LatticeMesh = (filler.LatticeMesh).cc();
            LatticeMesh.SetColor(Color.Violet);

            if (_vp.Layers.IndexOf(EditLayerName) != -1) _vp.Layers.Remove(EditLayerName);
            EditLayer = new Layer(EditLayerName);
            _vp.Layers.Add(EditLayer);

            _vp.Entities.Add(Ball, EditLayerName);
            _vp.Entities.Add(AlphaMesh, EditLayerName);
            _vp.Entities.Add(LatticeMesh, EditLayerName);
            EditLayer.Visible = true;
        }
        public void SetBall(double size)
        {
            Ball.Radius = size;
        }
        public void SetEffect(double effect)
        {
            // The effect is taken as a percentage: 50 becomes 0.5.
            Effect = 0.01 * effect;
        }
        public void UpdateWidgets()
        {
            if (_position == null) return;
            Ball.Position = _position;
        }
        public void MovePosition(MouseEventArgs e, bool clicked = false)
        {
            if (_mf.PointOnEntity(AlphaMesh, e.Location, out var p, out _))
            {
                _position = p;

                UpdateWidgets();
                return;
            }
            if (_position != null)
            {
                UpdateWidgets();
            }
        }
        public void MouseMove(object sender, MouseEventArgs e)
        {
            // All mouse moves are ignored unless the lattice verb is on top.
            if (_mf.TopVerb != Verb.LatticeTYPE) return;

            switch (e.Button)
            {
                case MouseButtons.None:
                    MovePosition(e);
                    // Unlike HeatmapEditor, every hover move regenerates and refreshes.
                    _vp.Entities.Regen();
                    _vp.Refresh();
                    return;
                case MouseButtons.Left:
                    MovePosition(e);

                    // The ball radius doubles as the brush radius, so SetBall also changes how far
                    // each stroke reaches.
                    ChangeAroundPoint(_position, Effect, Ball.Radius);
                    // LatticeMesh shows the thickened result only once the filler's vertices,
                    // passed through ccArray, are assigned to it.
                    LatticeMesh.Vertices = Filler.LatticeMesh.Vertices.ccArray();
                    _vp.Entities.Regen();
                    _vp.Refresh();
                    break;
            }
        }
    }
}
