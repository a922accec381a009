using UnityEngine;

/// <summary>
/// The in-game HUD's own part: its pause and power-up buttons (the green one is the spyglass),
/// the power-up buttons' effect when one is used, the offer to buy a power-up that has run out,
/// the tutorial's emphasis and the on-screen controls' layout. GameController writes the HUD's
/// score, time, diamonds and tokens and shows the power-up buttons that can be used.
/// </summary>
public sealed class ScreenHUD : MonoBehaviour
{
    // Power-up buttons, coloured as in HintPop: red dynamite, blue freeze, yellow score x2, green
    // spyglass.
    public GameObject PowerupRed;
    public GameObject PowerupBlue;
    public GameObject PowerupYellow;
    public GameObject PowerupGreen;

    // What the tutorials point at.
    public GameObject Diamonds;
    public GameObject TreasureChests;

    // On-screen controls: the d-pad's arrows and the grab button move and grab while held.
    public UIWidget DPad;
    public UIWidget GrabButton;
    public GameObject DPadUp;
    public GameObject DPadDown;
    public GameObject DPadLeft;
    public GameObject DPadRight;

    private string _purchaseItem;

    void Start()
    {
        ListenToDPad(DPadUp, Vector2.up);
        ListenToDPad(DPadDown, -Vector2.up);
        ListenToDPad(DPadLeft, -Vector2.right);
        ListenToDPad(DPadRight, Vector2.right);
        UIEventListener.Get(GrabButton.gameObject).onPress = delegate(GameObject go, bool pressed) {
            Controller.GetInstance().SetGrab(pressed);
        };
    }

    /// <summary>
    /// Shown again (after the freefloat view), the HUD shows the counts left.
    /// </summary>
    void OnEnable()
    {
        gameObject.BroadcastMessage("OnUpdateInventory", SendMessageOptions.DontRequireReceiver);
    }

    private void ListenToDPad(GameObject arrow, Vector2 direction)
    {
        UIEventListener.Get(arrow).onPress = delegate(GameObject go, bool pressed) {
            Controller.GetInstance().SetDPad(direction, pressed);
        };
    }

    #region Buttons
    void ActionPause()
    {
        if (UIController.GetInstance().CanPause())
        {
            UIController.GetInstance().Pause();
        }
    }

