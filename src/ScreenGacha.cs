/*
 * Runs a screen that opens mystery-box tokens one at a time and shows what each one paid out.
 * Start either brings in a box through NewBox or, with no tokens, shows the sell panel with video
 * and store options. The box then moves through the State values: an outside call to OnBoxOnStage
 * makes it tappable, OpenBox asks GachaManager for prizes and OnOpenBox lays them out, and an
 * outside call to OnBoxExited shows unlock popups and the continue button. mState and bAllowExit
 * are shared by these steps and by the tap and back handlers, so exits only happen at those
 * points.
 */
using UnityEngine;
using System;


public sealed class ScreenGacha : ScreenBase
{		

    /// <summary>
    /// Box lifecycle, in the order the screen passes through it; OnClick and ActionBack act on it.
    /// </summary>
    private enum State 
	{
		BoxIntro, WaitingForTap, OpeningBox, ShowingPrize
	}

	private const string _purchaseItem = "Gacha_Single";
	public UILabel PrizeLabel;
	public UILabel CollectionLabel;
	public GameObject GachaBox;
	public GameObject TreasureChestModel;
	private string OpenSFX = "DE_Default/SFX/BDAud_ChestOpen";
	private string AppearSFX = "DE_Default/SFX/BDAud_ChestAppear";

	private Texture2D _texture;
	public GameObject ContinueButton;
	public UIWidget SellPanel;
	public UILabel NoChestLabel;
	public GameObject OpenVFX;
	public GameObject goBtnStats;
	public GameObject goBtnCollection;
    public UIWidget Container_Common;
    public UIWidget Container_Special;
    public UIWidget Container_Rare;
    public UIWidget Container_Legendary;
    public UITexture[] Prizes_Common;
    public UITexture[] Prizes_Special;
    public UITexture[] Prizes_Rare;
    public UITexture[] Prizes_Legendary;

	public GameObject goFreeGold;
	public GameObject goChestCounter;
	public GameObject goPremiumCurrency;
	public GameObject goVideoForChest;
	public GameObject goStoreForChest;

	/// <summary>
	/// Local count of tokens left; OpenBox lowers it by one before the inventory is updated, and
	/// OnUpdateInventory reloads it from GachaManager.
	/// </summary>
	private int mNumTokens;

	/// <summary>
	/// Unlock results kept from OnOpenBox until OnBoxExited or UnlockBundle can show their popups.
	/// </summary>
	private string _unlockedCharacter;
	private string _unlockedCharacterSet;
	private string _unlockBundle;
	private string _unlockedBundleSet;
	
	private State mState;
    /// <summary>
    /// False while a new box is arriving, so tap and back cannot leave until OnBoxOnStage sets it
    /// again.
    /// </summary>
    private bool bAllowExit = true;


	/// <summary>
	/// With tokens the box comes in at once; without them the screen stays in BoxIntro, where a tap
	/// on the continue button calls Finished.
	/// </summary>
	void Start()
	{
		mNumTokens = GachaManager.GetInstance().TotalTokens();

		if(mNumTokens>0)
		{
			NewBox(false);
		}
		else
		{
			mState = State.BoxIntro;
			ContinueButton.SetActive(false);

			Container_Common.gameObject.SetActive(false);
			Container_Special.gameObject.SetActive(false);
			Container_Rare.gameObject.SetActive(false);
			Container_Legendary.gameObject.SetActive(false);
			PrizeLabel.gameObject.SetActive(false);
			CollectionLabel.enabled = false;
			SellPanel.gameObject.SetActive(true);
			GachaBox.SetActive(false);

			goVideoForChest.SetActive(true);
			goStoreForChest.SetActive(true);
			

			ContinueButton.transform.FindChild("lbContinue").GetComponent<UILabel>().text = Localization.Get("STR_CONTINUE_CHOOSE_CONTINUE");
			ContinueButton.GetComponent<TweenScale>().ResetToBeginning();
			ContinueButton.SetActive(true);
			ContinueButton.GetComponent<TweenScale>().PlayForward();
		}

		// Each step of the null chain is checked, so a missing controller or level flow just
		// leaves the buttons shown.
		if(Controller.GetInstance() != null && Controller.GetInstance().GetLevelFlow() != null && Controller.GetInstance().GetLevelFlow().name == "EventDungeon")
		{
			goBtnStats.SetActive(false);
			goBtnCollection.SetActive(false);
		}

		// Checks the current event state once before subscribing, so tokens from an event that
		// already ended are converted now.
		OnEventStateChanged(EventManager.GetInstance().State);
		EventManager.GetInstance().StateChange += OnEventStateChanged;
    
		NoChestLabel.text = Localization.Get("STR_NO_TREASURE_CHEST");
		InputCtrl.backPressedEvent += new InputCtrl.BackPressedDelegate(ActionBack);
		ContinueButton.GetComponent<AudioSource>().volume = SoundManager.GetSfxVolume();

		scGameAnalytics.GAnaEventWithTimeElapsed("screen:gatcha");
	}

