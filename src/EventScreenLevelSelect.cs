/*
 * Runs the event level-select screen. Start caches the Inventory and asks EventManager to refresh;
 * OnStart, called with the server time, loads the energy timer, builds one panel per level, links
 * joystick navigation and subscribes to state changes and the back button. Picking a level spends
 * one energy and starts a 1.5 s countdown in _fTimerDelayLevelLoad, and most actions are ignored
 * unless that field is exactly zero. When the countdown ends, Update starts the game, or returns
 * the energy if offline. The Finished state swaps the level grid for an end panel with a
 * countdown, and Cleaned leaves the screen.
 */
using UnityEngine;
using LitJson;

public sealed class EventScreenLevelSelect : ScreenBase, IScreenLevelSelect
{
    private const int _purchaseAmount = 10;

    public UIGrid ScrollContent;

    public Transform PrizePanel;

    public Transform BuyPanel;
    public UILabel BuyLabel;

    public Transform trGoldfordMesh;
    public Animator anGoldfordAnim;

    public UILabel WorldLabel;
    public UILabel EventTimeLabel;
    public UITexture Preview1;
    public UITexture Preview2;
    public UITexture Preview3;
    public UITexture Preview4;
    public UITexture Preview5;
    public UIWidget EventEndPanel;
    public ButtonPopup UnlockButton;
    public EventInfo EventInfo;
    public UILabel lbEventEnergyCounter;
    public GameObject goRefillButton;
    public GameObject goSpendRockford;
    public TweenPosition twSpendRockfordPos;

    public JoystickNav navHero;
    public JoystickNav navSpinner;
    public JoystickNav navShop;
    public JoystickNav navChest;
    public JoystickNav navStats;
    public JoystickNav navOpts;
    public JoystickNav navInfo;
    public JoystickNav navPrizes;

    /// <summary>
    /// Level flow from the controller; it gives the level count and the preview images and text
    /// used by ActionShowTutorial.
    /// </summary>
    private LevelFlow _info;

    private GameObject _prefab;
    /// <summary>
    /// One panel per level, in level order, so an index here is also the level index passed to
    /// SetPanel and EventLevelLaunch.
    /// </summary>
    private GameObject[] _panels;
    /// <summary>
    /// Keeps OnEventTimerUpdated from being added more than once when Finished is reported again,
    /// for example by OnApplicationPause.
    /// </summary>
    private bool _isTimerHandled = false;

    private string _purchaseItem = string.Empty;
    /// <summary>
    /// Zero means no launch is pending. EventLevelLaunch sets it to 1.5 and Update counts it down;
    /// it is not set back to zero, so the exact "== 0" guards stay false once a launch has run.
    /// </summary>
    private float _fTimerDelayLevelLoad = 0f;

    private Inventory InventoryConnect = null;

    public void Start()
    {
      InventoryConnect = GameObject.Find("/Inventory").GetComponent<Inventory>();

      // OnStart runs as the Refresh callback, so all screen setup waits for that reply.
      EventManager.GetInstance().Refresh(OnStart);
    }

