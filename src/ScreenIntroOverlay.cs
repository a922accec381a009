/*
 * Shows the intro card for a level before play starts and removes itself once the player confirms.
 * Init fills the labels from a row of the levelprefs CSV and from the Level passed in, shows stars
 * and high score, and subscribes ActionOk to the back-button event. ActionOk can be reached
 * through the back button, the Pause button polled in Update, or a direct call, and it starts the
 * panel tweens and a short fade timer. Update unloads the overlay through UIController only after
 * the timer runs out and OnPanelSlideDone has set its flag, and it unsubscribes ActionOk at that
 * point.
 */
using UnityEngine;

/// <summary>
/// Intro screen for the level. Just read data from passed in level.
/// </summary>

public sealed class ScreenIntroOverlay : MonoBehaviour
{
	private scFacebook			scFBConnection		= null;
	public UILabel				lbTitle				= null;
	public UILabel				lbLevelName			= null;
  public UILabel				lbSponsor	    	= null;
	public UILabel				lbTime				= null;
	public UILabel				lbGems				= null;
	public GameObject			goStar1				= null;
	public GameObject			goStar2				= null;
	public GameObject			goStar3				= null;
	public UILabel				lbHighscore			= null;
	public TweenPosition		twTopPanel			= null;
	public TweenPosition		twLeftPanel			= null;
	public TweenPosition		twBottomPanel		= null; 
	public scFriendPanel 	scFriendPanelConnect	= null;
	private scCSV 				oLevelPrefs			= new scCSV();
	/// <summary>
	/// Row index of the current level in oLevelPrefs, found by level name in Init and used for
	/// every column lookup.
	/// </summary>
	private int 				iPrefIdx			= 0;
  public UISprite				spFader				= null;
  public scSimpleDrag 		scDragSource		= null;
  public UISprite				spInfoBoxLarge		= null;
  public UISprite				spInfoBottomLarge	= null;

  public GameObject			goPlayButton		= null;
  public GameObject			goNoInternetInfoBox	= null;
  
	/// <summary>
	/// Set once by ActionOk and never cleared, so the fade-out path in Update runs for the rest of
	/// this object's life.
	/// </summary>
	private bool				bFinished			= false;
  private bool				bDonePanelSlideOut	= false;
	private float 				fTimer				= 0;

