/*
 * Collects gold rewards reported by two offer services and adds them to the Inventory as Premium
 * items. When gold was earned, it shows this panel with the amount instead of the main panel,
 * takes window focus and plays sounds. ActionOfferClose reverses that and notifies the parent
 * objects.
 */
using UnityEngine;

public sealed class PanelOffer : MonoBehaviour
{	
	public GameObject _MainPanel;
	public UILabel _lbMessage;

	Transform _trNav;
	
	public bool CompleteOffers()
	{
		bool bReturn = false;
				
		scTapjoy scTapJoyConnect = GameObject.Find("/Social").GetComponent<scTapjoy>();
		scFyber scFyberConnect = GameObject.Find("/Social").GetComponent<scFyber>();
		
		// Both services' rewards are summed. Both are cleared only when the total is positive, and
		// both update calls run in every case.
		int nGoldReward = scFyberConnect.FyberCheckForReward();
		nGoldReward += scTapJoyConnect.TapjoyCheckForReward();
		if(0 < nGoldReward)
		{
			scFyberConnect.FyberClearReward();
			scTapJoyConnect.TapjoyClearReward();

			Inventory invConnect = GameObject.Find("/Inventory").GetComponent<Inventory>();
			invConnect.AddItem(TileId.Premium, nGoldReward);
			scGameAnalytics.GAnaResourceAdd("Gold", nGoldReward, "Offer");

			UIRoot.Broadcast("OnUpdateInventory");

			_lbMessage.text = string.Format(Localization.Get("STR_MISC_OFFER_REWARD"), nGoldReward);
				
			_MainPanel.SetActive(false);
			gameObject.SetActive(true);
			
			bReturn = true;
			// Input focus moves to this panel until ActionOfferClose pops it.
			InputCtrl.PushWindowFocus(this.transform);

			// SFX ambient audience applause
			SoundManager.PlaySfx("DE_Default/SFX/BDGui_Applause");
				
			// SFX fanfare
			SoundManager.PlaySfx("UI/SFX/BDAud_Fanfare");
			
			RemindersManager.UpdateTagRewardOffers(nGoldReward);
		}

		scFyberConnect.FyberUpdateReward();
		scTapJoyConnect.TapjoyUpdateReward();

		// True only when a reward was granted and the panel shown.
		return bReturn;
	}
		
	void ActionOfferClose()
	{
		gameObject.SetActive(false);
		_MainPanel.SetActive(true);
		InputCtrl.PopWindowFocus(this.transform);
		this.SendMessageUpwards("OnPanelOfferClose", gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
