/// <summary>
/// Three press states with implicit values 0 to 2, Idle being the default.
/// </summary>
internal enum PressStatus
{
    Idle,
    Released,
    LeftBounds,
}
