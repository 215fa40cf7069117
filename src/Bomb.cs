/*
 * Drives a numbered bomb. Each frame, until it has a target, it searches its siblings for an
 * unclaimed FullyShieldedAsteroid or a shooting-enabled Bombatron with the same value. On a match
 * it claims it, turns its own collider into a trigger and accelerates toward it. Without a target
 * and with a value other than 1, it runs a countdown shown through the ring's cutoff. At expiry it
 * sets its value to 1 and reports to the enclosing LevelState.
 */
using Impeller;
using UnityEngine;

public class Bomb : MonoBehaviour
{
    public static readonly float PullForce = 200;
    public static readonly float ExplosionTime = 12;

    public SpriteRenderer Ring;

    /// <summary>
    /// Holds the elapsed countdown seconds, or Nothing while no countdown runs.
    /// </summary>
    internal Maybe<float> Timer;
    internal Maybe<FullyShieldedAsteroid> Target = Maybe.Nothing;
    internal Maybe<Bombatron> BossTarget = Maybe.Nothing;
    public Maybe<float> OverrideExplosionTime;

    void Update()
    {
        var value = GetComponent<Number>().Value;
        // The ring shows only while the countdown runs and no asteroid is targeted.
        Ring.enabled = Timer.HasValue && !Target.HasValue;

        if (!Target.HasValue && !BossTarget.HasValue)
        {
            // Find a target.
            foreach (var fs in transform.parent.GetComponentsInChildren<FullyShieldedAsteroid>())
            {
                // A Nothing TargetingBomb means no other bomb has claimed this asteroid. The
                // assignment below marks the claim, so each asteroid gets at most one bomb.
                if (value == fs.GetComponent<Number>().Value && fs.TargetingBomb == Maybe.Nothing)
                {
                    Target = fs;
                    GetComponent<Collider>().isTrigger = true;
                    Target.Value.TargetingBomb = this;
                    break;
                }
            }

            // This search runs even when the asteroid search above succeeded, so both targets can
            // be set in one frame. The asteroid branch below is tested first.
            foreach (var b in transform.parent.GetComponentsInChildren<Bombatron>())
            {
                if (value == b.GetComponent<Number>().Value && b.IsAllowedToShoot)
                {
                    BossTarget = b;
                    GetComponent<Collider>().isTrigger = true;
                    break;
                }
            }
        }
        else if (Target.HasValue)
        {
            // Homing cancels any countdown. ForceMode.Acceleration makes the pull independent of
            // the bomb's mass.
            Timer = Maybe.Nothing;

            var f = (Vector2)(Target.Value.transform.position - transform.position);
            f = f.normalized * PullForce;
            GetComponent<Rigidbody>().AddForce(f, ForceMode.Acceleration);
        }
        else if (BossTarget.HasValue)
        {
            Timer = Maybe.Nothing;
            var f = (Vector2)(BossTarget.Value.transform.position - transform.position);
            f = f.normalized * PullForce;
            GetComponent<Rigidbody>().AddForce(f, ForceMode.Acceleration);
        }

        // Restarts the countdown from zero once the bomb has a value other than 1 and nothing to
        // home on.
        if (GetComponent<Number>().Value != 1 && !Timer.HasValue && !Target.HasValue && !BossTarget.HasValue)
        {
            Timer = 0;
        }
        if (Timer.HasValue)
        {
            float explosionTime;
            if (OverrideExplosionTime.HasValue)
            {
                explosionTime = OverrideExplosionTime.Value;
            }
            else
            {
                explosionTime = ExplosionTime;
            }
            Timer = Timer.Value + Time2.IndependentTimeDelta;
            // With explosionTime 12 and Timer 3, the cutoff is 1 − 0.25 = 0.75. The upper clamp
            // caps it at 0.95 right after the countdown starts.
            Ring.material.SetFloat("_Cutoff", Mathf.Clamp(1 - Timer.Value / explosionTime, 0, .95f));

            if (Timer.Value > explosionTime && !Target.HasValue && !BossTarget.HasValue)
            {
                Timer = Maybe.Nothing;
                GetComponent<Number>().Value = 1;
                var levelState = Utility.GetComponentInParents<LevelState>(transform);
                if (levelState != null)
                {
                    levelState.OnBombExpired(this);
                }
            }
        }
    }
}
