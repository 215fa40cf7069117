/*
 * Game-over screen. On start it switches the UI layer to the victory-menu layer. Its continue
 * button restores the game layer, reports completion and the press, and loads the Title scene,
 * while StageReached only writes the reached-level text.
 */
using Impeller;
using UnityEngine;
using UnityEngine.SceneManagement;

internal sealed class LoseMenu : MonoBehaviour
{
    public ButtonPresser ContinueButton;

    public TextMesh StageReachedText;
    #region Standard Functions
    // Use this for initialization
    private void Start()
    {
        UILayers.Current = UILayer.VictoryMenu;
        this.ContinueButton.OnPressCallback = () =>
        {
            Utility.Play(GameObject.FindGameObjectWithTag(Tag.SoundEffectPlayer).GetComponent<AudioSource>(), "UI_ButtonPush", 1f);

            UILayers.Current = UILayer.Game;

            // Log the player having completed his action
            EventsIntegration.gameState((int) Ga_GameState.COMPLETE_NORMAL, (int) Ga_Flows.PLAYING);
            EventsIntegration.buttonPressed("continue", (int) Ga_Buttons.GAME_OVER);

            // Continues to the title scene
            SceneManager.LoadScene("Title");
        };
    }
    #endregion
    #region Getters/Setters
    public int StageReached
    {
        set
        {
            // For example, 4 becomes "You reached lvl 4!".
            this.StageReachedText.text = 
                string.Format("You reached lvl {0}!", value);
        }
    }
    #endregion
}
