/*
 * Debug switch held as a const, so its value is compiled into every caller.
 */
using UnityEngine;

internal static class Global
{
    public  const bool IsDebug = false;
}
