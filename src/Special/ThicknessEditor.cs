/*
 * Provides an interactive brush that builds up extra thickness on a mesh. ActivateEditor hooks the
 * viewport mouse events and adds two layers: the hidden Canvas with the Ball, and a preview mesh
 * made by pushing each Canvas vertex back along its normal. Moving the mouse places Ball at the
 * closest hit on Canvas. Dragging with the left button adds Effect to ThicknessFactor and pushes
 * the matching preview vertex further. Canvas, Thickness, ThicknessFactor and Normals must be set
 * before activation, with arrays indexed like Canvas vertices.
 */
using System;
using System.Windows.Forms;
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using QuaviRio.Utility;

namespace QuaviRio.Special
{
    public class ThicknessEditor
    {
        public Joint Ball;
        public double Effect;
        public Mesh Canvas;

        public double Thickness;
        public double[] ThicknessFactor;
        public Vector3D[] Normals;

        public bool IsActive = false;

        public Layer EditLayer;
        public string EditLayerName = "Thickness_Editor";
        public Layer DummyLayer;
        public string DummyLayerName = "Inversed_mesh";
        private Mesh InversedCanvas;
        /// <summary>
        /// Holds the last point hit on Canvas and stays null until the first hit.
        /// </summary>
        private Point3D hitPoint;
        private MyViewportLayout vp;
        private MainForm mf;
        private bool MouseIsUp = true;

        public ThicknessEditor(double effect, double size, MyViewportLayout vp, MainForm mf)
        {
            this.vp = vp;
            this.mf = mf;
            Ball = new Joint(Point3D.Origin, 0, 3);
            SetBallRadius(size);
            SetEffect(effect);
            Ball.ColorMethod = colorMethodType.byLayer;
            Ball.MaterialName = "Orange";
            Ball.Selectable = false;
        }
        public void UpdateWidgets()
        {
            if (hitPoint == null)
            {
                return;
            }
            Ball.Position = hitPoint;
        }
        public void MovePosition(MouseEventArgs e, bool clicked = false)
        {
            int triangleIndex;
            Mesh tempMesh = Canvas;
            // The out variable shadows the field and is copied only on a positive result. After a
            // miss, Ball stays at the last hit point.
            if (vp.FindClosestTriangle(tempMesh, e.Location, out Point3D hitPoint, out triangleIndex) > 0)
            {
                this.hitPoint = hitPoint;
                UpdateWidgets();
            }
            else
            {
                if (this.hitPoint != null)
                {
                    UpdateWidgets();
                }
            }
        }
        public void MouseMove(object sender, MouseEventArgs e)
        {
            // Each handler ignores input unless the main form's top verb is Special.
            if (mf.TopVerb != Verb.Special) { return; }
            if (e.Button == MouseButtons.None)
            {
                MovePosition(e);
                // While hovering, entities are regenerated only if the left button is not held.
                // Dragging always regenerates, because PaintBall changes the preview vertices.
                UpdateDummy(MouseIsUp);
            }
            else if (e.Button == MouseButtons.Left)
            {
                MovePosition(e);
                // This uses the field, so after a miss the brush keeps painting at the last hit
                // point.
                PaintBall(hitPoint);
                UpdateDummy(true);
            }
        }
        public void MouseDown(object sender, MouseEventArgs e)
        {
            if (mf.TopVerb != Verb.Special) { return; }
            if (e.Button == MouseButtons.Left)
            {
                MouseIsUp = false;
            }
        }
        public void MouseUp(object sender, MouseEventArgs e)
        {
            if (mf.TopVerb != Verb.Special) { return; }
            if (e.Button == MouseButtons.Left)
            {
                MouseIsUp = true;
            }
        }
        public void SetupMouseEvents()
        {
            vp.MouseMove += MouseMove;
            vp.MouseDown += MouseDown;
            vp.MouseUp += MouseUp;
        }
        public void ClearMouseEvents()
        {
            vp.MouseMove -= MouseMove;
            vp.MouseDown -= MouseDown;
            vp.MouseUp -= MouseUp;
        }
        public void SetBallRadius(double size)
        {
            if (Ball != null)
            {
                Ball.Radius = size;
            }
        }
        public void SetEffect(double effect)
        {
            // Effect is treated as a percentage: an input of 5 gives 0.05 per painted mouse-move
            // event.
            double eff = 1.0 * effect;
            this.Effect = 0.01 * eff;
        }

