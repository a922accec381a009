/*
 * Drives the booted game with scripted input (waits, key presses and holds, clicks on named
 * objects) and checks UI and game state, the player's cell, the tiles in cells, inventory counts
 * and saved preferences. Play reboots and enters a level, Go moves the player by holding a key,
 * and On looks up a tile in a cell. The later tests call game methods directly to check the rules
 * behind play: combo scoring, the exit, falling boulders, the ghost's path, explosions and saved
 * bests. Controllers are reached through their GetInstance singletons, so each test starts from a
 * fresh TestGame.Boot. Most tests end by requiring Engine.Errors to be empty.
 */
using System.Globalization;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>Playing a level (jobs 6 to 16) from the start's scene and input, then the rules they rest on.</summary>
public class PlayTests
{
    /// <summary>
    /// Looked up on every read rather than stored, so a property never hands back an object held
    /// from before a reboot.
    /// </summary>
    static GameController Game { get { return GameController.GetInstance(); } }
    static UIController.State State { get { return UIController.GetInstance().currentState; } }
    static IntVector2 At { get { return Game.GetPlayer().tileGridPosition; } }
    /// <summary>
    /// Found by the absolute path "/Inventory", so it must be a root object of the scene.
    /// </summary>
    static Inventory Bag { get { return GameObject.Find("/Inventory").GetComponent<Inventory>(); } }

    /// <summary>Boots with the levels before this one won (and any other saved values), opens the level from level
    /// select and starts it from its intro.</summary>
    static void Play(int level, params string[] prefs)
    {
        // The preferences are written after booting but before level select is opened, which is
        // when the tests expect them to take effect.
        TestGame.Boot();
        // Gives every earlier level one star, which unlocks this one. For example, Play(4) writes
        // JG_01, JG_02 and JG_03 with the key pattern "JapaneseGarden.JG_0" + i + ".Stars".
        for (int i = 1; i < level; i++) PlayerPrefs.SetInt("JapaneseGarden.JG_0" + i + ".Stars", 1);
        // Each extra value is "key=value" and is saved as an int. For example, "Dynamite=1" stores
        // 1 under "Dynamite". A value that is not an integer makes int.Parse throw.
        foreach (string pref in prefs) PlayerPrefs.SetInt(pref.Split('=')[0], int.Parse(pref.Split('=')[1]));
        // The "#" suffix picks which level container to click. The final Tab is what the summary
        // calls starting from the intro.
        TestGame.Do("wait 3", "press Return", "wait 1.5", "click Frame", "wait 2", "click Level Container(Clone)#" + level, "wait 3", "press Tab", "wait 0.5");
    }

    /// <summary>Holds the key for n cells' worth of moves, then lets the player come to a stop.</summary>
    static void Go(string key, int n = 1)
    {
        // Holds the key for 0.2 s per extra cell plus 0.1 s: n=1 gives 0.1 s and n=4 gives 0.7 s.
        // The time is formatted with the invariant culture so the decimal point is '.' in any
        // locale, and the wait of 0.15 s lets the move finish.
        TestGame.Do("hold " + key + " " + (0.2f * (n - 1) + 0.1f).ToString(CultureInfo.InvariantCulture), "wait 0.15");
    }

    static bool Is(int x, int y, IntVector2 p) { return p.x == x && p.y == y; }

    static T On<T>(int x, int y) where T : TileBasic
    {
        TileSet cell = Game.GetTile(new IntVector2(x, y));
        // Checks the static tile first, then takes the first dynamic tile of type T, and returns
        // null if neither matches. Because `as` also accepts subclasses, On<TileBasic> returns any
        // static tile. The tests then use Assert.IsType, which needs the exact type, to show that
        // a cell has become plain ground.
        return cell.staticTile as T ?? cell.dynamicTiles.OfType<T>().FirstOrDefault();
    }