	public override void OnNetworkError(string reason, System.Action callback) {
		// no-op, purposely
	}
	
    /// <summary>
    /// The back handler is removed with a new delegate instance; this works because C# delegate
    /// removal compares target and method, not the instance.
    /// </summary>
    void OnDestroy()
    {
		EventManager.GetInstance().StateChange -= OnEventStateChanged;
		CleanupTexture();
		InputCtrl.backPressedEvent -= new InputCtrl.BackPressedDelegate(ActionBack);
	}


    /// <summary>
    /// The button is hidden on every tap, including during OpeningBox, where no case matches and
    /// OnBoxExited brings it back.
    /// </summary>
    public void OnClick()
	{
		ContinueButton.SetActive(false);

		switch(mState)
		{
		case State.WaitingForTap:
			OnBoxTapped();
			break;
		case State.ShowingPrize:
			// Another box comes in while tokens remain; only when they run out can the tap leave
			// the screen.
			if(mNumTokens>0)
			{
				NewBox(true);
				CleanupTexture();
			}
			else if(bAllowExit)
			{
				Finished();
			}
			break;
		case State.BoxIntro:
			if(bAllowExit)
			{
				Finished();
			}
			break;
		}
	}
	
	/// <summary>
	/// Resets every prize container and label so the last box's results are not shown over the new
	/// one.
	/// </summary>
	private void NewBox(bool trigger)
	{
        bAllowExit = false;
		mState = State.BoxIntro;
		ContinueButton.SetActive(false);
		
		Container_Common.gameObject.SetActive(false);
		Container_Special.gameObject.SetActive(false);
		Container_Rare.gameObject.SetActive(false);
		Container_Legendary.gameObject.SetActive(false);
		PrizeLabel.gameObject.SetActive(false);
		CollectionLabel.enabled = false;
		SellPanel.gameObject.SetActive(false);
		SoundManager.PlaySfx(AppearSFX);
		
		GachaBox.transform.rotation = Quaternion.identity;
		GachaBox.SetActive(true);
		Animator anim = GachaBox.GetComponent<Animator>();
		// Nothing in this class leaves BoxIntro; OnBoxOnStage must be called from outside once the
		// box has arrived.
		anim.SetTrigger("NewBox");
	}
	
	public void Finished()
	{
		CleanupTexture();

		MoveForward("next");
	}

	public void OnBoxTapped()
	{
		if(mState == State.WaitingForTap)
		{
			OpenBox();
		}
	}
	
