// Stand-in for the analytics service: each call logs one line.
using System;

public enum Ga_Buttons
{
    LEVEL_SELECT = 0, UPGRADES = 1, UPGRADES_BACK = 2, PAUSE = 3, GAME_OVER = 4
}

public enum Ga_Flows
{
    PLAYING = 0, GAMEMENU = 1
}

public enum Ga_GameState
{
    PAUSE = 0, RESUME = 1, COMPLETE_NORMAL = 2, ABANDON_ACTIONLEVEL = 3
}

public enum Ga_LevelState
{
    PAUSE_ON = 0, PAUSE_OFF = 1
}

public enum Ga_MenuEvent
{
    LEVEL_SELECT = 0, UPGRADES = 1, PAUSE = 2
}

public static class EventsIntegration
{
    public static void buttonPressed(string button, int buttonId) { Log("buttonPressed", button, Name<Ga_Buttons>(buttonId)); }
    public static void gameState(int state, int flow) { Log("gameState", Name<Ga_GameState>(state), Name<Ga_Flows>(flow)); }
    public static void levelState(int state, int flow) { Log("levelState", Name<Ga_LevelState>(state), Name<Ga_Flows>(flow)); }
    public static void menuStartEvent(int menu, int flow) { Log("menuStartEvent", Name<Ga_MenuEvent>(menu), Name<Ga_Flows>(flow)); }
    public static void stageState(int state, int value) { Log("stageState", state, value); }

    public static void startStage(string stage, string detail1, string detail2, string detail3, string detail4)
    {
        Log("startStage", stage, detail1, detail2, detail3, detail4);
    }

    public static void incrementShields() { Log("incrementShields"); }
    public static void incrementThrusters() { Log("incrementThrusters"); }

    static string Name<T>(int value) where T : struct, Enum
    {
        return Enum.GetName(typeof(T), value) ?? value.ToString();
    }

    static void Log(string method, params object[] args)
    {
        UnityEngine.Debug.Log("Analytics: " + method + "(" + string.Join(", ", args) + ")");
    }
}
