/*
 * Upgrade screen, shown by pointing the camera Follower at it. Back and Escape send analytics,
 * play the click and point the camera back at level select. A press on the tutorial panel swaps it
 * for the upgrade UI, and BlockInput passes its flag to the child UpgradeUI components.
 */
using UnityEngine;

internal class UpgradeMenu : MonoBehaviour
{

    public Transform LevelSelectMenu;
    
    public ButtonPresser BackButton;

    public ButtonPresser TutorialUI;

    public GameObject UpgradeUI;


    private bool InputBlocked;
    // Use this for initialization
    void Start()
    {
        BackButton.OnPressCallback = ReturnToLevelSelect;
        TutorialUI.OnPressCallback = HideTutorial;

    }

    // Update is called once per frame
    void Update()
    {
        // While the camera shows this menu, Escape returns to level select even while input is blocked.
        if (Input.GetKeyDown(KeyCode.Escape) && Camera.main.GetComponent<Follower>().Target == this.transform)
        {
            ReturnToLevelSelect();
        }
    }


    public void OnOpen()
    {
    }

    public void BlockInput (bool block)
    {
        InputBlocked = block;
        // GetComponentsInChildren skips inactive children by default, so an inactive child keeps
        // its old setting, and the menu's own object is included if it has an UpgradeUI.
        var childButtons =GetComponentsInChildren<UpgradeUI>();

        foreach (var child in childButtons)
        {
            child.BlockInput(block);
        }
    }

    private void ReturnToLevelSelect()
    {
        

        EventsIntegration.buttonPressed("back", (int)Ga_Buttons.UPGRADES);
        EventsIntegration.menuStartEvent((int)Ga_MenuEvent.UPGRADES, (int)Ga_Flows.GAMEMENU);
        Utility.Play(GameObject.FindGameObjectWithTag(Tag.SoundEffectPlayer).GetComponent<AudioSource>(), "UI_ButtonPush", 1f);
        Camera.main.GetComponent<Follower>().Target = this.LevelSelectMenu;

        
    }

    void HideTutorial()
    {
       // Swaps the tutorial panel for the upgrade controls.
       TutorialUI.gameObject.SetActive(false);
       UpgradeUI.gameObject.SetActive(true);
    }
}
