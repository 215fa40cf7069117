/// <summary>
/// Key-value storage contract matching the shape of Unity's PlayerPrefs: int, string and float
/// getters with and without defaults, key deletion, presence checks and an explicit Save.
/// </summary>
public interface PlayerPrefsInterface
{
    void SetInt(string key, int value);
    int GetInt(string key);
    int GetInt(string key, int defaultValue);

    void SetString(string key, string value);
    string GetString(string key);
    string GetString(string key, string defaultValue);

    void SetFloat(string key, float value);
    float GetFloat(string key);
    float GetFloat(string key, float defaultValue);

    void DeleteKey(string key);
    void DeleteAll();

    bool HasKey(string key);
    void Save();
}
