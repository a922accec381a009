using UnityEngine;

/// <summary>
/// Keeps values that the stores and offer walls hand out (purchases, pending rewards) in
/// PlayerPrefs under their keys. The values are kept as they are.
/// </summary>
public sealed class scCrypt
{
    public bool PrefsHasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    /// <summary>
    /// Written to disk at once, so a reward or purchase survives the app being closed.
    /// </summary>
    public void SaveToPrefs(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    /// <returns>The value, or fallback when the key is not there.</returns>
    public string LoadFromPrefs(string key, string fallback)
    {
        return PlayerPrefs.GetString(key, fallback);
    }
}
