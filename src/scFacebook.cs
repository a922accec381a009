using UnityEngine;
using System.Collections.Generic;
using Prime31;

//*************************************
//
//	Spooky Corporate Warfare
//
//	scFacebook - a utility class that contains the facebook related functions like sign in, out,
//		interacting with facebook (invite friends and set high scores).
//
//*************************************

public class scFacebook : MonoBehaviour {
	//************************************
	// Variables
	//
	//	Type	Name	Description
	//	---		-------	-----------
	//	bool	bFacebookEventsAreRegistered	whether or not events are registered
	//	bool	bIsLoggingIn	whether or not signing in is in progress
	//	bool	bFacebookSessionIsLoggedIn	whether or not Facebook is signed in
	//	bool	bHasPublishPermission	whether or not facebook has publishing permission to allow this app to send messages
	//	bool	bIsInitialized	whether or not it's been initialized
	//	bool	bMyProfileIsLoading	whether or not my profile is being loaded
	//	bool	bMyProfileIsLoaded	whether or not my profile has been loaded
	//	stFacebookFriend[]	oFacebookLoadedFriends	list of friends that's been loaded
	//	stFacebookFriend	oFacebookMe	contains my own profile
	//	stFacebookFriend[]	aFacebookFriendList	list of friends I can view the game state of, a small subset of oFacebookLoadedFriends
	//	int	iFacebookFriendCount	count of the aFacebookFriendList, apparently can't be returned through a method...?
	//	Texture2D	txDefaultMugshot	the default mugshot for people with default picture
	//	Texture2D[]	txAIMugshots	dummy AI's mugshots
	//	string[]	sAINames	dummy AI's names
	//	string	sFBAppID	Facebook App ID
	//	float	fTimeout	timeout for login
	//	int	iCascadeScoreIndex	the index that's currently being grabbed for scores, used to cascade into next one to grab

	bool bFacebookEventsAreRegistered;	//whether or not events are registered
	/// <summary>
	/// Cleared when login finishes, fails, times out or a dialog or graph request fails. Most
	/// callbacks do nothing unless it is still set, so late events from a cancelled login are
	/// ignored.
	/// </summary>
	public bool bIsLoggingIn;	//whether or not signing in is in progress
	public bool bFacebookSessionIsLoggedIn;	//whether or not Facebook is signed in
	public bool bHasPublishPermission;	//whether or not facebook has publishing permission to allow this app to send messages
	bool bIsInitialized;	//whether or not it's been initialized
	bool bMyProfileIsLoading;	//whether or not my profile is being loaded
	public bool bMyProfileIsLoaded;	//whether or not my profile has been loaded
	stFacebookFriend[] oFacebookLoadedFriends;	//list of friends that's been loaded
	public stFacebookFriend oFacebookMe=new stFacebookFriend();	//contains my own profile
	public stFacebookFriend[] aFacebookFriendList=new stFacebookFriend[15];	//list of friends I can view the game state of, a small subset of oFacebookLoadedFriends
	public int iFacebookFriendCount;	//count of the aFacebookFriendList, apparently can't be returned through a method...?
	public Texture2D txDefaultMugshot;	//the default mugshot for people with default picture
	public Texture2D[] txAIMugshots;	//dummy AI's mugshots
	string[] sAINames=new string[]{"Agate","Bitford","Crystal","Jade","Jet","Onyx","Quartz","Rockford","Classy"};	//dummy AI's names
	string sFBAppID="YOUR_FACEBOOK_APP_ID";	//Facebook App ID
	/// <summary>
	/// Counted down in Update only while bIsLoggingIn is set. Reaching zero drops the login flag
	/// but leaves the session state unchanged.
	/// </summary>
	float fTimeout;	//timeout for login
	int iCascadeScoreIndex;	//the index that's currently being grabbed for scores, used to cascade into next one to grab

	//
	//************************************

	// Use this for initialization
	void Start () {
		//Initializes player pref key for facebook use to 0 (not using facebook)
		if(!PlayerPrefs.HasKey("UseFB")){
			// A value of 1 makes FacebookInit start a login automatically. Only a successful login
			// sets it to 1, and only logout resets it to 0.
			PlayerPrefs.SetInt("UseFB",0);
			PlayerPrefs.Save();
		}

		FacebookInit();
	}

	// Update is called once per frame
	void Update () {
		//checks for timeout (etern loops can via internet-loss)
		if(bIsLoggingIn && 0<fTimeout){
			// Uses unscaled time so the countdown keeps running while the game is paused with
			// timeScale at zero.
			fTimeout-=Time.unscaledDeltaTime;
			if(0>=fTimeout){
				bIsLoggingIn=false;
			}
		}
	}