	//******************************************************************************************************************
	// API
	//******************************************************************************************************************
	public void Init(Level clLevel, UIController scUIController, int iStars, int iScore)
	{
		// Title, longname and subtext.
		enabled = true;
		// Init also re-enables the component, so Update runs again even if it was disabled before.
		spFader.alpha = 0.3f;
		
		oLevelPrefs.LoadCSVFromResource("levelprefs",true);
		iPrefIdx = oLevelPrefs.Find(clLevel.name);
   
    WorldsInfo world = WorldsInfo.Load();

		string title = oLevelPrefs.Get(iPrefIdx, "title");
		// A CSV cell shorter than two characters counts as missing, and the title is then built by
		// WorldsInfo from the current level flow and level.
		if ( title.Length < 2 )
		{
			title = world.FormatCaveName(Controller.GetInstance().GetLevelFlow().name, Controller.GetInstance().GetLevel() );
		} 
		
		string longtitle = oLevelPrefs.Get(iPrefIdx, "longname");
		if ( longtitle.Length < 2 )
		{
			longtitle = title;
		}

		lbTitle.text 		= title;
		lbLevelName.text	= longtitle;	
    	
		scVars.sCurrentLevelName = title;			// For Parse use.
		scVars.sCurrentLevelDesc = longtitle;
		
	  goPlayButton.SetActive(true);
     
    goNoInternetInfoBox.SetActive(false);
    
    // Subtracting a negative y offset raises the level-name label by 14 units.
    lbLevelName.transform.localPosition = lbLevelName.transform.localPosition - new Vector3(0, -14, 0);
    
    // Hide sponsor.
    lbSponsor.gameObject.SetActive(false);

	// When scNetConnetced.GetState() is false, the large info sprites and the friend panel are
	// hidden and the no-internet box is shown in their place.
	if(!scNetConnetced.GetState())
	{
		spInfoBoxLarge.enabled		= false;
		spInfoBottomLarge.enabled	= false;
		goNoInternetInfoBox.SetActive(true);
		scFriendPanelConnect.gameObject.SetActive(false);
	} 
		
		lbTime.text = clLevel.timeToComplete.ToString();
		// The "#,0" format groups thousands and still prints a zero, so a value of 1500 shows as
		// "1,500" in a culture that uses commas.
		lbGems.text = clLevel.diamondsToComplete.ToString("#,0");

		goStar3.SetActive(false);
		goStar2.SetActive(false);
		goStar1.SetActive(false);
		// Each star is checked on its own after all three are hidden, so iStars of 2 shows star 1
		// and star 2 only, and any value of 3 or more shows all three.
		if ( iStars > 2 )
		{
			goStar3.SetActive(true);
		}
		if ( iStars > 1 )
		{
			goStar2.SetActive(true);
		}
		if ( iStars > 0 )
		{
			goStar1.SetActive(true);
		}
		
		if ( iScore > 0 )
		{
			lbHighscore.text = Localization.Get("STR_MISC_INTRO_HIGHSCORE") + " " + iScore.ToString("#,#");
		}
		else
		{
			lbHighscore.text = string.Empty;
		}

		
		// FB Friends Panel.
		scFriendPanelConnect.InitFriendPanel( iScore );
		
    	// The matching unsubscribe happens in Update just before the overlay is unloaded.
    	InputCtrl.backPressedEvent += ActionOk;
  	}
 
 	public void OnNetworkError( string reason, System.Action callback )
	{
	}

	//******************************************************************************************************************
	// UNITY EVENTS
	//******************************************************************************************************************

	//******************************************************************************************************************
	void Update()
	{
		if (bFinished) // Slide Panels Off, Then Destroy Intro Screen.
		{	
			if (null != spFader)
			{
				// Unscaled time keeps the countdown running even when Time.timeScale is zero.
				fTimer -= Time.unscaledDeltaTime;
        		spFader.alpha = fTimer;
        
				// Both conditions must hold, so a fade that ends before the panel slide still
				// waits for OnPanelSlideDone.
				if (0 > fTimer && bDonePanelSlideOut)
				{
					InputCtrl.backPressedEvent -= ActionOk;
					UIController.GetInstance().UnloadIntroOverlay();
				}
			}
		}
		else // Wait for Intro Screen keypress, mouse or controller.
		{
			if (InputCtrl.GetButtonDown("Pause"))
			{
        		// The Pause input is consumed so the same press does not also reach other
        		// listeners of that button.
        		InputCtrl.Consume("Pause");
				ActionOk();
			}
		}
	}

  public void OnPanelSlideDone()
  {
    bDonePanelSlideOut = true;
  }
  
	//******************************************************************************************************************
	public void ActionBack()
	{ 	
		UIController.GetInstance().MoveForward("title");
	}

	//******************************************************************************************************************
	void ActionOk() 
	{	
    // The guard makes repeated presses harmless, so the tweens and the timer restart only on the
    // first call.
    if(!bFinished){
      bFinished = true;
  		// Slide off panels.
  		if (null != twTopPanel)
  		{
  			twTopPanel.ResetToBeginning();
  			twTopPanel.PlayForward();
  			
  			twLeftPanel.ResetToBeginning();
  			twLeftPanel.PlayForward();
  			
  			twBottomPanel.ResetToBeginning();
  			twBottomPanel.PlayForward();
  		}
  		// The fader alpha then follows this value down from 0.1 toward zero in Update.
  		fTimer = 0.1f;
    }
	}
}
