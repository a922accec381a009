/*
 * Wraps a Twitter plugin behind static state so any script can log in, tweet text or a picture,
 * log out, or follow an account, and grants one-time premium rewards for the first login and first
 * follow. TwitterInit runs once per online session, registers the plugin handlers, and starts a
 * login by itself when the "UseTW" pref is 1. During a login attempt, Update polls the plugin at
 * growing intervals until a success handler sets bTwitterIsLoggedIn or a 20-second limit ends the
 * attempt.
 */
using UnityEngine;
using Prime31;

public sealed class scTwitter : MonoBehaviour
{
    /// <summary>
    /// Set once TwitterInit has run while online; cleared only by TwitterLogout.
    /// </summary>
    static bool bIsInitialized = false;
    /// <summary>
    /// Kept apart from bIsInitialized so that a repeat TwitterInit never subscribes the handlers
    /// twice; TwitterLogout clears both flags.
    /// </summary>
    static bool bTwitterEventsRegistered = false;
    public static bool bTwitterIsLoggingIn = false;
    public static bool bTwitterIsLoggedIn = false;

    static string sAPIKey = "YOUR_TWITTER_CONSUMER_KEY";

    /// <summary>
    /// Seconds left in the current login attempt, counted down in Update with unscaled time.
    /// </summary>
    static float fLoginTimer = 0.0f;
    /// <summary>
    /// Appended to every tweet; scTwitterPopup subtracts its length from the input limit so that
    /// the message plus the tags fit in 140 characters.
    /// </summary>
    public static string sTweetTags = " #boulderdash #gotboulders @qualanexgames";

    /// <summary>
    /// Joined from the last entry to the first in TwitterInit to form the second argument of
    /// TwitterCombo.init.
    /// </summary>
    static string[] sTwitterAuth = new string[] { "YOUR_TWITTER_CONSUMER_SECRET" };

    /// <summary>
    /// Countdown to the next login poll; the increment below grows by one second after each poll,
    /// and nothing resets it.
    /// </summary>
    static float fTwitterCheckLoginTimer = 0.0f;
    static float fTwitterCheckLoginTimerIncrement = 1.0f;

    void Start()
    {
        TwitterInit();
    }

    /// <summary>
    /// True until TwitterEventLoginSucceeded writes "TWInc", which also marks the login reward as
    /// paid.
    /// </summary>
    public static bool ShowLoginIncentive()
    {
        return !PlayerPrefs.HasKey("TWInc");
    }

    public static bool ShowFollowIncentive()
    {
        return !PlayerPrefs.HasKey("TWFol");
    }


    /// <summary>
    /// While offline it returns false and changes nothing, so callers retry on their next call;
    /// once it has succeeded, later calls return true at once.
    /// </summary>
    public static bool TwitterInit()
    {
        if (!scNetConnetced.GetState() || bIsInitialized)
        {
            return bIsInitialized;
        }

        // Set before the auto-login below, because TwitterLogin calls TwitterInit again and would
        // otherwise re-enter this setup.
        bIsInitialized = true;

        string sTwitterCookie = string.Empty;
        for (int i = sTwitterAuth.Length; i > 0; i--)
        {
            sTwitterCookie += sTwitterAuth[i - 1];
        }

        if (!bTwitterEventsRegistered)
        {
            bTwitterEventsRegistered = true;

            TwitterManager.loginSucceededEvent += TwitterEventLoginSucceeded;
            TwitterManager.loginFailedEvent += TwitterEventLoginFailed;
            TwitterManager.requestDidFinishEvent += TwitterEventCustomCompleted;
            TwitterManager.requestDidFailEvent += TwitterEventCustomFailed;
            TwitterManager.twitterInitializedEvent += TwitterEventTweetSheetComplete;
        }

        bTwitterIsLoggedIn = false;

        // set your api and secret that you got when you setup your app on dev.twitter.com. This also kicks off a silent request
        // in the background to see if we already have a user logged in.
        TwitterCombo.init(sAPIKey, sTwitterCookie);

        if (PlayerPrefs.GetInt("UseTW", 0) == 1)
        {
            TwitterLogin();
        }

        return bIsInitialized;
    }


    /// <summary>
    /// Returns true while an attempt is underway, including one started earlier; returns false when
    /// already logged in, offline or not initialized.
    /// </summary>
    public static bool TwitterLogin()
    {
        if (TwitterInit() && scNetConnetced.GetState() && !bTwitterIsLoggingIn && !bTwitterIsLoggedIn)
        {
            scGameAnalytics.GAnaEventWithTimeElapsed("soc:twit:on");

            bTwitterIsLoggingIn = true;
            bTwitterIsLoggedIn = false;

            fLoginTimer = 20.0f;

            TwitterCombo.showLoginDialog();
        }

        return bTwitterIsLoggingIn;
    }


