// Stand-in for the action scene made in the Unity editor: the camera with the pause, lose and
// victory menus in front of it, the game mode, the player's ships and HUD riding on a follower of
// the current stage, and the mothership of the defense stages.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>HUD depth in the stage's space: nearer the camera than the play plane.</summary>
    const float HudZ = -1f;

    /// <summary>Menus hang this far in front of the camera, nearer than any stage.</summary>
    const float MenuDistance = 5f;

    static void BuildAction()
    {
        var state = Make("GameModeState", null, Vector3.zero);
        var gameModeState = Add<GameModeState>(state);
        Add<MusicPlayer>(state);
        Add<AudioSource>(state);

        var camera = MainCamera(CameraOffset, state.transform, 0.15f);
        gameModeState.CameraFollower = camera;
        gameModeState.PauseMenu = BuildPauseMenu(camera.transform);
        gameModeState.LoseMenu = BuildLoseMenu(camera.transform);
        gameModeState.VictoryMenu = BuildVictoryMenu(camera.transform);

        var ui = Make("GameUIFollower", null, Vector3.zero);
        var uiFollower = Add<Follower>(ui);
        uiFollower.FollowOffset = Vector3.zero;
        uiFollower.SmoothTime = 0.02f;
        uiFollower.Target = state.transform;
        gameModeState.GameUIFollower = uiFollower;
        BuildPlayer(ui.transform);
        Anchored(Counter(ui.transform, new Vector3(0f, 0f, HudZ)), 4.1f);
        gameModeState.PauseButton = Anchored(Button("PauseButton", ui.transform, new Vector3(0f, 0f, HudZ), UILayer.Game, new Vector3(1f, 0.8f, 0.2f)), 1.4f);
        Add<FPS>(Add<GUIText>(Make("FPS", ui.transform, new Vector3(0f, 0f, HudZ))).gameObject);

        BuildMothership();
        SoundEffectPlayerAndClock();
    }

    /// <summary>An inactive menu panel hanging in front of the camera, scaled to look as it would on the playfield.</summary>
    static GameObject MenuPanel(string name, Transform camera)
    {
        var panel = Make(name, camera, new Vector3(0f, 0f, MenuDistance), active: false);
        panel.transform.localScale = Vector3.one * (MenuDistance / CameraDistance);
        return panel;
    }

    static PauseMenu BuildPauseMenu(Transform camera)
    {
        var panel = MenuPanel("PauseMenu", camera);
        var menu = Add<PauseMenu>(panel);
        Text("Title", panel.transform, new Vector3(0f, 3f, 0f), "PAUSED");
        menu.BackButton = Button("PauseBack", panel.transform, new Vector3(0f, 1f, 0f), UILayer.Paused);
        menu.ExitButton = Button("PauseExit", panel.transform, new Vector3(0f, -1f, 0f), UILayer.Paused);
        return menu;
    }

    static LoseMenu BuildLoseMenu(Transform camera)
    {
        var panel = MenuPanel("LoseMenu", camera);
        var menu = Add<LoseMenu>(panel);
        menu.StageReachedText = Text("StageReached", panel.transform, new Vector3(0f, 1f, 0f));
        menu.ContinueButton = Button("LoseContinue", panel.transform, new Vector3(0f, -1f, 0f), UILayer.VictoryMenu);
        return menu;
    }

    static VictoryMenu BuildVictoryMenu(Transform camera)
    {
        var panel = MenuPanel("VictoryMenu", camera);
        var menu = Add<VictoryMenu>(panel);
        var collected = Text("PrimesCollected", panel.transform, new Vector3(0f, 1f, 0f));
        Add<FactronsCollectedSinceModeStart>(collected.gameObject).textMesh = collected;
        menu.ContinueButton = Button("VictoryContinue", panel.transform, new Vector3(0f, -1f, 0f), UILayer.VictoryMenu);
        return menu;
    }

    static void BuildPlayer(Transform parent)
    {
        var root = Make("Player", parent, Vector3.zero);
        var player = Add<Player>(root);
        player.TouchDragger = Add<TouchDragger>(Make("TouchDragger", root.transform));
        player.HealthBar = BuildHealthBar(root.transform);

        // HUD copy of the held prime; it never collides.
        player.ValueDisplay = NumberBase("ValueDisplay", root.transform, new Vector3(0f, 4.7f, HudZ), collider: false);
        player.ValueDisplay.transform.localScale = Vector3.one * 0.6f;
        player.ValueDisplay.GetComponent<Rigidbody>().isKinematic = true;

        player.TimeSlowAbility = Ability("TimeSlow", root.transform, -2.4f);
        player.TimeSlowLabel = Text("TimeSlowLabel", root.transform, new Vector3(-2.4f, 4.2f, HudZ), "SLOW TIME").gameObject;
        player.TimeSlowCooldownLabel = Text("TimeSlowCooldown", root.transform, new Vector3(-2.4f, 3.9f, HudZ));
        player.FactorBombAbility = Ability("FactorBomb", root.transform, 2.4f);
        player.FactorBombLabel = Text("FactorBombLabel", root.transform, new Vector3(2.4f, 4.2f, HudZ), "FACTOR BOMB").gameObject;
        player.FactorBombCooldownLabel = Text("FactorBombCooldown", root.transform, new Vector3(2.4f, 3.9f, HudZ));
        player.ShockwavePrefab = Resources.Load<GameObject>("Shockwave").GetComponent<Shockwave>();

        player.FirstShip = BuildShip("Ship1", player);
        player.SecondShip = BuildShip("Ship2", player);
    }

    static GameObject Ability(string name, Transform parent, float x)
    {
        var button = Button(name, parent, new Vector3(x, 4.7f, HudZ), UILayer.Game, new Vector3(1f, 0.8f, 0.2f));
        Add<Renderer>(button.gameObject);
        // Drawn in the overlay queue, over the stage.
        Add<RenderQueueSetter>(button.gameObject).RenderQueue = 4000;
        return button.gameObject;
    }

    /// <summary>Pins a HUD item a distance x from the play area's left edge, one unit below its top edge.</summary>
    static T Anchored<T>(T component, float x) where T : Component
    {
        Add<UIAnchor>(component.gameObject).ScreenOffset = new Vector2(x, 1f);
        return component;
    }

    /// <summary>Pips sit in frames, as HealthBar shows or hides the frame of each pip.</summary>
    static HealthBar BuildHealthBar(Transform parent)
    {
        var root = Make("HealthBar", parent, new Vector3(0f, 0f, HudZ));
        var bar = Anchored(Add<HealthBar>(root), 6.85f);
        bar.PipsObjects = new GameObject[6];
        for (var i = 0; i < bar.PipsObjects.Length; i++)
        {
            var frame = Sprite("PipFrame" + (i + 1), root.transform, new Vector3(-1.125f + 0.45f * i, 0f, 0f));
            bar.PipsObjects[i] = Sprite("Pip", frame.transform, new Vector3(0f, 0f, -0.05f));
        }
        bar.ShieldPips = new GameObject[3];
        for (var i = 0; i < bar.ShieldPips.Length; i++)
        {
            bar.ShieldPips[i] = Sprite("ShieldPip" + (i + 1), root.transform, new Vector3(0f, 0f, -0.1f));
        }
        return bar;
    }

    /// <summary>A ship flies on the play plane; Ship reads its value from the Player it is parented to.</summary>
    static Ship BuildShip(string name, Player player)
    {
        var go = Make(name, player.transform, new Vector3(0f, -3f, 0f));
        var ship = Add<Ship>(go);
        ship.HealthBar = player.HealthBar;
        ship.ValueDisplay = player.ValueDisplay;
        ship.EngineLoop = Sprite("EngineLoop", go.transform, new Vector3(-0.3f, 0f, 0f));
        ship.TrailParticles = Particles(Make("Trail", go.transform, new Vector3(-0.3f, 0f, 0f)));
        Add<Renderer>(go);
        Add<Rigidbody>(go).drag = 0f;
        Add<SphereCollider>(go).radius = 0.3f;
        Add<AudioSource>(go);
        return ship;
    }

    /// <summary>
    /// Parked out of the way until a defense stage calls it in. Each pillar's top sits just below
    /// the prime it raises (ActionRules.DefensePrimeLocations, with the mothership at the stage's
    /// bottom edge), since a prime there has a radius of 0.25.
    /// </summary>
    static void BuildMothership()
    {
        var root = Make("Mothership", null, new Vector3(0f, -100f, 0f));
        Add<Mothership>(root);
        var bottom = Platform.Current.LogicalBounds.yMin;
        var primeHeights = new[] { -4.7f, -5.55f, -4.7f, -5.55f, -4.7f };
        for (var i = 0; i < primeHeights.Length; i++)
        {
            var top = primeHeights[i] - bottom - 0.25f - 0.05f;
            var pillar = Box("Pillar" + (i + 1), root.transform, new Vector3(-3f + 1.5f * i, top - 0.5f, 0f), Vector3.one, trigger: false);
            Add<MothershipPillar>(pillar.gameObject);
            Add<AudioSource>(pillar.gameObject);
        }
    }
}
