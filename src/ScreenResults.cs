/*
 * Runs the end-of-level results screen. Other code calls SetStats with the level outcome, which
 * hides every panel, then rebuilds the screen: win or loss title, star and score setup, a one-time
 * three-star gold bonus, an optional new-world unlock panel, event prompts, and leaderboard and
 * achievement updates. Update then drives the per-frame effects: the delayed reward sound, the
 * rate-app check, the score count-up, the star reveal and the interstitial timeout. While the
 * world-unlock panel waits, Update only plays a delayed sound. Leaving goes through ExitScreen,
 * which disables inputs and fades to black. StartLoading either flags an interstitial request or
 * moves on at once; the ad callbacks and the timeout end by re-enabling inputs and calling
 * MoveForward with the stored destination.
 */
using UnityEngine;
using System;
using static MysteryBox;

public sealed class ScreenResults : ScreenBase
{
    public GameObject pnlResults;
    public GameObject pnlWorldUnlock;

    public UILabel Title;
    public UILabel Level;
    public UILabel Score;
    public UILabel HighScore;
    public UILabel HighScoreLabel;
    public UILabel NewHighScore;
    public UIWidget Stats;

    public UISprite Star1;
    public UISprite Star2;
    public UISprite Star3;
    public UISprite Next;

    public UILabel StarCount;

    public GameObject goStarGoldReward;

    public GameObject goButtonRestart;
    public GameObject goEventPrompt;
    public UILabel lbEventTitle;
    public UILabel lbEventTime;
    public GameObject goButtonGrid;

    public UILabel lbNewWorldName;
    public Transform trNewWorldFx;
    public UITexture txNewWorldImage;


    /// <summary>
    /// Countdown in seconds for the gold-reward sound and haptic cue. It is set to 3.25 only when
    /// the three-star gold is granted, and Update fires the cue on the frame it reaches zero.
    /// </summary>
    float fAudioDelay = 0.0f;
    /// <summary>
    /// Countdown used only while the world-unlock panel is waiting. SetStats sets it to 0.5 seconds
    /// before the explosion sound.
    /// </summary>
    float fAudioTitleDelay = 0.0f;
    bool _lastAvailableLevel = false;
    bool _lastLevelInWorld = false;
    bool _firstWin = false;
    /// <summary>
    /// Base count-up rate in points per second. SetStats multiplies the current value by score/20
    /// (truncated), so a score of 1000 gives 10*50 = 500 points per second, about two seconds of
    /// counting.
    /// </summary>
    int scoreIncrement = 10;

    public scFriendPanel scFriendPanelConnect;
    /// <summary>
    /// The rate-app check runs once, on the frame this one-second countdown crosses zero.
    /// </summary>
    float fRateThisAppTimer = 1.0f;
    int scoreTarget = 0;
    int scoreCurrent = 0;
    bool _showInterstitial = false;
    /// <summary>
    /// While true, Update skips every result effect and SetStats leaves the results panel hidden.
    /// It is cleared by ActionHideNewWorld, or in the catch block when the unlock setup throws.
    /// </summary>
    bool _waitForWorldUnlockToEnd = false;
    /// <summary>
    /// Destination stored by ExitScreen, so MoveForward can use it after the fade and any ad.
    /// </summary>
    string _whereTo;
    /// <summary>
    /// Assigned only in StartLoading when an ad is due. The ad branches in Update rely on that
    /// assignment having happened.
    /// </summary>
    scFyber scFyberConnect;
    /// <summary>
    /// Star count copied from SetStats. Update reveals the stars once after _fStarStartTimer drops
    /// below zero, then zeroes this count so the reveal does not repeat.
    /// </summary>
    int _iTotalStars = 0;
    float _fStarStartTimer = 0.0f;
    /// <summary>
    /// Set by the first ActionNextLevel so repeated taps don't start a second exit. Nothing here
    /// clears it.
    /// </summary>
    bool bLockInput = false;
    /// <summary>
    /// Gives the ad request three seconds of unscaled time to answer. The request callbacks set it
    /// to 0 to stop the countdown.
    /// </summary>
    float fInterstitialTimeout = 0;

