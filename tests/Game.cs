// Drives the game as the player joins it: a scene loaded through the engine stand-in, frames
// stepped, input fed, and what a player would see read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    public static readonly List<string> Logs = new List<string>();

    static Game()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        Application.logMessageReceived += (message, stackTrace, type) => Logs.Add(message);
        Scenes.Register();
    }

    /// <summary>A fresh start of the program, with no save data unless kept.</summary>
    public static void Start(string scene = "Title", bool keepSave = false)
    {
        Host.Reset();
        if (!keepSave)
        {
            PlayerPrefs.DeleteAll();
        }
        PlayerData.ClearCache();
        TitleMenu.MenuToStartAt = MainMenu.FirstLoad;
        Time2.IndependentTimeScale = 1f;
        Application.platform = RuntimePlatform.LinuxPlayer;
        typeof(Time2).GetField("slowTimeRemaining", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
        UnityEngine.Random.InitState(7);
        Logs.Clear();
        Host.LoadScene(scene);
    }

    /// <summary>Loads the Action scene in a mode, as level select does.</summary>
    public static void Play(GameMode mode)
    {
        Start("Title");
        GameModes.NextToLoad = mode;
        UILayers.Current = UILayer.Game;
        Host.LoadScene("Action");
        Frames(2);
    }

    public static void Frames(int count, float deltaTime = 1f / 30f)
    {
        for (var i = 0; i < count; i++)
        {
            Host.Step(deltaTime);
        }
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>Steps frames until the check holds (for at most the given frames).</summary>
    public static void Await(Func<bool> done, int frames)
    {
        for (var i = 0; i < frames && !done(); i++)
        {
            Frames(1);
        }
    }

    public static void Seconds(float seconds)
    {
        Frames((int)Math.Ceiling(seconds * 30f));
    }

    /// <summary>Frames in real time, for what counts wall-clock seconds (the camera, Time2).</summary>
    public static void RealSeconds(float seconds)
    {
        for (var i = 0; i < seconds * 60f; i++)
        {
            Thread.Sleep(16);
            Host.Step(1f / 60f);
        }
        Assert.Empty(Host.Exceptions);
    }

    public static GameObject Find(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root).Distinct()
            .SelectMany(root => root.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).FirstOrDefault(go => go.name == name);
    }

    /// <summary>The stage in play: the one the camera goes to.</summary>
    public static LevelState Stage
    {
        get { return Find<GameModeState>().CameraFollower.Target.GetComponent<LevelState>(); }
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>A tap on the named object where the camera sees it, aimed again on release as the camera moves.</summary>
    public static void Press(string name)
    {
        var button = Find(name).transform;
        Host.Mouse(Camera.main.WorldToScreenPoint(button.position), true);
        Frames(1);
        Host.Mouse(Camera.main.WorldToScreenPoint(button.position), false);
        Frames(1);
    }

    public static void Key(KeyCode key)
    {
        Host.Key(key);
        Frames(1);
    }

    /// <summary>Holds a finger on the playfield over a world point.</summary>
    public static void Touch(Vector3 worldPoint, int finger = 0)
    {
        Host.Touch(finger, Camera.main.WorldToScreenPoint(worldPoint));
    }

    public static bool Logged(string text)
    {
        return Logs.Any(line => line.Contains(text));
    }
}