    void ActionPowerupRed()
    {
        GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.Dynamite);
    }

    void ActionPowerupBlue()
    {
        GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.StopTime);
    }

    void ActionPowerupYellow()
    {
        GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.Score2x);
    }

    void ActionPowerupGreen()
    {
        GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.FreeFloat);
    }
    #endregion

    #region Power-up effects
    public void WorkaroundPlayPowerupRed()
    {
        PlayTweens(PowerupRed);
    }

    public void WorkaroundPlayPowerupBlue()
    {
        PlayTweens(PowerupBlue);
    }

    public void WorkaroundPlayPowerupYellow()
    {
        PlayTweens(PowerupYellow);
    }

    public void WorkaroundPlayPowerupGreen()
    {
        PlayTweens(PowerupGreen);
    }

    /// <summary>
    /// Plays the button's tweens from their start, as its press animation would, and shows the
    /// counts left.
    /// </summary>
    private void PlayTweens(GameObject button)
    {
        gameObject.BroadcastMessage("OnUpdateInventory", SendMessageOptions.DontRequireReceiver);
        UITweener[] tweens = button.GetComponents<UITweener>();
        for (int i = 0; i < tweens.Length; i++)
        {
            tweens[i].ResetToBeginning();
            tweens[i].PlayForward();
        }
    }
    #endregion

    #region Buying a power-up
    /// <summary>
    /// Time stands still while the player answers the offer and while the purchase runs.
    /// </summary>
    /// <param name="message">Localisation key of the offer.</param>
    /// <param name="item">The store's id of the power-up pack, e.g. "Dynamites".</param>
    public void NoPowerUpInInventory(string message, string item)
    {
        _purchaseItem = item;
        Controller.GetInstance().PauseTime();
        UIController.GetInstance().LoadPopup("STR_TRANSACTION", message, "STR_YES", "STR_NO", OnBuyAnswer, true);
    }

    private void OnBuyAnswer(bool buy)
    {
        if (!buy)
        {
            Controller.GetInstance().ResumeTime();
            return;
        }

        UIController.GetInstance().LoadMTX();
        StoreKitListener.purchaseFailsEvent += PurchaseFailsDelegate;
        StoreKitListener.purchaseSucceedsEvent += PurchaseSucceedsDelegate;
        StoreKitListener.Purchase(_purchaseItem);
    }

    private void PurchaseSucceedsDelegate()
    {
        EndPurchase();
        GameController.GetInstance().RefreshPowerUps();
        UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_SUCCESSFUL", "STR_OK", null, null, true);
    }

    private void PurchaseFailsDelegate(bool cancelled, string error)
    {
        EndPurchase();

        // Some stores report a cancel only in the error text.
        if (error != null && error.ToLowerInvariant().Contains("cancel"))
        {
            cancelled = true;
        }

        if (cancelled)
        {
            UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_CANCELLED", "STR_OK", null, null, true);
        }
        else
        {
            string message = Localization.Get("STR_PURCHASE_ERROR");
            if (error != null)
            {
                message += "\n" + error;
            }
            UIController.GetInstance().LoadPopup("STR_TRANSACTION", message, "STR_OK", null, null, true);
        }
    }

    private void EndPurchase()
    {
        StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
        StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;
        UIController.GetInstance().UnloadMTX();
        Controller.GetInstance().ResumeTime();
    }
    #endregion

    #region Tutorial emphasis
    public void EmphasizeDiamonds()
    {
        Emphasize(Diamonds, true);
    }

    public void EmphasizeTreasureChests()
    {
        Emphasize(TreasureChests, true);
    }

    public void DeemphasizeAll()
    {
        Emphasize(Diamonds, false);
        Emphasize(TreasureChests, false);
    }

    /// <summary>
    /// An emphasised widget runs its tweens (a pulse); back to rest it stops them at normal size.
    /// </summary>
    private void Emphasize(GameObject widget, bool emphasize)
    {
        UITweener[] tweens = widget.GetComponents<UITweener>();
        for (int i = 0; i < tweens.Length; i++)
        {
            if (emphasize)
            {
                tweens[i].ResetToBeginning();
                tweens[i].PlayForward();
            }
            tweens[i].enabled = emphasize;
        }
        if (!emphasize)
        {
            widget.transform.localScale = Vector3.one;
        }
    }
    #endregion

    #region Controls layout
    /// <summary>
    /// The d-pad on the chosen side and the grab button on the other, both shown unless the
    /// player hid the on-screen controls.
    /// </summary>
    public void SetupForVirtualDPadControls(bool dpadOnLeft)
    {
        bool visible = GameController.GetInstance().VirtualControlVisible;
        DPad.gameObject.SetActive(visible);
        GrabButton.gameObject.SetActive(visible);
        UIController.FlipWidget(DPad, dpadOnLeft);
        UIController.FlipWidget(GrabButton, !dpadOnLeft);
    }

    /// <summary>
    /// Slides move the player, so only the grab button shows, on the side away from the d-pad's.
    /// </summary>
    public void SetupForSlideControls(bool dpadOnLeft)
    {
        DPad.gameObject.SetActive(false);
        GrabButton.gameObject.SetActive(GameController.GetInstance().VirtualControlVisible);
        UIController.FlipWidget(GrabButton, !dpadOnLeft);
    }
    #endregion

    void OnDestroy()
    {
        // A control held as the HUD goes is let go.
        Controller.GetInstance().SetDPad(Vector2.zero, false);
        Controller.GetInstance().SetGrab(false);
        StoreKitListener.purchaseFailsEvent -= PurchaseFailsDelegate;
        StoreKitListener.purchaseSucceedsEvent -= PurchaseSucceedsDelegate;
    }
}
