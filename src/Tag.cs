/// <summary>
/// Names the tag that GameModeState.PlaySound searches for to reach the sound-effect AudioSource.
/// </summary>
internal static class Tag
{
    public const string SoundEffectPlayer = "SoundEffectPlayer";
}
