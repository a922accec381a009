// Stand-in for the SponsorPay / Fyber plug-in (Android): no ad network here. Offer wall, rewarded videos
// (BrandEngage) and interstitials have no fill; virtual currency is what a test's own call gives
// (SponsorPayPlugin.TestAddCoins), none otherwise. Answers come on the next frame.
using System;
using UnityEngine;
using StandIn;

namespace SponsorPay
{
	public delegate void BrandEngageRequestResponseReceivedHandler( bool offersAvailable );
	public delegate void BrandEngageRequestErrorReceivedHandler( string message );
	public delegate void BrandEngageResultHandler( string message );
	public delegate void InterstitialRequestResponseReceivedHandler( bool adsAvailable );
	public delegate void InterstitialRequestErrorReceivedHandler( string message );
	public delegate void InterstitialStatusCloseHandler( string message );
	public delegate void InterstitialStatusErrorHandler( string message );

	public sealed class SuccessfulCurrencyResponse
	{
		public string CurrencyName;
		public double DeltaOfCoins;
	}

	public sealed class RequestError
	{
		public string Message;
	}

	// the scene component of the plug-in; the game only asks it for the plug-in
	public class SponsorPayPluginMonoBehaviour : MonoBehaviour
	{
		static SponsorPayPlugin _oPlugin = new SponsorPayPlugin();

		public static SponsorPayPlugin PluginInstance
		{
			get { return _oPlugin; }
		}

		// a new start: a new plug-in, with no handlers and no coins waiting
		internal static void Reset()
		{
			_oPlugin = new SponsorPayPlugin();
			SponsorPayPlugin._dNewCoins = 0;
		}
	}

	public sealed class SponsorPayPlugin
	{
		const string NO_FILL = "no fill";

		// coins earned and not yet asked for (set by a test)
		internal static double _dNewCoins;

		public event Action<string> OnOfferWallResultReceived;
		public event Action<string> OnNativeExceptionReceived;
		public event Action<SuccessfulCurrencyResponse> OnSuccessfulCurrencyRequestReceived;
		public event Action<RequestError> OnDeltaOfCoinsRequestFailed;
		public event BrandEngageRequestResponseReceivedHandler OnBrandEngageRequestResponseReceived;
		public event BrandEngageRequestErrorReceivedHandler OnBrandEngageRequestErrorReceived;
		public event BrandEngageResultHandler OnBrandEngageResultReceived;
		public event InterstitialRequestResponseReceivedHandler OnInterstitialRequestResponseReceived;
		public event InterstitialRequestErrorReceivedHandler OnInterstitialRequestErrorReceived;
		public event InterstitialStatusCloseHandler OnInterstitialStatusCloseReceived;
		public event InterstitialStatusErrorHandler OnInterstitialStatusErrorReceived;

		// tests only: coins the player earned on the network, answered by the next RequestNewCoins
		public static void TestAddCoins( double dCoins )
		{
			_dNewCoins += dCoins;
		}

		public void Start( string appId, string userId, string securityToken )
		{
		}

		public void ShowVCSNotifications( bool showNotification )
		{
		}

		public void ShowBrandEngageRewardNotification( bool showNotification )
		{
		}

		public void RequestNewCoins( string currencyName )
		{
			PluginCallbacks.Later( () =>
			{
				SuccessfulCurrencyResponse oResponse = new SuccessfulCurrencyResponse();
				oResponse.CurrencyName = currencyName;
				oResponse.DeltaOfCoins = _dNewCoins;
				_dNewCoins = 0;
				OnSuccessfulCurrencyRequestReceived?.Invoke( oResponse );
			} );
		}

		public void LaunchOfferWall( string currencyName )
		{
			// the wall opens empty and closes
			PluginCallbacks.Later( () => OnOfferWallResultReceived?.Invoke( NO_FILL ) );
		}

		public void RequestBrandEngageOffers( string currencyName, bool queryVCS )
		{
			PluginCallbacks.Later( () => OnBrandEngageRequestResponseReceived?.Invoke( false ) );
		}

		public void StartBrandEngage()
		{
			PluginCallbacks.Later( () => OnBrandEngageResultReceived?.Invoke( NO_FILL ) );
		}

		public void RequestInterstitialAds()
		{
			PluginCallbacks.Later( () => OnInterstitialRequestResponseReceived?.Invoke( false ) );
		}

		public void ShowInterstitialAd()
		{
			PluginCallbacks.Later( () => OnInterstitialStatusErrorReceived?.Invoke( NO_FILL ) );
		}
	}
}
