/*
 * Holds an image with its texture mapping and transformation together.
 */
using System.Drawing;
using devDept.Eyeshot;
using devDept.Geometry;

namespace QuaviRio
{
    public class MaterialTextureData
    {
        public TextureMappingData Mapping;
        public Transformation Transform;
        public Image Image;
    }
}
