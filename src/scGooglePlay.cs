using UnityEngine;
using System.Collections.Generic;
using Prime31;

//USING PRIME31 PIPE TOOLS

public struct stGooglePlayer
{
	public int				iScore;
	public int				iRank;
	public string			sName;
	public string			sID;
	public Texture2D		tMugshot;
	public string			sMugURL;
	public bool				bIsMe;
	
	public void Clear()
	{
		iScore			= 0;
		iRank 			= 0;
		sName			= string.Empty;
		sID				= string.Empty;
		tMugshot		= null;
		sMugURL			= string.Empty;
		bIsMe			= false;
	}
}

/// <summary>
/// Per-instance Google Play state. Unlike scGameCenter, nothing here is static.
/// </summary>
public sealed class scGooglePlay : MonoBehaviour
{
	bool		bIsInitialized;
	public bool		bGoogleSessionIsLoggedIn;
	public bool		bGoogleLoginInProgress;
	
	bool		bGoogleEventsAreRegistered;
	public Texture2D		txDefaultMugshot;
	
	string		sGPClientIdent		="YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
	string 		sGPLeaderBoardID	="YOUR_LEADERBOARD_ID";
	int			iCurrentLeaderboardReturn;
	
	public stGooglePlayer[,]		aGooglePlayerList=new stGooglePlayer[3,15];
	
	bool		bAttemptingSilentLogin;
	
	// Use this for initialization
	void Start()
	{
		// If the device is offline at Start, nothing initializes here, and a later GoogleLogin
		// call tries GoogleInit again.
		GoogleInit();
	}
	
	public bool GoogleInit()
	{
		// Runs once per sign-out (GoogleLogout clears the flag) and only when the network is up.
		// Offline it returns false, so the call can be retried later.
		if(scNetConnetced.GetState() && !bIsInitialized){
			bIsInitialized=true;
			
			for (int k=0;k<3;k++){
				for (int i=0;i<15;i++){
					aGooglePlayerList[k,i].Clear();
				}
			}
			
			// This guard stops handlers being added twice, which would make every callback fire
			// twice.
			if(!bGoogleEventsAreRegistered){
				bGoogleEventsAreRegistered=true;
				
				GPGManager.authenticationSucceededEvent += GPLoginSuccessCallback;
				GPGManager.authenticationFailedEvent += GPLoginFailCallback;
				
				GPGManager.loadScoresSucceededEvent += GPGetLeaderboardSuccessCallback;
				GPGManager.loadScoresFailedEvent += GPGetLeaderboardFailCallback;
				
				GPGManager.submitScoreSucceededEvent += GPSubmitScoreSuccessCallback;
				GPGManager.submitScoreFailedEvent += GPSubmitScoreFailCallback;
				
				GPGManager.unlockAchievementSucceededEvent += GPunlockAchievementSucceededEvent;
				GPGManager.unlockAchievementFailedEvent += GPunlockAchievementFailedEvent;
			}
			
			// Handlers are subscribed before init, so any authentication result from init reaches
			// them.
			PlayGameServices.init(sGPClientIdent,false,true,true);
			
			// Signs in automatically only if the player opted in before ("UseGPG" is 1).
			if(PlayerPrefs.GetInt("UseGPG",0)==1)
				GoogleLogin();
		}
		
		return bIsInitialized;
	}
	
	public void GoogleLogin()
	{
		// The in-progress flag blocks a second login while one is pending. GoogleInit runs here first
		// so login also works when Start was offline, and a login it starts itself blocks this one.
		if(GoogleInit() && !bGoogleSessionIsLoggedIn && !bGoogleLoginInProgress && scNetConnetced.GetState()){
			scGameAnalytics.GAnaEventWithTimeElapsed("soc:googleplay:on");
			
			// The opt-in is saved before the result arrives, so the next launch retries even if
			// the app closes mid-login.
			PlayerPrefs.SetInt("UseGPG",1);
			PlayerPrefs.Save();
			
			bGoogleSessionIsLoggedIn=false;
			bGoogleLoginInProgress=true;
			
			// Marks the first silent attempt, so the fail callback knows to fall back to the
			// interactive login.
			bAttemptingSilentLogin=true;
			PlayGameServices.attemptSilentAuthentication();
		}
	}
	
	// EVENT
	private void GPLoginSuccessCallback(string sMessage)
	{
		bGoogleSessionIsLoggedIn = true;
		bGoogleLoginInProgress=false;
		
		if(PlayerPrefs.GetInt("UseGPG")!=1){
			PlayerPrefs.SetInt("UseGPG",1);
			PlayerPrefs.Save();
		}
	}
	
	// EVENT: If the silent login failed (i.e. this is a new device or they never logged in before) we need to call login() which will show the
	// GPG login view. This ensures we always end up succesfully signed in.
	private void GPLoginFailCallback(string sMessage)
	{
		// After a silent attempt fails, the first failure opens the login UI. A failure after that
		// clears both session flags.
		if(bAttemptingSilentLogin){
			bAttemptingSilentLogin = false;
			
			// We were doing a silent login so now we are going to actually pop the login UI by calling authenticate
			if(!PlayGameServices.isSignedIn()){
				PlayGameServices.authenticate();
			}else {
				GPLoginSuccessCallback("silently authenticated");
			}
		}else{
			bGoogleSessionIsLoggedIn = false;
			bGoogleLoginInProgress=false;
		}
	}
	
