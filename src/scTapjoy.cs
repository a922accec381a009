using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Bridges the ad and offer network into the game: connects once, moves earned points into an
/// encrypted pref store under "TJP", and keeps one video and one interstitial event preloaded.
/// </summary>
public sealed class scTapjoy : MonoBehaviour, ITapjoyEvent
{
	public	bool					bTapjoyIsConnected				= false;
	public	int						iTapjoyError					=	1;

	TapjoyEvent						_DirectPlayEvent				= null;
	TapjoyEvent						_InterstitialEvent				= null;
	bool							_DirectPlayInProgress			= false;
	bool							_InterstitialAvail				= false;
	bool							_InterstitialReady				= false;
	private		scCrypt				_Crypto							= null;

	bool							_IsInitialized					= false;

	const string					sAPIKey							= "YOUR_TAPJOY_APP_ID";
	const string					sAPISecret						= "YOUR_TAPJOY_SECRET_KEY";
	const string					sAPICurrency					= "YOUR_TAPJOY_CURRENCY_ID";

	// Initialization 
	private void Start()
	{
		_Crypto		= new scCrypt();
		this.TapjoyInit();
	}


	public	bool	TapjoyInit()
	{
		// Without a network connection nothing is set, so a later call can still connect; once
		// set, every further call just returns true.
		if (!scNetConnetced.GetState() || _IsInitialized)
		{
			return _IsInitialized;
		}

		// Set before the connect request so the pause handler and public calls cannot start a
		// second connect or add the handlers twice.
		_IsInitialized		= true;

		// If necessary, set optional connect flags in this Dictionary and pass it as the third parameter to requestTapjoyConnect.
		Dictionary<string, object>	connectFlags		= new Dictionary<string, object>();

		if (Application.platform == RuntimePlatform.Android)
		{
			// The plugin calls into Java from here, so the calling thread has to be attached to
			// the JVM first.
			AndroidJNI.AttachCurrentThread();
		}


		// REPLACE WITH YOUR SDK SECRET AND CURRENCY ID
		TapjoyPlugin.RequestTapjoyConnect(sAPIKey, sAPISecret, connectFlags);

		// adding here, because if added in OnEnable()
		// it would cause an error because TapjoyIOS is not Initialized yet
		TapjoyPlugin.connectCallSucceeded					+= HandleTapjoyConnectSuccess;
		TapjoyPlugin.connectCallFailed						+= HandleTapjoyConnectFailed;
		TapjoyPlugin.getTapPointsSucceeded					+= HandleGetTapPointsSucceeded;
		TapjoyPlugin.getTapPointsFailed						+= HandleGetTapPointsFailed;
		TapjoyPlugin.spendTapPointsSucceeded				+= HandleSpendTapPointsSucceeded;
		TapjoyPlugin.spendTapPointsFailed					+= HandleSpendTapPointsFailed;
		TapjoyPlugin.viewClosed								+= HandleViewClosed;
		TapjoyPlugin.showOffersFailed						+= HandleShowOffersFailed;

		return _IsInitialized;
	}


	void OnDestroy()
	{
		if (_IsInitialized)
		{
			TapjoyPlugin.connectCallSucceeded							-= HandleTapjoyConnectSuccess;
			TapjoyPlugin.connectCallFailed								-= HandleTapjoyConnectFailed;
			TapjoyPlugin.getTapPointsSucceeded							-= HandleGetTapPointsSucceeded;
			TapjoyPlugin.getTapPointsFailed								-= HandleGetTapPointsFailed;
			TapjoyPlugin.spendTapPointsSucceeded						-= HandleSpendTapPointsSucceeded;
			TapjoyPlugin.spendTapPointsFailed							-= HandleSpendTapPointsFailed;
			TapjoyPlugin.viewClosed										-= HandleViewClosed;
			TapjoyPlugin.showOffersFailed								-= HandleShowOffersFailed;
		}
	}


	void OnApplicationPause(bool bPause)
	{
		try
		{
			// A pause during a video leaves the plugin running; otherwise each pause or resume is
			// passed on. Calling init here may also start the first connect.
			if (bPause && !_DirectPlayInProgress && this.TapjoyInit())
			{
				TapjoyPlugin.AppPause();
			}
			else
			{
				TapjoyPlugin.AppResume();
			}
		}
		catch
		{
		}
	}


	public bool	UseTapjoy()
	{
		return scVars.bUseTapjoy;

	}


	void HandleTapjoyConnectSuccess()
	{
		bTapjoyIsConnected		= true;

		// Fetching the balance right after connecting picks up points earned in an earlier
		// session.
		TapjoyPlugin.GetTapPoints();
		this.iTapjoyError		= 0;

		// Setup and fire DirectPlay content preload request 
		_DirectPlayEvent			= new TapjoyEvent("video_unit", this);
		_DirectPlayEvent.EnablePreload(true);
		_DirectPlayEvent.Send();

		// Setup and fire interstitial content preload request
		_InterstitialEvent			= new TapjoyEvent("button_clicked", this); 
		_InterstitialEvent.EnablePreload(true);
		_InterstitialEvent.Send();
	}


	void HandleTapjoyConnectFailed()
	{
		this.iTapjoyError	= 1;
	}


