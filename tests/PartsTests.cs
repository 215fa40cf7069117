// The debug console and the small parts the scenes carry, with the helpers they use.
using System;
using System.Linq;
using System.Reflection;
using PriveTec.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PartsTests
{
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + ", got " + actual);
    }

    static T Child<T>(GameObject parent, string name = "Part") where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    // The console

    /// <summary>A fresh start whose console sets itself up again, as on the program's first start.</summary>
    static InputField StartConsole()
    {
        typeof(ConsoleView).GetField("Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Game.Start();
        return Game.Find("Input").GetComponent<InputField>();
    }

    static void Click(string button)
    {
        Game.Find(button).GetComponent<Button>().onClick.Invoke();
        Game.Frames(1);
    }

    static string Output
    {
        get { return Game.Find("Output").GetComponent<Text>().text; }
    }

    static void Enter(InputField input, string text)
    {
        input.text = text;
        Game.Key(KeyCode.Return);
    }

    [Fact]
    public void The_console_opens_from_its_button_and_echoes_lists_help_and_clears()
    {
        var input = StartConsole();
        Assert.False(Game.Find("ConsolePanel").activeSelf);
        Click("ShowConsole");
        Assert.True(Game.Find("ConsolePanel").activeSelf);
        Assert.False(Game.Find("ShowConsole").activeSelf);

        Enter(input, "echo hello world");
        Assert.EndsWith("<color=#BBB>> echo hello world</color>\n<b>hello world</b>", Output);
        Assert.Equal(string.Empty, input.text);
        // The echo goes to the log once, and into the console only as its bold copy.
        Assert.True(Game.Logged("Console: hello world"));
        Assert.DoesNotContain("Console: hello world", Output);

        Enter(input, "help");
        Assert.Contains("<b>echo</b>\n<b>help</b>\n<b>clear</b>", Output);
        Enter(input, "help e");
        Assert.EndsWith("> help e</color>\n<b>echo</b>", Output);
        Enter(input, "clear");
        Assert.Equal(string.Empty, Output);

        Click("HideConsole");
        Enter(input, "echo unseen");
        Assert.Equal(string.Empty, Output);
        Assert.True(Game.Find("ShowConsole").activeSelf);
    }

    [Fact]
    public void Tab_completes_a_command_and_lists_the_commands_sharing_what_was_typed()
    {
        var input = StartConsole();
        ConsoleView.RegisterCommand("clock", args => { });
        Click("ShowConsole");
        var preview = Game.Find("AutofillPreview").GetComponent<Text>();

        input.text = "EC";
        Game.Frames(1);
        Assert.Equal("<color=#0000>EC</color>ho", preview.text);
        Game.Key(KeyCode.Tab);
        Assert.Equal("echo", input.text);

        input.text = "c";
        Game.Key(KeyCode.Tab);
        Assert.Equal("cl", input.text);
        Game.Key(KeyCode.Tab);
        Assert.Equal("cl", input.text);
        Assert.EndsWith("<b>clear</b>\n<b>clock</b>", Output);
    }

    [Theory]
    [InlineData("Help", "'Help' is not a recognised command, did you mean help.")]
    [InlineData("xyz 1", "'xyz' is not a recognised command.")]
    public void An_unknown_command_is_answered_with_the_commands_it_may_mean(string typed, string answer)
    {
        var input = StartConsole();
        Click("ShowConsole");
        Enter(input, typed);
        Assert.EndsWith("<color=#FBB><b>" + answer + "</b></color>", Output);
    }

    [Fact]
    public void Log_lines_show_in_the_console_across_scenes_and_only_the_last_40_stay()
    {
        StartConsole();
        Game.Seconds(2.6f);
        Game.Press("Action1");
        Assert.Equal("Action", Host.SceneName);
        Assert.Contains("LevelStarted: Action1", Output);

        Debug.LogWarning("careful");
        Debug.LogError("broken");
        Assert.EndsWith("<color=#FFC>careful</color>\n<color=#FBB>broken</color>", Output);
        for (var i = 0; i < 45; i++)
        {
            Debug.Log("line " + i);
        }
        var lines = Output.Split('\n');
        Assert.Equal(ConsoleView.History, lines.Length);
        Assert.Equal("line 5", lines[0]);
    }

    // The parts

    [Fact]
    public void The_Factron_counter_shows_the_balance_and_pulses_its_icon_when_it_changes()
    {
        Game.Start();
        PlayerData.Instance.Factrons = 12;
        Game.Frames(1);
        var counter = Game.Find("PrimeCounter");
        var icon = counter.transform.Find("Icon");
        Assert.Equal("12", counter.GetComponent<TextMesh>().text);
        Assert.Equal(0.16f, icon.localScale.x, 3);

        PlayerData.Instance.Factrons = 42;
        var peak = 0f;
        for (var i = 0; i < 45; i++)
        {
            Game.RealSeconds(1f / 60f);
            peak = Math.Max(peak, icon.localScale.x);
        }
        Assert.Equal("42", counter.GetComponent<TextMesh>().text);
        Assert.True(peak > 0.3f);
        Assert.Equal(0.16f, icon.localScale.x, 3);
    }
    [Fact]
    public void The_FPS_counter_hides_until_shown_then_reports_the_average_rate_in_a_warning_colour()
    {
        Game.Start();
        var bare = new GameObject("Bare").AddComponent<FPS>();
        var go = new GameObject("FPS");
        var text = go.AddComponent<GUIText>();
        go.AddComponent<FPS>();
        Game.Frames(1);
        Assert.False(bare.enabled);
        Assert.True(Game.Logged("needs a GUIText component"));
        Assert.False(go.activeSelf);

        go.SetActive(true);
        for (var i = 0; i < 5; i++)
        {
            System.Threading.Thread.Sleep(150);
            Game.Frames(1);
        }
        Assert.Matches(@"^\d+\.\d\d FPS$", text.text);
        Assert.True(float.Parse(text.text.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture) < 10f);
        Assert.Equal(Color.red, text.material.color);
    }

    [Fact]
    public void The_stage_text_steps_through_its_fade_frames_and_its_destroyer_removes_it()
    {
        Game.Play(GameMode.Action1);
        var text = Game.Find<TimedFader>().gameObject;
        Assert.Equal("Stage 1", text.GetComponent<TextMesh>().text);
        var material = text.GetComponent<Renderer>().material;
        Game.Seconds(0.2f);
        Assert.True(material.color.a < 0.05f);
        Game.Seconds(1.5f);
        Assert.True(material.color.a > 0.9f);
        Game.Seconds(1.2f);
        Assert.True(material.color.a < 0.3f);
        Assert.True(text != null);

        Game.Seconds(0.3f);
        Assert.True(text == null);
    }

    [Fact]
    public void A_distance_fader_fades_its_parts_with_the_distance_from_the_camera()
    {
        Game.Start();
        var root = new GameObject("Faded");
        // The camera is at z -11.3, so this is 18 away: half faded.
        root.transform.position = new Vector3(0f, 0f, 6.7f);
        var text = Child<TextMesh>(root);
        var sprite = Child<SpriteRenderer>(root);
        var line = sprite.gameObject.AddComponent<LineRenderer>();
        var tinted = Child<Renderer>(root);
        tinted.material.SetColor("_TintColor", Color.white);
        var plain = Child<Renderer>(root);
        var fading = Child<ParticleSystem>(root, "Sparks (Fade)");
        var kept = Child<ParticleSystem>(root, "Sparks");
        root.AddComponent<DistanceFader>();
        Game.Frames(1);
        Assert.Equal(0.5f, text.color.a, 3);
        Assert.Equal(0.5f, sprite.color.a, 3);
        Assert.Equal(0.5f, line.startColor.a, 3);
        Assert.Equal(0.25f, tinted.material.GetColor("_TintColor").a, 3);
        Assert.Equal(0.5f, plain.material.color.a, 3);
        Assert.Equal(0.5f, fading.startColor.a, 3);
        Assert.Equal(1f, kept.startColor.a);

        root.transform.position = new Vector3(0f, 0f, 13f);
        Game.Frames(1);
        Assert.Equal(0f, text.color.a);
        root.transform.position = Vector3.zero;
        Game.Frames(1);
        Assert.Equal(1f, text.color.a);
    }

    [Fact]
    public void Render_queue_anchor_and_particle_speed_helpers_apply_their_settings()
    {
        Game.Start();
        var shared = new Material();
        var other = new GameObject("Other").AddComponent<Renderer>();
        other.sharedMaterial = shared;
        var go = new GameObject("Helpers");
        go.SetActive(false);
        go.AddComponent<Renderer>().sharedMaterial = shared;
        go.AddComponent<RenderQueueSetter>().RenderQueue = 3100;
        go.AddComponent<UIAnchor>().ScreenOffset = new Vector2(0.5f, 1f);
        var particles = go.AddComponent<ParticleSystem>();
        go.AddComponent<ParticleSpeeder>();
        go.transform.localPosition = new Vector3(0f, 0f, 2f);
        go.SetActive(true);

        Assert.Equal(3100, go.GetComponent<Renderer>().material.renderQueue);
        Assert.Equal(2000, other.sharedMaterial.renderQueue);
        // Pinned to the top left of the 8.2 x 12.8 play area.
        Near(new Vector3(-3.6f, 5.4f, 2f), go.transform.localPosition);

        Time2.SlowTimeFor(10f);
        Game.Seconds(1f);
        Assert.True(Time2.IndependentTimeScale < 0.2f);
        Assert.Equal(Time2.IndependentTimeScale, particles.playbackSpeed);
    }

    [Fact]
    public void A_number_slot_keeps_a_number_respawning_it_when_taken_and_settles_it_at_its_size()
    {
        Game.Play(GameMode.Action1);
        var level = Game.Find<LevelState>();
        var slot = NumberSlot.Create(true, 7);
        slot.transform.SetParent(level.transform, false);
        slot.transform.localPosition = new Vector3(3f, 4f, 0f);
        var placed = new GameObject("Placed");
        placed.transform.localScale = Vector3.one * 1.5f;
        var empty = placed.AddComponent<NumberSlot>();
        empty.SpawnWhenEmpty = false;
        Game.Frames(1);
        var seven = slot.Occupant;
        Assert.Equal(7, seven.Value);
        Assert.True(empty.Occupant == null);

        Game.Seconds(1.5f);
        Near(new Vector3(0f, 0f, 0.01f), seven.transform.localPosition);
        Assert.Equal(1f, slot.transform.localScale.x, 2);
        // A slot placed in a scene settles at two thirds of its scale.
        Assert.Equal(0.999f, placed.transform.localScale.x, 2);
        // The only slot in a stage shows its prime large.
        Assert.StartsWith("PrimeActive", seven.Appearances.Single(a => a.activeSelf).name);

        UnityEngine.Object.Destroy(seven.gameObject);
        Game.Frames(2);
        Assert.True(slot.Occupant != null && slot.Occupant != seven);
        Assert.Equal(7, slot.Occupant.Value);
        Assert.True(empty.Occupant == null);
    }

    [Fact]
    public void A_follower_eases_to_its_target_offset_and_turn_and_keeps_still_unless_stepped()
    {
        Game.Start();
        var target = new GameObject("Target").transform;
        target.position = new Vector3(3f, 0f, 0f);
        target.eulerAngles = new Vector3(0f, 0f, 90f);
        var follower = new GameObject("Follower").AddComponent<Follower>();
        follower.Target = target;
        follower.FollowOffset = new Vector3(1f, 0f, -2f);
        follower.SmoothTime = 0.05f;
        var idle = new GameObject("Idle").AddComponent<Follower>();
        idle.Target = target;
        idle.FollowConstantly = false;

        Game.RealSeconds(0.5f);
        Assert.True(follower.HasReachedTarget);
        Near(new Vector3(3f, 1f, -2f), follower.transform.position);
        Assert.Equal(90f, follower.transform.eulerAngles.z, 1);
        Assert.Equal(Vector3.zero, idle.transform.position);
        idle.FollowStep();
        Assert.NotEqual(Vector3.zero, idle.transform.position);
    }

    // The helpers

    [Fact]
    public void The_ability_label_flies_in_along_its_Bezier_path_and_goes_once_past_the_camera()
    {
        Game.Play(GameMode.Action1);
        var label = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("LABEL_SlowTime"));
        Game.Frames(16);
        Assert.Same(Camera.main.transform, label.transform.parent);
        Assert.Equal(21.9125f, label.transform.localPosition.z, 2);
        Game.Frames(15);
        Assert.Equal(11.3f, label.transform.localPosition.z, 2);
        Game.Frames(15);
        Assert.True(label == null);
    }
}
