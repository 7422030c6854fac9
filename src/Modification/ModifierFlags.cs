/*
 * Modifier bit flags, combinable since each named value holds its own bit.
 */
using System;

namespace QuaviRio.Modification;

[Flags]
public enum ModifierFlags
{
	None = 0x0,
	NoResult = 0x1,
	ResultOnly = 0x2,
	NotEditable = 0x4,
	Terminating = 0x8
}
