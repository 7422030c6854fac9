/*
 * Drives an interactive brush over a lattice region's heat canvas in a viewport. The constructor
 * builds the brush ball and two delegates. ActivateEditor fills a dummy layer with per-cell meshes
 * and an edit layer with the intersected frustum, the canvas mesh and the ball. DeactivateEditor
 * drops those references and layers. Once SetupMouseEvents hooks the viewport, hovering moves the
 * ball to the picked point on AlphaMesh, and a left-button drag also calls the region's
 * ChangeAroundPoint there. A redraw that throws ArgumentOutOfRangeException sets a failed flag,
 * and the next mouse move tries a plain refresh to clear it.
 */
#region
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Dynamic;
using System.Windows.Forms;
using QuaviRio.Entities;
using QuaviRio.NewLattice;
using QuaviRio.Utility;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Vec3I = QuaviRio.Utility.Vec3I;
#endregion



namespace QuaviRio.Special
{
    public class HeatmapEditor
    {

        private LatticeRegion2 _lr;
        private MyViewportLayout _vp;

        public Joint Ball;
        private Point3D _position;

        /// <summary>
        /// Used as the regen flag for hover moves. MouseDown clears it and MouseUp sets it again,
        /// so hovering regenerates entities only while the left button is up.
        /// </summary>
        private bool _changeToAlpha;
        /// <summary>
        /// Set when a redraw throws ArgumentOutOfRangeException. While it is set, UpdateLattice
        /// skips drawing and MouseMove only calls Regen.
        /// </summary>
        private bool _failed;

        public Mesh IntersectedFrustum;
        public Mesh AlphaMesh;
        public Lattice Lattice;

        public Func<bool> ActivateEditor;

        public Func<bool> DeactivateEditor;
        public bool IsActive;

        public Layer EditLayer;
        public string EditLayerName;

        public Layer DummyLayer;
        public string DummyLayerName;

        public HeatmapEditor(LatticeRegion2 lr, MyViewportLayout vp, MainForm mf)
        {
            _changeToAlpha = true;
            EditLayerName = "HeatmapEditLayer";
            DummyLayerName = "HeatmapDummyLayer";

            _lr = lr;
            _vp = vp;
            // The ball is created on the region and shared through Ball, with its radius taken
            // from the region's brush size.
            _lr.Ball = new Joint(Point3D.Origin, 0, 3);
            _lr.SetBallRadius(_lr.BrushSize);
            _lr.Ball.ColorMethod = colorMethodType.byEntity;
            _lr.Ball.MaterialName = "PosBall";
            _lr.Ball.Selectable = false;
            Ball = _lr.Ball;

            ActivateEditor = () =>
            {
                // AlphaMesh and Lattice must be assigned before RenderCellWithHeat, because that
                // method reads Lattice.CellCounts.
                var ar = _lr.Canvas.cc<Mesh>();
                AlphaMesh = ar;
                AlphaMesh.UpdateNormals();
                // Hidden, but it is still added to the edit layer below as the surface that
                // MovePosition picks against.
                AlphaMesh.Visible = false;
                var iframe = _lr.IntersectedFrustum.cc<Mesh>();
                IntersectedFrustum = iframe;
                // Alpha 125 of 255 gives a roughly half-transparent violet.
                IntersectedFrustum.SetColor(Color.FromArgb(125, Color.Violet));
                Lattice = _lr.Lattice;

                var meshes = _lr.GenerateDummyLattice();

                // Any layer left from an earlier activation is removed first, so each activation
                // adds a freshly created layer.
                if (_vp.Layers.IndexOf(DummyLayerName) != -1) _vp.Layers.Remove(DummyLayerName);
                DummyLayer = new Layer(DummyLayerName, Color.Violet);
                _vp.Layers.Add(DummyLayer);

                RenderCellWithHeat(meshes);

                if (_vp.Layers.IndexOf(EditLayerName) != -1) _vp.Layers.Remove(EditLayerName);
                EditLayer = new Layer(EditLayerName);
                _vp.Layers.Add(EditLayer);

                _vp.Entities.Add(IntersectedFrustum, EditLayerName);
                _vp.Entities.Add(AlphaMesh, EditLayerName);
                _vp.Entities.Add(Ball, EditLayerName);
                EditLayer.Visible = true;

                IsActive = true;

                return true;
            };

            DeactivateEditor = () =>
            {
                // Only references and layers are dropped here; the mouse handlers stay attached
                // until ClearMouseEvents runs.
                AlphaMesh = null;
                IntersectedFrustum = null;
                Lattice = null;

                if (_vp.Layers.IndexOf(DummyLayerName) != -1) _vp.Layers.Remove(DummyLayerName);
                if (_vp.Layers.IndexOf(EditLayerName) != -1) _vp.Layers.Remove(EditLayerName);

                IsActive = false;

                return true;
            };
        }
        public void UpdateWidgets()
        {
            // Until the cursor first hits AlphaMesh, no position exists and the ball stays where
            // it is.
            if (_position == null) return;
            Ball.Position = _position;
        }
        public void MovePosition(MouseEventArgs e, bool clicked = false)
        {
            // A positive return counts as a hit; on a miss the ball is re-placed at the last hit
            // point.
            if (_vp.FindClosestTriangle(AlphaMesh, e.Location, out var p, out _) > 0)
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
            if(_failed)
            {
                Regen();
                return;
            }

            switch (e.Button)
            {
                case MouseButtons.None:
                    MovePosition(e);

                    UpdateLattice(_changeToAlpha);

                    return;
                case MouseButtons.Left:
                    MovePosition(e);

                    // The change is applied at the last picked point, so dragging off the mesh
                    // keeps painting at the last hit.
                    _lr.ChangeAroundPoint(_position);

                    UpdateLattice(true);

                    break;
            }
        }

