/*
 * Player ship movement and damage. Move takes the current touch position, if any, and steers the
 * rigidbody toward it, clamped into the play area, at turn and speed rates set by purchased speed
 * upgrades, while toggling engine visuals and sound. It also counts down invulnerability and
 * blinks the renderer after a hit. TakeDamage spends shields before health through the HealthBar
 * and explodes the ship when both reach zero. IsSlicing and BounceOffOf judge and resolve contact
 * with a Number from the ship's velocity.
 */
using Impeller;
using UnityEngine;

public class Ship : MonoBehaviour
{
    internal const float FlashDuration = 0.075f;
    internal const float IdleSpeed = 1.5f;
    internal const float IdleTurnSpeed = 150f;

    internal const float TimeSlowDuration = 10f;
    public bool IsPlayerControllable = true;

    public Number ValueDisplay;

    public HealthBar HealthBar;

    public GameObject EngineLoop;

    public ParticleSystem TrailParticles;

    /// <summary>
    /// When set, steering aims for speed 50 instead of the upgrade speed.
    /// </summary>
    internal bool IsReturning;

    /// <summary>
    /// Seconds of invulnerability left; Move lowers it by the frame time, and any value above 0
    /// counts as invulnerable.
    /// </summary>
    private float invulnerableUntil;
    private bool hasLostControl;
    private bool isInvulnerableDueToDamage;

    public bool IsHidden;

    

    private Vector2 destination = new Vector2();

    private float acceleration;

    private bool isTouching;

    public bool IsInvulnerable
    {
        get
        {
            return this.invulnerableUntil > 0;
        }
    }

    /// <summary>
    /// Stored on the parent Player component; the ship only forwards it.
    /// </summary>
    public int Value
    {
        get
        {
            return this.transform.parent.GetComponent<Player>().Value;
        }
        set
        {
            this.transform.parent.GetComponent<Player>().Value = value;
        }
    }

    public void SetRendererInformation(Color primeColor)
    {
        this.GetComponent<Renderer>().material.color = primeColor.WithAlpha(this.GetComponent<Renderer>().material.color.a);
        this.TrailParticles.startColor = primeColor.WithAlpha(this.TrailParticles.startColor.a);
    }
	
	public void SetShipTransparency(float alpha)
	{
		this.GetComponent<Renderer>().material.color = this.GetComponent<Renderer>().material.color.WithAlpha(alpha);
		this.TrailParticles.startColor = this.TrailParticles.startColor.WithAlpha(alpha);
		this.EngineLoop.GetComponent<Renderer>().material.color = this.EngineLoop.GetComponent<Renderer>().material.color.WithAlpha(alpha);
	}

    public void Move(Maybe<Vector3> activeTouchPosition)
    {
        // On the frame a touch ends, the target becomes the ship's own position, so it stops
        // rather than chasing the last touch.
        if (this.isTouching && !activeTouchPosition.HasValue)
            this.destination = this.transform.position;

        this.isTouching = activeTouchPosition.HasValue;
        this.destination = activeTouchPosition.Or(this.destination);

        // Clamped in the parent's local space, where the play area is checked, then converted back
        // to world space.
        this.destination = this.transform.parent.TransformPoint(ActionRules.CoerceToPlayArea(this.transform.parent.InverseTransformPoint(this.destination)));

        var heading = this.destination-(Vector2)this.transform.position;
        float angleOfHeading = Mathf.Atan2(heading.y,heading.x)*Mathf.Rad2Deg;

        TrailParticles.enableEmission = false;
        EngineLoop.SetActive(false);

        
        // Steering is skipped while invulnerability came from a hit that also took away
        // control, and on a paused frame, where no time passing would make its acceleration NaN.
        if (this.isTouching && this.IsPlayerControllable && (!IsInvulnerable || !hasLostControl) && !Time2.IsPaused)
        {

            var velocity = this.GetComponent<Rigidbody>().velocity;
            var currentAngle = this.transform.eulerAngles.z;
            var newAngle = Mathf.MoveTowardsAngle(currentAngle, angleOfHeading, GetTurnSpeed() * Time.deltaTime);
            var currentMagnitude = velocity.magnitude;
            // Speed eases toward the target over about 0.1 s, with acceleration carrying
            // SmoothDamp's rate between frames.
            var newMagnitude = Mathf.SmoothDamp(currentMagnitude, this.IsReturning ? 50 : GetSpeed(), ref this.acceleration, 0.1f);

            // More than 0.5 units away, the ship flies along its turned heading. Nearer than that,
            // only the velocity SmoothDamp writes through ref is kept, and its returned position
            // is discarded.
            if (heading.sqrMagnitude >= 0.25f) //Still needs to go somewhere
                velocity = Utility.VectorFromAngle(newAngle*Mathf.PI/180f, newMagnitude); 
            else
                Vector3.SmoothDamp((Vector2)this.transform.position, this.destination, ref velocity, 0.1f, GetSpeed());

            // Engine effects run beyond 0.2 units, so they stay on through part of the settle
            // range.
            if(heading.magnitude>0.2f) //Visual and vibrate
            {
                TrailParticles.enableEmission = true;
                EngineLoop.SetActive(true);
                EventsIntegration.incrementThrusters();
                if (!this.GetComponent<AudioSource>().isPlaying)
                {
                    this.GetComponent<AudioSource>().Play();
                }
            }
            else
            {
                if (this.GetComponent<AudioSource>().isPlaying)
                {
                    this.GetComponent<AudioSource>().Pause();
                }
            }
            //Update values
            this.transform.rotation = Quaternion.Euler(0f, 0f, newAngle);
            this.GetComponent<Rigidbody>().velocity = velocity;
        }
        else
        {
            if (this.GetComponent<AudioSource>().isPlaying)
            {
                this.GetComponent<AudioSource>().Pause();
            }
            //use currentpos
            var currentPos = this.transform.parent.TransformPoint(ActionRules.CoerceToPlayArea(this.transform.parent.InverseTransformPoint(this.GetComponent<Rigidbody>().position)));
            // When not steering, a rigidbody found outside the play area has its velocity zeroed.
            if (this.GetComponent<Rigidbody>().position != currentPos)
                this.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }

        if (this.GetComponent<AudioSource>().isPlaying && this.IsHidden)
        {
            this.GetComponent<AudioSource>().Pause();
        }

        // Re-enabled every frame, so the blink below is the only thing that hides the ship.
        this.GetComponent<Renderer>().enabled = true;
        if (this.invulnerableUntil > 0)
        {
            this.invulnerableUntil -= Time.deltaTime;
        }

        if (this.isInvulnerableDueToDamage)
        {
            // Toggles every 0.075 s: 0.4 s left gives 5.3, which truncates to 5, odd, so hidden;
            // 0.33 s left gives 4, so shown.
            if (this.invulnerableUntil > 0 && ((int)(this.invulnerableUntil / FlashDuration) & 1) == 1)
            {
                this.GetComponent<Renderer>().enabled = false;
            }
        }
    }