	//returns my facebook ID
	public string GetMyID(){
		return oFacebookMe.sID;
	}

	/// <summary>
	/// Shows the incentive.
	/// </summary>
	/// <returns><c>true</c> if the login incentive has not been granted yet</returns>
	public bool ShowIncentive(){
		// FBFLog is written only when the reward is granted, so this stays true until the first
		// successful login.
		return !PlayerPrefs.HasKey("FBFLog");
	}

	/// <summary>
	/// Logs in to facebook, called by facebook log-in button
	/// </summary>
	/// <returns><c>true</c>, if new login went starting, <c>false</c> otherwise.</returns>
	public bool FBLogin(){
		bool bResult=false;

		//check if it's ready and connected
		if(FacebookInit() && !bFacebookSessionIsLoggedIn && !bIsLoggingIn && scNetConnetced.GetState()){
            // The session, logging-in and init flags are all checked, so a repeat press during a
            // login or after sign-in starts nothing and returns false.
            scGameAnalytics.GAnaEventWithTimeElapsed ("soc:fbook:on");

			bIsLoggingIn=true;
			// A cached session goes through the server validity and permission checks before any
			// prompt is shown. Otherwise the read-permission prompt opens straight away.
			if(FacebookCombo.isSessionValid()){
				StartPrexistingSessionLogin();
			}
			else{
				StartBasicLogin();
			}

			//timeout initiation
			fTimeout=30.0f;

			bResult=true;
		}

		return bResult;
	}

	/// <summary>
	/// Sets the facebook is logged in.
	/// </summary>
	void SetFacebookIsLoggedIn(){
		//sets the user to log in on start
		if(bIsLoggingIn){
			// Everything in this block requires bIsLoggingIn. Both the session-open event and the
			// getMe callback call this method, but the first call clears the flag, so the reward
			// is granted only once.
			PlayerPrefs.SetInt("UseFB",1);

			//incentive for logging in
			if(!PlayerPrefs.HasKey("FBFLog")){

				// The reward is premium currency added straight to the saved inventory. The FBFLog
				// key set below blocks any repeat on later logins, even after logout.
				int iIncentive=scVars.iIncentiveFacebook;

                Inventory invCont = GameObject.Find ("/Inventory").GetComponent<Inventory> ();

                invCont.AddItem (TileId.Premium, iIncentive);
                invCont.SaveInventory ();

				UIRoot.Broadcast("OnUpdateInventory");
				UIRoot.Broadcast("OnFacebookLoginReward");

				// The key is written after the inventory save, so a crash between the two steps
				// would grant the reward again on the next login.
				PlayerPrefs.SetInt("FBFLog", 1);
			}

			PlayerPrefs.Save();

			//No long in login is going
			bFacebookSessionIsLoggedIn=true;
			bIsLoggingIn=false;
		}
	}

	/// <summary>
	/// Likes the facebook fan page, called by facebook "Like" button
	/// </summary>
	/// <returns><c>true</c>, if facebook fan page like was processed, <c>false</c> otherwise.</returns>
	public bool FBLike(){
		bool bResult=false;

		if(bFacebookSessionIsLoggedIn && scNetConnetced.GetState()){
            scGameAnalytics.GAnaEventWithTimeElapsed ("soc:fbook:like");

            Application.OpenURL(@"https://www.facebook.com/qualanexgames");
			bResult=true;
		}

		return bResult;
	}

