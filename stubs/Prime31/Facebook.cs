// Stand-in for the Prime31 Facebook plug-in (Android): no Facebook here. The login opens a session only
// when the setting GAME_PLAYER names a local player (StandIn.LocalPlayer); friends and their scores are
// those of the file GAME_FRIENDS names; posts are printed. Answers come on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using StandIn;

namespace Prime31
{
	public sealed class FacebookMeResult
	{
		public string id;
		public string name;
	}

	public sealed class FacebookFriendsResult
	{
		public List<FacebookFriend> data = new List<FacebookFriend>();
	}
}

public sealed class FacebookFriend
{
	public string id;
	public string name;
}

public enum FacebookSessionDefaultAudience
{
	Friends
}

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action preLoginSucceededEvent;
	public static event Action<P31Error> loginFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;
	public static event Action<P31Error> dialogFailedEvent;
	public static event Action<object> graphRequestCompletedEvent;
	public static event Action<P31Error> graphRequestFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<P31Error> reauthorizationFailedEvent;
	public static event Action<Dictionary<string, object>> shareDialogSucceededEvent;
	public static event Action<P31Error> shareDialogFailedEvent;

	internal static void Reset()
	{
		sessionOpenedEvent = null;
		preLoginSucceededEvent = null;
		loginFailedEvent = null;
		dialogCompletedWithUrlEvent = null;
		dialogFailedEvent = null;
		graphRequestCompletedEvent = null;
		graphRequestFailedEvent = null;
		reauthorizationSucceededEvent = null;
		reauthorizationFailedEvent = null;
		shareDialogSucceededEvent = null;
		shareDialogFailedEvent = null;
	}

	internal static void LoginSucceeded()
	{
		preLoginSucceededEvent?.Invoke();
		sessionOpenedEvent?.Invoke();
	}

	internal static void LoginFailed( P31Error oError )
	{
		loginFailedEvent?.Invoke( oError );
	}

	internal static void ReauthorizationSucceeded()
	{
		reauthorizationSucceededEvent?.Invoke();
	}

	internal static void ReauthorizationFailed( P31Error oError )
	{
		reauthorizationFailedEvent?.Invoke( oError );
	}

	internal static void DialogCompleted( string sUrl )
	{
		dialogCompletedWithUrlEvent?.Invoke( sUrl );
	}

	internal static void DialogFailed( P31Error oError )
	{
		dialogFailedEvent?.Invoke( oError );
	}
}

public static class FacebookCombo
{
	const string NOT_SIGNED_IN = "not signed in to Facebook (no local player named)";

	// the session of this run: open after a login, with the permissions granted
	internal static bool bSessionOpen;
	internal static List<string> liPermissions = new List<string>();

	internal static P31Error NotSignedIn()
	{
		return new P31Error( NOT_SIGNED_IN );
	}

	internal static void Reset()
	{
		logout();
		Facebook.instance._dScores.Clear();
		FacebookManager.Reset();
	}

	/// <summary>
	/// An empty body: the real plug-in starts the native Facebook SDK here, but the stub keeps no
	/// state that needs it, so a login works with or without this call.
	/// </summary>
	public static void init()
	{
	}

	public static bool isSessionValid()
	{
		return bSessionOpen;
	}

	public static void loginWithReadPermissions( string[] permissions )
	{
		PluginCallbacks.Later( () =>
		{
			if( LocalPlayer.IsNamed )
			{
				bSessionOpen = true;
				Grant( permissions );
				FacebookManager.LoginSucceeded();
			}
			else
			{
				FacebookManager.LoginFailed( NotSignedIn() );
			}
		} );
	}

	/// <summary>
	/// defaultAudience is ignored, so nothing records who would see posts; the real plug-in sets
	/// with it the audience of what the app publishes. Permissions are only added to the session's
	/// list, never removed.
	/// </summary>
	public static void reauthorizeWithPublishPermissions( string[] permissions, FacebookSessionDefaultAudience defaultAudience )
	{
		PluginCallbacks.Later( () =>
		{
			if( bSessionOpen && LocalPlayer.IsNamed )
			{
				Grant( permissions );
				FacebookManager.ReauthorizationSucceeded();
			}
			else
			{
				FacebookManager.ReauthorizationFailed( NotSignedIn() );
			}
		} );
	}

	public static void showDialog( string dialogType, Dictionary<string, string> options )
	{
		Debug.Log( "Facebook: dialog " + dialogType + " (no dialog here)" );

		PluginCallbacks.Later( () =>
		{
			if( bSessionOpen )
			{
				// closed without sending: nobody to send to
				FacebookManager.DialogCompleted( string.Empty );
			}
			else
			{
				FacebookManager.DialogFailed( NotSignedIn() );
			}
		} );
	}

	public static void logout()
	{
		bSessionOpen = false;
		liPermissions.Clear();
	}

