// Stand-in for the GameAnalytics Unity SDK: nothing is sent; each event is printed (Debug.Log).
using UnityEngine;

namespace GameAnalyticsSDK
{
	public sealed class GA_Error
	{
		/// <summary>
		/// Holds only Error; the SDK's severity also has Undefined, Debug, Info, Warning and
		/// Critical, so code that names those builds against the SDK but not against this stub.
		/// </summary>
		public enum GAErrorSeverity
		{
			GAErrorSeverityError
		}
	}

	public sealed class GA_Progression
	{
		public enum GAProgressionStatus
		{
			GAProgressionStatusStart,
			GAProgressionStatusComplete,
			GAProgressionStatusFail
		}
	}

	public sealed class GA_Resource
	{
		public enum GAResourceFlowType
		{
			GAResourceFlowTypeSource,
			GAResourceFlowTypeSink
		}
	}

	public static class GameAnalytics
	{
		public static void SetCustomDimension01( string customDimension )
		{
			Print( "custom dimension 01 = " + customDimension );
		}

		public static void SetCustomDimension02( string customDimension )
		{
			Print( "custom dimension 02 = " + customDimension );
		}

		public static void SetFacebookId( string facebookId )
		{
			Print( "facebook id = " + facebookId );
		}

		public static void NewBusinessEvent( string currency, int amount, string itemType, string itemId, string cartType )
		{
			Print( "business " + currency + " " + amount + " " + itemType + ":" + itemId + " (" + cartType + ")" );
		}

		public static void NewResourceEvent( GA_Resource.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId )
		{
			Print( "resource " + flowType + " " + currency + " " + amount + " " + itemType + ":" + itemId );
		}

		public static void NewProgressionEvent( GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02, int score )
		{
			Print( "progression " + progressionStatus + " " + progression01 + ":" + progression02 + " score " + score );
		}

		public static void NewProgressionEvent( GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score )
		{
			Print( "progression " + progressionStatus + " " + progression01 + ":" + progression02 + ":" + progression03 + " score " + score );
		}

		public static void NewErrorEvent( GA_Error.GAErrorSeverity severity, string message )
		{
			Print( "error " + severity + " " + message );
		}

		public static void NewDesignEvent( string eventName, float eventValue )
		{
			Print( "design " + eventName + " = " + eventValue );
		}

		static void Print( string sEvent )
		{
			Debug.Log( "GameAnalytics: " + sEvent );
		}
	}
}
