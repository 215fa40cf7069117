/// <summary>
/// Mode rule hooks for setup, per-frame update and next-level loading, each given a GameModeState.
/// </summary>
internal interface IGameModeRules
{
    void Setup(GameModeState gameModeState);
    void Update(GameModeState gameModeState);
    void LoadNextLevel(GameModeState gameModeState);
}
