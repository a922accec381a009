/*
 * Runs a rewarded-video screen where the player watches an ad through the scFyber component for a
 * chest or gold reward, limited by a quota of views that refills by one per interval. The
 * remaining count ("vCur") and the refill clock ("vTim", a DateTime binary stored as a string)
 * persist in PlayerPrefs. Start catches up on refills since the stored time, and Update keeps
 * adding them while the screen is open. Ad callbacks do not touch the UI directly: they set
 * iShowMessageNextUpdate to a code, and the next Update clears the messages, shows the one for
 * that code, grants any reward and resets the code. Offer-wall buttons open Fyber or Tapjoy walls,
 * and a periodic check asks the offer panel to complete offers.
 */
using System;
using UnityEngine;

public sealed class ScreenVideoPlayer : ScreenBase
{
    public PanelOffer scOfferConnect;
    public GameObject goMsgDefault;
    public GameObject goMsgGotChest;
    public GameObject goMsgGotGold;
    public GameObject goMsgVideoAbort;
    public GameObject goMsgNoVideo;
    public GameObject goMsgOfferProg;
    public GameObject goMsgLoading;
    public GameObject goMsgTimer;
    public UILabel lbDefaultText;
    public UILabel lbGoldAwarded;
    public UILabel lbChestAwarded;
    public UILabel lbTimerText;
    public GameObject goBtnBack;
    public GameObject goBtnChest;
    public GameObject goBtnGold;
    public GameObject goBtnOffer;
    public GameObject goBtnTapjoy;
    public ParticleSystem ptKaboom;
    public GetInventory scInvChests;
    public GetInventory scInvGold;
    public AudioSource audEffect;
    private scFyber _FyberConnect;
    private scTapjoy _TapjoyConnect;
    /// <summary>
    /// Defaults that Start overwrites from scVars when the network is up.
    /// </summary>
    private int _iGoldReward = 2;
    private int _iChestReward = 1;

    /// <summary>
    /// Either "chest" or "gold". The action buttons set it before RunVideo, it is passed to Fyber,
    /// and VideoEventComplete reads it to pick the reward message.
    /// </summary>
    private string _sRewardType = string.Empty;

    /// <summary>
    /// Countdown in seconds. PlayKaboom sets it to 1, and Update replays the particle effect when
    /// it reaches zero.
    /// </summary>
    private float _fKaboomTimer;
    /// <summary>
    /// Start of the current refill interval; one view comes back once iVideoInterval seconds have
    /// passed since this time.
    /// </summary>
    private DateTime dtLastView;
    private int iVideoInterval = 5 * 60;
    private int iVideoViewMax = 5;
    /// <summary>
    /// Views left. It is clamped to iVideoViewMax when refilled and decremented once per finished
    /// video.
    /// </summary>
    private int iVideoViewCur;
    /// <summary>
    /// Seconds until the next offer-completion check. It starts at 0, so the first Update runs a
    /// check at once, and it counts in unscaled time.
    /// </summary>
    private float fCheckForOfferRewardTimer;
    /// <summary>
    /// Pending message code for the next Update: 1 default, 2 chest won, 3 gold won, 4 aborted, 5
    /// no video or error, 6 loading, 7 refill timer, 8 offer wall in progress; 0 means nothing
    /// pending.
    /// </summary>
    private int iShowMessageNextUpdate;
    /// <summary>
    /// Joystick control last pressed. It is moved to the offer button when the chest and gold
    /// buttons are hidden, so focus does not stay on a hidden button.
    /// </summary>
    private JoystickNav navCurrent;
    private JoystickNav navRememberLastControl;