	/// <summary>
	/// Initializes the facebook plugin, call is synchronous.  Instead of us checking for FacebookCombo.isReady this method will
	/// return false and let you know.
	/// </summary>
	/// <returns><c>true</c>, if it has been initialized, <c>false</c> otherwise.</returns>
	public bool FacebookInit(){
		// Does any work only once per init cycle, and only while fully signed out and online.
		// Logout clears bIsInitialized so the next call starts over.
		if (!bIsLoggingIn && !bFacebookSessionIsLoggedIn && !bIsInitialized && scNetConnetced.GetState()){
			//resets the publishing permission
			bHasPublishPermission=false;

			bIsInitialized=true;
			if(!bFacebookSessionIsLoggedIn){
				//each invocation clears the list of friends...
				for(int i=0;i<aFacebookFriendList.Length;i++){
					// The entries are value-type structs, so Clear resets each one in place.
					aFacebookFriendList[i].Clear();
				}

				FacebookCombo.init();

				//register the facebook events
				if(!bFacebookEventsAreRegistered){
					// The flag stops handlers being added twice when init runs again after logout.
					// Doubled handlers would fire every callback twice.
					bFacebookEventsAreRegistered=true;

					FacebookManager.sessionOpenedEvent+=FBsessionOpenedEvent;
					FacebookManager.preLoginSucceededEvent+=FBpreLoginSucceededEvent;
					FacebookManager.loginFailedEvent+=FBloginFailedEvent;
					FacebookManager.dialogCompletedWithUrlEvent+=FBdialogCompletedWithUrlEvent;
					FacebookManager.dialogFailedEvent+=FBdialogFailedEvent;
					FacebookManager.graphRequestCompletedEvent+=FBgraphRequestCompletedEvent;
					FacebookManager.graphRequestFailedEvent+=FBgraphRequestFailedEvent;
					FacebookManager.reauthorizationSucceededEvent+=FBreauthorizationSucceededEvent;
					FacebookManager.reauthorizationFailedEvent+=FBreauthorizationFailedEvent;
					FacebookManager.shareDialogSucceededEvent+=FBshareDialogSucceededEvent;
					FacebookManager.shareDialogFailedEvent+=FBshareDialogFailedEvent;
				}
			}

			//auto-login if user prefs were originally set that way
			if(1==PlayerPrefs.GetInt("UseFB")){
				// FBLogin calls FacebookInit again, but bIsInitialized is already true, so this
				// does not recurse.
				FBLogin();
			}
		}

		return bIsInitialized;
	}

	/// <summary>
	/// Starts the pre-existing session log-in.  Called by FBLogin.
	/// </summary>
	void StartPrexistingSessionLogin(){
		if(bIsLoggingIn){
			//making the assumption that the session is still valid here since all we need is publish permissions if the session is valid.
			Facebook.instance.checkSessionValidityOnServer(FBProcessSessionValidityCallback);
		}
	}

	/// <summary>
	/// Starts the basic log-in, called from FBLogin (no session exist) or from the session checks when the existing session is not sufficient
	/// </summary>
	void StartBasicLogin(){
		//we could ask all permissions here but then, if the user says "no" we cant hit this all over.  Instead we just ask for whats needed so more complex
		//permissions can be requested as needed through integrated game features (Challenge Friends).
		FacebookCombo.loginWithReadPermissions(new string[]{"user_friends","public_profile"});
	}

	/// <summary>
	/// Callback for Session Validity Check.
	/// </summary>
	/// <param name="bIsValid">If set to <c>true</c>, is there an existing valid basic session.</param>
	void FBProcessSessionValidityCallback(bool bIsValid){
		if(bIsLoggingIn){
			if(bIsValid){
				// Asks only for the permission list. Whether the login succeeds is decided in
				// FBGetServerPermissionCallback.
				Facebook.instance.getSessionPermissionsOnServer(FBGetServerPermissionCallback);
			}
			else{
				//just in-case we fire this incase facebook wants to talk to us
				StartBasicLogin();
			}
		}
	}

	/// <summary>
	/// Callback for get server session permissions.
	/// </summary>
	/// <param name="sError">String error, if there was any.</param>
	/// <param name="liPermits">Permit Reference List.</param>
	void FBGetServerPermissionCallback(string sError, List<string> liPermits){
		if(bIsLoggingIn){
			if(null==sError){
				// A publish grant is recorded even when the read permissions turn out too weak and
				// the basic login runs again.
				if(liPermits.Contains("publish_actions")){
					bHasPublishPermission=true;
				}

				//if the existing session had sufficient basic permission we tell facebook that the user is still logged-in (as to not require the log-in prompt again)
				if(liPermits.Contains("user_friends")){
					// Needs only user_friends. This call clears bIsLoggingIn, so the getMe reply
					// below is still handled, because FBGetMeCallback does not check that flag.
					SetFacebookIsLoggedIn();

					//get my profile
					bMyProfileIsLoading=true;
					Facebook.instance.getMe(FBGetMeCallback);
				}
				else if(liPermits.Contains("user_friends") && liPermits.Contains("public_profile")){
					//Failed to login popup
					UIController.GetInstance().LoadPopup("STR_FB_FACEBOOK","STR_FB_ERROR","STR_OK", null, null, true);
				}
				else{
					//simple invocation if the permission wasn't sufficient
					StartBasicLogin();
				}
			}
			else{
				//simple invocation if the permission wasn't sufficient
				StartBasicLogin();
			}
		}
	}

