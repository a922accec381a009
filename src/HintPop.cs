/*
 * Shows a hint popup with the player's counts of two powerups, read from the Inventory object.
 * From it the player can fire a powerup and close the hint, restart the level, or close it. If a
 * chosen powerup is out of stock, it opens the MTX screen and starts a StoreKitListener purchase.
 * It listens for the purchase's success or failure events, and either handler detaches both,
 * closes the MTX screen and shows a result popup. The back-button handler added in Start and any
 * pending purchase handlers are removed in OnDestroy.
 */
using UnityEngine;

public sealed class HintPop : MonoBehaviour
{
    public delegate void GenPopCallback(bool value);

    public UILabel Message;

    public UILabel Title;

    public UILabel PowerupBlueLabel;
    public UILabel PowerupRedLabel;

    private void Start()
    {
        this.RefreshPowerUpsLabels();

        // The back button is wired once per Start and unwired in OnDestroy, so a destroyed popup
        // is no longer called on back presses.
        InputCtrl.backPressedEvent += new InputCtrl.BackPressedDelegate(this.ActionBack);
    }

    private void RefreshPowerUpsLabels()
    {
        // The inventory is looked up by its absolute scene path on every call, so the labels show
        // the counts as they are now: blue is StopTime and red is Dynamite.
        Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
        this.PowerupBlueLabel.text = inventory.GetItemCount(TileId.StopTime).ToString();
        this.PowerupRedLabel.text = inventory.GetItemCount(TileId.Dynamite).ToString();
    }

    public void SetPopup()
    {
    }

    private void ActionNo()
    {
        UIController.GetInstance().UnloadHint();
    }

    private void ActionBack()
    {
        this.ActionNo();
        UIController.GetInstance().UnloadHint();
    }

    /// <summary>
    /// With at least one dynamite, the player fires it and the hint closes; with none, a
    /// "Dynamites" purchase starts instead and the hint stays open.
    /// </summary>
    private void ActionPowerupRed()
    {
        Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
        if (inventory.GetItemCount(TileId.Dynamite) > 0)
        {
            GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.Dynamite);
            UIController.GetInstance().UnloadHint();
        }
        else
        {
            _setupForMTX("Dynamites");
        }
    }

    private void ActionPowerupBlue()
    {
        Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
        if (inventory.GetItemCount(TileId.StopTime) > 0)
        {
            GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.StopTime);
            UIController.GetInstance().UnloadHint();
        }
        else
        {
            _setupForMTX("Freezes");
        }
    }

    private void ActionPowerupRestart()
    {
        Controller.GetInstance().RestartLevel();
        UIController.GetInstance().UnloadHint();
    }

    void _setupForMTX(string item)
    {
        // Both handlers are attached before Purchase is called, so a result raised from within
        // that call still reaches this popup.
        UIController.GetInstance().LoadMTX();
        StoreKitListener.purchaseFailsEvent += new StoreKitListener.PurchaseFailsDelegate(this.PurchaseFailsDelegate);
        StoreKitListener.purchaseSucceedsEvent += new StoreKitListener.PurchaseSucceedsDelegate(this.PurchaseSucceedsDelegate);
        StoreKitListener.Purchase(item);
        _purchaseItem = item;
    }

    private string _purchaseItem;

    private void PurchaseSucceedsDelegate()
    {
        // Both handlers are detached first, so results of later purchases started elsewhere do not
        // reach this popup.
        StoreKitListener.purchaseFailsEvent -= new StoreKitListener.PurchaseFailsDelegate(this.PurchaseFailsDelegate);
        StoreKitListener.purchaseSucceedsEvent -= new StoreKitListener.PurchaseSucceedsDelegate(this.PurchaseSucceedsDelegate);
        UIController.GetInstance().UnloadMTX();

        UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_SUCCESSFUL", "STR_OK", null, null, true);
        // The game's powerups and then this popup's labels are refreshed, so the bought items show
        // in the counts.
        Controller.GetInstance().GetGameController().RefreshPowerUps();
        this.RefreshPowerUpsLabels();
    }

    private void PurchaseFailsDelegate(bool cancelled, string error)
    {
        StoreKitListener.purchaseFailsEvent -= new StoreKitListener.PurchaseFailsDelegate(this.PurchaseFailsDelegate);
        StoreKitListener.purchaseSucceedsEvent -= new StoreKitListener.PurchaseSucceedsDelegate(this.PurchaseSucceedsDelegate);
        UIController.GetInstance().UnloadMTX();

        // An error text containing "cancel" in any letter case counts as a cancellation even when
        // the flag is false: "User Cancelled" shows the cancelled popup, not the error one.
        if (null != error && error.ToLowerInvariant().Contains("cancel"))
        {
            cancelled = true;
        }

        if (cancelled)
        {
            UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_CANCELLED", "STR_OK", null, null, true);
        }
        else
        {

            // The localized error text gets the raw error appended on a new line when there is
            // one, and the finished text is passed where the other calls pass a key.
            string errorMsg = Localization.Get("STR_PURCHASE_ERROR");
            if (null != error)
            {
                errorMsg = errorMsg + "\n" + error;
            }
            UIController.GetInstance().LoadPopup("STR_TRANSACTION", errorMsg, "STR_OK", null, null, true);
        }
    }

    private void OnDestroy()
    {
        InputCtrl.backPressedEvent -= new InputCtrl.BackPressedDelegate(this.ActionBack);
        // A purchase still pending when the popup goes no longer reports to it.
        StoreKitListener.purchaseFailsEvent -= new StoreKitListener.PurchaseFailsDelegate(this.PurchaseFailsDelegate);
        StoreKitListener.purchaseSucceedsEvent -= new StoreKitListener.PurchaseSucceedsDelegate(this.PurchaseSucceedsDelegate);
    }
}
