/// <summary>
/// Gives callers a PlayerPrefsInterface backed by Unity's PlayerPrefs, making a new wrapper on each
/// call.
/// </summary>
internal static class PlayerPrefsFactory
{
    public static PlayerPrefsInterface GetPlayerPrefs()
    {
        return new UnityPlayerPrefs();
    }
}
