/*
 * Entry logic for the Title scene. It restores normal time scale and the title UI layer, then
 * picks the first menu from the static MenuToStartAt. First launch waits for the fader to finish
 * before panning to level select, while later visits jump straight to level select or to the
 * upgrade menu.
 */
using Impeller;
using UnityEngine;
using UnityEngine.SceneManagement;

internal sealed class TitleMenu : MonoBehaviour
{
    public static MainMenu MenuToStartAt = MainMenu.FirstLoad;

    public Follower CameraFollower;
    public LevelSelectMenu LevelSelectMenu;
    public UpgradeMenu UpgradesMenu;

    private void Start()
    {
        Time.timeScale = 1f;

        // Just in case we're here straight from a game loss, we reset our UILayer.
        UILayers.Current = UILayer.TitleMenu;
        EventsIntegration.menuStartEvent((int) Ga_MenuEvent.LEVEL_SELECT, (int) Ga_Flows.PLAYING);

        if (MenuToStartAt == MainMenu.FirstLoad)
        {
            FindObjectOfType<TimedFader>().OnCompleteCallback = this.GoToLevelSelect;
        }
        else if (MenuToStartAt == MainMenu.LevelSelect)
        {
            this.GoToLevelSelect();
        }
        else if (MenuToStartAt == MainMenu.Upgrades)
        {
            UILayers.Current = UILayer.MainMenu;
            CameraFollower.Target = UpgradesMenu.transform;
            this.UpgradesMenu.OnOpen();
        }

        // Reset so every later load of this scene opens level select directly; the static value
        // persists across scene loads.
        MenuToStartAt = MainMenu.LevelSelect;
    }

    private void GoToLevelSelect()
    {
        UILayers.Current = UILayer.MainMenu;
        CameraFollower.Target = this.LevelSelectMenu.transform;
    }
}
