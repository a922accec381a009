using System;

/// <summary>
/// What a mystery box (a chest) can hold: the charms, power-ups and currency of Game/MysteryBox.txt.
/// GachaManager rolls them by weight; a charm collected totalAvailable times completes its
/// collection and unlocks its reward.
/// </summary>
public sealed class MysteryBox
{
    /// <summary>
    /// Bits of a prize's type; several can be set at once, e.g. CHARM | UNLOCKCAVE (17) is a charm
    /// whose collection opens the cave named by reward. DEVONLY has the bit of the caves' and
    /// characters' DEVONLY.
    /// </summary>
    [Flags]
    public enum BoxAttribute : uint
    {
        NONE = 0,
        CHARM = 1 << 0,
        POWERUP = 1 << 1,
        CURRENCY = 1 << 2,
        NOLIMIT = 1 << 3,
        UNLOCKCAVE = 1 << 4,
        DEVONLY = 1 << 5,
        UNLOCKSKIN = 1 << 6,
        UNLOCKBUNDLE = 1 << 7,
    }

    public class CharmInfo
    {
        public string ID;
        public string displayName;
        /// <summary>
        /// What the prize gives: a cave's name, a character's ID or a bundle's ID for a charm; a
        /// TileId name (e.g. "Dynamite", "Premium") for a power-up or currency.
        /// </summary>
        public string reward;
        public BoxAttribute type;
        /// <summary>
        /// Copies that complete the collection.
        /// </summary>
        public int totalAvailable;
        /// <summary>
        /// Chance against the other prizes of a roll, e.g. weights 3 and 1 give 75% and 25%.
        /// </summary>
        public int weight;
        /// <summary>
        /// Sprite of the charm in the UI atlas.
        /// </summary>
        public string iconname;
        /// <summary>
        /// Picture under UI/Preview/UD/ shown when the prize is won.
        /// </summary>
        public string filename;
    }

    public CharmInfo[] charms = new CharmInfo[0];

    public static bool IsDevOnly(int attr)
    {
        return !((attr & (int)BoxAttribute.DEVONLY) == 0);
    }

    public static MysteryBox Load()
    {
        return ResourceManager.DeserializeFromTextFile<MysteryBox>("Game/MysteryBox.txt");
    }
}
