/*
 * Provides clocks independent of Time.timeScale. RealtimeDelta comes from a stopwatch and is
 * updated each frame by whichever Time2 component is in the scene. IndependentTimeScale eases
 * toward 0.1 while a slow-motion period set by SlowTimeFor runs, and back toward 1 afterward.
 */
using UnityEngine;
using System.Diagnostics;

class Time2 : MonoBehaviour
{
    static readonly System.Diagnostics.Stopwatch Stopwatch = System.Diagnostics.Stopwatch.StartNew();
    static System.TimeSpan LastTime = new System.TimeSpan();
    public static float RealtimeDelta { get; private set; }
    public static float IndependentTimeScale = 1f;
    public static float IndependentTimeDelta { get { return Time.deltaTime * IndependentTimeScale; } }

    static float slowTimeRemaining = 0f;
    static float slowTimeVelocity = 0f;

    void Update()
    {
        var now = Stopwatch.Elapsed;
        // The first update measures from stopwatch start because LastTime starts at zero.
        RealtimeDelta = (float)(now - LastTime).TotalSeconds;
        LastTime = now;

        if (slowTimeRemaining > 0f) {
            // This countdown uses the scaled Time.deltaTime, so it doesn't advance while the game
            // is paused.
            slowTimeRemaining -= Time.deltaTime;
        }
        // The damping takes about 0.25 s in each direction; a new SlowTimeFor call restarts the
        // countdown rather than adding to it.
        IndependentTimeScale = Mathf.SmoothDamp(IndependentTimeScale, slowTimeRemaining > 0f ? 0.1f : 1f, ref slowTimeVelocity, 0.25f);
    }

    public static bool IsPaused { get { return Time.timeScale == 0f || Time.deltaTime <= 0f; } }

    public static void Pause() { Time.timeScale = 0f; }
    public static void Resume() { Time.timeScale = 1f; }

    public static void SlowTimeFor(float seconds)
    {
        slowTimeRemaining = seconds;
    }
}