    // Job 6
    [Fact]
    public void LevelSelectOpensAnUnlockedLevelWhoseIntroStartsPlay()
    {
        // With no stars saved only level 1 is open, so clicking level 2 must leave the screen in
        // level select.
        TestGame.Boot();
        TestGame.Do("wait 3", "press Return", "wait 1.5", "click Frame", "wait 2", "click Level Container(Clone)#2");
        Assert.Equal(UIController.State.InLevelSelect, State);
        Assert.Equal(6, Object.FindObjectsOfType(typeof(LevelPanel)).Length);
        TestGame.Do("click Level Container(Clone)#1", "wait 3");
        string intro = TestGame.Do("show");
        Assert.Equal(UIController.State.InGame, State);
        Assert.Contains("Title \"Japanese Garden 1\"", intro);
        Assert.Contains("Time \"90\"", intro);
        // The game is frozen while the intro overlay shows.
        Assert.Equal(0f, Time.timeScale);
        TestGame.Do("press Tab", "wait 0.5", "press Return", "wait 0.2", "press Return", "wait 1.2");
        Assert.Null(GameObject.Find("LevelIntro Overlay(Clone)"));
        // After the overlay closes, about a second of play passes, taking the 90-second timer down
        // to 89.
        Assert.Equal(89, Game.GetTimeLeft());
        Assert.Empty(Engine.Errors);
    }

    // Job 7
    [Fact]
    public void ArrowsMoveAndDigWallsBlockSlantsDivertAndGrabActsWithoutMoving()
    {
        Play(2);
        // Space held with Right grabs: the player stays at (2,3) while the cell at (3,3) turns
        // into plain ground.
        TestGame.Do("hold Space+Right 0.1", "wait 0.2");
        Assert.True(Is(2, 3, At));
        Assert.IsType<TileBasic>(On<TileBasic>(3, 3));
        TestGame.Do("click DPad/Left 0.1", "wait 0.2");
        Assert.True(Is(1, 3, At));
        // A third move left is blocked, so the player stays at (1,3).
        Go("Left");
        Assert.True(Is(1, 3, At));
        Play(1);
        // Level 1 starts with two messages, and each is closed with Return before the player can
        // move.
        TestGame.Do("press Return", "wait 0.2", "press Return", "wait 0.2");
        Go("Down", 2);
        Go("Right", 4);
        Assert.True(Is(5, 3, At));
        // Moving right from (5,3) ends at (6,4), not (6,3), which is the slant's diversion.
        Go("Right");
        Assert.True(Is(6, 4, At));
        Assert.Empty(Engine.Errors);
    }

    // Job 8
    [Fact]
    public void DiamondsScoreWithCombosTokensCountAndPickupsRunTheirPowerUp()
    {
        Play(2);
        Go("Down", 2);
        Go("Left");
        Go("Right", 8);
        // The score is read from the HUD label text, while the counters are read from the
        // controller.
        Assert.Contains("lbScore \"600\"", TestGame.Do("show"));
        Assert.Equal(3, Game.GetDiamonds());
        Assert.Equal(1, Game.GetTokens());
        // A multiplier of 2 after the route shows that the picked-up item ran its score power-up.
        Assert.Equal(2f, Game.ScoreMultiplier);
        Assert.Empty(Engine.Errors);
    }

    // Job 9
    [Fact]
    public void AFallingBoulderAndTheGhostKillThePlayer()
    {
        Play(2);
        Go("Right");
        Go("Down");
        TestGame.Do("wait 1");
        // One second after moving under the boulder the level has failed, and the boulder has come
        // down to (3,2).
        Assert.Equal(GameController.State.Failed, Game.currentState);
        Assert.IsType<TileFalling>(On<TileFalling>(3, 2));
        TestGame.Do("wait 0.5", "click Main/Restart", "wait 0.5", "press Tab", "wait 0.5");
        Go("Right", 5);
        TestGame.Do("wait 4");
        // After the restart, walking five cells right into the ghost's way ends on the continue
        // screen with the player killed.
        Assert.Equal(UIController.State.InContinue, State);
        Assert.True(Game.GetPlayer().isKilled);
        Assert.Empty(Engine.Errors);
    }

