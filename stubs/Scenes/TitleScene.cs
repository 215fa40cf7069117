// Stand-in for the title scene made in the Unity editor: the title, level select and upgrade
// menus side by side, with the camera sliding between them, plus the debug console.
using PriveTec.UI;
using UnityEngine;
using UI = UnityEngine.UI;

public static partial class Scenes
{
    static readonly (string Name, Upgrade[] Values, string[] Descriptions)[] UpgradeParts =
    {
        ("Health", new[] { Upgrade.Health, Upgrade.Health2, Upgrade.Health3 }, new[] { "+1 health", "+2 health", "+3 health" }),
        ("Shield", new[] { Upgrade.Shield, Upgrade.Shield2, Upgrade.Shield3 }, new[] { "1 shield", "2 shields", "3 shields" }),
        ("Speed", new[] { Upgrade.Speed, Upgrade.Speed2, Upgrade.Speed3 }, new[] { "faster ship", "even faster ship", "fastest ship" }),
        ("Time", new[] { Upgrade.Time, Upgrade.Time2, Upgrade.Time3 }, new[] { "slow time, 60s cooldown", "slow time, 45s cooldown", "slow time, 30s cooldown" }),
        ("Bomb", new[] { Upgrade.Bomb, Upgrade.Bomb2, Upgrade.Bomb3 }, new[] { "factor bomb, 60s cooldown", "factor bomb, 45s cooldown", "factor bomb, 30s cooldown" }),
        ("Double", new[] { Upgrade.Double }, new[] { "a second ship" }),
    };

    static void BuildTitle()
    {
        var title = Make("Title", null, Vector3.zero);
        Add<Renderer>(title);
        Add<TimedFader>(title).Animation = Frames(0.5f, 0f, 1.5f, 1f, 0.5f, 0f);

        var camera = MainCamera(title.transform.TransformPoint(CameraOffset), title.transform, 0.15f);
        Counter(camera.transform, new Vector3(1f, 2.5f, 5f)).transform.localScale = Vector3.one * 0.45f;

        var levelSelect = BuildLevelSelect();
        var upgrades = BuildUpgradeMenu(levelSelect.transform);
        levelSelect.UpgradeMenu = upgrades.transform;

        var menu = Add<TitleMenu>(Make("TitleMenu"));
        menu.CameraFollower = camera;
        menu.LevelSelectMenu = levelSelect;
        menu.UpgradesMenu = upgrades;

        BuildConsole();
        SoundEffectPlayerAndClock();
    }

    static LevelSelectMenu BuildLevelSelect()
    {
        var root = Make("LevelSelect", null, new Vector3(20f, 0f, 0f));
        var menu = Add<LevelSelectMenu>(root);
        menu.ModeButtons = new ButtonPresser[5];
        for (var i = 0; i < menu.ModeButtons.Length; i++)
        {
            menu.ModeButtons[i] = Button("Action" + (i + 1), root.transform, new Vector3(0f, 3f - 1.2f * i, 0f), UILayer.MainMenu);
        }
        menu.UpgradesButton = Button("Upgrades", root.transform, new Vector3(0f, -3.6f, 0f), UILayer.MainMenu);
        menu.ResetProfileButton = Button("ResetProfileButton", root.transform, new Vector3(-2.6f, -5.2f, 0f), UILayer.MainMenu);
        menu.AddTenPrimesButton = Button("AddTenPrimesButton", root.transform, new Vector3(0f, -5.2f, 0f), UILayer.MainMenu);
        menu.UnlockModeButton = Button("UnlockModeButton", root.transform, new Vector3(2.6f, -5.2f, 0f), UILayer.MainMenu);

        // Nearer the camera than the mode buttons, so it takes the presses while it is shown.
        menu.ExitApplication = Make("ExitPrompt", root.transform, new Vector3(0f, 0f, -1f));
        Text("Question", menu.ExitApplication.transform, new Vector3(0f, 1f, 0f), "Exit?");
        menu.ConfirmExitApplication = Button("ConfirmExit", menu.ExitApplication.transform, new Vector3(-1.3f, 0f, 0f), UILayer.MainMenu);
        menu.DismissExitApplication = Button("DismissExit", menu.ExitApplication.transform, new Vector3(1.3f, 0f, 0f), UILayer.MainMenu);
        return menu;
    }

    static UpgradeMenu BuildUpgradeMenu(Transform levelSelect)
    {
        var root = Make("UpgradeMenu", null, new Vector3(40f, 0f, 0f));
        var menu = Add<UpgradeMenu>(root);
        menu.LevelSelectMenu = levelSelect;
        menu.BackButton = Button("UpgradesBack", root.transform, new Vector3(0f, -5.2f, 0f), UILayer.MainMenu);
        menu.TutorialUI = Button("UpgradeTutorial", root.transform, new Vector3(0f, 0.5f, -0.5f), UILayer.MainMenu, new Vector3(6.5f, 9f, 0.2f));
        Text("Text", menu.TutorialUI.transform, new Vector3(0f, 0f, -0.1f), "Spend primes on upgrades");

        menu.UpgradeUI = Make("UpgradeParts", root.transform, Vector3.zero, active: false);
        for (var i = 0; i < UpgradeParts.Length; i++)
        {
            var part = UpgradeParts[i];
            var panel = Make(part.Name, menu.UpgradeUI.transform, new Vector3(0f, 4.5f - 1.5f * i, 0f));
            var ui = Add<UpgradeUI>(panel);
            ui.Values = part.Values;
            ui.Descriptions = part.Descriptions;
            ui.Description = Text("Description", panel.transform, new Vector3(-1.2f, 0.35f, 0f));
            ui.Cost = Text("Cost", panel.transform, new Vector3(2.6f, 0.35f, 0f));
            ui.Hitbox = Button("Buy" + part.Name, panel.transform, new Vector3(1.9f, -0.2f, 0f), UILayer.MainMenu);
            ui.Levels = new Transform[part.Values.Length];
            for (var level = 0; level < ui.Levels.Length; level++)
            {
                ui.Levels[level] = Make("Level" + (level + 1), panel.transform, new Vector3(-2.8f + 0.5f * level, -0.3f, 0f)).transform;
                Sprite("Inactive", ui.Levels[level]);
                Sprite("Active", ui.Levels[level], Vector3.zero, active: false);
            }
        }
        return menu;
    }

    /// <summary>The debug console: a show button, and a panel with the log, the input and a hide button.</summary>
    static void BuildConsole()
    {
        var root = Make("Console View");
        var console = Add<ConsoleView>(root);

        var show = Make("ShowConsole", root.transform);
        Add<UI.Button>(show).onClick.AddListener(console.ShowConsoleView);

        var panel = Make("ConsolePanel", root.transform, Vector3.zero, active: false);
        var hide = Add<UI.Button>(Make("HideConsole", panel.transform));
        hide.onClick.AddListener(console.HideConsoleView);

        Set(console, "output", Add<UI.Text>(Make("Output", panel.transform)));
        Set(console, "autofillPreview", Add<UI.Text>(Make("AutofillPreview", panel.transform)));
        Set(console, "input", Add<UI.InputField>(Make("Input", panel.transform)));
        Set(console, "showButton", show);
        Set(console, "consoleView", panel);
    }
}
