/*
 * Holds Game Center player records along with static entry points and callbacks for login,
 * leaderboards, scores and achievements. stGameCenterPlayer is one player's row of rank, score,
 * name and picture. scGameCenter keeps a 3 by 15 grid of those rows, a friends array and the local
 * player's own row. GameCenterInit clears the grid once. Login and logout post analytics events,
 * and logout also stores 0 under a prefs key. The action methods log and return false or zero.
 */
using UnityEngine;
using System.Collections.Generic;

//USING PRIME31 iOS GAME CENTER

public struct stGameCenterPlayer
{
	public int iScore;
	/// <summary>
	/// Text form of the score, kept beside the numeric iScore.
	/// </summary>
	public string sScore;
	public int iRank;
	public string sName;
	public string			sDisplayName;		//Player display name
	public string sID;
	public bool bHasMugshot;
	public Texture2D tMugshot;
	public string sMugURL;
	/// <summary>
	/// Marks the local player's own row.
	/// </summary>
	public bool bIsMe;

	//**************************
	public void Clear()
	{
		iScore = 0;
		sScore = string.Empty;
		iRank = 0;
		sName = string.Empty;
		sID = string.Empty;
		bHasMugshot = false;
		tMugshot = null;
		sMugURL = string.Empty;
		bIsMe = false;
	}

}

public sealed class scGameCenter : MonoBehaviour
{
	/// <summary>
	/// Shared picture, assigned from outside this class.
	/// </summary>
	public static Texture2D			txDefaultMugshot;
	
	private static bool				bIsInitialized	= false;
	public static bool				bGameCenterSessionIsLoggedIn = false;
	public static bool				bGameCenterLoginInProgress = false;

	private static bool				bGameCenterEventsAreRegistered=false;
	/// <summary>
	/// Three rows of 15 slots each, cleared by GameCenterInit.
	/// </summary>
	public static stGameCenterPlayer[,]	aGameCenterPlayerList=new stGameCenterPlayer[3,15];
	/// <summary>
	/// Sized by GCplayerDataLoaded from the number of friends it receives.
	/// </summary>
	private static stGameCenterPlayer[] oMyFriends;
	private static stGameCenterPlayer		oMyScore=new stGameCenterPlayer();
	private static string			sGameCenterLeaderboardID="highscore";
	public static bool				bUseGameCenter=false;
	
	private static int				iCurrentLeaderboardReturn=0;
	
	void Start()
	{
	}

	/// <summary>
	/// Clears the grid on the first call only, and returns true from then on.
	/// </summary>
	public static bool GameCenterInit() 
	{
		//Custom game center init
		if(!bIsInitialized){
			bIsInitialized=true;
			
			// The bounds 3 and 15 match the dimensions of aGameCenterPlayerList.
			for (int k=0;k<3;k++){
				for (int i=0;i<15;i++){
					aGameCenterPlayerList[k,i].Clear();
				}
			}
		}
		
		return bIsInitialized;
	}
	
	//***********************************************************
	// EVENTS: GAME CENTER
	//***********************************************************
	
	//EVENT
	public static void GameCenterLogin()
	{
		Debug.Log("GAME CENTER Login");
		
		// Logged with the time since startup as its value.
		scGameAnalytics.GAnaEventWithTimeElapsed("soc:gamecenter:on");
	}
	
	private static void GCplayerAuthenticated()
	{
		Debug.Log("GAME CENTER Logged In");
		
		if(!bGameCenterSessionIsLoggedIn){
		}
	}
	private static void GCplayerFailedToAuthenticate(string sError)
	{
		Debug.Log("GAME CENTER Failed to Authenticate Player - "+sError);
	}

	//EVENT
	public static void GameCenterLogout()
	{
		Debug.Log("GAMECENTER Logging Out");
		
		scGameAnalytics.GAnaEventWithTimeElapsed("soc:gamecenter:off");
		
		// Saved at once, so the 0 is still stored after a restart.
		PlayerPrefs.SetInt("UseGC",0);
		PlayerPrefs.Save();
	}
	
	//ACTION
	public static float GCGetLeaderboard()
	{
		Debug.Log("GAMECENTER Leaderboard");
		
		float waitTime=0.0f;
		
		return waitTime;
	}
	public static bool GCGetAchievements()
	{
		Debug.Log("GAMECENTER Achievements");
		
		bool success = false;
		
		return success;
	}

	//ACTION
	public static bool GCSubmitScore(int iScore)
	{
		bool success=false;
		
		Debug.Log("GAMECENTER Score Submitted");
		
		return success;
	}