    // Job 10
    [Fact]
    public void PowerUpKeysSpendFromTheInventoryAndNoneLeftOffersToBuy()
    {
        // Makes all four power-ups available but saves only one dynamite.
        Play(2, "Dynamite.available=1", "StopTime.available=1", "Score2x.available=1", "FreeFloat.available=1", "Dynamite=1");
        TestGame.Do("press 3", "wait 1");
        Assert.True(Game.StopTime);
        // With time stopped, a full second passes and the timer stays at 90.
        Assert.Equal(90, Game.GetTimeLeft());
        TestGame.Do("press 2", "wait 0.1");
        Assert.Equal(2f, Game.ScoreMultiplier);
        TestGame.Do("press 4", "wait 0.3");
        Assert.Equal(UIController.State.InFreefloat, State);
        TestGame.Do("press Return", "wait 0.3");
        Assert.Equal(UIController.State.InGame, State);
        // The spyglass view is left with Return, and the timer then reads 100.
        Assert.Equal(100, Game.GetTimeLeft());
        TestGame.Do("press 1", "wait 0.1");
        Assert.IsType<TileDynamiteStick>(On<TileDynamiteStick>(2, 3));
        Go("Right", 3);
        TestGame.Do("wait 3.5");
        // Counts are listed as dynamite, stop time, score x2 and free float. The one dynamite has
        // been spent, and the inventory agrees with the saved preferences in the next check.
        Assert.Equal(new[] { 0, 7, 7, 7 }, new[] { TileId.Dynamite, TileId.StopTime, TileId.Score2x, TileId.FreeFloat }.Select(Bag.GetItemCount));
        Assert.Equal(new[] { 0, 7, 7, 7 }, new[] { "Dynamite", "StopTime", "Score2x", "FreeFloat" }.Select(k => PlayerPrefs.GetInt(k)));
        TestGame.Do("press 1", "wait 0.1");
        // Pressing the dynamite key again with none left offers to buy more instead of placing a
        // stick.
        Assert.Contains("Message \"No dynamite left. Buy more?\"", TestGame.Do("show"));
        Assert.Empty(Engine.Errors);
    }

    // Job 11
    [Fact]
    public void ShutInByABoulderThePlayerGetsTheHint()
    {
        Play(5);
        Go("Down", 2);
        Go("Right", 2);
        Assert.True(Is(3, 1, At));
        Assert.Null(GameObject.Find("HintPopup(Clone)"));
        // The hint appears only after several seconds with the player shut in, and it pauses the
        // game.
        TestGame.Do("wait 4");
        Assert.NotNull(GameObject.Find("HintPopup(Clone)"));
        Assert.Equal(0f, Time.timeScale);
        TestGame.Do("click HintPopup(Clone)/Restart", "wait 0.5");
        // Restarting from the hint puts the player back at the start cell (1,3).
        Assert.True(Is(1, 3, At));
        Assert.Empty(Engine.Errors);
    }

    // Job 12
    [Fact]
    public void TheOpenExitWinsAndWithATokenTheGachaComesBeforeTheResults()
    {
        Play(2);
        Go("Down", 2);
        Go("Left");
        // The same route as the diamond test, one cell longer, ends on the open exit.
        Go("Right", 9);
        TestGame.Do("wait 2");
        Assert.Equal(UIController.State.InGachaEndLevel, State);
        // Each gacha step is a click followed by a wait, and the results come only after both.
        TestGame.Do("click Gacha Screen(Clone)", "wait 2", "click Gacha Screen(Clone)", "wait 2");
        Assert.Equal(UIController.State.InCompletion, State);
        // Three stars are saved under the same key pattern Play uses.
        Assert.Equal(3, PlayerPrefs.GetInt("JapaneseGarden.JG_02.Stars"));
        Assert.Empty(Engine.Errors);
    }

