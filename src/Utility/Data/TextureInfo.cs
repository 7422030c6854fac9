using System.Drawing;
using devDept.Eyeshot;
using devDept.Geometry;

namespace QuaviRio.Utility.Data
{
	/// <summary>
	/// A texture of a piece as stored in aux data: the image (as PNG text), its file name, how it
	/// is mapped and the transform applied to it.
	/// </summary>
	public class TextureInfo
	{
		public string ImageFile;
		public bool IsActive;
		public double ImageDPI;
		public TextureMappingData TextureMappingData;
		public Transformation TextureTransformation;
		public Image Image;
	}
}
