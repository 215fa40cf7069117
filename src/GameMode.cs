/// <summary>
/// Five modes numbered 0 to 4, with Action1 as the zero default.
/// </summary>
public enum GameMode
{
    Action1 = 0,
    Action2 = 1,
    Action3 = 2,
    Action4 = 3,
    Action5 = 4,
}