        public void ActivateEditor()
        {
            SetupMouseEvents();

            // Any layer with the same name is removed first, so repeated activation does not add a
            // duplicate.
            if (vp.Layers.IndexOf(DummyLayerName) != -1)
            {
                vp.Layers.Remove(DummyLayerName);
            }
            DummyLayer = new Layer(DummyLayerName, System.Drawing.Color.Violet);
            vp.Layers.Add(DummyLayer);
            // The preview is built from the current ThicknessFactor, so thickness painted in
            // earlier sessions is kept.
            InversedCanvas = GetInversedCanvas();
            InversedCanvas.SetColor(System.Drawing.Color.FromArgb(200, System.Drawing.Color.IndianRed));
            vp.Entities.Add(InversedCanvas, DummyLayerName);
            if (vp.Layers.IndexOf(EditLayerName) != -1)
            {
                vp.Layers.Remove(EditLayerName);
            }
            EditLayer = new Layer(EditLayerName);
            vp.Layers.Add(EditLayer);

            Canvas.UpdateNormals();
            Canvas.Visible = false;
            vp.Entities.Add(Canvas, EditLayerName);
            vp.Entities.Add(Ball, EditLayerName);
            EditLayer.Visible = true;

            IsActive = true;
        }
        public void DeactivateEditor()
        {
            ClearMouseEvents();
            // Canvas must be reassigned before ActivateEditor is called again, since
            // GetInversedCanvas reads it.
            Canvas = null;
            if (vp.Layers.IndexOf(DummyLayerName) != -1)
            {
                vp.Layers.Remove(DummyLayerName);
            }
            if (vp.Layers.IndexOf(EditLayerName) != -1)
            {
                vp.Layers.Remove(EditLayerName);
            }
            IsActive = false;
        }

        private Mesh GetInversedCanvas()
        {
            Mesh inversedCanvas = Canvas.cc<Mesh>();
            for (int i = 0; i < inversedCanvas.Vertices.Length; i++)
            {
                // For example, Thickness 2, factor 0.5, normal (0,0,1) and vertex (0,0,10) give
                // (0,0,7.5).
                inversedCanvas.Vertices[i] = inversedCanvas.Vertices[i] - (Thickness * Normals[i] + ThicknessFactor[i] * Normals[i]);
            }
            inversedCanvas.SmoothingAngle = Math.PI;
            return inversedCanvas;
        }
        private void PaintBall(Point3D point)
        {
            if (point == null)
            {
                return;
            }
            double strength = Effect;
            double size = Ball.Radius;
            // The indices of both arrays must match, because distance is tested on Canvas while
            // the preview vertices are moved.
            Point3D[] inversedVertices = InversedCanvas.Vertices;
            Point3D[] canvasVertices = Canvas.Vertices;
            for (int i = 0; i < inversedVertices.Length; i++)
            {
                // The ref local writes straight into the array, which is then assigned back to
                // Vertices.
                ref Point3D currentPoint = ref inversedVertices[i];
                // Distance is measured from the Canvas vertices the brush hits, while the offset
                // preview vertices are the ones moved.
                if (Point3D.Distance(canvasVertices[i], point) < size)
                {
                    // For example, with Effect 0.05, four events within the radius add 0.2 to the
                    // factor and move the vertex 0.2 further back. This keeps the preview equal to
                    // what GetInversedCanvas would rebuild.
                    ThicknessFactor[i] += strength;
                    currentPoint = currentPoint - strength * Normals[i];
                }
            }
            InversedCanvas.Vertices = inversedVertices;
        }

        public void UpdateDummy(bool regen)
        {
            // The assert requires the caller to already be on the UI thread, so the delegate runs
            // without marshalling.
            Utils.Assert(!vp.InvokeRequired);
            vp.InvokeAsRequired(() =>
            {
                if (regen)
                {
                    vp.Entities.Regen();
                }
                vp.Refresh();
            });
        }

    }
}