	/// <summary>
	/// Checks the publish permission, if it doesn't have permission then ask for them -- returns false if don't have complete permission
	/// </summary>
	/// <returns><c>true</c>, if publish permission was already granted, <c>false</c> otherwise.</returns>
	bool FBCheckPublishPermission(){
		bool bResult=false;

		if(bHasPublishPermission){
			bResult=true;
		}
		// Any earlier publish grant stored in FBPub triggers a fresh reauthorization on every call
		// and reports true, whether or not the permission is present right now.
		if (PlayerPrefs.HasKey("FBPub")) {
			// The flag is raised again so that the reauthorization callbacks, which require it,
			// will run.
			bIsLoggingIn=true;
			FacebookCombo.reauthorizeWithPublishPermissions(new string[]{"publish_actions"}, FacebookSessionDefaultAudience.Friends);
			bResult=true;
		}

		return bResult;
	}

	/// <summary>
	/// Requests the publish permission.  Should not be public.
	/// </summary>
	void FBRequestPublishPermission(){
		if(bIsLoggingIn){
			FacebookCombo.reauthorizeWithPublishPermissions(new string[]{"publish_actions"}, FacebookSessionDefaultAudience.Friends);
		}
	}

	/// <summary>
	/// Facebook reauthorization succeeded event handler.  And now refreshes permissions.
	/// </summary>
	void FBreauthorizationSucceededEvent(){
		if(bIsLoggingIn){
			Facebook.instance.getSessionPermissionsOnServer(FBCheckPermissionCallback);
		}
	}

	/// <summary>
	/// Facebook reauthorization failed event handler.  Shows the "not authorized" popup.
	/// </summary>
	void FBreauthorizationFailedEvent(P31Error oError){
		if(bIsLoggingIn){
			// Ends the login attempt so that the timeout and other callbacks stop acting on it.
			bIsLoggingIn=false;
			UIController.GetInstance().LoadPopup("STR_FB_FACEBOOK","STR_FB_NOAUTH","STR_OK", null, null, true);
		}
	}

	/// <summary>
	/// Callback for check permissions callback, is it here to make sure this actually went through.
	/// </summary>
	/// <param name="sError">String error.</param>
	/// <param name="liPermits">Permit reference list.</param>
	void FBCheckPermissionCallback(string sError, List<string> liPermits){
		if(bIsLoggingIn){
			// Cleared first so that every path below, success or popup, ends the reauthorization.
			bIsLoggingIn=false;

			if(null==sError){
				if(liPermits.Contains("publish_actions")){
					bHasPublishPermission=true;
					// FBPub is saved so FBCheckPublishPermission asks again in later sessions.
					PlayerPrefs.SetInt("FBPub",1);
					PlayerPrefs.Save();
				}
				else{
					UIController.GetInstance().LoadPopup("STR_FB_FACEBOOK","STR_FB_NOAUTH","STR_OK", null, null, true);
				}
			}
			else{
				UIController.GetInstance().LoadPopup("STR_FB_FACEBOOK","STR_FB_NOAUTH","STR_OK", null, null, true);
			}
		}
	}

	/// <summary>
	/// Facebook pre-login success event handler.  This does absolutely nothing.
	/// </summary>
	void FBpreLoginSucceededEvent(){
	}

	/// <summary>
	/// Facebook session open event handler.  Proceeds to retrieve account information.
	/// </summary>
	void FBsessionOpenedEvent(){
		if(bIsLoggingIn){
			// Clears bIsLoggingIn and grants the first-login reward before the profile is
			// requested.
			SetFacebookIsLoggedIn();
			Facebook.instance.getMe(FBGetMeCallback);
		}
	}

	/// <summary>
	/// Facebook login failed event handler.
	/// </summary>
	void FBloginFailedEvent(P31Error oError){
		if(bIsLoggingIn){
			bFacebookSessionIsLoggedIn=false;
			bIsLoggingIn=false;
			UIController.GetInstance().LoadPopup("STR_FB_FACEBOOK","STR_FB_ERROR","STR_OK", null, null, true);
		}
	}

	/// <summary>
	/// Gets profile data of myself.
	/// </summary>
	void GetMyProfile(){
		// The loading flag stops overlapping getMe requests. The loaded flag is never reset in
		// this class, so this runs at most once.
		if(!bMyProfileIsLoaded && !bMyProfileIsLoading){
			bMyProfileIsLoading=true;
			Facebook.instance.getMe(FBGetMeCallback);
		}
	}

