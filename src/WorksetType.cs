/*
 * Workset kinds start at one, so a zero value names none of them.
 */
namespace QuaviRio;

public enum WorksetType
{
	FootOnly = 1,
	InsoleOnly,
	Both
}
