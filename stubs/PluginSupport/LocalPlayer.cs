// Stand-in support for the sign-in plug-ins (Facebook, Twitter, Google Play Game Services; no SDK of its
// own): the local player that a run or a test names, and the friends it gives.
//   GAME_PLAYER  = "id" or "id:name"  the local player signed in to the services; unset: nobody signs in.
//   GAME_FRIENDS = path of a JSON file [ { "id": "...", "name": "...", "score": 0 }, ... ]: the player's
//                  friends and their scores; unset: no friends.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace StandIn
{
	public static class LocalPlayer
	{
		public static bool IsNamed
		{
			get { return null != Id; }
		}

		public static string Id
		{
			get
			{
				string sPlayer = Settings.Get( "GAME_PLAYER", null );
				if( null == sPlayer )
				{
					return null;
				}
				int iColon = sPlayer.IndexOf( ':' );
				return ( 0 > iColon ) ? sPlayer : sPlayer.Substring( 0, iColon );
			}
		}

		public static string Name
		{
			get
			{
				string sPlayer = Settings.Get( "GAME_PLAYER", null );
				if( null == sPlayer )
				{
					return null;
				}
				int iColon = sPlayer.IndexOf( ':' );
				return ( 0 > iColon ) ? sPlayer : sPlayer.Substring( iColon + 1 );
			}
		}
	}

	public sealed class LocalFriend
	{
		public string id;
		public string name;
		public int score;
	}

	public static class LocalFriends
	{
		// the friends in the file GAME_FRIENDS names (empty list when unset)
		public static List<LocalFriend> Load()
		{
			string sFile = Settings.Get( "GAME_FRIENDS", null );
			if( null == sFile )
			{
				return new List<LocalFriend>();
			}
			return JsonMapper.ToObject<List<LocalFriend>>( File.ReadAllText( sFile ) );
		}
	}
}