	/// <summary>
	/// Callback for myself profile data, it comes here after session became success
	/// </summary>
	/// <param name="sError">String error.</param>
	/// <param name="obMyProfile">Facebook Profile data.</param>
	void FBGetMeCallback(string sError, FacebookMeResult obMyProfile){
		bMyProfileIsLoading=false;

		//success is all
		if(null==sError){
			// oFacebookMe is filled in before SetFacebookIsLoggedIn, so analytics and the friend
			// fetch below see the player's own ID.
			bMyProfileIsLoaded=true;
			oFacebookMe.bIsMe=true;
			oFacebookMe.bIsAI=false;
			oFacebookMe.sID=obMyProfile.id;
			oFacebookMe.sName=obMyProfile.name;
			oFacebookMe.tMugshot=txDefaultMugshot;

			SetFacebookIsLoggedIn();

            scGameAnalytics.GAnaConnectToFacebook (oFacebookMe.sID);

			//call this to get all facebook friends
			Facebook.instance.getFriends(FBGetFriendsCallback);
		}
		else{
			UIController.GetInstance().LoadPopup("STR_FB_FACEBOOK","STR_FB_ERROR","STR_OK", null, null, true);
		}
	}

	/// <summary>
	/// Callback for myself friends data, it comes here after session became success, and getMe.
	/// </summary>
	/// <param name="sError">String error.</param>
	/// <param name="obMyFriends">Facebook friend data.</param>
	void FBGetFriendsCallback(string sError, FacebookFriendsResult obMyFriends){
		//success is all
		if(null==sError){

			//because my facebook doesn't have 9 friends with this game, this uses quite dirty way to add dummy friends
			int iListSize=obMyFriends.data.Count+1;
			// One slot is needed for the player. The array is padded to 10 entries so the
			// leaderboard always has at least ten rows.
			if(10>iListSize){
				iListSize=10;
			}

			oFacebookLoadedFriends=new stFacebookFriend[iListSize];

			int i;

			for(i=0;i<obMyFriends.data.Count;i++){
				FacebookFriend oFBData=obMyFriends.data[i];
				oFacebookLoadedFriends[i].sID=oFBData.id;
				oFacebookLoadedFriends[i].sName=oFBData.name;
				oFacebookLoadedFriends[i].tMugshot=txDefaultMugshot;
				oFacebookLoadedFriends[i].iScore=0;
				oFacebookLoadedFriends[i].bIsMe=false;
				oFacebookLoadedFriends[i].bIsAI=false;
			}

			// The player's own entry sits right after the real friends, so the player always has
			// an index.
			oFacebookLoadedFriends[obMyFriends.data.Count]=oFacebookMe;

			//stupid fillings
			if(9>obMyFriends.data.Count){
				int j=0;
				// The placeholder opponents get IDs prefixed "##". The mugshot chain uses that
				// prefix to skip remote fetches. With 0 friends, j runs from 0 to 8, which uses
				// all 9 names and needs 9 entries in txAIMugshots.
				for(i=(obMyFriends.data.Count+1);i<10;i++){
					oFacebookLoadedFriends[i].sID="##" + j.ToString();
					oFacebookLoadedFriends[i].sName=sAINames[j];
					oFacebookLoadedFriends[i].tMugshot=txAIMugshots[j];
					oFacebookLoadedFriends[i].iScore=0;
					oFacebookLoadedFriends[i].bIsMe=false;
					oFacebookLoadedFriends[i].bIsAI=true;
					j++;
				}
			}

			iCascadeScoreIndex=0;
			// Starts two chains, one for pictures and one for scores, each fetching the next entry
			// from its own callback, beginning at index 0.
			Facebook.instance.fetchProfileImageForUserId(oFacebookLoadedFriends[0].sID, FBGetMugshotCallback);
			Facebook.instance.getScores(oFacebookLoadedFriends[0].sID, FBGetMyScoreCallback);

			//Currently both Parse and Facebook which is not ideal
			GetComponent<scParse>().ParseInit(oFacebookMe.sID,oFacebookLoadedFriends);
		}
	}

