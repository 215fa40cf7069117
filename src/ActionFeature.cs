/*
 * Named feature bits; each value is a distinct power of two, so several combine into one mask with
 * bitwise OR.
 */
using System;

[Flags]
internal enum ActionFeature
{
    None = 0,
    Asteroids = 1 << 0,
    ArmoredAsteroids = 1 << 1,
    Lasers = 1 << 3,
    Shooters = 1 << 4,
    DoubleShooters = 1 << 5,
    DEPRECATED_TetheredLasers = 1 << 6,
    FullyShieldedAsteroids = 1 << 7,
    Bombs = 1 << 8,
    FullyShieldedShooters = 1 << 9,
    Fast = 1 << 16,
}
