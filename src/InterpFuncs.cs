using System;
using UnityEngine;

/// <summary>
/// A collection of interpolation expressions.
/// </summary>
public static class InterpFuncs
{
    /// <summary>
    /// Stepped stays 0 until t reaches exactly 1. StepPost becomes 1 for any t above 0.
    /// </summary>
    static readonly Func<float, float> stepped = t => t < 1 ? 0 : 1;
    static readonly Func<float, float> stepPost = t => t > 0 ? 1 : 0;
    static readonly Func<float, float> linear = t => t;
    /// <summary>
    /// Cubic, so 0.5 maps to 0.125. easeOut mirrors it, mapping 0.5 to 0.875.
    /// </summary>
    static readonly Func<float, float> easeIn = t => Mathf.Pow(t, 3);
    static readonly Func<float, float> easeOut = t => 1 - Mathf.Pow(1 - t, 3);
    /// <summary>
    /// Cosine ease: 0.5 at the midpoint, with zero slope at both ends.
    /// </summary>
    static readonly Func<float, float> easeInOut = t => 0.5f - Mathf.Cos(t * Mathf.PI) / 2;
    /// <summary>
    /// Returns 0 at both t = 0 and t = 1 and peaks at 1 when t = 0.5, so an ease with this ends
    /// back at its start value.
    /// </summary>
    static readonly Func<float, float> smoothCycle = t => 0.5f - Mathf.Cos(t * Mathf.PI * 2) / 2;
    /// <summary>
    /// Undoes easeInOut: 0.5 maps to acos(0)/π = 0.5 and 1 maps to acos(−1)/π = 1. Inputs outside
    /// 0..1 give NaN.
    /// </summary>
    static readonly Func<float, float> invEaseInOut = t => Mathf.Acos(-2f * (t - 0.5f)) / Mathf.PI;

    /// <summary>
    /// Remain at start value until the final time, then snap to end value.
    /// </summary>
    public static readonly InterpFunc Stepped = new InterpFunc(stepped);
    /// <summary>
    /// No interpolation - jumps directly from start to end value.
    /// </summary>
    public static readonly InterpFunc StepPost = new InterpFunc(stepPost);
    /// <summary>
    /// Linear interpolation.
    /// </summary>
    public static readonly InterpFunc Linear = new InterpFunc(linear);
    /// <summary>
    /// To the power of 3. 
    /// </summary>
    public static readonly InterpFunc EaseIn = new InterpFunc(easeIn);
    /// <summary>
    /// Inverse of ease in. Slows progress as it moves to the end.
    /// </summary>
    public static readonly InterpFunc EaseOut = new InterpFunc(easeOut);
    /// <summary>
    /// Gradual interpolation at beginning and end, fast in the middle. Presents a 
    /// smooth progression from one value to another. 
    /// </summary>
    public static readonly InterpFunc EaseInOut = new InterpFunc(easeInOut);
    /// <summary>
    /// Smooth transition from start value back to the same value. 
    /// </summary>
    public static readonly InterpFunc SmoothCycle = new InterpFunc(smoothCycle);
    /// <summary>
    /// Inverse of EaseInOut.
    /// </summary>
    public static readonly InterpFunc InvEaseInOut = new InterpFunc(invEaseInOut);
}