    void Start()
    {
        // When offline, show the no-video message, hide every action button and disable the
        // component so Update does not run.
        if(scNetConnetced.GetState() == false)
        {
            goMsgNoVideo.SetActive(true);
            goBtnChest.SetActive(false);
            goBtnGold.SetActive(false);
            goBtnOffer.SetActive(false);
            goBtnTapjoy.SetActive(false);
            goMsgDefault.SetActive(false);
            enabled = false;
        }
        else
        {
            _FyberConnect = GameObject.Find("/Social").GetComponent<scFyber>();
            _TapjoyConnect = GameObject.Find("/Social").GetComponent<scTapjoy>();
            _iGoldReward = scVars.vid_rewardgold;
            _iChestReward = scVars.vid_rewardchest;
            lbGoldAwarded.text = _iGoldReward.ToString() + " x";
            lbChestAwarded.text = _iChestReward.ToString() + " x";
            audEffect.volume = SoundManager.GetSfxVolume();
            iVideoInterval = scVars.iVideoViewTimer;
            iVideoViewMax = scVars.iVideoViewLimit;
            // A missing key defaults to a full quota, so a first visit starts with iVideoViewMax
            // views.
            iVideoViewCur = PlayerPrefs.GetInt("vCur", iVideoViewMax);
            dtLastView = DateTime.Now;
            // On a first visit, the refill clock starts now.
            if(PlayerPrefs.HasKey("vTim") == false)
            {
                PlayerPrefs.SetString("vTim", DateTime.Now.ToBinary().ToString());
            }

            dtLastView = DateTime.FromBinary(System.Convert.ToInt64(PlayerPrefs.GetString("vTim")));
            // Adds one view per whole interval elapsed since the stored time, moving dtLastView
            // forward each step and stopping at the quota. Example: interval 300, count 2, stored
            // time 11 minutes ago: views are added at 5 and 10 minutes, giving 4, and the next
            // refill is 4 minutes away.
            while(DateTime.Now > dtLastView.AddSeconds(iVideoInterval))
            {
                iVideoViewCur += 1;
                dtLastView = dtLastView.AddSeconds(iVideoInterval);
                if(iVideoViewMax <= iVideoViewCur)
                {
                    break;
                }
            }
            // Clamps a stored count that is above a lowered limit.
            if(iVideoViewMax < iVideoViewCur)
            {
                iVideoViewCur = iVideoViewMax;
            }
            PlayerPrefs.SetInt("vCur", iVideoViewCur);
            PlayerPrefs.Save();
            iShowMessageNextUpdate = 1;
            // When views remain, the stored clock restarts at now. When none remain, the stored
            // time is kept and code 7 shows the countdown to the next refill.
            if(0 < iVideoViewCur)
            {
                PlayerPrefs.SetString("vTim", DateTime.Now.ToBinary().ToString());
            }
            else
            {
                iShowMessageNextUpdate = 7;
            }
            // The Tapjoy button changes only when Tapjoy is connected, and then follows UseTapjoy.
            if(_TapjoyConnect.bTapjoyIsConnected == true)
            {
                goBtnTapjoy.SetActive(_TapjoyConnect.UseTapjoy());
            }

            // Unsubscribed in OnDestroy.
            InputCtrl.backPressedEvent += ActionBack;

            // Reports the minutes left until a view becomes available when the screen opens
            // locked.
            if(1 > iVideoViewCur) 
            {
                TimeSpan tsLock = dtLastView.AddSeconds(iVideoInterval) - DateTime.Now;
                scGameAnalytics.GAnaEventWithValue("video:locked", (float)tsLock.TotalMinutes);
            }
            scGameAnalytics.GAnaEventWithTimeElapsed("screen:video");
        }
    }

	
    /// <summary>
    /// Hides every message, refreshes the default text with the remaining view count, and shows the
    /// chest and gold buttons only while views remain, returning false when none do. When offline
    /// it changes nothing and returns true.
    /// </summary>
    bool ClearMessages(bool bShowDefault = true)
    {
        bool bUpdate = true;
        if(scNetConnetced.GetState() == true)
        {
            lbDefaultText.text = String.Format(Localization.Get("STR_MISC_VIDEO_DEFAULT"), iVideoViewCur);
            goMsgDefault.SetActive(bShowDefault);
            goMsgGotChest.SetActive(false);
            goMsgGotGold.SetActive(false);
            goMsgVideoAbort.SetActive(false);
            goMsgOfferProg.SetActive(false);
            goMsgNoVideo.SetActive(false);
            goMsgLoading.SetActive(false);
            goMsgTimer.SetActive(false);
            if(1 > iVideoViewCur)
            {
                goBtnChest.SetActive(false);
                goBtnGold.SetActive(false);
                bUpdate = false;
            }
            else
            {
                goBtnChest.SetActive(true);
                goBtnGold.SetActive(true);
            }
        }
        return bUpdate;
    }

    void RunVideo()
    {
        // The loading message stays up until a Fyber callback sets a message code. With no views
        // left, the countdown timer is shown instead.
        if(0 < iVideoViewCur)
        {
            _FyberConnect.FyberRequestVideo(VideoEventIsAvailable, VideoEventError, _sRewardType);
            ClearMessages(false);
            goMsgLoading.SetActive(true);
        }
        else
        {
            iShowMessageNextUpdate = 7;
        }
    }

     

    public void ActionOffer()
    {
        if(scNetConnetced.GetState() == true)
        {
            _FyberConnect.FyberOfferWall();
            // Code 8 shows the offer-progress message and schedules an offer check 4 seconds
            // later. navCurrent is recorded even when offline.
            iShowMessageNextUpdate = 8;
        }
        navCurrent = goBtnOffer.GetComponent<JoystickNav>();
    }

    

