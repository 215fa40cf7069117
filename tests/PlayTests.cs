// Play in a stage: the held prime, slicing, rewards, winning, damage and loss, finishing a mode, pause.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Play tests in the Action scene. The internal static helpers steer the ship by touching world
/// positions and can be used by other test classes in the assembly.
/// </summary>
public class PlayTests
{
    internal static Player Player
    {
        // The player is looked up again on each read, so it is always the one in the current
        // scene.
        get { return Game.Find<Player>(); }
    }

    /// <summary>Loads the Action scene in a mode with the upgrades bought and Factrons left over.</summary>
    internal static void PlayWith(GameMode mode, int factrons, params Upgrade[] upgrades)
    {
        Game.Start();
        // The balance is raised by the total upgrade cost before buying, so exactly factrons are
        // left afterwards. For example, with factrons 0 and one upgrade costing c, the balance
        // starts at c and ends at 0.
        PlayerData.Instance.Factrons = factrons + upgrades.Sum(GameModes.GetCost);
        foreach (var upgrade in upgrades)
        {
            // Each purchase must succeed, so a failed unlock stops the test here instead of
            // letting it play without the upgrade.
            Assert.True(PlayerData.Instance.UnlockUpgrade(upgrade));
        }
        // The mode and the Game UI layer are set before the Action scene loads, and two frames are
        // run after the load.
        GameModes.NextToLoad = mode;
        UILayers.Current = UILayer.Game;
        Host.LoadScene("Action");
        Game.Frames(2);
    }

    internal static Number[] Rocks()
    {
        // HasFlag keeps numbers that carry Asteroid together with other tags, whereas PrimeOnField
        // requires the tags to be exactly PowerUp.
        return Game.Stage.Numbers.Where(n => n.Tags.HasFlag(NumberTags.Asteroid)).ToArray();
    }

    internal static Number PrimeOnField(int value)
    {
        return Game.Stage.Numbers.First(n => n.Tags == NumberTags.PowerUp && n.Value == value);
    }

    internal static void PickUp(int prime)
    {
        var number = PrimeOnField(prime);
        // Touches the prime's position for up to 90 frames, until the player holds that value.
        for (var i = 0; i < 90 && Player.Value != prime; i++)
        {
            Game.Touch(number.transform.position);
            Game.Frames(1);
        }
        Assert.Equal(prime, Player.Value);
        Game.Frames(1); // the HUD copy of the held prime shows it a frame later
    }

    /// <summary>Flies the ship through the number, back and forth, until done.</summary>
    internal static void Slice(Number number, Func<bool> done)
    {
        // The target survives between frames and is renewed only while the ship is more than 1
        // unit from the number. Near the number the ship keeps flying at the old point and so
        // passes through.
        var target = Vector3.zero;
        for (var i = 0; i < 300 && !done(); i++)
        {
            var offset = (Vector2)(number.transform.position - Player.FirstShip.transform.position);
            if (i == 0 || offset.magnitude > 1f)
            {
                // The aim point lies 2 units past the number on the line from the ship. With the
                // ship at (0, 0) and the number at (3, 0), the target is (5, 0). From (5, 0) the
                // offset is (-2, 0), so the new target is (1, 0) and the ship crosses back through
                // the number.
                target = number.transform.position + (Vector3)(offset.normalized * 2f);
            }
            Game.Touch(target);
            Game.Frames(1);
        }
        // The condition is checked once more after the loop, so running out of the 300 frames
        // fails the test.
        Assert.True(done());
    }

    static string Text(string name)
    {
        return Game.Find(name).GetComponent<TextMesh>().text;
    }

    static string TitleCameraTarget()
    {
        // One frame is run before the scene is checked and the camera target is read.
        Game.Frames(1);
        Assert.Equal("Title", Host.SceneName);
        return Game.Find<TitleMenu>().CameraFollower.Target.name;
    }