	public bool GPSubmitScore(int iScore)
	{
		bool bSuccess=false;
		
		// Scores of zero or below are never sent. True only means the request went out, not that
		// it was accepted.
		if(bGoogleSessionIsLoggedIn && scNetConnetced.GetState() && 0<iScore){
			PlayGameServices.submitScore(sGPLeaderBoardID,iScore,string.Empty);
			bSuccess=true;
		}
		
		return bSuccess;
	}

	private void GPSubmitScoreSuccessCallback(string sMessage,object oResult)
	{
	}
	
	private void GPSubmitScoreFailCallback(string sError,string sMessage)
	{
	}
	
	public float GPGetLeaderboard()
	{
		float waitTime=0.0f;
		
		if(bGoogleSessionIsLoggedIn && scNetConnetced.GetState()){
			// Opens the service's own leaderboard UI. The returned wait is always 0.
			PlayGameServices.showLeaderboards();
		}
		
		return waitTime;
	}

	public bool GPGetAchievements()
	{
		bool success = false;
		
		if(bGoogleSessionIsLoggedIn && scNetConnetced.GetState()){
			PlayGameServices.showAchievements();
			success = true;
		}
		return success;
	}

	private void GPGetLeaderboardSuccessCallback(List<GPGScore> liScores)
	{
		// At most 15 rows, to match the grid's second dimension.
		int count=liScores.Count;
		if(15 < liScores.Count){
			count=15;
		}
		
		// Clears the whole row first, so a shorter result leaves no stale entries. For example, 10
		// scores leave slots 10 to 14 empty.
		for (int i=0;i<aGooglePlayerList.GetLength(1);i++){
			aGooglePlayerList[iCurrentLeaderboardReturn,i].Clear();
		}
		
		for (int i=0;i<count;i++){
			aGooglePlayerList[iCurrentLeaderboardReturn,i].sID=liScores[i].playerId;
			aGooglePlayerList[iCurrentLeaderboardReturn,i].sName=liScores[i].displayName;
			aGooglePlayerList[iCurrentLeaderboardReturn,i].iRank=(int)liScores[i].rank;
			aGooglePlayerList[iCurrentLeaderboardReturn,i].iScore=(int)liScores[i].value;
			aGooglePlayerList[iCurrentLeaderboardReturn,i].sMugURL=liScores[i].avatarUrl;
		}
		
		// Results arrive in a chain: slot 0's result requests ThisWeek into slot 1, and slot 1's
		// result requests Today into slot 2. After slot 2 the index is set to 3 and no further
		// load is requested.
		if(0 == iCurrentLeaderboardReturn){
			iCurrentLeaderboardReturn=1;
			PlayGameServices.loadScoresForLeaderboard(sGPLeaderBoardID,GPGLeaderboardTimeScope.ThisWeek,true,true);
		}else if(1 == iCurrentLeaderboardReturn){
			iCurrentLeaderboardReturn=2;
			PlayGameServices.loadScoresForLeaderboard(sGPLeaderBoardID,GPGLeaderboardTimeScope.Today,true,true);
		}else{
			iCurrentLeaderboardReturn=3;
		}
	}
	
	private void GPGetLeaderboardFailCallback(string sError,string sMessage)
	{
	}

	public bool GPSubmitAchievement(string sAchievement)
	{
		bool success=false;
		
		if(bGoogleSessionIsLoggedIn && scNetConnetced.GetState()){
			PlayGameServices.unlockAchievement(sAchievement,false);
			success=true;
		}
		
		return success;
	}

	private void GPunlockAchievementSucceededEvent(string sAchievement,bool bIsNew)
	{
	}
	
	private void GPunlockAchievementFailedEvent(string sError,string sMessage)
	{
	}

	public void GoogleLogout()
	{
		// signOut is called only when a session is actually active.
		if(PlayGameServices.isSignedIn()){
			PlayGameServices.signOut();
		}

		scGameAnalytics.GAnaEventWithTimeElapsed("soc:googleplay:off");
		
		// Removes the same handlers that GoogleInit added, so no callbacks arrive after logout.
		// The next login runs GoogleInit again, which adds them back.
		bIsInitialized=false;
		if(bGoogleEventsAreRegistered){
			bGoogleEventsAreRegistered=false;
			
			GPGManager.authenticationSucceededEvent -= GPLoginSuccessCallback;
			GPGManager.authenticationFailedEvent -= GPLoginFailCallback;
			
			GPGManager.loadScoresSucceededEvent -= GPGetLeaderboardSuccessCallback;
			GPGManager.loadScoresFailedEvent -= GPGetLeaderboardFailCallback;
			
			GPGManager.submitScoreSucceededEvent -= GPSubmitScoreSuccessCallback;
			GPGManager.submitScoreFailedEvent -= GPSubmitScoreFailCallback;
			
			GPGManager.unlockAchievementSucceededEvent -= GPunlockAchievementSucceededEvent;
			GPGManager.unlockAchievementFailedEvent -= GPunlockAchievementFailedEvent;
		}
		
		// Saving the opt-out stops GoogleInit from signing in automatically on the next launch.
		PlayerPrefs.SetInt("UseGPG",0);
		PlayerPrefs.Save();
		
		bGoogleSessionIsLoggedIn = false;
		bGoogleLoginInProgress=false;
	}
}