    public bool IsSlicing(Number number)
    {
        // Only the x/y speed counts, and under 1 unit per second is never a slice.
        var magnitude = ((Vector2)this.GetComponent<Rigidbody>().velocity).magnitude;
        if (magnitude < 1)
            return false;

        var normal = (this.transform.position - number.transform.position).normalized;
        // The speed toward the number must exceed half the total speed, meaning a heading within
        // 60° of it; for example, velocity (0,-10) aimed straight at a number below gives 10 > 5.
        return magnitude * 0.5f < -Vector2.Dot(this.GetComponent<Rigidbody>().velocity, normal);
    }

    public void BounceOffOf(Number number)
    {
        var normal = (this.transform.position - number.transform.position).normalized;
        // project velocity onto normal:
        var dot = -this.GetComponent<Rigidbody>().velocity.x * normal.x + -this.GetComponent<Rigidbody>().velocity.y * normal.y;
        // Reflects the x/y velocity off the contact normal as v - 2(v·n)n and keeps z; for
        // example, (0,-4) against normal (0,1) becomes (0,4).
        this.GetComponent<Rigidbody>().velocity = new Vector3(
            this.GetComponent<Rigidbody>().velocity.x + 2 * normal.x * dot,
            this.GetComponent<Rigidbody>().velocity.y + 2 * normal.y * dot,
            this.GetComponent<Rigidbody>().velocity.z);
    }

    public void TakeDamage(bool loseControl, string reason)
    {
        if (!this.IsInvulnerable)
        {
            Logger.Log(LogEvent.PlayerDamaged, reason);

            Utility.Play(this.GetComponent<AudioSource>(), "ShipDamaged", 5f);

            // Each hit grants one second of invulnerability, during which further hits are
            // ignored.
            this.invulnerableUntil = 1;
            this.hasLostControl = loseControl;
            this.isInvulnerableDueToDamage = true;

            EventsIntegration.incrementShields();

            // Shields absorb hits first, and health drops only once none remain.
            if (this.HealthBar.CurrentShields > 0) {
                this.HealthBar.CurrentShields -= 1;
            } else {
                 this.HealthBar.CurrentHealth -= 1;
            }

            

            // When both reach zero, a ShipExplosion is spawned at the ship's spot and the ship is
            // deactivated; otherwise a smaller hit effect is spawned.
            if (this.HealthBar.CurrentHealth + this.HealthBar.CurrentShields <= 0)
            {
                var explosionObj = (GameObject)Instantiate(Resources.Load("ShipExplosion"));
                explosionObj.transform.parent = this.transform.parent;
                explosionObj.transform.localPosition = this.transform.localPosition;
                explosionObj.transform.localEulerAngles = new Vector3();

                Utility.Play(explosionObj.GetComponent<AudioSource>(), "BossDestroyed", 5f);
                this.gameObject.SetActive(false);
            }
            else
            {
                var explosionObj = (GameObject)Instantiate(Resources.Load("Explosions/ShipHit"));
                explosionObj.transform.parent = this.transform.parent;
                explosionObj.transform.localPosition = this.transform.localPosition;
                explosionObj.transform.localEulerAngles = new Vector3();
            }
        }

    }

    /// <summary>
    /// Grants invulnerability without the blink or any loss of control, replacing whatever time was
    /// left.
    /// </summary>
    public void MakeInvulnerableFor(float seconds)
    {
        this.invulnerableUntil = seconds;
        this.hasLostControl = false;
        this.isInvulnerableDueToDamage = false;
    }

    /// <summary>
    /// The highest owned tier wins: 9 base, then 12, 15 or 18. Turn speed is 100 times this in
    /// degrees per second, for example 900 at base.
    /// </summary>
    private static float GetSpeed()
    {
        if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Speed3))
            return 18f;
        if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Speed2))
            return 15f;
        if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Speed))
            return 12f;

        return 9f;
    }

    private static float GetTurnSpeed()
    {
        return GetSpeed() * 100;
    }
}