	/// <summary>
	/// Callback for mugshot acquisition of all friends
	/// </summary>
	/// <param name="txMugshot">avatar texture</param>
	/// <param name="sUserID">avatar of user ID</param>
	void FBGetMugshotCallback(Texture2D txMugshot, string sUserID){
		// The start value of Length+1 means that a null texture, or an ID not in the list, ends
		// the chain.
		int index=oFacebookLoadedFriends.Length+1;

		if(null!=txMugshot){
			for(int i=0;i<oFacebookLoadedFriends.Length;i++){
				if(oFacebookLoadedFriends[i].sID==sUserID){
					oFacebookLoadedFriends[i].tMugshot=txMugshot;
					index=i+1;
					break;
				}
			}
		}

		if(oFacebookLoadedFriends.Length>index){
			// Decides from the ID just handled whether the next entry is fetched remotely. The
			// next entry's own prefix is not checked.
			if(!sUserID.StartsWith("##")){
				Facebook.instance.fetchProfileImageForUserId(oFacebookLoadedFriends[index].sID, FBGetMugshotCallback);
			}
			else{
				// Skips to the next entry synchronously. Because a null texture is passed, the
				// Length+1 start value ends the chain at this point.
				FBGetMugshotCallback(null,oFacebookLoadedFriends[index].sID);
			}
		}
	}

	/// <summary>
	/// Callback for my score acquisition, after getting one, get next one.  Cascading effect.
	/// </summary>
	/// <param name="sError">String error.</param>
	/// <param name="oResult">Facebook result.</param>
	void FBGetMyScoreCallback(string sError, object oResult){
		if(null==sError){
			Dictionary<string, object> dResults=oResult as Dictionary<string, object>;
			if(dResults.ContainsKey("data")){
				List<object> liData=dResults["data"] as List<object>;
				if(0<liData.Count){
					object oScore=(liData[0] as Dictionary<string, object>)["score"];
					// Only the first score entry is read. If the data list is empty or missing,
					// the score already stored stays.
					oFacebookLoadedFriends[iCascadeScoreIndex].iScore=int.Parse(oScore.ToString());
				}
			}
		}

		// The index moves on even after an error, so a failed fetch skips that entry and does not
		// stall the chain.
		iCascadeScoreIndex++;
		if(oFacebookLoadedFriends.Length>iCascadeScoreIndex){
			Facebook.instance.getScores(oFacebookLoadedFriends[iCascadeScoreIndex].sID, FBGetMyScoreCallback);
		}
	}