    public void OnStart(long serverTime)
    {
      InventoryConnect.LoadEnergyTimer(serverTime);

      EventInfo.HelpCallback = ActionShowTutorial;
      EventInfo.Populate();

      EventEndPanel.gameObject.SetActive(false);

      _prefab = (GameObject)Resources.Load("UI/Prefabs/Event - Level Container", typeof(GameObject));
      _info = GetController().GetLevelFlow();
      _panels = new GameObject[_info.GetNumLevels()];
            
      // Ends as the index of the last unlocked panel, which gets joystick focus. Level 0 is never
      // locked, so the default of 0 is valid. With stars on levels 0 and 1 only, level 2 is
      // unlocked and level 3 locked, giving 2.
      int iSelectable = 0;
      for( int i = 0; i < _panels.Length; i++ )
      {
        _panels[i] = NGUITools.AddChild( ScrollContent.gameObject, _prefab );
        if (!SetPanel(i))
          iSelectable = i;
      }

      _panels[iSelectable].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>().Activate();

      ScrollContent.Reposition();

      // The grid has four columns: up and down move by 4, left and right by 1. For example, panel
      // 5 gets up 1, left 4, right 6, and down 9 when there are at least 10 panels.
      for( int i = 0; i < _panels.Length; i++ )
      {
        JoystickNav j = _panels[i].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>();
        if (3 < i)
          j.Up = _panels[i-4].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>();
        if (_panels.Length-4 > i)
          j.Down = _panels[i+4].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>();

        if (0 < i)
          j.Left = _panels[i-1].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>();
        if (_panels.Length-1 > i)
          j.Right = _panels[i+1].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>();
      }

      // Top-row panels 0 to 3 link up to the toolbar buttons. The fixed indexes below reach panel
      // 16, so at least 17 levels are needed.
      navSpinner.Down = _panels[0].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>();
      navShop.Down = _panels[0].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>();
      navChest.Down = _panels[1].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>();
      navStats.Down = _panels[2].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>();
      navOpts.Down = _panels[3].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>();

      navInfo.Right = _panels[0].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>();
      navPrizes.Right = _panels[8].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>();

      _panels[0].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>().Up = navShop;
      _panels[1].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>().Up = navChest;
      _panels[2].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>().Up = navStats;
      _panels[3].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>().Up = navOpts;

      // These replace the left links set in the loop, so panels 4, 8, 12 and 16 lead to the prizes
      // button instead of the end of the row above.
      _panels[0].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>().Left = navInfo;
      _panels[4].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>().Left = navPrizes;
      _panels[8].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>().Left = navPrizes;
      _panels[12].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>().Left = navPrizes;
      _panels[16].transform.FindChild("JoystickCtrl").GetComponent<JoystickNav>().Left = navPrizes;

      // The tutorial opens on its own only if it was not yet seen and the state comes before
      // Finished in enum order.
      if (!EventManager.GetInstance().HasTutorial() && EventManager.GetInstance().State < EventManager.EventState.Finished )
        ActionShowTutorial();

      // The current state is applied before subscribing, so an event that has already finished
      // shows its end panel at once.
      OnEventStateChanged(EventManager.GetInstance().State);
      EventManager.GetInstance().StateChange += OnEventStateChanged;

      MoveToLayer( trGoldfordMesh, LayerMask.NameToLayer("3D UI"));

      // The refill button shows only when energy is below one.
      goRefillButton.SetActive( 1 > InventoryConnect.GetItemCount(TileId.Energy) );     

      // Removed again in OnDestroy.
      InputCtrl.backPressedEvent += ActionBack;

      scGameAnalytics.GAnaEventWithTimeElapsed("screen:event:lvlsel");
    }

    /// <summary>
    /// Sets the layer on the root and then, by recursion, on every descendant.
    /// </summary>
    private void MoveToLayer( Transform root, int layer )
    {
      root.gameObject.layer = layer;
      for( int iChild = 0 ; iChild < root.childCount ; ++iChild )
      {
        MoveToLayer( root.GetChild(iChild), layer );
      }
    }