	static void Grant( string[] permissions )
	{
		foreach( string sPermission in permissions )
		{
			if( !liPermissions.Contains( sPermission ) )
			{
				liPermissions.Add( sPermission );
			}
		}
	}
}

public sealed class Facebook
{
	static readonly Facebook _instance = new Facebook();

	// scores posted in this run, by user id
	internal readonly Dictionary<string, int> _dScores = new Dictionary<string, int>();

	public static Facebook instance
	{
		get { return _instance; }
	}

	public void checkSessionValidityOnServer( Action<bool> completionHandler )
	{
		// Answers the local flag without asking any server, so a session stays valid until logout
		// or Reset.
		PluginCallbacks.Later( () => completionHandler( FacebookCombo.bSessionOpen ) );
	}

	public void getSessionPermissionsOnServer( Action<string, List<string>> completionHandler )
	{
		PluginCallbacks.Later( () =>
		{
			if( FacebookCombo.bSessionOpen )
			{
				completionHandler( null, new List<string>( FacebookCombo.liPermissions ) );
			}
			else
			{
				completionHandler( FacebookCombo.NotSignedIn().message, null );
			}
		} );
	}

	public void getMe( Action<string, FacebookMeResult> completionHandler )
	{
		PluginCallbacks.Later( () =>
		{
			if( FacebookCombo.bSessionOpen && LocalPlayer.IsNamed )
			{
				FacebookMeResult obMe = new FacebookMeResult();
				obMe.id = LocalPlayer.Id;
				obMe.name = LocalPlayer.Name;
				completionHandler( null, obMe );
			}
			else
			{
				completionHandler( FacebookCombo.NotSignedIn().message, null );
			}
		} );
	}

	public void getFriends( Action<string, FacebookFriendsResult> completionHandler )
	{
		PluginCallbacks.Later( () =>
		{
			if( FacebookCombo.bSessionOpen )
			{
				FacebookFriendsResult obFriends = new FacebookFriendsResult();
				foreach( LocalFriend oFriend in LocalFriends.Load() )
				{
					FacebookFriend oEntry = new FacebookFriend();
					oEntry.id = oFriend.id;
					oEntry.name = oFriend.name;
					obFriends.data.Add( oEntry );
				}
				completionHandler( null, obFriends );
			}
			else
			{
				completionHandler( FacebookCombo.NotSignedIn().message, null );
			}
		} );
	}

	public void fetchProfileImageForUserId( string userId, Action<Texture2D, string> completionHandler )
	{
		// no pictures here
		PluginCallbacks.Later( () => completionHandler( null, userId ) );
	}

	// answers { "data": [ { "score": n } ] } for a user with a score, { "data": [] } otherwise
	public void getScores( string userId, Action<string, object> completionHandler )
	{
		PluginCallbacks.Later( () =>
		{
			if( !FacebookCombo.bSessionOpen )
			{
				completionHandler( FacebookCombo.NotSignedIn().message, null );
				return;
			}

			List<object> liData = new List<object>();
			int iScore;
			if( !_dScores.TryGetValue( userId, out iScore ) )
			{
				foreach( LocalFriend oFriend in LocalFriends.Load() )
				{
					if( oFriend.id == userId )
					{
						_dScores[userId] = oFriend.score;
						break;
					}
				}
			}
			if( _dScores.TryGetValue( userId, out iScore ) )
			{
				Dictionary<string, object> dEntry = new Dictionary<string, object>();
				dEntry["score"] = iScore;
				liData.Add( dEntry );
			}

			Dictionary<string, object> dResult = new Dictionary<string, object>();
			dResult["data"] = liData;
			completionHandler( null, dResult );
		} );
	}

	// the handler gets true when the score was not posted
	public void postScore( int score, Action<bool> completionHandler )
	{
		PluginCallbacks.Later( () =>
		{
			bool bError = !( FacebookCombo.bSessionOpen && LocalPlayer.IsNamed );
			if( !bError )
			{
				_dScores[LocalPlayer.Id] = score;
			}
			completionHandler( bError );
		} );
	}

	public void postMessageWithLink( string message, string link, string linkName, Action<string, object> completionHandler )
	{
		Post( "message \"" + message + "\" link " + link + " (" + linkName + ")", completionHandler );
	}

	public void postImage( byte[] image, string message, Action<string, object> completionHandler )
	{
		Post( "image of " + image.Length + " bytes, \"" + message + "\"", completionHandler );
	}

	void Post( string sWhat, Action<string, object> completionHandler )
	{
		PluginCallbacks.Later( () =>
		{
			if( FacebookCombo.bSessionOpen )
			{
				Debug.Log( "Facebook: posted " + sWhat );
				completionHandler( null, new Dictionary<string, object>() );
			}
			else
			{
				completionHandler( FacebookCombo.NotSignedIn().message, null );
			}
		} );
	}
}
