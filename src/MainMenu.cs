/// <summary>
/// Main menu screens, with FirstLoad as the zero default value.
/// </summary>
internal enum MainMenu
{
    FirstLoad = 0,
    LevelSelect = 1,
    Upgrades = 2,
}
