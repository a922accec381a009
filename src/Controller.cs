/*
 * Central game singleton linking the UI controller, the game controller and the level data. It
 * keeps the current cave, world and level index, and loads LevelFlow and Level data on request. It
 * also resets levels through GameController, and controls pause by setting Time.timeScale. Star
 * totals across all caves are computed from the saved resources by RefreshTotalStars, with -1 in
 * _starsAvailable meaning not yet computed. The GameController and UIController components it uses
 * must be on the same GameObject and are fetched in Start.
 */
using UnityEngine;

public class Controller : MonoBehaviour {

    /// <summary>
    /// Extra map size passed to ResetLevel when a level is loaded in the editor; gameplay loads
    /// pass 0.
    /// </summary>
    private const int EditorMapExpansion = 16;

    // Private Members
    private static Controller _instance;
    private GameController GameRef;
    private Level LevelRef;
    private LevelFlow LevelFlowRef;
    private UIController PresentationController;

    private int _currentLevel;
    private string _currentCave;
    private string _currentWorld;
    public string Version = "v0.0.0";
    public static string AppleAppStoreId = "000000000";
    private int _starsCollected;
    /// <summary>
    /// -1 means not yet computed; StarsAvailable then calls RefreshTotalStars on first read.
    /// </summary>
    private int _starsAvailable = -1;
    

    protected Controller()
    {
        // prevent instantiation
    }

    /*
     * Returns the singleton instance of the Controller.
     */ 
    public static Controller GetInstance()
    {
        return _instance;
    }

    /*
     * Called before Start() and used to set up the singleton.
     */ 
    protected void Awake()
    {
        // A duplicate controller destroys its GameObject and leaves the first instance registered.
        if ( _instance != null && _instance != this )
        {
            Destroy( this.gameObject );
            return;
        }
        _instance = this;

        // full screen (immersive) mode on Android
        EtceteraAndroid.enableImmersiveMode(true);
    }

    public int StarsCollected
    {
        get { return _starsCollected; }
    }

    public int StarsAvailable
    {
        get
        {
            if( _starsAvailable == -1 )
            {
                RefreshTotalStars();
            }
            return _starsAvailable;
        }
    }

    public void Start()
    {
        // Writes a flag under a key named by the Version string.
        PlayerPrefs.SetInt(Version, 1);
        GameRef = this.gameObject.GetComponent<GameController>();
        // The game controller starts disabled; this class does not re-enable it.
        GameRef.enabled = false;
        PresentationController = this.gameObject.GetComponent<UIController>();
        RemindersManager.OneSignalInit();
        RemindersManager.ScheduleLocalReminders();

        RefreshTotalStars();
    }

    // full screen (immersive) mode on Android
    private void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus == true)
        {
            EtceteraAndroid.enableImmersiveMode(true);
        }
    }

    public bool InGame()
    {
        return PresentationController.InGame();
    }

    public bool InEditor()
    {
        return PresentationController.InEditor();
    }

    public GameController GetGameController()
    {
        return GameRef;
    }

    public LevelFlow GetLevelFlow()
    {
        return LevelFlowRef;
    }

    public void SetLevelFlow( string cave, string world )
    {
        _currentCave = cave;
        _currentWorld = world;
        LevelFlowRef = LevelFlow.Load(_currentCave);
        PresentationController.SwitchBackgroundForWorld(world);
        // Level -1 means no level of the new cave is chosen yet.
        SetLevel(-1);
        
    }

    public string GetLevelTutorial()
    {
        return LevelRef.tutorial;
    }

    public string GetLevelTutorialOverlay()
    {
        return LevelRef.tutorialOverlay;
    }

    public bool IsLastLevel()
    {
        // True when the index is the last one in the flow: with 5 levels, index 4.
        return (_currentLevel == LevelFlowRef.GetNumLevels() - 1);
    }

    public void SetLevel( int inLevel )
    {
        _currentLevel = inLevel;
    }

    public int GetLevel()
    {
        return _currentLevel;
    }

    public string GetCave()
    {
        return _currentCave;
    }

    public string GetWorld()
    {
        return _currentWorld;
    }

    public string GetLevelName()
    {
        return LevelRef.name;
    }

    public void CreateNewBlankLevel()
    {
        // Uses the current level count as the new index, one past the last: with 5 levels the new
        // level gets index 5.
        SetLevel(LevelFlowRef.GetNumLevels());
        NewLevel();
    }

	public Level NewLevel()
	{
        LevelRef = new Level();
        GameRef.ResetLevel( LevelRef, 0 );
		return LevelRef;
	}

	public Level LoadLevel(string MapName)
	{
        Level newLevelRef = Level.Load(MapName);
        if (newLevelRef == null)
        {
            // On a failed load, null is returned and the previous LevelRef and game state are left
            // as they were.
            return null;
        }

        LevelRef = newLevelRef;
        int expansion = 0;
        if (PresentationController.InEditor())
        {
            expansion = EditorMapExpansion;
        }
        GameRef.ResetLevel(LevelRef, expansion);
		return LevelRef;
	}

    public void LoadLevel( int level )
    {
        LoadLevel( GetLevelFlow().GetLevelName(level) );
    }

    public void RestartLevel()
    {
        // Reloads the current Level object without editor expansion, and sets the state to Playing
        // before the UI resets.
        GameRef.ResetLevel( LevelRef, 0 );
        GameRef.currentState = GameController.State.Playing;
        UIController.GetInstance().ResetTutorial();

        // Freeze the level for the player to get ready
        Time.timeScale = 0;
        UIController.GetInstance().LoadIntroOverlay();
    }

    public void RespawnInLevel()
	{
		GetGameController().RespawnPlayer(true);
        GameRef.currentState = GameController.State.ContinueCooldown;
    }


    public void LoadCurrentLevel()
    {
        LoadLevel( _currentLevel );
    }

    public void PauseTime()
    {
        Time.timeScale = 0;
    }

    public void ResumeTime()
    {
        Time.timeScale = 1;
    }

    public void SetGrab( bool grab )
    {
        GameRef.SetGrabButtonState(grab);
    }

    public void SetDPad(Vector2 direction, bool pressed)
    {
		// A release sends a zero vector instead of the direction, so the game stops reading any
		// direction.
		if (pressed) {
			GameRef.SetDpadState(direction);
		} else {
			GameRef.SetDpadState(Vector2.zero);
		}
    }

    public void RefreshTotalStars()
    {
        // Both totals are rebuilt from scratch by loading every cave's LevelFlow from resources.
        WorldsInfo World = WorldsInfo.Load();
        _starsCollected = 0;
        _starsAvailable = 0;
        for( int i = 0; i < World.caves.Length; ++i )
        {
            CaveInfo Cave = World.caves[i];
            // Dev-only caves count toward neither total.
            if( CaveInfo.IsDevOnly( Cave.type ) )
            {
                continue;
            }
            LevelFlow Levels = LevelFlow.Load( Cave.name );
            // Each level is worth 3 stars: a cave with 10 levels adds 30 to the available total.
            _starsAvailable += (Levels.GetNumLevels() * 3);
            for( int j = 0; j < Levels.GetNumLevels(); ++j )
            {
                _starsCollected += Levels.GetNumStars(j);
            }
        }
    }
}