	void HandleGetTapPointsSucceeded(int iPoints)
	{
		// Transfer Tapjoy points to prefs
		if (0 < iPoints)
		{
			// Adds to what is already stored rather than replacing it, so points survive until the
			// game clears them. Example: stored 30, server 20, stored becomes 50.
			int	iStoredPoints	= int.Parse(_Crypto.LoadFromPrefs("TJP", "0"));
			iStoredPoints		+= iPoints;

			// Awards
			this._Crypto.SaveToPrefs("TJP", iStoredPoints.ToString());
			// Saved before spending on the server; if the spend fails, the same points come back
			// next fetch and are counted again, but they are never lost.
			PlayerPrefs.Save();

			TapjoyPlugin.SpendTapPoints(iPoints);
		}
	}


	void HandleGetTapPointsFailed()
	{
		this.iTapjoyError	= 3;
	}


	void HandleSpendTapPointsSucceeded(int iPoints)
	{
	}


	void HandleSpendTapPointsFailed()
	{
		this.iTapjoyError	= 4;
	}


	// public callbacks

	public	bool	TapjoyUpdateReward()
	{
		bool bResult		= false;

		if (scNetConnetced.GetState() && this.TapjoyInit())
		{
			TapjoyPlugin.GetTapPoints();
			bResult			= true;
		}

		return bResult;
	}
	
	
	/// <summary>
	/// Only reads the stored total; the caller must call TapjoyClearReward after granting it or it
	/// will be granted again.
	/// </summary>
	public	int	TapjoyCheckForReward()
	{
		int	iResult			= 0;

		iResult				= int.Parse(_Crypto.LoadFromPrefs("TJP", "0"));

		return iResult;
	}


	public	void	TapjoyClearReward()
	{
		// Zero out wallet
		_Crypto.SaveToPrefs("TJP", "0");
		PlayerPrefs.Save();
	}


	public	bool	ShowOfferWall()
	{
		bool bResult		= false;

		if (scNetConnetced.GetState() && this.TapjoyInit())
		{
			TapjoyPlugin.ShowOffersWithCurrencyID(sAPICurrency, false);
			bResult			= true;
		}

		return bResult;
	}





	void HandleShowOffersFailed()
	{
		this.iTapjoyError	= 2;
	}


	void HandleViewClosed(TapjoyViewType viewType)
	{
		// if the view that closed is the offer wall, then re-fetch tap points balance
		if (viewType == TapjoyViewType.OFFER_WALL)
		{
			TapjoyPlugin.GetTapPoints();
		}
	}



	public	bool	ShowVideo()
	{
		bool bResult	= false;

		// The event is created only after a successful connect, so it stays null until then and
		// the video cannot be shown.
		if (scNetConnetced.GetState() && this.TapjoyInit() && null != _DirectPlayEvent && _DirectPlayEvent.IsContentAvailable() && _DirectPlayEvent.IsContentReady())
		{
			_DirectPlayInProgress	= true;
			_DirectPlayEvent.Show();
			bResult			= true;
		}

		return bResult;
	}

	public	bool	ShowInterstitial()
	{
		bool bResult			= false;

		// Both flags must be set by the event callbacks; the interstitial event is never null once
		// either flag is true.
		if (_InterstitialAvail && _InterstitialReady)
		{
			_InterstitialEvent.Show();
			bResult				= true;
		}

		return bResult;
	}



	// Send Content
	public void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable)
	{
		// Both events answer here; only the interstitial's answer sets the flag.
		if (tapjoyEvent == _InterstitialEvent)
		{
			_InterstitialAvail		= contentIsAvailable;
		}
	}
	
	
	// Get Content
	public void ContentIsReady(TapjoyEvent tapjoyEvent, int status) 
	{
		// Only status 2 of the interstitial counts as ready; other values leave the flag unchanged.
		if (status == 2 && tapjoyEvent == _InterstitialEvent)
		{
			_InterstitialReady	= true;
		}
	}
	
	public void SendEventFailed(TapjoyEvent tapjoyEvent, string error)
	{
	}


	public void ContentDidAppear(TapjoyEvent tapjoyEvent)
	{
	}


	public void ContentDidDisappear(TapjoyEvent tapjoyEvent) 
	{
		// Rerequest expired interstitials
		if(tapjoyEvent.GetName() == _DirectPlayEvent.GetName())
		{
			// The video is over, so a later pause pauses the plugin again.
			_DirectPlayInProgress		= false;
			_DirectPlayEvent			= new TapjoyEvent("video_unit", this);
			_DirectPlayEvent.EnablePreload(true);
			_DirectPlayEvent.Send();
		}
		else if(tapjoyEvent.GetName() == _InterstitialEvent.GetName())
		{
			// The new request is neither available nor ready until its own answers come.
			_InterstitialAvail			= false;
			_InterstitialReady			= false;
			_InterstitialEvent			= new TapjoyEvent("button_clicked", this); 
			_InterstitialEvent.EnablePreload(true);
			_InterstitialEvent.Send();
		}
	}
	

	public void DidRequestAction(TapjoyEvent tapjoyEvent, TapjoyEventRequest request)
	{
		// Completing the request straight away keeps the event from waiting on an action the game
		// does not handle.
		request.EventRequestCompleted();
	}	
}
