using UnityEngine;

/// <summary>
/// Runs the mode picked in level select: makes its rules, starts each stage as the previous one is
/// won, and shows the pause, lose and victory menus. The music plays on this object's AudioSource.
/// </summary>
internal sealed class GameModeState : MonoBehaviour
{
    public Follower CameraFollower;
    public Follower GameUIFollower;
    public PauseMenu PauseMenu;
    public LoseMenu LoseMenu;
    public VictoryMenu VictoryMenu;
    public ButtonPresser PauseButton;

    IGameModeRules rules;
    LevelState currentLevel;
    LevelState lastAddedLevel;
    LevelState completedLevel;
    LevelState leftLevel;
    float leftLevelEndsAt;

    void Start()
    {
        GameModes.FactronCountAtStart = PlayerData.Instance.Factrons;
        this.PauseButton.OnPressCallback = this.Pause;

        this.rules = GameModes.Rules[GameModes.NextToLoad]();
        // Setup adds the first stage, which starts at once.
        this.rules.Setup(this);
        this.StartLevel(this.lastAddedLevel);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.Pause();
        }
        this.PauseMenu.gameObject.SetActive(this.PauseMenu.IsShown);
        if (UILayers.Current == UILayer.Paused)
        {
            Time2.Pause();
        }
        else
        {
            Time2.Resume();
        }

        this.rules.Update(this);
        // A won stage stays won, so completedLevel makes this run once per stage.
        if (this.currentLevel.IsWon && this.completedLevel != this.currentLevel)
        {
            this.completedLevel = this.currentLevel;
            this.currentLevel.Rules.LevelCompleted(this.currentLevel);
            this.rules.LoadNextLevel(this);
            // After the last stage nothing is added and the won stage stays current.
            if (this.lastAddedLevel != this.currentLevel)
            {
                this.StartLevel(this.lastAddedLevel);
            }
        }
        if (this.leftLevel != null && Time.time > this.leftLevelEndsAt)
        {
            this.leftLevel.gameObject.SetActive(false);
            this.leftLevel = null;
        }
    }

    /// <summary>
    /// The new level is left inactive; the caller places it, and it starts once it becomes current.
    /// </summary>
    public LevelState AddLevel(ILevelRules rules)
    {
        var levelState = ((GameObject)Instantiate(Resources.Load("Level"))).GetComponent<LevelState>();
        levelState.GameModeState = this;
        levelState.Rules = rules;
        rules.Setup(levelState);
        this.lastAddedLevel = levelState;
        return levelState;
    }

    void StartLevel(LevelState levelState)
    {
        // The stage that is left keeps running for 3 s of game time, so a pause holds it: long
        // enough for its last kills' coins and win checks (1 s) and for a lose sequence already
        // started to show the lose menu (2 s, 2.5 s for a lost defense).
        if (this.leftLevel != null)
        {
            this.leftLevel.gameObject.SetActive(false);
        }
        this.leftLevel = this.currentLevel;
        this.leftLevelEndsAt = Time.time + 3f;
        this.currentLevel = levelState;
        // The ships and HUD ride on GameUIFollower, so they move into the new play area too.
        this.CameraFollower.Target = levelState.transform;
        this.GameUIFollower.Target = levelState.transform;
        levelState.Rules.Start(levelState);
    }

    void Pause()
    {
        if (UILayers.Current == UILayer.Game)
        {
            this.PauseMenu.IsShown = true;
        }
    }

    public void PlaySound(string name, float volume = 1f)
    {
        GameObject.FindGameObjectWithTag(Tag.SoundEffectPlayer).GetComponent<AudioSource>().Play(name, volume);
    }

    public void ShowLoseMenu(int stage)
    {
        // Called every frame while the stage stays lost; only the first call counts.
        if (this.LoseMenu.gameObject.activeSelf)
        {
            return;
        }
        this.LoseMenu.gameObject.SetActive(true);
        this.LoseMenu.StageReached = stage;
        // Play stops the same way as after the final victory: the stage and the ships go away.
        this.currentLevel.gameObject.SetActive(false);
        this.GameUIFollower.gameObject.SetActive(false);
    }

    public void StartVictoryAnimation()
    {
        this.VictoryMenu.gameObject.SetActive(true);
    }
}
