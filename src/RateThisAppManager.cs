using UnityEngine;

/// <summary>
/// When to ask the player to rate the game: after scVars.iRateThisApp levels won for the first
/// time, and again scVars.iRateThisAppDelay first wins after each "later", until the player rates
/// or says never. The count and the answers are kept in PlayerPrefs.
/// </summary>
public static class RateThisAppManager
{
    private const string PrefKey_Wins = "RateWins";
    private const string PrefKey_AskAt = "RateAskAt";
    private const string PrefKey_Done = "RateDone";

    /// <summary>
    /// Counts the win when firstWin; true when the count has reached the next time to ask.
    /// </summary>
    public static bool ShouldShowPrompt(bool firstWin)
    {
        if (PlayerPrefs.GetInt(PrefKey_Done, 0) == 1)
        {
            return false;
        }

        int wins = PlayerPrefs.GetInt(PrefKey_Wins, 0);
        if (firstWin)
        {
            wins++;
            PlayerPrefs.SetInt(PrefKey_Wins, wins);
            PlayerPrefs.Save();
        }
        return firstWin && wins >= PlayerPrefs.GetInt(PrefKey_AskAt, scVars.iRateThisApp);
    }

    public static void ShowPrompt()
    {
        UIController.GetInstance().LoadRateThisApp();
    }

    /// <summary>
    /// Opens the store's page of the game; the player is not asked again.
    /// </summary>
    public static void RateThisApp()
    {
        EtceteraAndroid.openReviewPageInPlayStore(false);
        DontAskAgain();
    }

    public static void RemindLater()
    {
        PlayerPrefs.SetInt(PrefKey_AskAt, PlayerPrefs.GetInt(PrefKey_Wins, 0) + scVars.iRateThisAppDelay);
        PlayerPrefs.Save();
        UIController.GetInstance().UnloadRateThisApp();
    }

    public static void DontAskAgain()
    {
        PlayerPrefs.SetInt(PrefKey_Done, 1);
        PlayerPrefs.Save();
        UIController.GetInstance().UnloadRateThisApp();
    }
}
