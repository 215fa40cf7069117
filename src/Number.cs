/*
 * Number is a physics-driven game piece that shows an integer. Create instantiates the prefab and
 * calls Init, and Start calls Init again, but only the first call has any effect. Each unpaused
 * frame, Update eases the world scale toward Size, levels the rotation, holds speed at
 * TargetSpeed, draws a beam to DrawLineTarget and scales animations by Time2.IndependentTimeScale.
 * It then calls CheckDerrivedState, which refreshes primality, the label and the appearance.
 * Collisions and trigger events are passed to the nearest LevelState above this object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Number : MonoBehaviour
{
    public TextMesh Label;
    /// <summary>
    /// Indexed by the NumberAppearance value. SetAppearance walks this array, so on objects with a
    /// LineRenderer, Beams needs at least as many entries.
    /// </summary>
    public GameObject[] Appearances;
    public Material[] Beams;

    LineRenderer lineRenderer;
    public Transform DrawLineTarget;

    bool initialized;
    /// <summary>
    /// Starts at -1 so that the first CheckDerrivedState writes the label, unless Value is itself
    /// -1.
    /// </summary>
    int lastValue = -1;
    NumberAppearance lastAppearance;

    float sizeVelocity;
    float rotationVelocity;

    bool isDragging;

    public bool IsDragging
    {
        get { return this.isDragging; }
        set
        {
            isDragging = value;
            if(value == true)
            {
                // Picks the local scale that gives a world scale of 1.5. For example, local 0.5
                // under a parent of 0.5 gives a lossy scale of 0.25, so size = 0.5 / 0.25 × 1.5 =
                // 3. Update then shrinks it toward a world scale of 1. Setting the flag to false
                // leaves the scale alone.
                float size = this.transform.localScale.x / this.transform.lossyScale.x * 1.5f;
                this.transform.localScale = new Vector3(size, size, size);
            }
        }
    }

    public int Value = 1;
    public float Size = 1f;
    public NumberTags Tags;

    public int RewardValue = 1;

    public Color Color
    {
        // Unlike CheckDerrivedState, this does not check for a Bomb component.
        get { return Colors[(int)ComputeAppearance()]; }
    }

    public bool IsPrime
    {
        get
        {
            // Refreshes first, so a Value changed since the last Update is reflected right away.
            this.CheckDerrivedState();
            return this.isPrime;
        }
    }

    public bool OverrideActive;

	private void Init(int value)
	{
		// Create calls Init before Start runs. Start's later call then returns here, so the value
		// and appearance from Create stand.
		if (this.initialized) 
		{
			return;			
		}
		this.initialized = true;

        this.lineRenderer = GetComponent<LineRenderer>();

        this.Value = value;
        
        // The prefab's starting scale becomes the resting world-scale target until something else
        // sets Size.
        this.Size = this.transform.localScale.x;
        this.isPrime = Utility.IsPrime(this.Value);

        if (this.GetComponent<Bomb>() != null)
        {
            SetAppearance(NumberAppearance.Bomb);
        }
        else{
            SetAppearance(this.ComputeAppearance());
        }
    }

    public void Start()
    {
        Init(this.Value);
    }

    public static Number Create(int value, NumberTags tags)
    {
        // Tags are assigned after Init has already chosen an appearance. A FactorTarget tag
        // therefore takes effect at the next CheckDerrivedState.
        Number newNumber = (Instantiate(Resources.Load("Number")) as GameObject).GetComponent<Number>();
        newNumber.Init(value);
        newNumber.Tags = tags;
        return newNumber;
    }

    private void Update()
    {
        if (Time2.IsPaused)
        {
            return;
        }

        // Handle size stuff
        float size = Mathf.SmoothDamp(this.transform.lossyScale.x, this.IsDragging ? 1f : this.Size, ref this.sizeVelocity, 0.05f);
        // Converts the world-scale result back to local scale. For example, under a parent scaled
        // 0.5, the ratio is 2, so a world target of 1 becomes a local scale of 2.
        size *= this.transform.localScale.x / this.transform.lossyScale.x;
        this.transform.localScale = new Vector3(size, size, size);

        // Handle rotation stuff
        if(this.IsDragging)
        {
            this.transform.localEulerAngles = new Vector3(0, 0, this.transform.localEulerAngles.z);
        }
        else if(!this.GetComponent<Rigidbody>().isKinematic)
        {
            // Only non-kinematic bodies are leveled. Z rotation damps to 0 over about 0.2 seconds,
            // and angular velocity is zeroed each frame so physics cannot spin it back.
            this.transform.localEulerAngles = new Vector3(0, 0, Mathf.SmoothDampAngle(this.transform.localEulerAngles.z, 0f, ref this.rotationVelocity, 0.2f));
            this.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        }

        if (this.TargetSpeed.HasValue)
        {
            Vector3 velocity = this.GetComponent<Rigidbody>().velocity;
            // A near-stopped body, below a speed of 0.1, gets a random direction in the parent's
            // XY plane. A zero vector normalizes to zero and would keep the body still. The 0.1
            // scale does not matter, because the vector is normalized next.
            if (this.GetComponent<Rigidbody>().velocity.sqrMagnitude < 0.01f)
            {
                float angle = Random.Range(0, Mathf.PI * 2);
                velocity = this.transform.parent.TransformDirection(Mathf.Cos(angle), Mathf.Sin(angle), 0) * 0.1f;
            }
            // Only the direction is kept. Speed is set to TargetSpeed scaled by the independent
            // time scale on every frame.
            this.GetComponent<Rigidbody>().velocity = velocity.normalized * this.TargetSpeed.Value * Time2.IndependentTimeScale;
        }

        if (this.lineRenderer != null)
        {
            if ((this.DrawLineTarget != null) != this.lineRenderer.enabled)
            {
                this.lineRenderer.enabled = this.DrawLineTarget != null;
            }

            if (this.lineRenderer.enabled)
            {
                // The LineRenderer's material is read here, and its render queue is set again on
                // every frame.
                this.lineRenderer.material.renderQueue = 2990;
                // Endpoint 1 is the target's position expressed in this object's local
                // coordinates.
                this.lineRenderer.SetPosition(1, this.transform.InverseTransformPoint(this.DrawLineTarget.position));
            }
        }

        foreach(Transform child in Utility.GetSelfAndChildren(this.transform))
        {
            if(child.GetComponent<Animation>() != null)
            {
                // Each animation's default clip runs at the independent time scale, so animations
                // slow along with time.
                child.GetComponent<Animation>()[child.GetComponent<Animation>().clip.name].speed = Time2.IndependentTimeScale;
            }
        }

        this.CheckDerrivedState();
    }

    bool isPrime;

    public void CheckDerrivedState()
    {
        // Primality and label text are recomputed only when Value has changed.
        if(this.lastValue != Value)
        {
            this.isPrime = Utility.IsPrime(Value);
            this.Label.text = Value.ToString();

            this.lastValue = Value;
        }

        NumberAppearance appearance;
        if(this.GetComponent<Bomb>() != null)
        {
            appearance = NumberAppearance.Bomb;
        }
        else
        {
            appearance = ComputeAppearance();
        }

        // SetAppearance runs only when the appearance changes, which avoids toggling children and
        // materials every frame.
        if(appearance != this.lastAppearance)
        {
            this.SetAppearance(appearance);
        }        
    }

    private void SetAppearance(NumberAppearance appearance)
    {
        // Exactly one child, the one whose index equals the enum value, is left active. Its beam
        // material is applied too.
        for (int i = 0; i < this.Appearances.Length; i++)
        {
            if ((int)appearance == i)
            {
                this.Appearances[i].SetActive(true);
                if (this.lineRenderer != null)
                {
                    this.lineRenderer.material = this.Beams[i];
                }
            }
            else
            {
                this.Appearances[i].SetActive(false);
            }
        }

        // Only the hue changes; the label's current alpha is kept.
        this.Label.color = Colors[(int)appearance].WithAlpha(this.Label.color.a);

        this.lastAppearance = appearance;
    }

    /// <summary>
    /// Ordered to match NumberAppearance: six inactive prime colours, the same six again for active
    /// primes, then composite inactive, composite active and bomb.
    /// </summary>
    private static readonly Color[] Colors = new Color[]
        {
            new Color(0.031f, 0.434f, 0.664f), // dark blue
            new Color(0.516f, 0.148f, 0.719f), //magenta
            new Color(0.031f, 0.438f, 0.469f), //teal
            new Color(0.8f, 0.373f, 0.204f), //orange
            new Color(0.424f, 0.224f, 0.733f), //purple
            new Color(0.655f, 0.125f, 0.286f), //red

            new Color(0.031f, 0.434f, 0.664f), // dark blue
            new Color(0.516f, 0.148f, 0.719f), //magenta
            new Color(0.031f, 0.438f, 0.469f), //teal
            new Color(0.8f, 0.373f, 0.204f), //orange
            new Color(0.424f, 0.224f, 0.733f), //purple
            new Color(0.655f, 0.125f, 0.286f), //red

            new Color(0.195f, 0.195f, 0.195f), //composite inactive
            new Color(0.867f, 0.161f, 0.906f), //composite active
			new Color(1f, 1f, 1f), // bomb
        };

    /// <summary>
    /// Values below 2 give white. Otherwise the inactive colour is multiplied by 1.35. That
    /// multiplication applies to all four channels, so alpha becomes 1.35 as well.
    /// </summary>
    public static Color ColorOfPrime(int primeValue)
    {
        if(primeValue < 2)
        {
            return Color.white;
        }
        return Colors[(int)AppearanceOfPrime(primeValue, false)] * 1.35f;
    }

    private static NumberAppearance AppearanceOfPrime(int primeValue, bool shouldBeBig)
    {
        // The number of primes PrimesBetween returns, taken modulo 6, picks one of six colours. A
        // count is never negative, so the result is always 0 to 5.
        int primeCount = Utility.PrimesBetween(1, primeValue).Count();

        primeCount %= 6; // handles if there are more than 6 primes

        switch(primeCount)
        {
            default:
            case 0: return shouldBeBig ? NumberAppearance.PrimeActiveBlue : NumberAppearance.PrimeInactiveBlue;
            case 1: return shouldBeBig ? NumberAppearance.PrimeActiveMagenta : NumberAppearance.PrimeInactiveMagenta;
            case 2: return shouldBeBig ? NumberAppearance.PrimeActiveTeal : NumberAppearance.PrimeInactiveTeal;
            case 3: return shouldBeBig ? NumberAppearance.PrimeActiveOrange : NumberAppearance.PrimeInactiveOrange;
            case 4: return shouldBeBig ? NumberAppearance.PrimeActivePurple : NumberAppearance.PrimeInactivePurple;
            case 5: return shouldBeBig ? NumberAppearance.PrimeActiveRed : NumberAppearance.PrimeInactiveRed;
        }
    }

    /// <summary>
    /// While Nothing, Update leaves the rigidbody's velocity to physics.
    /// </summary>
    public Impeller.Maybe<float> TargetSpeed = Impeller.Maybe.Nothing;

    private enum NumberAppearance
    {
        PrimeInactiveBlue, PrimeInactiveMagenta, PrimeInactiveTeal, PrimeInactiveOrange, PrimeInactivePurple, PrimeInactiveRed,
        PrimeActiveBlue, PrimeActiveMagenta, PrimeActiveTeal, PrimeActiveOrange, PrimeActivePurple, PrimeActiveRed,
        CompositeInactive, CompositeActive,
        Bomb,
    }

    private NumberAppearance ComputeAppearance()
    {
        if (this.isPrime)
        {
            // A prime is drawn big when it is overridden or dragged. It is also drawn big when its
            // grandparent holds a LevelState whose children contain exactly one NumberSlot.
            bool shouldBeBig =
                this.OverrideActive
                || this.IsDragging 
                || 
                (this.transform.parent != null && this.transform.parent.parent != null && 
                 this.transform.parent.parent.GetComponent<LevelState>() != null &&
                 this.transform.parent.parent.GetComponentsInChildren<NumberSlot>().Length == 1);

            return AppearanceOfPrime(this.Value, shouldBeBig);
        }

        // Composite numbers are active only when overridden or tagged FactorTarget.
        return this.OverrideActive || this.Tags.HasFlag(NumberTags.FactorTarget) ? NumberAppearance.CompositeActive : NumberAppearance.CompositeInactive;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Collisions are reported only when some parent has a LevelState; otherwise they are
        // ignored.
        LevelState state = Utility.GetComponentInParents<LevelState>(this.transform);
        if(state != null)
        {
            state.OnNumberCollided(this, collision.collider);
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        LevelState state = Utility.GetComponentInParents<LevelState>(this.transform);
        if (state != null)
        {
            state.OnNumberCollided(this, collider);
        }
    }

    private void OnTriggerExit(Collider collider)
    {        
        LevelState state = Utility.GetComponentInParents<LevelState>(this.transform);
        if (state != null)
        {
            // A bounds exit counts only when the collider left is the level's ExtantBounds and
            // this number's own collider is a trigger.
            if(collider == state.ExtantBounds && this.GetComponent<Collider>().isTrigger)
            {
                state.OnBoundsExited(this);
            }
        }

        if (this.GetComponent<Bomb>() != null)
        {
            // A bomb becomes solid once it leaves a Bombatron's collider.
            if (collider.GetComponent<Bombatron>() != null)
            {
                this.GetComponent<Collider>().isTrigger = false;
            }
        }
    }

    /// <summary>
    /// Returns "normal", or the modifiers found, joined in a fixed order. For example, an armored
    /// bullet shooter gives "Armored+BulletShooter".
    /// </summary>
    public string GetDescriptionForLogging()
    {
        string kind = "normal";
        List<string> modifiers = new List<string>();
        if (this.GetComponent<ArmoredAsteroid>() != null)
        {
            modifiers.Add("Armored");
        }
        if (this.GetComponent<BulletShooter>() != null)
        {
            modifiers.Add("BulletShooter");
        }
        if (this.GetComponent<LaserShooter>() != null)
        {
            modifiers.Add("LaserShooter");
        }
        if (this.GetComponent<FinalBoss>() != null)
        {
            modifiers.Add("FinalBoss");
        }

        if (modifiers.Count > 0)
        {
            kind = string.Join("+", modifiers.ToArray());
        }

        return kind;
    }
}
