/*
 * PlayerPrefsFactory returns this wrapper, so game code reads and writes Unity's preference store
 * through PlayerPrefsInterface; each method passes its arguments unchanged to the matching static
 * call.
 */
using UnityEngine;

/// <summary>
/// Hands every call to Unity's own PlayerPrefs.
/// </summary>
internal sealed class UnityPlayerPrefs : PlayerPrefsInterface
{
    public void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
    /// <summary>
    /// For a missing key Unity returns its own defaults: 0 here, an empty string from GetString and
    /// 0 from GetFloat; the overloads return the given default instead.
    /// </summary>
    public int GetInt(string key) { return PlayerPrefs.GetInt(key); }
    public int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }

    public void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
    public string GetString(string key) { return PlayerPrefs.GetString(key); }
    public string GetString(string key, string defaultValue) { return PlayerPrefs.GetString(key, defaultValue); }

    public void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
    public float GetFloat(string key) { return PlayerPrefs.GetFloat(key); }
    public float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }

    public void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
    public void DeleteAll() { PlayerPrefs.DeleteAll(); }

    public bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
    /// <summary>
    /// Unity also writes changes to disk when the application quits; Save writes them at once.
    /// </summary>
    public void Save() { PlayerPrefs.Save(); }
}
