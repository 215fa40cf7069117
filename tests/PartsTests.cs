// The debug console and the small parts the scenes carry, with the helpers they use.
using System;
using System.Linq;
using System.Reflection;
using PriveTec.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests for the debug console and the parts a stage carries. Each test begins with Game.Start or
/// Game.Play, and the console tests also reset the console's static instance first.
/// </summary>
public class PartsTests
{
    /// <summary>
    /// Compares the length of the difference vector against the tolerance, 0.01 units by default,
    /// so this is a distance check rather than a check on each axis.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + ", got " + actual);
    }

    // The console

    /// <summary>A fresh start whose console sets itself up again, as on the program's first start.</summary>
    static InputField StartConsole()
    {
        // Instance is static, so it outlives a single test. Writing null into it by reflection
        // before Game.Start means the start finds no console left over from an earlier test.
        typeof(ConsoleView).GetField("Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Game.Start();
        return Game.Find("Input").GetComponent<InputField>();
    }

    static void Click(string button)
    {
        // The button's onClick is invoked directly rather than through a pointer, and one frame is
        // run before the caller asserts.
        Game.Find(button).GetComponent<Button>().onClick.Invoke();
        Game.Frames(1);
    }

    static string Output
    {
        get { return Game.Find("Output").GetComponent<Text>().text; }
    }

    static void Enter(InputField input, string text)
    {
        // The whole command is in the field before Return is pressed; after a command runs, the
        // field is expected to be empty again.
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
        // With no argument, help lists echo, help and clear in that order.
        Assert.Contains("<b>echo</b>\n<b>help</b>\n<b>clear</b>", Output);
        // The argument matches from the start of each name. All three names contain an e, but only
        // echo begins with one.
        Enter(input, "help e");
        Assert.EndsWith("> help e</color>\n<b>echo</b>", Output);
        Enter(input, "clear");
        Assert.Equal(string.Empty, Output);

        Click("HideConsole");
        // While the panel is hidden, an entered command leaves the output empty.
        Enter(input, "echo unseen");
        Assert.Equal(string.Empty, Output);
        Assert.True(Game.Find("ShowConsole").activeSelf);
    }

    [Fact]
    public void Tab_completes_a_command_and_lists_the_commands_sharing_what_was_typed()
    {
        var input = StartConsole();
        // A second name starting with "cl" is registered so that "c" matches two commands, clear
        // and clock.
        ConsoleView.RegisterCommand("clock", args => { });
        Click("ShowConsole");
        var preview = Game.Find("AutofillPreview").GetComponent<Text>();

        // Upper-case "EC" still matches echo. The preview keeps the typed part inside a color tag
        // and appends the rest of the name, and Tab then writes the full lower-case name.
        input.text = "EC";
        Game.Frames(1);
        Assert.Equal("<color=#0000>EC</color>ho", preview.text);
        Game.Key(KeyCode.Tab);
        Assert.Equal("echo", input.text);

        // Tab extends "c" to "cl", the longest prefix that clear and clock share. A second Tab has
        // nothing more to add, so it keeps "cl" and prints both candidates.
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
        // "Help" differs from help only in case, so the answer suggests help. For "xyz 1" only the
        // first word, the command name, is quoted.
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
        // The line logged when the level starts is read after the Action scene has loaded, so the
        // console and its text outlast the scene change.
        Assert.Equal("Action", Host.SceneName);
        Assert.Contains("LevelStarted: Action1", Output);

        Debug.LogWarning("careful");
        Debug.LogError("broken");
        // Warnings and errors each get their own color tag, while plain Log lines stay untagged.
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
        // The icon's resting scale is 0.16.
        Assert.Equal(0.16f, icon.localScale.x, 3);

        PlayerData.Instance.Factrons = 42;
        // 45 steps of 1/60 s of real time cover 0.75 s. The largest scale seen must pass 0.3,
        // about twice the resting size, and by the end the icon is back at 0.16.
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
    public void The_HUDs_FPS_counter_hides_until_shown_then_reports_the_average_rate_in_a_warning_colour()
    {
        Game.Play(GameMode.Action1);
        var go = Game.Find("FPS");
        var text = go.GetComponent<GUIText>();
        Assert.False(go.activeSelf);

        go.SetActive(true);
        // Each frame follows a 150 ms sleep, which gives about 1 / 0.15 ≈ 6.7 frames a second.
        // That rate is below 10, is shown with two decimals, and is drawn in red.
        for (var i = 0; i < 9; i++)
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
        // The alpha samples trace the fade: under 0.05 at 0.2 s, over 0.9 at 1.7 s, and under 0.3
        // at 2.9 s while the object still exists.
        Game.Seconds(0.2f);
        Assert.True(material.color.a < 0.05f);
        Game.Seconds(1.5f);
        Assert.True(material.color.a > 0.9f);
        Game.Seconds(1.2f);
        Assert.True(material.color.a < 0.3f);
        Assert.True(text != null);

        Game.Seconds(0.3f);
        // Unity's overloaded == makes a destroyed object compare equal to null, which is how its
        // removal is detected.
        Assert.True(text == null);
    }

    [Fact]
    public void The_stage_the_camera_leaves_fades_out_as_the_next_fades_in()
    {
        Game.Play(GameMode.Action1);
        var text = Game.Stage.transform.Find("TutorialText").GetComponent<TextMesh>();
        // Two frames after the win, the old text is still opaque and the next stage's first
        // renderer is fully transparent.
        Game.Stage.IsWon = true;
        Game.Frames(2);
        var next = Game.Stage.GetComponentsInChildren<Renderer>().First();
        Assert.Equal(1f, text.color.a);
        Assert.Equal(0f, next.material.color.a);

        // The crossfade is measured in real seconds. Both alphas have moved after 0.3 s, and by
        // 1.8 s the new stage is nearly opaque.
        Game.RealSeconds(0.3f);
        Assert.True(text.color.a < 0.99f);
        Assert.True(next.material.color.a > 0.01f);
        Game.RealSeconds(1.5f);
        Assert.InRange(next.material.color.a, 0.98f, 1f);
    }

    [Fact]
    public void The_HUD_is_pinned_below_the_play_areas_top_and_its_abilities_draw_over_the_stage()
    {
        Game.Play(GameMode.Action1);
        // The pause button, counter and health bar share a height of 5.4. The bar sits at depth 0
        // and the other two at -1.
        Near(new Vector3(-2.7f, 5.4f, -1f), Game.Find("PauseButton").transform.localPosition);
        Near(new Vector3(0f, 5.4f, -1f), Game.Find("PrimeCounter").transform.localPosition);
        Near(new Vector3(2.75f, 5.4f, 0f), Game.Find("HealthBar").transform.localPosition);
        // 4000 is Unity's Overlay queue, which renders after the opaque and transparent queues, so
        // this ability is drawn over the stage.
        Assert.Equal(4000, Game.Find("TimeSlow").GetComponent<Renderer>().material.renderQueue);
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
        // A bare slot at scale 1.5 with spawning turned off, unlike the parented slot, which
        // spawns a 7.
        placed.transform.localScale = Vector3.one * 1.5f;
        var empty = placed.AddComponent<NumberSlot>();
        empty.SpawnWhenEmpty = false;
        Game.Frames(1);
        var seven = slot.Occupant;
        Assert.Equal(7, seven.Value);
        Assert.True(empty.Occupant == null);

        // Over 1.5 s the occupant settles at the slot's center, 0.01 forward on z. The bare slot
        // goes from 1.5 to 1.5 × 2/3 = 1.0, which is checked against 0.999 to two decimals.
        Game.Seconds(1.5f);
        Near(new Vector3(0f, 0f, 0.01f), seven.transform.localPosition);
        Assert.Equal(1f, slot.transform.localScale.x, 2);
        // A slot placed in a scene settles at two thirds of its scale.
        Assert.Equal(0.999f, placed.transform.localScale.x, 2);
        // The only slot in a stage shows its prime large.
        Assert.StartsWith("PrimeActive", seven.Appearances.Single(a => a.activeSelf).name);

        // After the occupant is destroyed, the spawning slot holds a new 7 within two frames. The
        // slot with SpawnWhenEmpty off stays empty.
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
        // The target sits at (3, 0, 0), turned 90° about z. The offset (1, 0, -2) turns with it,
        // so (1, 0) becomes (0, 1) and the follower should end at (3, 1, -2) with the same turn.
        var follower = new GameObject("Follower").AddComponent<Follower>();
        follower.Target = target;
        follower.FollowOffset = new Vector3(1f, 0f, -2f);
        follower.SmoothTime = 0.05f;
        // With FollowConstantly off, this follower stays at the origin through the wait and moves
        // only when FollowStep is called.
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
        // After 16 frames the label is a child of the main camera at local z 21.9125, after 31
        // frames it is at 11.3, and by 46 frames it has been destroyed.
        Game.Frames(16);
        Assert.Same(Camera.main.transform, label.transform.parent);
        Assert.Equal(21.9125f, label.transform.localPosition.z, 2);
        Game.Frames(15);
        Assert.Equal(11.3f, label.transform.localPosition.z, 2);
        Game.Frames(15);
        Assert.True(label == null);
    }
}
