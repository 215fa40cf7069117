/*
 * When shown, switches the UI layer to the victory menu. The continue button reports a button
 * event, plays the button sound, restores the game UI layer and loads the Title scene.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

[DisallowMultipleComponent]
sealed class VictoryMenu : MonoBehaviour
{
    public ButtonPresser ContinueButton;

    void Start()
    {
        UILayers.Current = UILayer.VictoryMenu;
        ContinueButton.OnPressCallback = ()=>{
            EventsIntegration.buttonPressed("continue", 5);	

            GameObject.FindGameObjectWithTag("SoundEffectPlayer").GetComponent<AudioSource>().Play("UI_ButtonPush");
            UILayers.Current = UILayer.Game;

            SceneManager.LoadScene("Title");
        };
    }

}
