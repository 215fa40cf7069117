/*
 * Steers one or two ships from touch input and runs two cooldown abilities. FirstShip follows the
 * primary touch. With the Double upgrade, a secondary touch splits off SecondShip, and when that
 * touch ends the second ship flies back and merges. secondShipFade and canDeploySecondShip are
 * shared by these steps. Fade is 1 while the ships are split and decays as they close.
 * canDeploySecondShip goes false when a merge starts and becomes true again once fade reaches 0.
 * Each frame, Update also refreshes the ability buttons, the value display, the ship colours and
 * the colliders.
 */
using UnityEngine;
using Impeller;

public class Player : MonoBehaviour
{
	/// <summary>
	/// Negative values hide ValueDisplay.
	/// </summary>
	public int Value = -1;

    public Ship FirstShip;
    public Ship SecondShip;

    public static float DistanceForShipToFade = 0.5f;
    public static float DistanceForShipNoAlpha = 0.5f;

    public TouchDragger TouchDragger;

    public Number ValueDisplay;
    public HealthBar HealthBar;

    public GameObject TimeSlowAbility;
    public GameObject TimeSlowLabel;
    public TextMesh TimeSlowCooldownLabel;

    public GameObject FactorBombAbility;
    public GameObject FactorBombLabel;
    public TextMesh FactorBombCooldownLabel;
    public Shockwave ShockwavePrefab;

    // Time stuffs
    public float TimeSlowCooldown;
    /// <summary>
    /// A value of 0 or below means ready. Both cooldowns are reduced every frame by
    /// Time2.IndependentTimeDelta.
    /// </summary>
    public float FactorBombCooldown;

    int lastValue;
    float secondShipFade;
    /// <summary>
    /// When false, a secondary touch cannot split the ships again until the merge fade finishes.
    /// </summary>
    bool canDeploySecondShip;

