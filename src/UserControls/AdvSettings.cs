/*
 * Holds a light source's settings as plain auto-properties that carry designer descriptions.
 * Active, LockToCamera and Color are marked Hidden, so the Windows Forms designer keeps them out
 * of generated code. Specular, AmbientColor, ConstantAttenuation and Direction keep the default
 * serialization.
 */
using devDept.Geometry;
using System.Drawing;
using System.ComponentModel;

namespace QuaviRio.UserControls
{
    public class AdvSettings
    {
        [Description("Turns on or off the light on = true, off = false")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Active { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Locks the light source to the cammera / your view , on = true off = false")]
        public bool LockToCamera { get; set; }

        [Description("Sets the color of the light source")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color Color { get; set; }

        [Description("Sets the light specular color")]
        public Color Specular { get; set; }

        [Description("Sets the ambiant light color")]
        public Color AmbientColor { get; set; }

        [Description("Sets the light constant atteuition")]
        public double ConstantAttenuation { get; set; }

        [Description("Sets the placment of the lightsource")]
        public Vector3D Direction { get; set; }

        /// <summary>
        /// The constructor sets nothing, so every property starts at its type's default value until
        /// a caller assigns it.
        /// </summary>
        public AdvSettings()
        {

        }
    }
}
