using UnityEngine;

/// <summary>
/// Sign-in, leaderboard and achievement icons. Presses and popup answers only set flags; Update
/// acts on them on a later frame, and only while connected.
/// </summary>
public sealed class GameServiceIcons : MonoBehaviour
{
    private bool _showSignInApple;
    private bool _showSignInGoogle;
    private bool _showSignInAmazon;
    private bool _showAchievements;
    private bool _showLeaderboards;
    private bool _isSigningInGoogle;
    private bool _isSigningInApple;
    private bool _isSigningInAmazon;

    public GameObject goLeaderboardsButton;
    public GameObject goAchievementsButton;
    public GameObject goGoogleLogin;
    public GameObject goGoogleCheckmark;
    public GameObject goGoogleSpinner;
    public GameObject goAppleLogin;
    public GameObject goAppleCheckmark;
    public GameObject goAppleSpinner;
    public GameObject goAmazonLogin;
    public GameObject goAmazonCheckmark;
    public GameObject goAmazonSpinner;

    public bool bServicePopupVisible = false;

    private scGooglePlay scGoogle;
    private scAmazon scAmaz;
    
    void Awake() 
    {       
        // Fetch the social services
        scGoogle = GameObject.Find( "/Social" ).GetComponent<scGooglePlay>();
        // Both components must sit on the "/Social" object; if it is missing, Find returns null
        // and this throws.
        scAmaz   = GameObject.Find( "/Social" ).GetComponent<scAmazon>();
        
    	// Configure the buttons to use the proper sprites
    	goLeaderboardsButton.GetComponent<ButtonIcon>().IconName      = "icn_leaderboard_google";
    	goLeaderboardsButton.GetComponent<ButtonIcon>().IconNamePress = "icn_leaderboard_google_press";
    	goAchievementsButton.GetComponent<ButtonIcon>().IconName      = "icn_achievement_google";
    	goAchievementsButton.GetComponent<ButtonIcon>().IconNamePress = "icn_achievement_google_press";
		
		// If the player is currently signing in to google, make sure the UI reflects it
		if ( PlayerPrefs.GetInt( "UseGPG" ) == 1 )
		{
			// A stored value of 1 shows the spinner until that service reports a login (Google: or
			// its login ends). A missing key reads as 0 and shows none.
			_isSigningInGoogle = true;
		}
		if ( PlayerPrefs.GetInt( "UseGC" ) == 1 )
		{
			_isSigningInApple = true;
		}
		if ( PlayerPrefs.GetInt( "UseAGC" ) == 1 )
		{
		    _isSigningInAmazon = true;
		}
		
        // Hide all icons by default.
        goAppleLogin.SetActive( false );
        // Everything starts hidden; UpdateButtons turns back on only what applies, and only while
        // connected.
        goGoogleLogin.SetActive( false );
        goAmazonLogin.SetActive( false );
		goAppleCheckmark.SetActive( false );
		goGoogleCheckmark.SetActive( false );
		goAmazonCheckmark.SetActive( false );
		goAppleSpinner.SetActive( false );
		goGoogleSpinner.SetActive( false );
		goAmazonSpinner.SetActive( false );
		goLeaderboardsButton.SetActive( false );
		goAchievementsButton.SetActive( false );
    	
    	// Refresh the display
    	UpdateButtons();
    }

    void UpdateButtons()
    {
        // Offline, the icons keep their current visibility and only the grid is repositioned. Only
        // the Google login button is turned back on here.
        if (scNetConnetced.GetState())
		{
	        // Turn what is available back on
	        goGoogleLogin.SetActive( true );
			// Either a Game Center or a Google login shows both buttons.
			goLeaderboardsButton.SetActive(
				( scGameCenter.bGameCenterSessionIsLoggedIn || scGoogle.bGoogleSessionIsLoggedIn )
			);
			goAchievementsButton.SetActive(
				( scGameCenter.bGameCenterSessionIsLoggedIn || scGoogle.bGoogleSessionIsLoggedIn )
			);
		
			// Reflect the sign-in state in the UI...
			goGoogleCheckmark.SetActive( scGoogle.bGoogleSessionIsLoggedIn );
        }
		
        // Re-align the existing items
        GetComponent<UIGrid>().Reposition();
        
        // Make sure the main menu knows to reposition the drawer
        SendMessageUpwards("UpdateBarButtons",this.gameObject,SendMessageOptions.DontRequireReceiver);
    }

