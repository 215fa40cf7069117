// Enemies, bosses and defense stages, played through the Action scene.
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    /// <summary>
    /// Read fresh on each use, because after a win the camera moves on and this returns the next
    /// stage; tests that must keep one stage across a win copy it into a local first.
    /// </summary>
    static LevelState Level
    {
        get
        {
            return Game.Stage;
        }
    }

    static Ship Ship
    {
        get
        {
            // Looked up by name on every read, so a test can use it across stage changes without
            // holding a stale reference.
            return Game.Find("Ship1").GetComponent<Ship>();
        }
    }

    /// <summary>Plays a mode and wins its stages until the given one starts, as the game does after each win.</summary>
    static void PlayStage(GameMode mode, int stagesIn)
    {
        // Game.Play seeds the random generator with 7 and clears the logs, so every test that
        // starts here begins from the same state.
        Game.Play(mode);
        for (var i = 0; i < stagesIn; i++)
        {
            // Level is read again on each pass, so each pass wins whichever stage is current; with
            // stagesIn 4, four stages are won in turn before the test goes on.
            Level.IsWon = true;
            Game.Frames(1);
        }
    }

    /// <summary>Adds an enemy to the current stage at a point in the stage's space.</summary>
    static Number Add(string prefab, int value, Vector3 localPosition)
    {
        // The position is in the current stage's local space, and the value is set only after the
        // prefab is created.
        var number = Level.AddPrefab(prefab, localPosition).GetComponent<Number>();
        number.Value = value;
        return number;
    }

    /// <summary>Keeps the finger on a moving target until the check holds (for at most the given frames).</summary>
    static void Chase(Transform target, System.Func<bool> until, int frames = 90)
    {
        // The loop ends on whichever comes first: the frame limit, the target being destroyed, or
        // the check holding; the touch is aimed again every frame because the target moves.
        for (var i = 0; i < frames && target != null && !until(); i++)
        {
            Game.Touch(target.position);
            Game.Frames(1);
        }
    }

    /// <summary>Keeps the finger on a point of the stage, so the ship flies there and stays.</summary>
    static void Hold(float x, float y, float seconds)
    {
        // TransformPoint turns stage-local x and y into a world point, so the same coordinates
        // work wherever the stage sits.
        Game.Touch(Level.transform.TransformPoint(new Vector3(x, y, 0f)));
        Game.Seconds(seconds);
    }

    /// <summary>Stage 0 with the ship holding a prime and its start-of-stage grace period over.</summary>
    static void PlayHolding(int prime)
    {
        Game.Play(GameMode.Action1);
        Ship.Value = prime;
        // Two seconds is 60 frames at 1/30 s each.
        Game.Seconds(2);
    }

    static int Bullets
    {
        get
        {
            // Counts every Bullet object in the scene, not only those of one stage.
            return Object.FindObjectsOfType<Bullet>().Length;
        }
    }

    // Enemies.

    [Fact]
    public void Bomb_tutorial_a_bomb_built_up_to_a_shielded_value_homes_on_it_and_breaks_it()
    {
        Game.Play(GameMode.Action3);
        var prime = Level.Numbers.Single(n => n.IsPrime);
        // The single prime on the tutorial stage is 2, so touching it leaves the ship holding 2.
        Chase(prime.transform, () => Ship.Value == 2);
        Assert.Equal("Build up the bombs", Level.transform.Find("TutorialText").GetComponent<TextMesh>().text);
        var shielded = Level.GetComponentsInChildren<FullyShieldedAsteroid>().Select(s => s.GetComponent<Number>()).OrderBy(s => s.Value).ToArray();
        Assert.Equal(new[] { 4, 16 }, shielded.Select(s => s.Value));
        var bomb = Level.GetComponentsInChildren<Bomb>().First().GetComponent<Number>();

        // Each slice multiplies the bomb by the held 2: this first slice takes it to 2, and the
        // slice at the next Chase takes it to 4, the smaller shielded value.
        Chase(bomb.transform, () => bomb.Value == 2);
        // Moves the ship off the bomb between the two slices.
        Hold(-3.5f, -5.5f, 0.5f);
        Chase(bomb.transform, () => bomb.Value != 2);
        // The ship stays away so the bomb, now at 4, can home on the shielded 4 and break it.
        Hold(-3.5f, -5.5f, 2f);

        // Comparing with null here uses Unity's equality, which treats a destroyed object as null.
        Assert.True(shielded[0] == null);
        Assert.True(shielded[1] != null);
        Assert.Equal(2, PlayerData.Instance.Factrons);
        Assert.Equal("1", bomb.Label.text);

        // A bomb that reaches the value while already touching its target breaks it too.
        var level = Level;
        bomb.Value = 8;
        bomb.transform.localPosition = new Vector3(0f, -2f, 0f);
        // Puts the shielded 16 half a unit from the bomb, so it is already touching when the bomb
        // reaches 16 (8 × 2).
        shielded[1].transform.position = bomb.transform.position + new Vector3(0f, 0.5f, 0f);
        Chase(bomb.transform, () => bomb.Value == 16);
        Game.Seconds(1.1f);
        Assert.True(shielded[1] == null);
        Assert.True(level.IsWon);
    }

    [Theory]
    [InlineData("ArmoredAsteroid", 0f, true)]
    [InlineData("ArmoredAsteroid", 180f, true)]
    [InlineData("ArmoredAsteroid", 90f, false)]
    [InlineData("FullyShieldedAsteroid", 0f, false)]
    public void Armored_asteroid_is_divided_only_when_entered_along_its_axis_and_a_fully_shielded_one_never(string prefab, float degreesFromAxis, bool divides)
    {
        PlayHolding(2);
        var enemy = Add(prefab, 4, new Vector3(0f, 3f, 0f));
        Game.Frames(1);
        // The angle comes from the enemy's Rotator plus the offset under test; for example, a
        // Rotator at 90 degrees with an offset of 0 gives 0 radians, which puts the enemy 2.5
        // units to the left of the ship.
        var approach = (enemy.transform.Find("Rotator").eulerAngles.z - 90f + degreesFromAxis) * Mathf.Deg2Rad;
        enemy.transform.position = Ship.transform.position - new Vector3(Mathf.Cos(approach), Mathf.Sin(approach), 0f) * 2.5f;

        // "4 / 2" appears in the log whether or not the division goes through, because the refused
        // case logs "PlayerDamaged: 4 / 2 => NOPE".
        Chase(enemy.transform, () => Game.Logged("4 / 2"), 30);

        Assert.Equal(divides, enemy == null);
        // The ship starts stage 0 with 3 health, so a refused division leaves 2.
        Assert.Equal(divides ? 3 : 2, Ship.HealthBar.CurrentHealth);
        Assert.Equal(!divides, Game.Logged("PlayerDamaged: 4 / 2 => NOPE"));
    }

    [Theory]
    [InlineData("BulletShooter", 4, 1)]
    [InlineData("BulletShooter", 5, 0)]
    [InlineData("DoubleShooter", 4, 2)]
    [InlineData("DoubleShooter", 7, 0)]
    public void Shooters_fire_a_bullet_per_gun_after_3_seconds_unless_prime(string prefab, int value, int bulletsPerShot)
    {
        PlayHolding(2);
        Add(prefab, value, new Vector3(0f, 1f, 0f));
        // 2.9 s is 87 frames. The 0.15 s below rounds up to 5 frames, so the shot is checked at
        // frame 92, about 3.07 s.
        Game.Seconds(2.9f);
        Assert.Equal(0, Bullets);
        Game.Seconds(0.15f);
        Assert.Equal(bulletsPerShot, Bullets);
        Game.Seconds(3f);
        if (prefab == "BulletShooter")
        {
            Assert.Equal(bulletsPerShot > 0, Game.Logged("PlayerDamaged: hit (bullet)"));
        }
    }

    [Theory]
    [InlineData(6, null, true)]
    [InlineData(5, null, false)]
    [InlineData(6, "Asteroid", false)]
    public void A_laser_beam_hurts_the_ship_unless_prime_or_blocked_by_a_number(int value, string blocker, bool hurts)
    {
        PlayHolding(2);
        var laser = Add("LaserShooter", value, new Vector3(0f, 3f, 0f));
        Game.Frames(1);
        // The beam's direction is read one frame after spawning, once the Rotator has been set.
        var beam = laser.transform.Find("Rotator/LaserRight").right;
        // Places the laser so the ship lies 2 units along the beam.
        laser.transform.position = Ship.transform.position - beam * 2f;
        if (blocker != null)
        {
            // The blocker goes halfway between the laser and the ship; the point is turned back
            // into stage space because Add takes local coordinates, and 9 is composite.
            Add(blocker, 9, Level.transform.InverseTransformPoint(Ship.transform.position - beam));
        }
        Game.Seconds(0.5f);
        Assert.Equal(hurts, Game.Logged("PlayerDamaged: hit (laser)"));
        Assert.Equal(hurts ? 2 : 3, Ship.HealthBar.CurrentHealth);
    }

    [Theory]
    [InlineData(11, 11, 121)]
    [InlineData(121, 2, 121)]
    public void Slicing_a_bomb_multiplies_it_by_the_held_prime_up_to_121(int value, int prime, int expected)
    {
        PlayHolding(prime);
        var bomb = Add("BombAsteroid", value, new Vector3(0f, -1f, 0f));
        // 11 × 11 gives 121. 121 × 2 would be 242, but the label stays at 121.
        Chase(bomb.transform, () => Game.Logged("EnemyDamaged"), 30);
        Assert.Equal(expected.ToString(), bomb.Label.text);
    }

    [Fact]
    public void A_built_bomb_expires_after_12_seconds_into_a_ring_of_12_bullets_and_back_to_1()
    {
        Game.Play(GameMode.Action3);
        Chase(Level.Numbers.Single(n => n.IsPrime).transform, () => Ship.Value == 2);
        var bomb = Level.GetComponentsInChildren<Bomb>().First().GetComponent<Number>();
        Chase(bomb.transform, () => bomb.Value == 2);
        // 11.7 s is 351 frames, just short of the 12-second expiry.
        Hold(-3.5f, -5.5f, 11.7f);
        Assert.Equal(0, Bullets);
        Assert.Equal("2", bomb.Label.text);
        // Waits at most 15 frames for the bomb to drop back to 1.
        Game.Await(() => bomb.Value == 1, 15);
        Assert.Equal(12, Bullets);
        // The bomb has moved to about 9 units from its parent's origin.
        Assert.InRange(bomb.transform.localPosition.magnitude, 8.9f, 9.1f);
        // The label catches up with the value one frame later.
        Game.Frames(1);
        Assert.Equal("1", bomb.Label.text);
    }

    // Bosses.

    [Fact]
    public void Stage_4_boss_BIG_9000_is_announced_and_divided_like_any_composite()
    {
        PlayStage(GameMode.Action1, 4);
        // Wall-clock seconds, because the camera's move to the boss stage counts real time.
        Game.RealSeconds(1);
        Assert.Equal("BIG 9000", Game.Find("BossName").GetComponent<TextMesh>().text);
        var boss = Level.Numbers.Single(n => n.name.StartsWith("Speedball"));
        Assert.Equal("9000", boss.Label.text);
        // Picks up the 2 first; the boss is then divided by whatever prime the ship holds, so
        // holding 2 gives a label of "4500".
        Chase(Level.Numbers.Single(n => n.Value == 2).transform, () => Ship.Value > 0);
        Chase(boss.transform, () => boss.Value != 9000);
        Game.Frames(1);
        Assert.Equal((9000 / Ship.Value).ToString(), boss.Label.text);
    }

    [Fact]
    public void Bombatron_loses_a_shield_and_changes_value_per_bomb_of_its_value_and_dies_after_three()
    {
        PlayStage(GameMode.Action3, 4);
        Game.Frames(1);
        var boss = Level.GetComponentInChildren<Bombatron>();
        var number = boss.GetComponent<Number>();
        // Three rounds, each with a bomb built to the boss's current value; the value is read
        // again each round because each hit changes it while shields remain.
        for (var shields = 2; shields >= 0; shields--)
        {
            var value = number.Value;
            Add("BombAsteroid", value, new Vector3(0f, -4f, 0f));
            Game.Seconds(1f);
            Assert.Equal(shields, boss.Shields.Count(s => s.activeSelf));
            if (shields > 0)
            {
                Assert.NotEqual(value, number.Value);
            }
        }
        Game.Seconds(1.5f);
        Assert.True(boss == null);
        Assert.Equal(5, PlayerData.Instance.Factrons);
        Assert.True(Game.Find("VictoryMenu").activeSelf);
        Assert.True(PlayerData.Instance.IsModeUnlocked(GameMode.Action4));
    }

    /// <summary>The boss's words, shown in the stage's banner text.</summary>
    static string Dialog
    {
        get
        {
            // Takes the last text object whose name starts with DefendMothershipText, in hierarchy
            // order.
            return Level.GetComponentsInChildren<TextMesh>().Last(t => t.name.StartsWith("DefendMothershipText")).text;
        }
    }

    [Fact]
    public void Final_boss_unshielded_spawns_a_1_then_a_0_and_dividing_by_0_wins()
    {
        PlayStage(GameMode.Action5, 4);
        Game.RealSeconds(1);
        var boss = Level.GetComponentInChildren<FinalBoss>();
        // The boss shows no value while its six orbiters remain.
        Assert.Equal("", boss.Label.text);
        var orbiters = boss.ObjectToRotate.GetComponentsInChildren<Number>();
        Assert.Equal(6, orbiters.Length);
        foreach (var orbiter in orbiters)
        {
            Object.Destroy(orbiter.gameObject);
        }
        // Two frames let the destroyed orbiters go before the label shows 1.
        Game.Frames(2);
        Assert.Equal("1", boss.Label.text);
        Game.Seconds(2f);
        Assert.Equal("YOU CANNOT FACTOR ME!", Dialog);
        // Only the 1 that is tagged as a power-up counts.
        var one = Level.Numbers.Single(n => n.Value == 1 && n.Tags.HasFlag(NumberTags.PowerUp));
        Assert.StartsWith("Pillar", one.transform.parent.name);
        Chase(one.transform, () => Ship.Value == 1);
        Game.Touch(boss.transform.position);
        Game.Seconds(0.8f);
        // A second pass through the boss within half a second of the first raises no second 0.
        Ship.transform.position = boss.transform.position + new Vector3(-1.5f, 0f, 0f);
        Game.Seconds(0.7f);
        Assert.Equal("HA HA HA!", Dialog);
        Game.Seconds(2.5f);
        Assert.Equal("OH NO... WHAT IS THAT!?", Dialog);
        var zero = Level.Numbers.Single(n => n.Value == 0);
        Chase(zero.transform, () => Ship.Value == 0);
        // Dividing by the held 0 takes control of the ship away; the Await allows up to 60 frames
        // for that.
        Game.Touch(boss.transform.position);
        Game.Await(() => !Ship.IsPlayerControllable, 60);
        // Touching the boss again with the 0 within half a second starts no second victory.
        var onBoss = Ship.transform.position;
        // Off the boss for 0.2 s (6 frames) and back, well inside the half second.
        Ship.transform.position = onBoss + new Vector3(-3f, 0f, 0f);
        Game.Seconds(0.2f);
        Ship.transform.position = onBoss;
        Game.Seconds(3.1f);
        Assert.Equal("ERROR: CANNOT DIVIDE BY ZERO", Dialog);
        Game.Seconds(1.5f);
        // A single shockwave shows that only one victory sequence started.
        Assert.Single(Level.GetComponentsInChildren<ParticleSystem>(), p => p.name.StartsWith("ShockwaveExplosion"));
        Game.Seconds(4.5f);
        Assert.True(Game.Logged("LevelEnded: won (final boss)"));
        Assert.True(Game.Find("VictoryMenu").activeSelf);
    }

    // Defense stages.

    /// <summary>Queued composites that have been let into the stage.</summary>
    static int Launched
    {
        get
        {
            // Queued composites are kept inactive, so only active ones count as launched.
            return Level.Numbers.Count(n => !n.IsPrime && n.gameObject.activeSelf);
        }
    }

    [Fact]
    public void Defense_stage_raises_the_primes_on_the_mothership_once_the_camera_arrives_and_is_lost_when_a_composite_reaches_it()
    {
        PlayStage(GameMode.Action2, 4);
        Game.Frames(2);
        var level = Level;
        var mothership = Game.Find<Mothership>();
        // Right after the stage starts, no primes are on the stage yet and the mothership is not
        // yet under the stage.
        Assert.DoesNotContain(level.Numbers, n => n.IsPrime);
        Assert.NotEqual(level.transform, mothership.transform.parent);
        // Wall-clock time, because the camera counts real seconds; once it arrives, the mothership
        // is moved under the stage.
        Game.RealSeconds(1);
        Assert.Equal(level.transform, mothership.transform.parent);
        Assert.Equal(0, Launched);
        // The ship waits out of the way for 1.1 s (33 frames).
        Hold(-3.8f, 3f, 1.1f);
        Assert.Equal(1, Launched);
        // 84 frames and then 6 more: the second launch falls between 3.9 and 4.1 s of stepped time
        // after the hold began.
        Game.Seconds(2.8f);
        Assert.Equal(1, Launched);
        Game.Seconds(0.2f);
        Assert.Equal(2, Launched);
        var primes = level.Numbers.Where(n => n.IsPrime).OrderBy(n => n.Value).ToArray();
        Assert.Equal(new[] { 2, 3, 5 }, primes.Select(n => n.Value));
        var spots = new[] { new Vector3(-1.5f, -5.55f), new Vector3(0f, -4.7f), new Vector3(1.5f, -5.55f) };
        for (var i = 0; i < 3; i++)
        {
            Assert.StartsWith("Pillar", primes[i].transform.parent.name);
            // Each prime must lie within 0.05 units of its pillar spot, measured in the stage's
            // space.
            Assert.InRange((level.transform.InverseTransformPoint(primes[i].transform.position) - spots[i]).magnitude, 0f, 0.05f);
        }
        Assert.False(Game.Logged("lost"));
        // With no one stopping them, a composite reaches the mothership within the next 22
        // seconds.
        Game.Seconds(22f);
        Assert.True(Game.Logged("LevelEnded: lost (failed defense)"));
        Assert.True(Game.Find("LoseMenu").activeSelf);
        Assert.Equal("You reached lvl 10!", Game.Find("StageReached").GetComponent<TextMesh>().text);
    }

    [Fact]
    public void Slow_defense_stage_launches_its_queued_numbers_every_5_seconds()
    {
        PlayStage(GameMode.Action4, 4);
        Assert.Equal(0, Launched);
        // 2.05 s rounds up to 62 frames; after 206 frames there is still one launch, and by frame
        // 212 there are two, about 5 s after the first.
        Game.Seconds(2.05f);
        Assert.Equal(1, Launched);
        Game.Seconds(4.8f);
        Assert.Equal(1, Launched);
        Game.Seconds(0.2f);
        Assert.Equal(2, Launched);
    }
}
