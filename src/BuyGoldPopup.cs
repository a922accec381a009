/*
 * A store popup for buying 25, 60 or 200 gold. ShowBuyGoldPopup takes input focus and, when
 * online, subscribes to the price events and requests prices; the price callback fills the three
 * labels. The buy actions start one purchase at a time, and the purchase callbacks unsubscribe,
 * hide the popup and open a result popup whose callback is PurchaseComplete. PurchaseComplete
 * releases focus, hides the popup and tells ancestors it closed, and also that it was cancelled
 * when the result is false. The shared scVars.bNetworkErrorPopupVisible flag keeps the network
 * error popup from opening twice.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class BuyGoldPopup : MonoBehaviour
{
	public UILabel lbBuyGold25;
	public UILabel lbBuyGold60;
	public UILabel lbBuyGold200;

	public string sCommercePointOfPurchase;
	
	string _sPurchaseItem = string.Empty;
	/// <summary>
	/// True from the purchase request until a purchase callback runs; while it is set, the buy and
	/// exit actions do nothing.
	/// </summary>
	bool bPurchaseInProgress = false;
	
	public void ShowBuyGoldPopup()
	{
		InputCtrl.PushWindowFocus(transform);

		// When offline, the shared network error popup opens only once; if it is already up, the
		// store closes at once as a failure.
		if( !scNetConnetced.GetState() )
		{
			if( !scVars.bNetworkErrorPopupVisible )
			{	
				scVars.bNetworkErrorPopupVisible = true;
				UIController.GetInstance().LoadPopup("STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null, PurchaseComplete, true);
			}
			else
			{
				PurchaseComplete(false);
			}
		}
		else
		{
			gameObject.SetActive(true);

			bPurchaseInProgress = false;
			
			// Each price handler removes both subscriptions when it runs, so a finished request
			// leaves no handler behind.
			StoreKitListener.priceListSucceedsEvent += PricesReceivedEvent;
			StoreKitListener.priceListFailsEvent += PricesRequestFailed;
			StoreKitListener.GetPrices();
		}
	}
	
	void PricesReceivedEvent(Dictionary<string, string> list)
	{
		StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
		StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
		
		
		UIController.GetInstance().UnloadMTX();
		
		// The price map must hold the keys Currency_25, Currency_60 and Currency_200; a missing
		// key makes the dictionary throw.
		lbBuyGold25.text = Localization.Get("STR_STORE_CURRENCY_25") + " "+list["Currency_25"];
		lbBuyGold60.text = Localization.Get("STR_STORE_CURRENCY_60") + " "+list["Currency_60"];
		lbBuyGold200.text = Localization.Get("STR_STORE_CURRENCY_200") + " "+list["Currency_200"];
		
	}
	
	void PricesRequestFailed()
	{
		gameObject.SetActive(false);
		
		StoreKitListener.priceListSucceedsEvent -= PricesReceivedEvent;
		StoreKitListener.priceListFailsEvent -= PricesRequestFailed;
		
		UIController.GetInstance().UnloadMTX();
		
		if( !scVars.bNetworkErrorPopupVisible )
		{	
			scVars.bNetworkErrorPopupVisible = true;
			UIController.GetInstance().LoadPopup("STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null, PurchaseComplete, true);
		}
		else
		{
			PurchaseComplete(false);
		}
	}	
	
	
	
	void BuyGoldNow(int iNumBars)
	{
		if( scNetConnetced.GetState() )
		{
			// The product id is built from the bar count, so 60 gives "Currency_60", which matches
			// the price keys.
			_sPurchaseItem = "Currency_" + iNumBars.ToString();

			// Every purchase callback calls UnloadMTX, so each LoadMTX here is paired with one.
			UIController.GetInstance().LoadMTX();
			
			StoreKitListener.purchaseFailsEvent += PurchaseFailsDelegate;
			StoreKitListener.purchaseSucceedsEvent += PurchaseSucceedsDelegate;
			StoreKitListener.Purchase("Currency_" + iNumBars.ToString());
			bPurchaseInProgress = true;
		}
		else
		{
			if( !scVars.bNetworkErrorPopupVisible )
			{	
				scVars.bNetworkErrorPopupVisible = true;
				UIController.GetInstance().LoadPopup("STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null, PurchaseComplete, true);
			}
			else
			{
				PurchaseComplete(false);
			}
		}
	}
	
	public void ActionBuy25()
	{
		if(!bPurchaseInProgress)
		{
			BuyGoldNow(25);
		}
	}
	public void ActionBuy60()
	{
		if(!bPurchaseInProgress)
		{
			BuyGoldNow(60);
		}
	}
	public void ActionBuy200()
	{
		if(!bPurchaseInProgress)
		{
			BuyGoldNow(200);
		}
	}
	
	public void ActionBuyExit()
	{
		if(!bPurchaseInProgress)
		{
			PurchaseComplete(false);
		}
	}
	
	
	
	
	void PurchaseSucceedsDelegate()
	{
		StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;
		
		UIController.GetInstance().UnloadMTX();

		bPurchaseInProgress = false;
		gameObject.SetActive(false);
		
		// Inventory listeners are told to update before the success popup opens.
		UIRoot.Broadcast ("OnUpdateInventory");

		Transform popup = UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_SUCCESSFUL", "STR_OK", null, PurchaseComplete, true);
		GenPop p = popup.GetComponent<GenPop>();
		p.scNavYes.Activate();
	}
	
	void PurchaseFailsDelegate(bool cancelled, string error)
	{
		gameObject.SetActive(false);
		
		bPurchaseInProgress = false;
		StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;
		
		UIController.GetInstance().UnloadMTX();

		// An error whose text contains "cancel" in any case counts as a cancellation, so "User
		// Cancelled" shows the cancelled popup and not the error popup.
		if (error != null && error.ToLowerInvariant().Contains("cancel"))
			cancelled = true;

		if (cancelled)
		{
			Transform popup = UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_CANCELLED", "STR_OK", null, PurchaseComplete, true);
			GenPop p = popup.GetComponent<GenPop>();
			p.scNavYes.Activate();
		}
		else
		{
			string s = Localization.Get("STR_PURCHASE_ERROR");
			// Other failures add the store's error text on a new line after the localised message.
			if (error != null)
				s+=("\n"+error);
			Transform popup = UIController.GetInstance().LoadPopup("STR_TRANSACTION", s, "STR_OK", null, PurchaseComplete, true);
			GenPop p = popup.GetComponent<GenPop>();
			p.scNavYes.Activate();
		}
		
		// Sent while the result popup is still open; PurchaseComplete later sends the closed and
		// cancelled messages as well.
		SendMessageUpwards("OnBuyGoldPopupFailed", gameObject, UnityEngine.SendMessageOptions.DontRequireReceiver);
	}
	
	
	void PurchaseComplete(bool bResult)
	{
		// Only a true result clears the shared network error flag.
		if (bResult)
		{
			scVars.bNetworkErrorPopupVisible = false;
		}

		InputCtrl.PopWindowFocus(transform);
		gameObject.SetActive(false);
		
		SendMessageUpwards("OnBuyGoldPopupClosed", gameObject, UnityEngine.SendMessageOptions.DontRequireReceiver);
		if(bResult == false)
		{
			SendMessageUpwards("OnBuyGoldPopupCancelled", gameObject, UnityEngine.SendMessageOptions.DontRequireReceiver);
		}
	}
}