    // Update is called once per frame
    void Update()
    {        
        if (scNetConnetced.GetState())
		{
	        if( _isSigningInGoogle )
	        {
	        	// If we're logged in, we can update the UI
		        if( scGoogle.bGoogleSessionIsLoggedIn )
		        {
		        	// The spinner still shows this frame and is hidden on the next one through the
		        	// else branch.
		        	_isSigningInGoogle = false;
		        	UpdateButtons();
		        }
		        else if( !scGoogle.bGoogleLoginInProgress )
		        {
		        	// The login failed or was cancelled: the spinner goes and the button works again.
		        	_isSigningInGoogle = false;
		        }
		        
		        // and show the spinner...
		        goGoogleSpinner.SetActive( true );
	        }
	        else
	        {
	        	goGoogleSpinner.SetActive( false );
	        }
	        if( _isSigningInApple )
	        {
	        	// If we're logged in, we can update the UI
		        if( scGameCenter.bGameCenterSessionIsLoggedIn )
		        {
		        	_isSigningInApple = false;
		        	UpdateButtons();
		        }
		        
		        // and show the spinner...
		        goAppleSpinner.SetActive( true );
	        }
	        else
	        {
	        	goAppleSpinner.SetActive( false );
	        }
	        if( _isSigningInAmazon )
	        {
	        	// If we're logged in, we can update the UI
		        if( scAmaz._bLoggedIn )
		        {
		        	_isSigningInAmazon = false;
		        	UpdateButtons();
		        }
		        
		        // and show the spinner...
		        goAmazonSpinner.SetActive( true );
	        }
	        else
	        {
	        	goAmazonSpinner.SetActive( false );
	        }
	        
	        
	        // Only one pending request is handled per frame, in this order; the others wait for
	        // later frames.
	        if( _showSignInApple )
	        {
	        	_showSignInApple = false;
	        }
			else if( _showSignInGoogle )
			{
	        	_showSignInGoogle = false;
	            
	            // Start the login process if we aren't already logged in...
	            if( scGoogle.bGoogleSessionIsLoggedIn == false )
	            {
	            	scGoogle.GoogleLogin();
	            	// This flag keeps the spinner on until the login succeeds or ends.
	            	_isSigningInGoogle = true;
		        }
		        else
		        {
		        	UpdateButtons();
		        }

			}
			else if( _showSignInAmazon )
			{
				_showSignInAmazon = false;
			}
	        else if( _showAchievements )
	        {
	        	_showAchievements = false;
	            
	            // Show the achievements
		        if( scAmaz._bLoggedIn )
		        {
		        	// If both services are logged in, both achievement screens are requested.
		        	scAmaz.ShowAchievements();
		        }
	            
	            if( scGoogle.bGoogleSessionIsLoggedIn )
	            {
					scGoogle.GPGetAchievements();
	            }
	        }
			else if( _showLeaderboards )
			{
	        	_showLeaderboards = false;
	            
	            // Show the leaderboard
		        if( scAmaz._bLoggedIn )
		        {
		        	scAmaz.ShowLeaderboard();
		        }
	            if( scGoogle.bGoogleSessionIsLoggedIn )
		        {
		        	scGoogle.GPGetLeaderboard();
		        }
			}
		}
        // Runs every frame, even offline, so the grid is repositioned and the parent notified
        // every frame.
        UpdateButtons();
    }
    
