/*
 * Runs the rules for one action stage, in five steps. Setup spawns the boss and one enemy per
 * counted feature. Start switches the level on, refills one shield and, outside defense levels,
 * places the collectible primes. Update moves enemies, releases queued defense asteroids and
 * advances the defense state machine. The collision callbacks divide enemies by the prime the ship
 * holds, grow bombs and resolve bomb hits, and the coroutines run the win, lose and final-boss
 * sequences. All of these share the ships list, primeLocations, defenseAsteroids,
 * blockedCollisions and the DefenseState field, so primes must be spawned before any pickup can
 * swap a held prime back into its slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Impeller;

using UnityEngine;

internal sealed class ActionRules : ILevelRules
{
	/// <summary>
	/// These values are assigned to Number.TargetSpeed: 1 for features with the Fast bit, 0.5
	/// otherwise, and 0.55 when Update releases a queued defense asteroid.
	/// </summary>
	const float DriftFastSpeed = 1f;
	const float DriftSlowSpeed = 0.5f;
	const float DriftDefenseSpeed = 0.55f;
	/// <summary>
	/// Subtracted from the top of the logical bounds in random placement, fixed prime placement and
	/// clamping, which keeps a 2-unit band at the top free of spawns.
	/// </summary>
	const float TopMargin = 2f;
	/// <summary>
	/// Seconds between releases of queued defense asteroids; the longer delay is used when the
	/// level is flagged IsSlowDefense.
	/// </summary>
	const float AsteroidDefenseDelay = 3f;
	const float SlowAsteroidDefenseDelay = 5f;

	/// <summary>
	/// Slots keyed by prime value, used instead of computed positions in defense levels. SpawnPrime
	/// looks each prime up here by value, including the 0 and 1 spawned in the final-boss sequence,
	/// so a value with no key throws KeyNotFoundException.
	/// </summary>
	static readonly Dictionary<int, Vector2> DefensePrimeLocations = new Dictionary<int, Vector2> {
		{ 0,  new Vector2(-3f,    -4.7f)  },
		{ 1,  new Vector2( 3f,    -4.7f)  },
		{ 2,  new Vector2(-1.5f,  -5.55f) },
		{ 3,  new Vector2( 0f,    -4.7f)  },
		{ 5,  new Vector2( 1.5f,  -5.55f) },
	};

	/// <summary>
	/// Ordered pair of ship object and touched object, used as the key of blockedCollisions so the
	/// same pair can be recognised again within the block window.
	/// </summary>
	struct Hit
	{
		public readonly GameObject Obj1;
		public readonly GameObject Obj2;

		public Hit(GameObject obj1, GameObject obj2)
		{
			this.Obj1 = obj1;
			this.Obj2 = obj2;
		}
	}

	/// <summary>
	/// Stage of the defense and final-boss flow. Update moves None to MothershipSpawned once the
	/// camera arrives, and then to OneSpawned when the final boss loses its shield. The zero-spawn
	/// and victory coroutines set the last two values and check them to avoid running twice.
	/// </summary>
	enum DefenseState
	{
		None,
		MothershipSpawned,
		OneSpawned,
		ZeroSpawned,
		PlayVictoryAnimation,
	}

	readonly ActionLevel level;
	readonly int levelIndex;
	readonly bool isFinalLevel;
	/// <summary>
	/// Maps each ship/object pair to the level time at which its block ends; CanCollideWith fills
	/// it and Update purges expired entries.
	/// </summary>
	readonly Dictionary<Hit, float> blockedCollisions = new Dictionary<Hit, float>();
	/// <summary>
	/// Defense asteroids created inactive by AddAsteroid and released one at a time by Update; a
	/// level only counts as won once this list is empty.
	/// </summary>
	readonly List<Number> defenseAsteroids = new List<Number>();

	/// <summary>
	/// Prime value mapped to the local position of its power-up slot, so a prime the ship drops can
	/// be put back where it was spawned.
	/// </summary>
	Dictionary<int, Vector2> primeLocations;
	List<Ship> ships;
	FinalBoss finalBoss;
	TextMesh dialogText;
	/// <summary>
	/// Seconds before the first queued defense asteroid is released.
	/// </summary>
	float timeUntilNextAsteroid = 2;
	float timeSinceLevelStarted;
	DefenseState state = DefenseState.None;
	/// <summary>
	/// Pool of composite values still to be handed out; GenerateComposite rebuilds it whenever it
	/// runs empty.
	/// </summary>
	HashSet<int> availableComposites;

	public ActionRules(ActionLevel level, int levelIndex, bool isFinalLevel)
	{
		this.level = level;
		this.levelIndex = levelIndex;
		this.isFinalLevel = isFinalLevel;

		this.availableComposites = new HashSet<int>();
	}

	/// <summary>
	/// Each ship found gets 1.7 s of invulnerability. The boss is created before the features loop
	/// because AddAsteroid on final-boss levels attaches every asteroid to finalBoss as an orbiter.
	/// </summary>
	void ILevelRules.Setup(LevelState state)
	{
		this.ships = UnityEngine.Object.FindObjectsOfType<Ship>().ToList();
		foreach (var ship in this.ships)
		{
			ship.MakeInvulnerableFor(1.7f);
		}

		if (this.level.LevelBossType != BossType.None)
		{
			var bossName = String.Empty;
			switch (this.level.LevelBossType)
			{
				case BossType.FinalBoss:
					this.finalBoss = state.AddPrefab("FinalBoss", new Vector3(0f, 0.5f, 0f)).GetComponent<FinalBoss>();
					var number = this.finalBoss.GetComponent<Number>();
					number.CheckDerrivedState();
					this.finalBoss.transform.Find("Label").GetComponent<TextMesh>().text = String.Empty;
					bossName = "UNDEFINED";
					this.finalBoss.GetComponent<Number>().RewardValue = 5;
					break;

				case BossType.Speedball:
					// The fixed value 9000 is passed as requiredValue, so the Speedball does not
					// draw from the composite pool.
					this.AddAsteroid(state, "Speedball", fast: true, requiredValue: 9000); 
					bossName = "BIG 9000";
					break;

				case BossType.Bombatron:
					var bombatron = state.AddPrefab("Bombatron", new Vector3(0f, 0f, 0f)).GetComponent<Bombatron>();
					bombatron.SetPrimes(this.level.Primes);
					bombatron.GetComponent<Number>().RewardValue = 5;
					bossName = "BOMBATRON";
					break;
			}

			var alert = state.AddPrefab("BossAlert", Vector3.zero).GetComponent<BossAlert>();
			alert.BossName = bossName;
		}
		// Each key is a feature flag set and its value is how many to spawn. The Fast bit is
		// masked off before matching, so Asteroids|Fast spawns fast plain asteroids, and a key
		// that matches no case once Fast is removed spawns nothing.
		foreach (var kvp in this.level.Features)
		{
			for (int i = kvp.Value; i > 0; i--)
			{
				var fast = (kvp.Key & ActionFeature.Fast) != 0;
				switch (kvp.Key & ~ActionFeature.Fast)
				{
					case ActionFeature.Asteroids:
						this.AddAsteroid(state, "Asteroid", fast, Maybe.Nothing);
						break;
					case ActionFeature.ArmoredAsteroids:
						this.AddAsteroid(state, "ArmoredAsteroid", fast, Maybe.Nothing);
						break;
					case ActionFeature.Lasers:
						this.AddAsteroid(state, "LaserShooter", fast, Maybe.Nothing);
						break;
					case ActionFeature.Shooters:
						this.AddAsteroid(state, "BulletShooter", fast, Maybe.Nothing);
						break;
					case ActionFeature.DoubleShooters:
						this.AddAsteroid(state, "DoubleShooter", fast, Maybe.Nothing);
						break;
					case ActionFeature.Bombs:
						// Bombs start at value 1; the ship multiplies them up in
						// NumberCollidedWithOther.
						this.AddAsteroid(state, "BombAsteroid", fast, requiredValue: 1);
						break;
					case ActionFeature.FullyShieldedAsteroids:
						this.AddAsteroid(state, "FullyShieldedAsteroid", fast, Maybe.Nothing);
						break;
					case ActionFeature.FullyShieldedShooters:
						this.AddAsteroid(state, "FullyShieldedShooter", fast, Maybe.Nothing);
						break;
				}
			}
		}
		if (this.level.IsDefense)
		{
			// With the top bound off, asteroids released in Update at y = 10 can drift down into
			// the field.
			state.transform.Find("Bounds_Top").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Ships are looked up again here rather than reusing the list from Setup. The first ship then
	/// has its held value reset and regains one shield if it is below the maximum.
	/// </summary>
	void ILevelRules.Start(LevelState state)
	{
		state.gameObject.SetActive(true);
		this.ships = UnityEngine.Object.FindObjectsOfType<Ship>().ToList();
		// A negative value means no prime is held; the pickup code destroys a picked prime,
		// instead of returning one to its slot, when the previous value is negative.
		this.ships.First().Value = -1;
		EventsIntegration.startStage (this.levelIndex.ToString(), "0", "0", "0", "0");
		state.GameModeState.PlaySound("AdvanceToNextStage", 1f);
		if (this.ships.First().HealthBar.CurrentShields < this.ships.First().HealthBar.MaxShields)
		{
			state.GameModeState.PlaySound("HealthGained", 1f);
			this.ships.First().HealthBar.CurrentShields++;
		}
		if (this.level.LevelTutorialType != TutorialType.None)
		{
			var tutorialText = state.transform.Find("TutorialText").GetComponent<TextMesh>();
			tutorialText.text = "Pick up the prime";
			tutorialText.gameObject.SetActive(true);
		}
		if (this.level.LevelBossType != BossType.None)
		{
			// The coroutine is run on the LevelState component because this rules class is not a
			// MonoBehaviour.
			state.StartCoroutine(this.PlayBossIntro());
		}
		if (this.level.IsDefense)
		{
			if (this.level.LevelBossType == BossType.None)
			{
				state.AddPrefab("DefendMothershipText", new Vector3(0f, -2f, 0.5f));
			}
		}
		else
		{
			// Non-defense stages without a boss reuse the text prefab to show a 1-based stage
			// number, e.g. levelIndex 4 shows "Stage 5".
			if (this.level.LevelBossType == BossType.None)
			{
				var text = state.AddPrefab("DefendMothershipText", new Vector3(0f, -2f, 0.5f)).GetComponent<TextMesh>();
				text.text = "Stage " + (this.levelIndex + 1);
			}
		}
		// Defense levels spawn their primes later, in Update, once the camera has reached its
		// target.
		if (!this.level.IsDefense)
		{
			this.SpawnPrimes(state);
		}
	}

	IEnumerator PlayBossIntro()
	{
		yield return new WaitForSeconds(2f);
		this.ships.First().GetComponent<AudioSource>().Play("BossLaugh");
	}

	/// <summary>
	/// Builds every product of FactorCount primes, repeats allowed, then draws one at random
	/// without replacement. For example, with primes {2,3} and FactorCount 2 the rounds give {2,3}
	/// and then {4,6,9}, where 6 appears once because the pool is a HashSet. If FactorCount is 1 or
	/// less the pool is just the primes. Each round only extends the survivors of the previous
	/// round.
	/// </summary>
	int GenerateComposite()
	{
		if (this.availableComposites.Count == 0)
		{
			var composites = new HashSet<int>();
			foreach (var prime in this.level.Primes)
			{
				composites.Add(prime);
			}
			for (int i = 1; i < this.level.FactorCount; i++)
			{
				var newComposites = new HashSet<int>();
				foreach (var composite in composites)
				{
					foreach (var prime in this.level.Primes)
					{
						var newComposite = composite * prime;
						// With SquaresOnly there is no 100 cap; a product survives only if it is a
						// whole power of the prime just multiplied in. For example, 2·2 = 4 gives
						// log₂4 = 2 and is kept, while 2·3 = 6 gives log₃6 ≈ 1.63 and is dropped.
						if (this.level.SquaresOnly)
						{
							var exponent = Mathf.Log(newComposite, prime);
							if (exponent == (int)exponent)
							{
								newComposites.Add(newComposite);
							}
						}
						else
						{
							// Without SquaresOnly, products above 100 are dropped and never
							// extended further.
							if (newComposite <= 100)
							{
								newComposites.Add(newComposite);
							}
						}
					}
				}
				composites = newComposites;
			}
			this.availableComposites = composites;
		}
		// The integer Random.Range excludes its upper bound, so every index in the pool can be
		// chosen; the pool must be non-empty here for ElementAt to find an element.
		var nextComposite = this.availableComposites.ElementAt(UnityEngine.Random.Range(0, this.availableComposites.Count));
		this.availableComposites.Remove(nextComposite);
		return nextComposite;
	}

	/// <summary>
	/// Takes its value from requiredValue when given, otherwise from the composite pool. It spawns
	/// the prefab at a random position, tags it as an asteroid with zero drag, a drift speed, a
	/// bouncy material and a prefab-specific size, and then applies boss- and defense-specific
	/// overrides.
	/// </summary>
	void AddAsteroid(LevelState state, string prefab, bool fast, Maybe<int> requiredValue)
	{
		int value;
		if (requiredValue.HasValue)
		{
			value = requiredValue.Value;
		}
		else
		{
			value = this.GenerateComposite();
		}
		var asteroid = state.AddPrefab(prefab, GenerateRandomPosition()).GetComponent<Number>();
		asteroid.Start();
		asteroid.Value = value;
		asteroid.Tags = NumberTags.Asteroid;
		asteroid.GetComponent<Rigidbody>().drag = 0f;
		if (fast)
		{
			asteroid.TargetSpeed = DriftFastSpeed;
		}
		else
		{
			asteroid.TargetSpeed = DriftSlowSpeed;
		}
		asteroid.GetComponent<Collider>().material = Resources.Load<PhysicMaterial>("PhysicsMaterials/Bouncy");
		asteroid.Size = 1f;
		if (prefab == "LaserShooter" || prefab == "TetheredLaser")
		{
			asteroid.Size = 0.9f;
		}
		if (prefab == "BombAsteroid")
		{
			asteroid.Size = 0.5f;
		}
		// In Bombatron levels only bombs keep a drift speed. In final-boss levels every asteroid
		// loses its drift speed and orbits the boss. In defense levels without a boss the asteroid
		// is hidden and queued for Update to release.
		switch (this.level.LevelBossType)
		{
			case BossType.Bombatron:
				if (prefab != "BombAsteroid")
				{
					asteroid.TargetSpeed = Maybe.Nothing;
				}
				break;
			case BossType.FinalBoss:
				asteroid.TargetSpeed = Maybe.Nothing;
				this.finalBoss.AddOrbiter(asteroid);
				break;
			case BossType.None:
				if (this.level.IsDefense)
				{
					asteroid.gameObject.SetActive(false);
					this.defenseAsteroids.Add(asteroid);
				}
				break;
		}
		// RewardValue is the number of coins PlayCompletedFactorAnimation pays out; listed prefabs
		// are overridden here and the rest keep their prefab default.
		if (prefab == "Bombatron" || prefab == "Speedball" || prefab == "FinalBoss")
		{
			asteroid.RewardValue = 5;
		}
		if (prefab == "FullyShieldedAsteroid")
		{
			asteroid.RewardValue = 2;
		}
	}

	/// <summary>
	/// Splits the primes between the two side columns, with the extra one going right: 5 primes
	/// give leftCount 2 and rightCount 3. Tutorial levels stack every prime at (0, 0.5).
	/// </summary>
	void SpawnPrimes(LevelState state)
	{
		var leftCount = this.level.Primes.Length / 2;
		var rightCount = this.level.Primes.Length - leftCount;
		// Non-defense levels start a fresh dictionary on each call; SpawnPrime fills it as primes
		// are placed.
		this.primeLocations = this.level.IsDefense ? DefensePrimeLocations : new Dictionary<int, Vector2>();
		for (int i = 0; i < this.level.Primes.Length; i++)
		{
			var prime = this.level.Primes[i];
			var position = this.level.LevelTutorialType != TutorialType.None
				? new Vector3(0f, 0.5f, 0f)
				: GenerateFixedPosition(i, leftCount, rightCount);
			this.SpawnPrime(state, prime, position);
		}
	}
	/// <summary>
	/// In defense levels the position argument is ignored and the slot comes from the static table
	/// by prime value. Otherwise the given position is recorded under the prime, so a caller that
	/// omits it records the origin.
	/// </summary>
	Number SpawnPrime(LevelState state, int prime, Vector2 position = default(Vector2))
	{
		var number = state.AddNumber(prime, NumberTags.PowerUp);
		number.transform.localPosition = this.level.IsDefense
			? this.primeLocations[prime]
			: (this.primeLocations[prime] = position);
		// A trigger collider lets the ship pass through the power-up instead of bouncing off it.
		number.GetComponent<Collider>().isTrigger = true;
		number.Size = 0.5f;
		return number;
	}

	/// <summary>
	/// x spans the full width and y runs from the bottom to 2 units below the top; the whole
	/// vector, z = 0, is then scaled by 0.9 toward the origin.
	/// </summary>
	static Vector3 GenerateRandomPosition()
	{
		return new Vector3(
			UnityEngine.Random.Range(Platform.Current.LogicalBounds.xMin, Platform.Current.LogicalBounds.xMax),
			UnityEngine.Random.Range(Platform.Current.LogicalBounds.yMin, Platform.Current.LogicalBounds.yMax - TopMargin)) * 0.9f;
	}
	/// <summary>
	/// Columns sit 0.2 inside the left and right edges, and the k-th of n primes on a side is
	/// placed (k+1)/(n+1) of the way up the usable height. For example, with yMin −5 and height 8,
	/// k = 0 of 3 gives 0.25·8 − 5 = −3, which becomes −2.7 after the 0.9 scale.
	/// </summary>
	static Vector3 GenerateFixedPosition(int index, int leftCount, int rightCount)
	{
		var isLeft = index < leftCount;
		var count = isLeft ? leftCount : rightCount;
		var height = Platform.Current.LogicalBounds.yMax - TopMargin - Platform.Current.LogicalBounds.yMin;
		if (!isLeft)
		{
			index -= leftCount;
		}
		return new Vector3(
			isLeft ? (Platform.Current.LogicalBounds.xMin + 0.2f) : (Platform.Current.LogicalBounds.xMax - 0.2f),
			((index + 1f) / (count + 1f)) * height + Platform.Current.LogicalBounds.yMin) * 0.9f;
	}
	/// <summary>
	/// Clamps a position to the same region that random spawns use, but without the 0.9 scaling.
	/// </summary>
	public static Vector3 CoerceToPlayArea(Vector3 pos)
	{
		pos.x = Mathf.Clamp(pos.x, Platform.Current.LogicalBounds.xMin, Platform.Current.LogicalBounds.xMax);
		pos.y = Mathf.Clamp(pos.y, Platform.Current.LogicalBounds.yMin, Platform.Current.LogicalBounds.yMax - TopMargin);
		return pos;
	}

	/// <summary>
	/// Handles two pairings, checked in either argument order. A bomb meeting its own
	/// FullyShieldedAsteroid target destroys that target with a reward and is recycled as a fresh
	/// value-1 bomb. A bomb meeting its Bombatron BossTarget damages the boss and is itself
	/// destroyed.
	/// </summary>
	void ILevelRules.NumberCollidedWithNumber(LevelState state, Number left, Number right)
	{
		var bomb = Maybe<Bomb>.Nothing;
		var bombTarget = Maybe<FullyShieldedAsteroid>.Nothing;
		var bombatron = Maybe<Bombatron>.Nothing;
		if (left.GetComponent<Bomb>() != null && right.GetComponent<FullyShieldedAsteroid>() != null)
		{
			bomb = left.GetComponent<Bomb>();
			bombTarget = right.GetComponent<FullyShieldedAsteroid>();
		}
		else if (right.GetComponent<Bomb>() != null && left.GetComponent<FullyShieldedAsteroid>() != null)
		{
			bomb = right.GetComponent<Bomb>();
			bombTarget = left.GetComponent<FullyShieldedAsteroid>();
		}
		// Only the asteroid the bomb is aimed at counts; a bomb touching another shielded asteroid
		// does nothing here.
		if (bomb.HasValue && bombTarget.HasValue && (bomb.Value.Target.HasValue && bomb.Value.Target.Value == bombTarget))
		{
			this.ships.First().GetComponent<AudioSource>().Play("BaseDestroyed", volume: 5f);
			var explosion = state.AddPrefab("Explosions/BombExplosion", default(Vector3));
			explosion.transform.position = bomb.Value.transform.position;
			explosion.transform.localScale = Vector3.one * 0.1f;
			// Target and Timer are cleared first because OnBoundsExited only relaunches bombs that
			// have neither Target nor BossTarget.
			bomb.Value.Target = Maybe.Nothing;
			bomb.Value.Timer = Maybe.Nothing;
			bomb.Value.GetComponent<Number>().Value = 1;
			bomb.Value.GetComponent<Collider>().isTrigger = false;
			this.OnBoundsExited(state, bomb.Value.GetComponent<Number>());
			state.StartCoroutine(this.PlayCompletedFactorAnimation(state, bombTarget.Value.GetComponent<Number>()));
		}
		if (left.GetComponent<Bomb>() != null && right.GetComponent<Bombatron>() != null)
		{
			bomb = left.GetComponent<Bomb>();
			bombatron = right.GetComponent<Bombatron>();
		}
		else if (right.GetComponent<Bomb>() != null && left.GetComponent<Bombatron>() != null)
		{
			bomb = right.GetComponent<Bomb>();
			bombatron = left.GetComponent<Bombatron>();
		}
		// The boss pays out its reward only once IsDead reports true after this hit; clearing
		// BossTarget keeps the bomb from counting twice before it is destroyed.
		if (bomb.HasValue && bombatron.HasValue && (bomb.Value.BossTarget.HasValue && bomb.Value.BossTarget.Value == bombatron))
		{
			bombatron.Value.Damage();
			if (bombatron.Value.IsDead())
			{
				state.StartCoroutine(this.PlayCompletedFactorAnimation(state, bombatron.Value.GetComponent<Number>()));
			}
			bomb.Value.BossTarget = Maybe.Nothing;
			this.ships.First().GetComponent<AudioSource>().Play("BaseDestroyed", volume: 5f);
			var explosion = state.AddPrefab("Explosions/BombExplosion", default(Vector3));
			explosion.transform.position = bomb.Value.transform.position;
			explosion.transform.localScale = Vector3.one * 0.1f;
			UnityEngine.Object.Destroy(bomb.Value.gameObject);
		}
	}
	/// <summary>
	/// Resolves a number touching something that is not a number, checked in order: ship,
	/// mothership, shockwave, and finally a bomb entering the central collider.
	/// </summary>
	void ILevelRules.NumberCollidedWithOther(LevelState state, Number number, Collider collider)
	{
		var ship = collider.GetComponent<Ship>();
		if (ship != null)
		{
			// Debounce: a ship/object pair handled once is ignored for the next 0.15 s, so
			// repeated contact callbacks do not divide or damage twice.
			if (!this.CanCollideWith(ship, number.gameObject))
			{
				return;
			}
			// Picking up a prime swaps it with the one the ship holds. For example, if the ship
			// holds 3 and touches 5, the ship takes 5 and this object becomes 3 and moves back to
			// primeLocations[3] at z −0.3, which must contain that key.
			if (number.Tags.HasFlag(NumberTags.PowerUp))
			{
				if (number.Tags.HasFlag(NumberTags.PowerUp))
				{
					Logger.Log(LogEvent.FactorPickedUp, number.Value);
					var hitParticles = state.AddPrefab("HitParticles", default(Vector3));
					hitParticles.transform.position = number.transform.position;
					ship.GetComponent<AudioSource>().Play("PrimeSelected");
					var destroyedPrimeValue = ship.Value;
					ship.Value = number.Value;
					if (destroyedPrimeValue < 0)
					{
						UnityEngine.Object.Destroy(number.gameObject);
					}
					else
					{
						number.Value = destroyedPrimeValue;
						number.transform.parent = state.transform;
						number.transform.localPosition = Utility.WithZ(this.primeLocations[destroyedPrimeValue], -0.3f);
					}
					// In the Basic tutorial, each pickup made while no asteroid-tagged number
					// remains spawns the level's explicit asteroid values again as slow asteroids.
					if (this.level.LevelTutorialType == TutorialType.Basic)
					{
						var tutorialText = state.transform.Find("TutorialText").GetComponent<TextMesh>();
						tutorialText.text = "Divide the composites";
						if (this.level.ExplicitAsteroids.HasValue && state.GetComponentsInChildren<Number>().Where(x => (x.Tags & NumberTags.Asteroid) == NumberTags.Asteroid).Count() == 0)
						{
							foreach (var i in this.level.ExplicitAsteroids.Value)
							{
								this.AddAsteroid(state, "Asteroid", fast: false, requiredValue: i);
							}
						}
					}
					// The Bomb tutorial ignores bombs when counting asteroids, and for each
					// explicit value spawns a shielded asteroid plus a value-1 bomb.
					if (this.level.LevelTutorialType == TutorialType.Bomb)
					{
						var tutorialText = state.transform.Find("TutorialText").GetComponent<TextMesh>();
						tutorialText.text = "Build up the bombs";
						if (this.level.ExplicitAsteroids.HasValue && state.GetComponentsInChildren<Number>().Where(x => (x.Tags & NumberTags.Asteroid) == NumberTags.Asteroid && x.GetComponent<Bomb>() == null).Count() == 0)
						{
							foreach (var i in this.level.ExplicitAsteroids.Value)
							{
								this.AddAsteroid(state, "FullyShieldedAsteroid", fast: false, requiredValue: i);
								this.AddAsteroid(state, "BombAsteroid", fast: false, requiredValue: 1);
							}
						}
					}
				}
				return;
			}

			var armored = number.GetComponent<ArmoredAsteroid>();
			var fullyShielded = number.GetComponent<FullyShieldedAsteroid>();
			var bulletShooter = number.GetComponent<BulletShooter>();
			var doubleShooter = number.GetComponent<DoubleShooter>();
			var bomb = number.GetComponent<Bomb>();
			var bombatron = number.GetComponent<Bombatron>();
			
			// On final-boss levels, a value-1 number touched while holding 1 starts the zero-spawn
			// sequence, and touched while holding 0 starts the victory sequence; neither case
			// divides or bounces.
			if ((this.level.LevelBossType == BossType.FinalBoss && number.Value == 1) && (ship.Value == 0 || ship.Value == 1))
			{
				state.AddPrefab("HitParticles", number.transform.localPosition);
				if (ship.Value == 1)
				{
					ship.GetComponent<AudioSource>().Play("Factor1");
					state.StartCoroutine(this.PlayZeroSpawnAnimation(state));
				}
				else if (ship.Value == 0)
				{
					state.StartCoroutine(this.PlayVictoryAnimation(state));
				}
				return;
			}
			else if (ship.Value > 1 && number.Value % ship.Value == 0 || bomb != null)
			{
				// Every shield-type component present must allow approach from the ship's
				// position; a single refusal leads to the bounce-and-damage path below.
				if (armored == null || armored.CanApproachFrom(ship.transform.position))
				{
					if (fullyShielded == null || fullyShielded.CanApproachFrom(ship.transform.position))
					{
						if (bulletShooter == null || bulletShooter.CanApproachFrom(ship.transform.position))
						{
							if (doubleShooter == null || doubleShooter.CanApproachFrom(ship.transform.position))
							{
								if (bombatron == null || bombatron.CanApproachFrom(ship.transform.position))
								{
									// If the ship is not slicing, the method returns without
									// dividing, bouncing or taking damage.
									if (ship.IsSlicing(number))
									{
										var numberDescription = string.Format("{0} / {1} => {2} ({3})", number.Value, ship.Value, number.Value / ship.Value, number.GetDescriptionForLogging());
										state.AddPrefab("HitParticles", number.transform.localPosition);
										if (bomb != null)
										{
											// Only unarmed bombs grow, and only while the product
											// stays at or below 121. For example, 11·11 = 121 is
											// allowed, while a bomb of 25 hit with 5 stays at 25
											// but still logs and plays the sound.
											if (ship.Value > 1 && !bomb.Target.HasValue && !bomb.BossTarget.HasValue)
											{
												if (number.Value * ship.Value <= 121)
												{
													number.Value = number.Value * ship.Value;
												}

												Logger.Log(LogEvent.EnemyDamaged, numberDescription);
												ship.GetComponent<AudioSource>().Play("Factor1", 2f);
											}
										}
										else
										{
											// Integer division: 12/3 = 4 leaves a damaged
											// asteroid, while 6/3 = 2 is prime and destroys it
											// with a reward.
											number.Value = number.Value / ship.Value;
											if (number.IsPrime)
											{
												Logger.Log(LogEvent.EnemyDestroyed, numberDescription);
												if (number.GetComponent<LaserShooter>() != null)
												{
													ship.GetComponent<AudioSource>().Play("LaserDestroyed");
												}
												state.StartCoroutine(this.PlayCompletedFactorAnimation(state, number));
											}
											else
											{
												Logger.Log(LogEvent.EnemyDamaged, numberDescription);
												ship.GetComponent<AudioSource>().Play("Factor1", 2f);
											}
										}
									}
									return;
								}
							}
						}
					}
				}
			}
			// Reached by any failed division or refused approach: the ship always bounces, takes
			// damage unless invulnerable, and an armored asteroid is told it was hit.
			ship.BounceOffOf(number);
			if (!ship.IsInvulnerable)
			{
				var numberDescription = string.Format("{0} / {1} => NOPE ({2})", number.Value, ship.Value, number.GetDescriptionForLogging());
				ship.TakeDamage(loseControl: true, reason: numberDescription);
			}
			if (armored != null)
			{
				armored.HitByShip();
			}
			return;
		}

		// Any non-power-up number reaching the mothership or one of its children loses the
		// defense.
		var mothership = Utility.GetComponentInParents<Mothership>(collider.transform);
		if (mothership != null && !number.Tags.HasFlag(NumberTags.PowerUp))
		{
			state.StartCoroutine(this.PlayDefenseLostAnimation(state, number));
			return;
		}
		var shockwave = collider.GetComponent<Shockwave>();
		if (shockwave != null)
		{
			var bombatron = number.GetComponent<Bombatron>();
			// AffectedNumbers.Add is evaluated last, so a number is recorded only when every other
			// condition holds, and the division proceeds only if Add returns true.
			if (!number.Tags.HasFlag(NumberTags.PowerUp) && bombatron == null && number.Value % shockwave.Value == 0 && shockwave.AffectedNumbers.Add(number))
			{
				var numberDescription = string.Format("{0} / {1} => {2} ({3})", number.Value, shockwave.Value, number.Value / shockwave.Value, number.GetDescriptionForLogging());
				state.AddPrefab("HitParticles", number.transform.localPosition);
				number.Value = number.Value / shockwave.Value;
				if (number.IsPrime)
				{
					Logger.Log(LogEvent.EnemyDestroyed, numberDescription);
					if (number.GetComponent<LaserShooter>() != null)
					{
						shockwave.Ship.GetComponent<AudioSource>().Play("LaserDestroyed");
					}
					state.StartCoroutine(this.PlayCompletedFactorAnimation(state, number));
				}
				else
				{
					Logger.Log(LogEvent.EnemyDamaged, numberDescription);
					shockwave.Ship.GetComponent<AudioSource>().Play("Factor1", 2f);
				}
			}
		}
		// Restores collisions with the bounds that OnBoundsExited turned off, once a relaunched
		// bomb has reached the central area.
		if (number.GetComponent<Bomb>() != null && collider == state.CentralCollider)
		{
			foreach (var bound in state.Bounds)
			{
				Physics.IgnoreCollision(number.GetComponent<Collider>(), bound, false);
			}
		}
	}
	/// <summary>
	/// Explodes the bomb and fires 12 bullets outward at 30° steps (i/12 · 360°). In Bombatron
	/// levels the bomb is destroyed; elsewhere it is handed to OnBoundsExited to be relaunched.
	/// </summary>
	public void OnBombExpired(LevelState state, Bomb bomb)
	{
		this.ships.First().GetComponent<AudioSource>().Play("BaseDestroyed", volume: 5f);
		var explosion = state.AddPrefab("Explosions/BombExplosion", default(Vector3));
		explosion.transform.position = bomb.transform.position;
		explosion.transform.localScale = Vector3.one * 0.1f;
		var halo = 12;
		for (var i = 0; i < halo; i++)
		{
			var bullet = state.AddPrefab("Bullet", default(Vector3));
			// Parenting to the bomb first places and rotates the bullet relative to the bomb.
			// Re-parenting to the level through transform.parent keeps that world pose.
			bullet.transform.parent = bomb.transform;
			bullet.transform.localPosition = new Vector3(0f, 0f, 0.1f);
			bullet.transform.localEulerAngles = new Vector3(0f, 0f, i / (float)halo * 360f);
			bullet.transform.parent = state.transform;
			Physics.IgnoreCollision(bullet.GetComponent<Collider>(), bomb.GetComponent<Collider>());
		}
		if (this.level.LevelBossType == BossType.Bombatron)
		{
			UnityEngine.Object.Destroy(bomb.gameObject);
		}
		else
		{
			this.OnBoundsExited(state, bomb.GetComponent<Number>());
		}
	}
	/// <summary>
	/// Relaunches an unarmed bomb from outside the field. It picks an angle in 1.75π–2.25π (right
	/// side) or 0.75π–1.25π (left side), puts the bomb 9 units from the level origin along that
	/// angle, and aims it back through the centre. For example, an angle of 2π places it at (9,0,0)
	/// heading along −x.
	/// </summary>
	public void OnBoundsExited(LevelState state, Number number)
	{
		if (number.GetComponent<Bomb>() != null && !number.GetComponent<Bomb>().Target.HasValue && !number.GetComponent<Bomb>().BossTarget.HasValue)
		{
			var orientation = 0f;
			if (UnityEngine.Random.Range(0f, 1f) >= 0.5f)
			{
				orientation = (1.75f + UnityEngine.Random.Range(0, 0.5f)) * Mathf.PI;
			}
			else
			{
				orientation = (0.75f + UnityEngine.Random.Range(0, 0.5f)) * Mathf.PI;
			}
			number.transform.localPosition = new Vector3(Mathf.Cos(orientation), Mathf.Sin(orientation), 0f) * 9f;
			// TransformDirection converts the local direction to world space; the 0.1 factor has
			// no effect once the vector is normalized. TargetSpeed must have a value here.
			var dir = number.transform.parent.TransformDirection(Mathf.Cos(orientation + Mathf.PI), Mathf.Sin(orientation + Mathf.PI), 0f) * 0.1f;
			number.GetComponent<Rigidbody>().velocity = dir.normalized * number.GetComponent<Number>().TargetSpeed.Value * Time2.IndependentTimeScale;
			foreach (var bound in state.Bounds)
			{
				Physics.IgnoreCollision(number.GetComponent<Collider>(), bound);
			}
		}
	}
	/// <summary>
	/// Position and reward are read before the number is destroyed. Coins are spaced so the whole
	/// payout takes about 0.5 s: a reward of 5 gives 0.1 s between coins. A reward of 0 skips the
	/// loop.
	/// </summary>
	IEnumerator PlayCompletedFactorAnimation(LevelState state, Number number)
	{
		var positionToSpawn = number.transform.position;
		var faktronsToReward = number.RewardValue;
		UnityEngine.Object.Destroy(number.gameObject);
		for (int i = 0; i < faktronsToReward; i ++)
		{
			var coin = state.AddPrefab("FaktrCoin", default(Vector3));
			coin.transform.position = positionToSpawn;
			this.ships.First().GetComponent<AudioSource>().Play("PointEarned", volume: 0.25f);
			yield return new WaitForSeconds(1f / faktronsToReward * 0.5f);
			PlayerData.Instance.Factrons++;
		}
		yield return new WaitForSeconds(0.5f);
		// Wins once every remaining number is prime or a bomb and no queued defense asteroid is
		// left.
		if (state.Numbers.All(n => n.IsPrime || n.GetComponent<Bomb>() != null) && this.defenseAsteroids.Count == 0)
		{
			state.IsWon = true;
		}
	}
	/// <summary>
	/// The offending number is always destroyed, but IsLost makes the explosion and lose-menu
	/// sequence run only once even if several numbers reach the mothership.
	/// </summary>
	IEnumerator PlayDefenseLostAnimation(LevelState state, Number number)
	{
		this.ships.First().GetComponent<AudioSource>().Play("BossDestroyed", volume: 5f);
		state.AddPrefab("HitParticles", number.transform.localPosition);
		UnityEngine.Object.Destroy(number.gameObject);
		if (!state.IsLost)
		{
			state.IsLost = true;
			yield return new WaitForSeconds(0.5f);
			var mothership = UnityEngine.Object.FindObjectOfType<Mothership>();
			this.ships.First().GetComponent<AudioSource>().Play("BaseDestroyed", volume: 5f);
			var portalExplosion = state.AddPrefab("Explosions/ShockwaveExplosion", default(Vector3));
			portalExplosion.transform.position = mothership.transform.position + new Vector3(0f, 0f, -1f);
			yield return new WaitForSeconds(0.4f);
			UnityEngine.Object.Destroy(mothership.gameObject);
			foreach (var num in state.Numbers)
			{
				if (num.IsPrime)
				{
					UnityEngine.Object.Destroy(num.gameObject);
				}
			}
			yield return new WaitForSeconds(1.6f);
			Logger.Log(LogEvent.LevelEnded, "lost (failed defense)");
			state.GameModeState.ShowLoseMenu(this.levelIndex + 1);
			TitleMenu.MenuToStartAt = MainMenu.Upgrades;
		}
	}
	/// <summary>
	/// Taunts the player, then has the mothership deploy a prime 1; in defense levels SpawnPrime
	/// places it using key 1 of the defense slot table.
	/// </summary>
	IEnumerator PlayOneSpawnAnimation(LevelState state)
	{
		yield return new WaitForSeconds(0.5f);
		this.DisplayText(state, "YOU CANNOT FACTOR ME!", true);
		yield return new WaitForSeconds(1f);
		var mothership = UnityEngine.Object.FindObjectOfType<Mothership>();
		mothership.Deploy(new Number[] { this.SpawnPrime(state, 1) });
	}
	IEnumerator PlayZeroSpawnAnimation(LevelState state)
	{
		// The state is set before the first yield, so overlapping contacts during the delay cannot
		// start a second copy.
		if (this.state == DefenseState.ZeroSpawned)
		{
			yield break;
		}
		this.state = DefenseState.ZeroSpawned;
		yield return new WaitForSeconds(0.5f);
		this.DisplayText(state, "HA HA HA!");
		this.ships.First().GetComponent<AudioSource>().Play("BossLaugh");
		yield return new WaitForSeconds(2f);
		var mothership = UnityEngine.Object.FindObjectOfType<Mothership>();
		mothership.Deploy(new Number[] { this.SpawnPrime(state, 0) });
		this.DisplayText(state, "OH NO... WHAT IS THAT!?", true);
	}
	/// <summary>
	/// Guarded by its state value like the zero-spawn sequence. It freezes every ship and runs the
	/// glitch and explosion sequence, setting IsWon about 7.9 s after it starts (0.5 + 2 + 2 + 0.4
	/// + 3).
	/// </summary>
	IEnumerator PlayVictoryAnimation(LevelState state)
	{
		if (this.state == DefenseState.PlayVictoryAnimation)
		{
			yield break;
		}
		this.state = DefenseState.PlayVictoryAnimation;
		foreach (var ship in this.ships)
		{
			ship.IsPlayerControllable = false;
			ship.GetComponent<Rigidbody>().velocity = Vector3.zero;
		}
		yield return new WaitForSeconds(0.5f);
		this.finalBoss.IsGlitching = true;
		this.DisplayText(state, "<UNINTELLIGIBLE>", true);
		state.GameModeState.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sound/BossGlitching");
		state.GameModeState.GetComponent<AudioSource>().Play();
		yield return new WaitForSeconds(2f);
		this.DisplayText(state, "ERROR: CANNOT DIVIDE BY ZERO", true);
		yield return new WaitForSeconds(2f);
		state.AddPrefab("Explosions/ShockwaveExplosion", this.finalBoss.transform.localPosition);
		this.ships.First().GetComponent<AudioSource>().Play("BossDestroyed");
		yield return new WaitForSeconds(0.4f);
		state.GameModeState.GetComponent<AudioSource>().Stop();
		UnityEngine.Object.Destroy(this.finalBoss.gameObject);
		yield return new WaitForSeconds(3f);
		state.IsWon = true;
		Logger.Log(LogEvent.LevelEnded, "won (final boss)");
		state.GameModeState.StartVictoryAnimation();
		state.gameObject.SetActive(false);
		state.GameModeState.GameUIFollower.gameObject.SetActive(false);
	}
	/// <summary>
	/// Shows the lose menu after 2 s and chooses the title menu to return to based on whether
	/// upgrades are enabled.
	/// </summary>
	IEnumerator PlayShipExplodeAnimation(LevelState state)
	{
		yield return new WaitForSeconds(2f);
		state.GameModeState.ShowLoseMenu(this.levelIndex + 1);
		if (PlayerData.Instance.IsUpgradeMenuEnabled())
		{
			TitleMenu.MenuToStartAt = MainMenu.Upgrades;	
		}
		else
		{
			TitleMenu.MenuToStartAt = MainMenu.LevelSelect;
		}
	}
	/// <summary>
	/// Creates one text object on first use and removes its timed destroy and fade components so it
	/// stays on screen; later calls just replace its text.
	/// </summary>
	void DisplayText(LevelState state, string text, bool playTalkSound = false)
	{
		if (this.dialogText == null)
		{
			this.dialogText = state.AddPrefab("DefendMothershipText", new Vector3(0f, -2f, 0.5f)).GetComponent<TextMesh>();
			UnityEngine.Object.Destroy(this.dialogText.GetComponent<TimedDestroyer>());
			UnityEngine.Object.Destroy(this.dialogText.GetComponent<TimedFader>());
		}
		this.dialogText.text = text;
		this.dialogText.fontSize = 50;
		if (playTalkSound)
		{
			state.GameModeState.PlaySound("BossText");
		}
	}

	/// <summary>
	/// The first contact records an expiry 0.15 s ahead and returns true; repeats return false
	/// until Update purges the entry, so the block lasts until the first Update after expiry.
	/// </summary>
	bool CanCollideWith(Ship ship, GameObject obj)
	{
		var hit = new Hit(ship.gameObject, obj);
		if (this.blockedCollisions.ContainsKey(hit))
		{
			return false;
		}
		this.blockedCollisions[hit] = Time.timeSinceLevelLoad + 0.15f;
		return true;
	}

	void ILevelRules.Update(LevelState state)
	{
		// Uses the same time scaling as the defense release timer, so the 7 s shooter delay
		// follows the game's independent time scale.
		this.timeSinceLevelStarted += Time.deltaTime * Time2.IndependentTimeScale;

		foreach (var num in state.Numbers)
		{
			if (num.Tags.HasFlag(NumberTags.PowerUp))
			{
				continue;
			}

			// In defense levels z falls toward 0 at 10 units/s, so an asteroid released at z = 20
			// reaches the play plane after 2 s; in other levels z is pinned to 0, and z velocity
			// is always cleared.
			var zPos = this.level.IsDefense
				? Mathf.Max(0f, num.transform.localPosition.z - Time2.IndependentTimeDelta * 10f)
				: 0f;
			num.transform.localPosition = Utility.WithZ(num.transform.localPosition, zPos);
			num.transform.SetLocalVelocity(Utility.WithZ(num.transform.GetLocalVelocity(), 0f));
			var bulletShooter = num.GetComponent<BulletShooter>();
			if (bulletShooter != null && this.level.IsDefense)
			{
				bulletShooter.IsAllowedToShoot = this.timeSinceLevelStarted > 7f;
			}
			// While still above the plane, y slides down at 3/s but not below 4; once at z ≤ 0,
			// the asteroid moves straight down at 1 unit/s along the level's −y. An asteroid
			// released at y = 10 reaches y = 4 after 2 s, just as z reaches 0.
			if (this.level.IsDefense && this.level.LevelBossType == BossType.None && !num.Tags.HasFlag(NumberTags.PowerUp) && num.gameObject.activeSelf)
			{
				if (num.transform.localPosition.z <= 0f)
				{
					num.GetComponent<Rigidbody>().velocity = state.transform.TransformDirection(new Vector3(0f, -1f, 0f));
				}
				else
				{
					num.transform.localPosition = Utility.WithY(num.transform.localPosition, Mathf.Max(4.0f, num.transform.localPosition.y - Time2.IndependentTimeDelta * 3f));
					num.GetComponent<Rigidbody>().velocity = Vector3.zero;
				}
			}
		}

		// Expired entries are copied to an array first, because removing from a dictionary while
		// enumerating it throws.
		foreach (var kvp in this.blockedCollisions.Where(kvp => kvp.Value <= Time.timeSinceLevelLoad).ToArray())
		{
			this.blockedCollisions.Remove(kvp.Key);
		}
		// The timer only runs while asteroids are queued. Each time it expires it is reset to the
		// delay, and one random queued asteroid is activated at x in [−2.6, 2.6], y 10, z 20.
		if (this.defenseAsteroids.Count > 0 && this.timeUntilNextAsteroid > 0f)
		{
			this.timeUntilNextAsteroid -= Time.deltaTime * Time2.IndependentTimeScale;
			if (this.timeUntilNextAsteroid <= 0f)
			{
				this.timeUntilNextAsteroid = this.level.IsSlowDefense ? SlowAsteroidDefenseDelay : AsteroidDefenseDelay;
				var index = UnityEngine.Random.Range(0, this.defenseAsteroids.Count);
				var asteroid = this.defenseAsteroids[index];
				this.defenseAsteroids.RemoveAt(index);
				asteroid.gameObject.SetActive(true);
				asteroid.transform.localPosition = new Vector3(UnityEngine.Random.Range(-2.6f, 2.6f), 10f, 20f);
				asteroid.TargetSpeed = DriftDefenseSpeed;
			}
		}
		if (this.ships.First().HealthBar.CurrentHealth + this.ships.First().HealthBar.CurrentShields <= 0)
		{
			state.StartCoroutine(this.PlayShipExplodeAnimation(state));
			Logger.Log(LogEvent.LevelEnded, "lost (player ship destroyed)");
		}
		var mothership = UnityEngine.Object.FindObjectOfType<Mothership>();
		switch (this.state)
		{
			case DefenseState.None:
				// Defense levels wait until the camera arrives, then reset the mothership, spawn
				// the primes into their fixed slots and deploy all primes sorted by ascending
				// value.
				if (this.level.IsDefense && state.GameModeState.CameraFollower.HasReachedTarget)
				{
					this.state = DefenseState.MothershipSpawned;
					mothership.ResetForLevel(state);

					this.SpawnPrimes(state);
					mothership.Deploy(state.Numbers.Where(num => num.IsPrime).OrderBy(num => num.Value).ToArray());
				}
				break;
			case DefenseState.MothershipSpawned:
				// Fires once, when the final boss's shield drops, and moves the state on so the
				// one-spawn sequence is not restarted.
				if (this.level.LevelBossType == BossType.FinalBoss && !this.finalBoss.IsShielded)
				{
					this.state = DefenseState.OneSpawned;
					state.StartCoroutine(this.PlayOneSpawnAnimation(state));
				}
				break;
		}
	}
	/// <summary>
	/// After the final level of a group, the 0-based index 4, 9, 14 or 19 selects which action mode
	/// to unlock before the victory animation plays. A non-final defense level without a boss
	/// instead detaches the mothership from the level hierarchy.
	/// </summary>
	void ILevelRules.LevelCompleted(LevelState state)
	{
		EventsIntegration.stageState (3, 0);
		if (this.isFinalLevel) {
			switch (this.levelIndex) {
			case 4:
				PlayerData.Instance.UnlockMode(GameMode.Action2);
				break;
			case 9:
				PlayerData.Instance.UnlockMode(GameMode.Action3);
				break;
			case 14:
				PlayerData.Instance.UnlockMode(GameMode.Action4);
				break;
			case 19:
				PlayerData.Instance.UnlockMode(GameMode.Action5);
				break;
			}
			Logger.Log(LogEvent.LevelEnded, "won (unlocked ActionPlus)");
			state.GameModeState.StartVictoryAnimation();
			TitleMenu.MenuToStartAt = MainMenu.Upgrades;
			state.gameObject.SetActive(false);
			state.GameModeState.GameUIFollower.gameObject.SetActive(false);
		}
		else if (this.level.IsDefense && this.level.LevelBossType == BossType.None) {
			var mothership = UnityEngine.Object.FindObjectOfType<Mothership>();
			mothership.transform.parent = null;
		}
	}
}
