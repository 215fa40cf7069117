/// <summary>
/// Tutorial kinds, with None as the zero default value.
/// </summary>
internal enum TutorialType
{
    None = 0,
    Basic = 1,
    Bomb = 2,
}
