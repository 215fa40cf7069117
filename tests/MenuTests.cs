// The title, level select and upgrade shop menus, and the save data they show.
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    static string CameraTarget
    {
        // Menus are told apart by the object the camera's Follower is heading to.
        get { return Camera.main.GetComponent<Follower>().Target.name; }
    }

    static bool Shown(string name)
    {
        // Game.Find also searches inactive objects, so a hidden menu part is found and reads
        // false; a name with no object gives null, and reading activeSelf on it throws.
        return Game.Find(name).activeSelf;
    }

    static string Counter
    {
        // The Factron count as level select displays it.
        get { return Game.Find("PrimeCounter").GetComponent<TextMesh>().text; }
    }

    static string PartText(string part, string child)
    {
        return Game.Find(part).transform.Find(child).GetComponent<TextMesh>().text;
    }

    /// <summary>Waits out the title fade of a first start.</summary>
    static void ToLevelSelect()
    {
        // 2.6 s is 78 frames, past the 2.5 s at which the first test sees the camera turn to level
        // select.
        Game.Seconds(2.6f);
    }

    /// <summary>Opens the shop from level select and presses its tutorial panel away.</summary>
    static void OpenShop()
    {
        Game.Press("Upgrades");
        // A press anywhere on the panel dismisses it; the extra frame lets the shop parts show.
        Game.Press("UpgradeTutorial");
        Game.Frames(1);
    }

    static int Purchases
    {
        // Counts purchase log lines; Game.Start clears the logs, so the count covers only the
        // current start.
        get { return Game.Logs.Count(line => line.StartsWith("UpgradePurchased")); }
    }

    [Fact]
    public void The_title_fades_in_and_when_its_fade_ends_the_camera_goes_to_level_select()
    {
        Game.Start();
        var title = Game.Find("Title").GetComponent<Renderer>().material;
        // The title starts fully transparent.
        Assert.Equal(0f, title.color.a);
        Game.Seconds(1.5f);
        Assert.True(title.color.a > 0.9f);
        // Level select takes no presses while the title shows.
        Game.Press("Action1");
        Assert.Equal("Title", Host.SceneName);
        Assert.Equal("Title", CameraTarget);

        Game.Seconds(1f);
        Assert.Equal("LevelSelect", CameraTarget);
        // The camera's move counts wall-clock time, so it needs real seconds to reach level
        // select.
        Game.RealSeconds(1f);
        Assert.True(Camera.main.GetComponent<Follower>().HasReachedTarget);
    }

    [Theory]
    [InlineData((int)MainMenu.LevelSelect, "LevelSelect")]
    [InlineData((int)MainMenu.Upgrades, "UpgradeMenu")]
    public void A_later_title_load_opens_at_once_at_the_menu_asked_for(int menu, string target)
    {
        Game.Start();
        TitleMenu.MenuToStartAt = (MainMenu)menu;
        Host.LoadScene("Title");
        Game.Frames(1);
        Assert.Equal(target, CameraTarget);
        Assert.Equal(UILayer.MainMenu, UILayers.Current);
        // After one use, the start menu falls back to level select.
        Assert.Equal(MainMenu.LevelSelect, TitleMenu.MenuToStartAt);
    }

    [Fact]
    public void Level_select_shows_only_unlocked_modes_and_a_mode_button_starts_that_mode()
    {
        Game.Start();
        PlayerData.Instance.UnlockMode(GameMode.Action3);
        ToLevelSelect();
        // Action1 is open without any unlock, and Action3 is shown because it was unlocked above.
        Assert.Equal(new[] { true, false, true, false, false }, Enumerable.Range(1, 5).Select(i => Shown("Action" + i)));

        Game.Press("Action3");
        Assert.Equal("Action", Host.SceneName);
        Assert.True(Game.Logged("LevelStarted: Action3"));
        Game.Frames(1);
        // The startStage line is logged one frame after the scene loads.
        Assert.True(Game.Logged("startStage(10,"));
    }

    [Theory]
    [InlineData(29, false, false)]
    [InlineData(30, false, true)]
    [InlineData(30, true, true)]
    public void The_upgrades_button_shows_from_30_Factrons_or_one_upgrade_owned(int factrons, bool buyHealth, bool shown)
    {
        Game.Start();
        PlayerData.Instance.Factrons = factrons;
        if (buyHealth)
        {
            // Buying Health at 30 leaves 0 Factrons, so in that case the button shows only because
            // an upgrade is owned.
            Assert.True(PlayerData.Instance.UnlockUpgrade(Upgrade.Health));
        }
        ToLevelSelect();
        Assert.Equal(shown, Shown("Upgrades"));
        if (shown)
        {
            Game.Press("Upgrades");
            Assert.Equal("UpgradeMenu", CameraTarget);
        }
    }

    [Fact]
    public void Escape_brings_the_exit_prompt_which_dismiss_hides_and_confirm_quits()
    {
        Game.Start();
        // Set after Start, which resets the platform to Linux, because the exit prompt appears
        // only on Android.
        Application.platform = RuntimePlatform.Android;
        ToLevelSelect();
        Assert.False(Shown("ExitPrompt"));
        Game.Key(KeyCode.Escape);
        Assert.True(Shown("ExitPrompt"));
        Game.Press("DismissExit");
        Assert.False(Shown("ExitPrompt"));
        Assert.False(Host.QuitRequested);

        Game.Key(KeyCode.Escape);
        Game.Press("ConfirmExit");
        Assert.False(Shown("ExitPrompt"));
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void The_tutorial_panel_gives_way_to_the_shop_where_each_part_shows_its_next_upgrade_and_cost()
    {
        Game.Start();
        PlayerData.Instance.Factrons = 30;
        ToLevelSelect();
        Game.Press("Upgrades");
        Assert.True(Shown("UpgradeTutorial"));
        Assert.False(Shown("UpgradeParts"));
        // The panel lies over the shop, so a press on a part only puts the panel away.
        Game.Press("BuyHealth");
        Game.Frames(1);
        Assert.False(Shown("UpgradeTutorial"));
        Assert.True(Shown("UpgradeParts"));
        Assert.Equal(30, PlayerData.Instance.Factrons);

        Assert.Equal("+1 health", PartText("Health", "Description"));
        Assert.Equal("30", PartText("Health", "Cost"));
        Assert.Equal("a second ship", PartText("Double", "Description"));
        Assert.Equal("30", PartText("Double", "Cost"));
        // Level1 of Health shows its inactive look while nothing is owned.
        Assert.True(Game.Find("Health").transform.Find("Level1/Inactive").gameObject.activeSelf);
    }

    [Fact]
    public void A_press_buys_the_next_tier_when_the_Factrons_suffice_and_is_refused_when_they_dont()
    {
        Game.Start();
        PlayerData.Instance.Factrons = 80;
        ToLevelSelect();
        OpenShop();
        Game.Press("BuyHealth");
        // 80 − 30 leaves 50, which is less than the next cost of 60, so the second press is
        // refused.
        Assert.Equal(50, PlayerData.Instance.Factrons);
        Assert.Equal("+2 health", PartText("Health", "Description"));
        Assert.Equal("60", PartText("Health", "Cost"));
        Assert.True(Game.Find("Health").transform.Find("Level1/Active").gameObject.activeSelf);
        Assert.False(Game.Find("Health").transform.Find("Level1/Inactive").gameObject.activeSelf);
        Assert.Equal("50", Counter);

        Game.Press("BuyHealth");
        Assert.Equal(50, PlayerData.Instance.Factrons);
        Assert.Equal("+2 health", PartText("Health", "Description"));
        Assert.False(Game.Find("Health").transform.Find("Level2/Active").gameObject.activeSelf);
        Assert.Equal(1, Purchases);
    }

    [Fact]
    public void A_fully_upgraded_part_says_so_hides_its_cost_and_sells_nothing_more()
    {
        Game.Start();
        PlayerData.Instance.Factrons = 240;
        ToLevelSelect();
        OpenShop();
        // 240 − 30 − 60 − 90 leaves 60; the single Double tier then costs 30, leaving 30 for the
        // refused Health press, and 4 purchases in all.
        foreach (var cost in new[] { "30", "60", "90" })
        {
            Assert.Equal(cost, PartText("Health", "Cost"));
            Game.Press("BuyHealth");
        }
        Assert.Equal("this part is fully upgraded", PartText("Health", "Description"));
        Assert.False(Game.Find("Health").transform.Find("Cost").gameObject.activeSelf);
        // The second ship has a single tier.
        Game.Press("BuyDouble");
        Assert.Equal("this part is fully upgraded", PartText("Double", "Description"));
        Assert.Equal(30, PlayerData.Instance.Factrons);

        Game.Press("BuyHealth");
        Assert.Equal(30, PlayerData.Instance.Factrons);
        Assert.Equal(4, Purchases);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Back_and_Escape_return_from_the_shop_to_level_select(bool escape)
    {
        Game.Start();
        PlayerData.Instance.Factrons = 30;
        ToLevelSelect();
        Game.Press("Upgrades");
        if (escape)
        {
            Game.Key(KeyCode.Escape);
        }
        else
        {
            Game.Press("UpgradesBack");
        }
        Assert.Equal("LevelSelect", CameraTarget);
        // Level select hears Escape as well, but brings up its exit prompt only on Android.
        Assert.False(Shown("ExitPrompt"));
    }

    [Fact]
    public void Factrons_and_unlocked_modes_survive_a_restart()
    {
        Game.Start();
        PlayerData.Instance.UnlockMode(GameMode.Action2);
        PlayerData.Instance.Factrons = 100;

        // Keeping the save leaves PlayerPrefs in place, while Start still clears the cached player
        // data, so the values are read back from storage.
        Game.Start(keepSave: true);
        ToLevelSelect();
        Assert.Equal("100", Counter);
        Assert.True(Shown("Action2"));
        Assert.False(Shown("Action3"));
    }

    [Fact]
    public void Owned_upgrades_survive_a_restart()
    {
        Game.Start();
        PlayerData.Instance.Factrons = 100;
        PlayerData.Instance.UnlockUpgrade(Upgrade.Time);

        Game.Start(keepSave: true);
        ToLevelSelect();
        // 100 − 70 shows that the first Time tier cost 30, and the shop then offers Time's next
        // tier.
        Assert.Equal("70", Counter);
        OpenShop();
        Assert.Equal("slow time, 45s cooldown", PartText("Time", "Description"));
        Assert.Equal("+1 health", PartText("Health", "Description"));
    }

    [Fact]
    public void The_reset_button_clears_Factrons_modes_and_upgrades_for_good()
    {
        Game.Start();
        PlayerData.Instance.Factrons = 100;
        PlayerData.Instance.UnlockMode(GameMode.Action2);
        PlayerData.Instance.UnlockUpgrade(Upgrade.Health);
        ToLevelSelect();
        Game.Press("ResetProfileButton");
        Game.Frames(1);
        Assert.True(Game.Logged("DebugResetProfile"));
        Assert.Equal("0", Counter);
        // The reset shows in the menus at once, without a restart.
        Assert.False(Shown("Action2"));
        Assert.False(Shown("Upgrades"));

        Game.Start(keepSave: true);
        ToLevelSelect();
        Assert.Equal("0", Counter);
        Assert.False(Shown("Action2"));
        Assert.False(Shown("Upgrades"));
    }

    [Fact]
    public void A_damaged_save_keeps_what_can_be_read()
    {
        Game.Start();
        // Entries are separated by "~" and written as "Name = value": "lots" does not parse, so
        // Factrons stay 0, the Action4 entry of -1 leaves that mode hidden, and the unknown and
        // malformed entries do not stop Action3 from being read as unlocked.
        PlayerPrefs.SetString("SaveData", "Factrons = lots~Action3 = 2~Action4 = -1~Score = 9~junk~");
        Game.Start(keepSave: true);
        ToLevelSelect();
        Assert.Equal("0", Counter);
        Assert.Equal(new[] { true, false, true, false, false }, Enumerable.Range(1, 5).Select(i => Shown("Action" + i)));
    }
}
