/*
 * Builds a horizontally scrolling shop from CSV rows, creating a panel for each row marked in_shop
 * (cash items only when online) and linking the panels for joystick navigation. Start loads the
 * data, fills _panels and trims iMaxPanel to the panels actually made. It can then jump to the
 * chest or powerup panel, and it requests store prices. Update eases the scroll bar toward the
 * target that ScrollCards sets and counts down a ten-second price timeout. Price replies arrive
 * through StoreKitListener events; either reply unsubscribes both handlers and unloads the MTX
 * layer, and a failure while online shows an error popup that exits the store.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public sealed class ScreenStore : ScreenBase
{
	// public
	public UIGrid ScrollContent;
	public UIScrollView ScrollView;
	public UIScrollBar ScrollCtrl;
	public UISprite Scrim;
	public UISprite LeftArrow;
	public UISprite RightArrow;

	public JoystickNav navBack;
	public JoystickNav navVideo;
	public JoystickNav navChest;
	public JoystickNav navOffer;

	// private
	// assets
	private GameObject _prefabGold;
	private GameObject _prefabCash;
	private GameObject[] _panels;
	
	/// <summary>
	/// Index of the panel that navigation and auto-scroll aim at; ScrollCards keeps it in [0,
	/// iMaxPanel-1].
	/// </summary>
	private int iCurrentPanel;
	/// <summary>
	/// Holds the CSV row count during the build loop in Start, then the number of panels actually
	/// created; every loop over _panels stops here.
	/// </summary>
	private int iMaxPanel;

	/// <summary>
	/// Panel indices of the Chest_Small and Dynamites items, used when the shop is opened for a
	/// requested product; each stays 0 if its item is absent.
	/// </summary>
	int iPositionChest;
	int iPositionPowerup;

	/// <summary>
	/// Seconds left to wait for a price reply, counted down in Update with unscaled time; zero or
	/// below means no wait is running.
	/// </summary>
	float fMTXTimeout;

	void Start()
	{
		scParse pParse = GameObject.Find("/Social").GetComponent<scParse>();
		scCSV shopData = new scCSV();

		// Uses the shop data held by the /Social object's scParse when it is not empty, otherwise
		// the bundled store_data resource.
		if(string.Empty != pParse.sShopData)
		{
			shopData.LoadCSVFromString(pParse.sShopData, true);
		}
		else
		{
			shopData.LoadCSVFromResource("store_data", true);
		}

		this._prefabGold = (GameObject)Resources.Load("UI/Prefabs/Store Container Gold", typeof(GameObject));
		this._prefabCash = (GameObject)Resources.Load("UI/Prefabs/Store Container", typeof(GameObject));

		// Sized to every CSV row, so rows skipped below leave trailing slots unset.
		this._panels = new GameObject[shopData.Length()];


		// The scrim is shown only while the game is paused.
		this.Scrim.enabled = UIController.GetInstance().InPause();

		this.iMaxPanel = shopData.Length();

		// make items
		int idx = 0;
		// idx counts panels actually created, so _panels stays packed from index 0 even when rows
		// are skipped.
		for(int i = 0; i < this.iMaxPanel; ++i)
		{
			// data mangement
			if(!shopData.GetBool(i, "in_shop"))
			{
				continue;
			}
			else if(shopData.GetBool(i, "real_money")) // check if Cash or Gold item
			{
				// check for connectivity
				if(scNetConnetced.GetState())
				{
					// Cash items need a connection; when offline the row is dropped and idx does
					// not advance.
					this._panels[idx] = this.AddCashItem(
					                                shopData.Get(i, "id"), // mtx id
					                                shopData.Get(i, "localized_text"),
					                                shopData.Get(i, "preview_image"),							// file
					                                shopData.Get(i, "banner_text"),
					                                shopData.GetFloat(i, "price"),
					                                shopData.GetInt(i, "banner_value"),
					                                shopData.GetBool(i, "buy_once"),
					                                shopData.GetBool(i, "is_cave")
					                                );
					++idx;
				}
			}
			else // Gold item
			{
				// store panel
				this._panels[idx] = this.AddGoldItem(
				                                shopData.Get(i, "id"), // tileid
				                                shopData.Get(i, "localized_text"),
				                                shopData.Get(i, "preview_image"),							// file
				                                shopData.Get(i, "price"),
				                                shopData.Get(i, "quantity"),
				                                shopData.Get(i, "banner_text"),
				                                shopData.Get(i, "banner_value"),
				                                shopData.GetBool(i, "is_cave"),
				                                shopData.GetBool(i, "use_quant")
				                                );

				// Records where these two items landed for the reposition request handled after
				// the loop.
				if("Chest_Small" == shopData.Get(i, "id"))
				{
					iPositionChest = idx;
				}
				else if("Dynamites" == shopData.Get(i, "id"))
				{
					iPositionPowerup = idx;
				}

				++idx;
			}
		}
		
		// From here on iMaxPanel counts only created panels.
		this.iMaxPanel = idx;
		
		// map navigation
		this.navBack.Down = this._panels[0].GetComponent<JoystickNav>();

		// Each panel links Up to the back button and Left/Right to its neighbours; the first and
		// last panels get no link past the ends.
		for(int i = 0; i < this.iMaxPanel; ++i)
		{
			this._panels[i].GetComponent<JoystickNav>().Down = this.navVideo;
			this._panels[i].GetComponent<JoystickNav>().Down = this.navChest;
			this._panels[i].GetComponent<JoystickNav>().Down = this.navOffer;

			this._panels[i].GetComponent<JoystickNav>().Up = this.navBack;

			if(0 < i)
			{
				this._panels[i].GetComponent<JoystickNav>().Left = this._panels[i-1].GetComponent<JoystickNav>();
			}
			if(this.iMaxPanel - 1 > i)
			{
				this._panels[i].GetComponent<JoystickNav>().Right = this._panels[i+1].GetComponent<JoystickNav>();
			}
		}

		// reposition panels
		this.ScrollContent.Reposition();
		this.ScrollView.ResetPosition();

		// reposition content for a requested product
		int repoIdx = scVars.iRepositionShopForProduct;

		// The request is one-shot: 1 opens at the chest panel, 2 at the powerup panel, and
		// clearing it lets the next visit start normally.
		if(0 < repoIdx)
		{
			scVars.iRepositionShopForProduct = 0;

			UIScrollBar hsb = this.ScrollView.horizontalScrollBar as UIScrollBar;

			if(1 == repoIdx)
			{
				// Maps a panel index to a bar value in [0,1]; with 5 panels and the chest at index
				// 3 this gives 3/4 = 0.75. Max(1, ...) avoids dividing by zero with a single
				// panel.
				hsb.value = (float)this.iPositionChest / (float)Mathf.Max(1, this.iMaxPanel-1);
				this.iCurrentPanel = this.iPositionChest;
			}
			else if(2 == repoIdx)
			{
				hsb.value = (float)this.iPositionPowerup / (float)Mathf.Max(1, this.iMaxPanel-1);
				this.iCurrentPanel = this.iPositionPowerup;
			}
		}

		// A zero step only clamps iCurrentPanel and aims the nav links and scroll target at it.
		this.ScrollCards(0);

		if(StoreKitListener.IsImplemented())
			UIController.GetInstance().LoadMTX();

		StoreKitListener.priceListSucceedsEvent	+= PricesReceivedEvent;
		StoreKitListener.priceListFailsEvent	+= PricesRequestFailed;
		
		this.fMTXTimeout = 10.0f;
		// Starts the ten-second window; if neither price event arrives first, Update calls
		// PricesRequestFailed.
		StoreKitListener.GetPrices();

		// Replaces the target ScrollCards just set with the bar's current value, so Update has
		// nothing to move at start.
		this.fNavAutoScrollTarget = this.ScrollView.horizontalScrollBar.value;

		InputCtrl.backPressedEvent += this.ActionBack;

		StoreKitListener.sCurrentTrackingScreen = "Shop";
		scGameAnalytics.GAnaEventWithTimeElapsed("screen:shop");
	}

	public override void OnNetworkError(string reason, Action callback)
	{
	}

	public void RefreshPrices()
	{
		// Premium item count from the /Inventory object, passed to each gold panel; cash panels
		// have no StorePanelGold and are skipped.
		int iPermiums = GameObject.Find("/Inventory").GetComponent<Inventory>().GetItemCount(TileId.Premium);

		for(int i = 0; i < this.iMaxPanel; ++i)
		{
			StorePanelGold sp = this._panels[i].GetComponent<StorePanelGold>();
			if(null != sp)
			{
				sp.RefreshPrice(iPermiums);
			}
		}
	}

	private bool bNavAutoScrollEnabled;
	private float fNavAutoScrollTarget;
	private float fNavAutoScrollStep;

	void Update()
	{
		if(this.bNavAutoScrollEnabled)
		{
			// lerp
			float fCurrntVal = this.ScrollView.horizontalScrollBar.value;
			
			if(this.fNavAutoScrollTarget != fCurrntVal)
			{
				float fNewVal = 0.0f;
				
				// approach
				this.fNavAutoScrollStep *= (1.0f - Time.deltaTime);
				
				if(fCurrntVal < this.fNavAutoScrollTarget)
				{
					fNewVal = fCurrntVal + (this.fNavAutoScrollStep * Time.deltaTime * 4.0f);
					
					// context
					if( fNewVal >= this.fNavAutoScrollTarget)
					{
						// Lands exactly on the target instead of overshooting, and ends the
						// auto-scroll.
						fNewVal = this.fNavAutoScrollTarget;
						this.bNavAutoScrollEnabled = false;
					}
				}
				else
				{
					fNewVal = fCurrntVal - (this.fNavAutoScrollStep * Time.deltaTime * 4.0f);
					
					// context
					if(fNewVal <= this.fNavAutoScrollTarget)
					{
						fNewVal = this.fNavAutoScrollTarget;
						this.bNavAutoScrollEnabled = false;
					}
				}
				
				this.ScrollView.horizontalScrollBar.value = fNewVal;
				// Applies the new bar value to the scroll view's content.
				this.ScrollView.OnScrollBar();
			}
		}

		// countdown the MTX transaction timeout
		if(0.0f < this.fMTXTimeout)
		{
			this.fMTXTimeout -= Time.unscaledDeltaTime;

			// Running out of time is handled as a failed price request.
			if(0.0f >= this.fMTXTimeout)
			{
				this.PricesRequestFailed();
			}
		}

		this.UpdateScrollButtons();
	}

	public void ScrollLeft()
	{
		this.ScrollCards(-1);
	}

	public void ScrollRight()
	{
		this.ScrollCards(1);
	}
	
	/// <summary>
	/// Keeps iCurrentPanel within [0, iMaxPanel-1] and points the nav links at that panel.
	/// </summary>
	private void ScrollCards(int iDir)
	{
		this.iCurrentPanel += iDir;
		
		if(0 > this.iCurrentPanel)
		{
			this.iCurrentPanel = 0;
		}
		else if(this.iMaxPanel <= this.iCurrentPanel)
		{
			this.iCurrentPanel = this.iMaxPanel - 1;
		}

		// navBack and the three bottom buttons all point at the current panel, so joystick up or
		// down returns to it.
		this.navBack.Down = this._panels[this.iCurrentPanel].GetComponent<JoystickNav>();
		
		JoystickNav pNav = this._panels[this.iCurrentPanel].GetComponent<JoystickNav>();
		
		this.navOffer.Up	= pNav;
		this.navChest.Up	= pNav;
		this.navVideo.Up	= pNav;

		this.bNavAutoScrollEnabled = true;
		// Each panel takes an equal share of the bar. Example with 5 panels: step 0.25, panel 3
		// gives target 0.75; a single panel gives step 1 and target 0.
		this.fNavAutoScrollStep = 1.0f / Mathf.Max(1, this.iMaxPanel - 1);
		this.fNavAutoScrollTarget = this.fNavAutoScrollStep * this.iCurrentPanel;
	}
	
	private GameObject AddGoldItem(string mtxId, string name, string file, string price, 
	                               string quantity, string optional, string value, bool iscave, bool usequant)
	{
		GameObject go = NGUITools.AddChild(this.ScrollContent.gameObject, this._prefabGold);
		// Gold prices and quantities stay strings; the description key is the text key with _DESC
		// appended.
		go.GetComponent<StorePanelGold>().SetItem(mtxId, name, name+"_DESC", file, price, quantity, optional, value, iscave, usequant);
		
		return go;
	}
	
	private GameObject AddCashItem(string mtxId, string name, string file, string optional, float price,
	                               int quantity, bool singlePurchase, bool iscave)
	{
		GameObject go = NGUITools.AddChild(this.ScrollContent.gameObject, this._prefabCash);
		StorePanel sp = go.GetComponent<StorePanel>();
		// banner_value arrives here as quantity, and the description key is the text key with
		// _DESC appended.
		sp.SetItem(mtxId, name, name+"_DESC", file, optional, price, quantity, singlePurchase, iscave);
		
		return go;
	}

	public void ActionBack()
	{
		// Unloads the MTX layer before leaving; also subscribed as the back-press handler in
		// Start.
		UIController.GetInstance().UnloadMTX();
		this.MoveBackward();
	}


    private void OnDestroy()
    {
        // Removes all three handlers; the price handlers may already be gone, and removing an
        // absent handler from a C# event does nothing.
        InputCtrl.backPressedEvent -= ActionBack;
        StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
        StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
    }

	/// <summary>
	/// All three video and offer actions move forward to the same "video" screen.
	/// </summary>
	public void ActionVideoGold()
	{
		this.MoveForward("video");
	}

	public void ActionVideoChest()
	{
		this.MoveForward("video");
	}

	public void ActionOffer()
	{
		this.MoveForward("video");
	}

    public void ActionOfferTapjoy()
    {
    }

    // this event is sent if this screen initiates a price list request
    private void PricesReceivedEvent(Dictionary<string,string> list)
    {
		// Stops the timeout so Update does not also report a failure.
		this.fMTXTimeout = 0.0f;

		UIController.GetInstance().UnloadMTX();

        // Handlers are removed after the first reply, so later price lists are not handled here.
        StoreKitListener.priceListSucceedsEvent	-= PricesReceivedEvent;
        StoreKitListener.priceListFailsEvent	-= PricesRequestFailed;
        
        if( null != list)
        {
			// Every key is offered to every cash panel; a key starting with cave_ in any letter
			// case loses those five characters first, so CAVE_gold reaches SetPrice as gold.
			foreach (string s in list.Keys)
			{
				for(int i = 0; i < this.iMaxPanel; ++i)
				{
					StorePanel sp = this._panels[i].GetComponent<StorePanel>();
					if(null != sp)
					{
						string key = s;
						
						if(s.ToLowerInvariant().StartsWith("cave_"))
						{
							key = s.Substring(5);
						}

						sp.SetPrice(key, list[s]);
					}
				}
			}
        }
        else
        {
            // A null list leaves the store.
            this.ActionBack();
        }
    }

	private void PricesRequestFailed()
	{
		this.fMTXTimeout = 0.0f;

		StoreKitListener.priceListSucceedsEvent	-= PricesReceivedEvent;
		StoreKitListener.priceListFailsEvent	-= PricesRequestFailed;
		
		UIController.GetInstance().UnloadMTX();

		// When offline the store only unloads MTX and stays open, with no popup.
		if(scNetConnetced.GetState())
		{
			// The popup is given ForceExitStore as its callback, which leaves the store whatever
			// bool it receives.
			UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_STORE_ERROR", "STR_OK", null, this.ForceExitStore, true);
		}
	}

	private void ForceExitStore(bool value)
	{
		this.ActionBack();
	}
	
	// scroll buttons
	
	public void UpdateScrollButtons()
	{
		UIScrollBar hsb = this.ScrollView.horizontalScrollBar as UIScrollBar;
		
		// Each arrow hides within 0.05 of its end of the bar.
		this.LeftArrow.enabled	= (0.05f < hsb.value);
		this.RightArrow.enabled	= (0.95f > hsb.value);
	}
}
