/*
 * Sets this object's particle playback speed to Time2's independent time scale each frame.
 */
using UnityEngine;

class ParticleSpeeder : MonoBehaviour
{
	void Update()
	{
		GetComponent<ParticleSystem>().playbackSpeed = Time2.IndependentTimeScale;
	}
}
