/*
 * Runs the level select screen for the current LevelFlow: it creates one LevelPanel per level in a
 * grid five columns wide, decides which panels are locked, and wires joystick navigation between
 * the panels, the top menu icons and the bottom icons. When the world needs a paid unlock and has
 * not been bought, Start instead dims later panels, shows a buy panel with preview images, and
 * requests prices through StoreKitListener. ActionBuyWorld starts a purchase, and the success
 * delegate records it, unlocks panel 3 and shows an unlock overlay. Each navigation action is
 * guarded by bLockInput, so only the first one runs. Before leaving, each action unsubscribes the
 * back-button and price-list handlers.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Level select screen.
/// </summary>
///
public sealed class ScreenLevelSelect : ScreenBase, IScreenLevelSelect
{
  public GameObject _goPanelMain;
  public GameObject _goPanelWorldUnlock;

  public PanelOffer scOfferConnect = null;

  public UIGrid ScrollContent;
  public Transform BuyPanel;
  public UILabel BuyLabel;
  public UILabel WorldLabel;
  public UILabel UnlockButtonLabel;
  public UITexture Preview1;
  public UITexture Preview2;
  public UITexture Preview3;
  public UIWidget StoreButton;
  public Transform  trGridContainer      = null;
  
  private LevelFlow _info;
  private GameObject _prefab;
  /// <summary>
  /// One panel per level in the current LevelFlow, in level order; the navigation code assumes at
  /// least five entries.
  /// </summary>
  private GameObject[] _panels;
  public JoystickNav navBack;
  public JoystickNav navPremium;
  public JoystickNav navHero;
  public JoystickNav navSpin;
  public JoystickNav navShop;
  public JoystickNav navChest;
  public JoystickNav navStats;
  public JoystickNav navOpts;
  public JoystickNav navFacebook;
  public JoystickNav navTwitter;
  public JoystickNav navVideo;
  public JoystickNav navLeaderboard;
  public JoystickNav navAchievement;
  public JoystickNav navGoogle;
  public JoystickNav navApple;
  public JoystickNav navAmazon;
  public JoystickNav navBuyWorld;
  private JoystickNav navRememberLastControl;

	public BottomBarManager BotBarConnect 				= null;

  /// <summary>
  /// The panel highlighted when the screen opens. SetPanel updates it, and Start uses it without a
  /// null check.
  /// </summary>
  private GameObject goCurrentlySelectedWorld;
  /// <summary>
  /// Set by the first guarded action and never reset, so a second tap or back press during a
  /// transition is ignored.
  /// </summary>
  private bool bLockInput = false;

	// Unlock-World Info Layer
	static private string UnlockTextSuffix = string.Empty;
	/// <summary>
	/// Both fields are filled from the price list for this world in PricesReceivedEvent.
	/// </summary>
	private string _sWorldPrice = "0";
	private string _sWorldName = string.Empty;
	public UILabel  _lbNewWorldUnlockInfo = null;
	public TweenAlpha _twNewWorldUnlockAlpha = null;
	public TweenPosition _twNewWorldUnlockPos = null;
	public UITexture	_txNewWorldUnlockImage = null;
	public GameObject _goNewWorldUnlockVFX = null;
	public float	_fNewWorldUnlockTimer = 0.0f;

    // Initializing the level selection screen.
    void Start()
    {
        _prefab = (GameObject)Resources.Load("UI/Prefabs/Level Container", typeof(GameObject));
        _info = GetController().GetLevelFlow();
        _panels = new GameObject[_info.GetNumLevels()];

        // Access the cave settings
        WorldsInfo ws = WorldsInfo.Load();
        CaveInfo cInfo = ws.GetCaveInfo(_info.name);
        // A trial world here is a paid-unlock cave that has not been purchased; SetPanel and the
        // buy-panel block below use this flag.
        bool WIP = CaveInfo.IsPaidUnlock(cInfo.type) && !WorldsInfo.IsPurchased(_info.name);

        // A locked world is greyed out unless it was purchased; SetPanel uses this to decide
        // whether panel 0 starts unlocked.
        bool WorldisLocked = ws.IsLocked(_info.name) && !WorldsInfo.IsPurchased(_info.name);

        WorldLabel.text = Localization.Get(cInfo.displayName);

        // Generating the level panels.
        for (int i = 0; i < _panels.Length; i++)
        {
            _panels[i] = NGUITools.AddChild(ScrollContent.gameObject, _prefab);

            /**
             * 
             * param1 : Whether or not the level panels should be grayed out.
             * param2 : Whether the world is being enabled to play because the user has no shards.
             *
             */
            SetPanel(i, WorldisLocked, WIP);
        }

        // Set the levels panels' up, down, left, and right movement nav.
        for (int i = 0; i < _panels.Length; i++)
        {
            JoystickNav nav = _panels[i].GetComponent<JoystickNav>();

            // Panels are laid out in rows of five, so up and down move by five indexes; with 15
            // panels, index 7 gets Up 2, Down 12, Left 6 and Right 8.
            if (i > 4) 
            {
                nav.Up = _panels[i - 5].GetComponent<JoystickNav>();
            }

            // Panels in the last row have no panel below them and point down to navBuyWorld; lines
            // further down replace this for the last five panels.
            if ((_panels.Length - i) > 5)
            {
              nav.Down = _panels[i + 5].GetComponent<JoystickNav>();
            }
            else
            {
              nav.Down = navBuyWorld;
            }

            if (i > 0)
            {
                nav.Left = _panels[i - 1].GetComponent<JoystickNav>();
            }

            if ((_panels.Length - 1) > i)
            {
                nav.Right = _panels[i + 1].GetComponent<JoystickNav>();
            }
        }

        // Set the menu items' navigation.
        _panels[0].GetComponent<JoystickNav>().Up = navPremium;

        _panels[1].GetComponent<JoystickNav>().Up = navHero;
        _panels[1].GetComponent<JoystickNav>().AltUp = navSpin;
        _panels[1].GetComponent<JoystickNav>().Alt2Up = navShop;

        _panels[2].GetComponent<JoystickNav>().Up = navSpin;
        _panels[2].GetComponent<JoystickNav>().AltUp = navShop;

        _panels[3].GetComponent<JoystickNav>().Up = navChest;

        _panels[4].GetComponent<JoystickNav>().Up = navStats;

        // Set the bottom icons' navigation.
        navBack.Down = _panels[0].GetComponent<JoystickNav>();

        navPremium.Down = _panels[0].GetComponent<JoystickNav>();

        navHero.Down = _panels[1].GetComponent<JoystickNav>();

        navSpin.Down = _panels[2].GetComponent<JoystickNav>();
        navShop.Down = _panels[2].GetComponent<JoystickNav>();

        navChest.Down = _panels[3].GetComponent<JoystickNav>();

        navStats.Down = _panels[4].GetComponent<JoystickNav>();
        navOpts.Down = _panels[4].GetComponent<JoystickNav>();




        // navFirst is the first active bottom icon scanned from navFacebook onward, and it stays
        // null if none of them is active.
        JoystickNav navFirst = null;
        if (navFacebook.gameObject.activeInHierarchy)
        {
            navFirst = navFacebook;
        }
        else if (navTwitter.gameObject.activeInHierarchy)
        {
            navFirst = navTwitter;
        }
        else if (navVideo.gameObject.activeInHierarchy)
        {
            navFirst = navVideo;
        }
        else if (navLeaderboard.gameObject.activeInHierarchy)
        {
            navFirst = navLeaderboard;
        }
        else if (navAchievement.gameObject.activeInHierarchy)
        {
            navFirst = navAchievement;
        }
        else if (navGoogle.gameObject.activeInHierarchy)
        {
            navFirst = navGoogle;
        }
        else if (navApple.gameObject.activeInHierarchy)
        {
            navFirst = navApple;
        }
        else if (navAmazon.gameObject.activeInHierarchy)
        {
            navFirst = navAmazon;
        }
        // navLast is scanned in a different order starting from navApple, so the right side of the
        // last row leads to a different icon.
        JoystickNav navLast = null;
        if (navApple.gameObject.activeInHierarchy)
        {
            navLast = navApple;
        }
        else if (navGoogle.gameObject.activeInHierarchy)
        {
            navLast = navGoogle;
        }
        else if (navAmazon.gameObject.activeInHierarchy)
        {
            navLast = navAmazon;
        }
        else if (navAchievement.gameObject.activeInHierarchy)
        {
            navLast = navAchievement;
        }
        else if (navLeaderboard.gameObject.activeInHierarchy)
        {
            navLast = navLeaderboard;
        }
        else if (navVideo.gameObject.activeInHierarchy)
        {
            navLast = navVideo;
        }
        else if (navTwitter.gameObject.activeInHierarchy)
        {
            navLast = navTwitter;
        }
        else if (navFacebook.gameObject.activeInHierarchy)
        {
            navLast = navFacebook;
        }
        // For the last five panels, the two on the left go down to navFirst and the three on the
        // right go down to navLast, which replaces the navBuyWorld links set above.
        _panels[_panels.Length - 5].GetComponent<JoystickNav>().Down = navFirst;
        _panels[_panels.Length - 4].GetComponent<JoystickNav>().Down = navFirst;
        _panels[_panels.Length - 3].GetComponent<JoystickNav>().Down = navLast;
        _panels[_panels.Length - 2].GetComponent<JoystickNav>().Down = navLast;
        _panels[_panels.Length - 1].GetComponent<JoystickNav>().Down = navLast;

        navFacebook.Up = _panels[_panels.Length - 5].GetComponent<JoystickNav>();
        navTwitter.Up = _panels[_panels.Length - 5].GetComponent<JoystickNav>();
        navVideo.Up = _panels[_panels.Length - 3].GetComponent<JoystickNav>();
        navLeaderboard.Up = _panels[_panels.Length - 2].GetComponent<JoystickNav>();
        navAchievement.Up = _panels[_panels.Length - 2].GetComponent<JoystickNav>();
        navGoogle.Up = _panels[_panels.Length - 1].GetComponent<JoystickNav>();
        navApple.Up = _panels[_panels.Length - 1].GetComponent<JoystickNav>();
        navAmazon.Up = _panels[_panels.Length - 1].GetComponent<JoystickNav>();
        navBuyWorld.Up = _panels[_panels.Length - 1].GetComponent<JoystickNav>();

        

        // Setting the store buttons up as appropriate.
        // This should only get called if the user has no shards and is in a world he/she must purchase to play.
        if (BuyPanel != null)
        {
            BuyPanel.gameObject.SetActive(WIP);
            // In trial mode only panels 0 to 2 are playable, and 3 and 4 are dimmed to match the
            // grey-out that SetPanel applies.
            if (WIP)
            {
                // Set the new scrim area and disable last two panels and set mouse/joystick navigation.
                _panels[3].GetComponent<UIWidget>().alpha = 0.5f;
                _panels[4].GetComponent<UIWidget>().alpha = 0.5f;

                // The previews start fully transparent; their textures are loaded here, and
                // OnDestroy releases them.
                Preview1.alpha = 0.0f;
                Preview2.alpha = 0.0f;
                Preview3.alpha = 0.0f;

                // World preview image generation.
                string sPreviewFilepath = "UI/Preview/UD/";
                // previewImages must hold at least three entries, because three textures are
                // loaded by fixed index.
                Preview1.mainTexture = (Texture2D)Resources.Load(sPreviewFilepath + _info.previewImages[0], typeof(Texture2D));
                Preview2.mainTexture = (Texture2D)Resources.Load(sPreviewFilepath + _info.previewImages[1], typeof(Texture2D));
                Preview3.mainTexture = (Texture2D)Resources.Load(sPreviewFilepath + _info.previewImages[2], typeof(Texture2D));



                // Set the world unlock details panel to reflect the correct information regarding this world.
                BuyLabel.text = Localization.Get(_info.previewText);
                UnlockButtonLabel.text = Localization.Get("STR_UNLOCK_NOW" + UnlockTextSuffix);

				// The store button stays hidden until PricesReceivedEvent shows it, which leaves
				// it hidden when offline or when the price request fails.
				StoreButton.gameObject.SetActive(false);

                // This prevents the player from being able to manually navigate to a locked level panel.
                _panels[0].GetComponent<JoystickNav>().Down = navBuyWorld;
                _panels[1].GetComponent<JoystickNav>().Down = navBuyWorld;
                _panels[2].GetComponent<JoystickNav>().Down = navBuyWorld;
                _panels[2].GetComponent<JoystickNav>().Right = null;
                _panels[3].GetComponent<JoystickNav>().Down = null;
                _panels[3].GetComponent<JoystickNav>().Right = null;
                _panels[4].GetComponent<JoystickNav>().Down = null;
                _panels[4].GetComponent<JoystickNav>().Right = null; //adding this helps the buy nav to work sometimes

                navChest.Down = _panels[2].GetComponent<JoystickNav>();
                navStats.Down = _panels[2].GetComponent<JoystickNav>();
                navOpts.Down = _panels[2].GetComponent<JoystickNav>();
                navBuyWorld.Up = _panels[0].GetComponent<JoystickNav>();

                // Price listeners are added only when online, and RemoveStoreKitCallbacks removes
                // them again when the screen is left.
                if (true == scNetConnetced.GetState())
                {
                    if (StoreKitListener.IsImplemented())
                    {
                        UIController.GetInstance().LoadMTX();
                    }
                    StoreKitListener.priceListSucceedsEvent += PricesReceivedEvent;
                    StoreKitListener.priceListFailsEvent += PricesRequestFailed;
                    StoreKitListener.GetPrices();
                }
                else
                {
                    // Offline, the buy-world control is hidden, because no prices are requested
                    // and no purchase can follow.
                    navBuyWorld.gameObject.SetActive(false);
                }

                BotBarConnect.gameObject.SetActive(false);
            }
        }


        ScrollContent.Reposition();
        InputCtrl.backPressedEvent += ActionBack;
        BotBarConnect.UpdateBarButtons();


        //At all times, at least highlight one world!
        goCurrentlySelectedWorld.GetComponent<JoystickNav>().Activate();
        goCurrentlySelectedWorld.GetComponent<TweenScale>().enabled = true;
        goCurrentlySelectedWorld.GetComponent<LevelPanel>().spBrightener.SetActive(true);

        // The control that was active on entry is stored so that OnPanelOfferClose can give it
        // focus back.
        navRememberLastControl = scVars.scLastActiveControl;

        // Open any new game offers
        scOfferConnect.CompleteOffers();
        scGameAnalytics.GAnaEventWithTimeElapsed("screen:levelsel");
    }

    private void OnPanelOfferClose()
    {
        if (null != navRememberLastControl)
        {
            navRememberLastControl.Activate();
        }
    }

    private void OnClosePopup(bool bStatus)
    {
    }

  void OnDestroy()
  {
    // Preview textures are loaded only in the trial path, so a null first texture means there is
    // nothing to unload.
    if (null != Preview1.mainTexture)
    {
      Resources.UnloadAsset(Preview1.mainTexture);
      Resources.UnloadAsset(Preview2.mainTexture);
      Resources.UnloadAsset(Preview3.mainTexture);
      Preview1.mainTexture = null;
      Preview2.mainTexture = null;
      Preview3.mainTexture = null;
    }
  }

  public override void OnNetworkError(string reason, System.Action callback) {
  }

  public void ActionLevelSelect(int level)
  {
    if (!bLockInput)
    {
      bLockInput = true;
      GetController().SetLevel(level);
      CleanupAndStartGame();
    }
  }

  public void ActionBack()
  {
    	if (!bLockInput)
    	{
      		bLockInput = true;
      		CleanupAndMoveBackward();
    	}
	}

  public void ActionVideo()
  {
    if (!bLockInput)
    {
      bLockInput = true;
	  CleanupAndMoveForward("video");
    }
  }

  public void ActionOptions()
  {
    if (!bLockInput)
    {
      bLockInput = true;
      CleanupAndMoveForward("options");
    }
  }

  public void ActionCharacter()
  {
    if (!bLockInput)
    {
      bLockInput = true;
      CleanupAndMoveForward("character");
    }
  }

  public void ActionSpinner()
  {
    if (!bLockInput)
    {
      bLockInput = true;
      CleanupAndMoveForward("spinner");
    }
  }

  public void ActionGacha()
  {
    if (!bLockInput)
    {
      bLockInput = true;
      CleanupAndMoveForward("gacha");
    }
  }

  public void ActionStore()
  {
    if (!bLockInput)
    {
      bLockInput = true;
      CleanupAndMoveForward("store");
    }
	}

  public void ActionStats()
  {
    if (!bLockInput)
    {
      bLockInput = true;
      CleanupAndMoveForward("stats");
    }
  }


  /// <summary>
  /// Not guarded by bLockInput. The product id is "Cave_" plus the world name, so a world named X
  /// buys "Cave_X", and both purchase delegates unsubscribe themselves when they run.
  /// </summary>
  public void ActionBuyWorld()
  {
    UIController.GetInstance().LoadMTX();
    StoreKitListener.purchaseFailsEvent += WorldPurchaseFailsDelegate;
    StoreKitListener.purchaseSucceedsEvent += WorldPurchaseSucceedsDelegate;
    StoreKitListener.Purchase("Cave_" + _info.name);
  }

  /// <summary>
  /// Removes only the price-list handlers; the purchase handlers are removed inside their own
  /// delegates.
  /// </summary>
  private void RemoveStoreKitCallbacks()
  {
    StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
    StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
  }

  public void StartLoadingGame()
  {
    MoveForward("game");
  }

  /// <summary>
  /// The scene change is deferred until FadeToBlack finishes and calls StartLoadingGame, which
  /// moves to "game".
  /// </summary>
  private void CleanupAndStartGame()
  {
    InputCtrl.backPressedEvent -= ActionBack;
    RemoveStoreKitCallbacks();
    UIController.GetInstance().FadeToBlack(StartLoadingGame);
  }

  /// <summary>
  /// Unsubscribes before moving on, so this screen's handlers do not fire after it is left.
  /// </summary>
  private void CleanupAndMoveForward(string whereTo)
  {
    InputCtrl.backPressedEvent -= ActionBack;
    RemoveStoreKitCallbacks();
    MoveForward(whereTo);
  }

  private void CleanupAndMoveBackward()
  {
    InputCtrl.backPressedEvent -= ActionBack;
    RemoveStoreKitCallbacks();
    MoveBackward();
  }

  /// <summary>
  /// Locks a level unless it is panel 0 in an unlocked world, or the level or the one before it has
  /// at least one star. Example: stars on levels 0 and 1 only leave panels 0 to 2 open and panel 3
  /// locked.
  /// </summary>
  private void SetPanel(int i, bool worldIsLocked, bool isTrialWorld)
  {
    bool bLocked = true;
    bool bUnlocked = false;
    LevelPanel p = _panels[i].GetComponent<LevelPanel>();
    p.SetParent(this);

    if ((i == 0) && (!worldIsLocked))
    {
      bLocked = false;
    }
    else if ((GetNumStars(i) > 0) || (GetNumStars(i-1) > 0))
    {
      bLocked = false;
    }

    /*
     * If a user has no shards, and tries to play a world, they shall receive the first levels of that world. Then, once completed,
     * if the player has not yet purchased the world, they shall see that the remaining levels will be "grayed-out".
     *
     */
    if ((i >= 3) && isTrialWorld)
    {
      bLocked = true;
      bUnlocked = true;
    }

    if (null == goCurrentlySelectedWorld)
    {
      goCurrentlySelectedWorld = _panels[0];
    }

    // Each open panel replaces the selection, so after the Start loop the highlight is on the
    // highest-index open panel, with panel 0 as the fallback.
    if(!bLocked)
    {
      goCurrentlySelectedWorld = _panels[i];
    }


    p.SetLevel(i, GetNumStars(i), bLocked, bUnlocked);
  }

  private int GetNumStars(int levelIndex)
  {
    // Stars are read from the controller's current LevelFlow, the same one that Start stores in
    // _info.
    return (GetController().GetLevelFlow().GetNumStars(levelIndex));
  }

	private void WorldPurchaseSucceedsDelegate()
	{
		StoreKitListener.purchaseFailsEvent -= WorldPurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent -= WorldPurchaseSucceedsDelegate;
		UIController.GetInstance().UnloadMTX();
		// The purchase is recorded first, so WorldsInfo.IsPurchased reports the world as bought
		// from then on.
		WorldsInfo.Purchase(_info.name);

		BuyPanel.gameObject.SetActive(false);

		// Set world info here after unlocking world.
		SetPanel(3, false, false);
	
		WorldsInfo ws = WorldsInfo.Load();
		_lbNewWorldUnlockInfo.text = Localization.Get(ws.GetCaveInfo(_info.name).displayName) + "\n" + Localization.Get("STR_RESULTS_WORLDAVAIL");
		// Each tween is reset before playing, so the unlock animation starts from its first frame
		// every time.
		_lbNewWorldUnlockInfo.GetComponent<TweenScale>().ResetToBeginning();
		_lbNewWorldUnlockInfo.GetComponent<TweenScale>().PlayForward();
		_twNewWorldUnlockAlpha.ResetToBeginning();
		_twNewWorldUnlockAlpha.PlayForward();
		_twNewWorldUnlockPos.ResetToBeginning();
		_twNewWorldUnlockPos.PlayForward();
		
		// Set drawing layer to 3D UI.
		MoveToLayer( _goNewWorldUnlockVFX.transform, LayerMask.NameToLayer("3D UI") );
		
		_txNewWorldUnlockImage.mainTexture = (Texture2D)(Resources.Load("Caves/UD/" + ws.GetCaveInfo(_info.name).preview, typeof(Texture2D)));
		_fNewWorldUnlockTimer = 0.5f; // UI Fade-In Timer.
		
		SoundManager.PlaySfx("DE_Default/SFX/BDAud_Thaw");

		// The main panel is hidden while the unlock layer is shown, and ActionHideNewWorld swaps
		// them back.
		_goPanelMain.gameObject.SetActive(false); 
		_goPanelWorldUnlock.gameObject.SetActive(true);
	}

	private void ActionHideNewWorld()
	{
		_goPanelWorldUnlock.gameObject.SetActive(false); 
		_goPanelMain.gameObject.SetActive(true);
	}

	// Change decendant layers.
	private void MoveToLayer(Transform root, int layer) 
	{
	    root.gameObject.layer = layer;
	    for (int i = 0; i < root.childCount; i++)
	        MoveToLayer(root.GetChild(i), layer);
	}

  private void WorldPurchaseFailsDelegate(bool cancelled, string error)
  {
    StoreKitListener.purchaseFailsEvent -= WorldPurchaseFailsDelegate;
    StoreKitListener.purchaseSucceedsEvent -= WorldPurchaseSucceedsDelegate;
    UIController.GetInstance().UnloadMTX();
    // An error text containing "cancel" in any letter case counts as a cancellation, so "User
    // Cancelled" shows the cancelled popup rather than the error popup.
    if (error != null && error.ToLowerInvariant().Contains("cancel")) { cancelled = true; }
    if (cancelled)
    {
      UIController.GetInstance().LoadPopup("STR_TRANSACTION",
                                            "STR_PURCHASE_CANCELLED",
                                            "STR_OK", null, null, true);
    }
    else
    {
      string message = Localization.Get("STR_PURCHASE_ERROR");
      // The error text, when present, goes on its own line under the localized error message.
      if (error != null) { message += "\n" + error; }
      UIController.GetInstance().LoadPopup("STR_TRANSACTION",
                                            message,
                                            "STR_OK", null, null, true);
    }
  }

  private void PricesReceivedEvent(Dictionary<string, string> liPrices) 
  {
    StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
    StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
    UIController.GetInstance().UnloadMTX();

    // The price label is updated only when the dictionary has an entry keyed by the world name,
    // but the store button is shown either way.
    if (liPrices.ContainsKey(_info.name))
    {
        UnlockButtonLabel.text = Localization.Get("STR_UNLOCK_NOW_FOR" + UnlockTextSuffix) + " " + liPrices[_info.name];
        _sWorldPrice = liPrices[_info.name];
        _sWorldName = _info.name;
    }

    UIController.GetInstance().UnloadMTX();
    StoreButton.gameObject.SetActive(true);
  }

  /// <summary>
  /// On failure the store button stays hidden, and the unlock label keeps the STR_UNLOCK_NOW text
  /// set in Start.
  /// </summary>
  private void PricesRequestFailed()
  {
    StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
    StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
    UIController.GetInstance().UnloadMTX();
    UIController.GetInstance().UnloadMTX();
  }
}
