/*
 * Bit flags that combine with bitwise OR; None is zero.
 */
using System;

namespace QuaviRio.ExportEnums
{
	[Flags]
	public enum UsedFunctions
	{
		None = 0,
		Solidify = 1,
		Lattice = 2
	}
}