	/// <summary>
	/// Gets leaderboard.
	/// </summary>
	/// <returns>The leaderboard.</returns>
	/// <param name="sWorld">String current world</param>
	/// <param name="sLevel">String current level</param>
	public int FBGetLeaderboard(string sWorld,string sLevel){
		if(null==oFacebookLoadedFriends){
			// Returns 0 until the friend list has loaded.
			return 0;
		}

		//result return (position of "You")
		int iResult=0;

		if(FacebookInit() && bFacebookSessionIsLoggedIn && scNetConnetced.GetState()){
			//first, friends only leaderboard
			scParse objParse=GetComponent<scParse>();
			if(objParse.bParseHasFriends){
				string[] aStringSplit;
				string[] aStringAllScores=objParse.ParseGetAllPlayerScores(sWorld,sLevel);
				if(null!=aStringAllScores){
					if(0<aStringAllScores.Length){

						for(int i=0;i<aStringAllScores.Length;i++){
							// Each entry has the form "id|score". An entry with no '|' or a score
							// that is not a number throws here.
							aStringSplit=aStringAllScores[i].Split('|');
							for(int j=0;j<oFacebookLoadedFriends.Length;j++){
								if(oFacebookLoadedFriends[j].sID==aStringSplit[0]){
									oFacebookLoadedFriends[j].iScore=int.Parse(aStringSplit[1]);
									break;
								}
							}
						}
						//Sort
						for(int i=0;i<(oFacebookLoadedFriends.Length-1);i++){
							for(int j=(i+1);j<oFacebookLoadedFriends.Length;j++){
								if(oFacebookLoadedFriends[i].iScore<oFacebookLoadedFriends[j].iScore){
									stFacebookFriend temp=oFacebookLoadedFriends[i];
									oFacebookLoadedFriends[i]=oFacebookLoadedFriends[j];
									oFacebookLoadedFriends[j]=temp;
								}
							}
						}

						//still, if there were people that has the same scores with me, better be nice and give 
						for(int i=0;i<oFacebookLoadedFriends.Length;i++){
							if(oFacebookLoadedFriends[i].bIsMe){
								// Moves the player above everyone tied with them, swapping one
								// step at a time, up to index 0.
								for(int j=(i-1);j>=0 && oFacebookLoadedFriends[i].iScore==oFacebookLoadedFriends[j].iScore;j--){
									stFacebookFriend temp=oFacebookLoadedFriends[j+1];
									oFacebookLoadedFriends[j+1]=oFacebookLoadedFriends[j];
									oFacebookLoadedFriends[j]=temp;
								}

								break;
							}
						}
					}
				}
			}

			//additionally, mark the players who are not qualified for the leaderboard...
			iFacebookFriendCount=0;
			for(int i=0;i<oFacebookLoadedFriends.Length;i++){
				// Ranks are 1-based positions in the sorted array. Tied scores still get different
				// ranks.
				oFacebookLoadedFriends[i].iRank=i+1;
				if(0<oFacebookLoadedFriends[i].iScore){
					iFacebookFriendCount++;
				}
			}

			// Fewer than 15 players with scores means the whole list is shown, up to 15 rows. For
			// example, 3 scorers in a list of 10 shows all 10 rows.
			if(15>iFacebookFriendCount){
				iFacebookFriendCount=oFacebookLoadedFriends.Length;
			}
			if(15<iFacebookFriendCount){
				iFacebookFriendCount=15;
			}

			//If total number of people is less than 15...just copy everyone
			if(16>oFacebookLoadedFriends.Length){
				for(int i=0;i<iFacebookFriendCount;i++){
					aFacebookFriendList[i]=oFacebookLoadedFriends[i];
				}
			}
			//if I'm front of the list, copy it too
			else if(oFacebookMe.iScore>=oFacebookLoadedFriends[14].iScore){
				for(int i=0;i<iFacebookFriendCount;i++){
					aFacebookFriendList[i]=oFacebookLoadedFriends[i];
				}
			}
			else{
				//copy my 10
				for(int i=0;i<10;i++){
					aFacebookFriendList[i]=oFacebookLoadedFriends[i];
				}

				//if I'm not the last or the second last of the list, get 2 above and 2 below on the fly
				if(oFacebookLoadedFriends[oFacebookLoadedFriends.Length-1].sID!=oFacebookMe.sID && oFacebookLoadedFriends[oFacebookLoadedFriends.Length-2].sID!=oFacebookMe.sID){
					int iCurrent=0;

					for(int i=10;i<oFacebookLoadedFriends.Length;i++){
						if(oFacebookLoadedFriends[i].sID==oFacebookMe.sID){
							iCurrent=i;
							iResult=i;
							break;
						}
					}

					if(0<iCurrent){
						int iOutputIndex=10;
						// Five rows go into slots 10 to 14, from two ranks above the player to two
						// below. For example, iCurrent 20 copies indices 18 to 22.
						for(int i=(iCurrent-2);i<(iCurrent+3);i++){
							aFacebookFriendList[iOutputIndex]=oFacebookLoadedFriends[i];
							iOutputIndex++;
						}
					}
				}
				//otherwise just copy the bottom 5
				else{
					int iOutputIndex=10;
					for(int i=(oFacebookLoadedFriends.Length-5);i<oFacebookLoadedFriends.Length;i++){
						aFacebookFriendList[iOutputIndex]=oFacebookLoadedFriends[i];
						iOutputIndex++;
					}
				}
			}
		}

		return iResult;
	}

	/// <summary>
	/// Invites facebook friends, called by invite button
	/// </summary>
	/// <returns><c>true</c>, if facebook friends being invited, <c>false</c> otherwise.</returns>
	public bool FBInviteFriends(){
		bool bResult=false;

		if(FacebookInit() && bFacebookSessionIsLoggedIn && scNetConnetced.GetState()){
			var data=new Dictionary<string, string>(){
				{ "app_id", sFBAppID },
				{ "method", "apprequests" },
				{ "title", Localization.Get("STR_FB_INV_TITLE") },
				{ "message", Localization.Get("STR_FB_INV_BODY") },
			};
			FacebookCombo.showDialog("apprequests",data);

			bResult=true;
		}

		return bResult;
	}

	/// <summary>
	/// Sets my score to leaderboard where my available friend contains
	/// </summary>
	/// <returns><c>true</c>, if the current score was submitted, <c>false</c> otherwise.</returns>
	/// <param name="iScore">the score to submit</param>
	public bool FBSetMyHighScore(int iScore){
		bool bResult=false;

		if(FacebookInit() && bFacebookSessionIsLoggedIn && scNetConnetced.GetState()){	
			Facebook.instance.postScore(iScore, FBSetMyScoreCallback);
			bResult=true;
		}

		return bResult;
	}

	/// <summary>
	/// Callback for score submission toward Facebook.  result processes already anticipated before submission -- always return true
	/// </summary>
	/// <param name="bError">If set to <c>true</c>, there is an error, <c>false</c> otherwise.</param>
	void FBSetMyScoreCallback(bool bError){
	}