    // Job 13
    [Fact]
    public void OutOfTimeTheContinueScreenSellsMoreTimeForGoldRestartsOrQuits()
    {
        Play(4, "Premium=30");
        scVars.continue_tutor = "2|2|"; // a tuning row may hold fewer than 20 tutorial costs
        // Waits past the end of level 4's timer.
        TestGame.Do("wait 21.5");
        Assert.Equal(UIController.State.InContinue, State);
        Assert.Contains("Cost \"25\"", TestGame.Do("show"));
        // Continuing costs 25 of the 30 gold, leaving 5, and gives 20 more seconds.
        TestGame.Do("click Main/Continue", "wait 0.5");
        Assert.Equal(UIController.State.InGame, State);
        Assert.Equal(5, Bag.GetItemCount(TileId.Premium));
        Assert.Equal(20, Game.GetTimeLeft());
        TestGame.Do("wait 24.5", "click Main/Continue", "wait 0.2");
        // With 5 gold the second continue fails. The game offers gold instead, and nothing is
        // spent.
        Assert.Contains("Message \"You need more gold. Buy some now?\"", TestGame.Do("show"));
        Assert.Equal(5, Bag.GetItemCount(TileId.Premium));
        TestGame.Do("click No", "click Main/Restart", "wait 0.3");
        // Restart reopens the intro overlay rather than resuming play at once.
        Assert.NotNull(GameObject.Find("LevelIntro Overlay(Clone)"));
        TestGame.Do("press Tab", "wait 21.5", "click Main/Quit", "wait 1");
        Assert.Equal(UIController.State.InLevelSelect, State);
        Assert.Empty(Engine.Errors);
    }

    // Job 14
    [Fact]
    public void PauseResumesRestartsAndQuitsToLevelSelect()
    {
        Play(2);
        Go("Left");
        TestGame.Do("press Tab", "wait 0.2");
        Assert.Equal(UIController.State.InPause, State);
        // Tab pauses by setting the time scale to 0, and a second Tab restores it to 1.
        Assert.Equal(0f, Time.timeScale);
        TestGame.Do("press Tab", "wait 0.2");
        Assert.Equal(UIController.State.InGame, State);
        Assert.Equal(1f, Time.timeScale);
        TestGame.Do("click HUD Screen(Clone)/Pause", "click Main/Restart", "wait 0.2");
        // Restart puts the player back at (2,3), undoing the earlier move left.
        Assert.True(Is(2, 3, At));
        TestGame.Do("press Tab", "wait 0.5", "press Tab", "wait 0.2", "click Main/LevelSelect", "wait 1.5");
        Assert.Equal(UIController.State.InLevelSelect, State);
        Assert.Empty(Engine.Errors);
    }

    // Job 15
    [Fact]
    public void ResultsCountTheScoreKeepTheBestReplayAndTheLastLevelCompletesTheWorld()
    {
        // Level 6 starts with the saved flag "lcJG_JapaneseGarden0" set to 1.
        Play(6, "lcJG_JapaneseGarden0=1");
        for (int run = 0; run < 2; run++)
        {
            Go("Right");
            // Key 2 turns on the score power-up during each run, before the route to the exit.
            TestGame.Do("press Return", "wait 0.2", "press Return", "wait 0.2", "press 2", "wait 0.1");
            Go("Right", 4);
            TestGame.Do("wait 4");
            // The first win brings the stars to open the next world, which the results show first.
            if (run == 0) Assert.Contains("Name \"Boulder Mountain", TestGame.Do("show", "click WorldUnlock", "wait 3"));
            string results = TestGame.Do("show");
            Assert.Contains("Title \"Perfect!\"", results);
            Assert.Contains("Score \"600\"", results);
            // Only the first run is replayed, so the loop plays the level exactly twice.
            if (run == 0) TestGame.Do("click Replay", "wait 1.5", "press Tab", "wait 0.5");
        }
        // Both runs score 600, and the saved best stays 600.
        Assert.Equal(600, PlayerPrefs.GetInt("JapaneseGarden.JG_06.Score"));
        // Winning the world's last level sets the flag "lcJG_JapaneseGarden5".
        Assert.Equal(1, PlayerPrefs.GetInt("lcJG_JapaneseGarden5"));
        TestGame.Do("click Next", "wait 2");
        Assert.Equal(UIController.State.InWorldComplete, State);
        TestGame.Do("click Exit", "wait 2");
        Assert.Equal(UIController.State.InWorldSelect, State);
        // Japanese Garden 1 paid its three-star gold; Boulder Mountain 1 pays its own.
        TestGame.Do("click Frame#2", "wait 2", "click Level Container(Clone)#1", "wait 3", "press Tab", "wait 0.5", "press 2", "wait 0.1");
        Go("Right", 3);
        // The results of the new world's first level include its own star gold reward.
        Assert.Contains("StarGoldReward", TestGame.Do("wait 4", "show"));
        Assert.Empty(Engine.Errors);
    }

