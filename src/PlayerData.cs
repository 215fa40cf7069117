/*
 * Keeps the save data as one lazily created instance. The first Instance read loads it from the
 * "SaveData" player-prefs string and falls back to an empty profile when nothing is stored. Each
 * change through Factrons, UnlockMode, SetModeProgress or UnlockUpgrade writes the whole record
 * back at once. The record is "Name = value" entries joined with '~': factrons, each stored mode's
 * progress, and the upgrade flags in hex.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using System.Text;
using System.Globalization;

/// <summary>
/// Responsible for storing all of the data that persists between game sessions (save data)
/// </summary>
internal sealed class PlayerData
{
    private static PlayerData instance;

    /// <summary>
    /// Makes Load run only on the first read after startup or after ClearCache.
    /// </summary>
    private static bool firstGet = true;

    private static readonly string SavePath = Path.Combine(Application.persistentDataPath, "Faktr.txt");

    private int factrons;

 

    /// <summary>
    /// A mode counts as unlocked when its entry is 0 or more; a missing or negative entry means
    /// locked.
    /// </summary>
    private Dictionary<GameMode, int> gameModeStatus = new Dictionary<GameMode, int>();

    private Upgrade upgrades;

    /// <summary>
    /// Default constructor
    /// </summary>
    public PlayerData()
    {

    }

    public static PlayerData Instance
    {
        get
        {
            if (firstGet)
            {
                firstGet = false;
                instance = Load(SavePath);
                
            }

			// Load returns null when no data or empty data is stored, so a fresh profile is used,
			// and it is not saved until something changes.
			if (instance == null)
				instance = new PlayerData();

			return instance;
        }
    }

    public int Factrons
    {
        get { return this.factrons; }
        set
        {
            // Saves only on change, so assigning the current value writes nothing.
            if (this.factrons != value)
            {
				this.factrons = value;
                this.Save();
            }
        }
    }


    public static void ClearCache()
    {
        firstGet = true;
        instance = null;
    }

    public bool IsModeUnlocked(GameMode mode)
    {
        int progress;
        return gameModeStatus.TryGetValue(mode, out progress) && progress >= 0;
    }

    public void UnlockMode(GameMode mode)
    {
        if (!IsModeUnlocked(mode))
        {
            gameModeStatus[mode] = 0; // Start on the very first stage level
            this.Save();
        }
    }

    public void SetModeProgress(GameMode mode, int progress)
    {
        gameModeStatus[mode] = progress;
        this.Save();
    }

    public bool IsUpgradeUnlocked(Upgrade upgrade)
    {
        return GameModes.HasFlag(this.upgrades, upgrade);
    }

    public bool IsUpgradeMenuEnabled()
    {
        // Opens at 30 factrons and stays open after any purchase, even if factrons drop below
        // that.
        return (this.Factrons >= 30 || this.upgrades != Upgrade.None);
    }

    public bool IsAnyUpgradeUnlocked()
    {
        return this.upgrades != Upgrade.None;
    }

    public bool UnlockUpgrade(Upgrade upgrade)
    {
        // Fails when the cost exceeds the balance or the upgrade is already owned. On success the
        // cost is taken from the field directly and one Save follows; for example, 40 factrons and
        // cost 30 leave 10.
        if (GameModes.GetCost(upgrade) <= this.Factrons && !this.IsUpgradeUnlocked(upgrade))
        {
            EventsIntegration.buttonPressed(upgrade.ToString(), (int) Ga_Buttons.UPGRADES);
            Logger.Log(LogEvent.UpgradePurchased, upgrade);

            this.factrons -= GameModes.GetCost(upgrade);
            // Upgrades combine as bit flags, so owned upgrades accumulate.
            this.upgrades = this.upgrades | upgrade;

            this.Save();

            return true;
        }
        else
        {
            return false;
        }
    }


    public static PlayerData Load(string path)
    {
        PlayerData playerData = new PlayerData();

        #region Data Loading
        var data = PlayerPrefsFactory.GetPlayerPrefs().GetString("SaveData");

        string[] contents;

        if (data != null)
        {
            contents = data.Split('~');
            Debug.Log("data loaded: " + data);
        }
        else
        {
            contents = new string[0];
            Debug.Log("data loaded: null");
            return null;
        }

        if (data == string.Empty)
			return null;
		#endregion data
        // Entries without '=' are skipped, including the empty one after the trailing '~' that
        // Save writes.
        foreach (string s in contents) // This reads the save data line-by-line
        {
            var equals = s.IndexOf('=');
            if (equals < 0)
                continue;

            var name = s.Substring(0, equals).Trim();
            var value = s.Substring(equals + 1).Trim();

            switch (name)
            {
                case "Factrons":
                    // A bad number leaves factrons at 0, because TryParse writes 0 on failure.
                    int.TryParse(value, out playerData.factrons);
                    break;
                case "Upgrades":
                    int upgrade;
                    // Parsed as hex to match the {0:X} format Save uses; for example, "A" becomes
                    // 10.
                    if (int.TryParse(value, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out upgrade))
                    {
                        playerData.upgrades = (Upgrade) upgrade;
                    }
                    break;
                default:
                    // Any other name is kept only if it is a GameMode name, and other entries are
                    // dropped.
                    if (Enum.IsDefined(typeof (GameMode), name))
                    {
                        var mode = Enum.Parse(typeof (GameMode), name);
                        int n;
                        if (mode != null && int.TryParse(value, out n))
                            playerData.gameModeStatus[(GameMode) mode] = n;
                    }

                    break;
            }
        }
        Debug.Log("Load Executed");
        return playerData; // Return loaded data
    }

    private void Save() // Saves the game on each unlocked level and currency
    {
        
        Debug.Log("Save data path: " + SavePath);

        var sb = new StringBuilder();
        sb.AppendFormat("Factrons = {0}\n", this.factrons);
        foreach (var pair in this.gameModeStatus)
        {
            sb.AppendFormat("{0} = {1}\n", pair.Key, pair.Value);
        }
        if (this.upgrades != Upgrade.None)
        {
            sb.AppendFormat("Upgrades = {0:X}\n", (int)this.upgrades);
        }
        // For example: "Factrons = 42~Action1 = 3~Upgrades = 5~".
        String saveDataConverted = sb.ToString().Replace("\n", "~");
        PlayerPrefsFactory.GetPlayerPrefs().SetString("SaveData", saveDataConverted);
        Debug.Log("Save Executed; data saved: " + sb.ToString());
        Debug.Log("Save Executed; modified data saved: " + saveDataConverted);
    }

    public static void Reset()
    {
        if (File.Exists(SavePath))
        {
            File.Delete(SavePath);
        }

        // Replaces the cached profile and saves the empty record right away, which is just
        // "Factrons = 0~".
        instance = new PlayerData();
        instance.Save(); // Saves the game on each unlocked level AND the game's default state
        Debug.Log("Reset Executed");
    }
}
