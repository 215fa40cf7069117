/*
 * One bit per tier of each upgrade line plus Double, so one int mask can hold any set of upgrades
 * at once.
 */
using System;

[Flags]
public enum Upgrade
{
    None =      0,
    Health =    1 << 0,
    Health2 =   1 << 1,
    Health3 =   1 << 2,
    Shield =    1 << 3,
    Shield2 =   1 << 4,
    Shield3 =   1 << 5,
    Speed =     1 << 6,
    Speed2 =    1 << 7,
    Speed3 =    1 << 8,
    Time =      1 << 9,
    Time2 =     1 << 10,
    Time3 =     1 << 11,
    Bomb =      1 << 12,
    Bomb2 =     1 << 13,
    Bomb3 =     1 << 14,
    Double =    1 << 15,
}
