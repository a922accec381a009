using UnityEngine;

/// <summary>
/// Counts the stuck hints the player has been shown (PlayerPrefs "HintsShown").
/// </summary>
public static class HintManager
{
    private const string PrefKey_HintsShown = "HintsShown";

    public static void HintTriggered()
    {
        PlayerPrefs.SetInt(PrefKey_HintsShown, PlayerPrefs.GetInt(PrefKey_HintsShown, 0) + 1);
        PlayerPrefs.Save();
    }
}