    // Job 16
    [Fact]
    public void TutorialsSpeakThenWaitForTheLessonAndDynamiteOpensTheWall()
    {
        Play(3);
        Go("Right", 3);
        Go("Down", 2);
        Go("Right");
        string intro = TestGame.Do("show");
        Assert.Contains("Message \"This is dynamite.\"", intro);
        // After the tutorial's three messages the game stays frozen, and moving left does not
        // unfreeze it. Only pressing the dynamite key, the lesson being taught, sets the time
        // scale back to 1.
        TestGame.Do("press Return", "wait 0.1", "press Return", "wait 0.1", "press Return", "wait 0.1");
        Assert.Equal(0f, Time.timeScale);
        Go("Left");
        Assert.Equal(0f, Time.timeScale);
        TestGame.Do("press 1", "wait 0.1");
        Assert.Equal(1f, Time.timeScale);
        Go("Left");
        Go("Up", 2);
        TestGame.Do("wait 3.2");
        // After the fuse, both cells of the wall, (6,2) and (6,1), are plain ground, and the
        // player has survived the blast.
        Assert.IsType<TileBasic>(On<TileBasic>(6, 2));
        Assert.IsType<TileBasic>(On<TileBasic>(6, 1));
        Assert.Equal(GameController.State.Playing, Game.currentState);
        // Oni Demons 1 teaches the slide: its overlay starts on the first arrow, right (the d-pad's by default).
        TestGame.Do("press Tab", "wait 0.2", "click Main/LevelSelect", "wait 1.5", "press Escape", "wait 0.5",
            "click World Container(Clone)/Frame#4", "wait 0.5", "click Level Container(Clone)#1", "wait 3", "press Tab", "wait 0.5");
        // Exactly one sprite under the overlay's Dpad is enabled, and it is the one named "Right".
        Assert.Equal("Right", GameObject.Find("Tutorial Slide(Clone)/Dpad").GetComponentsInChildren<UISprite>().Single(s => s.enabled).name);
        Assert.Empty(Engine.Errors);
        // The spyglass lesson with none in stock gives one to use.
        Play(5, "FreeFloat=0");
        Go("Right");
        // The fourth key enters the spyglass view even though the saved count was 0.
        TestGame.Do("press Return", "wait 0.1", "press Return", "wait 0.1", "press Return", "wait 0.1", "press 4", "wait 0.5");
        Assert.Equal(UIController.State.InFreefloat, State);
    }

    [Fact]
    public void ComboGrowsWithinASecondUpToTheWorldsCapTimesTheMultiplier()
    {
        Play(2);
        // The same diamond is collected again and again by calling OnCollectDiamond directly,
        // without moving the player.
        TileDiamond diamond = On<TileDiamond>(1, 1);
        int[] gains = new int[8];
        for (int i = 0; i < gains.Length; i++)
        {
            // The eighth collect comes more than a second after the seventh, so the combo starts
            // over. The multiplier is raised only after that wait.
            if (i == 7) { TestGame.Do("wait 1.1"); Game.ScoreMultiplier = 2f; }
            int before = Game.GetScore();
            Game.GetPlayer().OnCollectDiamond(diamond);
            gains[i] = Game.GetScore() - before;
        }
        // Gains rise by 100 per collect to 600, stay at 600 on the seventh, and restart at 100 × 2
        // = 200 on the eighth.
        Assert.Equal(new[] { 100, 200, 300, 400, 500, 600, 600, 200 }, gains);
    }

    [Fact]
    public void TheExitLetsOnlyThePlayerInAndOnlyWithTheDiamondsNeeded()
    {
        Play(4);
        TileEnd exit = On<TileEnd>(5, 1);
        // The exit refuses the player until one diamond has been counted for this level.
        Assert.False(exit.CanOtherMoveIntoSelf(Game.GetPlayer()));
        Game.IncrementDiamonds(1);
        Assert.True(exit.CanOtherMoveIntoSelf(Game.GetPlayer()));
        // Even with the diamonds in, another kind of tile may not enter the exit.
        Assert.False(exit.CanOtherMoveIntoSelf(On<TileTutorialTrigger>(2, 1)));
    }

