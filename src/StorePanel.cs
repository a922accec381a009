/*
 * Drives one store entry. SetItem fills the labels, loads a cave or item preview, and shows the
 * entry as sold out when a single-purchase item is already owned. ActionSelectItem starts a
 * purchase after subscribing to StoreKitListener's static result events, and whichever handler
 * fires unsubscribes both and shows a popup. SetPrice later overwrites the displayed price, and
 * OnDestroy unloads the loaded previews.
 */
using UnityEngine;

public sealed class StorePanel : MonoBehaviour
{
	public UILabel	Name;
	public UILabel	Description;
	public UILabel	Price;
	public UITexture Preview;
	public UITexture PreviewCave;
	public UILabel OptionalLabel;
	public UIWidget OptionalBanner;
	public GameObject goButtonBuy;
	public GameObject goFrameNormal;
	public GameObject goFramePurchased;

	/// <summary>
	/// Preview textures loaded by SetItem and unloaded in OnDestroy.
	/// </summary>
	private Texture2D _texture;
	private Texture2D _textureCave;
	private string _mtxId;
	private bool _singlePurchase;
	/// <summary>
	/// Once set, this blocks ActionSelectItem and SetPrice.
	/// </summary>
	private bool _purchased;
	private bool _iscave;

	void Awake() {
		_texture = null;
	}

	void OnDestroy()
	{
		// A purchase still pending when the store closes no longer reports to this panel.
		StoreKitListener.purchaseFailsEvent	-= PurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent		-= PurchaseSucceedsDelegate;
		if(_texture != null)
		{
			Preview.mainTexture = null;
			Resources.UnloadAsset(_texture);
			_texture = null;
		}
		if(_textureCave != null)
		{
			PreviewCave.mainTexture = null;
			Resources.UnloadAsset(_textureCave);
			_textureCave = null;
		}
	}

	public void SetItem(string mtxId, string name, string description, string file, string optional, float price, int quantity, bool singlePurchase,bool iscave)
	{
		_iscave = iscave;
		// Ownership is checked only for single-purchase items: caves through WorldsInfo, and the
		// RemoveAds item through StoreKitListener.TurnOffAds.
		bool purchased = false;
		if(singlePurchase) {
			if(iscave) {
				if(WorldsInfo.IsPurchased(mtxId)) {
					purchased = true;
				}
			} else {
				if("RemoveAds" == mtxId && StoreKitListener.TurnOffAds) {
					purchased = true;
				}
			}
		}
		// Reset to the buyable look first, because SetAsSoldOut only switches these the other way.
		goButtonBuy.SetActive(true);
		goFrameNormal.SetActive(true);
		goFramePurchased.SetActive(false);
		bool canbuy = !(singlePurchase && purchased);
		_singlePurchase = singlePurchase;
		_purchased = purchased;
		_mtxId = mtxId;
		Name.text = Localization.Get(name);
		Description.text = Localization.Get(description);
		if(canbuy) {
			ButtonPopup bp = Price.GetComponentInParent<ButtonPopup>();
			bp.SetType(ButtonPopup.ButtonType.GREEN);
			Price.text = "" + price;
		} else {
			SetAsSoldOut();
		}
		// The literal string "null" counts as no banner. A quantity of 0 or more fills the
		// localized format, so 3 replaces {0} with "3"; a negative quantity uses the text as it
		// is.
		if(optional != null && "null" != optional) {
			if(0 <= quantity) {
				OptionalLabel.text = string.Format(Localization.Get(optional), "" + quantity);
			} else {
				OptionalLabel.text = Localization.Get(optional);
			}
			OptionalBanner.gameObject.SetActive(true);
		} else {
			OptionalBanner.gameObject.SetActive(false);
		}

		// Cave items load from Caves/UD and show in PreviewCave; other items load from
		// UI/Preview/UD into Preview.
		if(iscave)
		{
			Preview.gameObject.SetActive(false);
			PreviewCave.gameObject.SetActive(true);
			_textureCave	= (Texture2D)Resources.Load("Caves/UD/" +file, typeof(Texture2D));
			PreviewCave.mainTexture	= _textureCave;
		}
		else
		{
			Preview.gameObject.SetActive(true);
			PreviewCave.gameObject.SetActive(false);
			_texture = (Texture2D) Resources.Load("UI/Preview/UD/" +file, typeof(Texture2D));
			Preview.mainTexture	= _texture;
		}
	}

