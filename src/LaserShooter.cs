/*
 * Spins an emitter with two lasers. On each physics step, while its number is not prime, it casts
 * a ray along each laser. The ray stops at the nearest solid numbered collider or at the ship,
 * which it damages. The beam end and hit particles are then placed at that distance.
 */
using System;
using UnityEngine;

class LaserShooter : MonoBehaviour
{
    // We can't rotate the root object because it owns the enable/disable behavior.
    public Transform ObjectToRotate;
    public LineRenderer LaserLeft;
    public ParticleSystem LaserLeftParticles;
    public LineRenderer LaserRight;
    public ParticleSystem LaserRightParticles;

    void Start()
    {
        ObjectToRotate.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
        // Queue 2990 draws the beams just before Unity's default transparent queue of 3000.
        LaserLeft.material.renderQueue = 2990;
        LaserRight.material.renderQueue = 2990;
    }

    void Update()
    {
        ObjectToRotate.localEulerAngles = new Vector3(0, 0, ObjectToRotate.localEulerAngles.z + 10 * Time.deltaTime * Time2.IndependentTimeScale);
    }

    void FixedUpdate()
    {
        if (!GetComponent<Number>().IsPrime)
        {
            CheckForLaserHit(LaserLeft, LaserLeftParticles);
            CheckForLaserHit(LaserRight, LaserRightParticles);
        }
    }

    void CheckForLaserHit(LineRenderer laser, ParticleSystem particles)
    {
        // Raycast until an asteroid or the ship is hit.
        RaycastHit[] hits = Physics.RaycastAll(laser.transform.position - laser.transform.right * 0.3f, laser.transform.right);
        // RaycastAll returns hits in no set order, so they are sorted nearest first before
        // scanning.
        Array.Sort(hits, (hit1, hit2) =>
            {
                return Math.Sign(hit1.distance - hit2.distance);
            }
        );

        float distance = 0;
        foreach (var hit in hits)
        {
            var number = hit.collider.GetComponent<Number>();
            // Trigger colliders let the beam pass through, such as a Bomb that has claimed a
            // target.
            if (number != null && !hit.collider.isTrigger)
            {
                distance = hit.distance;
                break;
            }

            var ship = hit.collider.GetComponent<Ship>();
            // Ship hits inside the 0.3-unit back offset are ignored, so the ship is not hit behind
            // the emitter.
            if (ship != null && hit.distance >= 0.3f)
            {
                distance = hit.distance;
                ship.TakeDamage(false, "hit (laser)");
                break;
            }
        }

        // A distance of 0 means nothing was hit, and the beam extends to 20. A hit at 2.3 with an
        // x scale of 2 gives (2.3 − 0.3) / 2 = 1 in local units.
        var pos = new Vector3(distance > 0 ? (distance - 0.3f) / transform.localScale.x : 20, 0, 0);

        // The particles show only when something was hit.
        particles.gameObject.SetActive(distance > 0);
        particles.transform.localPosition = Utility.WithZ(pos, particles.transform.localPosition.z);
        laser.SetPosition(1, pos);
    }
}