    [Fact]
    public void OnlyABoulderFallingFromDirectlyAboveEntersThePlayer()
    {
        Play(2);
        Go("Right");
        TileFalling above = On<TileFalling>(3, 4), aside = On<TileFalling>(6, 4);
        Assert.False(above.isFalling);
        // A boulder at rest directly above the player cannot move into the player's cell.
        Assert.False(Game.GetPlayer().CanOtherMoveIntoSelf(above));
        above.isFalling = aside.isFalling = true;
        Assert.True(Game.GetPlayer().CanOtherMoveIntoSelf(above));
        // Once both are marked as falling, only the boulder directly above the player may enter;
        // the one three columns over may not.
        Assert.False(Game.GetPlayer().CanOtherMoveIntoSelf(aside));
        // Only the rule was queried, so the level is still playing.
        Assert.Equal(GameController.State.Playing, Game.currentState);
    }

    [Fact]
    public void TheGhostGoesStraightUntilBlockedThenHugsTheWall()
    {
        Play(2);
        TileGhost ghost = (TileGhost)Object.FindObjectOfType(typeof(TileGhost));
        var path = new System.Collections.Generic.List<string>();
        // Samples the ghost's next cell every 0.05 s, for at most 120 samples, until eight cells
        // are recorded. Repeated samples of the same cell are dropped, so each entry is one step.
        for (int i = 0; i < 120 && path.Count < 8; i++)
        {
            string cell = ghost.tileGridPositionNext.x + "," + ghost.tileGridPositionNext.y;
            if (path.Count == 0 || path[path.Count - 1] != cell) path.Add(cell);
            TestGame.Do("wait 0.05");
        }
        // The ghost goes up and right until it is blocked, then turns back along the wall and runs
        // left to (7,3) before turning up.
        Assert.Equal(new[] { "9,3", "9,4", "10,4", "10,3", "9,3", "8,3", "7,3", "7,4" }, path);
    }

    [Fact]
    public void AnExplosionClearsTheThreeByThreeSquareButNotRock()
    {
        Play(3);
        // A size of 3 centred on (5,2) covers x from 4 to 6 and y from 1 to 3.
        Game.ExplodeTiles(new IntVector2(5, 2), 3);
        TestGame.Do("wait 0.1");
        Assert.IsType<TileBasic>(On<TileBasic>(6, 1));
        Assert.IsType<TileBasic>(On<TileBasic>(6, 3));
        Assert.IsType<TileBasic>(On<TileBasic>(4, 2));
        // The wall at (7,1), the dirt at (3,3) and the diamond at (3,2) lie outside that square
        // and stay. The trigger at the centre is removed.
        Assert.IsType<TileWall>(On<TileWall>(7, 1));
        Assert.IsType<TileDirt>(On<TileDirt>(3, 3));
        Assert.NotNull(On<TileDiamond>(3, 2));
        Assert.Null(On<TileTutorialTrigger>(5, 2));
    }

    [Fact]
    public void TheBestStarsAndHighScoreAreKeptUnderTheKeyTheBackendReads()
    {
        Play(2);
        // The first win, scored 350, counts as a first win.
        Game.IncrementScore(350);
        Game.EndLevel();
        Assert.True(Game.IsFirstWin());
        Game.ResetLevel(Game.GetLevel(), 0);
        // The level is reset and started again, and the wait lets it run before the second score
        // is added.
        Game.ReadyToStart();
        TestGame.Do("wait 0.1");
        Game.IncrementScore(100);
        Game.EndLevel();
        Assert.False(Game.IsFirstWin());
        // The second win of 100 earns 1 star, but the saved stars (2) and the high score (350)
        // keep the better first run.
        Assert.Equal(1, Game.GetStars());
        Assert.Equal(350, Game.GetHighScore());
        Assert.Equal(2, PlayerPrefs.GetInt("JapaneseGarden.JG_02.Stars"));
        Assert.Equal(350, PlayerPrefs.GetInt("JapaneseGarden.JG_02.Score"));
    }
}