    public void Update()
    {
        // The countdown runs only while it is positive; the step that brings it to zero or below
        // decides between starting the game and handling a lost connection.
        if ( 0f < _fTimerDelayLevelLoad )
        {
            _fTimerDelayLevelLoad -= Time.deltaTime;
            if ( 0f >= _fTimerDelayLevelLoad )
            {
                if ( scNetConnetced.GetState() )
                {
                    CleanupAndStartGame();
                }
                else
                {
                    // Energy was spent when the launch began, so one is given back, also when an
                    // error popup is already showing.
                    GameObject.Find("/Inventory").GetComponent<Inventory>().AddItem( TileId.Energy, 1 );
                    // scVars.bNetworkErrorPopupVisible is shared, so at most one network popup
                    // opens. When one is already showing, ExitOnNetError(true) changes nothing.
                    if ( !scVars.bNetworkErrorPopupVisible )
                    {
                        scVars.bNetworkErrorPopupVisible = true;
                        UIController.GetInstance().LoadNetworkPopup( "STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null, ExitOnNetError );
                    }
                    else
                    {
                        ExitOnNetError( true );
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only a false result clears the popup flag and leaves the screen; true does nothing.
    /// </summary>
    private void ExitOnNetError( bool bResult )
    {
        if ( !bResult )
        {
            scVars.bNetworkErrorPopupVisible = false;
            MoveBackward();
        }
    }

    public void OnDestroy()
    {
        EventManager.GetInstance().StateChange -= OnEventStateChanged;
        EventManager.GetInstance().EventTimer.TimeUpdate -= OnEventTimerUpdated;
      
        // The previews are loaded only by ActionShowTutorial, and a texture on Preview1 is taken
        // to mean all five are loaded.
        if ( null != Preview1.mainTexture )
        {
            Resources.UnloadAsset( Preview1.mainTexture );
            Resources.UnloadAsset( Preview2.mainTexture );
            Resources.UnloadAsset( Preview3.mainTexture );
            Resources.UnloadAsset( Preview4.mainTexture );
            Resources.UnloadAsset( Preview5.mainTexture );
        }

        InputCtrl.backPressedEvent -= ActionBack;
    }

    public void StartLoadingGame()
    {
        MoveForward("game");
    }

    /// <summary>
    /// Energy is spent and saved at once, and the spend effect flies toward the chosen panel. The
    /// counter label is decremented by parsing its own text ("3" becomes "2"), so it must hold an
    /// integer.
    /// </summary>
    void EventLevelLaunch( int level )
    {
        InventoryConnect.ConsumeItem(TileId.Energy, 1);
        InventoryConnect.SaveInventory();

       twSpendRockfordPos.to = _panels[level].transform.position;
       goSpendRockford.SetActive(true);

       SoundManager.PlaySfx("DE_Default/SFX/BDAud_Teleport");

       GetController().SetLevel(level);
       lbEventEnergyCounter.text = (int.Parse(lbEventEnergyCounter.text ) - 1).ToString();

       // Update acts on this delay once 1.5 seconds have passed.
       _fTimerDelayLevelLoad = 1.5f;
    }

    public void ActionTapEnergy()
    {
     // The continue screen opens only with no energy left; otherwise the tap does nothing.
     if ( InventoryConnect.GetItemCount(TileId.Energy) < 1 )
       UIController.GetInstance().LoadEventContinue();
    }

    /// <summary>
    /// Offline: the shared network popup path. Online and idle: launch if energy is above zero,
    /// otherwise open the continue screen. Taps during a pending launch are ignored.
    /// </summary>
    public void ActionLevelSelect( int level )
    {
        if ( scNetConnetced.GetState() )
        {
            if ( _fTimerDelayLevelLoad == 0 )
            {
              if ( InventoryConnect.GetItemCount(TileId.Energy) > 0 )
              {
                // With no regeneration timer running, the server time is fetched and stored under
                // "energy_timer" first. The launch waits for that reply; a reply that comes after
                // another tap's launch has started launches nothing more.
                if (!InventoryConnect.EnergyTimer.IsRunning) 
                {
                  Rest.ServerTime((string strTime )=>
                  {
                    if ( _fTimerDelayLevelLoad != 0 )
                      return;
                    JsonData jsonHolder = JsonMapper.ToObject( strTime );
                    PlayerPrefs.SetString("energy_timer", (string)jsonHolder["results"] );
                    EventLevelLaunch( level );
                  });
                }
                else
                {
                  EventLevelLaunch( level );
                }
              }
              else
              {
                UIController.GetInstance().LoadEventContinue();
              }
            }
        }
        else
        {
            if ( !scVars.bNetworkErrorPopupVisible )
            {
                scVars.bNetworkErrorPopupVisible = true;
                UIController.GetInstance().LoadNetworkPopup( "STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null, ExitOnNetError );
            }
            else
            {
                ExitOnNetError( true );
                return;
            }
        }
    }

    /// <summary>
    /// Ignored while a launch is pending.
    /// </summary>
    public void ActionBack()
    {
        if ( _fTimerDelayLevelLoad == 0 )
        {
            // If a Rockfords popup is open as a sibling (Unity's "(Clone)" name), back closes it
            // through its own back action, which also pops its focus and resumes time.
            if ( null == transform.parent.FindChild("Event - Rockfords(Clone)") )
            {
              CleanupAndMoveBackward();
            }
            else
            {
              transform.parent.FindChild("Event - Rockfords(Clone)").SendMessage( "ActionBack" );
            }
        }
    }

    public void ActionOptions()
    {
        if ( _fTimerDelayLevelLoad == 0 )
            CleanupAndMoveForward("options");
    }

    /// <summary>
    /// Shows the prizes panel, pushes its focus and adds a back handler; ActionHidePrizes undoes
    /// all three.
    /// </summary>
    private void ActionShowPrizes()
    {
        if ( _fTimerDelayLevelLoad == 0 )
        {
            PrizePanel.gameObject.SetActive(true);
            InputCtrl.PushWindowFocus( PrizePanel );
            InputCtrl.backPressedEvent += ActionHidePrizes;
        }
    }

    private void ActionHidePrizes()
    {
        InputCtrl.PopWindowFocus( PrizePanel );
        PrizePanel.gameObject.SetActive(false);
        // Clears input state, so the press that closed the panel has no further effect.
        Input.ResetInputAxes();
        InputCtrl.backPressedEvent -= ActionHidePrizes;
    }

    public void ActionCharacter()
    {
        if ( _fTimerDelayLevelLoad == 0 )
          CleanupAndMoveForward("character");
    }

    public void ActionSpinner()
    {
        if ( _fTimerDelayLevelLoad == 0 )
          CleanupAndMoveForward("spinner");
    }

    public void ActionGacha()
    {
        if ( _fTimerDelayLevelLoad == 0 )
          CleanupAndMoveForward("gacha");
    }

    public void ActionStore()
    {
        if ( _fTimerDelayLevelLoad == 0 )
          CleanupAndMoveForward("store");
    }

    public void ActionStats()
    {
        if ( _fTimerDelayLevelLoad == 0 )
          CleanupAndMoveForward("stats");
    }

    /// <summary>
    /// Loads five preview textures from previewImages[0] to [4], so the level flow needs at least
    /// five entries. Back then leads to ActionHideTutorial.
    /// </summary>
    public void ActionShowTutorial()
    {
        if ( _fTimerDelayLevelLoad == 0 )
        {
            BuyPanel.gameObject.SetActive(true);
            InputCtrl.PushWindowFocus( BuyPanel );

            anGoldfordAnim.SetTrigger("CharacterSelect");

            string path = "UI/Preview/UD/";
            Preview1.mainTexture=(Texture2D)Resources.Load(path + _info.previewImages[0], typeof(Texture2D));
            Preview2.mainTexture=(Texture2D)Resources.Load(path + _info.previewImages[1], typeof(Texture2D));
            Preview3.mainTexture=(Texture2D)Resources.Load(path + _info.previewImages[2], typeof(Texture2D));
            Preview4.mainTexture=(Texture2D)Resources.Load(path + _info.previewImages[3], typeof(Texture2D));
            Preview5.mainTexture=(Texture2D)Resources.Load(path + _info.previewImages[4], typeof(Texture2D));
            BuyLabel.text = Localization.Get(_info.previewText);
            
            PlayAnimation( Preview1 );
            PlayAnimation( Preview2 );
            PlayAnimation( Preview3 );
            PlayAnimation( Preview4 );
            PlayAnimation( Preview5 );
            InputCtrl.backPressedEvent += ActionHideTutorial;
        }
    }

    /// <summary>
    /// The star count is refreshed before the check. With enough stars the tutorial is marked
    /// through EventManager.Tutorial and the tweens are reset. Otherwise the mesh is hidden and a
    /// warning is shown, for example filled with 12 and 30 for 12 of 30 stars; closing it leaves
    /// the screen.
    /// </summary>
    public void ActionHideTutorial()
    {
        InputCtrl.PopWindowFocus( BuyPanel );
        BuyPanel.gameObject.SetActive(false);
        InputCtrl.backPressedEvent -= ActionHideTutorial;
        Controller controller = GetController();
        controller.RefreshTotalStars();
    
        if ( controller.StarsCollected >= EventManager.GetInstance().Event.starsRequired )
        {
          EventManager.GetInstance().Tutorial();
  
          ResetAnimation( Preview1 );
          ResetAnimation( Preview2 );
          ResetAnimation( Preview3 );
          ResetAnimation( Preview4 );
          ResetAnimation( Preview5 );
        }
        else
        {
            trGoldfordMesh.gameObject.SetActive(false);
            string msg = string.Format(Localization.Get("STR_EVENT_STARS_WARNING_MESSAGE"), controller.StarsCollected, EventManager.GetInstance().Event.starsRequired );
            UIController.GetInstance().LoadNetworkPopup( Localization.Get("STR_EVENT_STARS_WARNING_TITLE"), msg, Localization.Get("STR_OK"), null, CloseNotEnoughStars, false );

        }
    }

    /// <summary>
    /// Any result leaves the screen, because the player lacks the stars the event needs.
    /// </summary>
    private void CloseNotEnoughStars(bool bResult)
    {
      MoveBackward();
    }

    private void PlayAnimation( UITexture image )
    {
        // Alpha starts at 0, so the texture stays hidden until the fade-in tween raises it.
        image.alpha = 0.0f;
        image.GetComponent<TweenAlpha>().PlayForward();
        image.GetComponent<TweenScale>().PlayForward();
        image.GetComponent<TweenRotation>().PlayForward();
    }

    private void ResetAnimation( UITexture image )
    {
        image.GetComponent<TweenAlpha>().ResetToBeginning();
        image.GetComponent<TweenScale>().ResetToBeginning();
        image.GetComponent<TweenRotation>().ResetToBeginning();
    }

    private bool SetPanel( int i )
    {
        LevelPanel panel = _panels[i].GetComponent<LevelPanel>();
        panel.SetParent( this );

        // Level 0 is never locked. Any other level is locked only when neither it nor the one
        // before has stars. Stars [3,0,0] leave level 1 unlocked and lock level 2.
        bool bLockPanel = 0 == i ? false : (0 >= GetNumStars(i) && 0 >= GetNumStars(i-1));
        
        panel.SetLevel(i, GetNumStars(i), bLockPanel, false );
        return bLockPanel;
    }

    private int GetNumStars( int levelIndex )
    {
        return GetController().GetLevelFlow().GetNumStars(levelIndex);
    }

    private void CleanupAndStartGame()
    {
        UIController.GetInstance().FadeToBlack( StartLoadingGame );
    }

    private void CleanupAndMoveForward( string whereTo )
    {
        MoveForward(whereTo);
    }

    private void CleanupAndMoveBackward()
    {
        MoveBackward();
    }

    private void OnEventTimerUpdated(System.TimeSpan span)
    {
        string time = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", span.Days, span.Hours, span.Minutes, span.Seconds);
        EventTimeLabel.text = time;
    }

    /// <summary>
    /// Finished hides the grid, shows the end panel and subscribes the countdown once; Cleaned
    /// leaves the screen; other states change nothing.
    /// </summary>
    private void OnEventStateChanged( EventManager.EventState state )
    {
      if ( state == EventManager.EventState.Finished )
      {
          ScrollContent.gameObject.SetActive(false);
          EventEndPanel.gameObject.SetActive(true);

          if (!_isTimerHandled)
          {
              EventManager.GetInstance().EventTimer.TimeUpdate += OnEventTimerUpdated;
              _isTimerHandled = true;
          }
      }
      else if ( state == EventManager.EventState.Cleaned )
      {
          CleanupAndMoveBackward();
      }
    }

    private void OnApplicationPause(bool pause)
    {
      if (!pause)
      {
          // On resume the current state is applied again, since it may have changed while the app
          // was paused.
          OnEventStateChanged( EventManager.GetInstance().State );
      }
    }
}