    public void ActionTapjoy()
    {
        if(scNetConnetced.GetState() == true)
        {
            _TapjoyConnect.ShowOfferWall();
            iShowMessageNextUpdate = 8;
        }
        navCurrent = goBtnTapjoy.GetComponent<JoystickNav>();
    }

    

    public void ActionVideoChest()
    {
        _sRewardType = "chest";
        RunVideo();
        navCurrent = goBtnChest.GetComponent<JoystickNav>();
    }

    

    public void ActionVideoGold()
    {
        _sRewardType = "gold";
        RunVideo();
        navCurrent = goBtnGold.GetComponent<JoystickNav>();
    }
    

    
    public void ActionDefault()
    {
        iShowMessageNextUpdate = 1;
    }

     
    /// <summary>
    /// Fyber's availability callback plays the video only when one is available, and otherwise
    /// queues the no-video message.
    /// </summary>
    public void VideoEventIsAvailable(bool bState)
    {
        if(true == bState)
        {
            _FyberConnect.FyberPlayVideo(VideoEventComplete);
        }
        else
        {
            iShowMessageNextUpdate = 5;
        }
    }

     

    public void VideoEventError(string sMessage)
    {
        iShowMessageNextUpdate = 5;
    }

     

    /// <summary>
    /// A finished video queues the reward message for _sRewardType (Update grants the reward), uses
    /// up one view, restarts the refill clock and saves both values. An aborted video uses no view;
    /// any other result is logged as an error.
    /// </summary>
    public void VideoEventComplete(string sMessage)
    {
        if("CLOSE_FINISHED" == sMessage)
        {
            if("gold" == _sRewardType)
            {
                iShowMessageNextUpdate = 3;
            }
            else if("chest" == _sRewardType)
            {
                iShowMessageNextUpdate = 2;
            }
            iVideoViewCur--;
            dtLastView = DateTime.Now;
            PlayerPrefs.SetInt("vCur", iVideoViewCur);
            PlayerPrefs.SetString("vTim", System.DateTime.Now.ToBinary().ToString());
            PlayerPrefs.Save();
            // When the last view is used, hide the reward buttons and move joystick focus to the
            // offer button if it was on one of them.
            if(1 > iVideoViewCur) 
            {
                goBtnChest.SetActive(false);
                goBtnGold.SetActive(false);
                if(goBtnChest.GetComponent<JoystickNav>() == navCurrent || 
                    goBtnGold.GetComponent<JoystickNav>() == navCurrent) 
                {
                    navCurrent.Deactivate();
                    navCurrent = goBtnOffer.GetComponent<JoystickNav>();
                    navCurrent.Activate();
                }       
            }
            RemindersManager.UpdateTagRewardVideos(1);
        }
        else if("CLOSE_ABORTED" == sMessage)
        {
            iShowMessageNextUpdate = 4;
            scGameAnalytics.GAnaEventWithTimeElapsed("video:abort");
        }
        else
        {
            iShowMessageNextUpdate = 5;
            scGameAnalytics.GAnaError("Video Ad Fail"+sMessage);
        }
    }

     

    /// <summary>
    /// Stops and hides the effect now; Update shows and replays it one second later through
    /// _fKaboomTimer.
    /// </summary>
    void PlayKaboom()
    {
        ptKaboom.Stop();
        ptKaboom.Clear();
        ptKaboom.gameObject.SetActive(false);
        _fKaboomTimer = 1.0f;
    }

     

    public void ActionBack()
    {
        MoveBackward();
    }

     