    void ActionSignInApple()
    {
    	// Presses are ignored while a sign-in is pending.
    	if (!_isSigningInApple)
        {
            // Stays true until the popup callback runs, whichever answer was given.
            bServicePopupVisible = true;
            // Show a dialog, then wait for the MBX to come back
            if(scGameCenter.bGameCenterSessionIsLoggedIn)
            {
                // If so, ask if they want to logout
                UIController.GetInstance().LoadPopup("STR_MISC_GAMECTR_TITLE", "STR_MISC_GAMECTR_QUIT", "STR_YES", "STR_NO", delegate(bool success) {
        			if (success)
        			{
				        scGameCenter.GameCenterLogout();
				        UpdateButtons();
				        // After logout, joystick focus moves to the login button.
				        goAppleLogin.GetComponent<JoystickNav>().Activate();
        			}
					bServicePopupVisible = false;
		        }, true );
		    }
		    else
		    {
		    	// If not, ask if they want to login
                UIController.GetInstance().LoadPopup("STR_MISC_GAMECTR_TITLE", "STR_MISC_GAMECTR_MSG", "STR_YES", "STR_NO", delegate(bool success) {
        			// Yes only sets the flag; Update starts the login on a later frame.
        			if (success)
        			{
			            // Start the login process
       			        _showSignInApple = true;
        			}
					bServicePopupVisible = false;
		        }, true );
		    }
        }
    }
    void ActionSignInGoogle()
    {
    	if (!_isSigningInGoogle)
        {
            bServicePopupVisible = true;
            // Show a dialog, then wait for the MBX to come back
            if(scGoogle.bGoogleSessionIsLoggedIn)
            {
                // If so, ask if they want to logout
                UIController.GetInstance().LoadPopup("STR_MISC_GOOGLE_TITLE", "STR_MISC_GOOGLE_QUIT", "STR_YES", "STR_NO", delegate(bool success) {
        			if (success)
        			{
				        scGoogle.GoogleLogout();
				        UpdateButtons();
				        goGoogleLogin.GetComponent<JoystickNav>().Activate();
        			}
					bServicePopupVisible = false;
		        }, true );
		    }
		    else
		    {
		    	// If not, ask if they want to login
                UIController.GetInstance().LoadPopup("STR_MISC_GOOGLE_TITLE", "STR_MISC_GOOGLE_MSG", "STR_YES", "STR_NO", delegate(bool success) {
        			if (success)
        			{
			            // Start the login process
       			        _showSignInGoogle = true;
        			}
					bServicePopupVisible = false;
		        }, true );
		    }
        }
    }
    
    void ActionSignInAmazon()
    {
		if (!_isSigningInAmazon)
        {
            bServicePopupVisible = true;
            // Show a dialog, then wait for the MBX to come back
            if(scAmaz._bLoggedIn)
            {
                // If so, ask if they want to logout
                UIController.GetInstance().LoadPopup("STR_MISC_AMAZON_TITLE", "STR_MISC_AMAZON_QUIT", "STR_YES", "STR_NO", delegate(bool success) {
        			if (success)
        			{
				        scAmaz.Logout();
				        UpdateButtons();
				        goAmazonLogin.GetComponent<JoystickNav>().Activate();
        			}
					bServicePopupVisible = false;
		        }, true );
		    }
		    else
		    {
		    	// If not, ask if they want to login
                UIController.GetInstance().LoadPopup("STR_MISC_AMAZON_TITLE", "STR_MISC_AMAZON_MSG", "STR_YES", "STR_NO", delegate(bool success) {
        			if (success)
        			{
			            // Start the login process
       			        _showSignInAmazon = true;
        			}
					bServicePopupVisible = false;
		        }, true );
		    }
        }
    }

    void ActionLeaderboards()
    {
    	// The analytics event is sent on every press, even when no service is logged in.
    	scGameAnalytics.GAnaEventWithTimeElapsed("soc:leader");
    	_showLeaderboards = true;
    }
    
    void ActionAchievements()
    {
    	scGameAnalytics.GAnaEventWithTimeElapsed("soc:achieve");
    	_showAchievements = true;
    }
    
}
