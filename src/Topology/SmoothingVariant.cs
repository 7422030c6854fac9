namespace QuaviRio.Topology;

public enum SmoothingVariant
{
	Smooth,
	/// <summary>
	/// Plain smoothing, which needs no normals.
	/// </summary>
	None = Smooth,
	Fill,
	/// <summary>
	/// Sand is set to minus one explicitly, keeping it apart from Smooth at zero and Fill at one.
	/// </summary>
	Sand = -1
}
