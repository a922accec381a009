using UnityEngine;

/// <summary>
/// One level: its map (rows of tile symbols, top row first, see TileTypes), time limit,
/// diamonds needed to open the exit, the scores that earn each star and its tutorials. Loaded
/// from Game/Levels/&lt;name&gt;.txt. The best stars and high score of a level are kept in
/// PlayerPrefs as "&lt;world&gt;.&lt;filename&gt;.Stars" and ".Score", world and filename as
/// Resources/levelprefs lists the level (the score key scParse reads).
/// </summary>
public sealed class Level
{
    public string name = string.Empty;
    public string tutorial = string.Empty;
    public string tutorialOverlay = string.Empty;
    public int timeToComplete = 60;
    public int diamondsToComplete = 0;
    public int star1Threshold = 0;
    public int star2Threshold = 0;
    public int star3Threshold = 0;
    public string[] map = new string[0];

    /// <summary>
    /// Null when the level file is missing.
    /// </summary>
    public static Level Load(string levelName)
    {
        Level level = ResourceManager.DeserializeFromTextFile<Level>("Game/Levels/" + levelName + ".txt");
        if (level != null)
        {
            level.name = levelName;
        }
        return level;
    }

    public static int GetSavedStars(string levelName)
    {
        return PlayerPrefs.GetInt(PrefKey(levelName) + ".Stars", 0);
    }

    public static int GetSavedHighScore(string levelName)
    {
        return PlayerPrefs.GetInt(PrefKey(levelName) + ".Score", 0);
    }

    public static void SaveResult(string levelName, int stars, int highScore)
    {
        PlayerPrefs.SetInt(PrefKey(levelName) + ".Stars", stars);
        PlayerPrefs.SetInt(PrefKey(levelName) + ".Score", highScore);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// "&lt;world&gt;.&lt;filename&gt;" of the level's row in levelprefs; just the name for a level
    /// not listed there.
    /// </summary>
    private static string PrefKey(string levelName)
    {
        scCSV prefs = new scCSV();
        prefs.LoadCSVFromResource("levelprefs", true);
        int row = prefs.Find(levelName);
        return row < 0 ? levelName : prefs.Get(row, "world") + "." + levelName;
    }
}
