using System;
using UnityEngine;

/// <summary>
/// Reminders and the player's tags. Each start schedules the local reminders, scVars.iNotify
/// hours after it (24, 72, ... by default), with the texts of scVars.sNotify. When the player
/// comes back after a reminder's time, the latest reminder passed is offered once as the game's
/// own notification (scNotification). Tags describe the player (what was bought, watched,
/// played) for the push service; they are kept in PlayerPrefs as "tag_&lt;name&gt;".
/// </summary>
public static class RemindersManager
{
    private const string PrefKey_ReminderAt = "ReminderAt";
    private const string PrefKey_ReminderDue = "ReminderDue";

    /// <summary>
    /// There is no push service here: the tags stay on the device.
    /// </summary>
    public static void OneSignalInit()
    {
    }

    /// <summary>
    /// Replaces the reminders of the last start, after noting the latest of them that is due.
    /// </summary>
    public static void ScheduleLocalReminders()
    {
        long now = Now();
        for (int i = 0; i < scVars.iNotify.Length; i++)
        {
            string key = PrefKey_ReminderAt + i;
            if (PlayerPrefs.HasKey(key) && long.Parse(PlayerPrefs.GetString(key)) <= now)
            {
                PlayerPrefs.SetInt(PrefKey_ReminderDue, i);
            }
            PlayerPrefs.SetString(key, (now + scVars.iNotify[i] * 3600L).ToString());
        }
        PlayerPrefs.Save();
    }

    public static bool IsNotificationAvailable()
    {
        return PlayerPrefs.HasKey(PrefKey_ReminderDue);
    }

    /// <summary>
    /// The due reminder, offered once: it is no longer available afterwards.
    /// </summary>
    public static stNotification GetNotification()
    {
        int index = PlayerPrefs.GetInt(PrefKey_ReminderDue, 0);
        PlayerPrefs.DeleteKey(PrefKey_ReminderDue);
        PlayerPrefs.Save();

        stNotification notification = new stNotification();
        notification.sTitle = scVars.sNotifyTitle ?? string.Empty;
        notification.sAltTitle = string.Empty;
        notification.sMessage = scVars.sNotify[index] ?? string.Empty;
        notification.sAltMessage = string.Empty;
        notification.sButtonYes = string.Empty;
        notification.sButtonNo = string.Empty;
        notification.sNavigate = string.Empty;
        notification.sURL = string.Empty;
        return notification;
    }

    /// <param name="gold">Gold given by an offer wall.</param>
    public static void UpdateTagRewardOffers(int gold)
    {
        AddToTag("reward_offers", gold);
    }

    public static void UpdateTagRewardVideos(int videos)
    {
        AddToTag("reward_videos", videos);
    }

    public static void UpdateTagBoughtNoAds()
    {
        SetTag("bought_noads", 1.0f);
    }

    /// <param name="price">Real money paid for a world.</param>
    public static void UpdateTagBoughtWorld(float price)
    {
        AddToTag("bought_world", price);
    }

    /// <param name="price">Real money paid for gold.</param>
    public static void UpdateTagBoughtGold(float price)
    {
        AddToTag("bought_gold", price);
    }

    /// <param name="gold">Gold paid for a world.</param>
    public static void UpdateTagPremiumWorld(int gold)
    {
        AddToTag("premium_world", gold);
    }

    /// <param name="gold">Gold paid for items.</param>
    public static void UpdateTagPremiumItems(int gold)
    {
        AddToTag("premium_items", gold);
    }

    public static void UpdateTagCavesPlayed()
    {
        AddToTag("caves_played", 1.0f);
    }

    public static void UpdateTagTutorDone()
    {
        SetTag("tutor_done", 1.0f);
    }

    public static void UpdateTagInterstitial(int shown)
    {
        AddToTag("interstitial", shown);
    }

    private static void AddToTag(string tag, float amount)
    {
        SetTag(tag, PlayerPrefs.GetFloat("tag_" + tag, 0.0f) + amount);
    }

    private static void SetTag(string tag, float value)
    {
        PlayerPrefs.SetFloat("tag_" + tag, value);
        PlayerPrefs.Save();
    }

    private static long Now()
    {
        return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }
}
