using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's achievements on Google Play Game Services. An achievement earned in the game is
/// kept (PlayerPrefs "AchEarned") and queued ("AchQueue") until the service confirms its unlock,
/// so those earned while signed out are sent at the next sign-in. Ids are
/// "achievement_world_&lt;cave&gt;" and "achievement_character_&lt;character ID&gt;".
/// </summary>
public static class Achievements
{
    private const string PrefKey_Earned = "AchEarned";
    private const string PrefKey_Queue = "AchQueue";
    private const string PrefKey_Player = "AchPlayer";

    /// <summary>
    /// Safe to call again: the handlers are never added twice.
    /// </summary>
    public static void RegisterCallbacks()
    {
        UnregisterCallback();
        Prime31.GPGManager.unlockAchievementSucceededEvent += OnUnlockSucceeded;
        Prime31.GPGManager.unlockAchievementFailedEvent += OnUnlockFailed;
    }

    public static void UnregisterCallback()
    {
        Prime31.GPGManager.unlockAchievementSucceededEvent -= OnUnlockSucceeded;
        Prime31.GPGManager.unlockAchievementFailedEvent -= OnUnlockFailed;
    }

    /// <summary>
    /// Whether a player has signed in on this device before (then only the queue needs sending).
    /// </summary>
    public static bool IsPlayerAuthSaved()
    {
        return PlayerPrefs.HasKey(PrefKey_Player);
    }

    public static void SavePlayerAuth(string userId)
    {
        PlayerPrefs.SetString(PrefKey_Player, userId);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Queues every achievement earned on this device again, for a player new to it, and sends them.
    /// </summary>
    public static void RecheckAll()
    {
        SetList(PrefKey_Queue, GetList(PrefKey_Earned));
        ProcessQueue();
    }

    /// <summary>
    /// Sends the queued unlocks while signed in; each leaves the queue when the service confirms it.
    /// </summary>
    public static void ProcessQueue()
    {
        if (scNetConnetced.GetState() && Prime31.PlayGameServices.isSignedIn())
        {
            // A copy: a confirmation may arrive during the call and change the queue.
            List<string> queue = GetList(PrefKey_Queue);
            for (int i = 0; i < queue.Count; i++)
            {
                Prime31.PlayGameServices.unlockAchievement(queue[i], true);
            }
        }
    }

    public static void UnlockCharacter(string characterID)
    {
        Earn("achievement_character_" + characterID);
    }

    public static void CompleteWorld(LevelFlow flow)
    {
        Earn("achievement_world_" + flow.name);
    }

    /// <summary>
    /// Sends what was just earned; the service shows its banner for each unlock.
    /// </summary>
    public static void ShowBanner()
    {
        ProcessQueue();
    }

    private static void Earn(string achievement)
    {
        List<string> earned = GetList(PrefKey_Earned);
        if (earned.Contains(achievement))
        {
            return;
        }
        earned.Add(achievement);
        SetList(PrefKey_Earned, earned);

        List<string> queue = GetList(PrefKey_Queue);
        queue.Add(achievement);
        SetList(PrefKey_Queue, queue);
    }

    private static void OnUnlockSucceeded(string achievement, bool isNew)
    {
        List<string> queue = GetList(PrefKey_Queue);
        if (queue.Remove(achievement))
        {
            SetList(PrefKey_Queue, queue);
        }
    }

    /// <summary>
    /// The achievement stays queued for the next try.
    /// </summary>
    private static void OnUnlockFailed(string achievement, string error)
    {
    }

    private static List<string> GetList(string key)
    {
        List<string> list = new List<string>();
        string value = PlayerPrefs.GetString(key, string.Empty);
        if (value != string.Empty)
        {
            list.AddRange(value.Split(','));
        }
        return list;
    }

    private static void SetList(string key, List<string> list)
    {
        PlayerPrefs.SetString(key, string.Join(",", list.ToArray()));
        PlayerPrefs.Save();
    }
}
