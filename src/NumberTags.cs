/*
 * Tag bits for numbers; powers of two, so several can be set at once.
 */
using System;

[Flags]
public enum NumberTags
{
	None        = 0,
	Toolbox     = 1,
	FactorTarget= 1 << 1,
	PowerUp     = 1 << 2,
    Asteroid    = 1 << 3,
}