        public void MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _changeToAlpha = false;
            }
        }
        public void MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _changeToAlpha = true;
            }
        }
        public void SetupMouseEvents()
        {
            _vp.MouseMove += MouseMove;
            _vp.MouseDown += MouseDown;
            _vp.MouseUp += MouseUp;
        }
        public void ClearMouseEvents()
        {
            _vp.MouseMove -= MouseMove;
            _vp.MouseDown -= MouseDown;
            _vp.MouseUp -= MouseUp;
        }

        private void RenderCellWithHeat(Mesh[,] meshes)
        {
            _vp.InvokeAsRequired(() =>
            {
                var counts = Lattice.CellCounts;
                // Example: with CellCounts X=5 and Y=4, the loops add 3 rows of 4 meshes (12 in
                // all), indexed as meshes[column, row].
                counts.X -= 1;
                counts.Y -= 1;
                counts.Z = 1;

                for (var i = 0; i < counts.Y; i++)
                    for (var j = 0; j < counts.X; j++) _vp.Entities.Add(meshes[j, i], DummyLayerName);
            });
        }
        public void UpdateLattice(bool regen)
        {
            // Callers must already be on the viewport's UI thread.
            Utils.Assert(!_vp.InvokeRequired, 199, "Use Utils.InvokeAsRequired()");

            try
            {
                _vp.InvokeAsRequired(() =>
                {
                    if (_failed)
                        return;

                    if (regen) _vp.Entities.Regen();
                    _vp.Refresh();
                });
            }
            catch (ArgumentOutOfRangeException)
            {
                // Clearing the flag means hover moves stop requesting a regen until MouseUp sets
                // it again.
                _changeToAlpha = false;
                _failed = true;
            }
        }

        private void Regen()
        {
            try
            {
                // Only a refresh is tried here, without Entities.Regen; _failed is cleared only if
                // the refresh does not throw.
                _vp.InvokeAsRequired(_vp.Refresh);
                _failed = false;
            }
            catch (ArgumentOutOfRangeException e)
            {
                Console.WriteLine("HeatMapEditor: Refresh Failed");
                Console.WriteLine(e.Message);
            }
        }
    }
}
