// Stand-in for the Prime31 Google Play Game Services plug-in (Android): no Google Play here. Sign-in
// succeeds only when the setting GAME_PLAYER names a local player (StandIn.LocalPlayer); a leaderboard
// holds the friends of the file GAME_FRIENDS names and the scores submitted in this run; achievements
// unlocked in this run are kept. Its own screens (leaderboards, achievements) are printed. Answers come
// on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using StandIn;

public enum GPGLeaderboardTimeScope
{
	Today,
	ThisWeek
}

namespace Prime31
{
	public sealed class GPGScore
	{
		public string playerId;
		public string displayName;
		public long rank;
		public long value;
		public string avatarUrl;
	}

	public static class GPGManager
	{
		public static event Action<string> authenticationSucceededEvent;
		public static event Action<string> authenticationFailedEvent;
		public static event Action userSignedOutEvent;
		public static event Action<List<GPGScore>> loadScoresSucceededEvent;
		public static event Action<string, string> loadScoresFailedEvent;
		public static event Action<string, object> submitScoreSucceededEvent;
		public static event Action<string, string> submitScoreFailedEvent;
		public static event Action<string, bool> unlockAchievementSucceededEvent;
		public static event Action<string, string> unlockAchievementFailedEvent;

		internal static void Reset()
		{
			authenticationSucceededEvent = null;
			authenticationFailedEvent = null;
			userSignedOutEvent = null;
			loadScoresSucceededEvent = null;
			loadScoresFailedEvent = null;
			submitScoreSucceededEvent = null;
			submitScoreFailedEvent = null;
			unlockAchievementSucceededEvent = null;
			unlockAchievementFailedEvent = null;
		}

		internal static void AuthenticationSucceeded( string sPlayerId )
		{
			authenticationSucceededEvent?.Invoke( sPlayerId );
		}

		internal static void AuthenticationFailed( string sError )
		{
			authenticationFailedEvent?.Invoke( sError );
		}

		internal static void UserSignedOut()
		{
			userSignedOutEvent?.Invoke();
		}

		internal static void LoadScoresSucceeded( List<GPGScore> liScores )
		{
			loadScoresSucceededEvent?.Invoke( liScores );
		}

		internal static void LoadScoresFailed( string sLeaderboardId, string sError )
		{
			loadScoresFailedEvent?.Invoke( sLeaderboardId, sError );
		}

		internal static void SubmitScoreSucceeded( string sLeaderboardId, object oResult )
		{
			submitScoreSucceededEvent?.Invoke( sLeaderboardId, oResult );
		}

		internal static void SubmitScoreFailed( string sLeaderboardId, string sError )
		{
			submitScoreFailedEvent?.Invoke( sLeaderboardId, sError );
		}

		internal static void UnlockAchievementSucceeded( string sAchievementId, bool bNewlyUnlocked )
		{
			unlockAchievementSucceededEvent?.Invoke( sAchievementId, bNewlyUnlocked );
		}

		internal static void UnlockAchievementFailed( string sAchievementId, string sError )
		{
			unlockAchievementFailedEvent?.Invoke( sAchievementId, sError );
		}
	}

	public static class PlayGameServices
	{
		const string NOT_SIGNED_IN = "not signed in to Google Play (no local player named)";

		static bool _bSignedIn;
		// best score of the local player by leaderboard, and the achievements unlocked, in this run
		static readonly Dictionary<string, long> _dMyBest = new Dictionary<string, long>();
		static readonly HashSet<string> _hsAchievements = new HashSet<string>();

		internal static void Reset()
		{
			_bSignedIn = false;
			_dMyBest.Clear();
			_hsAchievements.Clear();
			GPGManager.Reset();
		}

		/// <summary>
		/// An empty body: the client id and options are ignored, where the real plug-in sets up the
		/// Play Games client with them; sign-in works without this call.
		/// </summary>
		public static void init( string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews )
		{
		}

		public static void attemptSilentAuthentication()
		{
			// The same as authenticate here: a real silent attempt shows no screen and fails when
			// the player never signed in, while this one signs in whenever GAME_PLAYER names a
			// player.
			PluginCallbacks.Later( SignIn );
		}

		public static void authenticate()
		{
			PluginCallbacks.Later( SignIn );
		}

		public static bool isSignedIn()
		{
			return _bSignedIn;
		}

		public static void signOut()
		{
			_bSignedIn = false;
			PluginCallbacks.Later( GPGManager.UserSignedOut );
		}

		public static void showLeaderboards()
		{
			Debug.Log( "PlayGameServices: leaderboards screen (not shown here)" );
		}

		public static void showAchievements()
		{
			Debug.Log( "PlayGameServices: achievements screen (not shown here), unlocked: " + string.Join( ", ", _hsAchievements ) );
		}

		public static void submitScore( string leaderboardId, long score, string scoreTag )
		{
			PluginCallbacks.Later( () =>
			{
				if( _bSignedIn )
				{
					long lBest;
					// Only a higher value replaces the best; a Play Games leaderboard may be set
					// to rank lower scores as better, which this stub never does.
					if( !_dMyBest.TryGetValue( leaderboardId, out lBest ) || lBest < score )
					{
						_dMyBest[leaderboardId] = score;
					}
					GPGManager.SubmitScoreSucceeded( leaderboardId, null );
				}
				else
				{
					GPGManager.SubmitScoreFailed( leaderboardId, NOT_SIGNED_IN );
				}
			} );
		}

		// the same scores whatever the time scope: the friends' and the local player's best, ranked
		public static void loadScoresForLeaderboard( string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow )
		{
			// isSocial and personalWindow are ignored as well: every friend of the file and the
			// player come back in one list, not the social or player-centred part Play Games would
			// give.
			PluginCallbacks.Later( () =>
			{
				if( !_bSignedIn )
				{
					GPGManager.LoadScoresFailed( leaderboardId, NOT_SIGNED_IN );
					return;
				}

				List<GPGScore> liScores = new List<GPGScore>();
				foreach( LocalFriend oFriend in LocalFriends.Load() )
				{
					liScores.Add( NewScore( oFriend.id, oFriend.name, oFriend.score ) );
				}
				long lBest;
				if( _dMyBest.TryGetValue( leaderboardId, out lBest ) )
				{
					liScores.Add( NewScore( LocalPlayer.Id, LocalPlayer.Name, lBest ) );
				}

				liScores.Sort( ( a, b ) => b.value.CompareTo( a.value ) );
				for( int i = 0; i < liScores.Count; i++ )
				{
					liScores[i].rank = i + 1;
				}
				GPGManager.LoadScoresSucceeded( liScores );
			} );
		}

		public static void unlockAchievement( string achievementId, bool showsCompletionNotification )
		{
			PluginCallbacks.Later( () =>
			{
				if( _bSignedIn )
				{
					GPGManager.UnlockAchievementSucceeded( achievementId, _hsAchievements.Add( achievementId ) );
				}
				else
				{
					GPGManager.UnlockAchievementFailed( achievementId, NOT_SIGNED_IN );
				}
			} );
		}

		static void SignIn()
		{
			if( LocalPlayer.IsNamed )
			{
				_bSignedIn = true;
				GPGManager.AuthenticationSucceeded( LocalPlayer.Id );
			}
			else
			{
				GPGManager.AuthenticationFailed( NOT_SIGNED_IN );
			}
		}

		static GPGScore NewScore( string sId, string sName, long lValue )
		{
			GPGScore oScore = new GPGScore();
			oScore.playerId = sId;
			oScore.displayName = sName;
			oScore.value = lValue;
			oScore.avatarUrl = string.Empty;
			return oScore;
		}
	}
}
