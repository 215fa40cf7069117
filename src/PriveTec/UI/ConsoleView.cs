/*
 * An in-game console that mirrors Unity log messages into a text view and runs typed commands. The
 * first instance to wake becomes a static singleton, survives scene loads, registers echo, help
 * and clear, and subscribes to Application.logMessageReceived. Commands sit in a static
 * dictionary, so RegisterCommand and ExecuteCommand can be called from anywhere. Return runs the
 * input line from OnGUI, while Tab in Update completes it to the longest prefix shared by matching
 * commands. Echo uses Instance, so it needs the singleton's Awake to have run first.
 */
namespace PriveTec.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using UnityEngine;
    using UnityEngine.UI;

    [AddComponentMenu("PriveTec/UI/Console View")]
    public class ConsoleView : MonoBehaviour
    {
        /// <summary>
        /// Cap on kept output lines; the oldest is dropped first.
        /// </summary>
        public const int History = 40;

        [SerializeField]
        private Text output;

        [SerializeField]
        private Text autofillPreview;

        [SerializeField]
        private InputField input;

        [SerializeField]
        private GameObject showButton;

        [SerializeField]
        private GameObject consoleView;

        private static ConsoleView Instance = null;
        /// <summary>
        /// Default string comparer, so lookup by exact name is case-sensitive, while completion
        /// matching lowercases both sides.
        /// </summary>
        private static Dictionary<string, System.Action<string[]>> Commands = new Dictionary<string, System.Action<string[]>>();

        private Queue<string> log = new Queue<string>();

        private void Awake()
        {
            // Later instances skip all setup, so they register nothing and receive no log
            // messages.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                gameObject.name = "(Singleton) Console View";

                RegisterCommand("echo", (string[] args) => 
                {
                    if(args.Length > 0)
                    {
                        Echo(string.Join(" ", args));
                    }
                });

                // With no argument, lists every command; with one, lists names starting with it,
                // e.g. "help c" prints clear.
                RegisterCommand("help", (string[] args) =>
                {
                    if(args.Length == 0)
                    {
                        foreach(var command in Commands)
                        {
                            Echo(command.Key);
                        }
                    }
                    else
                    {
                        var potentialMatches = GetPotentialCommandMatches(args[0]);
                        foreach (var command in potentialMatches)
                        {
                            Echo(command);
                        }
                    }
                });

                // UpdateView then adds one empty line, which is what redraws the now empty output.
                RegisterCommand("clear", (string[] args) => 
                {
                    log.Clear();
                    UpdateView(string.Empty);
                });

                Application.logMessageReceived += this.Application_LogMessageReceived;
                Debug.Log("ConsoleView Initialized");
            }
        }

        private void Application_LogMessageReceived(string message, string stackTrace, LogType type)
        {
            this.LogToConsole(message, stackTrace, type);
        }

        /// <summary>
        /// Plain logs pass through, warnings and errors get colour tags, exceptions add the stack
        /// trace as a second line; any other type is ignored.
        /// </summary>
        private void LogToConsole(string message, string stackTrace, LogType type)
        {
            switch (type)
            {
                case LogType.Log:
                    this.UpdateView(message);
                    break;
                case LogType.Warning:
                    this.UpdateView(string.Format("<color=#FFC>{0}</color>", message));
                    break;
                case LogType.Error:
                case LogType.Assert:
                    this.UpdateView(string.Format("<color=#FBB>{0}</color>", message));
                    break;
                case LogType.Exception:
                    this.UpdateView(string.Format("<color=#FBB>{0}</color>", message));
                    this.UpdateView(string.Format("<color=#FBB>{0}</color>", stackTrace));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only one line is added per call, so one dequeue keeps the count at History: the 41st
        /// line evicts the first.
        /// </summary>
        private void UpdateView(string message)
        {
            this.log.Enqueue(message);
            if (log.Count > History)
            {
                this.log.Dequeue();
            }

            this.output.text = string.Join("\n", log.ToArray());
        }

        private void Update()
        {
            if (!this.consoleView.activeSelf)
            {
                return;
            }

            // Tab is only read while the panel is shown and the field has focus.
            if (this.input.isFocused && Input.GetKeyDown(KeyCode.Tab))
            {
                TryAutocompleteInput();
            }
        }

        private void OnGUI()
        {
            if (!this.consoleView.activeSelf)
            {
                return;
            }

            this.UpdateAutocompleteText();

            // OnGUI can run several times in a frame while GetKeyDown stays true; the first run
            // clears the input, so later runs stop at the empty-text check.
            if (this.input.isFocused && Input.GetKeyDown(KeyCode.Return))
            {
                ExecuteCommand();
            }
        }

        /// <summary>
        /// Preview appears only for a single word: the typed part is tagged with zero-alpha #0000
        /// and only the rest shows, e.g. "he" against help shows "lp" after invisible "he". Every
        /// match starts with the input, so the shared prefix is never shorter and the Substring
        /// stays in range.
        /// </summary>
        private void UpdateAutocompleteText()
        {
            this.autofillPreview.text = string.Empty;
            if (!string.IsNullOrEmpty(this.input.text) && this.input.text.Split(' ').Count() == 1)
            {
                var potentialMatches = GetPotentialCommandMatches(this.input.text);
                var closestPartialMatch = GetClosestPartialCommandMatch(potentialMatches);

                if (!string.IsNullOrEmpty(closestPartialMatch))
                {
                    var text = new StringBuilder();
                    text.Append("<color=#0000>").Append(this.input.text).Append("</color>").Append(closestPartialMatch.Substring(this.input.text.Length));
                    this.autofillPreview.text = text.ToString();
                }
            }
        }

        /// <summary>
        /// Echoes the line in grey and clears the field, then splits on single spaces into command
        /// name and arguments. Trim removes only outer spaces, so "echo  a" gives the arguments ""
        /// and "a".
        /// </summary>
        public void ExecuteCommand()
        {
            if (string.IsNullOrEmpty(this.input.text))
            {
                return;
            }

            this.UpdateView(string.Format("<color=#BBB>> {0}</color>", this.input.text));
            string[] inputParams = this.input.text.Trim(' ').Split(' ');
            this.input.text = string.Empty;

            switch (inputParams.Length)
            {
                case 0:
                    break;
                // A single word runs with an empty params array.
                case 1:
                    ExecuteCommand(inputParams[0]);
                    break;
                default:
                    ExecuteCommand(inputParams[0], inputParams.Skip(1).ToArray());
                    break;
            }
        }

        public void ShowConsoleView()
        {
            this.showButton.SetActive(false);
            this.consoleView.SetActive(true);
        }
        
        public void HideConsoleView()
        {
            this.showButton.SetActive(true);
            this.consoleView.SetActive(false);
        }

        /// <summary>
        /// Replaces the input with the shared prefix of all matches, taking the commands' casing:
        /// "c" becomes "clear", "CL" becomes "cl" only if another match starts "cl". When the
        /// prefix adds nothing, the candidates are listed instead.
        /// </summary>
        public void TryAutocompleteInput()
        {
            var potentialMatches = GetPotentialCommandMatches(this.input.text);
            var closestPartialMatch = GetClosestPartialCommandMatch(potentialMatches);

            if (!string.IsNullOrEmpty(closestPartialMatch))
            {
                if (closestPartialMatch.Length == this.input.text.Length)
                {
                    // If we've exhausted the unique path, print them all out.
                    foreach (var command in potentialMatches)
                    {
                        Echo(command);
                    }
                }
                else
                {
                    this.input.text = closestPartialMatch;
                    // Puts the caret at the end without selecting text.
                    this.input.MoveTextEnd(false);
                }
            }
        }

        /// <summary>
        /// A second registration under the same name replaces the first handler.
        /// </summary>
        public static void RegisterCommand(string command, Action<string[]> callback)
        {
            Commands[command] = callback;
        }

        /// <summary>
        /// On a miss, the error lists prefix matches found ignoring case, e.g. "Help" suggests
        /// help.
        /// </summary>
        public static void ExecuteCommand(string commmand, params string[] args)
        {
            System.Action<string[]> callback = null;
            if (Commands.TryGetValue(commmand, out callback))
            {
                callback(args);
            }
            else
            {
                var matches = GetPotentialCommandMatches(commmand);
                if (matches.Count == 0)
                {
                    Echo(string.Format("'{0}' is not a recognised command.", commmand), LogType.Error);
                }
                else
                {
                    var formattedMatches = string.Join(", ", matches.ToArray());
                    Echo(string.Format("'{0}' is not a recognised command, did you mean {1}.", commmand, formattedMatches), LogType.Error);
                }
            }
        }

        /// <summary>
        /// Empty or null input yields no matches rather than every command.
        /// </summary>
        private static List<string> GetPotentialCommandMatches(string partialString)
        {
            var partialMatches = new List<string>();

            if (!string.IsNullOrEmpty(partialString))
            {
                foreach (var command in Commands.Keys)
                {
                    if (partialString.Length <= command.Length)
                    {
                        if (command.ToLower().StartsWith(partialString.ToLower()))
                        {
                            partialMatches.Add(command);
                        }
                    }
                }
            }

            return partialMatches;
        }

        /// <summary>
        /// Shrinks the first match to the prefix it shares, ignoring case, with each later one,
        /// e.g. help and hello give "hel"; an empty list gives an empty string.
        /// </summary>
        private static string GetClosestPartialCommandMatch(List<string> potentialMatches)
        {
            if (potentialMatches.Count == 0)
            {
                return string.Empty;
            }

            var result = new StringBuilder(potentialMatches[0]);
            for (int index = 1; index < potentialMatches.Count; index++)
            {
                int charIndex = 0;
                while (charIndex < potentialMatches[index].Length && charIndex < result.Length)
                {
                    if (char.ToLower(potentialMatches[index][charIndex]) == char.ToLower(result[charIndex]))
                    {
                        charIndex++;
                    }
                    else
                    {
                        break;
                    }
                }
                // Cuts the result to the agreed length, so it only ever shrinks.
                result.Remove(charIndex, result.Length - charIndex);
            }
            return result.ToString();
        }

        /// <summary>
        /// The handler is detached around the Unity log call so the message is not also added
        /// unstyled, then the bold version is added directly. Only the Exception type shows the
        /// captured stack trace.
        /// </summary>
        public static void Echo(string message, LogType logType = LogType.Log)
        {
            Application.logMessageReceived -= Instance.Application_LogMessageReceived;
            Debug.unityLogger.Log(logType, "Console", message);
            Application.logMessageReceived += Instance.Application_LogMessageReceived;

            var styledMessage = new StringBuilder();
            styledMessage.Append("<b>").Append(message).Append("</b>");
            Instance.LogToConsole(styledMessage.ToString(), UnityEngine.StackTraceUtility.ExtractStackTrace(), logType);
        }
    }
}
