/*
 * Floating text that attaches to the main camera and spins at 30 degrees per second. Over about
 * one second it travels along a Bezier path from 80 units ahead toward the camera offset from the
 * playfield. It destroys itself once its local z falls under 0.1.
 */
using Impeller;
using UnityEngine;

internal class TimeSlowText : MonoBehaviour
{
    private const float Duration = 1;

    private static readonly Vector3[] MotionPath = new[]
    {
        new Vector3(0, 0, 80),
        new Vector3(0, 0, 14),
        new Vector3(0, 0, 14),
        new Vector3(0, 0, Platform.CameraOffsetFromPlayfield),
    };

    private float angularVelocity;

    private float lifetime;
    private Vector3 velocity = new Vector3();

    public void Start()
    {
        this.transform.parent = Camera.main.transform;
        this.transform.localPosition = new Vector3(0.4f, 0, 80f);
        this.transform.localEulerAngles = new Vector3(0, 0, -40);

    }

    private void Update()
    {
        // Path progress is lifetime over Duration, so t runs from 0 to 1 in one second.
        this.transform.localPosition = Impeller.BezierCurve3.CalculatePoint(MotionPath, lifetime / Duration);
        this.transform.localEulerAngles += new Vector3(0, 0, Time.deltaTime * 30f);

        if (this.transform.localPosition.z < 0.1f)
        {
            Destroy(this.gameObject);
        }

        this.lifetime += Time.deltaTime;
    }
}
