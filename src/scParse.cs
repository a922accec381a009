/*
 * Loads remote settings and syncs level scores with a Parse backend from one Unity component.
 * Start waits for a connection, then sends queries for store data, tuning values, notification
 * texts and a promo. Their continuations only write fields or scVars, and Update acts on the flags
 * they leave: it starts the promo image download or retries a failed store or tuning query.
 * ParseInit must run before any score call. It builds the level tables from the levelprefs CSV and
 * PlayerPrefs, then loads or creates the player's cloud record and fetches the friends' scores.
 */
using System;
using System.IO;
using Parse;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public sealed class scParse : MonoBehaviour
{
	public bool bUsingParse = false;
	public bool bStoreLoaded = false;
	public bool bTuningLoaded = false;
	
	/// <summary>
	/// Scores per friend ID, each array indexed like _MyScores by level uid; keys starting with
	/// "##" get random scores instead of cloud ones.
	/// </summary>
	private Dictionary<string, int[]> _FriendScores = new Dictionary<string, int[]>();
	/// <summary>
	/// Own best score per level, indexed by the CSV uid column, the same index used by the world,
	/// level name and hiscore lists below.
	/// </summary>
	private int[]		_MyScores;
	public bool			bParseHasFriends = false;
	private string		_MyFacebookID = string.Empty;
	private string[]	_WorldNameList;
	private string[]	_LevelNameList;
	private int[]		_LevelScoreList;
	/// <summary>
	/// The player's cloud score record, set only once the lookup or creation in ParseQueryMyScores
	/// succeeds; ParseSaveMyScores sends nothing until then.
	/// </summary>
	private ParseObject _MyParseRecord;
    private bool bParseInitialized = false;
	
	// store data download
	public string sShopData = string.Empty;
	private bool bDownloadInProgress = false;
	
	// promo data download
	private string sPromoId = string.Empty;
	private string sPromoDesc = string.Empty;
	private string sPromoSprite = string.Empty;
	private Vector2 vPromoSpritePos = new Vector2();
	private string sImageToDownload = string.Empty;
	
	// data retry
	private bool bRetryQueryShop = false;
	private bool bRetryQueryTune = false;
	/// <summary>
	/// Seconds left before Update re-runs the shop and tuning queries whose retry flag is set; a
	/// faulted query sets it to 30.
	/// </summary>
	private float fRetryQueryTimer = 0;
	private string sDeviceIdentity;
	
	private string sABTesting = string.Empty;
	/// <summary>
	/// Guards Start so its body runs once, whether Unity calls it or ParseInit starts it as a
	/// coroutine.
	/// </summary>
	private bool bParseInitStarted = false;
	
	IEnumerator Start()
	{
		if (false == bParseInitStarted)
		{
			bParseInitStarted = true;
			sDeviceIdentity = SystemInfo.deviceUniqueIdentifier;
			if (false == PlayerPrefs.HasKey("PsAB"))
			{
				// Random.value lies in 0..1, so each group is picked about half the time. Storing
				// the choice under PsAB keeps the player in the same group, and so on the same
				// "andfreeA" or "andfreeB" version key, on later launches.
				sABTesting = (0.5f < UnityEngine.Random.value) ? "A" : "B";
				PlayerPrefs.SetString("PsAB", sABTesting);
				PlayerPrefs.Save();
			}
			
			sABTesting = PlayerPrefs.GetString("PsAB");
			scVars.sABTesting = sABTesting;
			
			// While scNetConnetced reports no connection the loop only waits, and the four queries
			// are sent once the state turns true, after which the loop ends.
			while (false == scNetConnetced.GetState())
			{
				yield return new WaitForSeconds(1f);
			}
				
			ParseQueryShop();
			ParseQueryTuning();
			ParseQueryNotify();
			ParseQueryPromo();
		}
		yield break;
	}
	
    /// <summary>
    /// Runs its body only once and only while connected, so a call made offline does nothing and
    /// can be repeated later. A friend whose ID equals the player's own is skipped; Dictionary.Add
    /// throws if oFriends holds the same ID twice.
    /// </summary>
    public void ParseInit(string sFacebookID, stFacebookFriend[] oFriends)
    {
		if (false == bParseInitStarted)
			StartCoroutine(Start());
		
        if (scNetConnetced.GetState() && !bParseInitialized)
        {
            bParseInitialized = true;

            scCSV csv = new scCSV();
            csv.LoadCSVFromResource("levelprefs", true);
            // Every level array is sized by the CSV row count and indexed by each row's uid, so
            // the uids must be distinct and run from 0 to Length-1.
            _MyScores = new int[csv.Length()];

            // read in details
            _WorldNameList = new string[csv.Length()];
            _LevelNameList = new string[csv.Length()];
            _LevelScoreList = new int[csv.Length()];

            // add on my friends to the list.
            for(int i = 0; i < oFriends.Length; i++)
            {
                if(sFacebookID != oFriends[i].sID)
                    _FriendScores.Add(oFriends[i].sID, new int[csv.Length()]);
            }

            // save some stuff in the score dictionnary.
            _MyFacebookID        = sFacebookID;
            int iLength = csv.Length();
            for (int i = 0; i < iLength; i++)
            {
                int iIndex = csv.GetInt(i, "uid");
                _WorldNameList[iIndex]      = csv.Get(i, "world");
                _LevelNameList[iIndex]      = csv.Get(i, "filename");
                _LevelScoreList[iIndex]     = csv.GetInt(i, "hiscore");

                // Local best score key: world "w1" and file "lvl3" give "w1.lvl3.Score"; a level
                // without this key keeps 0.
                string sIdent = _WorldNameList[iIndex] + "." + _LevelNameList[iIndex] + ".Score";
                if(PlayerPrefs.HasKey(sIdent))
                    _MyScores[iIndex] = PlayerPrefs.GetInt(sIdent);
            }

            csv = null;

			ParseQueryMyScores();
        }
    }
	
	// query store data
	private bool ParseQueryShop()
	{
		// Fetches the first shop row for this A/B version and keeps its data string in sShopData.
		// A fault arms the retry in Update, while a missing row leaves the store unloaded with no
		// retry. Returns whether the query was sent.
		bool bStart = false;
		
		if (scNetConnetced.GetState())
		{
			ParseQuery<ParseObject> oQuery = ParseObject.GetQuery("shop").WhereEqualTo("version", "andfree" + sABTesting);
			
			oQuery.FirstAsync().ContinueWith(t => 
			{
			  if (t.IsFaulted) 
			  {
			  	bRetryQueryShop = true;
			  	fRetryQueryTimer = 30f;
			  }
			  else if (null != t.Result)
			  {
			  	sShopData = t.Result.Get<string>("data");
			  	scVars.bParseStoreLoaded = true;
			  }
			});
			
			bStart = true;
		}
		
		return bStart;
	}

	// query tuning data
	private bool ParseQueryTuning()
	{
		// Copies the tuning row for this A/B version into scVars and sets bParseTuningLoaded only
		// after every field has been copied. A fault arms the retry in Update; a missing row is
		// not retried.
		bool bStart = false;
		
		if (scNetConnetced.GetState())
		{
			ParseQuery<ParseObject> oQuery = ParseObject.GetQuery("tune").WhereEqualTo("version", "andfree" + sABTesting);
			
			oQuery.FirstAsync().ContinueWith(t => 
			{
			  if (t.IsFaulted) 
			  {
			  	Debug.Log("PARSE: Error fetching tuning data");
			  	bRetryQueryTune = true;
			  	fRetryQueryTimer = 30f;
			  }
			  else if (null != t.Result)
			  {
				// spin the wheel
				ParseObject oRoot = t.Result;
				scVars.spin_goldsm  		= oRoot.Get<int>("spin_goldsm");
				scVars.spin_goldlg  		= oRoot.Get<int>("spin_goldlg");
				scVars.spin_chestsm 		= oRoot.Get<int>("spin_chestsm");
				scVars.spin_chestlg 		= oRoot.Get<int>("spin_chestlg");
				scVars.spin_dynamite		= oRoot.Get<int>("spin_dynamite");
				scVars.spin_freeze  		= oRoot.Get<int>("spin_freeze");
				scVars.spin_score   		= oRoot.Get<int>("spin_score");
				scVars.spin_spyglass		= oRoot.Get<int>("spin_spyglass");
				scVars.spin_interval		= oRoot.Get<int>("spin_interval");
				
				// rewarded video
				scVars.vid_rewardgold		= oRoot.Get<int>("vid_rewardgold");
				scVars.vid_rewardchest		= oRoot.Get<int>("vid_rewardchest");
				
				// initial start conditions
				scVars.init_gold    		= oRoot.Get<int>("init_gold");
				scVars.init_life   		 	= oRoot.Get<int>("init_life");
				scVars.init_energy			= oRoot.Get<int>("init_energy");
				scVars.init_dynamite		= oRoot.Get<int>("init_dynamite");
				scVars.init_freeze			= oRoot.Get<int>("init_freeze");
				scVars.init_score			= oRoot.Get<int>("init_score");
				scVars.init_spyglass		= oRoot.Get<int>("init_spyglass");
				
				// continue
				scVars.continue_cost        = oRoot.Get<int>("continue_cost");
				scVars.continue_tutor		= oRoot.Get<string>("continue_tut");
				
				// advert
				scVars.iAdvertMinLevl		= oRoot.Get<int>("playad_minlevel");
				scVars.fAdvertMinTime		= oRoot.Get<float>("playad_mintime");
				
				// video
				scVars.iVideoViewLimit		= oRoot.Get<int>("playvid_limit");
				scVars.iVideoViewTimer		= oRoot.Get<int>("playvid_time");
				
				// rateUs
				scVars.iRateThisApp			= oRoot.Get<int>("rateapp");
				scVars.iRateThisAppDelay	= oRoot.Get<int>("rateapp_delay");
				
				// use TapJoy
				scVars.bUseTapjoy			= oRoot.Get<bool>("tapjoy");
				
				// three star reward
				scVars.iThreeStarReward		= oRoot.Get<int>("three_star");
				
				// incentive for social linkage
				scVars.iIncentiveFacebook	= oRoot.Get<int>("inc_fbook");
				scVars.iIncentiveTwitter	= oRoot.Get<int>("inc_twit");
                scVars.iIncentiveFollow     = oRoot.Get<int>("inc_follow");
				
				// gatcha rewards
                scVars.sGatchaRewards       = oRoot.Get<string>("gacha");
				
				// notifications
				scVars.iNotify[0]			= oRoot.Get<int>("notify1");
				scVars.iNotify[1]			= oRoot.Get<int>("notify2");
				scVars.iNotify[2]			= oRoot.Get<int>("notify3");
				scVars.iNotify[3]			= oRoot.Get<int>("notify4");
				scVars.iNotify[4]			= oRoot.Get<int>("notify5");
				
				// show events
				scVars.bShowEvents			= oRoot.Get<bool>("events");
				
				// finished
			  	scVars.bParseTuningLoaded = true;
			  }
			});
			
			bStart = true;
		}
		
		return bStart;
	}
	
	// query notification data
	private bool ParseQueryNotify()
	{
		// Fetches notification texts in the current language: only the Priority column and the
		// column named "Lang" plus the language are selected. Faults are ignored and nothing
		// retries.
		bool bStart = false;

		if (scNetConnetced.GetState())
		{
			ParseQuery<ParseObject> oQuery = ParseObject.GetQuery("notify").WhereContainedIn("Priority", new int[] { 0, 1, 2, 3, 4, 1000, 1001 });
			oQuery.Select("Priority");
			oQuery.Select("Lang" + (Localization.language));
			
			oQuery.FindAsync().ContinueWith(t => 
			{
			  if (t.IsFaulted) 
			  {
			  	// dont error check
			  }
			  else if (null != t.Result)
			  {
				IEnumerable<ParseObject> oRoot					= t.Result;

				// load notifications
                foreach (var o in oRoot)
                {
                    int iIndex  = o.Get<int>("Priority");
					
					// Priorities 1001 and 1000 carry the title and the subtitle. The others (0-4)
					// are used directly as an index into scVars.sNotify.
					if (1001 == iIndex)
					{
						scVars.sNotifyTitle = o.Get<string>("Lang" + (Localization.language));
					}
					else if (1000 == iIndex)
					{
						scVars.sNotifySubtitle = o.Get<string>("Lang" + (Localization.language));
					}
					else
					{
                    	scVars.sNotify[iIndex] = o.Get<string>("Lang" + (Localization.language));
					}
                }
                
			  }
			});
			
			bStart = true;
		}
		
		return bStart;
	}
	
    /// <summary>
    /// Checks for a new promo in two steps. The first query fetches only the objectId of this
    /// version's promo row. Only when that ID differs from the one saved under "promo" does a
    /// second query fetch the image, text and sprite fields. The key is created empty first, so a
    /// fresh install downloads the first promo it finds.
    /// </summary>
    private bool ParseQueryPromo()
    {
		bool bStart = false;
		
		// make sure the key exists
		if (false == PlayerPrefs.HasKey("promo"))
		{
			PlayerPrefs.SetString("promo", string.Empty);
			PlayerPrefs.Save();
		}
		sPromoId = PlayerPrefs.GetString("promo");
		
		if (scNetConnetced.GetState())
		{
			ParseQuery<ParseObject> oQuery = ParseObject.GetQuery("promo").WhereEqualTo("deploy", "andfree" + sABTesting).Select("objectId");

			oQuery.FirstAsync().ContinueWith(t1 => 
			{
			  	if (t1.IsFaulted) 
			  	{
			  	}
			  	else if (null != t1.Result && t1.Result.ObjectId != sPromoId)
			  	{
				  	ParseQuery<ParseObject> oQueryContent = ParseObject.GetQuery("promo").WhereEqualTo("deploy", "andfree" + sABTesting);
					oQueryContent.Select("image");
					oQueryContent.Select("Lang" + (Localization.language));
					oQueryContent.Select("Sprite");
					oQueryContent.Select("SpritePosX");
					oQueryContent.Select("SpritePosY");
					oQueryContent.FirstAsync().ContinueWith(t2 => 
					{
					  if (t2.IsFaulted) 
					  {
					  }
					  else if (null != t2.Result)
					  {
							ParseObject oRoot		= t2.Result;
							ParseFile	oImageFile	= oRoot.Get<ParseFile>("image");
							sImageToDownload 		= oImageFile.Url.AbsoluteUri;
							
							// The image URL must be longer than 10 characters; otherwise the promo
							// fields stay unchanged and no download starts.
							if (10 < sImageToDownload.Length)
							{
								// These values stay in memory only; DownloadImage persists them
								// once the image file is written.
								sPromoId 			= oRoot.ObjectId;
								sPromoDesc			= oRoot.Get<string>("Lang" + (Localization.language));
								sPromoSprite		= oRoot.Get<string>("Sprite");
								vPromoSpritePos.x	= oRoot.Get<int>("SpritePosX");
								vPromoSpritePos.y	= oRoot.Get<int>("SpritePosY");
								
								// Update sees this flag and starts DownloadImage as a coroutine;
								// the continuation itself does not call StartCoroutine.
								bDownloadInProgress = true;
							}
					  }
					});
				}
			});
			
			bStart = true;
		}
		return bStart;
	}
	
	// for getting a new language version.
	public bool ParseQueryPromoLanguageOnly()
	{
		// Refreshes only the promo text, read from the row whose deploy value is "current" rather
		// than the A/B version key; Update then writes it to "promsg".
		bool bStart = false;
		
		if (scNetConnetced.GetState())
		{
			ParseQuery<ParseObject> oQuery = ParseObject.GetQuery("promo").WhereEqualTo("deploy", "current").Select("Lang" + (Localization.language));

			oQuery.FirstAsync().ContinueWith(t1 => 
			{
			  	if (t1.IsFaulted) 
			  	{
			  	}
			  	else if (null != t1.Result)
			  	{
					ParseObject oRoot	= t1.Result;
					sPromoDesc			= oRoot.Get<string>("Lang" + (Localization.language));
					bUpdateLanguage		= true;
				}
			});
			
			bStart = true;
		}
		return bStart;
	}
	
	private bool bUpdateLanguage = false;
	
	/// <summary>
	/// Runs the jobs that query continuations leave as flags. The retry countdown uses unscaled
	/// time, so a timeScale of 0 does not stop it.
	/// </summary>
	void Update()
	{
		if (true == bDownloadInProgress)
		{
			bDownloadInProgress = false;
			StartCoroutine(DownloadImage());
		}
		
		if (0 < fRetryQueryTimer)
		{
			fRetryQueryTimer -= Time.unscaledDeltaTime;
			// Fires once when the timer crosses zero, 30 seconds after a fault; a query that fails
			// again sets the timer anew.
			if (0 >= fRetryQueryTimer)
			{
				if (true == bRetryQueryShop)
				{
					ParseQueryShop();
				}
				if (true == bRetryQueryTune)
				{
					ParseQueryTuning();
				}
			}
		}
		
		if (true == bUpdateLanguage)
		{
			bUpdateLanguage = false;
			// An empty text leaves the earlier "promsg" value in place.
			if (string.Empty != sPromoDesc)
			{
				// update the message
				PlayerPrefs.SetString("promsg", sPromoDesc);
			}
		}
	}
	
	/// <summary>
	/// Fetches the promo image and replaces the cached "bdpromo" file in persistentDataPath. The
	/// promo ID, sprite name, text and position are saved only after the file is written, so a
	/// saved ID comes with its image. Sprite positions are truncated to int.
	/// </summary>
	IEnumerator DownloadImage()
	{
		// start the download
    	WWW imageRequest = new WWW(sImageToDownload);
								
    	yield return imageRequest;
		
		// A failed download keeps the old promo, and it is fetched again on the next start.
		if (false == string.IsNullOrEmpty(imageRequest.error))
			yield break;
		
	    // setup the file link
    	string sFile = Application.persistentDataPath + Path.DirectorySeparatorChar + "bdpromo";
    	
    	// if a file already exists, remove it
    	if (true == File.Exists(sFile))
    		File.Delete(sFile);
    	
    	// now get the file stream
    	FileStream cache = new FileStream(sFile,FileMode.Create);

    	cache.Write(imageRequest.bytes,0,imageRequest.bytes.Length);
    	cache.Close();
		
		// save when we have been downloaded
		PlayerPrefs.SetString("promo", sPromoId);
		PlayerPrefs.SetString("prospr", sPromoSprite);
		PlayerPrefs.SetString("promsg", sPromoDesc);
		PlayerPrefs.SetInt("prospx", (int)vPromoSpritePos.x);
		PlayerPrefs.SetInt("prospy", (int)vPromoSpritePos.y);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Returns the cached promo image, or an empty array when no promo ID is saved or the file is
	/// missing, so callers test Length rather than null.
	/// </summary>
	public byte[] ParseGetPromoImage()
	{
		byte[] bResult = new byte[0];
		
		if (true == PlayerPrefs.HasKey("promo") && string.Empty != PlayerPrefs.GetString("promo"))
		{
			// now get the file stream
    		string sFile = Application.persistentDataPath + Path.DirectorySeparatorChar + "bdpromo";
    		if (true == File.Exists(sFile))
    			return File.ReadAllBytes(sFile);
		}
		
		return bResult;
	}
	
    /// <summary>
    /// Looks up the cloud record for _MyFacebookID. A faulted lookup counts as no record, and a new
    /// one holding the local scores is saved; only a successful save turns Parse use on. With an
    /// existing record the scores are merged instead. Either way the friend scores are requested
    /// next.
    /// </summary>
    private void ParseQueryMyScores()
    {
        ParseQuery<ParseObject> query = ParseObject.GetQuery("score").WhereEqualTo("uid", _MyFacebookID);

        query.FirstAsync().ContinueWith(t1 =>
        {
            if (t1.IsFaulted)
            {
                ParseObject oRecord = new ParseObject("score");
                oRecord["uid"] = _MyFacebookID;
                oRecord["lvl"] = _MyScores;

                oRecord.SaveAsync().ContinueWith(t2 =>
                {
                    if (t2.IsFaulted)
                    {
                    }
                    else
                    {
                        bUsingParse = true;
                        _MyParseRecord = oRecord;
                        ParseRequestFriendScores();
                    }
                });
            }
            else
            {
                bUsingParse = true;
                _MyParseRecord = t1.Result;
                IList<Int32> lvlData = _MyParseRecord.Get<IList<Int32>>("lvl");
                // Merges the two score sets by keeping the higher of local and cloud for each
                // level. A cloud list saved before an update added levels is shorter than _MyScores.
                for (int i = 0; i < _MyScores.Length && i < lvlData.Count; i++)
                {
                    if (_MyScores[i] < lvlData[i])
                        _MyScores[i] = lvlData[i];
                }

                ParseRequestFriendScores();
            }
        });
    }

    /// <summary>
    /// Keys starting with "##" get a random score per level between a quarter and three quarters of
    /// the CSV hiscore. With hiscore 1000, rnd.Next(250, 750) gives 250 to 749; with hiscore 0 it
    /// gives 0. All other keys are counted in a first pass so sMyFriendList has no empty slots,
    /// then sent in one query.
    /// </summary>
    private void ParseRequestFriendScores()
    {
        System.Random rnd = new System.Random();

        int iRealCount = 0;
        foreach (string sValue in _FriendScores.Keys)
        {
            if (!sValue.StartsWith("##"))
            {
                iRealCount++;
            }
        }

        string[] sMyFriendList = new string[iRealCount];

        iRealCount = 0;
        foreach (string sValue in _FriendScores.Keys)
        {
            if (sValue.StartsWith("##"))
            {
                for (int i = 0; i < _LevelScoreList.Length; i++)
                {
                    _FriendScores[sValue][i] = rnd.Next(_LevelScoreList[i] / 4,(_LevelScoreList[i] / 2) + (_LevelScoreList[i] / 4));
                }
                bParseHasFriends = true;
            }
            else
            {
                sMyFriendList[iRealCount] = sValue;
                iRealCount++;
            }
        }

        ParseQuery<ParseObject> query = ParseObject.GetQuery("score").WhereContainedIn<String>("uid", sMyFriendList);
        // At most 250 records come back; friends beyond that keep their zero scores.
        query = query.Limit(250);
        query.FindAsync().ContinueWith(t3 =>
        {
            if (t3.IsFaulted)
            {
            }
            else if (null != t3.Result)
            {
                IEnumerable<ParseObject> thelist = t3.Result;
                foreach (var data in thelist)
                {
                    string uid = data.Get<String>("uid");
                    if (_FriendScores.ContainsKey(uid))
                    {
                        IList<Int32> lvlData = data.Get<IList<Int32>>("lvl");
                        // Cloud entries beyond the local level count are dropped, and levels a
                        // shorter cloud list lacks keep their previous value.
                        for (int i = 0; i < lvlData.Count; i++)
                        {
                            if (i < _FriendScores[uid].Length)
                            {
                                _FriendScores[uid][i] = lvlData[i];
                            }
                        }
                        bParseHasFriends = true;
                    }
                }
            }
        });
    }

    /// <summary>
    /// Records the last world and level played in a "track" row keyed by the device identifier,
    /// creating the row when the lookup faults. Runs only after Parse use is on and while
    /// connected. The world is stored in lower case, and save errors are ignored.
    /// </summary>
    public bool ParseTrackLastLevelPlayed(string sWorld, int iLevel)
    {
		bool bStart = false;
        if (bUsingParse && scNetConnetced.GetState())
		{
            sWorld = sWorld.ToLowerInvariant();
            ParseQuery<ParseObject> query = ParseObject.GetQuery("track").WhereEqualTo("uid", SystemInfo.deviceUniqueIdentifier);

            query.FirstAsync().ContinueWith(t1 =>
            {
                if (t1.IsFaulted)
                {
                    ParseObject oRecord = new ParseObject("track");
                    oRecord["uid"]      = sDeviceIdentity;
                    oRecord["world"]    = sWorld;
                    oRecord["lvl"]      = iLevel;
                    oRecord.SaveAsync().ContinueWith(t2 =>
                    {
                        if (t2.IsFaulted)
                        {
                        }
                    });
                }
                else
                {
                    ParseObject oRecord = t1.Result;
                    oRecord["world"]    = sWorld;
                    oRecord["lvl"]      = iLevel;
                    oRecord.SaveAsync();
                }
            });
            
			bStart = true;
		}
		
		return bStart;
    }

    public bool ParseSaveMyScores()
    {
		bool bStart = false;
		// Returns true whenever Parse is in use and connected, even when no ID or record exists
		// and nothing is sent.
		if (bUsingParse && scNetConnetced.GetState())
		{
	        if (string.Empty != _MyFacebookID && null != _MyParseRecord)
	        {
	            for (int i = 0; i < _MyScores.Length; i++)
	            {
	                // Levels with no local key keep the value already in _MyScores, including one
	                // merged from the cloud at login.
	                string sIdent = _WorldNameList[i] + "." + _LevelNameList[i] + ".Score";
	                if (PlayerPrefs.HasKey(sIdent))
	                {
	                    _MyScores[i] = PlayerPrefs.GetInt(sIdent);
	                }
	            }
	
	            _MyParseRecord["lvl"] = _MyScores;
	
	            _MyParseRecord.SaveAsync().ContinueWith(t =>
	            {
	                if (t.IsFaulted)
	                {
	                }
	                else if (t.IsCanceled)
	                {
	                }
	                else if (t.IsCompleted)
	                {
	                }
	            });
	        }
			bStart = true;
		}
		
		return bStart;
    }

    /// <summary>
    /// Returns the player's own score when the ID matches, else the friend's; -1 means the level is
    /// unknown or the ID is neither.
    /// </summary>
    public int ParseGetPlayerScore(string sFacebookID, string sWorld, string sLevel)
    {
        int iScore = -1;

        int index = LevelIdentToIndex(sWorld, sLevel);
        if (-1 < index)
        {
            if (_MyFacebookID == sFacebookID)
            {
                iScore = _MyScores[index];
            }
            else if(_FriendScores.ContainsKey(sFacebookID))
            {
                iScore = _FriendScores[sFacebookID][index];
            }
        }

        return iScore;
    }

    /// <summary>
    /// Builds "id|score" strings for one level, the player first and then the friends in dictionary
    /// order, such as "12345|800". The array has Count + 1 slots and is returned with every slot
    /// null when the level is unknown.
    /// </summary>
    public string[] ParseGetAllPlayerScores(string sWorld, string sLevel)
    {
        string[] list = null;

        int iLength = _FriendScores.Count + 1;
        if (0 < iLength)
        {
            list = new string[iLength];

            int index = LevelIdentToIndex(sWorld, sLevel);
            if (-1 < index)
            {
                int iCounter = 1;

                list[0] = _MyFacebookID.ToString() + "|" + _MyScores[index].ToString();
                foreach (string sValue in _FriendScores.Keys)
                {
                    list[iCounter] = sValue + "|" + _FriendScores[sValue][index].ToString();
                    iCounter++;
                }
            }
        }
        return list;
    }

    public int ParseGetFriendCount()
    {
        return _FriendScores.Count;
    }

    /// <summary>
    /// Compares world and file names case-insensitively against the CSV tables. When nothing
    /// matches, the loop ends with i equal to the table length, which becomes -1; with 40 levels
    /// and no match, i is 40 and -1 is returned.
    /// </summary>
    private int LevelIdentToIndex(string sWorld, string sLevel)
    {
        int i = -1;
        sWorld = sWorld.ToLowerInvariant();
        sLevel = sLevel.ToLowerInvariant();
        for (i = 0; i < _LevelNameList.Length; i++)
        {
            if (sLevel == _LevelNameList[i].ToLowerInvariant() && sWorld == _WorldNameList[i].ToLowerInvariant())
            {
                break;
            }
        }

        if (i == _LevelNameList.Length)
        {
            i = -1;
        }

        return i;
    }
}
