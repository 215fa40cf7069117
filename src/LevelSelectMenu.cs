/*
 * Wires the level select screen's buttons once in Start. Each mode button either launches the
 * Action scene for its mode or is hidden when the mode is locked. The upgrades button pans the
 * camera to the upgrade menu when that menu is enabled, and the debug buttons change the profile
 * and then reload the Title scene. On Android, Escape opens an exit confirmation whose buttons
 * either quit or close it.
 */
using Impeller;
using UnityEngine;
using UnityEngine.SceneManagement;

internal sealed class LevelSelectMenu : MonoBehaviour
{
    public GameObject ExitApplication;

    public ButtonPresser[] ModeButtons;
    public ButtonPresser UpgradesButton;

    public ButtonPresser ConfirmExitApplication;
    public ButtonPresser DismissExitApplication;

    public Transform UpgradeMenu;

    public ButtonPresser ResetProfileButton;
    public ButtonPresser AddTenPrimesButton;
    public ButtonPresser UnlockModeButton;


    private bool InputBlocked;
    private bool ExitApplicationAllowed;
    private bool ExitApplicationActive;
    /// <summary>
    /// Cleared at the top of Start, before UpdateModeButtonsDelegate reads it.
    /// </summary>
    private bool PaywallActive = true;

    #region Standard Functions
    private void Start()
    {
         PaywallActive = false;

        //Exiting the app is only allowed on Android
        if (Application.platform == RuntimePlatform.Android)
            ExitApplicationAllowed = true;

        // The exit confirmation starts hidden, and only Escape in Update shows it.
        ExitApplication.SetActive(false);

        this.ConfirmExitApplication.OnPressCallback = () =>
        {
            Debug.Log("Exiting the application.");
            ExitApplication.SetActive(false);
            Application.Quit();
        };

        this.DismissExitApplication.OnPressCallback = () =>
        {
            Debug.Log("Dismiss the application.");
            ExitApplication.SetActive(false);
        };

        this.UpdateModeButtonsDelegate();

        this.WireDebugButton(this.ResetProfileButton, () =>
        {
            Logger.Log(LogEvent.DebugResetProfile, "profile reset");
            PlayerData.Reset();
        });
        this.WireDebugButton(this.AddTenPrimesButton, () => PlayerData.Instance.Factrons += 10);
        this.WireDebugButton(this.UnlockModeButton, () =>
        {
            // Unlocks one mode per press: the lowest-numbered locked mode from index 1 up, since
            // mode 0 is always playable.
            for (var i = 1; i < ModeButtons.Length; ++i)
            {
                if (!PlayerData.Instance.IsModeUnlocked((GameMode)i))
                {
                    PlayerData.Instance.UnlockMode((GameMode)i);
                    break;
                }
            }
        });

        // The upgrades entry appears once the player holds 30 factrons or owns any upgrade;
        // otherwise the button is hidden.
        if (PlayerData.Instance.IsUpgradeMenuEnabled())
        {
            this.UpgradesButton.OnPressCallback = () =>
            {
                if (InputBlocked)
                    return;

                EventsIntegration.buttonPressed("upgrades", (int) Ga_Buttons.UPGRADES_BACK);
                Utility.Play(GameObject.FindGameObjectWithTag(Tag.SoundEffectPlayer).GetComponent<AudioSource>(), "UI_ButtonPush", 1f);
                // The camera's Follower target is how this scene switches menus, here panning to
                // the upgrade menu.
                Camera.main.GetComponent<Follower>().Target = this.UpgradeMenu;
                this.UpgradeMenu.GetComponent<UpgradeMenu>().OnOpen();


            };
        }
        else
        {
          
            this.UpgradesButton.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        //Pressing 'escape' brings up the alert to exit the app
        if (ExitApplicationAllowed && Input.GetKeyDown(KeyCode.Escape))
        {
            ExitApplication.SetActive(true);
        }
    }

    /// <summary>
    /// Shared wiring for the debug buttons: a press is ignored while input is blocked, otherwise
    /// the click sound plays and the action runs before the reload.
    /// </summary>
    private void WireDebugButton(ButtonPresser button, System.Action action)
    {
        button.OnPressCallback = () =>
        {
            if (InputBlocked)
                return;

            Utility.Play(GameObject.FindGameObjectWithTag(Tag.SoundEffectPlayer).GetComponent<AudioSource>(), "UI_ButtonPush", 1f);
            action();
            // Level select wires its buttons in Start, so the scene is loaded again to show the change.
            SceneManager.LoadScene("Title");
        };
    }

    /// <summary>
    /// Relies on ModeButtons[i] matching GameMode value i, and button 0 is enabled whatever the
    /// save data says.
    /// </summary>
    private void UpdateModeButtonsDelegate()
    {
        for (var i = 0; i < ModeButtons.Length; ++i)
        {
            var openButton = ModeButtons[i];
            // A fresh local per iteration, so each callback launches its own mode rather than the
            // last one.
            var mode = (GameMode)i;
            //If we don't have any problems, then go ahead and start the mission!
            if (i == 0 || PlayerData.Instance.IsModeUnlocked(mode))
            {
                if (i != 0 && PaywallActive)
                {
                    openButton.OnPressCallback = () =>
                    {
                        if (InputBlocked)
                            return;
                    };
                }
                else
                {

                    openButton.OnPressCallback = () =>
                    {
                        if (InputBlocked)
                            return;

                        Utility.Play(
                            GameObject.FindGameObjectWithTag(Tag.SoundEffectPlayer).GetComponent<AudioSource>(), "UI_ButtonPush", 1f);

                        UILayers.Current = UILayer.Game;
                        // Static state survives the LoadScene call below, so the Action scene can
                        // read the chosen mode.
                        GameModes.NextToLoad = mode;
                        Logger.Log(LogEvent.LevelStarted, mode);

                        if (mode == GameMode.Action1)
                        {
                            EventsIntegration.buttonPressed("action 1", (int) Ga_Buttons.LEVEL_SELECT);
                        }
                        else if (mode == GameMode.Action2)
                        {
                            EventsIntegration.buttonPressed("action 2", (int) Ga_Buttons.LEVEL_SELECT);
                        }
                        else if (mode == GameMode.Action3)
                        {
                            EventsIntegration.buttonPressed("action 3", (int) Ga_Buttons.LEVEL_SELECT);
                        }
                        else if (mode == GameMode.Action4)
                        {
                            EventsIntegration.buttonPressed("action 4", (int) Ga_Buttons.LEVEL_SELECT);
                        }
                        else if (mode == GameMode.Action5)
                        {
                            EventsIntegration.buttonPressed("action 5", (int) Ga_Buttons.LEVEL_SELECT);
                        }

                        EventsIntegration.gameState(1, (int) Ga_Flows.PLAYING);

                        SceneManager.LoadScene("Action");
                    };

                }
            }
            else // Deactivate the buttons and destroy them!
            {
                // Destroy on a component removes only the ButtonPresser, leaving the deactivated
                // GameObject in the scene.
                openButton.gameObject.SetActive(false);
                Destroy(openButton);
            }
        }
    }
    #endregion

    private void OnDestroy()
    {
    }



}
