// Stand-in for the Prime31 Twitter plug-in (Android): no Twitter here. The login dialog signs in only
// when the setting GAME_PLAYER names a local player (StandIn.LocalPlayer); tweets are printed. Answers
// come on the next frame.
using System;
using UnityEngine;
using StandIn;

public static class TwitterManager
{
	public static event Action<string> loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action<object> requestDidFinishEvent;
	public static event Action<string> requestDidFailEvent;
	public static event Action twitterInitializedEvent;

	internal static void Initialized()
	{
		twitterInitializedEvent?.Invoke();
	}

	internal static void LoginSucceeded( string sUserName )
	{
		loginSucceededEvent?.Invoke( sUserName );
	}

	internal static void LoginFailed( string sError )
	{
		loginFailedEvent?.Invoke( sError );
	}

	internal static void RequestFinished( object oResult )
	{
		requestDidFinishEvent?.Invoke( oResult );
	}

	internal static void RequestFailed( string sError )
	{
		requestDidFailEvent?.Invoke( sError );
	}
}

public static class TwitterCombo
{
	const string NOT_SIGNED_IN = "not signed in to Twitter (no local player named)";

	static bool _bLoggedIn;

	public static void init( string consumerKey, string consumerSecret )
	{
		// The keys are ignored and the initialized event always follows; the real plug-in needs
		// them to authorize the app with Twitter.
		PluginCallbacks.Later( TwitterManager.Initialized );
	}

	public static void showLoginDialog()
	{
		PluginCallbacks.Later( () =>
		{
			if( LocalPlayer.IsNamed )
			{
				_bLoggedIn = true;
				TwitterManager.LoginSucceeded( LocalPlayer.Name );
			}
			else
			{
				TwitterManager.LoginFailed( NOT_SIGNED_IN );
			}
		} );
	}

	public static bool isLoggedIn()
	{
		return _bLoggedIn;
	}

	public static void logout()
	{
		_bLoggedIn = false;
	}

	public static void postStatusUpdate( string status )
	{
		Post( "\"" + status + "\"" );
	}

	public static void postStatusUpdate( string status, string pathToImage )
	{
		Post( "\"" + status + "\" with image " + pathToImage );
	}

	static void Post( string sWhat )
	{
		PluginCallbacks.Later( () =>
		{
			if( _bLoggedIn )
			{
				Debug.Log( "Twitter: tweeted " + sWhat );
				TwitterManager.RequestFinished( sWhat );
			}
			else
			{
				TwitterManager.RequestFailed( NOT_SIGNED_IN );
			}
		} );
	}
}