    void Update()
    {
        if (bTwitterIsLoggingIn && TwitterInit() && scNetConnetced.GetState())
        {
            // Delayed build up to test login check
            // - This reduces the web calls
            fTwitterCheckLoginTimer -= Time.unscaledDeltaTime;
            fLoginTimer -= Time.unscaledDeltaTime;
            if (0.0f > fTwitterCheckLoginTimer)
            {
                // On a first attempt, polls land near 0, 1, 3, 6, 10, 15 and 21 seconds; the poll
                // near 21 s finds the 20-second limit passed and ends the attempt.
                fTwitterCheckLoginTimer = fTwitterCheckLoginTimerIncrement;
                fTwitterCheckLoginTimerIncrement += 1.0f;

                if (bTwitterIsLoggingIn)
                {
                    // Should come through our registered event, but maybe not... :-(
                    if (TwitterCombo.isLoggedIn())
                    {
                        // A poll that finds the user logged in runs the same handler as the event,
                        // which clears bTwitterIsLoggingIn and so stops the polling.
                        TwitterEventLoginSucceeded(string.Empty);
                    }

                    // The limit counts down every frame above and is looked at on each check.
                    if (0.0f > fLoginTimer)
                    {
                        // Timeout login check
                        // - If the login worked in the web panel,
                        // - then it should be available if the user returns to the game
                        bTwitterIsLoggingIn = false;
                    }
                }
                else
                {
                    // For instances where the user uses the "FollowTwitter" button to logout, login, then return to the game
                    if (TwitterCombo.isLoggedIn())
                    {
                        TwitterEventLoginSucceeded(string.Empty);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Reached from both the plugin event and Update's polls; the "TWInc" check keeps the reward to
    /// a single payout even if both fire.
    /// </summary>
    static void TwitterEventLoginSucceeded(string sInfo)
    {
        bTwitterIsLoggedIn = true;
        bTwitterIsLoggingIn = false;

        if (!PlayerPrefs.HasKey("TWInc"))
        {
            PlayerPrefs.SetInt("TWInc", 1);

            int iReward = scVars.iIncentiveTwitter;

            // Needs a root-level object named "Inventory" that carries an Inventory component.
            Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
            inventory.AddItem(TileId.Premium, iReward);
            inventory.SaveInventory();

            UIRoot.Broadcast("OnTwitterLoginReward");
            UIRoot.Broadcast("OnUpdateInventory");
        }

        PlayerPrefs.SetInt("UseTW", 1);
        PlayerPrefs.Save();
    }


    static void TwitterEventLoginFailed(string sInfo)
    {
        bTwitterIsLoggedIn = false;
        bTwitterIsLoggingIn = false;
    }


    /// <summary>
    /// Clears bIsInitialized and the handler flag, so the next TwitterInit sets the plugin up and
    /// registers the handlers again. Always returns true.
    /// </summary>
    public static bool TwitterLogout()
    {
        bool bResult = false;

        scGameAnalytics.GAnaEventWithTimeElapsed("soc:twit:off");

        bIsInitialized = false;

        TwitterCombo.logout();
        bTwitterIsLoggedIn = false;


        PlayerPrefs.SetInt("UseTW", 0);
        PlayerPrefs.Save();


        // Remove registered events
        // - This keeps our debugger from jumping back to junk code
        if (bTwitterEventsRegistered)
        {
            bTwitterEventsRegistered = false;

            TwitterManager.loginSucceededEvent -= TwitterEventLoginSucceeded;
            TwitterManager.loginFailedEvent -= TwitterEventLoginFailed;
            TwitterManager.requestDidFinishEvent -= TwitterEventCustomCompleted;
            TwitterManager.requestDidFailEvent -= TwitterEventCustomFailed;
            TwitterManager.twitterInitializedEvent -= TwitterEventTweetSheetComplete;
        }

        bResult = true;

        return bResult;
    }


    /// <summary>
    /// Returns true whenever the page is opened; the "TWFol" key limits the reward to the first
    /// call that gets this far.
    /// </summary>
    public static bool TWFollow()
    {
        bool bResult = false;

        if (TwitterInit() && scNetConnetced.GetState())
        {
            scGameAnalytics.GAnaEventWithTimeElapsed("soc:twit:follow");

            Application.OpenURL("https://twitter.com/qualanexgames");

            // Reward
            if (!PlayerPrefs.HasKey("TWFol"))
            {
                PlayerPrefs.SetInt("TWFol", 1);

                int iReward = scVars.iIncentiveFollow;

                Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
                inventory.AddItem(TileId.Premium, iReward);
                inventory.SaveInventory();

                UIRoot.Broadcast("OnTwitterFollowReward");
                UIRoot.Broadcast("OnUpdateInventory");

                PlayerPrefs.Save();
            }

            bResult = true;
        }

        return bResult;
    }


    /// <summary>
    /// True means the post was handed to the plugin, not that it was published.
    /// </summary>
    public static bool TwitterTweet(string sMessage)
    {
        bool bResult = false;

        if (bTwitterIsLoggedIn && scNetConnetced.GetState())
        {
            scGameAnalytics.GAnaEventWithTimeElapsed("soc:twit:tweet:text");

            TwitterCombo.postStatusUpdate(sMessage + sTweetTags);

            bResult = true;
        }

        return bResult;
    }


    public static bool TwitterTweet(string sMessage, string sImagePath)
    {
        bool bResult = false;

        if (bTwitterIsLoggedIn && scNetConnetced.GetState())
        {
            scGameAnalytics.GAnaEventWithTimeElapsed("soc:twit:tweet:pic");

            TwitterCombo.postStatusUpdate(sMessage + sTweetTags, sImagePath);

            bResult = true;
        }

        return bResult;
    }


    /// <summary>
    /// Subscribed to the plugin's initialized event; it copies the plugin's own login state into
    /// the flags and stores it in "UseTW" for the next start.
    /// </summary>
    static void TwitterEventTweetSheetComplete()
    {
        bTwitterIsLoggedIn = TwitterCombo.isLoggedIn();
        bTwitterIsLoggingIn = false;

        PlayerPrefs.SetInt("UseTW", bTwitterIsLoggedIn ? 1 : 0);
        PlayerPrefs.Save();
    }


    static void TwitterEventCustomCompleted(object obData)
    {
    }


    static void TwitterEventCustomFailed(string sInfo)
    {
    }
}
