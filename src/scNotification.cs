/*
 * Shows a pending reminder notification as a modal panel and routes the player's answer.
 * ShowNotification(true) pushes input focus and fills the title, message and button labels from
 * RemindersManager's notification, preferring the alternate title and message when they are
 * non-empty. It also stores that notification's navigation key and URL. ShowNotification(false)
 * hides the panel and pops focus. The Yes handler acts on the stored fields, so it relies on an
 * earlier show, and both button handlers end by hiding the panel.
 */
using UnityEngine;

public sealed class scNotification : MonoBehaviour 
{
	private string					sWebsiteURL;
	private	string					sNavigation;
	
	public UILabel					lbTitle;
	public UILabel					lbMessage;
	public GameObject				goButtonYes;
	public GameObject				goButtonNo;
	public UILabel					lbButtonYes;
	public UILabel					lbButtonNo;
	
	public void ShowNotification(bool bState)
	{
		if(bState){
			// With no notification available, nothing happens: focus is not pushed and the panel
			// keeps its current state.
			if(RemindersManager.IsNotificationAvailable()){
				InputCtrl.PushWindowFocus(transform);
				
				stNotification oNotification = RemindersManager.GetNotification();
				lbTitle.text = oNotification.sTitle;
				if(string.Empty != oNotification.sAltTitle){
					lbTitle.text= oNotification.sAltTitle;
				}
				lbMessage.text= oNotification.sMessage;
				if(string.Empty != oNotification.sAltMessage){
					lbMessage.text= oNotification.sAltMessage;
				}
				// Both buttons are placed and shown on every show, because a previous notification
				// may have centred the Yes button and hidden the No button.
				goButtonYes.transform.localPosition= new Vector3(-140f,-176f,0f);
				goButtonNo.transform.localPosition = new Vector3(140f,-176f,0f);
				goButtonNo.SetActive(true);
				// An empty No label hides the No button and centres Yes at x=0; otherwise the two
				// buttons sit at x=-140 and x=140.
				if(string.Empty == oNotification.sButtonNo){
					goButtonNo.SetActive(false);
					goButtonYes.transform.localPosition= new Vector3(0f,-176f,0f);
				}
				lbButtonNo.text= oNotification.sButtonNo;
				lbButtonYes.text= oNotification.sButtonYes;
				// An empty Yes label falls back to the localized OK string.
				if(string.Empty == oNotification.sButtonYes){
					lbButtonYes.text= Localization.Get("STR_OK");
				}
				
				sNavigation=oNotification.sNavigate;
				sWebsiteURL=oNotification.sURL;
				
				this.gameObject.SetActive(true);
				SoundManager.PlaySfx("UI/SFX/BDAud_PUFanfare",0.5f);
			}
		}else{
			this.gameObject.SetActive(false);
			InputCtrl.PopWindowFocus(transform);
		}
	}
	
	private void OnNotificationYes()
	{
		// A navigation key takes precedence over the URL. A key matching none of the seven names
		// sends nothing and opens no URL, yet the panel still closes. Messages go upwards without
		// requiring a receiver, so a parent that lacks the handler raises no error.
		if(string.Empty != sNavigation){
			if("options" == sNavigation){
				SendMessageUpwards("ActionOptions",this.gameObject,SendMessageOptions.DontRequireReceiver);
			}
			if("spinner" == sNavigation){
				SendMessageUpwards("ActionSpinner",this.gameObject,SendMessageOptions.DontRequireReceiver);
			}
			if("character" == sNavigation){
				SendMessageUpwards("ActionCharacter",this.gameObject,SendMessageOptions.DontRequireReceiver);
			}
			if("gacha" == sNavigation){
				SendMessageUpwards("ActionGacha",this.gameObject,SendMessageOptions.DontRequireReceiver);
			}
			if("store" == sNavigation){
				SendMessageUpwards("ActionStore",this.gameObject,SendMessageOptions.DontRequireReceiver);
			}
			if("stats" == sNavigation){
				SendMessageUpwards("ActionStats",this.gameObject,SendMessageOptions.DontRequireReceiver);
			}
			if("video" == sNavigation){
				SendMessageUpwards("ActionVideo",this.gameObject,SendMessageOptions.DontRequireReceiver);
			}
		}else if(string.Empty != sWebsiteURL){
			Application.OpenURL(sWebsiteURL);
		}
		ShowNotification(false);
	}
	
	private void OnNotificationNo()
	{
		ShowNotification(false);
	}

}
