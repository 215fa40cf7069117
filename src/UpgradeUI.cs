/*
 * Shows and sells a sequence of upgrades. Values, Descriptions and Levels are parallel arrays that
 * share the same index. The next upgrade is the first one in Values that isn't unlocked, and the
 * current one is the last unlocked upgrade before that. Pressing the hitbox tries to unlock the
 * next upgrade and then refreshes the cost text, the description and each level's Active and
 * Inactive markers.
 */
using UnityEngine;

public class UpgradeUI : MonoBehaviour
{
    public TextMesh Description;
    public TextMesh Cost;
    public ButtonPresser Hitbox;
    public Transform[] Levels;

    public Upgrade[] Values;
    public string[] Descriptions;

    bool InputBlocked;

    void Start()
    {
        Hitbox.OnPressCallback = () => {
            if (InputBlocked)
                return;

            var nextUpgrade = GetNextUpgrade();
            // A successful unlock plays the purchase sound and refreshes the display. If nothing
            // is left to buy or the unlock fails, the press only plays the normal button sound.
            if (nextUpgrade != Upgrade.None && PlayerData.Instance.UnlockUpgrade(nextUpgrade)) {
                GameObject.FindGameObjectWithTag("SoundEffectPlayer").GetComponent<AudioSource>().Play("UI_UpgradePurchased");
                UpdateState();
                return;
            }
            GameObject.FindGameObjectWithTag("SoundEffectPlayer").GetComponent<AudioSource>().Play("UI_ButtonPush");
        };

        UpdateState();
    }

    public void BlockInput(bool block)
    {
        InputBlocked = block;
    }

    /// <summary> 
    /// The description for the next item, or nothing if all items are unlocked
    /// </summary>
    public string GetNextDescription()
    {
        for (int i = 0; i < Values.Length; i++) {
            if (!PlayerData.Instance.IsUpgradeUnlocked(Values[i]))
                return Descriptions[i];
        }
        return string.Empty;
    }

    /// <summary> 
    /// The last unlocked description, or nothing if none are unlocked
    /// </summary>
    public string GetCurrentDescription()
    {
        var currentlyUnlocked = string.Empty;

        for (int i = 0; i < Values.Length; i++) {
            if (!PlayerData.Instance.IsUpgradeUnlocked(Values[i]))
                return currentlyUnlocked;
            else
                currentlyUnlocked = Descriptions[i];
        }
        return currentlyUnlocked;
    }
        
    /// <summary> 
    /// The next unlocked upgrade, or None if all upgrades are unlocked
    /// </summary>
    public Upgrade GetNextUpgrade()
    {
        for (int i = 0; i < Values.Length; i++) {
            if (!PlayerData.Instance.IsUpgradeUnlocked(Values[i]))
                return Values[i];
        }
        return Upgrade.None;
    }

    /// <summary> 
    /// The last unlocked upgrade, or None if none are unlocked
    /// </summary>
    public Upgrade GetCurrentUpgrade()
    {
        var currentlyUnlocked = Upgrade.None;

        for (int i = 0; i < Values.Length; i++) {
            if (!PlayerData.Instance.IsUpgradeUnlocked(Values[i]))
                return currentlyUnlocked;
            else
                currentlyUnlocked = Values[i];
        }
        return currentlyUnlocked;
    }


    public void UpdateState()
    {
        var nextUpgrade = GetNextUpgrade();
        if (nextUpgrade == Upgrade.None) {
            // When everything is unlocked the cost is hidden and a fixed message replaces the
            // description.
            Cost.gameObject.SetActive(false);
            Description.text = "this part is fully upgraded";
        } 
        else {
            Cost.gameObject.SetActive(true);
            // The price comes from GameModes for the next upgrade, not the current one.
            Cost.text = GameModes.GetCost(nextUpgrade).ToString();
            Description.text = GetNextDescription();               
        }

        // Each Levels entry must have children named "Inactive" and "Active"; exactly one of them
        // is shown, depending on whether that upgrade is unlocked.
        for (int i = 0; i < Values.Length; i++) {
            var isActive = PlayerData.Instance.IsUpgradeUnlocked(Values[i]);
            Levels[i].Find("Inactive").gameObject.SetActive(!isActive);
            Levels[i].Find("Active").gameObject.SetActive(isActive);
        }
    }
        
    bool AllUpgradesPurchased() => PlayerData.Instance.IsUpgradeUnlocked(Values[Values.Length - 1]);

}
