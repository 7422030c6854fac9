/*
 * Draws a linear dimension as a billboard on top of other geometry, with its text pushed off the
 * dimension line by an amount that depends on the camera. Regen measures the text into fields
 * before the base regeneration. Draw uses the view direction and text size to compute
 * textAnchorApprox, then draws with depth testing off. DrawChars uses the offset that Draw last
 * stored, shifting the model-view matrix by it while characters are drawn and shifting it back
 * afterwards.
 */
using System;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Math = System.Math;
using Point3D = devDept.Geometry.Point3D;
using Vector3D = devDept.Geometry.Vector3D;
using System.Runtime.CompilerServices;
using QuaviRio.Utility;

namespace QuaviRio
{
    public class MyDim : LinearDim
    {
        Vector3D textAnchorApprox;
        double txt_nonRotatedWidth;
        double txt_nonRotatedHeight;
        Point3D txt_minOld;
        Point3D txt_maxOld;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MyDim(Plane dimPlane, Point3D extLine1, Point3D extLine2, Point3D dimLinePos, double textHeight) : base(dimPlane, extLine1, extLine2, dimLinePos, textHeight)
        {
            // The gap is negative half the text height, for example -2.5 when textHeight is 5.
            TextGap = -textHeight / 2;
            Billboard = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Regen(RegenParams data)
        {
            double widthFactor = WidthFactor;
            // A property cannot be passed by ref, so WidthFactor goes through a local; of the
            // outputs, only the unrotated width is read when drawing.
            PrepareText(TextString, data, ref widthFactor, out txt_nonRotatedWidth, out txt_nonRotatedHeight, out txt_minOld, out txt_maxOld);

            base.Regen(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Draw(DrawParams data)
        {
            Viewport viewport = data.Viewport;
            RenderContextBase rc = data.RenderContext;

            Vector3D Xdir = Plane.AxisX;
            Vector3D Ydir = Plane.AxisY;

            Vector3D ViewDir = viewport.Camera.ViewNormal;

            // This direction lies perpendicular to both the view and the dimension's X axis; it is
            // zero when looking straight along X, and the plane's Z axis is used instead.
            Vector3D currYDir = Vector3D.Cross(ViewDir, Xdir);

            if (currYDir.IsZero)
            {
                currYDir = Plane.AxisZ;
            }
            else
            {
                currYDir.Normalize();
            }

            Transformation mat = new Transformation(viewport.Camera.ModelViewMatrix, false);
            Vector3D vY = mat * currYDir;
            Vector3D vYdir = mat * Ydir;

            double txt_Height = Height / 2.0;
            double txt_Width = txt_nonRotatedWidth / 2.0;

            var offset = vY.cc<Vector3D>();
            // The offset is flipped whenever it points against the plane's Y axis in eye space.
            if (vYdir * offset < 0)
                offset *= -1;

            // The view-to-axis angle is mapped onto 0 to 1, where 1 means perpendicular; a dot
            // product of 0.99 gives about 0.09, below plow, so the view counts as nearly along the
            // axis.
            var a1 = Math.Acos(Math.Abs(ViewDir * Xdir)) / Math.PI * 2;
            var plow = 0.1;

            Vector3D yDirNormalized = vYdir.NormalizedOrZero();
            if (a1 < plow)
            {
                offset = yDirNormalized;
            }

            Vector3D txt_2dRot;

            // Axis-aligned offsets reach half the text height or half the width directly.
            if (offset.X == 0)
            {
                offset.Y = Math.Sign(offset.Y) * txt_Height;
            }
            else if (offset.Y == 0)
            {
                offset.X = Math.Sign(offset.X) * txt_Width;
            }
            else
            {
                // Picks the point on the offset's line nearest the box corner (txt_Width,
                // txt_Height); with ratio 1, height 2 and width 6, that is (8)/2 = 4 for both X
                // and Y.
                double ratio = Math.Abs(offset.Y / offset.X);
                double requiredX = (ratio * txt_Height + txt_Width) / (ratio * ratio + 1.0);
                double requiredY = ratio * requiredX;
                offset.X = Math.Sign(offset.X) * requiredX;
                offset.Y = Math.Sign(offset.Y) * requiredY;
            }

            txt_2dRot = offset.NormalizedOrZero();

            // The anchor moves a further half text height outward, or a full height in near-axis
            // views.
            Vector3D offset2 = txt_2dRot * 0.5 * Height + offset;
            if (a1 < plow)
            {
                offset2 += txt_2dRot * 0.5 * Height;
            }

            textAnchorApprox = offset2;

            // The depth state is pushed and popped so the dimension draws over the model without
            // changing depth testing for later entities.
            rc.PushDepthStencilState();
            rc.SetState(depthStencilStateType.DepthTestOff);
            base.Draw(data);
            rc.PopDepthStencilState();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DrawChars(DrawParams data)
        {
            var rc = data.RenderContext;
            Transformation trsMat = new Transformation(rc.CurrentModelViewMatrix(), false);
            // The offset is divided by the current model-view X scale factor, so a scale of 2
            // turns an offset of 10 into a translation of 5.
            Vector3D pos = textAnchorApprox / trsMat.ScaleFactorX;

            rc.TranslateMatrixModelView(
                pos.X,
                pos.Y,
                pos.Z);

            base.DrawChars(data);

            // Undoing the translation keeps later drawing from inheriting the text offset.
            rc.TranslateMatrixModelView(
                -pos.X,
                -pos.Y,
                -pos.Z);
        }
    }
}
