/*
 * Shows an offer to spend premium currency in one of two modes: continue a level after running out
 * of time, or refill energy. SetCauseOfDeath and SetNeedMoreEnergy fill the labels and set
 * isOutOfEnergy. ActionBack and OnBuyGoldPopupCancelled read that flag later to pick where to go
 * and which analytics event to send. ActionBuyRockfords and ActionContinue each compare the
 * premium balance with the event's price, and either spend it and save, or offer a buy-gold popup
 * that swaps goMainPanel for goBuyGoldPanel. OnBuyGoldPopupClosed swaps the panels back and
 * refreshes the balance.
 */
using UnityEngine;

public sealed class EventContinue : ScreenBase
{
    public UILabel Title;
    public UILabel Message;
    public UILabel InventoryRequired;

    public UILabel lbCurrency;
    public UILabel lbChestCount;

    public GameObject goMainPanel;
    public GameObject goBuyGoldPanel;

    /// <summary>
    /// Objects hidden in energy mode and shown again in continue mode; null entries are allowed and
    /// skipped.
    /// </summary>
    public GameObject[] disableOnEnergy;

    private string _purchaseItem = string.Empty;

    /// <summary>
    /// True only after SetNeedMoreEnergy and false after SetCauseOfDeath; until either is called,
    /// the screen acts in continue mode.
    /// </summary>
    private bool isOutOfEnergy;

    /// <summary>
    /// Continue mode. Re-enables everything SetNeedMoreEnergy hides and clears isOutOfEnergy, so
    /// the screen is right whichever mode it showed before. Null slots in the array are skipped.
    /// </summary>
    public void SetCauseOfDeath( bool died )
    {
        isOutOfEnergy = false;
        for ( int iObject = 0 ; iObject < disableOnEnergy.Length; ++iObject )
        {            
            if ( disableOnEnergy[iObject] != null)
                disableOnEnergy[iObject].SetActive(true);
        }

        Title.text = Localization.Get("STR_CONTINUE_OUT_OF_TIME");
        Message.text = Localization.Get("STR_CONTINUE_WITH_MORE_TIME");
        // The price shown is continueGoldRequired, the same amount ActionContinue charges.
        InventoryRequired.text = EventManager.GetInstance().Event.continueGoldRequired.ToString();
        // The balance is read from the Inventory component on the root object found by the path
        // "/Inventory".
        lbCurrency.text = GameObject.Find("/Inventory").GetComponent<Inventory>().GetItemCount(TileId.Premium).ToString();
    }

    /// <summary>
    /// Energy mode: hides the disableOnEnergy objects and shows refillGoldRequired, the same amount
    /// ActionBuyRockfords charges.
    /// </summary>
    public void SetNeedMoreEnergy()
    {        
        Title.text = Localization.Get("STR_PLAY_NOW");
        isOutOfEnergy = true;

        for ( int iObject = 0 ; iObject < disableOnEnergy.Length; ++iObject )
        {            
            if ( disableOnEnergy[iObject] != null )
                disableOnEnergy[iObject].SetActive(false);
        }

        Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();

        InventoryRequired.text = EventManager.GetInstance().Event.refillGoldRequired.ToString();
        // Only the Minutes component of the energy timer is shown, so a remaining time of 1h05m
        // fills the message with 5.
        Message.text = string.Format(Localization.Get("STR_EVENT_ENERGY_WARNING_MESSAGE_OUTOFENERGYUPSELL"), inventory.EnergyTimer.TimeLeft.Minutes );
        lbCurrency.text = inventory.GetItemCount(TileId.Premium).ToString();
    }
    
    public void Awake()
    {
        // The focus pushed here is popped by ActionBack and by the successful purchase paths.
        InputCtrl.PushWindowFocus(transform);

        // The chest label is optional; a token count of 3 shows as "3 x".
        if ( null != lbChestCount )
            lbChestCount.text = GameController.GetInstance().GetTokens().ToString() + " x";
    }

