/// <summary>
/// Three platforms numbered 0 to 2, with Desktop as the zero default.
/// </summary>
internal enum GamePlatform
{
    Desktop = 0,
    Android = 1,
    iOS = 2,
}
