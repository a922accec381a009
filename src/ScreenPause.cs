/*
 * Runs the pause menu: Start shows the current level name and routes the back event to
 * ActionResume, as does the Pause button in Update. Restart and resume hand control back through
 * UIController.Resume, while level select and title first resume time, then fade to black and load
 * the chosen screen from the fade callback.
 */
using UnityEngine;

public sealed class ScreenPause : ScreenBase
{
	public UILabel	LevelName;
	string 			_whereTo;
	
	public GameObject goPanelMain;
	public GameObject goPanelScreenShot;
	public GameObject goPanelScrim;
	
	string sLevelName = string.Empty;
	
	public ScreenPause()
	{
	}
	void Start()
	{
		sLevelName = scVars.sCurrentLevelName;
		
		LevelName.text = sLevelName;
		
		InputCtrl.backPressedEvent += ActionResume;
	}
	
	public override void OnNetworkError(string reason, System.Action callback) 
	{
	}
	
	void Update()
	{
		if( InputCtrl.GetButtonDown("Pause") )
		{
			InputCtrl.Consume("Pause");
			ActionResume();
		}
	}
	
	public void ActionRestart()
	{
		Controller 		cController 	= GetController();
		GameController 	cGameController = cController.GetGameController();
		TilePlayer		tpPlayer	 	= cGameController.GetPlayer();
		IntVector2 		PlayerPosition 	= tpPlayer.tileGridPosition;
		
		cController.RestartLevel();
		
		// Passes false so the UI resumes without resuming time after the restart.
		CleanupAndResume(false);
	}
	
	public void ActionResume()
	{
		CleanupAndResume();
	}
	
	public void ActionLevelSelect()
	{
		Controller 		cController 	= GetController();
		GameController 	cGameController = cController.GetGameController();
		TilePlayer		tpPlayer		= cGameController.GetPlayer();
		IntVector2 		PlayerPosition 	= tpPlayer.tileGridPosition;
		// Records the unfinished level's score before leaving.
		scGameAnalytics.GAnaProgressIncomplete( cGameController.GetScore() );
		cController.ResumeTime();
		CleanupAndQuit("level");
	}
	
	public void ActionTitle()
	{
		Controller 		cController 	= GetController();
		GameController 	cGameController = cController.GetGameController();
		TilePlayer		tpPlayer		= cGameController.GetPlayer();
		IntVector2 		PlayerPosition 	= tpPlayer.tileGridPosition;
		scGameAnalytics.GAnaProgressIncomplete( cGameController.GetScore() );
		cController.ResumeTime();
		CleanupAndQuit("title");
	}
	
	public void ActionOptions()
	{
		CleanupAndMoveForward ( "options" );
	}
	
	void CleanupAndMoveForward( string whereTo )
	{
		MoveForward( whereTo );
	}

	void CleanupAndQuit( string whereTo )
	{
		// The fade callback takes no arguments, so the destination is kept in _whereTo until
		// StartLoading runs.
		_whereTo = whereTo;
		UIController.GetInstance().FadeToBlack( new UIController.FadeCallback(StartLoading) );
	}
	
	public void StartLoading( )
	{
		MoveForward( _whereTo );
	}
	
	
	void CleanupAndResume(bool bResumeTime = true)
	{
		UIController.GetInstance().Resume(bResumeTime);
	}
	
	void OnDestroy()
	{
		// Removes the back-event handler added in Start.
		InputCtrl.backPressedEvent -= ActionResume;
	}
}
