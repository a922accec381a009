/// <summary>
/// The levels of one cave, in order, and the cave's settings. Loaded from
/// Game/LevelFlow/&lt;cave&gt;.txt.
/// </summary>
public sealed class LevelFlow
{
    public string name = string.Empty;
    public string[] levels = new string[0];
    public string[] previewImages = new string[0];
    public string previewText = string.Empty;

    /// <summary>
    /// Most combo steps a run of diamonds can build up in this cave.
    /// </summary>
    public int maxDiamondCombo = 5;

    public static LevelFlow Load(string cave)
    {
        LevelFlow flow = ResourceManager.DeserializeFromTextFile<LevelFlow>("Game/LevelFlow/" + cave + ".txt");
        if (flow != null && string.IsNullOrEmpty(flow.name))
        {
            flow.name = cave;
        }
        return flow;
    }

    public int GetNumLevels()
    {
        return levels.Length;
    }

    public string GetLevelName(int level)
    {
        return levels[level];
    }

    /// <summary>
    /// Best stars won in the level; 0 for an index outside the cave (e.g. -1).
    /// </summary>
    public int GetNumStars(int level)
    {
        if (level < 0 || level >= levels.Length)
        {
            return 0;
        }
        return Level.GetSavedStars(levels[level]);
    }
}
