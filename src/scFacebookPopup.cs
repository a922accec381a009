using UnityEngine;

//*************************************
//
//	Spooky Corporate Warfare
//
//	scFacebookPopup - a option for 3-pronge F button, popup for facebook (log in or incentive)
//
//*************************************

public class scFacebookPopup : MonoBehaviour {
	//************************************
	// Variables
	//
	//	Type	Name	Description
	//	---		-------	-----------
	//  GameObject	goPanelLogin	this gameObject is the panel for the login facebook panel
	//	GameObject	goPanelLike	this gameObject is the panel of the panel for the Like facebook panel
	//	GameObject	goPanelInvite	this gameObject is the panel of the panel for the invitation facebook panel
	//	scFacebook	scFacebookConnect	reference script, currently holds the initial values for this popup when it was set
	//	GameObject	goIncentive	reference GameObject, can be assigned in Unity interface (originally for incentive for login)
	//	UILabel	lbIncentive	reference UILabel, can be assigned in Unity interface
	//	GameObject	goHideWhileActive	reference GameObject, can be assigned in Unity interface (it hides the other operative stuffs while the popup is active)
	//	SkinnedMeshRender	mrHideWhileActive	reference SkinnedMeshRenderer, it hides the other operative stuffs while the popup is active)
	//	scFriendPanel	scFriendPanelConnect	reference script, to remotely update the login panel, so it doesn't have to be reloaded
	//
	//	Method signature	Description(if empty/same as Returns means important part of the name)
	//	------------------------------------------------
	//  void SetPopupActive(bool bState, bool bShowLike)	sets the popup active, passes another parameter to show the "Like" page first (facebook "Like" button)
	//	void ActionBackButton()	default action for the execution of Android back-button
	//	void SetActiveJoypadButton(GameObject goCurrent)	selects to high light the button object for the joypad navigation
	//	void ActionFBCancel()	execution while the facebook login cancel is pressed
	//	void ActionFBLogin()	executed while the facebook login button is pressed
	//	void ActionFBLike()	executed while the facebook "Like" button is pressed
	//	void ActionFBInvite()	executed while the facebook invite button is pressed

    public GameObject goPanelLogin;	//this gameObject is the panel for the login facebook panel
    public GameObject goPanelLike;	//this gameObject is the panel of the panel for the Like facebook panel
    public GameObject goPanelInvite;	//this gameObject is the panel of the panel for the invitation facebook panel
    scFacebook scFacebookConnect;	//reference script, currently holds the initial values for this popup when it was set
    public GameObject goIncentive;	//reference GameObject, can be assigned in Unity interface (originally for incentive for login)
    public UILabel lbIncentive;	//reference UILabel, can be assigned in Unity interface
    public GameObject goHideWhileActive;	//reference GameObject, can be assigned in Unity interface (it hides the other operative stuffs while the popup is active)
    public SkinnedMeshRenderer mrHideWhileActive;	//reference SkinnedMeshRenderer, it hides the other operative stuffs while the popup is active)
	public scFriendPanel scFriendPanelConnect;	//reference script, to remotely update the login panel, so it doesn't have to be reloaded
    //
    //************************************

