/*
 * Drives a turret whose guns fire together in bursts while its number is not prime. Update spins
 * the guns' parent at a fixed rate and counts down to the next shot. Each shot spawns one bullet
 * per gun through LevelState. Each bullet ignores collisions with this shooter and, when a
 * FinalBoss exists, with the boss and its shooter children. CanApproachFrom refuses positions
 * within 0.22 units of any gun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

class DoubleShooter : MonoBehaviour
{
    const float BurstDelay = 3f;
    const float ShotDelay = .2f;
    const int ShotCount = 4;
    const float MaxTurnSpeed = 30;

    public List<Transform> Guns = new List<Transform>();
    public bool IsAllowedToShoot = true;

    int shotCount = ShotCount;
    float angularVelocity;
    float nextShootTime;

    void Start()
    {
        // Only the first gun's parent is turned here and in Update. Other guns follow it only if
        // they are children of that same parent.
        Guns.First().parent.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
        nextShootTime = BurstDelay;  // Delay the first burst after starting.
    }

    void Update()
    {
        if (GetComponent<Number>().IsPrime)
        {
            return;
        }

        // Rotate
        Guns.First().parent.eulerAngles = new Vector3(0, 0, Guns.First().parent.eulerAngles.z + MaxTurnSpeed * Time.deltaTime * Time2.IndependentTimeScale);

        // Burst fire control.
        if (nextShootTime > 0)
        {
            // The countdown stops at or below zero, so it stays expired while shooting is
            // disallowed and fires on the first frame shooting is allowed again.
            nextShootTime -= Time.deltaTime * Time2.IndependentTimeScale;
        }

        if (IsAllowedToShoot && nextShootTime <= 0)
        {
            Shoot();
            // shotCount starts at 4. The values go 4, 3 and 2 with a 0.2-second wait after each
            // shot, then 1, which sets a 3-second wait and resets the count to 4. Each burst is
            // therefore four volleys.
            nextShootTime = shotCount <= 1 ? BurstDelay : ShotDelay;
            shotCount = shotCount <= 1 ? ShotCount : shotCount - 1;
        }
    }

    void Shoot()
    {
        var levelState = Utility.GetComponentInParents<LevelState>(transform);

        foreach (var gun in Guns)
        {
            var bullet = levelState.AddPrefab("Bullet").GetComponent<Bullet>();
            // Parenting to the gun places the bullet 0.2 along the gun's local z and turned 90
            // degrees. Re-parenting to the level keeps that world pose.
            bullet.transform.parent = gun;
            bullet.transform.localPosition = new Vector3(0, 0, .2f);
            bullet.transform.localEulerAngles = new Vector3(0, 0, 90);
            bullet.transform.parent = levelState.transform;

            // The fire sound plays once per gun, so a volley from several guns plays it several
            // times.
            Utility.Play(GetComponent<AudioSource>(), "BulletFire");

            // Don't let bullets collide with the shooter, other shooters, or the boss.
            Physics.IgnoreCollision(GetComponent<Collider>(), bullet.GetComponent<Collider>());
            var boss = levelState.GetComponentInChildren<FinalBoss>();
            if (boss != null)
            {
                Physics.IgnoreCollision(bullet.GetComponent<Collider>(), boss.GetComponent<Collider>());
                foreach (var number in boss.GetComponentsInChildren<Number>())
                {
                    if (number.GetComponent<BulletShooter>() != null ||
                        number.GetComponent<DoubleShooter>() != null)
                    {
                        Physics.IgnoreCollision(bullet.GetComponent<Collider>(), number.GetComponent<Collider>());
                    }
                }
            }
        }
    }

    public bool CanApproachFrom(Vector3 position)
    {
        // NOTE: These values are deliberately tuned to prevent picking up the remains of a
        // broken Final Boss for use as a BulletShooter.

        // Can't approach if it would overlap with any of the Guns.
        foreach (var gun in Guns)
        {
            // With an empty Guns list, every position passes.
            var distance = (position - gun.transform.position).magnitude;
            if (distance <= .22f)
            {
                return false;
            }
        }
        return true;
    }
}
