using UnityEngine;

/// <summary>
/// The caves of the game (Game/Worlds.txt) and how each is opened. Unlocks and purchases are
/// kept in PlayerPrefs under the cave's name: "&lt;cave&gt;.unlocked" (gold, gacha charms) and
/// "&lt;cave&gt;.purchased" (real money).
/// </summary>
public sealed class WorldsInfo
{
    public CaveInfo[] caves = new CaveInfo[0];

    public static WorldsInfo Load()
    {
        return ResourceManager.DeserializeFromTextFile<WorldsInfo>("Game/Worlds.txt");
    }

    /// <summary>
    /// Null for an unknown cave.
    /// </summary>
    public CaveInfo GetCaveInfo(string cave)
    {
        for (int i = 0; i < caves.Length; ++i)
        {
            if (caves[i].name == cave)
            {
                return caves[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The cave's localised name and the level's number from 1, e.g. "Japanese Garden 3".
    /// </summary>
    public string FormatCaveName(string cave, int level)
    {
        CaveInfo info = GetCaveInfo(cave);
        string caveName = info != null ? Localization.Get(info.displayName) : cave;
        return caveName + " " + (level + 1).ToString();
    }

    /// <summary>
    /// A cave unlocked with gold or charms is open; a charm cave is locked until then; a star
    /// cave is locked while fewer stars are collected than it requires. A paid cave counts as
    /// open here: callers check IsPurchased for its trial.
    /// </summary>
    public bool IsLocked(string cave)
    {
        CaveInfo info = GetCaveInfo(cave);
        if (info == null)
        {
            return true;
        }
        if (PlayerPrefs.HasKey(cave + ".unlocked"))
        {
            return false;
        }
        if (CaveInfo.IsCharmUnlock(info.type))
        {
            return true;
        }
        if (CaveInfo.IsStarUnlock(info.type))
        {
            return Controller.GetInstance().StarsCollected < info.GetStarsRequired();
        }
        return false;
    }

    public static void Unlock(string cave)
    {
        PlayerPrefs.SetInt(cave + ".unlocked", 1);
        PlayerPrefs.Save();
    }

    public static bool IsPurchased(string cave)
    {
        return PlayerPrefs.HasKey(cave + ".purchased");
    }

    public static void Purchase(string cave)
    {
        PlayerPrefs.SetInt(cave + ".purchased", 1);
        PlayerPrefs.Save();
    }
}
