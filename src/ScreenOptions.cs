/*
 * Runs the options screen: Start sets the music, sound and haptic icons from the current settings,
 * hides the restore, reset and credits buttons when opened from pause, hides the Facebook nav
 * object when offline, and links the visible buttons into a four-column joystick grid. Button
 * handlers toggle volumes and haptics, open pages or popups, and move to other screens through
 * MoveForward and MoveBackward. Restoring purchases and resetting the game each go through a
 * yes/no popup whose callback does the work. While the reset popup is open, bWaitForReset stops
 * Pause and back from leaving the screen.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LitJson;


public sealed class ScreenOptions : ScreenBase
{
	public ButtonIcon Sfx;
	public ButtonIcon Music;
	public ButtonIcon RestoreMTX;
	public ButtonIcon ResetGame;
	public ButtonIcon Controls;
	public ButtonIcon Credits;
	public ButtonIcon Store;
	public ButtonIcon HelpMe;
	public ButtonIcon Language;
	public ButtonIcon RateThis;
	public ButtonIcon Facebook;
	public UISprite Scrim;
	public JoystickNav navBack;
	public JoystickNav navMusic;
	public JoystickNav navSFX;
	public JoystickNav navControls;
	public JoystickNav navLanguage;
	public JoystickNav navRestore;
	public JoystickNav navStore;
	public JoystickNav navReset;
	public JoystickNav navHelp;
	public JoystickNav navPrivacy;
	public JoystickNav navCredits;
	public JoystickNav navRate;
	public JoystickNav navFacebk;
	/// <summary>
	/// Read once in Start; when true, the restore, reset and credits actions do nothing and their
	/// buttons are hidden.
	/// </summary>
	bool bIsPaused = false;
	
	public GameObject goPnlFacebook;
	public GameObject goPnlFBLogin;
	public GameObject goPnlFBLogout;
	
	public UISprite spFrame;
	
	/// <summary>
	/// True from the moment the reset confirmation popup opens until DoResetGame runs with the
	/// answer, so Pause and back cannot leave the screen underneath the popup.
	/// </summary>
	bool bWaitForReset = false;
	
	public ScreenOptions()
	{
	}
	void Start()
	{
		UpdateMusic();
		UpdateSFX();
		UpdateHaptics();
		Store.gameObject.SetActive(true);
		
		bIsPaused = UIController.GetInstance().InPause();
		if( bIsPaused )
		{
			RestoreMTX.gameObject.SetActive(false);
			ResetGame.gameObject.SetActive(false);
			Credits.gameObject.SetActive(false);
		}
		
		Scrim.enabled = bIsPaused;
		
		// Deactivated before the grid is built, so the Facebook entry drops out of joystick
		// navigation as well as out of view.
		if( !scNetConnetced.GetState() )
		{
			navFacebk.gameObject.SetActive(false);
		}
		
		// list of available buttons, ordered by it's position in the screen
		JoystickNav[] aList = new JoystickNav[16];
		// Counts the active buttons added so far; each active one takes the next free slot, so
		// inactive buttons leave no gaps. At most twelve are added, and the spare slots stay null
		// so the i + 1 and i + 4 lookups below stay within the array.
		int iPos = 0;
				
		if( navMusic.gameObject.activeInHierarchy)
		{
			aList[iPos] = navMusic;
			iPos ++;
		}

		if( navSFX.gameObject.activeInHierarchy)
		{
			aList[iPos] = navSFX;
			iPos ++;
		}
		
		if( navControls.gameObject.activeInHierarchy)
		{
			aList[iPos] = navControls;
			iPos ++;
		}
		
		if( navLanguage.gameObject.activeInHierarchy)
		{
			aList[iPos] = navLanguage;
			iPos ++;
		}
		
		if( navRestore.gameObject.activeInHierarchy)
		{
			aList[iPos] = navRestore;
			iPos ++;
		}
		
		if( navStore.gameObject.activeInHierarchy)
		{
			aList[iPos] = navStore;
			iPos ++;
		}
		
		if( navReset.gameObject.activeInHierarchy)
		{
			aList[iPos] = navReset;
			iPos ++;
		}
		
		if( navHelp.gameObject.activeInHierarchy)
		{
			aList[iPos] = navHelp;
			iPos ++;
		}
		
		if( navPrivacy.gameObject.activeInHierarchy)
		{
			aList[iPos] = navPrivacy;
			iPos ++;
		}
		
		if( navCredits.gameObject.activeInHierarchy)
		{
			aList[iPos] = navCredits;
			iPos ++;
		}
		
		if( navRate.gameObject.activeInHierarchy)
		{
			aList[iPos] = navRate;
			iPos ++;
		}
		
		if( navFacebk.gameObject.activeInHierarchy)
		{
			aList[iPos] = navFacebk;
			iPos ++;
		}
		
		
		// Linking the remaining items
		for( int i = 0; i < aList.Length - 4; ++i )
		{
			// Slots are treated as rows of four: up and down move by four, left and right by one.
			// For example, with all twelve buttons active, slot 5 gets Up = slot 1, Down = slot 9,
			// Left = slot 4 and Right = slot 6, while slot 11 gets no Down or Right because slots
			// 15 and 12 are null. Left and Right cross row ends, so slot 4's Left is slot 3.
			if( null != aList[i] )
			{
				if( 4 > i )
				{
					// The first row has nothing above it, so Up leads to the back button.
					aList[i].Up = navBack;
				}
				else
				{
					aList[i].Up = aList[i - 4];
				}
				
				if( null != aList[i + 4] )
				{
					aList[i].Down = aList[i + 4];
				}
				
				if( 0 < i )
				{
					aList[i].Left = aList[i - 1];
				}
				
				if( null != aList[i + 1] )
				{
					aList[i].Right = aList[i + 1];
				}
			}
		}
		
		scGameAnalytics.GAnaEventWithTimeElapsed("screen:opt");
		
		// The back event runs ActionBack; the handler is removed in OnDestroy so a destroyed
		// screen is not called.
		InputCtrl.backPressedEvent += ActionBack;
	}
	
	public override void OnNetworkError(String reason, Action callback) 
	{
	}
	
	void Update()
	{
		if( InputCtrl.GetButtonDown("Pause") && !bWaitForReset )
		{
			CleanupAndMoveBackward();
		}
	}
	
	/// <summary>
	/// The haptic on/off state is shown by swapping the icon of the Store button.
	/// </summary>
	void UpdateHaptics()
	{
	
		if( sysHaptic.HapticsEnabled )
		{
			Store.OverrideIcon("icn_haptic_on");
		}
		else
		{
			Store.OverrideIcon("icn_haptic_off");
		}
	}
	
	void UpdateSFX()
	{
		// Any volume above zero counts as on.
		if( SoundManager.GetSfxVolume() > 0.0f )
		{
			Sfx.OverrideIcon("icn_sfx");
		}
		else
		{
			Sfx.OverrideIcon("icn_sfx_off");
		}
	}
		                  	
	void UpdateMusic()
	{
		if( SoundManager.GetMusicVolume() > 0.0f )
		{
			Music.OverrideIcon("icn_music");
		}
		else
		{
			Music.OverrideIcon("icn_music_off");
		}
	}
		
	void ActionSFX()
	{
		float fVolume = SoundManager.GetSfxVolume();
		// Flips between full and silent: 1 becomes 0 and 0 becomes 1. The analytics event is
		// chosen from the volume before the change, so sound that was on reports off.
		SoundManager.SetSfxVolume(1.0f - fVolume);
		UpdateSFX();
		if( 0.0f < fVolume )
		{
			scGameAnalytics.GAnaEventWithTimeElapsed( "opt:sfx:off" );
		}
		else
		{
			scGameAnalytics.GAnaEventWithTimeElapsed( "opt:sfx:on" );
		}
	}
		
	void ActionMusic()
	{
		float fVolume = SoundManager.GetMusicVolume();
		SoundManager.SetMusicVolume(1.0f - fVolume);
		UpdateMusic();
		if( 0.0f < fVolume )
		{
			scGameAnalytics.GAnaEventWithTimeElapsed( "opt:music:off" );
		}
		else
		{
			scGameAnalytics.GAnaEventWithTimeElapsed( "opt:music:on" );
		}
	}
	
	void ActionCredits()
	{
		if( !bIsPaused )
		{
			CleanupAndMoveForward("credits");
		}
	}
	
	void ActionHaptics()
	{
		sysHaptic.HapticsEnabled = !sysHaptic.HapticsEnabled;
		UpdateHaptics();
		scGameAnalytics.GAnaHaptics( sysHaptic.HapticsEnabled );
	}
	
	void ActionRestoreMTX()
	{
		if( !bIsPaused )
		{
			// Offline, a network error popup is shown instead of the confirmation.
			if( scNetConnetced.GetState() )
			{
				UIController.GetInstance().LoadPopup( "STR_TRANSACTION", "STR_ARE_YOU_SURE_RESTORE_MTX", "STR_YES", "STR_NO", new GenPop.GenPopCallback(DoRestoreMTX), true );
			}
			else
			{
				UIController.GetInstance().LoadPopup( "STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null, null, true );
			}
		}
	}
	
	void ActionLanguageSelect()
	{
		 CleanupAndMoveForward("language");
	}
	
	void ActionControlsSelect()
	{
		CleanupAndMoveForward("controls");
	}
	
	void ActionResetGame()
	{
		if( !bIsPaused )
		{
			UIController.GetInstance().LoadPopup( "STR_RESET_GAME", "STR_ARE_YOU_SURE_RESET_GAME", "STR_YES", "STR_NO", new GenPop.GenPopCallback(DoResetGame), true );
			// Set after opening the popup and cleared in DoResetGame whichever answer is given.
			bWaitForReset = true;
		}
	}
	
	void ActionRateApp()
	{
		if( scNetConnetced.GetState() )
		{
			EtceteraAndroid.openReviewPageInPlayStore( false );
		}
		else
		{
			UIController.GetInstance().LoadPopup( "STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null, null, true );
		}
	}
	
	void ActionHelp()
	{
		if( scNetConnetced.GetState() )
		{
			scGameAnalytics.GAnaEventWithTimeElapsed( "opt:support" );
			// The ISPD key, which DoResetGame keeps across a reset, picks which support address
			// the mail opens to.
			if( PlayerPrefs.HasKey("ISPD") )
			{
				Application.OpenURL( "mailto:vipsupport@studio.example?subject=Boulder Dash: " );
			}
			else
			{
				Application.OpenURL( "mailto:support@studio.example?subject=Boulder Dash: " );
			}
		}
		else
		{
			UIController.GetInstance().LoadPopup( "STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null, null, true );
		}
	}
	
	void ActionPrivacy()
	{
		if( scNetConnetced.GetState() )
		{
			scGameAnalytics.GAnaEventWithTimeElapsed( "opt:privacy" );
			Application.OpenURL( "http://www.studio.example/about/privacy-policy/" );
		}
		else
		{
			UIController.GetInstance().LoadPopup( "STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null, null, true );
		}
	}
	
	void ActionFacebook()
	{
		if( scNetConnetced.GetState() )
		{
			scFacebook sFB = GameObject.Find("/Social").GetComponent<scFacebook>();
			// A logged-in session opens the panel on its logout part, otherwise the login part;
			// while a login is still in progress nothing opens. When the panel opens it takes
			// window focus.
			if( sFB.bFacebookSessionIsLoggedIn )
			{
				goPnlFacebook.SetActive( true );
				goPnlFBLogin.SetActive( false );
				goPnlFBLogout.SetActive( true );
				InputCtrl.PushWindowFocus( goPnlFacebook.transform );
			}
			else if( !sFB.bIsLoggingIn )
			{
				goPnlFacebook.SetActive( true );
				goPnlFBLogin.SetActive( true );
				goPnlFBLogout.SetActive( false );
				InputCtrl.PushWindowFocus( goPnlFacebook.transform );
			}
		}
		else
		{
			UIController.GetInstance().LoadPopup( "STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null, null, true );
		}
	}
	
	void ActionFBLogin()
	{
		GameObject.Find("/Social").GetComponent<scFacebook>().FBLogin();
		InputCtrl.PopWindowFocus( goPnlFacebook.transform );
		ActionFBCancel();
	}
	
	void ActionFBLogout()
	{
		GameObject.Find("/Social").GetComponent<scFacebook>().FacebookLogout();
		InputCtrl.PopWindowFocus( goPnlFacebook.transform );
		ActionFBCancel();
	}
	
	void ActionFBCancel()
	{
		goPnlFacebook.SetActive( false );
		InputCtrl.PopWindowFocus( goPnlFacebook.transform );
	}
	
	/// <summary>
	/// The parameterless overload always goes to the store screen.
	/// </summary>
	void CleanupAndMoveForward()
	{
		MoveForward("store");
	}

	void ActionBack()
	{
		if( !bWaitForReset )
		{
			CleanupAndMoveBackward();
		}
	}
	
	void DoRestoreMTX( bool bConfirm )
	{
		if(bConfirm)
		{
			scGameAnalytics.GAnaEventWithTimeElapsed( "opt:restore" );
			// The handler is subscribed just before the restore starts and removes itself in
			// restoreTransactionsFinished, so repeated restores do not stack handlers.
			StoreKitListener.inventoryRestoreEvent += restoreTransactionsFinished;
			StoreKitListener.RestorePurchases(true);
		}
	}
	
	void restoreTransactionsFailed( String error )
	{
		scGameAnalytics.GAnaError( "Purchase Restore Failed "+error );
		StoreKitListener.inventoryRestoreEvent -= restoreTransactionsFinished;
	}
	
	void restoreTransactionsFinished()
	{
		StoreKitListener.inventoryRestoreEvent -= restoreTransactionsFinished;
	}

	void DoResetGame( bool value )
	{
		// Cleared first so navigation works again whether the player confirmed or declined.
		bWaitForReset = false;
		if(value)
		{
			scGameAnalytics.GAnaEventWithTimeElapsed( "opt:reset" );
			// Volumes and control settings are read before PlayerPrefs.DeleteAll so they can be
			// written back after the wipe.
			float fSfxVolume = SoundManager.GetSfxVolume();
			float fMusicVolume = SoundManager.GetMusicVolume();
			
			GameController.ControlsConfiguration cCachedControls = GameController.GetInstance().Controls;
			// Each social service is logged out only if its flag in PlayerPrefs is 1; the flags
			// have to be read here, before DeleteAll erases them.
			if( PlayerPrefs.HasKey("UseFB") && PlayerPrefs.GetInt("UseFB") == 1)
			{
				GameObject.Find("/Social").GetComponent<scFacebook>().FacebookLogout();
			}
			if( PlayerPrefs.HasKey("UseTW") && PlayerPrefs.GetInt("UseTW") == 1)
			{
				scTwitter.TwitterLogout();
			}
			if( PlayerPrefs.HasKey("UseGPG") && PlayerPrefs.GetInt("UseGPG") == 1)
			{
				GameObject.Find("/Social").GetComponent<scGooglePlay>().GoogleLogout();
			}
			if( PlayerPrefs.HasKey("UseGC") && PlayerPrefs.GetInt("UseGC") == 1)
			{
				scGameCenter.GameCenterLogout();
			}
			if( PlayerPrefs.HasKey("UseAGC") && PlayerPrefs.GetInt("UseAGC") == 1 )
			{
				GameObject.Find("/Social").GetComponent<scAmazon>().Logout();
			}
			
			// The A/B string and the ISPD flag are also kept across the wipe.
			string sABTesting = PlayerPrefs.GetString("PsAB");
			
			bool bIsPromo = PlayerPrefs.HasKey("ISPD");
						
			// Clean up transaction
			GameObject.Find("/Inventory").GetComponent<Inventory>().ResetAll();
			
			// Clean up power ups
			GameController.GetInstance().GetPowerUpManager().ClearAllAvailable();
			
			// Wipes every stored preference; the lines after it put the kept values back.
			PlayerPrefs.DeleteAll();
			StoreKitListener.Reset();
			Controller.GetInstance().RefreshTotalStars();
			
			CharacterManager.GetInstance().Reset();

			SoundManager.SetSfxVolume(fSfxVolume);
			SoundManager.SetMusicVolume(fMusicVolume);
			
			GameController.GetInstance().Controls = cCachedControls;
			if( bIsPromo )
			{
				PlayerPrefs.SetInt("ISPD", 1);
			}
			
			PlayerPrefs.SetInt("TELM",1);
			PlayerPrefs.SetString("PsAB", sABTesting);
			
			Dictionary<string, object> metadata = new Dictionary<string, object>();
			metadata.Add("tags", new List<string>());
			
			// Only when online is a reset request sent to the server; events are reset only if the
			// reply's results field is "success".
			if(scNetConnetced.GetState())
			{
				Rest.Request("/events/debug_reset", metadata,
			    (payload) =>
			    {
			        JsonData data = JsonMapper.ToObject(payload);
			        if ((string)data["results"] == "success")
					{
						EventManager.GetInstance().Reset();
					}
			    });
			}
			
			PlayerPrefs.Save();
			StoreKitListener.RestorePurchases(false);
		}
	}
	
	
	void CleanupAndMoveForward( string whereTo )
	{
		MoveForward( whereTo );
	}

	
	void CleanupAndMoveBackward()
	{
		MoveBackward();
	}
	
	static Action<String> gt;

	void OnDestroy()
	{
		InputCtrl.backPressedEvent -= ActionBack;
	}
}