	/// <summary>
	/// Moving to OpeningBox first blocks further taps and back presses while the prize request is
	/// pending.
	/// </summary>
	public void OpenBox()
	{
		GachaManager gm = GachaManager.GetInstance();
		ContinueButton.SetActive(false);		
		mState = State.OpeningBox;
		
		// Start some VFX to cover the hole-in-middle-of-screen effect
		Animator boxAnim = GachaBox.GetComponent<Animator>();
		boxAnim.SetTrigger("OpenBox");
		boxAnim = TreasureChestModel.GetComponent<Animator>();
		boxAnim.SetTrigger("OpenChest");
		
		// Now let GachaManager actually "open" it
		mNumTokens--;
		// Looked up here so both result callbacks below can use the same Inventory.
		Inventory InventoryConnect = GameObject.Find("/Inventory").GetComponent<Inventory>();

		if (OpenVFX != null)
		{
			VFXUtils.PlayFVX(OpenVFX);
		}
		
		SoundManager.PlaySfx(OpenSFX,0.6f);
		sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.ShortRampDown_MedPower, 10, 0.1f);
		TileId tokenType = gm.TokenToConsume(); // Might be EventToken also! Retrieves correct type.
		// Event tokens need the network; without it one Energy item is given and a popup offers
		// the way back.
		if(tokenType == TileId.Token_Event)
		{
			// Ensure that we have a network connection for event tokens
			if(scNetConnetced.GetState() == false)
			{
				// If the popup is already up, the screen just goes back instead of opening a
				// second one.
				if(scVars.bNetworkErrorPopupVisible == false)
				{
					GameObject.Find("/Inventory").GetComponent<Inventory>().AddItem(TileId.Energy, 1);
					scVars.bNetworkErrorPopupVisible = true;
					GachaBox.SetActive(false);
					UIController.GetInstance().LoadNetworkPopup("STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null, new GenPop.GenPopCallback(ExitOnNetError), true);
				}
				else
				{
					MoveBackward();
				}
			}
			else
			{
				string eventToken = gm.EventTokenToConsume();
				// A null prize array from the event request is treated as a network failure, and
				// the event token is consumed only when prizes arrive.
				gm.OpenEventBox(eventToken, delegate(MysteryBox.CharmInfo[] prizes) {
					if(prizes != null)
					{
						this.OnOpenBox(prizes);
						InventoryConnect.ConsumeEventToken(eventToken,1);
						InventoryConnect.SaveInventory();
						UIRoot.Broadcast ("OnUpdateInventory");
					}
					else
					{
						UIController.GetInstance().LoadNetworkPopup("STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null, new GenPop.GenPopCallback(ExitForwardOnNetError), true);
					}
				});
			}
		}
		else
		{
			// The inventory item is consumed only in the callback, after GachaManager has returned
			// the prizes.
			gm.OpenBox(tokenType, delegate(MysteryBox.CharmInfo[] prizes) {
				this.OnOpenBox(prizes);
				InventoryConnect.ConsumeItem(tokenType,1);
				InventoryConnect.SaveInventory();
				UIRoot.Broadcast ("OnUpdateInventory");
			});
		}
	}

	/// <summary>
	/// Only a false result leaves the screen; the popup flag is cleared first so a later failure
	/// can show the popup again.
	/// </summary>
	private void ExitOnNetError(bool bResult)
	{
		if(bResult == false)
		{
			scVars.bNetworkErrorPopupVisible = false;
			MoveBackward();
		}
	}

	private void ExitForwardOnNetError(bool bResult)
	{
		if(bResult == false)
		{
			Finished();
		}
	}
	
	/// <summary>
	/// Called from the OpenBox callbacks; lays out prize art and text first, then handles any
	/// unlocks.
	/// </summary>
	public void OnOpenBox(MysteryBox.CharmInfo[] prizes)
	{
		GachaManager gm = GachaManager.GetInstance();
		SetPrizeTextures(prizes);
		SetPrizeDescription(prizes);
		
		// _unlockedCharacter exists in this _scope to show banner after ui is set up
		for(int i = 0; i < prizes.Length; ++i)
		{
			MysteryBox.CharmInfo cur = prizes[i];
			if((cur.type&MysteryBox.BoxAttribute.CHARM) != 0)
			{
				int count = gm.GetCharmsCollected(cur.ID);
				// For example, totalAvailable 5 and 5 already collected gives 0, so the reward
				// unlocks now.
				int countToUnlock = cur.totalAvailable - count;
				if( countToUnlock <= 0 )
				{
					if((cur.type&MysteryBox.BoxAttribute.UNLOCKSKIN) != 0)
					{
                        CharacterManager.GetInstance().NewCharacterAvailable = true;
						_unlockedCharacter = cur.reward;
						_unlockedCharacterSet = cur.displayName;
						Achievements.UnlockCharacter(_unlockedCharacter);
					}
					// unlocking a cave
					else if((cur.type&MysteryBox.BoxAttribute.UNLOCKCAVE) != 0)
					{
						WorldsInfo worlds = WorldsInfo.Load();
						// Every cave whose type is a charm unlock and whose name matches the
						// reward is unlocked, and the cave's index is logged.
						for(int iCave = 0; iCave < worlds.caves.Length; ++ iCave)
						{
							if(CaveInfo.IsCharmUnlock(worlds.caves[iCave].type) 
							   && cur.reward == worlds.caves[iCave].name)
							{
								WorldsInfo.Unlock(worlds.caves[iCave].name);
								scGameAnalytics.GAnaEventWithValue("world:unlock:charm", iCave);
							}
						}
					}
					else if((cur.type&MysteryBox.BoxAttribute.UNLOCKBUNDLE) != 0)
					{
                        _unlockBundle = cur.reward;  
						_unlockedBundleSet = cur.displayName;
					}
				}
			}
		}

		// A PlayerPrefs flag keyed by the bundle's display name means a bundle is rewarded only
		// once on this device.
		if(_unlockBundle != null && PlayerPrefs.GetInt (_unlockedBundleSet, 0) == 0)
		{
			PlayerPrefs.SetInt(_unlockedBundleSet, 1);
			PlayerPrefs.Save();

			BundlesInfo info = BundlesInfo.Load();
			info.RewardBundle(_unlockBundle);												
		}

	}
	
	/// <summary>
	/// Not called from this class; once the box is in place it allows exits and changes the button
	/// label to the open prompt.
	/// </summary>
	public void OnBoxOnStage()
	{
		bAllowExit = true;
		mState = State.WaitingForTap;
		ContinueButton.transform.FindChild("lbContinue").GetComponent<UILabel>().text = Localization.Get("STR_MISC_GATCHA_OPEN");
		ContinueButton.GetComponent<TweenScale>().ResetToBeginning();
		ContinueButton.SetActive(true);		
		ContinueButton.GetComponent<TweenScale>().PlayForward();
	}
	
	/// <summary>
	/// The number of prizes picks the rarity; case labels must be distinct constants, so each
	/// payout size maps to one rarity.
	/// </summary>
	void SetPrizeDescription(MysteryBox.CharmInfo[] prizes)
	{
		string rarityKey = String.Empty;
		string collectionString = Localization.Get("STR_CHECK_COLLECTION");
		string gotText = "STR_YOU_WON_A_X_LOOT"; // English default "...won a LOOT" so works for CharmInfo stuff
		GachaManager gm = GachaManager.GetInstance();

		switch(prizes.Length)
		{
		case GachaManager.COMMON_PAYOUT:
			gotText = "STR_YOU_WON_A"; 

			// A single-prize payout uses the prize's own name as the rarity text and adds charm
			// progress.
			MysteryBox.CharmInfo cur = prizes[0];
			rarityKey = cur.displayName;

			// This is for knowing how many more charms to collect for the cave (not Token_Event, etc)
			if((cur.type&MysteryBox.BoxAttribute.CHARM) != 0)
			{
				int count = gm.GetCharmsCollected(cur.ID);
				// For example, totalAvailable 5 with 3 collected gives 2, and the label asks for 2
				// more toward the named item.
				int countToUnlock = cur.totalAvailable - count;
				if( countToUnlock > 0 )
				{
					string key;
					if((cur.type&MysteryBox.BoxAttribute.UNLOCKSKIN) != 0)
					{
						key = Localization.Get("STR_COLLECT_X_TO_UNLOCK_NEW_HERO_Y");
					}
					else if((cur.type&MysteryBox.BoxAttribute.UNLOCKCAVE) != 0)
					{
						key = Localization.Get("STR_COLLECT_X_TO_UNLOCK_NEW_WORLD_Y");
					}
					else
					{
						key = Localization.Get("STR_COLLECT_X_TO_UNLOCK_Y");
					}
					
					string itemName = Localization.Get(GachaManager.GetInstance().GetRewardName(cur.reward));
					collectionString = string.Format(key, countToUnlock, itemName);
				}
				else
				{
					string key = Localization.Get("STR_YOU_UNLOCKED_X");
					string itemName = Localization.Get(GachaManager.GetInstance().GetRewardName(cur.reward));
					collectionString = string.Format(key, itemName);
				}
			}
			break;
		case GachaManager.SPECIAL_PAYOUT:
			rarityKey = "STR_LOOT_RARE";
			break;
		case GachaManager.RARE_PAYOUT:
			rarityKey = "STR_LOOT_ULTRA_RARE";
			break;
		case GachaManager.LEGENDARY_PAYOUT:
			rarityKey = "STR_LOOT_LEGENDARY";
			break;
		default:
				break;
		}

		PrizeLabel.text = string.Format(Localization.Get(gotText), Localization.Get(rarityKey));
		PrizeLabel.gameObject.SetActive(true);
		CollectionLabel.text = collectionString;
		CollectionLabel.enabled = true;
	}

    /// <summary>
    /// Picks the prize slot array and container by prize count, in the same way as
    /// SetPrizeDescription.
    /// </summary>
    void SetPrizeTextures(MysteryBox.CharmInfo[] prizes)
    {
		UITexture[] prizeTexture = null;

		switch(prizes.Length)
		{
		case GachaManager.COMMON_PAYOUT:
			prizeTexture = Prizes_Common;
			Container_Common.gameObject.SetActive(true);
			break;
		case GachaManager.SPECIAL_PAYOUT:
			prizeTexture = Prizes_Special;
			Container_Special.gameObject.SetActive(true);
			break;
		case GachaManager.RARE_PAYOUT:
			prizeTexture = Prizes_Rare;
			Container_Rare.gameObject.SetActive(true);
			break;
		case GachaManager.LEGENDARY_PAYOUT:
			prizeTexture = Prizes_Legendary;
			Container_Legendary.gameObject.SetActive(true);
			break;
		}

		// Stops at the shorter of the two arrays; 3 prizes with 2 slots fills only 2 slots.
		for(int i = 0; (i < prizes.Length) && (i < prizeTexture.Length) ; i++){
			Texture2D texture = (Texture2D)Resources.Load("UI/Preview/UD/" + prizes[i].filename, typeof(Texture2D));
			prizeTexture[i].mainTexture = texture;
		}

		// The playback component sits two levels above the first slot, on the container.
		prizeTexture[0].transform.parent.parent.GetComponent<VFX_GatchaPrize>().StartPrizePlayback();
    }
	
	/// <summary>
	/// Not called from this class; shows at most one unlock popup per box, a character first,
	/// otherwise a bundle after a short delay.
	/// </summary>
	public void OnBoxExited()
	{
		if(_unlockedCharacter != null)
		{
			Achievements.ShowBanner();
			UIController.GetInstance().LoadUnlockCharacter(_unlockedCharacter, Localization.Get(_unlockedCharacterSet));
			_unlockedCharacter = null;
			_unlockedCharacterSet = null;
		}
		else if(_unlockedBundleSet != null)
		{
			// Invoke takes the method by name, so renaming UnlockBundle means changing this string
			// too.
			Invoke("UnlockBundle", 0.2f);
		}
		
		mState = State.ShowingPrize;
		Animator teaserAnim = TreasureChestModel.GetComponent<Animator>();
		teaserAnim.SetTrigger("CloseChest");
		
		ContinueButton.transform.FindChild("lbContinue").GetComponent<UILabel>().text = Localization.Get("STR_CONTINUE_CHOOSE_CONTINUE");
		ContinueButton.GetComponent<TweenScale>().ResetToBeginning();
		ContinueButton.SetActive(true);		
		ContinueButton.GetComponent<TweenScale>().PlayForward();
	}
	
	void UnlockBundle()
	{
		UIController.GetInstance().LoadUnlockBundle(_unlockBundle, Localization.Get (_unlockedBundleSet));
		// Cleared, so the next box won't show this bundle's popup again.
		_unlockBundle = null;
		_unlockedBundleSet = null;
	}
	
	public void ActionFreeChest()
	{
		CleanupTexture();
		MoveForward("video");
	}
	
	/// <summary>
	/// Has the same name as the OnUpdateInventory broadcast that OpenBox sends, and brings
	/// mNumTokens back in line with the real token total.
	/// </summary>
	private void OnUpdateInventory() {
		mNumTokens = GachaManager.GetInstance().TotalTokens();
	}

	public void ActionStats()
	{
		CleanupTexture();
		MoveForward("stats");
	}
	
	public void ActionOdds()
	{
		CleanupTexture();
		MoveForward("prizes");
	}
	
	public void ActionStore()
	{
		CleanupTexture();
		scVars.iRepositionShopForProduct = 1;
		MoveForward("store");
	}
	
	private void ActionBack()
	{
		// As with a tap, back does not leave while the box arrives or opens.
		if(bAllowExit && mState != State.OpeningBox)
		{
			Finished();
		}
	}

	/// <summary>
	/// Frees the asset only when one is held, and clears the field so a second call does nothing.
	/// </summary>
	void CleanupTexture()
	{
		if(_texture != null)
		{
			Resources.UnloadAsset(_texture);
			_texture = null;
		}
	}

	/// <summary>
	/// Once an event has finished or been cleaned up, its leftover tokens are converted in the
	/// inventory.
	/// </summary>
	void OnEventStateChanged(EventManager.EventState state)
	{
		if(state == EventManager.EventState.Finished || state == EventManager.EventState.Cleaned)
        {
			GameObject.Find("/Inventory").GetComponent<Inventory>().ConvertEventTokens();
		}
	}
	
	void OnApplicationPause(bool pause)
	{
		// Checks again on resume, because the event may have ended while the app was paused.
		if(!pause) OnEventStateChanged(EventManager.GetInstance().State);
	}
}
