using System;

namespace QuaviRio.Data;

/// <summary>
/// The byte backing allows at most eight flags, and values combine per vertex.
/// </summary>
[Flags]
public enum VertexFlags : byte
{
	ProjectionFailed = 0x1,
	ProjectionHitVertical = 0x2,
	BoundaryVertex = 0x4,
	UnderLimitZ = 0x8
}
