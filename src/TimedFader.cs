/*
 * Plays a sequence of timed alpha targets on this object's renderer material and smooths the
 * current alpha toward the active target over FadeTime.
 */
using System;
using UnityEngine;
using System.Linq;

class TimedFader : MonoBehaviour
{
    [Serializable]
    internal class StateFrame
    {
        /// <summary>
        /// How long this frame's alpha stays the target, in seconds.
        /// </summary>
        public float Duration;
        public float Alpha;

        public StateFrame(float time, float alpha)
        {
            this.Duration = time;
            this.Alpha = alpha;
        }
    }

    public float FadeTime = 0.25f;
    public TimedFader.StateFrame[] Animation;
    public Action OnCompleteCallback = () => { };

    float runtime = 0f;
    float alphaVelocity = 0f;
    bool hasCalledCallback = false;


    void Awake()
    {
        // Animation needs at least one frame, because the first frame's alpha is applied
        // immediately.
        GetComponent<Renderer>().material.color = GetComponent<Renderer>().material.color.WithAlpha(Animation[0].Alpha);
    }

    void Update()
    {
        runtime += Time.deltaTime;

        float engagedTime = 0f;
        // Frames run back to back. With frames (1 s, 0) and (2 s, 1), runtime 0.5 targets 0,
        // runtime 2 targets 1 because 1 + 2 > 2, and runtime 3.5 is past the end.
        foreach (var state in Animation) {
            if (engagedTime + state.Duration > runtime) {
                UpdateAlpha(state.Alpha);
                return;
            }
            engagedTime += state.Duration;
        }

        // When we've completed, make sure to hold the alpha of the last state.
        UpdateAlpha(Animation.Last().Alpha);
        // The callback fires once, on the first frame after the last state ends.
        if (!hasCalledCallback) {
            hasCalledCallback = true;
            OnCompleteCallback();
        }
    }

    void UpdateAlpha(float value)
    {
        var currentColor = GetComponent<Renderer>().material.color;
        // alphaVelocity carries across frames and state changes, so switching targets doesn't
        // restart the easing.
        GetComponent<Renderer>().material.color = currentColor.WithAlpha(Mathf.SmoothDamp(currentColor.a, value, ref alphaVelocity, FadeTime));
    }

}