	//ACTION
	public static bool GCSubmitAchievement(string sAchieve)
	{
		bool success=false;
		
		Debug.Log("GAMECENTER Achievement Submitted - "+sAchieve);
		
		return success;
	}

	//---------------------------
	// GAMEC CENTER CALLBACKS
	//---------------------------
	
	//EVENT
	private static void GCplayerDataLoaded(List<GameCenterPlayer> liPlayers)
	{
		Debug.Log("GAME CENTER Loaded Friends - "+liPlayers.Count);
		
		// The count is capped at 128: with 200 players only 128 slots are made. With 0 players the
		// old array is kept and no leaderboard is requested.
		int iSize=liPlayers.Count;
		if(128 < iSize){
			iSize=128;
		}
		
		if(0 < iSize) {
			oMyFriends=new stGameCenterPlayer[iSize];
			
			GCGetLeaderboard();
		}
	}

	//EVENT
	private static void GCloadPlayerDataFailed(string sError)
	{
		Debug.Log("GAME CENTER Failed to Get Player Friends - "+sError);
	}

	//EVENT
	private static void GCprofilePhotoLoaded(string sPath) 
	{
		Debug.Log("GAME CENTER Loaded Player Avatar at - "+sPath);
		// Loads a texture from Resources using the path given by the callback and stores it on the
		// local player's row.
		oMyScore.tMugshot=(Texture2D)Resources.Load(sPath);
	}
	
	//EVENT
	private static void GCprofilePhotoFailed(string sError)
	{
		Debug.Log("GAME CENTER Failed to Get Player Avatar - "+sError);
	}
	
	//EVENT
	private static void GCplayerLoggedOut()
	{
		Debug.Log("GAME CENTER Logged Out");
	}

	//EVENT
	private static void GCreportScoreFinished(string sCategory)
	{
		Debug.Log("GAME CENTER Score Successfully Reported for "+sCategory);
	}
	
	//EVENT
	private static void GCreportScoreFailed(string sError)
	{
		Debug.Log("GC Score Failed to Report - "+sError);
	}
	
	private static void GCretrieveScoresForPlayerIdFailed(string sError)
	{
		Debug.Log("GAME CENTER Request for Leaderboard Data by ID Failed - "+sError);
	}
	
	private static void GCcategoriesLoaded(List<GameCenterLeaderboard> liLeaderboards)
	{
	}

	//EVENT
	private static void GCloadCategoryTitlesFailed(string sError)
	{
	}

	//EVENT
	private static void GCreportAchievementFailed(string sError)
	{
		Debug.Log("GAME CENTER Achievement Failed to Update "+sError);
	}
	//EVENT
	private static void GCreportAchievementFinished(string sIdentifier)
	{
		Debug.Log("GAME CENTER Achievement Completed "+sIdentifier);
	}
	//EVENT
	private static void GCloadAchievementsFailed(string sError)
	{
	}
	//EVENT
	private static void GCachievementsLoaded(List<GameCenterAchievement> liAchievements)
	{
	}
	//EVENT
	private static void GCresetAchievementsFailed(string sError)
	{
	}
	//EVENT
	private static void GCresetAchievementsFinished()
	{
	}
	//EVENT
	private static void GCretrieveAchievementMetadataFailed(string sError)
	{
	}
	//EVENT
	private static void GCachievementMetadataLoaded(List<GameCenterAchievementMetadata> liAchievementMetadata)
	{
	}
	//EVENT
	private static void GClocalPlayerDidSelectChallengeEvent(GameCenterChallenge gcChallenge)
	{
	}
	//EVENT
	private static void GClocalPlayerDidCompleteChallengeEvent(GameCenterChallenge gcChallenge)
	{
	}
	//EVENT
	private static void GCremotePlayerDidCompleteChallengeEvent(GameCenterChallenge gcChallenge)
	{
	}
	//EVENT
	private static void GCchallengesLoadedEvent(List<GameCenterChallenge> liChallenges)
	{
	}
	//EVENT
	private static void GCchallengesFailedToLoadEvent(string sError)
	{
	}
	//EVENT
	private static void GCchallengeIssuedSuccessfullyEvent(List<object> liPlayerIds)
	{
	}
	//EVENT
	private static void GCchallengeNotIssuedEvent()
	{
	}
}

/// <summary>
/// Empty types that serve as the element and parameter types in the callbacks above.
/// </summary>
public class GameCenterPlayer {}
public class GameCenterScore {}
public class GameCenterLeaderboard {}
public class GameCenterAchievement {}
public class GameCenterAchievementMetadata {}
public class GameCenterChallenge {}
