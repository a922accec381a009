/*
 * A static front for the GameAnalytics SDK that the game calls to log purchases, currency flow,
 * level progression, settings and design events. InitGameAnalytics creates the SDK object from a
 * Resources prefab once and assigns the player an A/B group that is kept in prefs. It also fills a
 * table of per-world level offsets. KillGameAnalytics destroys that object and allows a fresh
 * init. Each event method repeats the same guard (initialized, online and reachable), so calls
 * made before init or while offline are dropped. Purchase prices arrive as display strings and are
 * turned into cents before they are sent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public static class scGameAnalytics
{
	//**************************
	private static string sABTesting = string.Empty;
	/// <summary>
	/// Maps a world name to an offset that GAnaEventWithLevel adds to the level number. It is
	/// static and is not cleared by KillGameAnalytics.
	/// </summary>
	private static Dictionary<string,int> diWorldList = new Dictionary<string,int>();
	private static bool bIsInitialized = false;
	private static GameObject goGAConnect = null;

	//**************************
	public static void InitGameAnalytics()
	{
		// Requires both scNetConnetced and the device's own reachability; if either fails, nothing
		// is created and a later call can retry.
		if (!bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			bIsInitialized = true;
			GameObject goObj =(GameObject)Resources.Load("GameAnalytics",typeof(GameObject));
			goGAConnect = (GameObject)UnityEngine.Object.Instantiate(goObj);
			goGAConnect.name = "GameAnalytics";
			
			if (!PlayerPrefs.HasKey("PsAB"))
			{
				// Random.value lies in [0,1], so values above 0.5 give "A" and the rest give "B",
				// an even split.
				sABTesting = (0.5 < UnityEngine.Random.value) ? "A" : "B";
				PlayerPrefs.SetString("PsAB", sABTesting);
				PlayerPrefs.Save();
			}
			// Read back from prefs, so a new player and a returning player both get the stored
			// value.
			sABTesting = PlayerPrefs.GetString("PsAB");
			scVars.sABTesting = sABTesting;
			
			if ("A" == sABTesting)
			{
				GameAnalyticsSDK.GameAnalytics.SetCustomDimension01("TestA");
			}
			else
			{
				GameAnalyticsSDK.GameAnalytics.SetCustomDimension01("TestB");
			}
			GameAnalyticsSDK.GameAnalytics.SetCustomDimension02("Google");
			// The count check keeps Add from throwing on duplicate keys when init runs again after
			// KillGameAnalytics.
			if (1 > diWorldList.Count)
			{
				diWorldList.Add("EventDungeon",0);
				diWorldList.Add("Tutorial",100);
				diWorldList.Add("BoulderMountain",200);
				diWorldList.Add("JapaneseGarden",300);
				diWorldList.Add("BigStoneDragon",400);
				diWorldList.Add("MineAllMine",500);
				diWorldList.Add("OniDemons",600);
				diWorldList.Add("Halloween",700);
				diWorldList.Add("Boo",800);
				diWorldList.Add("TreasureIsland",900);
				diWorldList.Add("8bit",1000);
				diWorldList.Add("BoulderDash",1100);
				diWorldList.Add("CritterCreek",1200);
				diWorldList.Add("ShadesOfGray",1300);
				diWorldList.Add("LiepasWorld",1400);
				diWorldList.Add("NightOfTheNinja",1500);
				diWorldList.Add("Cave01",1600);
				diWorldList.Add("Cave02",1700);
				diWorldList.Add("Cave03",1800);
			}
		}
	}
	//**************************
	public static void KillGameAnalytics()
	{
		if (null != goGAConnect)
		{
			// The flag is reset only when the object existed, so killing without an init changes
			// nothing.
			GameObject.Destroy(goGAConnect);
			goGAConnect = null;
			bIsInitialized = false;
		}
	}
	//**************************
	public static void GAnaConnectToFacebook(string sFBIdentity)
	{
		if (bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			GameAnalyticsSDK.GameAnalytics.SetFacebookId(sFBIdentity);
		}
	}
	//**************************
	private static int ConvertPriceToCents(string sPrice)
	{
		int iCentsValue = 0;
		if (bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			// An empty price gives 0 cents.
			if (0 < sPrice.Length)
			{
				try
				{
					// "$1.99" under a dollar culture parses to 1.99 and becomes 199 cents.
					double fPrice = double.Parse(sPrice,NumberStyles.Currency);
					// The value is rounded, not truncated, so floating-point error in 100 × price
					// cannot drop a cent.
					iCentsValue = (int)Math.Round(100d * fPrice);
				}
				catch
				{
					// On failure, leading characters are stripped one at a time until the rest
					// parses as a decimal or one character is left. If that last character still
					// fails, the parse below throws to the caller. What the device's own decimal
					// mark can't read is read with a decimal point, as "US$1.99" on a comma device.
					decimal tryD = 0;
					while (!Decimal.TryParse(sPrice,out tryD) && 1 < sPrice.Length)
					{
						sPrice = sPrice.Substring(1);
					}
					if (0 < sPrice.Length)
					{
						double fPrice;
						if (!double.TryParse(sPrice,NumberStyles.Number & ~NumberStyles.AllowThousands,CultureInfo.CurrentCulture,out fPrice))
							fPrice = double.Parse(sPrice,NumberStyles.Currency,CultureInfo.InvariantCulture);
						iCentsValue = (int)Math.Round(100d * fPrice);
					}
				}
			}
		}
		return iCentsValue;
	}
	//**************************
	public static void GAnaPurchaseEntitlement(string sItem,string sPrice,string sScreen)
	{
		if (bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			int iCentsValue = ConvertPriceToCents(sPrice);
			// Sent as a USD amount in cents with item type "Entitlement"; a price that converts to
			// 0 is still sent.
			GameAnalyticsSDK.GameAnalytics.NewBusinessEvent("USD",iCentsValue,"Entitlement",sItem,sScreen);
		}
	}
	//**************************
	public static void GAnaPurchaseConsumable(string sItem,string sPrice,string sScreen)
	{
		if (bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			int iCentsValue = ConvertPriceToCents(sPrice);
			// Same as the entitlement event, but with item type "Consumable".
			GameAnalyticsSDK.GameAnalytics.NewBusinessEvent("USD",iCentsValue,"Consumable",sItem,sScreen);
		}
	}
	//**************************
	public static void GAnaResourceAdd(string sCurrency, int iQuantity, string sScreen)
	{
		if (bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			// A source event that passes sCurrency as both the currency and the item type.
			GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource,sCurrency,iQuantity,sCurrency,sScreen);
		}
	}
	//**************************
	public static void GAnaResourceSink(string sResource, int iQuantity, string sScreen)
	{
		if (bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			// A sink event that is always in "Gold", with sResource as the item type.
			GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink,"Gold",iQuantity,sResource,sScreen);
		}
	}
	//**************************
	public static void GAnaProgressIncomplete(int iScore)
	{
		if (bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			// The cave is sent as the first progression level and the level number as text as the
			// second, with iScore as the score.
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusStart,Controller.GetInstance().GetCave(),Controller.GetInstance().GetLevel().ToString(),iScore);
		}
	}
	//**************************
	public static void GAnaProgressComplete(int iScore)
	{
		if (bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete,Controller.GetInstance().GetCave(),Controller.GetInstance().GetLevel().ToString(),iScore);
		}
	}
	//**************************
	public static void GAnaProgressFail(int iScore)
	{
		if (bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusFail,Controller.GetInstance().GetCave(),Controller.GetInstance().GetLevel().ToString(),iScore);
		}
	}
	//**************************
	public static void GAnaHaptics(bool bIsActive)
	{
		if (bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			if (bIsActive)
			{
				// The haptics setting is logged as a progression event: turning it on sends Start
				// with "On", turning it off sends Complete with "Off". Seconds since startup,
				// truncated, are sent as the score.
				GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusStart,"Haptic","On",(int)Time.realtimeSinceStartup);
			}
			else
			{
				GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete,"Haptic","Off",(int)Time.realtimeSinceStartup);
			}
		}
	}
	//**************************
	public static void GAnaRateApp(string sState)
	{
		if (bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			// The rating state becomes the second progression level, and seconds since startup are
			// the score.
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GA_Progression.GAProgressionStatus.GAProgressionStatusComplete,"Rate",sState,string.Empty,(int)Time.realtimeSinceStartup);
		}
	}
	//**************************
	public static void GAnaError(string sMessage)
	{
		if (bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityError,sMessage);
		}
	}
	//**************************
	public static void GAnaEventWithValue(string sEvent, float fValue)
	{
		if (bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent(sEvent,fValue);
		}
	}
	//**************************
	public static void GAnaEventWithTimeElapsed(string sEvent)
	{
		if (bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent(sEvent,Time.realtimeSinceStartup);
		}
	}
	//**************************
	public static void GAnaEventWithLevel(string sEvent)
	{
		if (bIsInitialized && scNetConnetced.GetState() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			// Cave "BoulderMountain" at level 7 sends 207; a cave missing from the table sends the
			// bare level, 7.
			int iValue = Controller.GetInstance().GetLevel();
			if (diWorldList.ContainsKey(Controller.GetInstance().GetCave()))
			{
				iValue += diWorldList[Controller.GetInstance().GetCave()];
			}
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent(sEvent,iValue);
		}
	}
}
