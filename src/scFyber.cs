/*
 * Wraps the SponsorPay plugin to credit offer-wall currency, to request and play rewarded videos
 * and to show interstitial ads. FyberInit connects once while the network is up, and every public
 * ad call runs it first, so those calls return false until it has succeeded. Currency deltas from
 * the plugin are added to a counter kept in prefs through scCrypt. Callers read that counter with
 * FyberCheckForReward and reset it with FyberClearReward. Each video or interstitial call
 * unsubscribes the previous caller's handlers before subscribing its own, so only the latest
 * caller receives the result.
 */
using UnityEngine;
// Import SponsorPay namespace
using SponsorPay;

public sealed class scFyber : MonoBehaviour 
{
	//**************************
	private string _appId = "YOUR_FYBER_APP_ID";
	private string _securityToken = "YOUR_FYBER_SECURITY_TOKEN";
	/// <summary>
	/// Set before the plugin starts and never reset, so repeated calls cannot subscribe the plugin
	/// events a second time.
	/// </summary>
	private bool _FyberInitialized = false;
	private string _currencyName = "Gold";
	private SponsorPayPlugin _Fyber;
	private scCrypt _Crypto;
	private string _userId;

	/// <summary>
	/// Holds the handlers that are currently subscribed, so the next request can unsubscribe them.
	/// </summary>
	private SponsorPay.BrandEngageRequestResponseReceivedHandler _callbackBrandEngageRequestResponseReceivedHandler = null;
	private SponsorPay.BrandEngageRequestErrorReceivedHandler _callbackBrandEngageRequestErrorReceivedHandler = null;
	private BrandEngageResultHandler _callbackBrandEngageResultHandler = null;
	private InterstitialRequestResponseReceivedHandler _callbackInterstitialRequestResponseReceivedHandler = null;
	private InterstitialRequestErrorReceivedHandler _callbackInterstitialRequestErrorReceivedHandler = null;
	private InterstitialStatusCloseHandler _callbackOnInterstitialStatusCloseReceived = null;
	private InterstitialStatusErrorHandler _callbackOnInterstitialStatusErrorReceived = null;
	
	/// <summary>
	/// True only when this run's init created the prefs counter; the next currency response is then
	/// consumed without crediting.
	/// </summary>
	private bool bIgnoreFirstCurrencyCheck = false;
	/// <summary>
	/// Number of upcoming FyberShowInterstitial calls to skip; each call decrements it while it is
	/// positive.
	/// </summary>
	private int iIgnoreNextInterstitial = 0;

