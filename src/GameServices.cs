using UnityEngine;

/// <summary>
/// Google Play Game Services buttons through Prime31. Platform setup runs before the auth state is
/// read.
/// </summary>
public sealed class GameServices : MonoBehaviour
{
    public ButtonIcon SignInButton;
    public ButtonIcon LeaderboardsButton;
    public ButtonIcon AchievementsButton;

    private bool _refresh;
    private bool _showSignIn;
    private bool _showAchievements;
    private bool _showLeaderboards;
    private string sGPGKey = "YOUR_GOOGLE_PLAY_CLIENT_ID";

    #region INTERNAL FUNCTIONS

    // Use this for initialization
    void Start ()
    {
        // Configure the members
        _refresh = false;
        _showSignIn = false;
        _showAchievements = false;
        _showLeaderboards = false;

        // On devices whose model name contains "amazon" this deactivates the whole object.
        this.SetupForPlatform();
        this.SetupForAuthenticationState();
		if (scNetConnetced.GetState())
		{
            // Callbacks are registered and authentication started only if connected at Start;
            // coming online later does not repeat this.
            Prime31.GPGManager.authenticationSucceededEvent += gameServicesAuthenticated;
            Prime31.GPGManager.authenticationFailedEvent += gameServicesFailedToAuthenticate;
            Prime31.GPGManager.userSignedOutEvent += SignedOut;
			
    		Prime31.PlayGameServices.init(sGPGKey, true, true, true);
    
    		// Check login status, if not try silent
            Prime31.PlayGameServices.attemptSilentAuthentication();
            
            // if we didn't login, get manual authentication
            if(!Prime31.PlayGameServices.isSignedIn())
            {
    		    // Falls back to interactive sign-in when the silent attempt has not signed the
    		    // player in.
    		    Prime31.PlayGameServices.authenticate();
            }
		}
    }
    
    // Update is called once per frame
    void Update ()
    {
		if (scNetConnetced.GetState())
		{
	        // Only one request is handled per frame, with sign-in first; the others wait.
	        if( _showSignIn )
	        {
	            ShowSignIn();
	        }
	        else if( _showAchievements )
	        {
	            ShowAchievements();
	        }
	        else if( _showLeaderboards )
	        {
	            ShowLeaderboards();
	        }
	        
	        // _refresh is set by the auth callbacks, so the UI changes here in Update rather than
	        // inside the callback.
	        if( _refresh )
	        {
	            this.SetupForAuthenticationState();
	        }
		}
    }

    // The events are static, so the handlers Start added are removed when this object goes.
    void OnDestroy ()
    {
        Prime31.GPGManager.authenticationSucceededEvent -= gameServicesAuthenticated;
        Prime31.GPGManager.authenticationFailedEvent -= gameServicesFailedToAuthenticate;
        Prime31.GPGManager.userSignedOutEvent -= SignedOut;
    }

    #endregion

    #region ACTION HANDLERS
    
    void ActionSignIn()
    {
        // Prepare the signin process
        _showSignIn = true;
    }
    
    void ActionLeaderboards()
    {
    	_showLeaderboards = true;
    }
    
    void ActionAchievements()
    {
    	_showAchievements = true;
    }
    
    void ShowSignIn()
    {
        // The flag is cleared before acting so each press runs only once.
        _showSignIn = false;

		if (!Prime31.PlayGameServices.isSignedIn())
		{
			Prime31.PlayGameServices.authenticate();
		}
    }
    
    void ShowLeaderboards()
    {
        _showLeaderboards = false;

		// When signed out, the request is dropped without any feedback.
		if (Prime31.PlayGameServices.isSignedIn())
		{
			Prime31.PlayGameServices.showLeaderboards();
		}

    }
    
    void ShowAchievements()
    {
		_showAchievements = false;
		if (Prime31.PlayGameServices.isSignedIn())
		{
			Prime31.PlayGameServices.showAchievements();
		}
    }
    
    #endregion

    /// <summary>
    /// Sets up the state of this component for the platform it is running on. If this device is an Amazon device, the
    /// whole object is disabled; otherwise the buttons are configured with the Google Play icons.
    /// </summary>
    private void SetupForPlatform()
    {
        // The device model is matched case-insensitively, so "Amazon" and "AMAZON" both count.
        if (SystemInfo.deviceModel.ToLowerInvariant().Contains("amazon"))
        {
            // Just disable the entire object.
            this.gameObject.SetActive(false);
        }
        else
        {
            // Enable this object
            this.gameObject.SetActive(true);

            // Non-amazon device - enable all fields.
            this.AchievementsButton.IconName = "icn_achievement_google";
            this.AchievementsButton.IconNamePress = "icn_achievement_google_press";
            this.AchievementsButton.Refresh();
            
            this.LeaderboardsButton.IconName = "icn_leaderboard_google";
            this.LeaderboardsButton.IconNamePress = "icn_leaderboard_google_press";
            this.LeaderboardsButton.Refresh();
            
            this.SignInButton.IconName = "icn_googleplay";
            this.SignInButton.IconNamePress = "icn_googleplay_press";
            this.SignInButton.Refresh();
        }
    }

    /// <summary>
    /// Sets up the state of the game services icons by checking the state of the authenticator and swapping icons
    /// and/or hiding/showing them as needed. Changes DO need to happen on update as they frequently respond to events
    /// that have been triggered that are NOT processed on the main GUI thread (such as authentication responses from
    /// Google Play Services).
    /// </summary>
    private void SetupForAuthenticationState()
    {
        // Determine authentication state.
        bool isAuthenticated = false;
        bool isPlatformSupported = true;

        // Android version
        isAuthenticated = Prime31.PlayGameServices.isSignedIn();
        // Because this is always true, the sign-in button is always visible.
        isPlatformSupported = true;

        // Control visibility based on authorization.
        this.AchievementsButton.gameObject.SetActive(isAuthenticated);
        this.LeaderboardsButton.gameObject.SetActive(isAuthenticated);
        this.SignInButton.gameObject.SetActive(isPlatformSupported || isAuthenticated);

        // Ensure proper unlock state for sign in button.
        this.SignInButton.SetLocked(isAuthenticated);
        
        // Cleared so Update does not rebuild the buttons again until the next callback.
        _refresh = false;
    }
    
    #region GPG FUNCTIONS

    public void SignedOut()
    {
        // Remove the achievement callbacks
        Achievements.UnregisterCallback();
        
        // If it changed to signed out, refresh the UI
        this._refresh = true;
    }
    
    public void gameServicesAuthenticated(string userId = "") 
    {
        // Check achievements to see if we need to flag some as completed...
        Achievements.RegisterCallbacks();
        
        // Check that we have cached the playerAuth before we refresh achievements
        if( Achievements.IsPlayerAuthSaved() == false )
        {
            // On the first authentication all achievements are rechecked and the auth saved; after
            // that only queued ones are processed.
            Achievements.RecheckAll();
            Achievements.SavePlayerAuth(userId);
        }
        else
        {
            Achievements.ProcessQueue();
        }
        
        // If it changed to be logged in, refresh the UI
        this._refresh = true;

    }

    /// <summary>
    /// Failures change nothing; the buttons keep their current state.
    /// </summary>
    public void gameServicesFailedToAuthenticate(string error) 
    { 
    }
    
    #endregion
    
}