    [Fact]
    public void Tutorial_stage_guides_dividing_pays_Factrons_for_primes_and_winning_starts_the_next_stage()
    {
        Game.Play(GameMode.Action1);
        var level = Game.Stage;
        Assert.Equal("Pick up the prime", Text("TutorialText"));
        Assert.Empty(Rocks());

        PickUp(2);
        Assert.Equal("2", Game.Find("ValueDisplay").GetComponent<Number>().Label.text);
        Assert.Equal("Divide the composites", Text("TutorialText"));
        var four = Rocks().Single(n => n.Value == 4);
        var sixteen = Rocks().Single(n => n.Value == 16);

        // 4 / 2 = 2 is prime, so one slice destroys the 4. After 1.1 s the 1 Factron reward is
        // counted and shown, and the stage is not won while 16 remains.
        Slice(four, () => four == null);
        Game.Seconds(1.1f);
        Assert.True(Game.Logged("EnemyDestroyed: 4 / 2 => 2"));
        Assert.Equal(1, PlayerData.Instance.Factrons);
        Assert.Equal("1", Text("PrimeCounter"));
        Assert.False(level.IsWon);

        // The 16 needs three slices: 16 / 2 = 8, 8 / 2 = 4, and 4 / 2 = 2, which destroys it and
        // brings the balance to 2.
        Slice(sixteen, () => sixteen.Value == 8);
        Slice(sixteen, () => sixteen.Value == 4);
        Slice(sixteen, () => sixteen == null);
        Game.Seconds(1.1f);
        Assert.Equal(2, PlayerData.Instance.Factrons);
        // The won stage goes 3 s after the next one starts.
        Assert.True(level.gameObject.activeSelf);
        Game.Seconds(3f);
        Assert.False(level.gameObject.activeSelf);
        // The next stage offers the primes 2 and 3, and the player holds nothing (-1). No victory
        // menu shows, and Action2 stays locked.
        var next = Game.Stage;
        Assert.Equal(new[] { 2, 3 }, next.Numbers.Where(n => n.Tags == NumberTags.PowerUp).Select(n => n.Value).OrderBy(v => v));
        Assert.Equal(-1, Player.Value);
        Assert.False(Game.Find("VictoryMenu").activeSelf);
        Assert.False(PlayerData.Instance.IsModeUnlocked(GameMode.Action2));
    }

    [Fact]
    public void Picking_up_a_prime_swaps_it_with_the_held_one_which_goes_back_to_its_spot()
    {
        Game.Play(GameMode.Action2);
        var two = PrimeOnField(2);
        // Only x and y of the 2's spot are kept for the comparison below.
        var spot = (Vector2)two.transform.position;
        PickUp(2);
        Assert.True(two == null);

        var three = PrimeOnField(3);
        PickUp(3);
        Assert.Equal("3", Game.Find("ValueDisplay").GetComponent<Number>().Label.text);
        // The number object that was the 3 now carries 2 and stands on the 2's old spot.
        Assert.Equal(2, three.Value);
        Assert.True((spot - (Vector2)three.transform.position).magnitude < 0.01f);
    }

    /// <summary>Puts the number on the ship, a fresh contact.</summary>
    static void Bump(Number rock)
    {
        // Moving the rock 5 units off on both x and y for one frame ends any overlap, so the next
        // move onto the ship makes a new contact.
        rock.transform.position = Player.FirstShip.transform.position + new Vector3(5f, 5f, 0f);
        Game.Frames(1);
        rock.transform.position = Player.FirstShip.transform.position;
        Game.Frames(1);
    }

    [Fact]
    public void A_kill_made_just_before_an_earlier_kill_wins_the_stage_still_pays_its_reward()
    {
        Game.Play(GameMode.Action1);
        var level = Game.Stage;
        PickUp(2);
        var four = Rocks().Single(n => n.Value == 4);
        var sixteen = Rocks().Single(n => n.Value == 16);
        Slice(four, () => four == null);
        // The second kill comes after the first kill's coins, before its check for the win.
        Game.Touch(level.transform.position);
        Game.Seconds(0.5f);
        sixteen.Value = 6;
        sixteen.transform.position = Player.FirstShip.transform.position + new Vector3(0f, 1.5f, 0f);
        Slice(sixteen, () => sixteen == null);
        // A pause at the stage change holds the stage that is left, however long it lasts.
        Game.Await(() => Game.Stage != level, 60);
        // The finger is lifted, the game is paused with Escape for 1.5 real seconds, and then Back
        // is pressed. After 1.2 s the left stage must count as won with both kills paid, 1 + 1 =
        // 2.
        Host.Lift(0);
        Game.Key(KeyCode.Escape);
        Game.RealSeconds(1.5f);
        Game.Press("PauseBack");
        Game.Seconds(1.2f);
        Assert.True(level.IsWon);
        Assert.Equal(2, PlayerData.Instance.Factrons);
    }