	//**************************
	private void Start()
	{
		// Must exist before FyberInit, which reads and writes the prefs counter through it.
		_Crypto = new scCrypt();
		FyberInit();
	}
	//**************************
	public bool FyberInit()
	{
		// Runs once, and only while online; if the device is offline at Start, the next public
		// call retries.
		if (!_FyberInitialized && scNetConnetced.GetState())
		{
			_FyberInitialized = true;
			_Fyber = SponsorPayPluginMonoBehaviour.PluginInstance;
			_Fyber.OnOfferWallResultReceived += FyberOfferWallCallback;
			_Fyber.OnNativeExceptionReceived += OnNativeExceptionReceivedFromSDK;
			_Fyber.OnSuccessfulCurrencyRequestReceived += OnSuccessfulCurrencyRequestReceived;
			_Fyber.OnDeltaOfCoinsRequestFailed += OnDeltaOfCoinsRequestFailed;
			_Fyber.ShowVCSNotifications(false);
			_Fyber.ShowBrandEngageRewardNotification(false);
			_Fyber.Start(_appId, _userId, _securityToken);
			// On the first run the counter does not exist yet, so it is created at 0 and the first
			// currency response is skipped.
			if (!_Crypto.PrefsHasKey("FYP"))
			{
				_Crypto.SaveToPrefs("FYP","0");
				bIgnoreFirstCurrencyCheck = true;
			}
			// The answer arrives in OnSuccessfulCurrencyRequestReceived, not as a return value.
			_Fyber.RequestNewCoins(_currencyName);
		}
		return _FyberInitialized;
	}
	//**************************
	public bool FyberUpdateReward()
	{
		bool bIsSuccessfull = false;
		// FyberInit checks the network only before its first success, so this second check covers
		// going offline after init.
		if (FyberInit() && scNetConnetced.GetState())
		{
			_Fyber.RequestNewCoins(_currencyName);
			bIsSuccessfull = true;
		}
		return bIsSuccessfull;
	}
	//**************************
	public int FyberCheckForReward()
	{
		// int.Parse throws if the stored text is not an integer; a missing key reads as "0".
		int iCoins = int.Parse(_Crypto.LoadFromPrefs("FYP","0"));
		return iCoins;
	}
	//**************************
	public void FyberClearReward()
	{
		_Crypto.SaveToPrefs("FYP","0");
		PlayerPrefs.Save();
	}
	//**************************
	void OnSuccessfulCurrencyRequestReceived(SuccessfulCurrencyResponse oResult)
	{
		if (bIgnoreFirstCurrencyCheck)
		{
			bIgnoreFirstCurrencyCheck = false;
		}
		else
		{
			// Only a positive delta in the matching currency is credited; a stored 30 plus a delta
			// of 20 saves 50. The cast truncates the delta to an int.
			if (_currencyName == oResult.CurrencyName && 0 < oResult.DeltaOfCoins)
			{
				int iCoins = int.Parse(_Crypto.LoadFromPrefs("FYP","0"));
				iCoins += (int)oResult.DeltaOfCoins;
				_Crypto.SaveToPrefs("FYP",iCoins.ToString());
				// Flushed at once, so the credit is still there if the app ends before the next
				// save.
				PlayerPrefs.Save();
			}
		}
	}
	//**************************
	void OnDeltaOfCoinsRequestFailed(RequestError oError)
	{
	}
	//**************************
	void OnNativeExceptionReceivedFromSDK(string message)
	{
		
	}
	//**************************
	public bool FyberOfferWall()
	{
		bool bIsSuccessfull = false;
		if (FyberInit() && scNetConnetced.GetState())
		{
			_Fyber.LaunchOfferWall(_currencyName);
			bIsSuccessfull = true;
		}
		
		return bIsSuccessfull;
	}
	//**************************
	void FyberOfferWallCallback(string sMessage)
	{
		FyberCheckForReward();
	}
	//**************************
	public bool FyberRequestVideo(SponsorPay.BrandEngageRequestResponseReceivedHandler OnComplete,
	                              SponsorPay.BrandEngageRequestErrorReceivedHandler OnError, string sCurrency)
	{
		bool bIsSuccessfull = false;
		if (FyberInit() && scNetConnetced.GetState())
		{
			// The response and error handlers are always replaced together, so checking the
			// response handler alone is enough to unsubscribe both.
			if (null != _callbackBrandEngageRequestResponseReceivedHandler)
			{
				_Fyber.OnBrandEngageRequestResponseReceived -= _callbackBrandEngageRequestResponseReceivedHandler;
				_Fyber.OnBrandEngageRequestErrorReceived -= _callbackBrandEngageRequestErrorReceivedHandler;
			}
			_callbackBrandEngageRequestResponseReceivedHandler = OnComplete;
			_callbackBrandEngageRequestErrorReceivedHandler = OnError;
			_Fyber.OnBrandEngageRequestResponseReceived += _callbackBrandEngageRequestResponseReceivedHandler;
			_Fyber.OnBrandEngageRequestErrorReceived += _callbackBrandEngageRequestErrorReceivedHandler;
			_Fyber.RequestBrandEngageOffers("gold_bar", false);
			bIsSuccessfull = true;
		}
		return bIsSuccessfull;
	}
	//**************************
	public bool FyberPlayVideo(BrandEngageResultHandler OnComplete)
	{
		bool bIsSuccessfull = false;
		if (FyberInit() && scNetConnetced.GetState())
		{
			if (null != _callbackBrandEngageResultHandler)
			{
				_Fyber.OnBrandEngageResultReceived -= _callbackBrandEngageResultHandler;
			}
			// The stored wrapper is the exact instance that the next call unsubscribes.
			_callbackBrandEngageResultHandler = new BrandEngageResultHandler(OnComplete);
			_Fyber.OnBrandEngageResultReceived += _callbackBrandEngageResultHandler;
			_Fyber.StartBrandEngage();
			bIsSuccessfull = true;
		}
		return bIsSuccessfull;
	}
	//**************************
	public bool FyberRequestInterstitial(SponsorPay.InterstitialRequestResponseReceivedHandler OnComplete,
	                                     SponsorPay.InterstitialRequestErrorReceivedHandler OnError)
	{
		bool bIsSuccessfull = false;
		if (FyberInit() && scNetConnetced.GetState())
		{
			if (null != _callbackInterstitialRequestResponseReceivedHandler)
			{
				_Fyber.OnInterstitialRequestResponseReceived -= _callbackInterstitialRequestResponseReceivedHandler;
				_Fyber.OnInterstitialRequestErrorReceived -= _callbackInterstitialRequestErrorReceivedHandler;
			}
			_callbackInterstitialRequestResponseReceivedHandler = new InterstitialRequestResponseReceivedHandler(OnComplete);
			_callbackInterstitialRequestErrorReceivedHandler = new InterstitialRequestErrorReceivedHandler(OnError);
			_Fyber.OnInterstitialRequestResponseReceived += _callbackInterstitialRequestResponseReceivedHandler;
			_Fyber.OnInterstitialRequestErrorReceived += _callbackInterstitialRequestErrorReceivedHandler;
			_Fyber.RequestInterstitialAds();
			bIsSuccessfull = true;
		}
		return bIsSuccessfull;
	}
	//**************************
	public bool FyberShowInterstitial(InterstitialStatusCloseHandler OnComplete,
	                                  InterstitialStatusErrorHandler OnError)
	{
		bool bIsSuccessfull = false;
		// The skip counter is checked first, so a skipped call returns false without touching the
		// plugin or its handlers.
		if (0 >= iIgnoreNextInterstitial && FyberInit() && scNetConnetced.GetState())
		{
			if (null != _callbackOnInterstitialStatusCloseReceived)
			{
				_Fyber.OnInterstitialStatusCloseReceived -= _callbackOnInterstitialStatusCloseReceived;
				_Fyber.OnInterstitialStatusErrorReceived -= _callbackOnInterstitialStatusErrorReceived;
			}
			_callbackOnInterstitialStatusCloseReceived = new InterstitialStatusCloseHandler(OnComplete);
			_callbackOnInterstitialStatusErrorReceived = new InterstitialStatusErrorHandler(OnError);
			_Fyber.OnInterstitialStatusCloseReceived += _callbackOnInterstitialStatusCloseReceived;
			_Fyber.OnInterstitialStatusErrorReceived += _callbackOnInterstitialStatusErrorReceived;
			_Fyber.ShowInterstitialAd();
			bIsSuccessfull = true;
		}
		// After two FyberCancelNextInterstitial calls, the next two show calls return false and
		// the third shows an ad.
		if (0 < iIgnoreNextInterstitial)
		{
			iIgnoreNextInterstitial--;
		}
		return bIsSuccessfull;
	}
	//**************************
	public void FyberCancelNextInterstitial()
	{
		// Each call skips one more upcoming interstitial.
		iIgnoreNextInterstitial++;
	}
}
