/*
 * Runs the game's online features against local files. GAME_PARSE points at a new temporary
 * folder, where Table writes the backend's JSON tables and the game writes its own back, and
 * console output is captured so tests can check what the services logged. The constructor
 * snapshots every writable static field in the game's assembly and turns the backend folder on.
 * Dispose restores the console, writes the snapshots back and blanks the listed settings. Each
 * test then boots, drives input and asserts on gold, scVars fields, preferences and files.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>The services (jobs 25-28) through their stand-ins. Each test leaves the game's static fields and the
/// settings as it found them, as a new process would.</summary>
public class ServiceTests : IDisposable
{
    /// <summary>
    /// Collects the static fields declared by every non-generic type in scVars's assembly, leaving
    /// out consts and readonly fields. Fields of open generic types cannot be read through
    /// reflection, and the left-out fields cannot be written back.
    /// </summary>
    static readonly FieldInfo[] Statics = typeof(scVars).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
    /// <summary>
    /// The settings the tests switch on; Dispose sets each of them back to "".
    /// </summary>
    static readonly string[] Names = { "GAME_ONLINE", "GAME_PARSE", "GAME_PLAYER", "GAME_FRIENDS", "GAME_JOYSTICK" };
    /// <summary>
    /// Taken when the object is built, and xUnit builds a new instance for each test, so each test
    /// restores to the state before it ran.
    /// </summary>
    readonly object[] _saved = Statics.Select(f => Copy(f.GetValue(null))).ToArray();
    readonly StringWriter _log = new StringWriter();
    readonly TextWriter _out = Console.Out;
    /// <summary>
    /// A new folder for each test instance, named by a GUID in "N" format, so tests never share
    /// backend files.
    /// </summary>
    readonly string _parse = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    public ServiceTests()
    {
        Console.SetOut(_log);
        Directory.CreateDirectory(_parse);
        // Set before any boot, so the game reads its tables from this folder.
        Settings.Set("GAME_PARSE", _parse);
    }

    public void Dispose()
    {
        Console.SetOut(_out);
        // Arrays are copied again on restore, so the saved copy stays intact if the game changes
        // the restored array.
        for (int i = 0; i < Statics.Length; i++) Statics[i].SetValue(null, Copy(_saved[i]));
        foreach (string name in Names) Settings.Set(name, "");
    }

    /// <summary>
    /// Arrays are copied shallowly, so their elements can be restored. Any other object is kept by
    /// reference, so changes made inside it are not undone.
    /// </summary>
    static object Copy(object value) { return value is Array a ? a.Clone() : value; }

    /// <summary>Writes a backend table into the GAME_PARSE folder.</summary>
    internal static void Table(string name, string rows) { File.WriteAllText(Path.Combine(Settings.Get("GAME_PARSE"), name + ".json"), "[" + rows.Replace('\'', '"') + "]"); }

    /// <summary>
    /// Builds one tuning row for the given group. For example, Tune("A", 40) starts
    /// "{'version':'andfreeA','init_gold':40,'spin_goldsm':2" and sets every listed int key to 2.
    /// The tutorial costs and gacha text are copied from the current scVars values without
    /// escaping. The single quotes become double quotes in Table.
    /// </summary>
    internal static string Tune(string group, int gold, bool events = false)
    {
        string ints = "spin_goldsm spin_goldlg spin_chestsm spin_chestlg spin_dynamite spin_freeze spin_score spin_spyglass spin_interval "
            + "vid_rewardgold vid_rewardchest init_life init_energy init_dynamite init_freeze init_score init_spyglass continue_cost "
            + "playad_minlevel playvid_limit playvid_time rateapp rateapp_delay three_star inc_fbook inc_twit inc_follow notify1 notify2 notify3 notify4 notify5";
        return "{'version':'andfree" + group + "','init_gold':" + gold + "," + string.Join(",", ints.Split(' ').Select(k => "'" + k + "':2"))
            + ",'playad_mintime':0.5,'continue_tut':'" + scVars.continue_tutor
            + "','gacha':'" + scVars.sGatchaRewards + "','tapjoy':true,'events':" + (events ? "true}" : "false}");
    }

    static int Gold() { return GameObject.Find("/Inventory").GetComponent<Inventory>().GetItemCount(TileId.Premium); }

    static scParse Parse() { return GameObject.Find("/Social").GetComponent<scParse>(); }

    /// <summary>
    /// Quits and boots in the same process; the tests use it to check what carries over to the next
    /// start.
    /// </summary>
    static void Reboot() { Commands.Quit(); Commands.Boot(); }

    [Fact]
    public void BackendTablesGiveTuningShopNotificationsAndThePromo()
    {
        Settings.Set("GAME_ONLINE", "1");
        // Both groups grant 40 gold, so the checks do not depend on which group the player is put
        // in.
        Table("tune", Tune("A", 40) + "," + Tune("B", 40));
        // The doubled backslash puts \n in the JSON, which the game must read as a real newline.
        Table("shop", "{'version':'andfreeA','data':'id,price\\nGold_10,0.99'},{'version':'andfreeB','data':'id,price\\nGold_10,0.99'}");
        // The assertions show that the priority 0 row becomes the first notification, and the rows
        // with priority 1001 and 1000 become the title and subtitle.
        Table("notify", "{'Priority':0,'LangEnglish':'Your diamonds miss you!'},{'Priority':7,'LangEnglish':'No reminder'},{'Priority':1001,'LangEnglish':'Dig time'},{'Priority':1000,'LangEnglish':'Back to the mine'}");
        Table("promo", "{'objectId':'p1','deploy':'andfreeA','image':{'__type':'File','name':'promo.png'},'LangEnglish':'Spring sale|Twice the gold|New caves|Free spins|More diggers|And more',"
            + "'Sprite':'','SpritePosX':0,'SpritePosY':0},{'objectId':'p1','deploy':'andfreeB','image':{'__type':'File','name':'promo.png'},"
            + "'LangEnglish':'Spring sale|Twice the gold|New caves|Free spins|More diggers|And more','Sprite':'','SpritePosX':0,'SpritePosY':0}");
        // The promo image needs more than ten bytes.
        File.WriteAllText(Path.Combine(_parse, "promo.png"), "an image of more than ten bytes");
        TestGame.Boot();
        TestGame.Do("wait 1");
        Assert.True(scVars.bParseTuningLoaded && scVars.bParseStoreLoaded);
        Assert.Equal(40, Gold());
        Assert.Equal("id,price\nGold_10,0.99", Parse().sShopData);
        Assert.Equal("Your diamonds miss you!", scVars.sNotify[0]);
        Assert.Equal(("Dig time", "Back to the mine"), (scVars.sNotifyTitle, scVars.sNotifySubtitle));
        // The first start only saves the promo's id; the promo is shown after the reboot.
        Assert.Equal("p1", PlayerPrefs.GetString("promo"));
        Reboot();
        string title = TestGame.Do("wait 1", "show");
        // The promo text is split at '|', one label per part.
        Assert.Contains("lbText \"Spring sale\"", title);
        Assert.Contains("lbText \"Twice the gold\"", title);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SocialSignInsWithAPlayerAndWithNone()
    {
        Settings.Set("GAME_ONLINE", "1");
        TestGame.Boot();
        TestGame.Do("wait 3", "press Return", "wait 1.5", "click Social/Facebook", "click Login/Log In", "wait 0.5");
        // With no player set, the sign-in fails with a message and grants no gold.
        Assert.Contains("\"Facebook could not be reached. Please try again later.\"", TestGame.Do("show"));
        Assert.Equal(0, Gold());
        // A Google sign-in that fails leaves the button to try again.
        TestGame.Do("click Gen Popup(Clone)/Yes", "click Services/Google", "click Gen Popup(Clone)/Yes", "wait 1");
        // Clicking the Google button again asks to sign in again.
        Assert.Contains("\"Sign in to Google Play Games?\"", TestGame.Do("click Services/Google", "show"));

        Settings.Set("GAME_PLAYER", "me:Mia");
        TestGame.Boot();
        TestGame.Do("wait 3", "press Return", "wait 1.5", "click Social/Facebook", "click Login/Log In", "wait 0.5");
        // Once a player is set, the first sign-in grants the reward.
        Assert.Equal(scVars.iIncentiveFacebook, Gold());
        TestGame.Do("click Social/Facebook", "click Like/Like", "click Gen Popup(Clone)/Yes", "click Social/Facebook", "click Invite/Invite",
            "wait 0.1", "click Gen Popup(Clone)/Yes");
        Assert.Contains("OpenURL https://www.facebook.com/", _log.ToString());
        Assert.Contains("Facebook: dialog apprequests", _log.ToString());
        TestGame.Do("click Social/Twitter", "wait 0.3", "click Login/Log In", "wait 1.5", "click Social/Twitter", "wait 0.3",
            "click Options/Tweet", "click Message/Preset", "click Message/Image", "click Message/Send", "wait 0.2");
        // Signing in to Twitter adds its own reward on top of the first.
        Assert.Equal(scVars.iIncentiveFacebook + scVars.iIncentiveTwitter, Gold());
        Assert.Contains("Twitter: tweeted \"Digging for diamonds! #", _log.ToString());
        Assert.Contains("boulderdash.png", _log.ToString());
        // The popup opens again with no image attached, and the next tweet goes without one.
        TestGame.Do("click Gen Popup(Clone)/Yes", "click Social/Twitter", "wait 0.3", "click Options/Tweet", "click Message/Preset", "click Message/Send", "wait 0.2");
        // Only the last logged tweet line is checked, because the earlier one did carry an image.
        Assert.DoesNotContain("with image", _log.ToString().Split('\n').Last(l => l.StartsWith("Twitter: tweeted")));
        // Signing out of Google and in again.
        TestGame.Do("click Gen Popup(Clone)/Yes", "click Services/Google", "click Gen Popup(Clone)/Yes", "click Services/Google", "click Gen Popup(Clone)/Yes", "wait 1");
        Assert.True(GameObject.Find("/Social").GetComponent<scGooglePlay>().bGoogleSessionIsLoggedIn);
        TestGame.Do("click Services/Leaderboards", "wait 0.1", "click Services/Achievements", "wait 0.1");
        Assert.Contains("PlayGameServices: leaderboards screen", _log.ToString());
        Assert.Contains("PlayGameServices: achievements screen", _log.ToString());

        // The next start signs in to Facebook again by itself, without a second reward.
        Reboot();
        TestGame.Do("wait 1");
        Assert.True(GameObject.Find("/Social").GetComponent<scFacebook>().bFacebookSessionIsLoggedIn);
        // Signing in again by itself on the next start leaves the gold unchanged.
        Assert.Equal(scVars.iIncentiveFacebook + scVars.iIncentiveTwitter, Gold());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnalyticsNotificationAndMyBeanJar()
    {
        Settings.Set("GAME_ONLINE", "1");
        TestGame.Boot();
        // The pref is set between the two starts, so the notification only appears on the second.
        PlayerPrefs.SetString("ReminderAt0", "1");
        Reboot();
        string screen = TestGame.Do("wait 3", "press Return", "wait 1.5", "show");
        Assert.Contains("Message \"Your free spin is ready!\"", screen);
        TestGame.Do("click Notification/Yes", "click Social/Facebook", "click Login/Log In", "wait 0.2", "click Gen Popup(Clone)/Yes");
        Assert.Contains("GameAnalytics: design soc:fbook:on", _log.ToString());

        screen = TestGame.Do("click MyBeanJar/Open", "click Offer/Log In", "click MyBeanJar/Log In/Submit", "show");
        Assert.Contains("Message \"Both E-Mail and password must be filled in!\"", screen);
        // The sign-in form complains about its empty fields, and the earlier notification is not
        // shown again.
        Assert.DoesNotContain("Notification", screen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ArrowKeysMoveTheGamepadFocusAndEscapeGoesBack()
    {
        Settings.Set("GAME_ONLINE", "1");
        Settings.Set("GAME_JOYSTICK", "pad");
        TestGame.Boot();
        TestGame.Do("wait 3", "press Return", "wait 1.5", "click Social/Facebook", "wait 0.2");
        // With a gamepad set, the world container's highlight marks where focus starts.
        Assert.True(Engine.FindPath("UI Root (2D)/Panel/WorldSelect Screen(Clone)/Scroll View/Grid/World Container(Clone)/Hilite").activeSelf);
        GameObject login = Engine.FindPath("UI Root (2D)/Panel/WorldSelect Screen(Clone)/Bottom Bar/Social/Facebook Popup/Login");
        Assert.True(login.transform.Find("spExit/Hilite").gameObject.activeSelf);
        TestGame.Do("press Right", "wait 0.2");
        // Right moves the highlight from the exit button to Log In.
        Assert.False(login.transform.Find("spExit/Hilite").gameObject.activeSelf);
        Assert.True(login.transform.Find("Log In/Hilite").gameObject.activeSelf);
        TestGame.Do("press Escape");
        Assert.False(login.activeInHierarchy);
        // The first Escape closes the login popup, and the second goes back to the title.
        TestGame.Do("press Escape", "wait 1");
        Assert.Equal(UIController.State.InTitle, UIController.GetInstance().currentState);
        TestGame.Do("wait 1", "press Return", "wait 1.5");
        Assert.Equal(UIController.State.InWorldSelect, UIController.GetInstance().currentState);
        // Button 0 on the gamepad opens the focused world.
        TestGame.Do("press JoystickButton0", "wait 1.5");
        Assert.Equal(UIController.State.InLevelSelect, UIController.GetInstance().currentState);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ABGroupIsKeptAndPicksItsRows()
    {
        Settings.Set("GAME_ONLINE", "1");
        // The groups differ only in their starting gold, 40 against 50, which shows which rows
        // were used.
        Table("tune", Tune("A", 40) + "," + Tune("B", 50));
        TestGame.Boot();
        TestGame.Do("wait 0.2");
        string group = PlayerPrefs.GetString("PsAB");
        // The group drawn is saved as "PsAB", and the starting gold follows it.
        Assert.Equal(group == "A" ? 40 : 50, scVars.init_gold);
        Reboot();
        TestGame.Do("wait 0.2");
        Assert.Equal(group, scVars.sABTesting);
        // Forcing the saved group to "B" makes the next start use B's rows.
        PlayerPrefs.SetString("PsAB", "B");
        Reboot();
        TestGame.Do("wait 0.2");
        Assert.Equal("B", PlayerPrefs.GetString("PsAB"));
        Assert.Equal(50, scVars.init_gold);
    }

    [Fact]
    public void ScoresMergeTheHigherOfLocalAndCloudAndRankFriends()
    {
        Settings.Set("GAME_ONLINE", "1");
        Settings.Set("GAME_PLAYER", "me:Mia");
        Settings.Set("GAME_FRIENDS", Path.Combine(_parse, "friends.txt"));
        File.WriteAllText(Path.Combine(_parse, "friends.txt"), "[{\"id\":\"f1\",\"name\":\"Ann Lee\",\"score\":0},{\"id\":\"f2\",\"name\":\"Bob\",\"score\":0}]");
        // A cloud row holds a score for each level of levelprefs; the player's own row is from before an update added levels.
        string rest = string.Concat(Enumerable.Repeat(",0", 19));
        Table("score", "{'uid':'me','lvl':[50,400]},{'uid':'f1','lvl':[300,10" + rest + "]},{'uid':'f2','lvl':[100,0" + rest + "]},{'uid':'x9','lvl':[999,0" + rest + "]}");
        TestGame.Boot();
        TestGame.Do("wait 3", "press Return", "wait 1.5");
        PlayerPrefs.SetInt("JapaneseGarden.JG_01.Score", 200);
        PlayerPrefs.SetInt("JapaneseGarden.JG_02.Score", 100);
        TestGame.Do("click Social/Facebook", "click Login/Log In", "wait 0.5");
        scParse parse = Parse();
        // Each level keeps the higher score: local 200 beats cloud 50 on JG_01, and cloud 400
        // beats local 100 on JG_02.
        Assert.Equal(200, parse.ParseGetPlayerScore("me", "JapaneseGarden", "JG_01"));
        Assert.Equal(400, parse.ParseGetPlayerScore("me", "JapaneseGarden", "JG_02"));
        Assert.Equal(300, parse.ParseGetPlayerScore("f1", "JapaneseGarden", "JG_01"));
        Assert.Equal(100, parse.ParseGetPlayerScore("f2", "JapaneseGarden", "JG_01"));
        Assert.Equal(0, parse.ParseGetPlayerScore("f2", "JapaneseGarden", "JG_02"));
        // A row for someone outside the friends list gives -1.
        Assert.Equal(-1, parse.ParseGetPlayerScore("x9", "JapaneseGarden", "JG_01"));

        // Nine others fill the board (seven placeholders scoring a quarter to three quarters of the level's 400).
        scFacebook facebook = GameObject.Find("/Social").GetComponent<scFacebook>();
        facebook.FBGetLeaderboard("JapaneseGarden", "JG_01");
        stFacebookFriend[] board = facebook.aFacebookFriendList.Take(facebook.iFacebookFriendCount).ToArray();
        Assert.Equal(10, board.Length);
        Assert.Equal("Ann Lee", board[0].sName);
        Assert.Equal(Enumerable.Range(1, 10), board.Select(f => f.iRank));
        // Ranks run 1 to 10, and the scores must already be in falling order.
        Assert.Equal(board.Select(f => f.iScore).OrderByDescending(s => s), board.Select(f => f.iScore));
        Assert.All(board.Where(f => f.bIsAI), f => Assert.InRange(f.iScore, 100, 299));
        // The player's entry carries the merged 200.
        Assert.Equal(200, board.Single(f => f.bIsMe).iScore);

        // The merged scores go back to the cloud, and the last level played is tracked.
        Assert.True(parse.ParseSaveMyScores());
        Assert.True(parse.ParseTrackLastLevelPlayed("JapaneseGarden", 2));
        string track = Path.Combine(_parse, "track.json");
        // The tracking file is written off the test's thread, so it is polled every 20 ms for up
        // to about 2 s until it names the world in lower case.
        for (int i = 0; i < 100 && !(File.Exists(track) && File.ReadAllText(track).Contains("\"japanesegarden\"")); i++) System.Threading.Thread.Sleep(20);
        Assert.Contains("\"japanesegarden\"", File.ReadAllText(track));
        Assert.Matches("\"me\",\\s*\"lvl\"\\s*:\\s*\\[\\s*200,", File.ReadAllText(Path.Combine(_parse, "score.json")));
        // The level's intro shows the ranking of the player and friends.
        Assert.Matches("lbName \"Ann\"\\s+lbRank \"1\"", TestGame.Do("click Frame", "wait 2", "click Level Container(Clone)#1", "wait 3", "show"));
        Assert.Empty(Engine.Errors);

        // Friends without cloud scores, four of them scoring on Facebook: ten make a board of eleven however often it
        // is asked for, twenty a board of fifteen.
        foreach (int friends in new[] { 10, 20 })
        {
            File.WriteAllText(Settings.Get("GAME_FRIENDS"), "[" + string.Join(",", Enumerable.Range(0, friends)
                .Select(i => "{\"id\":\"g" + i + "\",\"name\":\"G" + i + "\",\"score\":" + (i < 4 ? 50 : 0) + "}")) + "]");
            Reboot();
            TestGame.Do("wait 2");
            facebook = GameObject.Find("/Social").GetComponent<scFacebook>();
            facebook.FBGetLeaderboard("JapaneseGarden", "JG_01");
            facebook.FBGetLeaderboard("JapaneseGarden", "JG_01");
            // Ten friends plus the player make 11; twenty make 21, capped at 15. The board is
            // asked for twice so that a repeat does not grow it.
            Assert.Equal(Math.Min(friends + 1, 15), facebook.iFacebookFriendCount);
        }
    }

    [Fact]
    public void RatePromptAsksAfterFirstWinsThenAfterTheDelayUntilAnswered()
    {
        TestGame.Boot();
        TestGame.Do("wait 0.1");
        scVars.iRateThisApp = 3;
        scVars.iRateThisAppDelay = 2;
        Func<bool, bool> ask = RateThisAppManager.ShouldShowPrompt;
        // Only calls with true count as wins: the prompt stays off through two wins and comes with
        // the third.
        Assert.Equal(new[] { false, false, false, false, true }, new[] { ask(false), ask(true), ask(false), ask(true), ask(true) });
        RateThisAppManager.RemindLater();
        // After "remind later" it waits two more wins, showing on the second.
        Assert.Equal(new[] { false, true }, new[] { ask(true), ask(true) });
        RateThisAppManager.DontAskAgain();
        Assert.False(ask(true));
        // After "don't ask again" even wins never bring it back.
        Assert.False(ask(true));
    }
}
