// Upgrades at play: health and shield pips, ship speed, time slow, the factor bomb, the second ship.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests each upgrade in play through the helpers in PlayTests, Game and Host. Each test starts a
/// round with a chosen set of upgrades, then drives touches, button presses and elapsed frames or
/// seconds. It checks the results on the HealthBar pips, ship velocity, Time2 scale, rock values,
/// cooldown labels and the two ships. Several tests place rocks or set cooldowns directly so the
/// outcome does not depend on random layout or long waits.
/// </summary>
public class UpgradePlayTests
{
    static int Active(string prefix)
    {
        // GetComponentsInChildren without includeInactive skips inactive objects, so only visible
        // pips are counted.
        return Game.Find("HealthBar").GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith(prefix));
    }

    [Theory]
    [InlineData(new Upgrade[0], 3, 0)]
    [InlineData(new[] { Upgrade.Health, Upgrade.Health2, Upgrade.Shield }, 4, 1)]
    [InlineData(new[] { Upgrade.Health3, Upgrade.Shield3 }, 3, 3)]
    public void Health_and_shield_upgrades_set_the_pips(Upgrade[] upgrades, int health, int shields)
    {
        PlayTests.PlayWith(GameMode.Action1, 0, upgrades);
        // Every health or shield pip has a frame, so the frame count is the sum of both.
        Assert.Equal(health + shields, Active("PipFrame"));
        // "PipFrame" also starts with "Pip", so frames are subtracted. For the second row, 5
        // frames means Active("Pip") must be 9 to leave 4.
        Assert.Equal(health, Active("Pip") - Active("PipFrame"));
        Assert.Equal(shields, Active("ShieldPip"));
    }

    [Theory]
    [InlineData(new Upgrade[0], 9f)]
    [InlineData(new[] { Upgrade.Speed }, 12f)]
    [InlineData(new[] { Upgrade.Speed, Upgrade.Speed2, Upgrade.Speed3 }, 18f)]
    public void Speed_upgrades_raise_the_ships_top_speed(Upgrade[] upgrades, float speed)
    {
        PlayTests.PlayWith(GameMode.Action1, 0, upgrades);
        var ship = PlayTests.Player.FirstShip;
        // The target is 20 units away so the ship keeps accelerating over all 30 frames, and the
        // peak speed is recorded.
        Game.Touch(ship.transform.position + new Vector3(0f, 20f, 0f));
        var top = 0f;
        for (var i = 0; i < 30; i++)
        {
            Game.Frames(1);
            top = Mathf.Max(top, ship.GetComponent<Rigidbody>().velocity.magnitude);
        }
        Assert.InRange(top, speed - 0.1f, speed + 0.1f);
    }

    [Theory]
    [InlineData(new[] { Upgrade.Time }, "59 SECONDS")]
    [InlineData(new[] { Upgrade.Time, Upgrade.Time2, Upgrade.Time3 }, "29 SECONDS")]
    public void Time_slow_slows_time_for_ten_seconds_then_cools_down(Upgrade[] upgrades, string cooldown)
    {
        PlayTests.PlayWith(GameMode.Action1, 0, upgrades);
        var button = Game.Find("TimeSlow").GetComponent<ButtonPresser>();
        var label = Game.Find("TimeSlowCooldown").GetComponent<TextMesh>();
        // With only Time upgrades owned, the factor bomb button stays hidden. An empty label means
        // the ability is ready.
        Assert.False(Game.Find("FactorBomb").activeSelf);
        Assert.Equal(string.Empty, label.text);

        Game.Press("TimeSlow");
        Game.Seconds(1f);
        // The trail's playback speed must follow the same slowed scale as the game.
        Assert.InRange(Time2.IndependentTimeScale, 0.099f, 0.11f);
        Assert.InRange(Game.Find("Trail").GetComponent<ParticleSystem>().playbackSpeed, 0.099f, 0.11f);
        Assert.Equal(cooldown, label.text);
        Assert.False(button.Pressable);

        // Ten seconds after the press, the slow has ended, and a press during the cooldown has no
        // effect.
        Game.Seconds(10f);
        Assert.InRange(Time2.IndependentTimeScale, 0.99f, 1f);
        Game.Press("TimeSlow");
        Game.Seconds(1f);
        Assert.InRange(Time2.IndependentTimeScale, 0.99f, 1f);

        // The cooldown is set directly to skip the long wait. About 1.48 seconds remain after one
        // frame, which shows in singular form.
        PlayTests.Player.TimeSlowCooldown = 1.5f;
        Game.Frames(1);
        Assert.Equal("1 SECOND", label.text);
        Game.Seconds(1.6f);
        Assert.Equal(string.Empty, label.text);
        Assert.True(button.Pressable);
    }

    [Fact]
    public void Factor_bomb_sends_a_shockwave_that_divides_each_number_it_reaches_once()
    {
        PlayTests.PlayWith(GameMode.Action1, 0, Upgrade.Bomb);
        var button = Game.Find("FactorBomb").GetComponent<ButtonPresser>();
        Assert.False(Game.Find("TimeSlow").activeSelf);
        Assert.False(button.Pressable);
        // The button only becomes pressable after the picked-up 2 is released.
        PlayTests.PickUp(2);
        Host.Lift(0);
        Game.Frames(2);
        Assert.True(button.Pressable);

        var ship = PlayTests.Player.FirstShip.transform.position;
        var four = PlayTests.Rocks().Single(n => n.Value == 4);
        var sixteen = PlayTests.Rocks().Single(n => n.Value == 16);
        // The 4 and the 16 sit 1.5 units on either side, inside the wave's reach.
        four.transform.position = ship + new Vector3(-1.5f, 0f, 0f);
        sixteen.transform.position = ship + new Vector3(1.5f, 0f, 0f);
        Game.Press("FactorBomb");
        Game.Seconds(1.9f);
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(four == null);
        Assert.Equal(8, sixteen.Value);

        // The 16 leaves range for a frame and comes back. It must still not be divided a second
        // time by the same wave.
        sixteen.transform.position = ship + new Vector3(5f, 0f, 0f);
        Game.Frames(1);
        sixteen.transform.position = ship + new Vector3(1f, 0f, 0f);
        Game.Seconds(1f);
        Assert.Equal(8, sixteen.Value);
        Assert.Equal(1, PlayerData.Instance.Factrons);
        // About 2.9 seconds have passed since the press, which the label shows as 57.
        Assert.Equal("57 SECONDS", Game.Find("FactorBombCooldown").GetComponent<TextMesh>().text);
        Assert.False(button.Pressable);
    }

    [Fact]
    public void A_spent_shockwave_goes_whole_and_takes_no_taps_meant_for_the_HUD()
    {
        PlayTests.PlayWith(GameMode.Action1, 0, Upgrade.Bomb);
        PlayTests.PickUp(2);
        // The pause button is held under the finger while the bomb is readied. After the wave
        // expires, a later tap there must still reach the pause button.
        Game.Touch(Game.Find("PauseButton").transform.position);
        Game.Seconds(1f);
        Host.Lift(0);
        Game.Frames(1);
        Game.Press("FactorBomb");
        Game.Seconds(Shockwave.MaximumLife + 0.1f);
        Assert.Null(Game.Find("Shockwave(Clone)"));
        Game.Press("PauseButton");
        Assert.True(Game.Find("PauseMenu").activeSelf);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void A_second_touch_splits_off_a_second_ship_with_Double_which_merges_back_when_lifted(bool owned)
    {
        PlayTests.PlayWith(GameMode.Action1, 0, owned ? new[] { Upgrade.Double } : new Upgrade[0]);
        var player = PlayTests.Player;
        var first = player.FirstShip;
        var second = player.SecondShip;
        var spot = new Vector3(2f, 0f, 0f);
        Game.Touch(new Vector3(-2f, -3f, 0f));
        Game.Frames(2);
        // Touch index 1 is the second finger, aimed at the spot.
        Game.Touch(spot, 1);
        Game.Seconds(0.7f);
        // Without Double, the second ship stays hidden, away from the spot, and without collision.
        Assert.Equal(!owned, second.IsHidden);
        Assert.Equal(owned, (second.transform.position - spot).magnitude < 0.1f);
        Assert.Equal(owned, second.GetComponent<Collider>().enabled);

        // Lifting the second finger merges the second ship back onto the first.
        Host.Lift(1);
        Game.Seconds(1f);
        Assert.True(second.IsHidden);
        Assert.True((second.transform.position - first.transform.position).magnitude < 0.1f);

        Game.Touch(spot, 1);
        Game.Seconds(0.7f);
        // Lifting the first finger while the second is held makes the ships swap roles, but only
        // with Double.
        Host.Lift(0);
        Game.Frames(2);
        Assert.Equal(owned, player.FirstShip == second && player.SecondShip == first);
    }
}
