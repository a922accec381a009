/*
 * Tracks sign-in state for an Amazon game service with three flags and a persisted "UseAGC"
 * preference. Start initializes only when that preference is 1, and Login logs an analytics event
 * before initializing. serviceReadyHandler marks the player logged in and stores the preference,
 * while Logout clears every flag and resets it to 0. The leaderboard, achievement and score
 * methods each require initialization, login and a network connection.
 */
using UnityEngine;

public sealed class scAmazon : MonoBehaviour
{
	private bool _bIsInitialized	= false;

	private bool _bIsLoggingIn		= false;

	public bool _bLoggedIn			= false;

	void Start()
	{
		if ( 1 == PlayerPrefs.GetInt("UseAGC", 0) )
		{
			AmazonInit();
		}
	}

	public bool Login()
	{
		scGameAnalytics.GAnaEventWithTimeElapsed("soc:amazon:on");

		return AmazonInit();
	}

	public bool AmazonInit()
	{
		// Initialization is set at most once and only when the player is not logged in, not
		// mid-login, and online; afterwards the stored flag is returned unchanged.
		if( false == _bIsLoggingIn &&
		   	false == _bLoggedIn && 
		   	false == _bIsInitialized &&
		   	scNetConnetced.GetState() )
		{
			_bIsInitialized = true;
		}

		return _bIsInitialized;
	}
	
	private void serviceReadyHandler()
	{
		_bIsLoggingIn = false;
		_bLoggedIn	  = true;

		// Writes and saves only on a change, so the next launch's Start initializes again.
		if( 1 != PlayerPrefs.GetInt("UseAGC", 0) )
		{
			PlayerPrefs.SetInt("UseAGC", 1 );
			PlayerPrefs.Save();
		}
	}

	private void	serviceNotReadyHandler( string error )
	{
	}

	public bool Logout()
	{
		// Obviously we wouldn't want to call logout if not
		// already logged in. We just quietly do nothing
		// if this is called and the player isn't logged in.
		bool retVal = false;
		if( _bLoggedIn || _bIsLoggingIn )
		{
			scGameAnalytics.GAnaEventWithTimeElapsed("soc:amazon:off");

			_bIsInitialized = false;
			_bIsLoggingIn = false;
			_bLoggedIn = false;

			// Stops Start signing in again automatically on the next launch.
			PlayerPrefs.SetInt("UseAGC", 0);
			PlayerPrefs.Save();
			retVal = true;
		}
		
		return retVal;
	}
	
	public bool ShowLeaderboard()
	{
		bool retVal = false;
		if( AmazonInit() &&
			true == _bLoggedIn && 
			true == scNetConnetced.GetState() )
		{
		}
		return retVal;
	}
	public bool ShowAchievements()
	{
		bool retVal = false;
		if( AmazonInit() &&
			_bLoggedIn && 
			scNetConnetced.GetState() )
		{
		}
		return retVal;
	}
	
	public bool AmazonSubmitScore( string sLeaderboardID, int iScore )
	{
		bool retVal = false;
		if( AmazonInit() && 
			_bLoggedIn && 
			scNetConnetced.GetState() )
		{
		}
		return retVal;
	}
	
	public bool AmazonSubmitAchievement( string sAchievementID, float fProgress = 100.0f )
	{
		bool retVal = false;
		if( AmazonInit() && 
			_bLoggedIn && 
			scNetConnetced.GetState() )
		{
		}
		return retVal;
	}
}