    void Update()
    {
        if(scNetConnetced.GetState() == true)
        {
            if(0.0f < _fKaboomTimer)
            {
                _fKaboomTimer -= Time.deltaTime;
                if(0.0f >= _fKaboomTimer)
                {
                    ptKaboom.gameObject.SetActive(true);
                    ptKaboom.Play();
                }
            }
            // Time left until the next refill; it becomes negative once the interval has passed.
            TimeSpan ts = dtLastView.AddSeconds(iVideoInterval) - DateTime.Now;
            if(true == goMsgTimer.activeInHierarchy)
            {
                // The countdown text updates while no views remain; once a view is back, the
                // default message replaces it.
                if(1 > iVideoViewCur)
                {
                    lbTimerText.text = String.Format(Localization.Get("STR_MISC_VIDEO_TIME"), ts.Minutes, ts.Seconds);
                }
                else
                {
                    iShowMessageNextUpdate = 1;
                }
            }
            // After each elapsed interval, add one view (capped at the limit), restart the clock
            // and save. This adds at most one view per frame and also runs when the quota is full.
            if(0.0 > ts.TotalSeconds)
            {
                iVideoViewCur += 1;
                if(iVideoViewMax < iVideoViewCur)
                {
                    iVideoViewCur = iVideoViewMax;
                }
                dtLastView = DateTime.Now;
                PlayerPrefs.SetInt("vCur", iVideoViewCur);
                PlayerPrefs.SetString("vTim", System.DateTime.Now.ToBinary().ToString());
                PlayerPrefs.Save();
                iShowMessageNextUpdate = 1;
            }
            if(0 < iShowMessageNextUpdate)
            {
                ClearMessages(false);
                // Looked up each time a message is shown, and used only by the reward cases.
                Inventory inv = GameObject.Find("/Inventory").GetComponent<Inventory>();
                switch(iShowMessageNextUpdate)
                {
                    case 1:
                        goMsgDefault.SetActive(true);
                        break;
                    // Grants the chest reward as Token_Reward items and refreshes the chest
                    // counter.
                    case 2:
                        goMsgGotChest.SetActive(true);
                        goBtnChest.SetActive(true);
                        goBtnGold.SetActive(true);
                        goMsgTimer.SetActive(false);
                        PlayKaboom();
                        inv.AddItem(TileId.Token_Reward, _iChestReward);
                        scGameAnalytics.GAnaResourceAdd("Chest", _iChestReward, "Video");
                        scInvChests.ForceUpdate();
                        break;
                    // Grants the gold reward as Premium items and refreshes the gold counter.
                    case 3:
                        goMsgGotGold.SetActive(true);
                        goBtnChest.SetActive(true);
                        goBtnGold.SetActive(true);
                        goMsgTimer.SetActive(false);
                        dtLastView = DateTime.Now;
                        PlayKaboom();
                        inv.AddItem(TileId.Premium, _iGoldReward);
                        scGameAnalytics.GAnaResourceAdd("Gold", _iGoldReward, "Video");
                        scInvGold.ForceUpdate();
                        break;
                    case 4:
                        goMsgVideoAbort.SetActive(true);
                        break;
                    case 5:
                        goMsgNoVideo.SetActive(true);
                        break;
                    case 6:
                        goMsgLoading.SetActive(true);
                        break;
                    // The timer replaces the hidden reward buttons, so joystick focus moves to the
                    // offer button.
                    case 7:
                        goMsgTimer.SetActive(true);
                        if(goBtnChest.GetComponent<JoystickNav>() == navCurrent || 
                            goBtnGold.GetComponent<JoystickNav>() == navCurrent) 
                        {
                            navCurrent.Deactivate();
                            navCurrent = goBtnOffer.GetComponent<JoystickNav>();
                            navCurrent.Activate();
                        }       
                        break;
                    case 8:
                        goMsgOfferProg.SetActive(true);
                        fCheckForOfferRewardTimer = 4.0f;
                        break;
                    default:
                        break;
                };
                // Consumes the code, then hides the reward buttons again if no views remain,
                // because cases 2 and 3 turn them back on.
                iShowMessageNextUpdate = 0;
                if(1 > iVideoViewCur) 
                {
                    goBtnChest.SetActive(false);
                    goBtnGold.SetActive(false);
                    if(goBtnChest.GetComponent<JoystickNav>() == navCurrent || 
                        goBtnGold.GetComponent<JoystickNav>() == navCurrent) 
                    {
                        navCurrent.Deactivate();
                        navCurrent = goBtnOffer.GetComponent<JoystickNav>();
                        navCurrent.Activate();
                    }       
                }
            }
            // Every 60 seconds, or 4 seconds after an offer wall opens, remembers the current
            // control for OnPanelOfferClose and asks the offer panel to complete offers. Success
            // shows the default message.
            fCheckForOfferRewardTimer -= Time.unscaledDeltaTime;
            if(0.0f > fCheckForOfferRewardTimer)
            {
                fCheckForOfferRewardTimer = 60.0f;
                navRememberLastControl = scVars.scLastActiveControl;
                if(scOfferConnect.CompleteOffers())
                {
                    iShowMessageNextUpdate = 1;
                }
            }
        }
    }

     

    /// <summary>
    /// Restores joystick focus to the control that was active at the last offer check.
    /// </summary>
    void OnPanelOfferClose()
    {
        if(null != navRememberLastControl)
        {
            navRememberLastControl.Activate();
        }
    }

     

    void OnClosePopup(bool bStatus)
    {
    }

    void OnDestroy()
    {
        // Removes the static event handler so it no longer calls this destroyed screen.
        InputCtrl.backPressedEvent -= ActionBack;
    }
}