    [Fact]
    public void A_ship_destroyed_after_the_last_kill_before_the_win_still_gets_the_lose_menu()
    {
        Game.Play(GameMode.Action1);
        PickUp(2);
        var four = Rocks().Single(n => n.Value == 4);
        var sixteen = Rocks().Single(n => n.Value == 16);
        Slice(four, () => four == null);
        // 6 / 2 = 3, so a single slice clears the last composite. With health at 1, one hit is
        // fatal.
        sixteen.Value = 6;
        Game.Seconds(1.2f);
        Player.HealthBar.CurrentHealth = 1;
        Slice(sixteen, () => sixteen == null);
        // The ship's world position is converted into the stage's local space so that the bullet
        // appears on the ship right after the last kill.
        Game.Stage.AddPrefab("Bullet", Game.Stage.transform.InverseTransformPoint(Player.FirstShip.transform.position));
        Game.RealSeconds(2.5f);
        Assert.True(Game.Logged("LevelEnded: lost (player ship destroyed)"));
        Assert.True(Game.Find("LoseMenu").activeSelf);
        Assert.Equal("You reached lvl 1!", Text("StageReached"));
    }

    [Fact]
    public void A_hit_that_does_not_divide_bounces_the_ship_and_costs_a_shield_then_health_outside_grace()
    {
        PlayWith(GameMode.Action2, 0, Upgrade.Shield);
        var bar = Player.HealthBar;
        var ship = Player.FirstShip.transform;
        var rock = Rocks().First(n => n.name.StartsWith("Asteroid"));
        // Buying the Shield upgrade with nothing left over starts the bar at 2 health and 1
        // shield.
        Assert.Equal((2, 1), (bar.CurrentHealth, bar.CurrentShields));

        // Two contacts early in the stage, 1.5 s apart, cost nothing.
        Bump(rock);
        Game.Seconds(1.5f);
        Bump(rock);
        Assert.Equal((2, 1), (bar.CurrentHealth, bar.CurrentShields));

        Game.Seconds(0.3f);
        // The rock is placed 2 units above the ship, and the ship is steered into it until damage
        // is logged. The -1 in the log is the empty held value, so nothing divides and the shield
        // is lost.
        rock.transform.position = ship.position + new Vector3(0f, 2f, 0f);
        for (var i = 0; i < 60 && !Game.Logged("PlayerDamaged"); i++)
        {
            Game.Touch(rock.transform.position);
            Game.Frames(1);
        }
        Assert.True(Game.Logged("PlayerDamaged: " + rock.Value + " / -1 => NOPE (normal)"));
        Assert.Equal((2, 0), (bar.CurrentHealth, bar.CurrentShields));
        Assert.False(Game.Find("ShieldPip1").activeSelf);
        // Within five frames of the hit, the ship must be more than 0.5 units further from the
        // rock, which is the bounce.
        var distance = (ship.position - rock.transform.position).magnitude;
        Game.Frames(5);
        Assert.True((ship.position - rock.transform.position).magnitude > distance + 0.5f);

        // A contact right after the hit costs nothing, while one a second later takes a health
        // point and hides that pip.
        Bump(rock);
        Assert.Equal((2, 0), (bar.CurrentHealth, bar.CurrentShields));
        Game.Seconds(1f);
        Bump(rock);
        Assert.Equal((1, 0), (bar.CurrentHealth, bar.CurrentShields));
        Assert.False(Game.Find("PipFrame2").transform.GetChild(0).gameObject.activeSelf);
    }

    [Theory]
    [InlineData(0, "LevelSelect")]
    [InlineData(30, "UpgradeMenu")]
    public void With_nothing_left_the_ship_explodes_and_the_lose_menu_returns_to_the_title(int factrons, string menu)
    {
        PlayWith(GameMode.Action5, factrons);
        var ship = Player.FirstShip;
        // Waits up to 900 frames for the lose menu. The ship must be inactive by then, and the
        // menu reports lvl 21.
        for (var i = 0; i < 900 && !Game.Find("LoseMenu").activeSelf; i++)
        {
            Game.Frames(1);
        }
        Assert.False(ship.gameObject.activeSelf);
        Assert.True(Game.Logged("LevelEnded: lost (player ship destroyed)"));
        Assert.Equal("You reached lvl 21!", Text("StageReached"));
        // Escape opens no pause menu while the lose menu is showing.
        Game.Key(KeyCode.Escape);
        Assert.False(Game.Find("PauseMenu").activeSelf);

        // Continue sends the title camera to LevelSelect with 0 Factrons and to UpgradeMenu with
        // 30.
        Game.Press("LoseContinue");
        Assert.Equal(menu, TitleCameraTarget());
    }

