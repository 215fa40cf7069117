/*
 * Delegate shapes: one maps t to a float, the other blends two values of T by t.
 */
using UnityEngine;

public delegate float InterpFunc(float t);

public delegate T InterpFunc<T>(T first, T second, float t);
