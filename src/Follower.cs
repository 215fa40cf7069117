/*
 * Moves and turns this object smoothly toward a point and orientation fixed relative to Target,
 * either every frame or only when FollowStep is called.
 */
using System;
using UnityEngine;

class Follower : MonoBehaviour
{
	public Transform Target;
	public Vector3 FollowOffset;
	public Vector3 FollowAngle;
	public float SmoothTime = 0.02f;
	public bool FollowConstantly = true;

	Vector3 velocity;
	Vector3 angularVelocity;

	public bool HasReachedTarget
	{
		// The squared distance below 0.001 means the object is within about 0.032 units of the
		// offset point.
		get { return (Target.TransformPoint(FollowOffset) - transform.position).sqrMagnitude < 0.001f; }
	}

	void Update()
	{
		if (FollowConstantly)
            FollowStep();	
	}

	public void FollowStep()
	{            
		// Every smoothing step below uses the real-time delta clamped to at most 1/15 s, so one
		// long frame can't make a large jump.
		var resistance = Mathf.Pow((float)Math.E, Mathf.Clamp(Time2.RealtimeDelta, 0f, 1f / 15f) * 0.75f);
		velocity *= resistance;
		angularVelocity *= resistance;

		// FollowOffset is in Target's local space, so the goal point moves and rotates with
		// Target.
		var target = Target.TransformPoint(FollowOffset);
		transform.position = Vector3.SmoothDamp(transform.position, target, ref velocity, SmoothTime, float.PositiveInfinity, Mathf.Clamp(Time2.RealtimeDelta, 0f, 1f / 15f));

		var currentRotation = transform.eulerAngles;
		var ahead = Target.TransformDirection(Vector3.forward);
		var up = Target.TransformDirection(Vector3.up);
		var targetRotation = Quaternion.LookRotation(ahead, up).eulerAngles;
		// FollowAngle is added as Euler degrees on top of Target's own orientation, and each axis
		// is damped separately.
		transform.eulerAngles = Utility.SmoothDampRotation(currentRotation, targetRotation + FollowAngle, ref angularVelocity, SmoothTime, Mathf.Clamp(Time2.RealtimeDelta, 0f, 1f / 15f));
	}
}
