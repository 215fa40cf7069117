using UnityEngine;

internal static class Logger
{
    public static void Log(LogEvent logEvent, object details)
    {
        // One line per event, for example "LevelStarted: Action1".
        Debug.Log(string.Format("{0}: {1}", logEvent, details));
    }
}
