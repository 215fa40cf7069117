/// <summary>
/// Five UI layers numbered 0 to 4, with Game as the zero default.
/// </summary>
public enum UILayer
{
    Game = 0,
    VictoryMenu = 1,
    MainMenu = 2,
    TitleMenu = 3,
    Paused = 4,
}
