/// <summary>
/// Plays a run of action stages taken from ActionLevels.All, from a starting index through an
/// ending index. The constructor records that range and starts a music track. Setup adds the first
/// stage and sizes the ship's health bar from unlocked upgrades. Each LoadNextLevel call adds the
/// next stage further along z and rotated, and stops after the final stage or the end of the table.
/// Setup and LoadNextLevel share the stage counter, so Setup has to run first. Update ties the
/// audio pitch to the independent time scale.
/// </summary>
internal sealed class ActionGameMode : IGameModeRules
{
    int stage;
    int startingStage;
    int finalStage;

    public ActionGameMode(int startingStage, int endingStage, int musicTrack)
    {
        // Index of the next stage to add; both Setup and LoadNextLevel read it and then increment
        // it.
        this.stage = startingStage;
        this.startingStage = startingStage;
        this.finalStage = endingStage;

        var musicPlayer = UnityEngine.Object.FindObjectOfType<MusicPlayer>();
        musicPlayer.Play(musicTrack);        
    }

    void IGameModeRules.Setup(GameModeState gameModeState)
    {
        UnityEngine.Physics.bounceThreshold = 0;
        // The last argument flags the final stage, so when the starting and ending stages are
        // equal, this first stage is already the last.
        gameModeState.AddLevel(new ActionRules(ActionLevels.All[this.stage], this.stage, this.stage == this.finalStage));
        ++this.stage;

        var ship = UnityEngine.Object.FindObjectOfType<Ship>();

        // Each check overwrites the value, so the highest unlocked tier wins even when lower tiers
        // are locked.
        int maxHealth = 3;
        int maxShields = 0;

        if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Health))
            maxHealth = 4;

        if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Health2))
            maxHealth = 5;

        if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Health3))
            maxHealth = 6;

        if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Shield))
            maxShields = 1;

        if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Shield2))
            maxShields = 2;

        if (PlayerData.Instance.IsUpgradeUnlocked(Upgrade.Shield3))
            maxShields = 3;

        // Shields come out of the total. With Health2 and Shield unlocked, maxHealth is 5 and
        // maxShields is 1, so the bar gets 4 health plus 1 shield.
        ship.HealthBar.MaxHealth = maxHealth - maxShields;
        ship.HealthBar.MaxShields = maxShields;
    }

    void IGameModeRules.Update(GameModeState gameModeState)
    {
        // Maps a time scale of 0 to 1 onto a pitch of 0.4 to 1.0; a scale of 0.5 gives 0.7.
        gameModeState.GetComponent<UnityEngine.AudioSource>().pitch = Time2.IndependentTimeScale * 0.6f + 0.4f;
    }

    void IGameModeRules.LoadNextLevel(GameModeState gameModeState)
    {
        if (this.stage <= this.finalStage && this.stage < ActionLevels.All.Length)
        {
            var levelState = gameModeState.AddLevel(new ActionRules(ActionLevels.All[this.stage], this.stage, this.stage == this.finalStage));
            // With startingStage 3 and stage 5, the level sits at z 60 and is rotated 120 degrees.
            levelState.transform.position = new UnityEngine.Vector3(0, 0, 30 * (this.stage - this.startingStage));
            levelState.transform.localEulerAngles = new UnityEngine.Vector3(0, 0, (this.stage - this.startingStage) * 60);
            ++this.stage;
        }
    }
}
