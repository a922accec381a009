/*
 * Serializable record for a cave as read from a text resource: names, preview, world, star
 * thresholds and a type field that holds CaveAttribute bit flags. Save and Load add ".txt" to the
 * given path and go through ResourceManager. The static Is* helpers each test one flag bit in an
 * int, such as the type field.
 */
using UnityEngine;
using System;

[Serializable]
public sealed class CaveInfo
{
    [Flags]
    public enum CaveAttribute : uint
    {
        NONE = 0,
        /// <summary>
        /// Bits 0, 1, 2 and 5 are used, so DEVONLY has the value 32.
        /// </summary>
        PAYUNLOCK = 1 << 0,
        CHARMUNLOCK = 1 << 1,
        STARUNLOCK = 1 << 2,
        DEVONLY = 1 << 5,
    }
    public string name;
    public string displayName;
    public string preview;
    public string world;
    public int starsRequired;
    public int starsReqPremium;
    public string infoText;
    public string charImage;
    /// <summary>
    /// Holds CaveAttribute flags as an int and is passed to the static helpers below, for example
    /// by Controller.RefreshTotalStars.
    /// </summary>
    public int type;

    public bool Save(string file)
    {
        return ResourceManager.SerializeToTextFile(file + ".txt", this);
    }

    public static CaveInfo Load(string file)
    {
        return ResourceManager.DeserializeFromTextFile<CaveInfo>(file + ".txt");
    }

    public static bool IsUnlockedByDefault(int attr)
    {
        // Returns false for any input; the argument is not read.
        return false;
    }

    public static bool IsPaidUnlock(int attr)
    {
        // Nonzero when bit 0 is set: attr 5 (PAYUNLOCK plus STARUNLOCK) gives true here, true for
        // IsStarUnlock and false for IsCharmUnlock.
        return !((attr & (int)CaveAttribute.PAYUNLOCK ) == 0);
    }

    public static bool IsCharmUnlock(int attr)
    {
        return !((attr & (int)CaveAttribute.CHARMUNLOCK) == 0);
    }

    public static bool IsStarUnlock(int attr)
    {
        return !((attr & (int)CaveAttribute.STARUNLOCK) == 0);
    }

    public static bool IsDevOnly(int attr)
    {
        return !((attr & (int)CaveAttribute.DEVONLY) == 0);
    }
    public int GetStarsRequired()
    {
      return starsRequired;
    }
}
