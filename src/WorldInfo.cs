/*
 * Drives the popup that describes one world. SetWorld fills title, picture, progress count and
 * charm icon, and for a locked world looks up its gold price in the store_data CSV and shows the
 * early-unlock button. ActionBuyWorld spends that gold when the player has enough, unlocks the
 * world through WorldsInfo and the IWorldPanel target, then closes; otherwise it offers a gold
 * purchase popup. Input focus is pushed in Awake and popped on close.
 */
using UnityEngine;

public sealed class WorldInfo : MonoBehaviour, IWorldInfo
{
	public UILabel MessageWithButton;
	public UILabel Title;
	public GameObject UnlockNow;
	public UILabel UnlockNowText;
	public GameObject goExitButton;		// Shown when regular "exit" button pressed when cave locker up
	public GameObject goOKButton;		// Shown any time cave is unlocked and info is showing
	public GameObject goGreyButton;		// Shown any time world is locked.
	public UILabel lbGreyBtnText;
	public UIWidget UnlockProgress;
	public UILabel UnlockCount;
	public UISprite UnlockCharm;
	
	public UITexture Character;
	
	/// <summary>
	/// Set by SetWorld; ActionBuyWorld reads it, so SetWorld must run first.
	/// </summary>
	private CaveInfo _info;
	private IWorldPanel _target;
	/// <summary>
	/// Stays 0 if SetWorld finds no matching store_data row or the world is unlocked.
	/// </summary>
	private int _price;

	public BuyGoldPopup ByGoldConnect;
	Inventory InventoryConnect;
	
	void Start()
	{
		// The back button closes the popup.
		InputCtrl.backPressedEvent += ActionCloseWorldInfo;
		// Requires a root object named Inventory holding an Inventory component; ActionBuyWorld
		// uses it.
		InventoryConnect = GameObject.Find("/Inventory").GetComponent<Inventory>();	
	}
	
	void Awake()
	{
		// Pushed in Awake and popped by ActionCloseWorldInfo or OnPopupClose.
		InputCtrl.PushWindowFocus(transform);
	}
	
	public void SetWorld(CaveInfo info, bool locked, string charmToUnlock, int required, int collected, IWorldPanel target)
	{
		_target = target;
		
		_info = info;
		
		// Reparents the popup under the world select screen instance found by name.
		transform.parent = GameObject.Find("WorldSelect Screen(Clone)").transform;
		
		Title.text = Localization.Get(_info.displayName);
		
		// Load picture 
		if(_info.charImage != null)
		{
			string str = "DE_Default/Tutorial/UD/" + _info.charImage;
			Texture2D texture = (Texture2D) Resources.Load(str, typeof (Texture2D));
			this.Character.mainTexture = texture;
		}
		
		// Info text
		UnlockCount.text = collected.ToString() + "/" + required.ToString();
		
		// Charm to unlock?
		if(charmToUnlock != string.Empty)
		{
			// Runs only when a charm ID is given; its icon then shows as the unlock requirement.
			MysteryBox.CharmInfo charm = GachaManager.GetInstance().GetInfo(charmToUnlock);
			UnlockCharm.spriteName = charm.iconname;
		}
		
		if(locked)
		{
			// Load gold cost of cave
			scCSV StoreCSVData = new scCSV();
			StoreCSVData.LoadCSVFromResource("store_data", true);
			// Scans rows until the id column equals the world name; that row's price column
			// becomes _price.
			for(int i = 0; i < StoreCSVData.Length(); i++)
			{
				if(StoreCSVData.Get(i,"id") == _info.name)
				{
					_price = StoreCSVData.GetInt(i, "price");
					break;
				}
			}
			
			// Show locked info
			MessageWithButton.text = Localization.Get(_info.infoText);
			goGreyButton.SetActive(false);
			goExitButton.SetActive(true);
			UnlockProgress.gameObject.SetActive(true);
			goOKButton.SetActive(false);
			// The localized prefix, a space, then the price, so a price of 250 ends in " 250".
			UnlockNowText.text = Localization.Get("STR_UNLOCK_EARLY") + " " + _price;
			
			lbGreyBtnText.text = UnlockNowText.text;	// Update the text for the greyed out button.
		}
		else
		{
			// Show unlocked info
			MessageWithButton.text = Localization.Get(_info.infoText);
			UnlockProgress.gameObject.SetActive(false);
			UnlockNow.SetActive(false);
			goExitButton.SetActive(false);
			goOKButton.SetActive(true);
		}
	}
	
	private void ActionCloseWorldInfo()
	{
		try
		{
			if(null != transform)
			{
				// Unsubscribing before unloading keeps later back presses from reaching this
				// popup.
				InputCtrl.backPressedEvent -= ActionCloseWorldInfo;
				InputCtrl.PopWindowFocus(transform);
				UIController.GetInstance().UnloadWorldInfo();
			}
		}catch{}
	}
	
	public void ActionBuyWorld()
	{
		int playerGold = InventoryConnect.GetItemCount(TileId.Premium);
		
		// With 300 gold and a price of 250 the world is bought, leaving 50 after ConsumeItem.
		if(playerGold >= _price)
		{
			WorldsInfo.Unlock(_info.name);
			
			// Pay for unlock
			InventoryConnect.ConsumeItem(TileId.Premium, _price);
			// Saved right after paying so the spent gold persists.
			InventoryConnect.SaveInventory();
			
			// Update UI
			UnlockNow.SetActive(false);
			goExitButton.SetActive(false);
			goOKButton.SetActive(true);
			UIRoot.Broadcast("OnUpdateInventory");
			// Tells the panel that opened this popup to switch to its unlocked look.
			_target.Unlock();
			scVars.sWorldUnlockedName = _info.displayName;
			scVars.sWorldUnlockedImage = _info.preview;
			
			// Pop me
			OnPopupClose(true);

			//send message
			SendMessageUpwards("OnNewWorldUnlocked", gameObject, SendMessageOptions.DontRequireReceiver);
			
			scGameAnalytics.GAnaResourceSink("Gold", _price, "World");
			// Logs the gold spent and one world unit against this world's name.
			scGameAnalytics.GAnaResourceSink("World", 1, "World" + _info.name);
		}
		else
		{
			// Not enough gold: the yes/no popup routes its answer to OnGoldMessageClose.
			UIController.GetInstance().LoadPopup("STR_PREMIUM_CURRENCY", "STR_GAME_BUYGOLD","STR_OK","STR_NO", OnGoldMessageClose, true);
		}
	}
	
	public void OnPopupClose(bool bResult)
	{
		InputCtrl.PopWindowFocus(transform);
		InputCtrl.backPressedEvent -= ActionCloseWorldInfo;
		// Frees the picture SetWorld loaded; ActionCloseWorldInfo does not do this.
		Resources.UnloadAsset(Character.mainTexture);
		UIController.GetInstance().UnloadWorldInfo();
	}
	
	public void OnGoldMessageClose(bool bResult)
	{
		// Only a positive answer opens the gold store, tagging the purchase as coming from world
		// select.
		if(bResult == true)
		{
			StoreKitListener.sCurrentTrackingScreen = "WorldSel";
			ByGoldConnect.ShowBuyGoldPopup();
		}
	}
	
	void OnBuyGoldPopupClosed()
	{
	}
	
	void OnBuyGoldPopupCancelled()
	{
		// Logs a cancelled gold purchase from this screen with value 0.
		scGameAnalytics.GAnaEventWithValue("cancel:gold:world", 0);
	}
	
	void OnDestroy()
	{
	}
}
