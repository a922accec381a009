/*
 * Holds game settings and flags as static fields, shared by any code that reads or writes scVars
 * directly. The values set here are initial defaults, and the only ones this class changes are the
 * notification strings. Start fills those strings from localized text, and the application focus
 * and pause callbacks are passed on to InputCtrl.
 */
using System;
using UnityEngine;

/// <summary>
/// Unity Scene Variables
/// </summary>
public sealed class scVars : MonoBehaviour
{
	/// <summary>
	/// Unity never serializes static fields, so these values outlive scene loads for the life of
	/// the process and return to their defaults on each launch.
	/// </summary>
	[System.NonSerialized] [HideInInspector] public static bool bParseStoreLoaded = false;
	/// <summary>
	/// Both loaded flags start false, and nothing in this class ever sets them.
	/// </summary>
	[System.NonSerialized] [HideInInspector] public static bool bParseTuningLoaded = false;

	[System.NonSerialized] [HideInInspector] public static string	sCurrentLevelName = string.Empty;
	[System.NonSerialized] [HideInInspector] public static string	sCurrentLevelDesc = string.Empty;

	/// <summary>
	/// The has-been-shown flags start false on every launch because nothing here saves them.
	/// </summary>
	[System.NonSerialized] [HideInInspector] public static bool		bTitlePromoHasBeenShown		= false;
	[System.NonSerialized] [HideInInspector] public static int		iAdvertMinLevl	= 10;
	[System.NonSerialized] [HideInInspector] public static float		fAdvertMinTime	= 240f;
	[System.NonSerialized] [HideInInspector] public static float		fAdvertTimer	= 0f;
	[System.NonSerialized] [HideInInspector] public static bool		bFadeInOnWorldSelect		= false;
	[System.NonSerialized] [HideInInspector] public static bool		bSpinTutorHasBeenShown		= false;
	[System.NonSerialized] [HideInInspector] public static bool		bEventPromptHasBeenShown	= false;
	[System.NonSerialized] [HideInInspector] public static string		sWorldUnlockedName			= string.Empty;
	[System.NonSerialized] [HideInInspector] public static string		sWorldUnlockedImage			= string.Empty;
	[System.NonSerialized] [HideInInspector] public static int		iVideoViewLimit	= 5;
	[System.NonSerialized] [HideInInspector] public static int		iVideoViewTimer	= 3600;
	[System.NonSerialized] [HideInInspector] public static int		iRateThisApp	= 9;
	[System.NonSerialized] [HideInInspector] public static int		iRateThisAppDelay	= 5;
	[System.NonSerialized] [HideInInspector] public static int		iRepositionShopForProduct = 0;

	[System.NonSerialized] [HideInInspector] public static bool		bUseTapjoy			= true;
	[System.NonSerialized] [HideInInspector] public static int		iThreeStarReward	= 1;
	[System.NonSerialized] [HideInInspector] public static int		iIncentiveFacebook	= 25;
	[System.NonSerialized] [HideInInspector] public static int		iIncentiveTwitter	= 10;
	[System.NonSerialized] [HideInInspector] public static int		iIncentiveFollow	= 5;

	/// <summary>
	/// iNotify and sNotify each hold five entries, the same count as the notification keys that
	/// Start loads.
	/// </summary>
	[System.NonSerialized] [HideInInspector] public static int[]		iNotify				= new int[] { 24, 72, 144, 240, 360 };
	/// <summary>
	/// The five slots stay null until Start runs, so code that reads sNotify earlier gets nulls.
	/// </summary>
	[System.NonSerialized] [HideInInspector] public static string[]	sNotify				= new string[ 5 ];
	[System.NonSerialized] [HideInInspector] public static string		sNotifyTitle		= string.Empty;
	[System.NonSerialized] [HideInInspector] public static string		sNotifySubtitle		= string.Empty;
	[System.NonSerialized] [HideInInspector] public static string		sNotifyApple		= string.Empty;

	[System.NonSerialized] [HideInInspector] public static bool			bShowEvents			= false;
	[System.NonSerialized] [HideInInspector] public static string		sABTesting			= string.Empty;
	[System.NonSerialized] [HideInInspector] public static bool			bNetworkErrorPopupVisible		= false;

	[System.NonSerialized] [HideInInspector] public static int spin_goldsm			= 2;
	[System.NonSerialized] [HideInInspector] public static int spin_goldlg			= 5;
	[System.NonSerialized] [HideInInspector] public static int spin_chestsm			= 1;
	[System.NonSerialized] [HideInInspector] public static int spin_chestlg			= 2;
	[System.NonSerialized] [HideInInspector] public static int spin_dynamite		= 1;
	[System.NonSerialized] [HideInInspector] public static int spin_freeze			= 1;
	[System.NonSerialized] [HideInInspector] public static int spin_score			= 1;
	[System.NonSerialized] [HideInInspector] public static int spin_spyglass		= 1;
	[System.NonSerialized] [HideInInspector] public static int spin_interval		= 2;

	[System.NonSerialized] [HideInInspector] public static int vid_rewardgold		= 1;
	[System.NonSerialized] [HideInInspector] public static int vid_rewardchest		= 1;

	[System.NonSerialized] [HideInInspector] public static int init_gold			= 0;
	[System.NonSerialized] [HideInInspector] public static int init_life			= 5;
	[System.NonSerialized] [HideInInspector] public static int init_energy			= 5;

	[System.NonSerialized] [HideInInspector] public static int init_dynamite		= 8;
	[System.NonSerialized] [HideInInspector] public static int init_freeze			= 8;
	[System.NonSerialized] [HideInInspector] public static int init_score			= 8;
	[System.NonSerialized] [HideInInspector] public static int init_spyglass		= 8;

	[System.NonSerialized] [HideInInspector] public static int continue_cost		= 25;
	/// <summary>
	/// Twenty pipe-separated integers kept as one string, which this class never parses.
	/// </summary>
	[System.NonSerialized] [HideInInspector] public static string continue_tutor	= "2|2|2|4|6|8|10|12|14|16|18|20|22|24|25|25|25|25|25|25";

	/// <summary>
	/// Eighteen comma-separated integers kept as one string, also left unparsed here.
	/// </summary>
	[System.NonSerialized] [HideInInspector] public static string sGatchaRewards	= "62,85,47,23,10,30,10,4,15,5,1,8,13,0,18,22,0,28";

	[System.NonSerialized] [HideInInspector] public static JoystickNav scLastActiveControl = null;

	void Start ()
	{
		// The fixed bound of 5 must stay within sNotify's length; the keys built are
		// STR_NOTIFICATION_0 through STR_NOTIFICATION_4.
		for( int i = 0; i < 5; i++ )
		{
			sNotify[ i ] = Localization.Get( "STR_NOTIFICATION_" + i );
		}
		sNotifyTitle = Localization.Get( "STR_NOTIFICATION_TITLE" );
		sNotifySubtitle = Localization.Get( "STR_NOTIFICATION_SUBTITLE" );
		sNotifyApple = Localization.Get( "STR_NOTIFICATION_ACTION" );
	}

	/// <summary>
	/// Unity passes whether the app gained focus, and the flag is forwarded to InputCtrl unchanged.
	/// </summary>
	void OnApplicationFocus(bool bFocus)
	{
		InputCtrl.BDApplicationFocus( bFocus );
	}

	/// <summary>
	/// Likewise forwards the pause flag, which is true when the app pauses and false when it
	/// resumes.
	/// </summary>
	void OnApplicationPause(bool bPause)
	{
		InputCtrl.BDApplicationPause( bPause );
	}
}