	public void ActionSelectItem()
	{
		if(_purchased) {
			SoundManager.PlaySfx("UI/SFX/Locked");
			return;
		}
		SoundManager.PlaySfx("UI/SFX/Select");

		// Online: show the loading overlay, subscribe to the result events, then start the
		// purchase.
		if(scNetConnetced.GetState())
		{
			UIController.GetInstance().LoadMTX();
			StoreKitListener.purchaseFailsEvent	+= PurchaseFailsDelegate;
			StoreKitListener.purchaseSucceedsEvent		+= PurchaseSucceedsDelegate;
			StoreKitListener.sCurrentTrackingScreen	= "Store";
			StoreKitListener.Purchase(_mtxId);
		}
		else if(!scVars.bNetworkErrorPopupVisible)
		{
			scVars.bNetworkErrorPopupVisible	= true;
			UIController.GetInstance().LoadNetworkPopup("STR_NETWORK_ERROR_TITLE", "STR_NETWORK_ERROR_MESSAGE", "STR_OK", null, ExitOnNetError, true);
		}
		else
		{
			ExitOnNetError(true);
		}
	}

	void ExitOnNetError(bool bResult)
	{
		// Only a false result clears the popup flag and returns to the title screen.
		if(!bResult)
		{
			scVars.bNetworkErrorPopupVisible	= false;
			UIController.GetInstance().MoveForward("title");
		}
	}

	void PurchaseSucceedsDelegate()
	{
		// Both handlers unsubscribe both events, so one purchase produces one popup, and the next
		// purchase does not add handlers on top of old ones.
		StoreKitListener.purchaseFailsEvent	-= PurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent		-= PurchaseSucceedsDelegate;


		UIController.GetInstance().UnloadMTX();
		UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_SUCCESSFUL", "STR_OK", null, ClosePopup, true);
		UIRoot.Broadcast("OnUpdateInventory");


		if(_singlePurchase) {
			_purchased = true;
			SetAsSoldOut();
		}
	}

	void ClosePopup(bool bResult)
	{
	}

	void PurchaseFailsDelegate(bool cancelled, string error)
	{
		StoreKitListener.purchaseFailsEvent	-= PurchaseFailsDelegate;
		StoreKitListener.purchaseSucceedsEvent		-= PurchaseSucceedsDelegate;

		UIController.GetInstance().UnloadMTX();
		// Any error text containing "cancel", in any letter case, counts as a cancellation
		// whatever the flag said; with no error text, the flag stands.
		if (null != error) {
			cancelled = error.ToLowerInvariant().Contains("cancel");
		}
		if (cancelled) {
			UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_CANCELLED", "STR_OK", null, ClosePopup, true);
		} else {
			// Other failures show the localized error, followed by the raw error text on its own
			// line.
			string fail = Localization.Get("STR_PURCHASE_ERROR");
			if (null != error) {
				fail += "\n" + error;
			}
			UIController.GetInstance().LoadPopup(Localization.Get("STR_TRANSACTION"), fail, Localization.Get("STR_OK"), null, ClosePopup, false);
		}
	}

	// mtxId and price may be upper/lower mixed case
	public void SetPrice(string mtxId, string price) {
		// Ignored once the item is purchased, and for ids belonging to other items.
		if(!_purchased && mtxId.ToLowerInvariant() == _mtxId.ToLowerInvariant()) {
			Price.text = price;
		}
	}

	void SetAsSoldOut()
	{
		goButtonBuy.SetActive(false);
		goFrameNormal.SetActive(false);
		goFramePurchased.SetActive(true);
	}
}
