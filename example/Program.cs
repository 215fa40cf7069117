// The host's part, and no more: loads "Title" in the engine stand-in, runs frames in real time,
// takes input typed on standard input and prints each logged line.
// Commands: touch X Y | touch2 X Y | release | release2 | press BUTTON | key KEYCODE | text TEXT | wait SECONDS
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    static void Main()
    {
        Application.logMessageReceived += (message, stackTrace, type) => Console.WriteLine(message);
        Scenes.Register();
        Host.LoadScene("Title");

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        var last = 0.0;
        var waitUntil = 0.0;
        while (!Host.QuitRequested && !(lines.IsCompleted && clock.Elapsed.TotalSeconds >= waitUntil))
        {
            Thread.Sleep(16);
            var now = clock.Elapsed.TotalSeconds;
            Host.Step((float)(now - last));
            last = now;
            string command;
            if (now >= waitUntil && lines.TryTake(out command))
            {
                var words = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                var argument = words.Length > 1 ? words[1] : string.Empty;
                switch (words.FirstOrDefault())
                {
                    case "touch": Host.Touch(0, Point(argument)); break;
                    case "touch2": Host.Touch(1, Point(argument)); break;
                    case "release": Host.Lift(0); break;
                    case "release2": Host.Lift(1); break;
                    case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), argument)); break;
                    case "wait": waitUntil = now + double.Parse(argument, System.Globalization.CultureInfo.InvariantCulture); break;
                    case "text":
                        var field = UnityEngine.Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.isFocused);
                        if (field != null)
                        {
                            field.text = argument;
                        }
                        break;
                    case "press": Press(argument); break;
                    default: Console.WriteLine("? " + command); break;
                }
            }
        }
    }

    static Vector2 Point(string text)
    {
        var xy = text.Split(' ').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        return new Vector2(xy[0], xy[1]);
    }

    /// <summary>A click on the named button: a UI button is clicked, any other is pressed where the camera sees it.</summary>
    static void Press(string name)
    {
        var target = GameObject.Find(name);
        if (target == null)
        {
            Console.WriteLine("? no button " + name);
            return;
        }
        var button = target.GetComponent<Button>();
        if (button != null)
        {
            button.onClick.Invoke();
            return;
        }
        var point = Camera.main.WorldToScreenPoint(target.transform.position);
        Host.Mouse(point, true);
        Host.Step(0f);
        Host.Mouse(point, false);
        Host.Step(0f);
    }
}
