// Stand-in for the Tapjoy plug-in (Android): no ad network here. Connecting succeeds, but offer walls,
// videos and interstitials have no fill; tap points are those a test's own call gives
// (TapjoyPlugin.TestSetTapPoints), none otherwise. Answers come on the next frame.
using System;
using System.Collections.Generic;
using StandIn;

public enum TapjoyViewType
{
	OFFER_WALL
}

public static class TapjoyPlugin
{
	static int _iTapPoints;

	public static event Action connectCallSucceeded;
	public static event Action connectCallFailed;
	public static event Action<int> getTapPointsSucceeded;
	public static event Action getTapPointsFailed;
	public static event Action<int> spendTapPointsSucceeded;
	public static event Action spendTapPointsFailed;
	public static event Action<TapjoyViewType> viewClosed;
	public static event Action showOffersFailed;

	// tests only: the player's balance of tap points on the network
	public static void TestSetTapPoints( int iPoints )
	{
		_iTapPoints = iPoints;
	}

	public static void RequestTapjoyConnect( string appId, string secretKey, Dictionary<string, object> connectFlags )
	{
		PluginCallbacks.Later( () => connectCallSucceeded?.Invoke() );
	}

	public static void AppPause()
	{
	}

	public static void AppResume()
	{
	}

	public static void GetTapPoints()
	{
		PluginCallbacks.Later( () => getTapPointsSucceeded?.Invoke( _iTapPoints ) );
	}

	// the handler gets the balance left
	public static void SpendTapPoints( int points )
	{
		PluginCallbacks.Later( () =>
		{
			if( 0 <= points && points <= _iTapPoints )
			{
				_iTapPoints -= points;
				spendTapPointsSucceeded?.Invoke( _iTapPoints );
			}
			else
			{
				spendTapPointsFailed?.Invoke();
			}
		} );
	}

	public static void ShowOffersWithCurrencyID( string currencyId, bool enableCurrencySelector )
	{
		// no offers to show
		PluginCallbacks.Later( () => showOffersFailed?.Invoke() );
	}
}