    public GameObject goPanelEvent;
    public UILabel lbPanelEventTitle;
    public UILabel lbPanelEventMessage;

    void Start()
    {
        _showInterstitial = false;

        // The matching removal is in OnDestroy. Both build a delegate over the same method, so the
        // removal matches this subscription.
        InputCtrl.backPressedEvent += new InputCtrl.BackPressedDelegate(ActionLevelSelect);

        StarCount.text = GetController().StarsCollected.ToString() + "/" + GetController().StarsAvailable.ToString();
        // Delay before Update reveals the earned stars.
        this._fStarStartTimer = 0.5f;

        if ((null != EventManager.GetInstance())
          && (EventManager.GetInstance().Event != null))
        {
            lbPanelEventTitle.text = Localization.Get(EventManager.GetInstance().Event.name);
            lbPanelEventMessage.text = string.Format(Localization.Get("STR_EVENT_WORLD_INFO"), Localization.Get(EventManager.GetInstance().Event.name));
        }

        scGameAnalytics.GAnaEventWithTimeElapsed("screen:results");
    }

    public override void OnNetworkError(string reason, Action callback) { }

    // Update is called once per frame
    void Update()
    {
        // Timers don't tick in this branch, so the score count-up, star reveal and rate-app timer
        // all start only after the unlock panel is dismissed.
        if (false == this._waitForWorldUnlockToEnd)
        {
            if (0.0f < fAudioDelay)
            {
                fAudioDelay -= Time.deltaTime;

                if (0.0f >= fAudioDelay)
                {
                    goStarGoldReward.GetComponent<AudioSource>().volume = SoundManager.GetSfxVolume();
                    goStarGoldReward.GetComponent<AudioSource>().Play();
                    sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.Bounce_HighPower, 1, 0.1f, true, 0.0f);
                }
            }

            // RateThisApp
            //
            if (0.0f < fRateThisAppTimer)
                {
                fRateThisAppTimer -= Time.deltaTime;

                // If ShouldShowPrompt returns false on this one frame, the prompt is not retried
                // on this screen.
                if ((0.0f >= fRateThisAppTimer) && RateThisAppManager.ShouldShowPrompt(_firstWin))
                {
                    RateThisAppManager.ShowPrompt();
                }
            }

            if (scoreCurrent < scoreTarget)
            {
                // The cast truncates, so a slow rate yields 0. For example, 10 * 0.016 = 0.16
                // becomes 0, and the clamp below raises it to one point per frame.
                int increase = (int)(scoreIncrement * Time.deltaTime);

                if (increase < 1)
                {
                    increase = 1;
                }

                scoreCurrent += increase;

                // Clamps the overshoot so the display ends exactly on the target.
                if (scoreCurrent > scoreTarget)
                {
                    scoreCurrent = scoreTarget;
                }

                // The "0,0" format adds group separators and always shows at least two digits, so
                // 1234 becomes "1,234" and 5 becomes "05".
                Score.text = scoreCurrent.ToString("0,0");
            }

            // One-shot flag raised by StartLoading. The timeout starts before the request so a
            // silent ad network can't stall the exit.
            if (_showInterstitial)
            {
                _showInterstitial = false;
                fInterstitialTimeout = 3.0f;

                // With Tapjoy enabled, roughly half the time Tapjoy is tried first, falling back
                // to Fyber when it returns false. If Tapjoy reports success, nothing here resets
                // the timeout, so the branch below moves on after three seconds.
                if ((0.5f < UnityEngine.Random.value) && scVars.bUseTapjoy)
                {
                    if (false == GameObject.Find("/Social").GetComponent<scTapjoy>().ShowInterstitial())
                    {
                        scFyberConnect.FyberRequestInterstitial(ShowFyberAdNow, ShowFyberAdError);
                    }
                }
                else
                {
                    scFyberConnect.FyberRequestInterstitial(ShowFyberAdNow, ShowFyberAdError);
                }
            }

            if (0 < fInterstitialTimeout)
            {
                // Uses unscaled time so a changed Time.timeScale does not slow or stop the
                // countdown.
                fInterstitialTimeout -= Time.unscaledDeltaTime;

                // No callback answered in time: the pending Fyber interstitial is cancelled and
                // the screen moves on.
                if (0 >= fInterstitialTimeout)
                {
                    scFyberConnect.FyberCancelNextInterstitial();

                    InputCtrl.EnableInputs();
                    MoveForward(_whereTo);
                }
            }

            // Star Counter
            //
            if (0 < _iTotalStars)
            {
                _fStarStartTimer -= Time.deltaTime;

                // The stars are activated together, but their sounds are staggered by PlayDelayed:
                // Star1 at 0.9 s, Star2 at 1.4 s and Star3 at 1.9 s. The splash plays only on the
                // highest earned star; with 2 stars, Star1 and Star2 show and Star2 splashes.
                if (0.0f > _fStarStartTimer)
                {
                    if (2 < _iTotalStars)
                    {
                        Star3.gameObject.SetActive(true);
                        Star3.GetComponent<AudioSource>().volume = SoundManager.GetSfxVolume();
                        Star3.GetComponent<AudioSource>().PlayDelayed(1.9f);

                        if (3 == _iTotalStars)
                        {
                            (Star3.transform.FindChild("ptStarSplash").GetComponent<ParticleSystem>()).Play();
                        }
                    }

                    if (1 < _iTotalStars)
                    {
                        Star2.gameObject.SetActive(true);
                        Star2.GetComponent<AudioSource>().volume = SoundManager.GetSfxVolume();
                        Star2.GetComponent<AudioSource>().PlayDelayed(1.4f);

                        if (2 == _iTotalStars)
                        {
                            (Star2.transform.FindChild("ptStarSplash").GetComponent<ParticleSystem>()).Play();
                        }
                    }

                    if (0 < _iTotalStars)
                    {
                        Star1.gameObject.SetActive(true);
                        Star1.GetComponent<AudioSource>().volume = SoundManager.GetSfxVolume();
                        Star1.GetComponent<AudioSource>().PlayDelayed(0.9f);

                        if (1 == _iTotalStars)
                        {
                            (Star1.transform.FindChild("ptStarSplash").GetComponent<ParticleSystem>()).Play();
                        }
                    }

                    // Zeroing the count stops this block from running again.
                    _iTotalStars = 0;
                }
            }
        }
        else
        {
            // End FX for world unlock
            //
            if (0.0f < fAudioTitleDelay)
            {
                fAudioTitleDelay -= Time.deltaTime;

                if (0.0f >= fAudioTitleDelay)
                {
                    // Plays half a second after the unlock panel opens, once, because the delay is
                    // not reset.
                    SoundManager.PlaySfx("DE_Default/SFX/DY_Explode");
                }
            }
        }
    }

    /// <summary>
    /// Entry point that fills the screen. It hides all three panels first, then decides which to
    /// show again. The win branch runs before the event checks, and the closing checks override the
    /// event prompt.
    /// </summary>
    public void SetStats(CaveInfo cavedata, bool win, int level, int stars, int score, int highscore, int tokens, string newUnlock, bool lastAvailableLevel, bool lastLevelInWorld, bool firstWin)
    {
        pnlResults.SetActive(false);
        pnlWorldUnlock.SetActive(false);
        goEventPrompt.SetActive(false);

        Inventory _inventoryScript = GameObject.Find("/Inventory").GetComponent<Inventory>();

        int tokensTotal = _inventoryScript.GetItemCount(TileId.Token);
        tokensTotal += _inventoryScript.GetItemCount(TileId.Token_Reward);
        tokensTotal += _inventoryScript.GetItemCount(TileId.Token_Purchase);

        if (scNetConnetced.GetState())
        {
            tokensTotal += _inventoryScript.GetItemCount(TileId.Token_Event);
        }     
        // Stored for Update's star reveal and for ActionNextLevel's choice of destination.
        this._iTotalStars = stars;
        this._lastAvailableLevel = lastAvailableLevel;
        this._lastLevelInWorld = lastLevelInWorld;
        this._firstWin = firstWin;

        if (win)
        {
            // Star Awards
            //
            (this.Star1).transform.localScale = Vector3.zero;
            (this.Star2).transform.localScale = Vector3.zero;
            (this.Star3).transform.localScale = Vector3.zero;
            (this.Star1).gameObject.SetActive(false);
            (this.Star2).gameObject.SetActive(false);
            (this.Star3).gameObject.SetActive(false);

            // The title is picked by star count: 3 gives PERFECT, 2 GREAT, 1 AWESOME, and any
            // other count keeps GOOD.
            string title = "STR_GOOD";

            if (3 == this._iTotalStars)
            {
                title = "STR_PERFECT";

                // 3 Star Gold Award
                //
                if (false == PlayerPrefs.HasKey("lc" + cavedata.world + level.ToString()))
                {
                    int iGold = scVars.iThreeStarReward;

                    goStarGoldReward.SetActive(true);
                    goStarGoldReward.transform.FindChild("lbBonus").GetComponent<UILabel>().text = Localization.Get("STR_MISC_BONUS");
                    goStarGoldReward.transform.FindChild("lbCount").GetComponent<UILabel>().text = Localization.Get("STR_MISC_PLUS") + " " + iGold.ToString();

                    _inventoryScript.AddItem(TileId.Premium, iGold);
                    scGameAnalytics.GAnaResourceAdd("Gold", iGold, "3Star");

                    PlayerPrefs.SetInt("lc" + cavedata.world + level.ToString(), 1);
                    PlayerPrefs.Save();

                    // The bonus sound waits 3.25 s so it follows the star reveal. Update plays it.
                    this.fAudioDelay = 3.25f;
                }
            }
            else if (2 == this._iTotalStars)
            {
                title = "STR_GREAT";
            }
            else if (1 == this._iTotalStars)
            {
                title = "STR_AWESOME";
            }
                        
            goStarGoldReward.GetComponent<AudioSource>().volume = SoundManager.GetSfxVolume();
            (this.Star1).GetComponent<AudioSource>().volume = SoundManager.GetSfxVolume();
            (this.Star2).GetComponent<AudioSource>().volume = SoundManager.GetSfxVolume();
            (this.Star3).GetComponent<AudioSource>().volume = SoundManager.GetSfxVolume();

            // highscore
            //
            this.Title.text = Localization.Get(title);
            this.Level.text = scVars.sCurrentLevelName;
            this.Score.text = "0";
            this.scoreCurrent = 0;
            this.scoreTarget = score;

            // A score below 20 gives a factor of 0, which the clamp below turns into a rate of 1.
            float fPercent = (scoreTarget / 20.0f);
            this.scoreIncrement = scoreIncrement * (int)fPercent;

            if (this.scoreIncrement < 1)
            {
                this.scoreIncrement = 1;
            }

            // A score equal to the high score takes the else branch and shows the new-high-score
            // marker.
            if (score < highscore)
            {
                this.NewHighScore.gameObject.SetActive(false);

                this.HighScore.gameObject.SetActive(true);
                this.HighScoreLabel.gameObject.SetActive(true);
                this.HighScore.text = highscore.ToString("0,0");
            }
            else
            {
                this.NewHighScore.gameObject.SetActive(true);

                this.HighScore.gameObject.SetActive(false);
                this.HighScoreLabel.gameObject.SetActive(false);
            }
           
            // New world stuff
            if ((null != newUnlock) && ("EventDungeon" != Controller.GetInstance().GetLevelFlow().name))
            {
                try
                {
                    lbNewWorldName.text = Localization.Get(newUnlock) + "\n" + Localization.Get("STR_RESULTS_WORLDAVAIL");
                    // Moves the whole effect hierarchy onto the "3D UI" layer, recursively through
                    // MoveToLayer.
                    MoveToLayer(trNewWorldFx, LayerMask.NameToLayer("3D UI"));
  
                    WorldsInfo theWorldsInfo = WorldsInfo.Load();
                    CaveInfo theCaveInfo = theWorldsInfo.GetCaveInfo(newUnlock);
                    txNewWorldImage.mainTexture = (Texture2D)Resources.Load("Caves/UD/" + theCaveInfo.preview, typeof(Texture2D));

                    pnlWorldUnlock.SetActive(true);
                    SoundManager.PlaySfx("DE_Default/SFX/BDAud_Thaw");

                    fAudioTitleDelay = 0.5f;

                    // Pauses Update's result effects and keeps pnlResults hidden below until
                    // ActionHideNewWorld runs.
                    this._waitForWorldUnlockToEnd = true;
                }
                catch (Exception e)
                {
                    Debug.Log("Exception Thrown On Unlock " + e.ToString());
                    this._waitForWorldUnlockToEnd = false;
                }
            }

            // Lets try to hit this for every one
            UpdateAchievementsAndLeaderboards(level, stars, score, highscore, tokens, newUnlock, lastAvailableLevel, lastLevelInWorld, firstWin);
        }
        else
        {
            // disable all results, we didn't win...

            Title.text = Localization.Get("STR_CONTINUE_OUT_OF_TIME");

            // On a loss, the stats widget, Next button and star sprites are disabled rather than
            // animated.
            Stats.enabled = false;
            Next.gameObject.SetActive(false);

            Star1.enabled = false;
            Star2.enabled = false;
            Star3.enabled = false;
        }

        Controller gameController = GetController();
        // Refreshes the star totals before StarsCollected is compared with the event threshold.
        gameController.RefreshTotalStars();

        if (null != EventManager.GetInstance()
          && scNetConnetced.GetState()
          && (EventManager.GetInstance().Event != null)
          && (gameController.StarsCollected >= EventManager.GetInstance().Event.starsRequired)
          && (EventManager.GetInstance().Event.enabled))
        {
            // After the one-time popup has been shown, later screens show the compact prompt
            // instead. They subscribe to state and timer updates and call OnEventStateChanged
            // right away to match the current state.
            if (scVars.bEventPromptHasBeenShown)
            {
                EventManager.GetInstance().StateChange += OnEventStateChanged;
                EventManager.GetInstance().EventTimer.TimeUpdate += OnEventTimerUpdated;

                lbEventTitle.text = Localization.Get(EventManager.GetInstance().Event.name);
                OnEventStateChanged(EventManager.GetInstance().State);

                goEventPrompt.SetActive(true);
            }
            else if (scVars.bShowEvents)
            {
                // Show the message for the first time
                scVars.bEventPromptHasBeenShown = true;
                
                // First time only: the full event popup takes window focus. ActionCloseEventPopup
                // pops that focus.
                InputCtrl.PushWindowFocus(goPanelEvent.transform);
                goPanelEvent.SetActive(true);
            }
        }

        // With an unlock pending, the results panel appears later, when ActionHideNewWorld runs.
        if (this._waitForWorldUnlockToEnd == false)
        {
            pnlResults.SetActive(true);
        }

        // These checks come after the event block so they override any prompt it activated.
        if (false == scVars.bShowEvents)
        {
            goEventPrompt.SetActive(false);
        }

        // The event dungeon hides both the event prompt and the restart button.
        if ("EventDungeon" == Controller.GetInstance().GetLevelFlow().name)
        {
            goEventPrompt.SetActive(false);
            goButtonRestart.SetActive(false);
        }

        scFriendPanelConnect.InitFriendPanel(highscore);

        GameObject.Find("/Social").GetComponent<scParse>().ParseTrackLastLevelPlayed(Controller.GetInstance().GetLevelFlow().name, level);
    }

    /// <summary>
    /// Walks the hierarchy depth-first and sets the layer on the root and every descendant.
    /// </summary>
    void MoveToLayer(Transform root, int layer)
    {
        root.gameObject.layer = layer;

        for (int chNum = 0; chNum < root.childCount; chNum++)
        {
            MoveToLayer(root.GetChild(chNum), layer);
        }
    }

    /// <summary>
    /// Ends the unlock sequence: it swaps to the results panel and lets Update resume its normal
    /// branch.
    /// </summary>
    void ActionHideNewWorld()
    {
        pnlWorldUnlock.SetActive(false);
        pnlResults.SetActive(true);
        _waitForWorldUnlockToEnd = false;
    }

    public void OnEventTimerUpdated(System.TimeSpan span)
    {
        // Shows days, hours, minutes and seconds with at least two digits each, so 1 day, 2 h, 3
        // m, 4 s reads "01:02:03:04".
        lbEventTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", span.Days, span.Hours, span.Minutes, span.Seconds);
    }

    /// <summary>
    /// Ignores the parameter and reads the manager's current State instead.
    /// </summary>
    public void OnEventStateChanged(EventManager.EventState state)
    {
        // events
        if (EventManager.GetInstance().State == EventManager.EventState.Started)
        {
            goEventPrompt.SetActive(true);
        }
        else
        {
            goEventPrompt.SetActive(false);
        }
    }

    /// <summary>
    /// The leaderboard score is sent on a first win or a strict improvement. Chests are added only
    /// for a positive token count. World completion is recorded only on the first win of a world's
    /// last level.
    /// </summary>
    void UpdateAchievementsAndLeaderboards(int level, int stars, int score, int highscore, int tokens, string newUnlock, bool lastAvailableLevel, bool lastLevelInWorld, bool firstWin)
    {
        // if this level is an improvement, send it up
        if (this._firstWin || (score > highscore))
        {
            Leaderboards.UpdateScore();
        }

        if (tokens > 0)
        {
            Leaderboards.AddChests(tokens);
        }

        if (firstWin && lastLevelInWorld)
        {
            Achievements.CompleteWorld(GetController().GetLevelFlow());
            Achievements.ShowBanner();
        }
    }

    public void ActionNextLevel()
    {
        // Runs on every press, even when input is already locked.
        RemindersManager.UpdateTagCavesPlayed();

        if (false == this.bLockInput)
        {
            this.bLockInput = true;

            // Destination rules: the event dungeon goes to "level"; the last available level that
            // is also the last in its world goes to "firstwin"; everything else goes to "level".
            if ("EventDungeon" == Controller.GetInstance().GetLevelFlow().name)
            { 
                // test event dungeon
                ExitScreen("level");
            }
            else if (this._lastAvailableLevel)
            {
                if (this._lastLevelInWorld)
                {
                    if ("Tutorial" != Controller.GetInstance().GetCave())
                    {
                        RemindersManager.UpdateTagTutorDone();
                    }
                    
                    ExitScreen("firstwin");
                }
                else
                {
                    ExitScreen("level");
                }
            }
            else
            {
                ExitScreen("level");
            }
        }
    }

    /// <summary>
    /// Inputs stay disabled until the path through StartLoading or an ad callback reaches
    /// MoveForward.
    /// </summary>
    public void ExitScreen(string whereTo)
    {
        _whereTo = whereTo;
        InputCtrl.DisableInputs();
        UIController.GetInstance().FadeToBlack(StartLoading);
    }

    public void StartLoading()
    {
        bool bHasNetworkAd = false;

        if (false == StoreKitListener.TurnOffAds)
        {
            // An ad is due when ads aren't turned off, when the cave isn't the Tutorial or the
            // level has reached iAdvertMinLevl - 1, and when more than fAdvertMinTime has passed
            // since fAdvertTimer. For example, a last ad at 100 s, now 250 s and a minimum of 120
            // s gives 150 > 120, so an ad is shown.
            if (("Tutorial" != Controller.GetInstance().GetCave()) || (Controller.GetInstance().GetLevel() >= scVars.iAdvertMinLevl - 1))
            {
                if (scVars.fAdvertMinTime < (Time.timeSinceLevelLoad - scVars.fAdvertTimer))
                {
                    bHasNetworkAd = true;
                }
            }
        }

        if (bHasNetworkAd)
        {
            if (bHasNetworkAd)
            {
                scFyberConnect = GameObject.Find("/Social").GetComponent<scFyber>();
                // The request is made on the next Update, which also starts the timeout.
                _showInterstitial = true;
            }
        }
        else
        {
            InputCtrl.EnableInputs();
            MoveForward(_whereTo);
        }
    }

    void CompleteAwardPopup(string sMsg)
    {
        InputCtrl.EnableInputs();
        MoveForward(_whereTo);
    }

    /// <summary>
    /// The request answered, so the timeout is stopped. With an ad ready, showing it hands the
    /// continuation to the success and failure callbacks; otherwise the screen moves on now.
    /// </summary>
    public void ShowFyberAdNow(bool bStatus)
    {
        fInterstitialTimeout = 0;

        if (bStatus)
        {
            scFyberConnect.FyberShowInterstitial(this.ShowFyberAdSuccess, this.ShowFyberAdFailed);
        }
        else
        {
            InputCtrl.EnableInputs();
            MoveForward(_whereTo);
        }
    }

    public void ShowFyberAdError(string sMessage)
    {
        fInterstitialTimeout = 0;

        InputCtrl.EnableInputs();
        MoveForward(_whereTo);
    }

    public void ShowFyberAdSuccess(string sMessage)
    {
        // Records the ad time that StartLoading uses to space out ads.
        scVars.fAdvertTimer = Time.timeSinceLevelLoad;
        RemindersManager.UpdateTagInterstitial(1);

        InputCtrl.EnableInputs();
        MoveForward(_whereTo);
    }

    public void ShowFyberAdFailed(string sMessage)
    {
        InputCtrl.EnableInputs();
        MoveForward(_whereTo);
    }

    public void ActionEvents()
    {
        // Set the world index to the first unlocked event world
        PlayerPrefs.SetFloat("WorldSelectOffset", 0.0f);
        ExitScreen("title");
    }

    void ActionEnterEvent()
    {
        // The popup is closed first so its window focus is popped before the exit.
        ActionCloseEventPopup();
        ActionEvents();
    }

    void ActionCloseEventPopup()
    {
        InputCtrl.PopWindowFocus(goPanelEvent.transform);
        goPanelEvent.SetActive(false);
    }

    public void ActionTitleScreen()
    {
        ExitScreen("title");
    }

    /// <summary>
    /// These actions call MoveForward directly, with no fade, no ad check and no input disabling.
    /// </summary>
    public void ActionOptions()
    {
        MoveForward("options");
    }

    public void ActionSpinner()
    {
        MoveForward("spinner");
    }

    public void ActionCharacter()
    {
        MoveForward("character");
    }

    public void ActionGacha()
    {
        MoveForward("gatcha");
    }

    public void ActionStore()
    {
        MoveForward("store");
    }

    public void ActionStats()
    {
        MoveForward("stats");
    }

    public void ActionReplayLevel()
    {
        scGameAnalytics.GAnaEventWithLevel("level:restart");
        ExitScreen("replay");
    }

    public void ActionLevelSelect()
    {
        ExitScreen("level");
    }
    
    void OnDestroy()
    {
        InputCtrl.backPressedEvent -= new InputCtrl.BackPressedDelegate(ActionLevelSelect);

        // Frees the preview texture loaded through Resources for the unlock panel.
        if (this.txNewWorldImage.mainTexture != null)
        {
            Resources.UnloadAsset(this.txNewWorldImage.mainTexture);
        }

        this.txNewWorldImage.mainTexture = null;
       
        // Removing a handler that was never added has no effect, so these removals are harmless
        // when the prompt branch did not subscribe.
        if (null != EventManager.GetInstance()
          && EventManager.GetInstance().Event != null
          && !EventManager.GetInstance().IsEventLocked)
        {
            EventManager.GetInstance().EventTimer.TimeUpdate -= OnEventTimerUpdated;
            EventManager.GetInstance().StateChange -= OnEventStateChanged;
        }
    }
}
