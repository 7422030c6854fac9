using System.Linq;
using QuaviRio.Forms;
using QuaviRio.Utility;
using devDept.Eyeshot;

namespace QuaviRio.Classes
{
	/// <summary>
	/// Helpers that the scan import code of MainForm shares.
	/// </summary>
	public static class Common
	{
		/// <summary>
		/// The RTF window that shows the order note of the open scan (MainForm's).
		/// </summary>
		public static RTFLoaderForm RtfLoader => MainForm.Instance?.rtfLoader;

		/// <summary>
		/// Fits the scene box of the viewport's form to a cube around its pieces.
		/// </summary>
		public static void CalculateBoundingBoxCube(ViewportLayout viewport)
		{
			(viewport.FindForm() as MainForm)?.CalculateBoundingBoxCube();
		}

		/// <summary>
		/// What is wrong with a loaded piece, as one message; "" when nothing is.
		/// </summary>
		public static string WorkpieceHasWarnings(ViewportLayout viewport, WorkPiece piece)
		{
			var mesh = piece.Mesh;
			if (mesh == null)
				return "The file holds no mesh.";
			if (mesh.Triangles.Length == 0)
				return "The mesh has no triangles.";
			if (mesh.Vertices.Any(p => double.IsNaN(p.X) || double.IsNaN(p.Y) || double.IsNaN(p.Z)
				|| double.IsInfinity(p.X) || double.IsInfinity(p.Y) || double.IsInfinity(p.Z)))
				return "The mesh has vertices without valid coordinates.";
			return "";
		}
	}

	/// <summary>
	/// Program-wide switches of the scan import code.
	/// </summary>
	public sealed class GenVarSingleton
	{
		public static readonly GenVarSingleton Instance = new GenVarSingleton();

		/// <summary>
		/// When set, the residual distances of a fit are saved next to the opened files.
		/// </summary>
		public bool SAVE_RESIDUAL_FILE;
	}

	/// <summary>
	/// The state of the scan upload: the scan code whose texture is shown.
	/// </summary>
	public static class DropBox
	{
		public static string CurrentTextureScanCode;
	}
}