    void Start()
    {
        this.secondShipFade = 0f;
        this.canDeploySecondShip = true;

		// lastValue starts at 0, so a Value of 0 at the first frame leaves the display hidden
		// until Value changes.
		this.ValueDisplay.gameObject.SetActive(false);

        this.TimeSlowAbility.GetComponent<ButtonPresser>().OnPressCallback = () =>
        {
            if (this.TimeSlowCooldown <= 0f)
            {				
				Utility.Play(GameObject.FindGameObjectWithTag("SoundEffectPlayer").GetComponent<AudioSource>(), "UI_ButtonPush", 1f);

				Time2.SlowTimeFor(Ship.TimeSlowDuration);

				// Later checks overwrite earlier ones, so the highest unlocked tier wins: 60, 45
				// or 30 seconds.
				if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Time)) {
					this.TimeSlowCooldown = 60f;
				}
				if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Time2)) {
					this.TimeSlowCooldown = 45f;
				}
				if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Time3)) {
					this.TimeSlowCooldown = 30f;
				}
				
	            Instantiate(Resources.Load("LABEL_SlowTime"));
            }
        };

        this.FactorBombAbility.GetComponent<ButtonPresser>().OnPressCallback = () =>
        {
            if (this.FactorBombCooldown <= 0f)
            {
				Utility.Play(GameObject.FindGameObjectWithTag("SoundEffectPlayer").GetComponent<AudioSource>(), "UI_ButtonPush", 1f);
				Utility.Play(GameObject.FindGameObjectWithTag("SoundEffectPlayer").GetComponent<AudioSource>(), "Shockwave", 1f);

                // Each shockwave carries the player's Value and the display colour. A second wave
                // starts at the second ship whenever it is still visible, meaning fade is above 0.
                Shockwave wave = GameObject.Instantiate(this.ShockwavePrefab) as Shockwave;
                wave.Ship = this.FirstShip;
                wave.transform.position = this.FirstShip.transform.position;
                wave.transform.localScale = Vector3.zero;
                wave.Value = this.Value;
                wave.BaseColor = this.ValueDisplay.Color;

                if (this.secondShipFade > 0f)
                {
                    wave = GameObject.Instantiate(this.ShockwavePrefab) as Shockwave;
                    wave.Ship = this.SecondShip;
                    wave.transform.position = this.SecondShip.transform.position;
                    wave.transform.localScale = Vector3.zero;
                    wave.Value = this.Value;
                    wave.BaseColor = this.ValueDisplay.Color;
                }
				
				// Same tiering as the time slow: the last unlocked of Bomb, Bomb2 and Bomb3 sets
				// the cooldown.
				if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Bomb)) {
					this.FactorBombCooldown = 60f;
				}
				if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Bomb2)) {
					this.FactorBombCooldown = 45f;
				}
				if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Bomb3)) {
					this.FactorBombCooldown = 30f;
				}
				
	            Instantiate(Resources.Load("LABEL_FactorBomb"));
            }
        };
    }

    void Update()
    {
        Maybe<Vector3> primaryTouchPosition = this.TouchDragger.PrimaryActiveTouchPosition;
        Maybe<Vector3> secondaryTouchPosition = this.TouchDragger.SecondaryActiveTouchPosition;

        this.FactorBombCooldown -= Time2.IndependentTimeDelta;
        this.TimeSlowCooldown -= Time2.IndependentTimeDelta;

        // Without the Double upgrade, the secondary touch is discarded, so the ships never split.
        if (!PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Double))
        {
            secondaryTouchPosition = Maybe.Nothing;
        }

        this.FirstShip.Move(primaryTouchPosition);

        if (!secondaryTouchPosition.HasValue)
        {
            // The merge sound plays once per merge, because canDeploySecondShip is cleared right
            // after.
            if(this.secondShipFade > 0)
            {
                if (this.canDeploySecondShip)
                {
                    Utility.Play(GameObject.FindGameObjectWithTag("SoundEffectPlayer").GetComponent<AudioSource>(), "ShipMerge", 1f);
                }
                this.canDeploySecondShip = false;
            }

            // The second ship moves toward the first at 20 units per independent second and turns
            // to face it.
            this.SecondShip.transform.position = Vector3.MoveTowards(this.SecondShip.transform.position, this.FirstShip.transform.position, 20f * Time2.IndependentTimeDelta);
            this.SecondShip.transform.rotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Atan2(this.FirstShip.transform.position.y - this.SecondShip.transform.position.y, this.FirstShip.transform.position.x - this.SecondShip.transform.position.x) * Mathf.Rad2Deg));            
        }
        else if(this.canDeploySecondShip)
        {
            // Fade is set to 1 just below, so the split effect and sound happen only on the frame
            // the split begins.
            if(this.secondShipFade < 1f)
            {
                LevelState levelState = GameObject.FindObjectOfType<LevelState>();
                GameObject effect = levelState.AddPrefab("HitParticles", new Vector3());
                effect.transform.position = this.FirstShip.transform.position;
                Utility.Play(GameObject.FindGameObjectWithTag("SoundEffectPlayer").GetComponent<AudioSource>(), "ShipSplit", 1f);
            }

            this.secondShipFade = 1f;
            this.SecondShip.Move(secondaryTouchPosition);
            // When the primary finger lifts and the secondary stays, the ships swap and the touch
            // is promoted. The remaining finger then steers FirstShip, which is made fully opaque.
            if (!primaryTouchPosition.HasValue)
            {
                this.SecondShip.SetShipTransparency(1f);
                this.TouchDragger.MakeSecondaryTouchPrimary();
                Ship s = this.FirstShip;
                this.FirstShip = this.SecondShip;
                this.SecondShip = s;
            }
        }

		if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Time))
        {
            this.TimeSlowLabel.gameObject.SetActive(true);
            this.TimeSlowAbility.gameObject.SetActive(true);

            if (this.TimeSlowCooldown <= 0f)
            {
                this.TimeSlowAbility.GetComponent<Renderer>().material.color = Color.white;
                this.TimeSlowAbility.GetComponent<ButtonPresser>().Pressable = true;
                this.TimeSlowCooldownLabel.text = string.Empty;
            }
            else
            {
                this.TimeSlowAbility.GetComponent<Renderer>().material.color = Color.white.WithAlpha(0.4f);
                this.TimeSlowAbility.GetComponent<ButtonPresser>().Pressable = false;
                // The cooldown is truncated to an integer. For example, 45.8 shows "45 SECONDS"
                // and 0.4 shows "0 SECONDS".
                this.TimeSlowCooldownLabel.text = (int)this.TimeSlowCooldown == 1 ? "1 SECOND" : string.Format("{0} SECONDS", (int)this.TimeSlowCooldown);
            }
        }
        else
        {
            this.TimeSlowLabel.gameObject.SetActive(false);
            this.TimeSlowAbility.gameObject.SetActive(false);
            this.TimeSlowCooldownLabel.text = string.Empty;
        }

		if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Bomb))
        {
            this.FactorBombLabel.gameObject.SetActive(true);
            this.FactorBombAbility.gameObject.SetActive(true);

            if (this.FactorBombCooldown > 0f)
            {
                this.FactorBombAbility.GetComponent<Renderer>().material.color = Color.white.WithAlpha(0.4f);
                this.FactorBombAbility.GetComponent<ButtonPresser>().Pressable = false;
                this.FactorBombCooldownLabel.text = (int)this.FactorBombCooldown == 1 ? "1 SECOND" : string.Format("{0} SECONDS", (int)this.FactorBombCooldown);
            }
            else if(this.Value <= 1)
            {
                this.FactorBombAbility.GetComponent<Renderer>().material.color = Color.white.WithAlpha(0.4f);
                this.FactorBombAbility.GetComponent<ButtonPresser>().Pressable = false;
                this.FactorBombCooldownLabel.text = string.Empty;
            }
            else
            {
                this.FactorBombAbility.GetComponent<Renderer>().material.color = Color.white;
                this.FactorBombAbility.GetComponent<ButtonPresser>().Pressable = true;
                this.FactorBombCooldownLabel.text = string.Empty;
            }
        }
        else
        {
            this.FactorBombLabel.gameObject.SetActive(false);
            this.FactorBombAbility.gameObject.SetActive(false);
            this.FactorBombCooldownLabel.text = string.Empty;
        }
			
		// The display is touched only when Value changes.
		if (this.Value != this.lastValue) 
		{
			if(this.Value >= 0)
			{
				this.ValueDisplay.gameObject.SetActive(true);
				this.ValueDisplay.Value = this.Value;
			}
			else
			{
				this.ValueDisplay.gameObject.SetActive(false);
			}
			this.lastValue = this.Value;
		}

        // Values below 2 give white ships.
        Color baseColor = Number.ColorOfPrime(this.Value);
        this.FirstShip.SetRendererInformation(baseColor);
        this.SecondShip.SetRendererInformation(baseColor);

        if (!secondaryTouchPosition.HasValue)
        {
            float lastFade = this.secondShipFade;
            // Fade decays only while the ships are close. Within 0.5 units, both checks apply,
            // giving 10 per second; between 0.5 and 1.0 units, only the second applies, giving 1
            // per second. For example, at 0.3 units a fade of 1 reaches 0 in about 0.1 seconds.
            if ((this.FirstShip.transform.position - this.SecondShip.transform.position).magnitude < DistanceForShipNoAlpha)
            {
                this.secondShipFade -= Time.deltaTime * 9f;
            }

            if ((this.FirstShip.transform.position - this.SecondShip.transform.position).magnitude - DistanceForShipNoAlpha < DistanceForShipToFade)
            {
                this.secondShipFade -= Time.deltaTime;
            }

            // Runs only on the frame fade crosses to 0 or below. It plays the merge effect and
            // allows the next split.
            if (this.secondShipFade <= 0f && lastFade > 0)
            {
                LevelState levelState = GameObject.FindObjectOfType<LevelState>();
                GameObject effect = levelState.AddPrefab("HitParticles", new Vector3());
                effect.transform.position = this.FirstShip.transform.position;
                this.canDeploySecondShip = true;
            }
        }

        this.FirstShip.GetComponent<Collider>().enabled = true;
        // The second ship collides only while a secondary touch holds it.
        this.SecondShip.GetComponent<Collider>().enabled = secondaryTouchPosition.HasValue;

        this.FirstShip.IsReturning = false;
        this.SecondShip.IsReturning = !this.canDeploySecondShip;
            
        this.FirstShip.IsHidden = false;
        // Fade can go below 0 or stay above 1, so it is clamped before being used as transparency.
        this.SecondShip.IsHidden = this.secondShipFade <= 0f;

        this.SecondShip.SetShipTransparency(Mathf.Clamp01(this.secondShipFade));
    }
}
