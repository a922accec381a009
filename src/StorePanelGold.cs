/*
 * Shows one shop entry bought with the premium currency (TileId.Premium). SetItem must run first:
 * it stores the id, price and quantity, fills the labels, loads a preview texture, and shows caves
 * already unlocked in PlayerPrefs as sold out. ActionSelectItem compares the player's premium
 * count with the price. If there is enough, it grants items or unlocks a world by id, deducts the
 * price, saves, and notifies the UI. If not, it offers to buy more currency when online, or shows
 * a network error popup. OnDestroy unloads whichever preview texture SetItem loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class StorePanelGold : MonoBehaviour
{
    public UILabel Name;
    public UILabel Description;
    /// <summary>
    /// SetItem writes the same price string into both Price and PriceDisabled.
    /// </summary>
    public UILabel Price;
    public UILabel PriceDisabled;
    public UITexture Preview;
    public UITexture PreviewCave; // When item is a cave, use this instead
    public UILabel OptionalLabel;
    public UIWidget OptionalBanner;
    public GameObject goButtonBuy;			//Button to Buy
    public GameObject goFrameNormal;		//Normal -not purchased- blue frame
    public GameObject goFramePurchased;		//Purchased -will disappear shortly- frame
    /// <summary>
    /// SetItem (both branches) and SetAsSoldOut hide btDisabled.
    /// </summary>
    public UISprite btEnabled;
    public UISprite btDisabled;

    /// <summary>
    /// The id chooses the grant in ActionSelectItem's switch. For caves it is also the prefix of
    /// the PlayerPrefs key checked in SetItem.
    /// </summary>
    private string _mtxId = string.Empty;
    /// <summary>
    /// These keep the Resources.Load results so OnDestroy can unload them. A single SetItem call
    /// loads either the cave texture or the plain one, not both.
    /// </summary>
    private UnityEngine.Texture2D _texture;
    private UnityEngine.Texture2D _textureCave; // When item is a cave, use this instead
    /// <summary>
    /// Stays -1 until SetItem parses a price, and is then compared against the premium item count.
    /// </summary>
    private int _price = -1;
    /// <summary>
    /// How many of each granted tile a purchase adds.
    /// </summary>
    private int _quantity;
    private bool _purchased;

	private static Dictionary<string, int> gx;

	#region Mono
	void OnDestroy()
	{
		// Unity does not unload textures that come from resources, so we have to manually do it
        if (_texture != null)
        {
            // The widget's reference is cleared before the asset is unloaded, so the widget does
            // not keep pointing at it.
            Preview.mainTexture = null;
            Resources.UnloadAsset(_texture);
			_texture = null;
        }


        // When item is a cave, use this instead
        if (_textureCave != null)
        {
            PreviewCave.mainTexture = null;
            Resources.UnloadAsset(_textureCave);
            _textureCave = null;
        }
	}
	#endregion // Mono

	#region Public methods
	/// <summary>
	/// Numbers arrive as strings and are parsed with int.Parse, which throws on non-numeric text.
	/// Example: price "150" gives _price 150 and both price labels read "150". With bUseQuant,
	/// quantity "5" is put in front of the localized description, separated by a space.
	/// </summary>
	public void SetItem(string mtxId, string name, string description, string file, string price, string quantity, string optional, string value, bool iscave, bool bUseQuant)
	{
		_mtxId = mtxId;
		_price = int.Parse(price);
		_quantity = int.Parse(quantity);

		Name.text = Localization.Get(name);
        if (bUseQuant)
			Description.text = quantity.ToString() + " " + Localization.Get(description);
		else
			Description.text = Localization.Get(description);


		// Only caves can start as purchased, when the PlayerPrefs key mtxId + ".unlocked" exists.
		// Every other item starts unpurchased.
		_purchased = false;
		if (iscave)
		{
			if (PlayerPrefs.HasKey(mtxId + ".unlocked"))
				_purchased = true;

		}

		// Restore
		goButtonBuy.SetActive(true);
		goFrameNormal.SetActive(true);
		goFramePurchased.SetActive(false);

		// The purchased branch overrides the restored buy layout: SetAsSoldOut hides the buy
		// button and swaps the frames, and the optional banner is hidden.
		if (_purchased)
		{
			SetAsSoldOut();
			OptionalBanner.gameObject.SetActive(false);
			btDisabled.gameObject.SetActive(false);
		}
		else
		{
			// Price must have a ButtonPopup somewhere in its parent chain, or SetType is called on
			// a null result.
			ButtonPopup colorSetter = Price.GetComponentInParent<ButtonPopup>();
			colorSetter.SetType(ButtonPopup.ButtonType.GREEN);
			Price.text = price;
			PriceDisabled.text = price;

			btDisabled.gameObject.SetActive(false);

            // The optional banner counts as absent when the key is null, empty or the literal text
            // "null".
            if (optional != null && optional != string.Empty && optional != "null")
			{
				// value is parsed only here, so it matters only when an optional key is given. If
				// it is zero or more, the localized text is used as a format string with value in
				// {0}. If it is negative, the text is shown as is.
				if (int.Parse(value) >= 0)
					OptionalLabel.text = string.Format(Localization.Get(optional), value.ToString());
				else
					OptionalLabel.text = Localization.Get(optional);

				OptionalBanner.gameObject.SetActive(true);
			}
			else
			{
				OptionalBanner.gameObject.SetActive(false);
			}
		}

        // Cave previews load from "Caves/UD/" + file into PreviewCave, and other items from
        // "UI/Preview/UD/" + file into Preview. The widget not in use is hidden.
        if (iscave)
        {
            Preview.gameObject.SetActive(false);
			PreviewCave.gameObject.SetActive(true);
            _textureCave = (UnityEngine.Texture2D)Resources.Load("Caves/UD/" + file, typeof(UnityEngine.Texture2D));
			PreviewCave.mainTexture = _textureCave;
		}
		else
		{
			Preview.gameObject.SetActive(true);
			PreviewCave.gameObject.SetActive(false);
			_texture = (UnityEngine.Texture2D)Resources.Load("UI/Preview/UD/" + file, typeof(UnityEngine.Texture2D));
			Preview.mainTexture = _texture;
		}

	}

	public void RefreshPrice( int iPrice )
	{
	}

	/// <summary>
	/// Used by SetItem for caves unlocked earlier and by ActionSelectItem right after a world
	/// unlock, so the entry cannot be bought twice on this panel.
	/// </summary>
	private void SetAsSoldOut()
	{
		goButtonBuy.SetActive(false);
		btDisabled.gameObject.SetActive(false);
		goFrameNormal.SetActive(false);
		goFramePurchased.SetActive(true);
		_purchased = true;
	}
	#endregion // Public methods

	#region Items management
	/// <summary>
	/// The Inventory is looked up at the scene path "/Inventory" on every call. The purchase needs
	/// a premium count of at least _price: a count of 150 with a price of 150 buys, a count of 100
	/// does not.
	/// </summary>
	public void ActionSelectItem()
	{
		bool enoughCurr = false;
		bool bLockedGroup = false;
		Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
		int iCount = inventory.GetItemCount(TileId.Premium);

		if (iCount >= _price)
		{
			enoughCurr = true;
		}

		if (enoughCurr)
		{
			SoundManager.PlaySfx("UI/SFX/Select");
            // The currency sink is reported once per affordable selection, before the switch runs.
            scGameAnalytics.GAnaResourceSink("Gold", _price, "Shop");

            // Bundles and chests add _quantity of each listed tile. For example, "Pack_Starter"
            // with quantity 3 adds 3 each of StopTime, Score2x, Dynamite, FreeFloat and
            // Token_Purchase, then ConsumeItem deducts the price from the premium count.
            switch( _mtxId)
            {
                case "Pack_Starter":
                    inventory.AddItem(TileId.StopTime, _quantity);
                    inventory.AddItem(TileId.Score2x, _quantity);
                    inventory.AddItem(TileId.Dynamite, _quantity);
                    inventory.AddItem(TileId.FreeFloat, _quantity);
					inventory.AddItem(TileId.Token_Purchase, _quantity);
					//Set back the price!
					inventory.ConsumeItem(TileId.Premium, _price);
                    scGameAnalytics.GAnaResourceAdd("Bundle", 1, "ShopSm");
                    break;
                case "Pack_Large":
                    inventory.AddItem(TileId.StopTime, _quantity);
                    inventory.AddItem(TileId.Score2x, _quantity);
                    inventory.AddItem(TileId.Dynamite, _quantity);
                    inventory.AddItem(TileId.FreeFloat, _quantity);
                    inventory.AddItem(TileId.Token_Purchase, _quantity);
                    //Set back the price!
                    inventory.ConsumeItem(TileId.Premium, _price);
                    scGameAnalytics.GAnaResourceAdd("Bundle", 1, "ShopLg");
                    break;
                case "Chest_Small":
                    inventory.AddItem(TileId.Token_Purchase, _quantity);
					//Set back the price!
					inventory.ConsumeItem(TileId.Premium, _price);
                    scGameAnalytics.GAnaResourceAdd("Chest", 1, "ShopSm");
                    break;
                case "Chest_Large":
                    inventory.AddItem(TileId.Token_Purchase, _quantity);
					//Set back the price!
					inventory.ConsumeItem(TileId.Premium, _price);
                    scGameAnalytics.GAnaResourceAdd("Chest", 1, "ShopLg");
                    break;
                case "Dynamites":
                    inventory.AddItem(TileId.Dynamite, _quantity);
					//Set back the price!
					inventory.ConsumeItem(TileId.Premium, _price);
                    scGameAnalytics.GAnaResourceAdd("Powerup", 1, "ShopDynamite");
                    break;
                case "FreeFloats":
                    inventory.AddItem(TileId.FreeFloat, _quantity);
					//Set back the price!
					inventory.ConsumeItem(TileId.Premium, _price);
                    scGameAnalytics.GAnaResourceAdd("Powerup", 1, "ShopSpyglass");
                    break;
                case "Freezes":
                    inventory.AddItem(TileId.StopTime, _quantity);
					//Set back the price!
					inventory.ConsumeItem(TileId.Premium, _price);
                    scGameAnalytics.GAnaResourceAdd("Powerup", 1, "ShopFreeze");
                    break;
                case "ScoreX2s":
                    inventory.AddItem(TileId.Score2x, _quantity);
					//Set back the price!
					inventory.ConsumeItem(TileId.Premium, _price);
                    scGameAnalytics.GAnaResourceAdd("Powerup", 1, "ShopScore");
                    break;
                // World ids are passed unchanged to WorldsInfo.Unlock. The panel is marked sold
                // out at once, and bLockedGroup sends the price to the world reminder tag instead
                // of the item tag.
                case "BoulderMountain":
                    WorldsInfo.Unlock(_mtxId);
					//Set back the price!
					inventory.ConsumeItem(TileId.Premium, _price);
					SetAsSoldOut();
					bLockedGroup = true;

                    scGameAnalytics.GAnaResourceAdd("World", 1, "ShopBMountain");
                    break;
                case "JapaneseGarden":
                    WorldsInfo.Unlock(_mtxId);
                    //Set back the price!
                    inventory.ConsumeItem(TileId.Premium, _price);
                    SetAsSoldOut();
                    bLockedGroup = true;

                    scGameAnalytics.GAnaResourceAdd("World", 1, "ShopJGarden");
                    break;
                case "BigStoneDragon":
                    WorldsInfo.Unlock(_mtxId);
                    //Set back the price!
                    inventory.ConsumeItem(TileId.Premium, _price);
                    SetAsSoldOut();
                    bLockedGroup = true;

                    scGameAnalytics.GAnaResourceAdd("World", 1, "ShopBSDragon");
                    break;
                case "MineAllMine":
                    WorldsInfo.Unlock(_mtxId);
                    //Set back the price!
                    inventory.ConsumeItem(TileId.Premium, _price);
                    SetAsSoldOut();
					bLockedGroup = true;

                    scGameAnalytics.GAnaResourceAdd("World", 1, "ShopMAMine");
                    break;
                case "OniDemons":
                    WorldsInfo.Unlock(_mtxId);
                    //Set back the price!
                    inventory.ConsumeItem(TileId.Premium, _price);
                    SetAsSoldOut();
					bLockedGroup = true;

                    scGameAnalytics.GAnaResourceAdd("World", 1, "ShopODemon");
                    break;
                case "Halloween":
                    WorldsInfo.Unlock(_mtxId);
                    //Set back the price!
                    inventory.ConsumeItem(TileId.Premium, _price);
                    SetAsSoldOut();
					bLockedGroup = true;

                    scGameAnalytics.GAnaResourceAdd("World", 1, "ShopHallow");
                    break;
                case "Boo":
                    WorldsInfo.Unlock(_mtxId);
                    //Set back the price!
                    inventory.ConsumeItem(TileId.Premium, _price);
                    SetAsSoldOut();
					bLockedGroup = true;

                    scGameAnalytics.GAnaResourceAdd("World", 1, "ShopBoo");
                    break;
                default:
                    break;
            }

			if (bLockedGroup)
				RemindersManager.UpdateTagPremiumWorld(_price);
			else
				RemindersManager.UpdateTagPremiumItems(_price);

			// The inventory is saved only after every grant and deduction. The broadcast then lets
			// other UI reread counts before the success popup shows.
			inventory.SaveInventory();

			UIRoot.Broadcast("OnUpdateInventory");

			UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_SUCCESSFUL", "STR_OK", null, null, true);

            // Parent objects receive RefreshPrices with this GameObject. DontRequireReceiver means
            // no error is raised if no parent handles it.
            SendMessageUpwards("RefreshPrices", gameObject, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            // Not enough currency: nothing is granted or charged on this path.
            SoundManager.PlaySfx("UI/SFX/Locked");

                // Says yes to buy premium when buying a power up that we don't have premium
                if (scNetConnetced.GetState())
                {
                    // Answering yes scrolls the list back to the top. This relies on a "ScrollBar"
                    // child under this object's great-grandparent transform.
                    UIController.GetInstance().LoadPopup("STR_CURRENCY",
                                                     "STR_GAME_BUYGOLD", 
                                                     "STR_YES", 
                                                     "STR_NO", 
                                                     (bool success) => {
												        if(success) 
                                                            gameObject.transform.parent.parent.parent.FindChild("ScrollBar").GetComponent<UIScrollBar>().value = 0;
                                                     },
                                                     true);
                }
                else
                {
                    // The shared flag keeps a second network error popup from stacking on one
                    // already shown. In that case ExitOnNetError(false) runs and does nothing.
                    if (scVars.bNetworkErrorPopupVisible == false)
                    {
                        scVars.bNetworkErrorPopupVisible = true;

                        UIController.GetInstance().LoadPopup("STR_NETWORK_ERROR_TITLE",
                                                             "STR_NETWORK_ERROR_MESSAGE",
                                                             "STR_OK",
                                                             null,
                                                             ExitOnNetError, true);
                    }
                    else
                    {
                        ExitOnNetError(false);
                    }
                }
        }
	}

    /// <summary>
    /// Callback of the network error popup. Only a true result clears the shared flag and moves to
    /// the "title" screen, so on false the flag stays set.
    /// </summary>
    private void ExitOnNetError(bool bResult)
    {
        if (bResult == true)
        {
            scVars.bNetworkErrorPopupVisible = false;
            UIController.GetInstance().MoveForward("title");
        }
    }

	#endregion // Items management

}