    public void SetPopupActive(bool bState, bool bShowLike = false) {
		// Looked up on every call because the action handlers depend on this reference having been
		// set here first.
		scFacebookConnect = GameObject.Find("/Social").GetComponent<scFacebook>();

		//disallow the popup if the facebook hasn't been successfully signed-in
        if (scFacebookConnect.bIsLoggingIn) {
            // The popup is never opened while a login is running, which keeps a second login from
            // starting.
            bState = false;
        }
        else if (!scFacebookConnect.bFacebookSessionIsLoggedIn) {
            // Only signed-in players can be shown the Like panel.
            bShowLike = false;
        }

		//if there is a key that disallows the like popup, disallow it obviously...
		if(bShowLike){
			// FBLK is set once the Like button has been pressed. After that, the Like panel is
			// replaced by Invite.
			if(0!=PlayerPrefs.GetInt("FBLK",0)){
				bShowLike = false;
			}
		}

        gameObject.SetActive(bState);

		if(bState){
			goPanelLike.SetActive(false);
			goPanelInvite.SetActive(false);
			goPanelLogin.SetActive(false);

			// Pushed only when opening and popped only when closing. Repeated opens or closes
			// without the matching call leave the focus stack and the back-button handler
			// unbalanced.
			InputCtrl.PushWindowFocus(transform);

			//Activates either "Like" or "Invite"
			if(scFacebookConnect.bFacebookSessionIsLoggedIn){
				if(bShowLike){
					goPanelLike.SetActive(true);
					//Joypad button navigation
					SetActiveJoypadButton(goPanelLike);
				}
				else{
					goPanelInvite.SetActive(true);
					//Joypad button navigation
					SetActiveJoypadButton(goPanelInvite);
				}
			}
			else{
				goPanelLogin.SetActive(true);
				//Joypad button navigation
				SetActiveJoypadButton(goPanelLogin);
			}

			// Removed again when the popup closes. Opening twice adds the handler twice.
			InputCtrl.backPressedEvent+=ActionBackButton;

			if(null!=goHideWhileActive){
				goHideWhileActive.SetActive(false);
			}
			if(null!=mrHideWhileActive){
				mrHideWhileActive.enabled=false;
			}

			lbIncentive.text = Localization.Get("STR_MISC_PLUS")+scVars.iIncentiveFacebook.ToString();
			// The reward badge is shown only while the first-login reward is still unclaimed.
			goIncentive.SetActive(scFacebookConnect.ShowIncentive());
		}
		else{
			InputCtrl.backPressedEvent-=ActionBackButton;

			InputCtrl.PopWindowFocus(transform);

			if(null!=goHideWhileActive){
				goHideWhileActive.SetActive(true);
			}
			if(null!=mrHideWhileActive){
				mrHideWhileActive.enabled=true;
			}
		}
    }

	//Android back button event
	void ActionBackButton(){
		SetPopupActive(false);
	}

	//method for joypad navigation
	void SetActiveJoypadButton(GameObject goCurrent){
		goCurrent.transform.FindChild("spExit").GetComponent<JoystickNav>().Activate();
	}

    void ActionFBCancel() {
        SetPopupActive(false);
    }

    void ActionFBLogin() {
        // The friend panel is reset right away. The login itself finishes later in the callbacks.
        scFacebookConnect.FBLogin();
        SetPopupActive(false);
		if(null!=scFriendPanelConnect){
			scFriendPanelConnect.InitFriendPanel(0);
		}
    }

	/// <summary>
	/// Facebook "Like" button pressed 
	/// </summary>
    void ActionFBLike() {
		///facebook page like
        scFacebookConnect.FBLike();
		//remembering the action for preventing for further "like button display"
		PlayerPrefs.SetInt("FBLK",1);

		///act in the consecutive order
		//disables the underlying button objects
		if(null!=goHideWhileActive){
			goHideWhileActive.SetActive(false);
		}
		if(null!=mrHideWhileActive){
			mrHideWhileActive.enabled=false;
		}

		//Thank you for "liking" popup
		UIController.GetInstance().LoadPopup("STR_FB_FACEBOOK","STR_FB_POSTLIKE","STR_OK", null, delegate(bool success) {
			// Closing the popup shows the hidden objects again. The restore below repeats that for
			// the case where the popup was already closed.
			SetPopupActive(false);		//after the "Liking" popup,return to the game for operation
			//restore underlying buttons
			if(null!=goHideWhileActive){
				goHideWhileActive.SetActive(true);
			}
			if(null!=mrHideWhileActive){
				mrHideWhileActive.enabled=true;
			}
		},true);
    }

	/// <summary>
	/// The invite button is pressed
	/// </summary>
    void ActionFBInvite() {
        // The thank-you popup is shown even when FBInviteFriends returns false and no dialog
        // opened.
        scFacebookConnect.FBInviteFriends();

		//For disabling the underlying buttons (if not, links and buttons in the invitation popup will interact also with the underlying buttons)
		if(null!=goHideWhileActive){
			goHideWhileActive.SetActive(false);
		}
		if(null!=mrHideWhileActive){
			mrHideWhileActive.enabled=false;
		}

		//Thank you for "inviting" popup
		//If the current invitation feature is too user-hostile, this popup can annoy the game player
		UIController.GetInstance().LoadPopup("STR_FB_FACEBOOK","STR_FB_POSTINVITE","STR_OK", null, delegate(bool success) {
			SetPopupActive(false);	//normal operation can be restored afterwards
			if(null!=goHideWhileActive){
				goHideWhileActive.SetActive(true);
			}
			if(null!=mrHideWhileActive){
				mrHideWhileActive.enabled=true;
			}
		},true);
    }
}
