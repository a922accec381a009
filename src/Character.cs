/*
 * Character catalogue loaded from Game/Character.txt as an array of CharacterInfo entries with
 * string-typed power, price and gacha fields. BonusInfoString turns an entry's power type and
 * value into a localized description. For some power types it first takes 100 off the stored
 * value, so the text shows the part above a 100 baseline.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public sealed class Character
{
    [Flags]
    public enum CharacterAttribute : uint
    {
        NONE = 0,
        /// <summary>
        /// Only the dev-only bit (value 32) is defined here; IsDevOnly tests it in an int.
        /// </summary>
        DEVONLY = 1 << 5,
    }

    public class CharacterInfo
    {
        public string ID;
        public string displayName;
        public string description;
        public string prefab;
        public string preview;
        public int type;
        public string powerType;
        /// <summary>
        /// Kept as text and parsed with int.Parse in BonusInfoString, so it must be a whole number
        /// for any of the recognized power types.
        /// </summary>
        public string powerValue;
        public string goldPrice;
        public string gatchaCount;
        public string gatcha;
    }

    public CharacterInfo[] characters;
    static Dictionary<string, int> fl;

    public static bool IsDevOnly(int attr)
    {
        return !((attr & (int)CharacterAttribute.DEVONLY) == 0);
    }

    public static string BonusInfoString(CharacterInfo info)
    {
        string bonusInfo = string.Empty;
        // A null or unrecognized powerType falls to the default case and gives the "none" string;
        // for the six known types, a non-numeric powerValue makes int.Parse throw.
        switch (info.powerType)
        {
            case "chest":
                int chest = int.Parse(info.powerValue);
              // The stored value includes a 100 baseline: "150" is shown as 50. The same is done
              // for combo and move, but not for clock, freeze or score2x.
              chest = chest - 100;
              bonusInfo = String.Format(Localization.Get("STR_BONUS_CHEST"), chest);
                break;
            case "clock":
                int clock = int.Parse(info.powerValue);
                bonusInfo = String.Format(Localization.Get("STR_BONUS_CLOCK"), clock);
                break;
            case "combo":
                int combo = int.Parse(info.powerValue);
                combo = combo - 100;
                bonusInfo = String.Format(Localization.Get("STR_BONUS_COMBO"), combo);
                break;
            case "freeze":
                int freeze = int.Parse(info.powerValue);
                bonusInfo = String.Format(Localization.Get("STR_BONUS_FREEZE"), freeze);
                break;
            case "move":
                int move = int.Parse(info.powerValue);
                move = move - 100;    
                bonusInfo = String.Format(Localization.Get("STR_BONUS_MOVE"), move);
                break;
            case "score2x":
                int score2x = int.Parse(info.powerValue);
                bonusInfo = String.Format(Localization.Get("STR_BONUS_SCORE2X"), score2x);
                break;
            default:
                bonusInfo = Localization.Get("STR_BONUS_NONE");
                break;
        }        
        return bonusInfo;            
    }

    public bool Save()
    {
        // Writes the whole catalogue back to the same fixed path that Load reads.
        return ResourceManager.SerializeToTextFile("Game/Character.txt", this);
    }

    public static Character Load()
    {
        return ResourceManager.DeserializeFromTextFile<Character>("Game/Character.txt");
    }
}
