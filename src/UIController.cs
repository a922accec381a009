/*
 * Drives the game's menus and in-level UI as a state machine over the State enum. MoveForward and
 * MoveBackward choose the next state from the current one plus a route string. Handlers named
 * after each state, with _Start, _Update or _End suffixes, load and unload a screen prefab under
 * RootPanel, switch the background, camera and music, and re-enable input. Side screens reached
 * from several places record where they came from on a branch stack, so MoveBackward can return
 * there. Entering a level runs a frame-by-frame asset pipeline that waits on async tile and tuning
 * loads, and returning to the menus passes through a loading-frontend state that releases those
 * assets. Popups, hints, tutorials and overlays are loaded on demand from Resources and share the
 * _isPaused flag with the pause, continue and freefloat states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only one instance survives Awake, and GetInstance hands it to screens and gameplay code, which
/// call back into its public Load, Unload and Move methods. None of the state handlers is called
/// directly in this class; states change only by assigning currentState.
/// </summary>
public class UIController : FiniteStateMachine<UIController.State> {
    /// <summary>
    /// Invalid is what PopBranch returns when the branch stack is empty, and no handler in this
    /// class is named for it.
    /// </summary>
    public enum State {
        InBoot,
        InTitle,
        InWorldSelect,
        InLevelSelect,
        InLoadingGame,
        InGame,
        InPause,
        InFreefloat,
        InLoadingFrontend,
        InOptions,
        InLanguage,
        InControls,
        InCredits,
        InCharacter,
        InCompletion,
        InGachaEndLevel,
        InGachaPopup,
        InEditor,
        InStore,
        InStats,
        InPrizes,
        InVideo,
        InContinue,
        InWorldComplete,
        InSpinner,
        Invalid
    };

    public const int NumSampleLevels = 3;
    /// <summary>
    /// Inspector references: the fade scrim must carry a ScreenScrim, goLoadProgress is shown while
    /// the loading animation runs, trLoadProgressSpinner is the transform it turns, and
    /// goEditorCamera is destroyed in Awake.
    /// </summary>
    public GameObject goFadeScrim = null;
    public GameObject goLoadProgress = null;
    public Transform trLoadProgressSpinner = null;
    public GameObject goEditorCamera = null;

    /// <summary>
    /// Steps are taken by adding one to the current value, so the declared order is the load order.
    /// FINISHED is -1 so that it sits outside that run. LOADING_TUNING_ERROR has no case in the
    /// pump, so reaching it only costs one frame.
    /// </summary>
    enum AssetLoadingSteps {
        NOT_STARTED = 0,
        LOADING_TUNING,
        LOADING_TUNING_ERROR,
        LOADING_TILES,
        LOADING_DECORATIONS,
        LOADING_LEVEL,
        LOADING_UI,
        LOADING_TUTOR,
        FADE_TO_BLACK,
        FINISHED = -1
    };
    /// <summary>
    /// Starts as FINISHED so nothing loads until InitializeGameAssetsLoading resets it to
    /// NOT_STARTED; OnNetworkError also resets it.
    /// </summary>
    AssetLoadingSteps   _assetLoadingStep = AssetLoadingSteps.FINISHED;

    /// <summary>
    /// Set by the first UIController to run Awake; any later one destroys its own GameObject.
    /// </summary>
    private static UIController _instance = null;

    /// <summary>
    /// The state InLoadingFrontend moves to on its next MoveForward; every route into
    /// InLoadingFrontend sets it first.
    /// </summary>
    private State   stateAfterLoading;
    /// <summary>
    /// The camera that pans between menu targets and the player; GetCameraController returns it to
    /// other code.
    /// </summary>
    public CameraController BackgroundCamera;

    /// <summary>
    /// Both cameras are found by GameObject name in Start, and the coordinate conversions near the
    /// end of the class use them.
    /// </summary>
    Camera _gameCamera = null;
    UICamera _UICamera = null;


    // UI Roots
    public UIPanel  RootPanel;

    // UI Screens
    ScreenScrim     Scrim;

    /// <summary>
    /// Each Prefab/Screen pair holds a loaded resource and its instance under RootPanel. For the
    /// intro overlay, the spinner and the tutorial overlay, the prefab field doubles as an
    /// already-loaded flag, so their Unload methods null it to let the next Load run.
    /// </summary>
    GameObject      HUDPrefab;
    GameObject      HUDScreen;

    /// <summary>
    /// The one slot every state's screen uses. LoadScreen overwrites it and UnloadScreen destroys
    /// whatever it holds, so each state's _End calls UnloadScreen to pair with the LoadScreen in
    /// its _Start.
    /// </summary>
    GameObject      CurrentPrefab;
    GameObject      CurrentScreen;

    /// <summary>
    /// Shared by LoadPopup, LoadNetworkPopup, LoadEventPopup and LoadTutorial, so UnloadPopup or
    /// UnloadTutorial destroys whichever of these was loaded last.
    /// </summary>
    GameObject      PopupPrefab;
    GameObject      PopupScreen;

    GameObject      HintPrefab;
    GameObject      HintScreen;

    GameObject      WorldPrefab;
    GameObject      WorldScreen;

    GameObject      UnlockCharacterPrefab;
    GameObject      UnlockCharacterScreen;

    GameObject      UnlockBundlePrefab;
    GameObject      UnlockBundleScreen;

    GameObject      OverlayPrefab;
    GameObject      OverlayScreen;

    GameObject      MTXPrefab;
    GameObject      MTXScreen;

    GameObject      RateThisAppPrefab;
    GameObject      RateThisAppScreen;

    GameObject      ContinuePrefab;
    GameObject      ContinueScreen;

    GameObject      goIntroOverlayPrefab;
    GameObject      goIntroOverlayScreen;

    GameObject      goSpinnerPrefab;
    GameObject      goSpinnerScreen;
    
    GameObject      BackgroundFX;
    GameObject      FrontendBackground;
    GameObject      FrontendBackgroundPrefab;

    /// <summary>
    /// Stored by LoadTutorial and invoked at most once by DismissTutorial.
    /// </summary>
    OnDismissTutorial   TutorialDismissCallback;

    Controller      MainController;
     
    /// <summary>
    /// True while gameplay is halted by pause, freefloat, continue, a hint, the intro overlay or a
    /// level tutorial popup. InPause and CanPause report it, LoadHint will not open while it is
    /// set, and the editor route from InGame requires it to be false.
    /// </summary>
    bool            _isPaused               = false;
    /// <summary>
    /// Held true from LoadTuning until the event refresh completes; the asset pump does not advance
    /// while it is set.
    /// </summary>
    bool            _tuningLoadInProgress   = false;
    /// <summary>
    /// Cleared by myCustomInput whenever the UI camera raises its custom input callback; nothing in
    /// this class sets it to true.
    /// </summary>
    public bool stopAllInputs = false;

    protected UIController() { }

    public static UIController GetInstance() {
        return _instance;
    }

    /// <summary>
    /// A second controller destroys its own GameObject and leaves _instance alone. goEditorCamera
    /// is destroyed in both branches.
    /// </summary>
    protected void Awake() {
        if (_instance != null && _instance != this) {
            Destroy(this.gameObject);
        } else {
            _instance = this;
        }

        Destroy(goEditorCamera);
    }

    /// <summary>
    /// Registered as UICamera.onCustomInput in Start, so any custom input event clears
    /// stopAllInputs.
    /// </summary>
    public void myCustomInput() 
    {
        if(stopAllInputs)
            stopAllInputs = false;
    }

    /// <summary>
    /// The background, scrim, cameras, background effects and branch stack are all set up before
    /// currentState is set to InBoot, because the states that follow load screens, toggle the
    /// background and push onto _branchStack.
    /// </summary>
    protected override void Start() {
        base.Start();

        MainController   = GetComponent<Controller>();

        UICamera.onCustomInput = myCustomInput;

        //start background camera at background
        BackgroundCamera.transform.position = GameObject.Find("CameraPanTarget_Title").transform.position;
        // Loads the background for the first world and leaves it inactive until ShowBackground; a
        // later world is swapped in through SwitchBackgroundForWorld.
        _LoadBackgroundForWorld("JG_JapaneseGarden");

        //set up fade scrim script to control fading
        Scrim = goFadeScrim.GetComponent<ScreenScrim>();
        // The scrim starts clear so the first screen shows without a fade.
        Scrim.SetToClear();

        // Hides the progress indicator in case it was left active in the scene.
        StopLoadingAnimation();

        GameObject tempGO = GameObject.Find("Level...");

        tempGO = GameObject.Find("Main Camera");
        _gameCamera = tempGO.GetComponent<Camera>();

        tempGO = GameObject.Find("Camera (HUD)");
        _UICamera = tempGO.GetComponent<UICamera>();
        // Multi-touch stays off in menus. InGame_Start and Resume turn it on, and InGame_End and
        // InContinue_Start turn it off again.
        _UICamera.allowMultiTouch = false;

        BackgroundFX = GameObject.Find("UIFX");

        // A capacity of 3 is only a starting size; the list grows as branches nest.
        _branchStack = new List<State>(3);

        // kick the UI controller off by putting it into the boot state.
        currentState = State.InBoot;
        
        // Network failures reported through Rest come back to OnNetworkError.
        Rest.ErrorCallback = OnNetworkError;
    }
    
    #region Game Assets Loading State
    /// <summary>
    /// Setting NOT_STARTED (0) makes the first pump step LOADING_TUNING.
    /// </summary>
    void    InitializeGameAssetsLoading() {
        _assetLoadingStep = AssetLoadingSteps.NOT_STARTED;
    }
    /// <summary>
    /// Advances at most one step per call, and only when neither an async tile load nor a tuning
    /// refresh is pending, so a step that starts async work holds the pipeline until that work
    /// ends. Trace from NOT_STARTED: 1 loads tuning, 2 (LOADING_TUNING_ERROR) matches no case, 3
    /// loads common tiles, 4 decorations, 5 the level, 6 the HUD and intro overlay, 7 camera bounds
    /// and pan, and 8 stops the spinner, fades in and sets FINISHED. That takes at least eight
    /// eligible calls.
    /// </summary>
    void    ProcessGameAssetsLoading() {
        if (false == TileTypes.asyncLoadInProgress &&
            false == _tuningLoadInProgress)
        {
            // Enum arithmetic: adding one moves to the next declared value.
            _assetLoadingStep = _assetLoadingStep + 1;
            switch (_assetLoadingStep) {
                case AssetLoadingSteps.LOADING_TUNING:
                    LoadTuning();
                    break;
                case AssetLoadingSteps.LOADING_TILES: {
                        // The common tile set depends on both the current world and the current
                        // level flow.
                        LevelFlow       flow = MainController.GetLevelFlow();
                        string          world = MainController.GetWorld();
                        TileTypes.LoadCommonTileAssets(world, flow);
                    }
                    break;
                case AssetLoadingSteps.LOADING_DECORATIONS:
                    TileTypes.LoadTileDecorationAssets();
                    break;
                case AssetLoadingSteps.LOADING_LEVEL:
                    MainController.LoadCurrentLevel();
                    break;
                case AssetLoadingSteps.LOADING_UI:
                    // LoadIntroOverlay pauses time, so the loaded level waits behind the intro
                    // overlay.
                    LoadHUD();
                    LoadIntroOverlay();
                    break;
                case AssetLoadingSteps.LOADING_TUTOR:
                    SetupGameCamera();
                    break;
                case AssetLoadingSteps.FADE_TO_BLACK:
                    StopLoadingAnimation();
                    FadeFromBlack();
                    // Without this the step would keep counting past the last case and never reach
                    // FINISHED, which InLoadingGame_Update checks to know loading is done.
                    _assetLoadingStep = AssetLoadingSteps.FINISHED;
                    break;

            }
        }
    }
    /// <summary>
    /// For the EventDungeon flow the flag stays set until EventManager's refresh callback clears
    /// it, which holds the pump at its next step. For any other flow tuning needs no work and the
    /// flag clears at once.
    /// </summary>
    void    LoadTuning() {
        _tuningLoadInProgress = true;
        
		if("EventDungeon" == MainController.GetLevelFlow().name) {
			EventManager.GetInstance().Refresh(time => {
                _tuningLoadInProgress = false;
			});
		} else {
            _tuningLoadInProgress = false;
        }
    }
    /// <summary>
    /// GetLevelBounds fills both corners through ref, and the camera is limited to those bounds
    /// before it pans to the player.
    /// </summary>
    void    SetupGameCamera() {
        Vector2	UL, LR;
        UL = new Vector2();
        LR = new Vector2();
        MainController.GetGameController().GetLevelBounds(ref UL, ref LR);
        BackgroundCamera.SetLevelBounds(UL, LR);

        BackgroundCamera.StartPan(PanTarget.Player);
    }
    /// <summary>
    /// Undoes the load path. The UI goes first, then the level is deinitialised and the game
    /// controller disabled before the tile and decoration assets are released. Last, the menu
    /// background and level-select pan return and the current screen is destroyed.
    /// </summary>
    void    UnloadGameAssets() {
        UnloadHUD();
        UnloadTutorialOverlay();
        MainController.GetGameController().DeinitLevel();
        MainController.GetGameController().enabled = false;

        TileTypes.UnloadAllTileAssets();
        TileTypes.UnloadAllDecorationAssets();
        ShowBackground();
        BackgroundCamera.StartPan(PanTarget.LevelSelect);
        UnloadScreen();
    }
    #endregion
    #region Fade State
    public  delegate    void    FadeCallback();
    /// <summary>
    /// Holds one pending callback at a time: starting a new fade replaces any callback that has not
    /// run yet, without calling it.
    /// </summary>
    FadeCallback    fadeCallback;
    
    /// <summary>
    /// Inputs are disabled here, and FadeFromBlack does not turn them back on; the _Start handlers
    /// that call InputCtrl.EnableInputs, or OnNetworkError, do that.
    /// </summary>
    public  void    FadeToBlack(FadeCallback fadeCompleted=null) {
        InputCtrl.DisableInputs();
        fadeCallback = fadeCompleted;
        Scrim.FadeToBlack();
    }
    public  void    FadeFromBlack(FadeCallback fadeCompleted=null) {
        fadeCallback = fadeCompleted;
        Scrim.FadeFromBlack();
    }
    /// <summary>
    /// The field is cleared before the call, so a callback that starts another fade keeps the new
    /// callback it sets.
    /// </summary>
    public  void    EndFade() {
        FadeCallback     callback = fadeCallback;
        fadeCallback = null;
        if (null != callback) {
            callback();
        }
    }
    #endregion
    #region Boot State
    /// <summary>
    /// Boot does no work of its own and hands over to the title right away.
    /// </summary>
    void    InBoot_Start() {
        currentState = State.InTitle;

        InputCtrl.EnableInputs();
    }
    #endregion

    #region Title State
    void    InTitle_Start() {
        SoundManager.PlayMusic(SoundManager.Music.MENU);
        LoadScreen("Title Screen");

        InputCtrl.EnableInputs();
    }
    void    InTitle_End() {
        UnloadScreen();
    }
    #endregion

    #region World Select State
    /// <summary>
    /// The background is shown here because the level-loading path hides it.
    /// </summary>
    void    InWorldSelect_Start() {
        LoadScreen("WorldSelect Screen");
        ShowBackground();
        BackgroundCamera.StartPan(PanTarget.WorldSelect, true);

        InputCtrl.EnableInputs();
    }
    void    InWorldSelect_End() {
        UnloadScreen();
    }
    #endregion

    #region World Complete State
    /// <summary>
    /// Reached through InLoadingFrontend after the "firstwin" route from InCompletion.
    /// </summary>
    void    InWorldComplete_Start() {
        LoadScreen("WorldComplete Screen");
        ShowBackground();
        FadeFromBlack();
        
        InputCtrl.EnableInputs();
    }
    void    InWorldComplete_End() {
        UnloadScreen();
    }
    #endregion

    #region Level Select State
    /// <summary>
    /// The EventDungeon flow gets its own level-select prefab; the same name check picks variants
    /// for pause, continue, tuning and the network check while loading.
    /// </summary>
    void    InLevelSelect_Start() {
		if("EventDungeon" == MainController.GetLevelFlow().name) {
			LoadScreen("Event - LevelSelect Screen");
		} else {
			LoadScreen("LevelSelect Screen");
		}
        ShowBackground();
        BackgroundCamera.StartPan(PanTarget.LevelSelect, true);

        InputCtrl.EnableInputs();
    }
    void    InLevelSelect_End() {
        UnloadScreen();
    }
    #endregion

    #region Loading Game State
    /// <summary>
    /// Both in-progress flags are cleared so that one left set by an interrupted load cannot hold
    /// up the new pump. InitializeGameAssetsLoading then arms the pipeline that
    /// InLoadingGame_Update drives.
    /// </summary>
    void    InLoadingGame_Start() {
        StartLoadingAnimation();
        
        HideBackground();
        SoundManager.PlayMusic(SoundManager.Music.START_GAME);

        TileTypes.asyncLoadInProgress   = false;
        _tuningLoadInProgress           = false;
        InitializeGameAssetsLoading();
    }
    /// <summary>
    /// While the EventDungeon flow is offline, the first frame shows the network popup and refunds
    /// one energy. scVars.bNetworkErrorPopupVisible stops later frames from repeating this; they
    /// call InLoadingGame_Error(true), which does nothing. Loading still continues in the same
    /// frame either way.
    /// </summary>
    void    InLoadingGame_Update() {
        if("EventDungeon" == MainController.GetLevelFlow().name 
           && !scNetConnetced.GetState()) {
            if(!scVars.bNetworkErrorPopupVisible) {
                scVars.bNetworkErrorPopupVisible = true;
                // The inventory is found by scene path each time this branch runs.
                GameObject.Find("/Inventory").GetComponent<Inventory>().AddItem(TileId.Energy, 1); // Add the energy back
                GetInstance().LoadNetworkPopup("STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null,
                                               InLoadingGame_Error);
            } else {
                InLoadingGame_Error(true);
            }
        }
        // Once FINISHED, the state moves on only after the scrim fade ends; an empty route takes
        // InLoadingGame to InGame.
        if (_assetLoadingStep != AssetLoadingSteps.FINISHED) {
            ProcessGameAssetsLoading();
        } else if (!Scrim.IsFading()) {
            MoveForward(string.Empty);
        }
    }
    /// <summary>
    /// The camera is set up again here, after the pump's camera step has already done so once.
    /// </summary>
    void    InLoadingGame_End() {
        StartGame();
    }

    /// <summary>
    /// Only a false result acts. It clears the popup flag so the popup can show again and takes the
    /// "title" route, which deinitialises the level and goes through the frontend load to
    /// InWorldSelect.
    /// </summary>
    void    InLoadingGame_Error(bool bResult) {
        if(false == bResult) {
            scVars.bNetworkErrorPopupVisible = false;
            MoveForward("title");
        }
    }

    /// <summary>
    /// Unpauses and releases the game assets; the state then lasts for one update.
    /// </summary>
    void    InLoadingFrontend_Start() {
        _isPaused = false;
        StartLoadingAnimation();
        UnloadGameAssets();
        
    }
    /// <summary>
    /// Moves on at once to stateAfterLoading.
    /// </summary>
    void    InLoadingFrontend_Update() {
        MoveForward(string.Empty);
    }
    /// <summary>
    /// Leaving the loading state hides the spinner and fades in the screen it moves to.
    /// </summary>
    void    InLoadingFrontend_End() {
        StopLoadingAnimation();
        FadeFromBlack();
    }

    /// <summary>
    /// The camera is bounded and panned, the game controller prepares, and only then is it enabled
    /// so its updates start; _isPaused is cleared last.
    /// </summary>
    void    StartGame() {
        SetupGameCamera();
        MainController.GetGameController().ReadyToStart();
        MainController.GetGameController().enabled = true;

        _isPaused = false;
    }

    /// <summary>
    /// An empty name means the level has no tutorial of that kind. A tutorial popup sets _isPaused
    /// here, while LoadTutorial itself only pauses time. The overlay loads independently of the
    /// popup.
    /// </summary>
    public void LoadTutorialPopupForLevel() {
        if (MainController.GetLevelTutorial() != string.Empty) {
            LoadTutorial(MainController.GetLevelTutorial(), null);
            _isPaused = true;
        }
        if (MainController.GetLevelTutorialOverlay() != string.Empty) {
            LoadTutorialOverlay(MainController.GetLevelTutorialOverlay());
        }
    }

    #endregion

    #region Game State
    void    InGame_Start() {
        _UICamera.allowMultiTouch = true;
        InputCtrl.EnableInputs();
    }

    /// <summary>
    /// Example: with 0 tokens the route is "results" (InCompletion), and with any tokens it is
    /// "gacha" (InGachaEndLevel). Only InGame maps those two routes.
    /// </summary>
    public void FinishLevel() {
        if (GachaManager.GetInstance().TotalTokens() == 0) {
            // Skip the gacha screen if they have no tokens
            MoveForward("results");
        } else {
            MoveForward("gacha");
        }
        BackgroundCamera.ZoomOutInstant();
    }

    void    InGame_End() {
        _UICamera.allowMultiTouch = false;
    }
    #endregion

    #region Pause State
    void    InPause_Start() {
		if("EventDungeon" == MainController.GetLevelFlow().name) {
			LoadScreen("Event - Pause Screen");
		} else {
			LoadScreen("Pause Screen");
		}
        InputCtrl.EnableInputs();
    }
    void    InPause_End() {
        UnloadScreen();
    }
    #endregion

    #region Freefloat State
    /// <summary>
    /// Hides the HUD and tutorial overlay, opens the freefloat screen and freezes time;
    /// InFreefloat_End undoes these in reverse order.
    /// </summary>
    void    InFreefloat_Start() {
        HideHUD();
       

        HideOverlay();
        
        LoadScreen("Freefloat Screen");
        MainController.PauseTime();
        _isPaused = true;

        InputCtrl.EnableInputs();

    }

    void    InFreefloat_End() {
        MainController.ResumeTime();
        _isPaused = false;
        UnloadScreen();
        ShowOverlay();
        ShowHUD();

    }
    #endregion





    #region Completion State

    /// <summary>
    /// The results screen is loaded first because SetStats is called on the ScreenResults of the
    /// CurrentScreen that LoadScreen just created.
    /// </summary>
    void    InCompletion_Start() {

        HideHUD();
        UnloadTutorialOverlay();
        LoadScreen("Results Screen");
        ShowBackground();
        BackgroundCamera.StartPan(PanTarget.LevelSelect, false);
        
        bool                won;
        int                 stars;
        int                 score;
        int                 highscore;
        int                 tokens;
        string              unlock;
        int                 whichLevel;
        bool                worldComplete;
        bool                lastLevel;
        bool                firstWin;
        
        won         = MainController.GetGameController().WonLevel();
        stars       = MainController.GetGameController().GetStars();
        score       = MainController.GetGameController().GetScore();
        highscore   = MainController.GetGameController().GetHighScore();
        tokens      = MainController.GetGameController().GetTokens();
        unlock      = MainController.GetGameController().NewWorldUnlocked();
        whichLevel  = MainController.GetLevel();
        lastLevel   = MainController.IsLastLevel();
        // worldComplete starts out equal to whether this is the last level.
        worldComplete = lastLevel;
        firstWin    = MainController.GetGameController().IsFirstWin();

        ScreenResults   script = CurrentScreen.GetComponent<ScreenResults>();

        WorldsInfo      worldInfo       = WorldsInfo.Load();
		string          caveName        = MainController.GetCave();
		CaveInfo        caveInfo        = worldInfo.GetCaveInfo(caveName);
		// Example: in a paid cave not yet purchased, whichLevel 2 or higher sets worldComplete
		// even when lastLevel is false. In a free or purchased cave only lastLevel counts.
		bool            paidNotUnlocked = CaveInfo.IsPaidUnlock(caveInfo.type) && false == WorldsInfo.IsPurchased(caveName);
		if(paidNotUnlocked && whichLevel >= 2) {
            worldComplete = true;
        }

        script.SetStats(caveInfo, won, whichLevel, stars, score, highscore, tokens, unlock, worldComplete, lastLevel, firstWin);

        FadeFromBlack();

        InputCtrl.EnableInputs();
    }
    void    InCompletion_End() {
        UnloadScreen();
    }
    #endregion
    #region Gacha Completion state
    /// <summary>
    /// Uses the same prefab as InGachaPopup, but this path comes from a finished level, so it also
    /// hides the HUD and tutorial overlay, shows the background and fades in.
    /// </summary>
    void    InGachaEndLevel_Start() {
        HideHUD();
        UnloadTutorialOverlay();
        LoadScreen("Gacha Screen");
        ShowBackground();
        BackgroundCamera.StartPan(PanTarget.LevelSelect, false);

        FadeFromBlack();

        InputCtrl.EnableInputs();
    }
    void    InGachaEndLevel_End() {
        UnloadScreen();
    }
    #endregion

    #region Gacha Popup
    /// <summary>
    /// Opened from the menus; any route not listed for it in MoveForward, and MoveBackward, pop
    /// back to where it was opened.
    /// </summary>
    void    InGachaPopup_Start() {
        LoadScreen("Gacha Screen");
        InputCtrl.EnableInputs();
    }
    void    InGachaPopup_End() {
        UnloadScreen();
    }
    #endregion

    #region Character State
    void    InCharacter_Start() {
        LoadScreen("Character Screen");

        InputCtrl.EnableInputs();
    }
    void    InCharacter_End() {
        UnloadScreen();
    }
    #endregion
    #region Options State
    void    InOptions_Start() {
        LoadScreen("Options Screen");

        InputCtrl.EnableInputs();
    }
    void    InOptions_End() {
        UnloadScreen();
    }
    #endregion
    #region Language State
    void    InLanguage_Start() {
        LoadScreen("Language Screen");

        InputCtrl.EnableInputs();
    }
    void    InLanguage_End() {
        UnloadScreen();
    }
    #endregion
    #region Controls State
    void    InControls_Start() {
        LoadScreen("Control Screen");

        InputCtrl.EnableInputs();
    }
    void    InControls_End() {
        UnloadScreen();
    }
    #endregion
    #region Credits State
    void    InCredits_Start() {
        LoadScreen("Credits Screen");
        InputCtrl.EnableInputs();
    }
    void    InCredits_End() {
        UnloadScreen();
    }
    #endregion

    #region Store State
    void    InStore_Start() {
        LoadScreen("Store Screen");

        InputCtrl.EnableInputs();
    }
    void    InStore_End() {
        UnloadScreen();
    }
    #endregion

    #region Stats State
    void    InStats_Start() {
        LoadScreen("Stats Screen");

        InputCtrl.EnableInputs();
    }
    void    InStats_End() {
        UnloadScreen();
    }
    #endregion

    #region Prizes State
    void    InPrizes_Start() {
        LoadScreen("Prizes Screen");

        InputCtrl.EnableInputs();
    }
    void    InPrizes_End() {
        UnloadScreen();
    }
    #endregion

    #region Video State
    void    InVideo_Start() {
        LoadScreen("VideoPlayer Screen");

        InputCtrl.EnableInputs();
    }
    void    InVideo_End() {
        UnloadScreen();
    }

    #endregion

    #region Spinner State
    void    InSpinner_Start() {
        LoadScreen("Spinner Overlay");

        InputCtrl.EnableInputs();
    }
    void    InSpinner_End() {
        UnloadScreen();
    }
    #endregion

    #region Continue State
    /// <summary>
    /// Time is paused here and again in LoadContinue, and on exit it is resumed twice, through
    /// InContinue_End and UnloadContinue.
    /// </summary>
    void    InContinue_Start() {
        _UICamera.allowMultiTouch = false;
        InputCtrl.EnableInputs();
        MainController.PauseTime();
        LoadContinue();
    }

    void    InContinue_End() {
        MainController.ResumeTime();
        UnloadContinue();
    }

    #endregion

    #region Pausing

    /// <summary>
    /// Only InGame maps "pause". From any other state, time is still paused and _isPaused set, but
    /// the state stays the same.
    /// </summary>
    public void Pause() {
        MainController.PauseTime();
        _isPaused = true;
        MoveForward("pause");
    }

    /// <summary>
    /// With bResumeTime false, the game stays frozen and _isPaused stays set while the state steps
    /// back, for example from InPause to InGame. Multi-touch is turned on after the step whatever
    /// state is reached.
    /// </summary>
    public void Resume(bool bResumeTime = true) {
        if(bResumeTime) {
            MainController.ResumeTime();
            _isPaused = false;
        }
        MoveBackward();
        _UICamera.allowMultiTouch = true;


    }

    #endregion

    #region Load Intro Overlay
    /// <summary>
    /// Anchors the screen's root widget to RootPanel's transform; a screen whose root has no
    /// UIWidget is left as it was created.
    /// </summary>
    void AnchorScreenToRoot(GameObject screen)
    {
        UIWidget widget = screen.GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.SetAnchor(RootPanel.transform);
        }
    }
        
    /// <summary>
    /// True only between LoadIntroOverlay and UnloadIntroOverlay. It blocks CanPause, and the
    /// "title" routes from InGame and InLoadingGame unload the overlay when it is set.
    /// </summary>
    bool                bIntroOverlayIsVisible = false;
    
    /// <summary>
    /// Pausing happens on every call, but the prefab check builds only one overlay until
    /// UnloadIntroOverlay clears goIntroOverlayPrefab. The overlay gets the level, this controller,
    /// and the intro stars and score.
    /// </summary>
    public void LoadIntroOverlay() {
        _isPaused = true;
        MainController.PauseTime();
        bIntroOverlayIsVisible = true;
        if (null == goIntroOverlayPrefab) {
            goIntroOverlayPrefab = (GameObject)Resources.Load("UI/Prefabs/LevelIntro Overlay", typeof(GameObject));
            goIntroOverlayScreen = NGUITools.AddChild(RootPanel.gameObject, goIntroOverlayPrefab);
            AnchorScreenToRoot(goIntroOverlayScreen);
            int     starsEarned = MainController.GetGameController().GetIntroStars();
            int     score       = MainController.GetGameController().GetIntroScore();
            goIntroOverlayScreen.GetComponent<ScreenIntroOverlay>().Init(MainController.GetGameController().GetLevel(), this, starsEarned, score);
        }
    }

    /// <summary>
    /// After unpausing, it opens any tutorial popup and overlay for the level, so tutorials come
    /// after the intro.
    /// </summary>
    public void UnloadIntroOverlay() {
        _isPaused = false;
        MainController.ResumeTime();
        bIntroOverlayIsVisible = false;
        Destroy(goIntroOverlayScreen);
        goIntroOverlayPrefab = null;

        LoadTutorialPopupForLevel();
    }

    #endregion
    #region Spinner Screen
    /// <summary>
    /// Guarded like the intro overlay: a second call before UnloadSpinner does nothing. InSpinner
    /// loads the same prefab into CurrentScreen instead.
    /// </summary>
    public void LoadSpinner() {
        if (null == goSpinnerPrefab) {
            goSpinnerPrefab = (GameObject)Resources.Load("UI/Prefabs/Spinner Overlay", typeof(GameObject));
            goSpinnerScreen = NGUITools.AddChild(RootPanel.gameObject, goSpinnerPrefab);
            AnchorScreenToRoot(goSpinnerScreen);
        }
    }
    public void UnloadSpinner() {
        Destroy(goSpinnerScreen);
        goSpinnerPrefab = null;
    }
    #endregion

    #region HUD functions

    /// <summary>
    /// The HUD is handed to the game controller, which destroys it; UnloadHUD only drops this
    /// class's reference.
    /// </summary>
    void    LoadHUD() {
        HUDPrefab = (GameObject)Resources.Load("UI/Prefabs/HUD Screen", typeof(GameObject));
        HUDScreen  = NGUITools.AddChild(RootPanel.gameObject, HUDPrefab);
        AnchorScreenToRoot(HUDScreen);

        MainController.GetGameController().SetHUD(HUDScreen);
        ShowHUD();
    }

    void    UnloadHUD() {
        HUDScreen  = null;
        MainController.GetGameController().DestroyHUD();
    }

    /// <summary>
    /// Does nothing when no HUD exists, as in the menus.
    /// </summary>
    void    ShowHUD() {
        if(null != HUDScreen) {
            HUDScreen.SetActive(true);
        }
    }

    void    HideHUD() {
        if(null != HUDScreen) {
            HUDScreen.SetActive(false);
        }
    }
    /// <summary>
    /// Returns null when no HUD is loaded.
    /// </summary>
    public  ScreenHUD   GetHud() {
        if (null != HUDScreen) {
            return HUDScreen.GetComponent<ScreenHUD>();
        }
        return null;
    }
    #endregion

    #region Screen functions

    /// <summary>
    /// The path is "UI/Prefabs/" plus the given prefab name.
    /// </summary>
    void    LoadScreen(string prefab) {
        CurrentPrefab = (GameObject)Resources.Load("UI/Prefabs/" + prefab, typeof(GameObject));
        CurrentScreen  = NGUITools.AddChild(RootPanel.gameObject, CurrentPrefab);
        AnchorScreenToRoot(CurrentScreen);
    }

    /// <summary>
    /// Clearing CurrentPrefab leaves CurrentScreen referring to the destroyed object, which Unity
    /// compares equal to null.
    /// </summary>
    void    UnloadScreen() {
        Destroy(CurrentScreen);
        CurrentPrefab = null;
    }
    #endregion

    #region Popup functions

    // This function is to be used to access a popup from outside UIController
    public Transform    LoadPopup(string title, string message, string yes, string no, GenPop.GenPopCallback callback, bool bLocalize=true) {
        // Builds the general popup, passes the texts, localisation flag and callback to GenPop,
        // and returns the popup's transform.
        PopupPrefab = (GameObject)Resources.Load("UI/Prefabs/Gen Popup", typeof(GameObject));
        PopupScreen  = NGUITools.AddChild(RootPanel.gameObject, PopupPrefab);
        AnchorScreenToRoot(PopupScreen);
        GenPop  popup = PopupScreen.GetComponent<GenPop>();
        popup.SetPopup(title, message, yes, no, bLocalize);
        popup.SetCallback(callback);
        return PopupScreen.transform;
    }

    // This function is to be used to access a popup from outside UIController
    public Transform    LoadNetworkPopup(string title, string message, string yes, string no, GenPop.GenPopCallback callback, bool bLocalize=true) {
        PopupPrefab = (GameObject)Resources.Load("UI/Prefabs/Event Network Popup", typeof(GameObject));
        PopupScreen  = NGUITools.AddChild(RootPanel.gameObject, PopupPrefab);

        // Widget depths are raised by 3000 so this popup draws above screens already under
        // RootPanel.
        NGUITools.AdjustDepth(PopupScreen, 3000);
        AnchorScreenToRoot(PopupScreen);
        GenPop  popup = PopupScreen.GetComponent<GenPop>();
        popup.SetPopup(title, message, yes, no, bLocalize);
        popup.SetCallback(callback);
        return PopupScreen.transform;
    }
    
    // This function is to be used to access a popup from outside UIController
    public Transform    LoadEventPopup(string title, string message, string yes, string no, GenPop.GenPopCallback callback, bool bLocalize=true) {
        // Uses the same prefab as LoadPopup, with the raised depth of LoadNetworkPopup.
        PopupPrefab = (GameObject)Resources.Load("UI/Prefabs/Gen Popup", typeof(GameObject));
        PopupScreen  = NGUITools.AddChild(RootPanel.gameObject, PopupPrefab);
        
        NGUITools.AdjustDepth(PopupScreen, 3000);
        AnchorScreenToRoot(PopupScreen);
        GenPop  popup = PopupScreen.GetComponent<GenPop>();
        popup.SetPopup(title, message, yes, no, bLocalize);
        popup.SetCallback(callback);
        return PopupScreen.transform;
    }

    // This function is to be used to access a popup from outside UIController
    public void     UnloadPopup() {
        // Destroys whatever the shared popup slot holds, including a tutorial popup.
        Destroy(PopupScreen);
        PopupPrefab = null;
    }
    #endregion

    #region Hint functions

    // This function is to be used to access hint from outside UIController
    public void LoadHint() {
        // A hint cannot open on top of any other pause; the call is then ignored. UnloadHint
        // resumes time and clears _isPaused whatever else is open.
        if(false == _isPaused) {    
            MainController.PauseTime();
            _isPaused = true;

            HintPrefab = (GameObject)Resources.Load("UI/Prefabs/HintPopup", typeof(GameObject));
            HintScreen = NGUITools.AddChild(RootPanel.gameObject, HintPrefab);
            AnchorScreenToRoot(HintScreen);
        }
    }

    // This function is to be used to access hint from outside UIController
    public void     UnloadHint() {
        Destroy(HintScreen);
        HintPrefab = null;
        MainController.ResumeTime();
        _isPaused = false;
    }

    #endregion

    #region World Info functions

    // This function is to be used to access popup from outside UIController
    public Transform     LoadWorldInfo(CaveInfo info, bool locked, string charmToUnlock, int required, int collected, IWorldPanel target) {
        IWorldInfo       infoPopup;
        // The EventDungeon cave gets a different prefab and component. Both are used through
        // IWorldInfo, and SetWorld runs before the screen is anchored.
        if("EventDungeon" == info.name) {
            WorldPrefab    = (GameObject)Resources.Load("UI/Prefabs/Event - WorldInfo",    typeof(GameObject));
            WorldScreen    = NGUITools.AddChild(RootPanel.gameObject, WorldPrefab);
            infoPopup       = WorldScreen.GetComponent<EventWorldInfo>();
        } else {
            WorldPrefab    = (GameObject)Resources.Load("UI/Prefabs/WorldInfo",    typeof(GameObject));
            WorldScreen    = NGUITools.AddChild(RootPanel.gameObject, WorldPrefab);
            infoPopup       = WorldScreen.GetComponent<WorldInfo>();
        }
        infoPopup.SetWorld(info, locked, charmToUnlock, required, collected, target);
        AnchorScreenToRoot(WorldScreen);
        
        return WorldScreen.transform;
    }

    // This function is to be used to access popup from outside UIController
    public void     UnloadWorldInfo() {
        Destroy(WorldScreen);
        WorldPrefab = null;
    }
    #endregion

    #region MTX
    /// <summary>
    /// Callers open and close this themselves; this class does not pause or check the state for it.
    /// </summary>
    public void     LoadMTX() {
        MTXPrefab           = (GameObject)Resources.Load("UI/Prefabs/MTX",    typeof(GameObject));
        MTXScreen           = NGUITools.AddChild(RootPanel.gameObject, MTXPrefab);
        AnchorScreenToRoot(MTXScreen);
    }
    public void     UnloadMTX() {
        Destroy(MTXScreen);
        MTXPrefab = null;
    }
    #endregion
    #region Unlock Character functions

    // This function is to be used to access popup from outside UIController
    public void     LoadUnlockCharacter(string characterID, string charm) {
        UnlockCharacterPrefab = (GameObject)Resources.Load("UI/Prefabs/Unlock Character",    typeof(GameObject));
        UnlockCharacterScreen = NGUITools.AddChild(RootPanel.gameObject, UnlockCharacterPrefab);
        AnchorScreenToRoot(UnlockCharacterScreen);
        UnlockCharacter script = UnlockCharacterScreen.GetComponent<UnlockCharacter>();

        script.SetInfo(characterID, charm);
    }

    // This function is to be used to access popup from outside UIController
    public void     UnloadUnlockCharacter() {
        Destroy(UnlockCharacterScreen);
        UnlockCharacterPrefab = null;
    }
    #endregion

    #region Unlock Bundle functions

    // This function is to be used to access popup from outside UIController
    public void     LoadUnlockBundle(string bundleID, string charm) {
        UnlockBundlePrefab = (GameObject)Resources.Load("UI/Prefabs/Event - Unlock Bundle",    typeof(GameObject));
        UnlockBundleScreen = NGUITools.AddChild(RootPanel.gameObject, UnlockBundlePrefab);
        AnchorScreenToRoot(UnlockBundleScreen);
        UnlockBundle script = UnlockBundleScreen.GetComponent<UnlockBundle>();

        script.SetInfo(bundleID, charm);
    }

    // This function is to be used to access popup from outside UIController
    public void     UnloadUnlockBundle() {
        Destroy(UnlockBundleScreen);
        UnlockBundlePrefab = null;
    }
    #endregion

    #region Rate This App functions
    public Transform     LoadRateThisApp() {
        RateThisAppPrefab           = (GameObject)Resources.Load("UI/Prefabs/Rate This App", typeof(GameObject));
        RateThisAppScreen           = NGUITools.AddChild(RootPanel.gameObject, RateThisAppPrefab);
        AnchorScreenToRoot(RateThisAppScreen);
        return RateThisAppScreen.transform;
    }

    public void     UnloadRateThisApp() {
        Destroy(RateThisAppScreen);
        RateThisAppPrefab = null;
    }
    #endregion

    #region Continue functions

    public void LoadContinue() {
        // died is true when time remains, so false means the timer ran out; the value goes to the
        // continue popup as its cause-of-death flag.
        bool            died = GameController.GetInstance().GetTimeLeft() > 0;

		// SetCauseOfDeath is called on the loaded prefab's component before AddChild creates the
		// instance, whereas LoadEventContinue sets up the instance itself.
		if("EventDungeon" == MainController.GetLevelFlow().name) {
			ContinuePrefab              = (GameObject)Resources.Load("UI/Prefabs/Event - Continue",    typeof(GameObject));
            ContinuePrefab.GetComponent<EventContinue>().SetCauseOfDeath(died);
        } else {
			ContinuePrefab              = (GameObject)Resources.Load("UI/Prefabs/Continue",    typeof(GameObject));
            ContinuePrefab.GetComponent<Continue>().SetCauseOfDeath(died);
        }

        ContinueScreen              = NGUITools.AddChild(RootPanel.gameObject, ContinuePrefab);

        AnchorScreenToRoot(ContinueScreen);
      
        MainController.PauseTime();

        _isPaused = true;
    }


    /// <summary>
    /// An energy variant of the continue popup. It uses the continue slot, so UnloadContinue closes
    /// it too.
    /// </summary>
    public void     LoadEventContinue() {
        ContinuePrefab              = (GameObject)Resources.Load("UI/Prefabs/Event - Rockfords",    typeof(GameObject));
        ContinueScreen              = NGUITools.AddChild(RootPanel.gameObject, ContinuePrefab);
        ContinueScreen.GetComponent<EventContinue>().SetNeedMoreEnergy();
        AnchorScreenToRoot(ContinueScreen);
      
        MainController.PauseTime();

        _isPaused = true;
    }

    /// <summary>
    /// Resumes time unconditionally, so closing this also ends any other pause that was active.
    /// </summary>
    public void     UnloadContinue() {
        Destroy(ContinueScreen);
        ContinuePrefab = null;
        MainController.ResumeTime();
        _isPaused = false;
    }

    public  delegate    void OnDismissTutorial ();
    /// <summary>
    /// Opens only while the game controller's StopTime is false; otherwise the callback is not
    /// stored and never runs. It pauses time but leaves _isPaused to the caller.
    /// </summary>
    public void     LoadTutorial(string tutorial, OnDismissTutorial callback) {
        bool        noDeaths = true;
        
        if(noDeaths && false == GameController.GetInstance().StopTime) {
            TutorialDismissCallback = callback;
            MainController.PauseTime();
            PopupPrefab              = (GameObject)Resources.Load("UI/Prefabs/Tutorial Move",    typeof(GameObject));
            PopupScreen              = NGUITools.AddChild(RootPanel.gameObject, PopupPrefab);
            AnchorScreenToRoot(PopupScreen);

            TutorialPopup   popup = PopupScreen.GetComponent<TutorialPopup>();
            popup.StartTutorial(tutorial);
        }
    }

    /// <summary>
    /// DismissTutorial then resumes time, clears _isPaused and runs the stored callback.
    /// </summary>
    public void     UnloadTutorial() {
        Destroy(PopupScreen);
        PopupPrefab = null;
        DismissTutorial();
    }

    /// <summary>
    /// The tutorial name is used as a prefab path under UI/Prefabs. Only one overlay exists at a
    /// time, so later calls are ignored until UnloadTutorialOverlay.
    /// </summary>
    public void LoadTutorialOverlay(string tutorial) {
        bool        noDeaths = true;

        if(noDeaths && null == OverlayPrefab) {
            OverlayPrefab              = (GameObject)Resources.Load("UI/Prefabs/" + tutorial,    typeof(GameObject));
            OverlayScreen              = NGUITools.AddChild(RootPanel.gameObject, OverlayPrefab);
            AnchorScreenToRoot(OverlayScreen);
        }
    }

    /// <summary>
    /// Nulling OverlayScreen makes ResetTutorial, ShowOverlay, HideOverlay, TriggerTutorial and
    /// ResetControllerConfig skip the overlay from then on.
    /// </summary>
    public void     UnloadTutorialOverlay() {
        if(null != OverlayPrefab) {
            Destroy(OverlayScreen);
            OverlayPrefab = null;
            OverlayScreen = null;
        }
    }

    /// <summary>
    /// Calls ResetStep on the overlay's TutorialOverlay; does nothing when no overlay is loaded.
    /// </summary>
    public void     ResetTutorial() {
        if(null != OverlayScreen) {
            TutorialOverlay     tuto = OverlayScreen.GetComponent<TutorialOverlay>();
            tuto.ResetStep();
        }
    }
    /// <summary>
    /// The activeSelf checks mean repeated Show or Hide calls change nothing.
    /// </summary>
    public void     ShowOverlay() {
        if(null != OverlayScreen && false == OverlayScreen.gameObject.activeSelf) {
                OverlayScreen.SetActive(true);
        }
    }
    public void     HideOverlay() {
        if(null != OverlayScreen && OverlayScreen.gameObject.activeSelf) {
                OverlayScreen.SetActive(false);
        }
    }

    /// <summary>
    /// A hidden overlay is shown before it is triggered, so a trigger while freefloat has hidden it
    /// brings it back.
    /// </summary>
    public void     TriggerTutorial() {
        if(null != OverlayScreen) {
            TutorialOverlay     tuto = OverlayScreen.GetComponent<TutorialOverlay>();
            if(null != tuto) {
                ShowOverlay();
                tuto.Trigger();
            }
        }
    }
    #endregion
    #region Background Loading functions
    /// <summary>
    /// Needs both objects: FrontendBackground, created in Start, and BackgroundFX, found by name
    /// there.
    /// </summary>
    public void    ShowBackground() {
        FrontendBackground.SetActive(true);
        BackgroundFX.SetActive(true);
    }

    public void    HideBackground() {
        BackgroundFX.SetActive(false);
        FrontendBackground.SetActive(false);
    }

    /// <summary>
    /// Loads "&lt;world&gt;/Background/UI Background", creates it at the origin and keeps it
    /// inactive until ShowBackground.
    /// </summary>
    void    _LoadBackgroundForWorld(string world) {
        FrontendBackgroundPrefab    = (GameObject)Resources.Load(world + "/Background/UI Background", typeof(GameObject));
        FrontendBackground          = (GameObject)GameObject.Instantiate(FrontendBackgroundPrefab, Vector3.zero, Quaternion.identity);
        FrontendBackground.SetActive(false);
    }

    void    _UnloadBackground() {
        FrontendBackground.SetActive(false);
        Destroy(FrontendBackground);
        FrontendBackgroundPrefab = null;
    }

    /// <summary>
    /// The implicit bool test also treats a destroyed background as absent. The new background
    /// starts hidden even if the old one was showing, so it needs ShowBackground to appear.
    /// </summary>
    public void     SwitchBackgroundForWorld(string world) {
        if (FrontendBackground) {
            _UnloadBackground();
        }
        _LoadBackgroundForWorld(world);
    }
    #endregion

    #region queries
    public  bool    InGame() {
        return currentState == State.InGame;
    }
    /// <summary>
    /// Reports the pause flag, not the InPause state, so it is also true during hints, tutorials,
    /// the intro overlay, freefloat and continue.
    /// </summary>
    public  bool    InPause() {
        return _isPaused;
    }
    /// <summary>
    /// False while paused, during any scrim fade, or while the intro overlay is up.
    /// </summary>
    public  bool    CanPause() {
        return _isPaused == false && false == Scrim.IsFading() && false == bIntroOverlayIsVisible;
    }
    public  bool    InLevelSelect() {
        return currentState == State.InLevelSelect;
    }
    public  bool    InWorldComplete() {
        return currentState == State.InWorldComplete;
    }
    public  State   GetCurrentScreenState() {
        return currentState;
    }
    public  bool    InEditor() {
        return currentState == State.InEditor;
    }
    #endregion
    
    
    #region Branching
    /// <summary>
    /// Each PushBranch records the state being left for a side screen. Example: "options" from
    /// WorldSelect pushes WorldSelect, then "store" from Options pushes Options. Backing out of
    /// Store pops Options, and backing out of Options pops WorldSelect.
    /// </summary>
    List<State>    _branchStack    = null;

    void    PushBranch() {
        _branchStack.Add(currentState);
    }

    /// <summary>
    /// An empty stack returns Invalid instead of throwing.
    /// </summary>
    State   PopBranch() {
        State       state = State.Invalid;
        if (_branchStack.Count == 0) {
        } else {
            state = _branchStack[_branchStack.Count - 1];
            _branchStack.RemoveAt(_branchStack.Count - 1);
        }
        return state;
    }
    #endregion

    /// <summary>
    /// Inputs are disabled first and are turned back on by the _Start handler of the state reached.
    /// If whereTo matches no route for the current state, currentState is unchanged and inputs stay
    /// off. Routes into InLoadingFrontend set stateAfterLoading, and routes to side screens push
    /// the branch stack.
    /// </summary>
    public void MoveForward(string whereTo) {
        InputCtrl.DisableInputs();

        switch (currentState) {
        // Boot and title ignore whereTo.
        case State.InBoot:
            currentState = State.InTitle;
            break;

        case State.InTitle:
            currentState = State.InWorldSelect;
            break;

        case State.InWorldSelect:
            if (whereTo == "options") {
                PushBranch();
                currentState = State.InOptions;
            }
            else if (whereTo == "character") {
                PushBranch();
                currentState = State.InCharacter;
            }
            else if (whereTo == "gacha") {
                PushBranch();
                currentState = State.InGachaPopup;
            }
            else if (whereTo == "store") {
                PushBranch();
                currentState = State.InStore;
            }
            else if (whereTo == "stats") {
                PushBranch();
                currentState = State.InStats;
            }
            // Trigger the Promo Video
            else if (whereTo == "video") {
                PushBranch();
                currentState = State.InVideo;
            }
            // Trigger the Spinner Screen
            else if (whereTo == "spinner") {
                PushBranch();
                currentState = State.InSpinner;
            } 
            else {
                // Any other route, including an empty one, opens level select.
                currentState = State.InLevelSelect;
            }
            break;

        case State.InCharacter:
            if (whereTo == "store") {
                PushBranch();
                currentState = State.InStore;
            } else if (whereTo == "title") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InWorldSelect;
            }
            else if (whereTo == "video") {
                PushBranch();
                currentState = State.InVideo;
            }
            else if (whereTo == "spinner") {
                PushBranch();
                currentState = State.InSpinner;
            }
            else if(whereTo == "store") {
                PushBranch();
                currentState = State.InStore;
            }
            else if(whereTo == "gacha") {
                PushBranch();
                currentState = State.InGachaPopup;
            }
            else if(whereTo == "stats") {
                PushBranch();
                currentState = State.InStats;
            }
            else if(whereTo == "options") {
                PushBranch();
                currentState = State.InOptions;
            }
            break;

        case State.InLevelSelect:
            if (whereTo == "editor") {
                // Creates a blank level before entering the editor; MoveBackward pops back to
                // level select.
                MainController.CreateNewBlankLevel();
                PushBranch();
                currentState = State.InEditor;
            } else if (whereTo == "title") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InWorldSelect;
            }
            else if (whereTo == "video") {
                PushBranch();
                currentState = State.InVideo;
            }
            else if (whereTo == "gacha") {
                PushBranch();
                currentState = State.InGachaPopup;
            }
            else if (whereTo == "character") {
                PushBranch();
                currentState = State.InCharacter;
            }
            else if(whereTo == "options") {
                PushBranch();
                currentState = State.InOptions;
            }
            else if(whereTo == "character") {
                PushBranch();
                currentState = State.InCharacter;
            }
            else if(whereTo == "store") {
                PushBranch();
                currentState = State.InStore;
            }
            else if(whereTo == "stats") {
                PushBranch();
                currentState = State.InStats;
            }
            else if(whereTo == "spinner") {
                PushBranch();
                currentState = State.InSpinner;
            }
            else if (whereTo == "game") {
                // Enters InLoadingGame, which runs the asset pipeline.
                currentState = State.InLoadingGame;
            }
            break;

        case State.InStats:
            if (whereTo == "store") {
                PushBranch();
                currentState = State.InStore;
            } else if (whereTo == "title") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InWorldSelect;
            }
            break;

        case State.InPrizes:
            if (whereTo == "store") {
                PushBranch();
                currentState = State.InStore;
            } else if (whereTo == "title") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InWorldSelect;
            }
            break;

        // The empty route used when loading finishes lands in InGame. "level" and "title" go back
        // through the frontend load, and "title" first deinitialises the level and drops any intro
        // overlay.
        case State.InLoadingGame:
            if (whereTo == "level") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InLevelSelect;
            } else if (whereTo == "title")
            {
                MainController.GetGameController().DeinitLevel();
                if (bIntroOverlayIsVisible) {
                    UnloadIntroOverlay();
                }
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InWorldSelect;
            }
            else {
                currentState = State.InGame;
            }
            break;

        // Ends the loading detour at the recorded destination.
        case State.InLoadingFrontend:
            currentState = stateAfterLoading;
            break;

        case State.InGame:
            if (whereTo == "editor") {
                // The editor is refused while paused, and the state stays the same.
                if (_isPaused == false) {
                    PushBranch();
                    currentState = State.InEditor;
                }
            } else if (whereTo == "title") {
                // The level is deinitialised here and again by UnloadGameAssets in
                // InLoadingFrontend_Start.
                MainController.GetGameController().DeinitLevel();
                if (bIntroOverlayIsVisible) {
                    UnloadIntroOverlay();
                }
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InWorldSelect;
            } else if (whereTo == "results") {
                currentState = State.InCompletion;
            }
            else if (whereTo == "gacha") {
                currentState = State.InGachaEndLevel;
            }
            else if (whereTo == "pause") {
                // Pause does not push a branch; MoveBackward returns straight to InGame.
                currentState = State.InPause;
            }
            else if (whereTo == "freefloat") {
                currentState = State.InFreefloat;
            }
            else if (whereTo == "continue") {
                currentState = State.InContinue;
            }
            break;
            
        case State.InPause:
            if (whereTo == "title") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InWorldSelect;
            } else if (whereTo == "level") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InLevelSelect;
            }
            else if (whereTo == "options") {
                PushBranch();
                currentState = State.InOptions;
            }
            break;

        case State.InStore:
            if (whereTo == "video") {
                PushBranch();
                currentState = State.InVideo;
            }
            else if (whereTo == "title") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InWorldSelect;
            }
            break;

        // From the end-of-level gacha, any route not listed goes on to results.
        case State.InGachaEndLevel:
            if (whereTo == "stats") {
                PushBranch();
                currentState = State.InStats;
            }
            else if (whereTo == "title") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InWorldSelect;
            }
            else if (whereTo == "video") {
                PushBranch();
                currentState = State.InVideo;
            }
            else if (whereTo == "prizes") {
                PushBranch();
                currentState = State.InPrizes;
            }
            else if (whereTo == "store") {
                PushBranch();
                currentState = State.InStore;
            }
            else
                currentState = State.InCompletion;
            break;
        // Any route not listed closes the gacha popup by popping back to where it was opened.
        case State.InGachaPopup:
            if(whereTo == "stats") {
                PushBranch();
                currentState = State.InStats;
            }
            else if (whereTo == "title") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InWorldSelect;
            }
            else if(whereTo == "prizes") {
                PushBranch();
                currentState = State.InPrizes;
            }
            else if(whereTo == "video") {
                PushBranch();
                currentState = State.InVideo;
            }
            else if(whereTo == "store") {
                PushBranch();
                currentState = State.InStore;
            }
            else
                currentState = PopBranch();
            break;
        case State.InWorldComplete:
            if (whereTo == "title") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InWorldSelect;
            }
            break;
        case State.InCompletion:
            if (whereTo == "title") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InWorldSelect;
            }
            else if(whereTo == "firstwin") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InWorldComplete;
            }
            else if (whereTo == "level") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InLevelSelect;
            }
            else if (whereTo == "character") {
                PushBranch();
                currentState = State.InCharacter;
            }
            else if (whereTo == "options") {
                PushBranch();
                currentState = State.InOptions;
            }
            else if (whereTo == "spinner") {
                PushBranch();
                currentState = State.InSpinner;
            }
            else if (whereTo == "store") {
                PushBranch();
                currentState = State.InStore;
            }
            else if (whereTo == "stats") {
                PushBranch();
                currentState = State.InStats;
            }
            else if (whereTo == "gatcha") {
                PushBranch();
                currentState = State.InGachaEndLevel;
            }
            else if (whereTo == "next") {
                // "next" and "replay" restart play without InLoadingGame or InLoadingFrontend, so
                // the tile assets stay loaded and only the level is reloaded. The HUD, game start
                // and intro overlay follow, then currentState becomes InGame and the view switches
                // from the background to the player camera and fades in.
                MainController.GetGameController().DeinitLevel();
                // Example: from level 4 this sets level 5 before loading it.
                MainController.SetLevel(MainController.GetLevel() + 1);
                SoundManager.PlayMusic(SoundManager.Music.START_GAME);
                MainController.LoadCurrentLevel();
                ShowHUD();
                StartGame();
                LoadIntroOverlay();
                currentState = State.InGame;
                HideBackground();
                BackgroundCamera.StartPan(PanTarget.Player);
                FadeFromBlack();
            }
            else if (whereTo == "replay") {
                SoundManager.PlayMusic(SoundManager.Music.START_GAME);
                MainController.RestartLevel();
                ShowHUD();
                StartGame();
                LoadIntroOverlay();
                currentState = State.InGame;
                HideBackground();
                BackgroundCamera.StartPan(PanTarget.Player);
                FadeFromBlack();
            }
            break;

        case State.InOptions:
            if (whereTo == "language") {
                // Language, controls and credits are entered without a push, because MoveBackward
                // sends each of them straight back to InOptions.
                currentState = State.InLanguage;
            } else if (whereTo == "title") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InWorldSelect;
            }
            else if (whereTo == "controls") {
                currentState = State.InControls;
            }
            else if(whereTo == "credits") {
                currentState = State.InCredits;
            }
            else if(whereTo == "store") {
                PushBranch();
                currentState = State.InStore;
            }
            break;

        case State.InContinue:
            // "continue" and "restart" go straight back to InGame, respawning in or restarting the
            // level; "quit" and "level" both return to level select through the frontend load.
            if(whereTo == "continue") {
                currentState = State.InGame;
                MainController.RespawnInLevel();
            } else if(whereTo == "title") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InWorldSelect;
            } else if(whereTo == "restart") {
                currentState = State.InGame;
                MainController.RestartLevel();
            } else if(whereTo == "quit") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InLevelSelect;
            } else if(whereTo == "level") {
                currentState = State.InLoadingFrontend;
                stateAfterLoading = State.InLevelSelect;
            }
            break;
        }
    }

    /// <summary>
    /// Gives fixed parents for the main menu chain and for the sub-screens of options and gameplay;
    /// states reached through PushBranch pop back. Any state without a case here, InGame, InTitle
    /// and InContinue among them, also pops, and becomes Invalid on an empty stack.
    /// </summary>
    public void MoveBackward() {
        InputCtrl.DisableInputs();

        switch (currentState) {
        case State.InWorldSelect:
            currentState = State.InTitle;
            break;

        case State.InLevelSelect:
            currentState = State.InWorldSelect;
            break;

        case State.InOptions:
            currentState = PopBranch();
            break;

        case State.InCharacter :
            currentState = PopBranch();
            break;

        case State.InLanguage:
            currentState = State.InOptions;
            break;
            
        case State.InControls:
            currentState = State.InOptions;
            break;

        case State.InCredits:
            currentState = State.InOptions;
            break;

        case State.InStats:
            currentState = PopBranch();
            break;

        case State.InPrizes:
            currentState = PopBranch();
            break;

        case State.InStore:
            currentState = PopBranch();
            break;
        case State.InSpinner:
            currentState = PopBranch();
            break;
        case State.InEditor:
            currentState = PopBranch();
            break;

        case State.InPause:
            currentState = State.InGame;
            break;

        case State.InFreefloat:
            currentState = State.InGame;
            break;

        case State.InVideo:
            currentState = PopBranch();
            break;

        case State.InGachaPopup:
            currentState = PopBranch();
            break;

        case State.InGachaEndLevel:
            // The end-of-level gacha returns to results rather than popping the branch stack.
            currentState = State.InCompletion;
            break;

        default:
            currentState = PopBranch();
            break;
        }
    }

    /// <summary>
    /// The callback is cleared after it runs, so it fires once per LoadTutorial.
    /// </summary>
    public void DismissTutorial() {
        MainController.ResumeTime();
        _isPaused = false;
        if (TutorialDismissCallback != null) {
            TutorialDismissCallback();
            TutorialDismissCallback = null;
        }
    }

    /*
     * Since we're using NGUI to display our UI, which is rendered at 3000.5 units away from the camera
     * There are times (like for mouse clicks, or a swipe position) were we've got a screen position ond
     * need it in world space. It's actually a UI space comordinate system. We'll use these functions to
     * handle the worldspace/screenspace conversion for us.
     */
    public  Vector2 TransformScreenPositionToUIScreenPosition(Vector2 screenPos) {
        // Converts between screen pixels and the UI camera's world space in both directions; z is
        // dropped on the way back to Vector2.
        return (Vector2)_UICamera.camera.ScreenToWorldPoint((Vector3)screenPos);
    }
    public  Vector2 TransformUIScreenPositionToScreenPosition(Vector2 UIscreenPos)  {
        return (Vector2)_UICamera.camera.WorldToScreenPoint((Vector3)UIscreenPos);
    }
    
    // Only transforms X and Y, leaves the distance alone: XY(UI) = XY(screen), Z(UI) = Z(UI)
    public  Vector3 TransformUIScreenPositionToGameWorldPosition(Vector3 UIscreenPos) {
        // The screen z is set to 0 before ScreenToWorldPoint, where Unity reads z as distance from
        // the camera, so the result lies at the game camera's own depth and the UI point's depth
        // is discarded.
        Vector3 screenPos = _UICamera.camera.WorldToScreenPoint(UIscreenPos);
        screenPos.z = 0f;
        return _gameCamera.ScreenToWorldPoint(screenPos);
    }
    public  Vector3 TransformGameWorldPositionToUIScreenPosition(Vector3 worldPos) {
        // The reverse conversion, with the same zero distance applied on the UI camera side.
        Vector3 screenPos = _gameCamera.WorldToScreenPoint(worldPos);
        screenPos.z = 0f;
        return _UICamera.camera.ScreenToWorldPoint(screenPos);
    }


    /// <summary>
    /// DPAD sets up both the HUD and the tutorial overlay for a virtual d-pad, and any other
    /// configuration sets up slide controls. dpadOnLeft is passed to either, and a missing HUD or
    /// overlay is skipped.
    /// </summary>
    public  void    ResetControllerConfig(GameController.ControlsConfiguration config, bool dpadOnLeft) {
        TutorialOverlay     tutorialOverlay = null;
        ScreenHUD           hud             = null;
        if(null != OverlayScreen) {
            tutorialOverlay = OverlayScreen.GetComponent<TutorialOverlay>();
        }
        if(null != HUDScreen) {
            hud = HUDScreen.GetComponent<ScreenHUD>();
        }

        if (config == GameController.ControlsConfiguration.DPAD) {
            if(null != tutorialOverlay) {
                tutorialOverlay.SetupForVirtualDPadControls(dpadOnLeft);
            }
            if(null != hud) {
                hud.SetupForVirtualDPadControls(dpadOnLeft);
            }
        } else {
            if(null != tutorialOverlay) {
                tutorialOverlay.SetupForSlideControls(dpadOnLeft);
            }
            if(null != hud) {
                hud.SetupForSlideControls(dpadOnLeft);
            }
        }
    }

    public  static  void    FlipWidget(UIWidget widget, bool left) {
        // Example: absolutes 20 and 120 give left 20 and right 120. For left, both anchors are
        // relative 0 and the widget spans 20 to 120 from the left edge. Otherwise both are
        // relative 1, with left -120 and right -20, the same span from the right edge. Input of
        // -120 and -20 gives the same 20 and 120 after the swap, so flipping back and forth keeps
        // the span.
        int     absoluteLeft    = Mathf.Abs(widget.leftAnchor.absolute);
        int     absoluteRight   = Mathf.Abs(widget.rightAnchor.absolute);
        if (absoluteRight < absoluteLeft) { // keep them in order
            int     swap            = absoluteRight;
            absoluteRight = absoluteLeft;
            absoluteLeft = swap;
        }

        if (left) {
            widget.leftAnchor.relative = 0f;
            widget.rightAnchor.relative = 0f;
            widget.leftAnchor.absolute = absoluteLeft;
            widget.rightAnchor.absolute = absoluteRight;
        } else {
            widget.leftAnchor.relative = 1f;
            widget.rightAnchor.relative = 1f;
            widget.leftAnchor.absolute = -absoluteRight;
            widget.rightAnchor.absolute = -absoluteLeft;
        }
    }

    /// <summary>
    /// Started by name so that StopLoadingAnimation can stop it by the same name.
    /// </summary>
    void    StartLoadingAnimation() {
        goLoadProgress.SetActive(true);
        StartCoroutine("LoadingAnimation");
    }

    /// <summary>
    /// Turns the spinner by -60 degrees about z every 0.333 seconds, a full turn in six steps or
    /// about two seconds, and loops until stopped.
    /// </summary>
    IEnumerator LoadingAnimation() {
        while (true) {
            trLoadProgressSpinner.Rotate(0.0f, 0.0f, -60.0f);
            yield return new WaitForSeconds(0.333f);
        }
    }

    /// <summary>
    /// Called from Start, InLoadingFrontend_End and the pump's final step; stopping a coroutine
    /// that is not running has no effect.
    /// </summary>
    void    StopLoadingAnimation() {
        goLoadProgress.SetActive(false);
        StopCoroutine("LoadingAnimation");
    }

    public  CameraController    GetCameraController() {
        return BackgroundCamera;
    }

    /// <summary>
    /// Returns null before Start has found the game camera, or when that camera has no Fisheye.
    /// </summary>
    public  Fisheye             GetFisheye() {
        if (null != _gameCamera) {
            return _gameCamera.GetComponent<Fisheye>();
        }
        return null;
    }

    /// <summary>
    /// Resets the pump to NOT_STARTED, so inside InLoadingGame loading starts over from tuning on
    /// the next eligible frame, and clears the tuning flag so it cannot hold up that restart. The
    /// scrim is cleared and inputs enabled so the popup can be used.
    /// </summary>
    public void OnNetworkError(string reason, Action callback)
    {
        _assetLoadingStep = AssetLoadingSteps.NOT_STARTED;
        _tuningLoadInProgress = false;

        Scrim.SetToClear();
        InputCtrl.EnableInputs();

        // The shared popup flag keeps a single error popup up. When it is dismissed the flag is
        // cleared and the UI takes the "title" route unless it is already in world select; that
        // route changes state only where the current state maps it.
        if(false == scVars.bNetworkErrorPopupVisible) {
            scVars.bNetworkErrorPopupVisible = true;
            LoadPopup("STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null,
                                 success => {
                scVars.bNetworkErrorPopupVisible = false;
                                 if(GetInstance().currentState != UIController.State.InWorldSelect)
                                 {
                                     MoveForward("title");
                                 }
                });
        }
    }
}
