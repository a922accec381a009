using UnityEngine;

/// <summary>
/// The game's leaderboards on Google Play Game Services: "leaderboard_score", the sum of the
/// player's best scores over all levels, and "leaderboard_chests", the treasure chests found in
/// all levels (counted in PlayerPrefs "LbChests"). Totals are sent while signed in; a total not
/// sent goes with the next one.
/// </summary>
public static class Leaderboards
{
    private const string Leaderboard_Score = "leaderboard_score";
    private const string Leaderboard_Chests = "leaderboard_chests";
    private const string PrefKey_Chests = "LbChests";

    public static void UpdateScore()
    {
        if (CanSubmit())
        {
            Prime31.PlayGameServices.submitScore(Leaderboard_Score, TotalHighScore(), string.Empty);
        }
    }

    public static void AddChests(int chests)
    {
        int total = PlayerPrefs.GetInt(PrefKey_Chests, 0) + chests;
        PlayerPrefs.SetInt(PrefKey_Chests, total);
        PlayerPrefs.Save();

        if (CanSubmit())
        {
            Prime31.PlayGameServices.submitScore(Leaderboard_Chests, total, string.Empty);
        }
    }

    private static bool CanSubmit()
    {
        return scNetConnetced.GetState() && Prime31.PlayGameServices.isSignedIn();
    }

    /// <summary>
    /// Over the caves that count for stars (dev-only caves are left out, as in the star total).
    /// </summary>
    private static int TotalHighScore()
    {
        int total = 0;
        WorldsInfo worlds = WorldsInfo.Load();
        for (int i = 0; i < worlds.caves.Length; i++)
        {
            if (CaveInfo.IsDevOnly(worlds.caves[i].type))
            {
                continue;
            }
            LevelFlow flow = LevelFlow.Load(worlds.caves[i].name);
            if (flow == null)
            {
                continue;
            }
            for (int j = 0; j < flow.GetNumLevels(); j++)
            {
                total += Level.GetSavedHighScore(flow.GetLevelName(j));
            }
        }
        return total;
    }
}
