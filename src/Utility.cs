/*
 * Collects shared helpers: prime tests, per-axis angle damping, transform and rigidbody
 * extensions, one-shot sound playback from Resources, factorial-based binomial coefficients, and
 * component-replacing vector and color builders.
 */
using System.Collections.Generic;
using UnityEngine;

static class Utility
{
    public static bool IsPrime(int value)
    {
        if (value < 2) 
            return false;
        if (value == 2)
            return true;

        // Trial division only up to the square root: for 9 the limit is 3 and 9 % 3 == 0, so it
        // returns false.
        int limit = (int)Mathf.Sqrt(value);
        for (int i = 2; i <= limit; ++i)
            if (value % i == 0)
                return false;
        return true;
    }

    /// <summary>
    /// start is included and end is excluded.
    /// </summary>
    public static IEnumerable<int> PrimesBetween(int start, int end)
    {
        for (int i = start; i < end; i++) {
            if (IsPrime(i))
                yield return i;
        }                
    }

    /// <summary>
    /// Each axis uses SmoothDampAngle, so an axis going from 350 to 10 degrees moves 20 degrees
    /// through 360 rather than 340 back; velocity holds the per-axis state between calls.
    /// </summary>
    public static Vector3 SmoothDampRotation(Vector3 currentEuler, Vector3 targetEuler, ref Vector3 velocity, float smoothTime, float deltaTime)
    {
        return new Vector3
        {
            x = Mathf.SmoothDampAngle(currentEuler.x, targetEuler.x, ref velocity.x, smoothTime, float.PositiveInfinity, deltaTime),
            y = Mathf.SmoothDampAngle(currentEuler.y, targetEuler.y, ref velocity.y, smoothTime, float.PositiveInfinity, deltaTime),
            z = Mathf.SmoothDampAngle(currentEuler.z, targetEuler.z, ref velocity.z, smoothTime, float.PositiveInfinity, deltaTime),
        };
    }

    public static T GetComponentInParents<T>(this Transform transform) where T : Component
    {
        // The search starts at the parent, so a component on this transform itself is not
        // returned; returns null when no ancestor has one.
        for (var parent = transform.parent; parent != null; parent = parent.parent) {
            var result = parent.GetComponent<T>();
            if (result != null)
                return result;
        }
        return null;
    }

    /// <summary>
    /// Yields descendants depth-first, each child followed by all of its own children before the
    /// next sibling.
    /// </summary>
    public static IEnumerable<Transform> GetSelfAndChildren(this Transform obj)
    {
        for (int i = 0; i < obj.transform.childCount; i++) {
            yield return obj.transform.GetChild(i).transform;
            foreach (var sub in obj.transform.GetChild(i).GetSelfAndChildren()) {
                yield return sub;
            }
        }
    }

    public static Vector3 GetLocalVelocity(this Transform obj)
    {
        return obj.transform.InverseTransformDirection(obj.GetComponent<Rigidbody>().velocity);
    }

    public static void SetLocalVelocity(this Transform obj, Vector3 localVelocity)
    {
        obj.GetComponent<Rigidbody>().velocity = obj.transform.TransformDirection(localVelocity);
    }

    public static void Play(this AudioSource source, string soundName, float volume = 1f)
    {
        // Loads the clip from the Resources folder "Sound/" on every call.
        source.PlayOneShot(Resources.Load<AudioClip>("Sound/" + soundName), volume);
    }

    public static long Factorial(int n)
    {
        long z = 1;
        // Exact while n ≤ 20, since 20! is the largest factorial a long holds; n of 1 or less
        // gives 1.
        for (; n > 1; n--)
            z *= n;
        return z;
    }

    public static long BinomialCoefficient(int n, int k)
    {
        // For n = 4 and k = 2 this is 24 / (2 · 2) = 6.
        return Factorial(n) / (Factorial(k) * Factorial(n - k));
    }

    public static Vector3 WithX(this Vector3 vec, float x) { return new Vector3(x, vec.y, vec.z); }
    public static Vector3 WithY(this Vector3 vec, float y) { return new Vector3(vec.x, y, vec.z); }
    public static Vector3 WithZ(this Vector3 vec, float z) { return new Vector3(vec.x, vec.y, z); }

    public static Vector3 VectorFromAngle(float radians, float length)
    {
        // The vector lies in the XY plane, with the angle measured from +X.
        return new Vector3(Mathf.Cos(radians) * length, Mathf.Sin(radians) * length, 0f);
    }


    public static Color WithAlpha(this Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }
}
