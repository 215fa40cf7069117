using UnityEngine;

class BulletShooter : MonoBehaviour
{
    const float BurstDelay = 3f;
    const float ShotDelay = .2f;
    const int ShotCount = 4;
    const float MaxTurnSpeed = 80;

    public Transform Gun;
    public bool IsAllowedToShoot = true;

    Ship ship;
    int shotCount = ShotCount;
    float angularVelocity;
    float nextShootTime;

    void Start()
    {
        ship = FindObjectOfType<Ship>();
        // Also resets the burst so the first one fires a full four shots.
        nextShootTime = BurstDelay;  // Delay the first burst after starting.
    }

    void Update()
    {
        // A prime-valued shooter is disabled: it neither aims nor fires.
        if (GetComponent<Number>().IsPrime)
        {
            return;
        }

        // Aim at the player.
        var direction = ship.transform.position - Gun.parent.position;
        // Minus 90 because the gun points along the parent's local up axis, not its right.
        var targetAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
        Gun.parent.eulerAngles = new Vector3(
            0,
            0,
            Mathf.SmoothDampAngle(Gun.parent.eulerAngles.z, targetAngle, ref angularVelocity,
                                  ShotDelay, MaxTurnSpeed,
                                  Time.deltaTime * Time2.IndependentTimeScale));

        // Burst fire control.
        if (nextShootTime > 0)
        {
            nextShootTime -= Time.deltaTime * Time2.IndependentTimeScale;
        }

        if (IsAllowedToShoot)
        {
            // If angle is locked onto the player, fire.
            if (Mathf.Abs(Mathf.DeltaAngle(Gun.parent.eulerAngles.z, targetAngle)) < 10 && nextShootTime <= 0)
            {
                Shoot();
                // Four shots 0.2 s apart, then a 3 s pause: after the last shot of a burst the
                // count resets to four.
                nextShootTime = shotCount <= 1 ? BurstDelay : ShotDelay;
                shotCount = shotCount <= 1 ? ShotCount : shotCount - 1;
            }
        }
    }

    void Shoot()
    {
        var levelState = Utility.GetComponentInParents<LevelState>(transform);
        var bullet = levelState.AddPrefab("Bullet").GetComponent<Bullet>();
        // Parented to the gun first so the local offset and angle follow the gun's aim, then moved
        // to the level root so it stops turning with the gun.
        bullet.transform.parent = Gun;
        bullet.transform.localPosition = new Vector3(0, 0, .2f);
        // Turned 90 degrees so the bullet's right axis, its travel direction, lines up with the
        // gun's up axis.
        bullet.transform.localEulerAngles = new Vector3(0, 0, 90);
        bullet.transform.parent = levelState.transform;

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

    public bool CanApproachFrom(Vector3 position)
    {
        // NOTE: These values are deliberately tuned to prevent picking up the remains of a
        // broken Final Boss for use as a BulletShooter.

        // Can't approach if it would overlap with the Gun.
        var distance = (position - Gun.transform.position).magnitude;
        // Approach closer than 0.22 units to the gun is refused.
        return distance > .22f;
    }
}