    /// <summary>
    /// Refill purchase: a balance equal to the price is enough, so 20 against a price of 20 goes
    /// through and leaves 0. Energy is refilled and saved before the broadcast, so receivers read
    /// the new counts.
    /// </summary>
    private void ActionBuyRockfords()
    {
        int nGoldRequired = EventManager.GetInstance().Event.refillGoldRequired;

        Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
        if ( inventory.GetItemCount(TileId.Premium) >= nGoldRequired )
        {
            inventory.ConsumeItem( TileId.Premium, nGoldRequired );
            inventory.RefillEnergy();
            inventory.SaveInventory();
            // Objects with an OnUpdateInventory method, such as EventInfo, refresh their energy
            // labels when this message reaches them.
            UIRoot.Broadcast( "OnUpdateInventory" );

            // Focus is popped before the screen is unloaded, and only then does the success popup
            // open.
            InputCtrl.PopWindowFocus(transform);
            UIController.GetInstance().UnloadContinue();

            SoundManager.PlaySfx("UI/SFX/BDAud_PUFanfare");
            UIController.GetInstance().LoadPopup( "STR_TRANSACTION", "STR_PURCHASE_SUCCESSFUL", "STR_OK", null, null, true );
        }
        else
        {
            // Not enough gold: a yes-or-no popup. On yes the main panel is hidden and the buy-gold
            // panel is shown until OnBuyGoldPopupClosed swaps them back.
            UIController.GetInstance().LoadPopup( "STR_NO_PREMIUM", "STR_GAME_BUYGOLD", "STR_YES", "STR_NO",
                                                 delegate( bool success )
                                                  {
                                                    if (success)
                                                    {
                                                      goMainPanel.SetActive(false);
                                                      // The store-tracking tag "EventRock" marks purchases
                                                      // made from the refill path.
                                                      StoreKitListener.sCurrentTrackingScreen = "EventRock";
                                                      goBuyGoldPanel.SetActive(true);
                                                      goBuyGoldPanel.GetComponent<BuyGoldPopup>().ShowBuyGoldPopup();
                                                    }
                                                  }    );
        }
    }

    /// <summary>
    /// Continue purchase: uses the same balance check with continueGoldRequired, but spends and
    /// saves without refilling energy, then moves forward with "continue".
    /// </summary>
    private void ActionContinue()
    {
        int nGoldRequired = EventManager.GetInstance().Event.continueGoldRequired;
        
        Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
        if ( inventory.GetItemCount(TileId.Premium) >= nGoldRequired )
        {
            inventory.ConsumeItem( TileId.Premium, nGoldRequired );
            inventory.SaveInventory();

            Controller controller = GetController();
            TilePlayer player = controller.GetGameController().GetPlayer();
            IntVector2 levelCoords = IntVector2.zero;
            if ( null != player )
                levelCoords = player.tileGridPosition;
            
            InputCtrl.PopWindowFocus(transform);
            MoveForward( "continue" );
        }
        else
        {
            UIController.GetInstance().LoadPopup( "STR_NO_PREMIUM", "STR_GAME_BUYGOLD", "STR_YES", "STR_NO",
                                                 delegate( bool success )
                                                  {
                                                    if (success)
                                                    {
                                                      goMainPanel.SetActive(false);
                                                      // The tag "EventLvl" marks purchases made from the
                                                      // continue path, unlike "EventRock" in
                                                      // ActionBuyRockfords.
                                                      StoreKitListener.sCurrentTrackingScreen = "EventLvl";
                                                      goBuyGoldPanel.SetActive(true);
                                                      goBuyGoldPanel.GetComponent<BuyGoldPopup>().ShowBuyGoldPopup();
                                                    }
                                                  }    );
        }
    }

    /// <summary>
    /// Focus is popped in both modes. In continue mode the screen fades to black, then unloads and
    /// moves to "level"; in energy mode it only unloads.
    /// </summary>
    private void ActionBack()
    {
        InputCtrl.PopWindowFocus(transform);

        if (!isOutOfEnergy)
        {
            Controller controller = GetController();
            TilePlayer player = controller.GetGameController().GetPlayer();
            IntVector2 levelCoords = null != player ? player.tileGridPosition : IntVector2.zero;
            UIController.GetInstance().FadeToBlack( delegate()
            { 
               UIController.GetInstance().UnloadContinue();
               MoveForward( "level" );
            });
        }
        else
        {
            UIController.GetInstance().UnloadContinue();
        }
    }

    /// <summary>
    /// The balance is read again because a purchase in the buy-gold panel may have changed it.
    /// </summary>
    private void OnBuyGoldPopupClosed( )
    {
      goMainPanel.SetActive(true);
      goBuyGoldPanel.SetActive(false);
      lbCurrency.text = GameObject.Find("/Inventory").GetComponent<Inventory>().GetItemCount(TileId.Premium).ToString();      
    }

    /// <summary>
    /// The analytics label follows the mode: "eventrock" for energy mode, "eventcont" for continue
    /// mode.
    /// </summary>
    private void OnBuyGoldPopupCancelled( )
    {
        if (isOutOfEnergy)
            scGameAnalytics.GAnaEventWithLevel("cancel:gold:eventrock");
        else
            scGameAnalytics.GAnaEventWithLevel("cancel:gold:eventcont");
    }
}