	/// <summary>
	/// Posts the message like twitter, to Facebook ME.
	/// </summary>
	/// <param name="sMessage">String message</param>
	public bool FBPostMessage(string sMessage){
		bool bResult=false;

		// Messages of 420 characters or more are refused and return false.
		if(FacebookInit() && bFacebookSessionIsLoggedIn && scNetConnetced.GetState() && 420>sMessage.Length){
		    //For ME
			Facebook.instance.postMessageWithLink(sMessage, @"http://www.qualanexgames.example/", "Qualanex", FBPostMessageCallback);

			bResult=true;
		}

		return bResult;
	}

	/// <summary>
	/// Callback for Facebook post.  result processes already anticipated before submission -- always return true
	/// </summary>
	/// <param name="sMessage">String message</param>
	/// <param name="oResult">FB result</param>
	void FBPostMessageCallback(string sMessage, object oResult){
	}

	/// <summary>
	/// Posts the image like twitter, to Facebook ME.
	/// </summary>
	/// <param name="sPath">Path of the image</param>
	/// <param name="sMessage">String message</param>
	public bool FBPostImage(string sPath,string sMessage){
		bool bResult=false;

		// The file is read whole into memory and sent as the image bytes.
		if(FacebookInit() && bFacebookSessionIsLoggedIn && scNetConnetced.GetState() && 420>sMessage.Length && System.IO.File.Exists(sPath)){
		    //For ME
			byte[] aPNG = System.IO.File.ReadAllBytes(sPath);
			Facebook.instance.postImage(aPNG,sMessage,FBPostImageCallback);

			bResult=true;
		}

		return bResult;
	}

	/// <summary>
	/// Callback for Facebook post.  result processes already anticipated before submission -- always return true
	/// </summary>
	/// <param name="sMessage">String message</param>
	/// <param name="oResult">FB result</param>
	void FBPostImageCallback(string sMessage, object oResult){
	}

	void FBdialogCompletedWithUrlEvent(string sURL){
	}

	void FBdialogFailedEvent(P31Error oError){
		// Dialog, graph and share failures also end any login in progress, so a failure can cut a
		// login short.
		bIsLoggingIn=false;
	}

	void FBgraphRequestCompletedEvent(object oResult){
	}

	void FBgraphRequestFailedEvent(P31Error oError){
		bIsLoggingIn=false;
	}

	void FBshareDialogSucceededEvent(Dictionary<string, object> dResult){
	}

	void FBshareDialogFailedEvent(P31Error oError){
		bIsLoggingIn=false;
	}

	/// <summary>
	/// Facebook log-out.  includes message cancelling when user is still in login process
	/// </summary>
	public bool FacebookLogout(){
		bool bResult=false;

		if(bFacebookSessionIsLoggedIn){
            scGameAnalytics.GAnaEventWithTimeElapsed ("soc:fbook:off");

			// Cleared so the next FacebookInit sets everything up again and registers the handlers
			// afresh.
			bIsInitialized=false;
			FacebookCombo.logout();
			bFacebookSessionIsLoggedIn=false;
			bIsLoggingIn=false;
			bHasPublishPermission=false;

			PlayerPrefs.SetInt("UseFB",0);
			PlayerPrefs.Save();

			//clear the events
			if(bFacebookEventsAreRegistered){
				bFacebookEventsAreRegistered=false;

				// The handlers are removed so that events after logout cannot reach this object.
				// FacebookInit adds them again.
				FacebookManager.sessionOpenedEvent-=FBsessionOpenedEvent;
				FacebookManager.preLoginSucceededEvent-=FBpreLoginSucceededEvent;
				FacebookManager.loginFailedEvent-=FBloginFailedEvent;
				FacebookManager.dialogCompletedWithUrlEvent-=FBdialogCompletedWithUrlEvent;
				FacebookManager.dialogFailedEvent-=FBdialogFailedEvent;
				FacebookManager.graphRequestCompletedEvent-=FBgraphRequestCompletedEvent;
				FacebookManager.graphRequestFailedEvent-=FBgraphRequestFailedEvent;
				FacebookManager.reauthorizationSucceededEvent-=FBreauthorizationSucceededEvent;
				FacebookManager.reauthorizationFailedEvent-=FBreauthorizationFailedEvent;
				FacebookManager.shareDialogSucceededEvent-=FBshareDialogSucceededEvent;
				FacebookManager.shareDialogFailedEvent-=FBshareDialogFailedEvent;
			}

			bResult=true;
		}

		return bResult;
	}
}