    [Fact]
    public void Winning_a_modes_last_stage_unlocks_the_next_mode_and_shows_the_Factrons_gained()
    {
        PlayWith(GameMode.Action1, 7);
        // Setting IsWon for one frame, four times over, moves past four stages.
        for (var stage = 0; stage < 4; stage++)
        {
            Game.Stage.IsWon = true;
            Game.Frames(1);
        }
        Game.RealSeconds(1f);
        // Every rock except the Speedball is destroyed, and its value of 4 lets the prime 2 finish
        // it in one slice.
        var boss = Rocks().Single(n => n.name.StartsWith("Speedball"));
        foreach (var rock in Rocks().Where(n => n != boss))
        {
            UnityEngine.Object.Destroy(rock.gameObject);
        }
        boss.Value = 4;
        PickUp(2);
        Slice(boss, () => boss == null);
        Game.Seconds(1.1f);

        Assert.True(Game.Find("VictoryMenu").activeSelf);
        // The victory menu shows 5 in PrimesCollected. Only Action2 is unlocked, not Action3.
        Assert.Equal("5", Text("PrimesCollected"));
        Assert.True(PlayerData.Instance.IsModeUnlocked(GameMode.Action2));
        Assert.False(PlayerData.Instance.IsModeUnlocked(GameMode.Action3));
        Host.Lift(0);
        Game.Frames(1);
        Game.Press("VictoryContinue");
        Assert.Equal("UpgradeMenu", TitleCameraTarget());
        // Restarting with the save kept shows that the unlock was stored.
        Game.Start(keepSave: true);
        Assert.True(PlayerData.Instance.IsModeUnlocked(GameMode.Action2));
    }

    [Fact]
    public void Pause_holds_time_until_back_and_exit_returns_to_the_title()
    {
        Game.Play(GameMode.Action2);
        var rock = Rocks().First();
        Game.Press("PauseButton");
        Assert.True(Game.Find("PauseMenu").activeSelf);
        // While paused, the rock stays still for a second. After Back it moves again.
        var at = rock.transform.position;
        Game.Seconds(1f);
        Assert.Equal(at, rock.transform.position);

        Game.Press("PauseBack");
        Assert.False(Game.Find("PauseMenu").activeSelf);
        Game.Seconds(1f);
        Assert.NotEqual(at, rock.transform.position);

        // Escape opens the same pause menu, and Exit returns to Title with the level logged as
        // quit.
        Game.Key(KeyCode.Escape);
        Assert.True(Game.Find("PauseMenu").activeSelf);
        Game.Press("PauseExit");
        Assert.Equal("Title", Host.SceneName);
        Assert.True(Game.Logged("LevelEnded: quit"));
    }

    [Fact]
    public void A_pause_at_full_speed_holds_the_ship_and_after_back_it_flies_on_toward_the_finger()
    {
        Game.Play(GameMode.Action1);
        var ship = Player.FirstShip.transform;
        var finger = ship.position + new Vector3(0f, 3f, 0f);
        // Flying up at exactly its full speed, with a finger held ahead of it.
        ship.rotation = Quaternion.Euler(0f, 0f, 90f);
        ship.GetComponent<Rigidbody>().velocity = new Vector3(0f, 9f, 0f);
        // The finger is held 3 units straight ahead while Escape pauses the game, and three paused
        // frames follow.
        Game.Touch(finger);
        Game.Key(KeyCode.Escape);
        Assert.True(Game.Find("PauseMenu").activeSelf);
        Game.Frames(3);

        // After Back the ship drifts on to the top of the playfield before the finger comes down again.
        Host.Lift(0);
        Game.Frames(1);
        Game.Press("PauseBack");
        Game.Seconds(1f);
        // The distance is recorded after a second of drift. With the finger down again for 0.5 s,
        // the ship must be more than 1 unit closer and its position must not be NaN.
        var distance = (finger - ship.position).magnitude;
        Game.Touch(finger);
        Game.Seconds(0.5f);
        Assert.False(float.IsNaN(ship.position.x));
        Assert.True((finger - ship.position).magnitude < distance - 1f);

        // Still steering toward the held finger, the engine falls silent once the game pauses.
        Assert.True(ship.GetComponent<AudioSource>().isPlaying);
        // Pausing again while the finger is still held must stop the engine sound.
        Game.Key(KeyCode.Escape);
        Assert.False(ship.GetComponent<AudioSource>().isPlaying);
    }
}
