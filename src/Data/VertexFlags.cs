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
	UnderLimitZ = 0x8,
	// The fitting's names: a contact vertex touches the foot, a wrapped one was projected
	// onto a near-vertical wall, a clamped one found no surface and kept its place.
	Contact = 0x10,
	Wrapped = ProjectionHitVertical,
	Clamped = ProjectionFailed
}
