/*
 * Pause overlay whose IsShown flag is the switch for paused state. Setting it moves the UI layer
 * between Paused and Game and sends the matching pause or unpause analytics. Back hides it and
 * reports a resume, while Exit hides it, logs the level as quit and returns to the Title scene.
 */
using Impeller;
using UnityEngine;
using UnityEngine.SceneManagement;

#pragma warning disable 618

internal sealed class PauseMenu : MonoBehaviour
{
    public ButtonPresser BackButton;
    public ButtonPresser ExitButton;

    #region Properties
    private bool isShown;

    public bool IsShown
    {
        get
        {
            return this.isShown;
        }
        set
        {
            this.isShown = value;
            // Every assignment re-sends the events, even when the value is unchanged.
            UILayers.Current = value ? UILayer.Paused : UILayer.Game;
            if (value)
            {
                EventsIntegration.menuStartEvent((int)Ga_MenuEvent.PAUSE, (int)Ga_Flows.PLAYING);
                EventsIntegration.gameState((int) Ga_GameState.PAUSE, (int) Ga_Flows.PLAYING);
                EventsIntegration.levelState((int) Ga_LevelState.PAUSE_ON, (int) Ga_Flows.PLAYING);
            }
            else
            {
                EventsIntegration.menuStartEvent((int) Ga_MenuEvent.PAUSE, (int) Ga_Flows.GAMEMENU);
                EventsIntegration.levelState((int) Ga_LevelState.PAUSE_OFF, (int) Ga_Flows.PLAYING);
            }

        }
    }
    #endregion

    #region Standard Functions
    // Use this for initialization
    void Start()
    {
        this.BackButton.OnPressCallback = () =>
        {
            Utility.Play(GameObject.FindGameObjectWithTag(Tag.SoundEffectPlayer).GetComponent<AudioSource>(), "UI_ButtonPush", 1f);
            this.IsShown = false;
            EventsIntegration.buttonPressed("back", (int)Ga_Buttons.PAUSE);
            EventsIntegration.gameState((int)Ga_GameState.RESUME, (int)Ga_Flows.PLAYING);
        };

        // This is only when the player CLICKS pause menu
        this.ExitButton.OnPressCallback = () =>
        {
            Utility.Play(GameObject.FindGameObjectWithTag(Tag.SoundEffectPlayer).GetComponent<AudioSource>(), "UI_ButtonPush", 1f);
            // Hiding first restores the Game layer and sends the unpause events before the quit
            // events and the scene load.
            this.IsShown = false;

            Logger.Log(LogEvent.LevelEnded, "quit");
            EventsIntegration.menuStartEvent((int)Ga_MenuEvent.PAUSE, (int)Ga_Flows.GAMEMENU);
            EventsIntegration.buttonPressed("exit", (int) Ga_Buttons.PAUSE);
            EventsIntegration.gameState((int) Ga_GameState.ABANDON_ACTIONLEVEL, (int) Ga_Flows.PLAYING);



            SceneManager.LoadScene("Title");

        };
    }
    #endregion
}
