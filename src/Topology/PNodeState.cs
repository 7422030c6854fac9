/*
 * Marks a node as old, new or removed, with Old as the zero default.
 */
namespace QuaviRio.Topology;

public enum PNodeState
{
	Old,
	New,
	Removed
}
