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
	Sand = -1,
	/// <summary>
	/// Each vertex moves towards the mean of its one-ring.
	/// </summary>
	Vertex = 2,
	/// <summary>
	/// Each vertex moves towards the mean of its smoothing neighbours, so an edge vertex only along
	/// the edge and the outline keeps its shape.
	/// </summary>
	Geometric = 3
}
