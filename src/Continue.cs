/*
 * A continue screen shown when the player runs out of time, where premium currency can be spent to
 * continue, or the player can restart or quit. The cost is scVars.continue_cost, or in the
 * Tutorial cave an entry from a per-level table parsed from the pipe-separated
 * scVars.continue_tutor string. ActionContinue spends the currency and moves forward with
 * "continue" when the inventory covers the cost; otherwise it offers the gold store, whose close
 * and fail messages refresh the shown balance. Awake takes input focus, and each leaving action
 * gives it back before MoveForward.
 */
using UnityEngine;

public sealed class Continue : ScreenBase
{
	/// <summary>
	/// One cost for each level index from 0 to 19; a level outside that range throws when the table
	/// is indexed.
	/// </summary>
	private int[]	CostOfTutorContinue	= new int[20];

	private int		CostOfContinue		= 20;
	
	public UILabel	Cost;
	
	public UILabel	Title;
	public UILabel	Message;
	public UILabel	Inventory;
	
	public GameObject	goBuyContinuePanel;
	
	public BuyGoldPopup scBuyGoldConnect;

	private Inventory InventoryConnect;
	
	private string _purchaseItem;
	private string _purchaseText;
	
	void Start()
	{
		// Added here and removed in OnDestroy.
		InputCtrl.backPressedEvent += ActionBack;
		if (InventoryConnect == null)
			InventoryConnect = GameObject.Find("/Inventory").GetComponent<Inventory>();
	}
	
	public void SetCauseOfDeath (bool died)
	{
		InventoryConnect = GameObject.Find("/Inventory").GetComponent<Inventory>();

		CostOfContinue = scVars.continue_cost;
		string[] continue_tutor_array = scVars.continue_tutor.Split(new char[]{'|'});
		for (int i = 0; i < 20; i++)
		{
			// The last split entry is never read: "5|6|7" fills index 0 with 5, index 1 with 6,
			// and 2 through 19 with the default cost, while a trailing pipe lets every entry
			// count. int.Parse throws on an entry that is not a number.
			if (i < continue_tutor_array.Length-1)
				CostOfTutorContinue[i] = int.Parse(continue_tutor_array[i]);
			else
				CostOfTutorContinue[i] = CostOfContinue;
		}
		
		if (Controller.GetInstance ().GetCave () == "Tutorial")
		{
			// In the Tutorial cave the label shows the entry for the current level, so level 1
			// with the string above shows 6.
			Cost.text = CostOfTutorContinue[Controller.GetInstance ().GetLevel ()].ToString();
		}
		else
			Cost.text = CostOfContinue.ToString();
		
		Title.text = Localization.Get("STR_CONTINUE_OUT_OF_TIME");
		Message.text = Localization.Get("STR_CONTINUE_WITH_MORE_TIME");
		
		this.Inventory.text = InventoryConnect.GetItemCount(TileId.Premium).ToString();
	}

	void Awake()
	{
		InputCtrl.PushWindowFocus(transform);
	}

	private void ActionBack()
	{
		Controller Cont = GetController();
		GameController GameCont = Cont.GetGameController();
		TilePlayer Player = Cont.GetGameController().GetPlayer();
		IntVector2 GridPos = null != Player ? Player.tileGridPosition : IntVector2.zero;
		
		// Quitting reports a progress failure with the current score before leaving.
		scGameAnalytics.GAnaProgressFail(GameCont.GetScore());
		
		InputCtrl.PopWindowFocus(transform);
		MoveForward("quit");
	}

	private void ActionRestart()
	{
		Controller Cont = GetController();
		GameController GameCont = Cont.GetGameController();
		TilePlayer Player = Cont.GetGameController().GetPlayer();
		IntVector2 GridPos = Player.tileGridPosition;
		
		int consume_cost = CostOfContinue;
		string[] continue_tutor_array = scVars.continue_tutor.Split(new char[]{'|'});
		for (int i = 0; i < 20; i++)
		{
			if (i < continue_tutor_array.Length-1)
				CostOfTutorContinue[i] = int.Parse(continue_tutor_array[i]);
			else
				CostOfTutorContinue[i] = CostOfContinue;
		}
		if (Controller.GetInstance ().GetCave () == "Tutorial")
		{
			consume_cost = CostOfTutorContinue[Controller.GetInstance ().GetLevel ()];
		}
		
		// Restart reports the continue cost to analytics but leaves the inventory untouched.
		scGameAnalytics.GAnaResourceSink("Gold", consume_cost, "Continue");
		
		InputCtrl.PopWindowFocus(transform);
		MoveForward("restart");
	}
	
	private void ActionContinue()
	{
		CostOfContinue = scVars.continue_cost;
		string[] continue_tutor_array = scVars.continue_tutor.Split(new char[]{'|'});
		// Parsed as in SetCauseOfDeath, but each cost is clamped to a minimum of 1.
		for (int i = 19; i > -1; i--)
		{
			CostOfTutorContinue[i] = i < continue_tutor_array.Length-1 ? int.Parse(continue_tutor_array[i]) : CostOfContinue;
			
			if(1 > CostOfTutorContinue[i])
				CostOfTutorContinue[i] = 1;
		}
		
		int consume_cost = CostOfContinue;
		if (Controller.GetInstance ().GetCave () == "Tutorial")
		{
			consume_cost = CostOfTutorContinue[Controller.GetInstance ().GetLevel ()];
		}
		
		if (InventoryConnect.GetItemCount(TileId.Premium) >= consume_cost)
		{
			InventoryConnect.ConsumeItem (TileId.Premium, consume_cost);
			// The inventory is saved right after the currency is consumed, before the screen moves
			// on.
			InventoryConnect.SaveInventory();
			
			Controller Cont = GetController();
			TilePlayer Player = Cont.GetGameController().GetPlayer();
			IntVector2 GridPos = Player.tileGridPosition;
	
			InputCtrl.PopWindowFocus(transform);
			MoveForward("continue");
		}
		else
		{
			// With too little currency, a yes/no popup sends its answer to NoContinueInventory.
			UIController.GetInstance().LoadPopup("STR_PREMIUM_CURRENCY", "STR_GAME_BUYGOLD", "STR_OK", "STR_NO", NoContinueInventory, true);
		}
	}
	
	void NoContinueInventory(bool bResult)
	{
		// Only a yes answer opens the store; a no leaves this screen as it is.
		if( bResult )
		{
			StoreKitListener.sCurrentTrackingScreen = "LvlContinue";
			scBuyGoldConnect.ShowBuyGoldPopup();
		}
		
	}
	
	void OnBuyGoldPopupFailed()
	{
		GoldPopupClosed();
	}

	void OnBuyGoldPopupClosed()
	{
		GoldPopupClosed();
	}

	/// <summary>
	/// Runs on both the fail and close messages sent up from BuyGoldPopup, so one failed purchase
	/// runs it twice; it finds the Inventory object again, redraws the balance and shows the buy
	/// panel again.
	/// </summary>
	void GoldPopupClosed()
	{
		InventoryConnect = GameObject.Find("/Inventory").GetComponent<Inventory>();
		
		this.Inventory.text = InventoryConnect.GetItemCount(TileId.Premium).ToString();
		
		goBuyContinuePanel.SetActive(true);
	}
	
	void GoldPopupCancelled()
	{
		scGameAnalytics.GAnaEventWithLevel("cancel:gold:continue");
	}
	

	void OnDestroy()
	{
		// Removing the handler stops the shared back event from calling into a destroyed screen.
		InputCtrl.backPressedEvent -= ActionBack;
	}

}
