/*
 * Runs the MyBeanJar sign-up, log-in and award popups, using the MyBeanJar component on the same
 * object for every server request. An award or missed-award panel stores the caller's callback.
 * The user then moves between the offer, sign-up, category, log-in and thank-you panels. Every
 * path that ends the flow calls that callback once with "close" and then clears it. Each Show
 * method pushes its panel onto InputCtrl window focus and each Hide pops it, so the two must stay
 * paired. Update animates the sponsor logos and keeps the sign-up submit button in step with the
 * form.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MyBeanJarUI : MonoBehaviour
{
	/// <summary>
	/// Found in Start on the same GameObject; every later method uses it without a null check.
	/// </summary>
	private MyBeanJar	scBeanJarConnect;
	
	public GameObject	pnlOffer;
	public GameObject	pnlLoggedIn;
	public GameObject	pnlSignUp;
	public GameObject	pnlCategories;
	public GameObject	pnlThankyou;
	public GameObject	pnlLogIn;
	public GameObject	pnlReward;
	public GameObject	pnlLockScreen;
	public GameObject	pnlMissedAward;
	
	
	public GameObject	goButtonSignupSubmit;
	public GameObject	goButtonLoginSubmit;
	
	public UITexture	txAwardedImage;
	public UILabel		lbAwardDescription;
	
	public UILabel		lbSignupCategoryInfo;
	public JoystickNav	navCategorySubmit;
	public JoystickNav	navCategoryClose;
	public GameObject	goCategoryReference;
	
	public UIInput		inSignupEmail;
	public UIInput		inSignupLocation;
	public UIInput		inSignupPassword;
	public UIInput		inSignupPassConfirm;
	
	/// <summary>
	/// Set by ActionMBJSignupLocate and passed to RegisterUser; it also lets a short location field
	/// pass ActionMBJSubmit's zip code check.
	/// </summary>
	private	bool		bUseLocationData	= false;
	
	public UIInput		inLoginEmail;
	public UIInput		inLoginPassword;
	
	public UITexture	txPromoAFront;
	public UITexture	txPromoABack;
	public UITexture	txPromoBFront;
	public UITexture	txPromoBBack;
	
	public UITexture	txLoggedInAFront;
	public UITexture	txLoggedInABack;
	public UITexture	txLoggedInBFront;
	public UITexture	txLoggedInBBack;
	
	public UITexture	txPromoMissedAward;
	
	/// <summary>
	/// Filled on the first call to MBJShowCategoriesPanel; _CategoryObjects holds one instantiated
	/// button per entry, in the same order.
	/// </summary>
	private List<MBJCategory>		_Categories;
	private List<MBJSponsor>		_Sponsors;
	
	private List<GameObject>		_CategoryObjects	= new List<GameObject>();
	
	/// <summary>
	/// During loading it counts the valid logos found, up to 4. During the Update rotation it is an
	/// index into _Sponsors that wraps to 0 after the last entry.
	/// </summary>
	private int						iSponsorImageIndex;
	
	/// <summary>
	/// Category IDs of the selected buttons, in button order, rebuilt by each
	/// ActionMBJCategorySubmit; iSignupCategoryCount is their count.
	/// </summary>
	private string[]	sSignupCategories;
	private int			iSignupCategoryCount;
	
	/// <summary>
	/// Set only when four logos were loaded; Update's rotation needs it set before it runs.
	/// </summary>
	private bool		bSponsorImagesLoaded;
	
	/// <summary>
	/// Set after a successful registration so that a second press of the offer's sign-up closes the
	/// flow instead of reopening sign-up.
	/// </summary>
	private bool		bAlreadySignedUp	= false;
	
	/// <summary>
	/// Held between a Show*AwardPanel call and the action that ends the flow; cleared right after
	/// being invoked so the caller hears "close" only once.
	/// </summary>
	private Action<string>		AwardPopupCallback;
	
// PROMO STEP DATA
	float fTimer = 1.0f;
	int iStep = 5;
	
	void Start()
	{
		scBeanJarConnect = GetComponent<MyBeanJar>();
		
		if( null == scBeanJarConnect)
		{
			Debug.Log("Missing MyBeanJar Component");
		}
		
	}
	
	/// <summary>
	/// Does nothing unless scNetConnetced reports true. An authenticated user is sent straight to
	/// the logged-in panel.
	/// </summary>
	public void	MBJShowOfferPanel()
	{
		if( scNetConnetced.GetState() == true)
		{
			if( scBeanJarConnect.Authenticated == true)
			{
				MBJShowLoggedInPanel();
				return;
			}
			
			_Sponsors = scBeanJarConnect.GetSponsorList();
			
			iSponsorImageIndex = 0;
			
			Texture2D[] tempTextures = new Texture2D[4];
			
			// Gathers the first four sponsors that have a logo, skipping null logos. The loop
			// breaks once the count reaches 4.
			for( int i=0; i<_Sponsors.Count; i++)
			{
				// Make sure we have a valid image, never know what these companies may do...
				if( null != _Sponsors[i].logo)
				{
					tempTextures[iSponsorImageIndex]	= _Sponsors[i].logo;
					iSponsorImageIndex++;

					if( 3 < iSponsorImageIndex)
					{
						break;
					}
				}
			}
		
			// Textures are assigned only when all four were found. With fewer,
			// bSponsorImagesLoaded keeps its value and no rotation is started by this call.
			if( 3 < iSponsorImageIndex)
			{
				txPromoABack.mainTexture	= tempTextures[0];
				txPromoAFront.mainTexture	= tempTextures[1];

				txPromoBBack.mainTexture	= tempTextures[2];
				txPromoBFront.mainTexture	= tempTextures[3];
				
				bSponsorImagesLoaded = true;
			}
			
			InputCtrl.PushWindowFocus(pnlOffer.transform);
			pnlOffer.SetActive(true);
		}
	}

	private void	MBJHideOfferPanel()
	{
		InputCtrl.PopWindowFocus(pnlOffer.transform);
		pnlOffer.SetActive(false);
	}
	
	/// <summary>
	/// The else branch covers a user who has already registered in this session or is
	/// authenticated; it ends the flow.
	/// </summary>
	private void	ActionMBJOfferSignUp()
	{
		if( bAlreadySignedUp == false &&
			scBeanJarConnect.Authenticated == false)
		{
			MBJHideOfferPanel();
			MBJShowSignupPanel();
		} else {
			MBJHideOfferPanel();
			if( null != AwardPopupCallback)
			{
				AwardPopupCallback("close");
				AwardPopupCallback = null;
			}
		}
	}
	
	/// <summary>
	/// obData is read as a list of status strings; a "Status fail" entry shows the activation
	/// popup. The flow closes either way.
	/// </summary>
	private void CallbackSilentAuthenticate( object obData, string sMessage)
	{
		List<string> sAuthData = obData as List<string>;
		
		if( sAuthData.Contains("Status fail"))
		{
			UIController.GetInstance().LoadPopup("LOG IN", "You have already signed up. Please click on the ACCEPT link in the e-mail that was sent to activate your account.", "OK", null, null,false);
		}
		
		if( null != AwardPopupCallback)
		{
			AwardPopupCallback("close");
			AwardPopupCallback = null;
		}
	}
	
	private void	ActionMBJOfferLogIn()
	{
		MBJHideOfferPanel();
		MBJShowLoginPanel();
	}

	private void	ActionMBJOfferCancel()
	{
		MBJHideOfferPanel();
		if( null != AwardPopupCallback)
		{
			AwardPopupCallback("close");
			AwardPopupCallback = null;
		}
		
	}
	
	/// <summary>
	/// Same logo selection as MBJShowOfferPanel, but it fills the logged-in panel's textures. It
	/// makes no network or authentication check.
	/// </summary>
	public void	MBJShowLoggedInPanel()
	{
		_Sponsors = scBeanJarConnect.GetSponsorList();
			
		iSponsorImageIndex = 0;
		
		Texture2D[] tempTextures = new Texture2D[4];
		
		for( int i=0; i<_Sponsors.Count; i++)
		{
			// Make sure we have a valid image, never know what these companies may do...
			if( null != _Sponsors[i].logo)
			{
				tempTextures[iSponsorImageIndex]	= _Sponsors[i].logo;
				iSponsorImageIndex++;

				if( 3 < iSponsorImageIndex)
				{
					break;
				}
			}
		}
		
		if( 3 < iSponsorImageIndex)
		{
			txLoggedInABack.mainTexture		= tempTextures[0];
			txLoggedInAFront.mainTexture	= tempTextures[1];

			txLoggedInBBack.mainTexture		= tempTextures[2];
			txLoggedInBFront.mainTexture	= tempTextures[3];
			
			bSponsorImagesLoaded = true;
		}
		
		InputCtrl.PushWindowFocus(pnlLoggedIn.transform);
		pnlLoggedIn.SetActive(true);
	}
	
	private void	ActionMBJLoggedInOK()
	{
		InputCtrl.PopWindowFocus(pnlLoggedIn.transform);
		pnlLoggedIn.SetActive(false);
		if( null != AwardPopupCallback)
		{
			AwardPopupCallback("close");
			AwardPopupCallback = null;
		}
		
	}
	
	public void	MBJShowSignupPanel()
	{
		InputCtrl.PushWindowFocus(pnlSignUp.transform);
		pnlSignUp.SetActive(true);
	}
	
	public void	MBJHideSignupPanel()
	{
		InputCtrl.PopWindowFocus(pnlSignUp.transform);
		pnlSignUp.SetActive(false);
	}
	
	private void	ActionMBJSignupCancel()
	{
		MBJHideSignupPanel();
		
		if( null != AwardPopupCallback)
		{
			AwardPopupCallback("close");
			AwardPopupCallback = null;
		}
	}
	
	public void ActionMBJSignupInputEmail()
	{
	}
	
	/// <summary>
	/// The placeholder text keeps the location field non-empty, which ValidateSignupInfo needs.
	/// Disabling the input stops the user from overwriting it.
	/// </summary>
	private void	ActionMBJSignupLocate()
	{
		if( !scBeanJarConnect.bLocationAvailable)
		{
			UIController.GetInstance().LoadPopup("LOCATION", "Automatic location in not currently available.", "OK", null, null,false);
		} else {
			bUseLocationData	= true;
			
			inSignupLocation.value = "Using GPS\nLocation";
			inSignupLocation.enabled = false;
		}
		
	}
	
	public void ActionMBJSignupInputZipcode()
	{
	}
	
	public void ActionMBJSignupInputPasswd()
	{
	}
	
	public void ActionMBJSignupInputPassconf()
	{
	}
	
	public void ActionMBJSignupUpdatePassconf()
	{
	}
	
	/// <summary>
	/// Called every frame from Update while the sign-up panel is active, and again after category
	/// selection. It only shows the submit button when every field is filled, the passwords match
	/// and at least 3 categories are chosen (2 &lt; count). It also colours the confirm field red
	/// or green.
	/// </summary>
	private bool ValidateSignupInfo()
	{
		bool bValid = false;
		
		if( string.Empty != inSignupPassword.value	&&
			string.Empty != inSignupPassConfirm.value	&&
			inSignupPassword.value == inSignupPassConfirm.value &&
			string.Empty != inSignupEmail.value	&&
			string.Empty != inSignupLocation.value &&
			2 < iSignupCategoryCount)
		{
			bValid = true;
		}
		
		if( inSignupPassConfirm.value != inSignupPassword.value)
		{
			inSignupPassConfirm.activeTextColor = Color.red;
		} else {
			inSignupPassConfirm.activeTextColor = Color.green;
		}
		
		goButtonSignupSubmit.SetActive(bValid);

		return bValid;
	}
	
	private void	ActionMBJSignupCategories()
	{
		InputCtrl.PopWindowFocus(pnlSignUp.transform);
		pnlSignUp.SetActive(false);
		
		MBJShowCategoriesPanel();
	}
	
	
	private void	ActionMBJSignupSubmit()
	{
		if( false == inSignupEmail.value.Contains("@") ||
			false == inSignupEmail.value.Contains(".") ||
			4 >= inSignupEmail.value.Length)
		{
			UIController.GetInstance().LoadPopup("E-MAIL", "That is not a valid e-mail address!", "OK", null, null,false);
		} else if( 3 > inSignupLocation.value.Length && false == bUseLocationData)
		{
			UIController.GetInstance().LoadPopup("LOCATION", "Zip Code is not valid!", "OK", null, null,false);
		} else if( 6 > inSignupPassword.value.Length)
		{
			UIController.GetInstance().LoadPopup("PASSWORD", "Password must be at least 6 characters!", "OK", null, null,false);
		} else if( inSignupPassword.value != inSignupPassConfirm.value)
		{
			UIController.GetInstance().LoadPopup("PASSWORD", "Passwords do not match!", "OK", null, null,false);
		} else if( 3 > iSignupCategoryCount)
		{
			UIController.GetInstance().LoadPopup("CATEGORIES", "You must select at least 3 categories!", "OK", null, null,false);
		} else
		{
			// The lock screen blocks input until CallbackValidUserName clears it.
			pnlLockScreen.SetActive(true);
			scBeanJarConnect.ValidateUser(inSignupEmail.value, CallbackValidUserName);
		}
	}
	
	/// <summary>
	/// A "ValidName" message is treated as the address being already registered. Any other message
	/// goes on to registration, with the lock screen raised again.
	/// </summary>
	private void	CallbackValidUserName( object obData, string sMessage)
	{
		pnlLockScreen.SetActive(false);
		if( "ValidName" == sMessage)
		{
			UIController.GetInstance().LoadPopup("E-MAIL", "That E-Mail address is not available. It is already registered.", "OK", null, null,false);
		} else {
			pnlLockScreen.SetActive(true);
			// The e-mail value is passed both as the first and the third argument.
			scBeanJarConnect.RegisterUser(inSignupEmail.value,
											inSignupPassword.value,
											inSignupEmail.value,
											inSignupLocation.value,
											sSignupCategories,
											CallbackRegisterUser,
											bUseLocationData);
		}
	}
	
	/// <summary>
	/// On success the log-in fields are prefilled with the new credentials and the thank-you panel
	/// replaces sign-up. On a "Status fail" entry the server message is shown and the sign-up panel
	/// stays open.
	/// </summary>
	private void	CallbackRegisterUser( object obData, string sMessage)
	{
		pnlLockScreen.SetActive(false);
		
		List<string> sMsg = obData as List<string>;
		
		if( sMsg.Contains("Status fail"))
		{
			UIController.GetInstance().LoadPopup("ERROR", "The server returned an error:\n"+sMessage, "OK", null, null,false);
		} else {
			bAlreadySignedUp = true;
			inLoginEmail.value		= inSignupEmail.value;
			inLoginPassword.value	= inSignupPassword.value;
			RegisterUserPopupComplete(true);
		}
	}
	
	private void	RegisterUserPopupComplete( bool bState)
	{
		MBJHideSignupPanel();
		MBJShowThankyouPanel();
	}
	
	/// <summary>
	/// Buttons are built only once, while _CategoryObjects is empty; later calls just reopen the
	/// panel with the earlier selections kept.
	/// </summary>
	public void	MBJShowCategoriesPanel()
	{
		if( 1 > _CategoryObjects.Count)
		{
			_Categories = scBeanJarConnect.GetCategories();
			
			for( int i=0; i<_Categories.Count; i++)
			{
				GameObject	goCategory;
				// Each clone of the hidden template is parented beside it, so the same UIGrid lays
				// it out. Scale is reset to one after reparenting.
				goCategory = (GameObject)Instantiate(goCategoryReference);
				goCategory.transform.parent = goCategoryReference.transform.parent;
				goCategory.transform.localScale = Vector3.one;
				goCategory.name = _Categories[i].name;
				goCategory.GetComponent<CategoryButton>().InitializeCategoryButton(_Categories[i].name, _Categories[i].categorykey, false);
				goCategory.SetActive(true);

				_CategoryObjects.Add(goCategory);
			}
			
			goCategoryReference.transform.parent.GetComponent<UIGrid>().Reposition();
			
			// Joystick links treat the grid as 3 columns. The first row goes up to the close
			// button, and the last three buttons go down to submit. With 7 buttons (Count - 4 =
			// 3), indices 4 to 6 go down to submit and index 3 goes down to index 6.
			for( int i=0; i<_CategoryObjects.Count; i++)
			{
				JoystickNav	j = _CategoryObjects[i].GetComponent<JoystickNav>();
				
				if( 3 > i)
				{
					j.Up	= navCategoryClose;
				} else {
					j.Up = _CategoryObjects[i-3].GetComponent<JoystickNav>();
				}
				
				if( 0 < i)
				{
					j.Left = _CategoryObjects[i-1].GetComponent<JoystickNav>();
				}
				
				// Right is set for every button but the last.
				if( (_CategoryObjects.Count - 1) > i)
				{
					j.Right = _CategoryObjects[i+1].GetComponent<JoystickNav>();
				}
				
				if( (_CategoryObjects.Count - 4) < i)
				{
					j.Down	= navCategorySubmit;
				} else {
					j.Down = _CategoryObjects[i+3].GetComponent<JoystickNav>();
				}
				
			}
		}
		
		InputCtrl.PushWindowFocus(pnlCategories.transform);
		pnlCategories.SetActive(true);
		
	}
	
	private void	ActionMBJCategoryClick()
	{
	}
	
	private void	ActionMJBStickSelectCategory()
	{
	}
	
	/// <summary>
	/// Makes two passes over the buttons: the first builds the summary label and the count, and the
	/// second copies IDs into an array of that size. Both passes read bIsSelected in the same
	/// order, so the array is filled exactly.
	/// </summary>
	private void		ActionMBJCategorySubmit()
	{
		// Collect user selections and build signup list
		iSignupCategoryCount = 0;
		string	sDescribtion = string.Empty;
		
		for( int i=0; i<_CategoryObjects.Count; i++)
		{
			CategoryButton	clCategory = _CategoryObjects[i].GetComponent<CategoryButton>();
			
			if( true == clCategory.bIsSelected)
			{
				// Up to three names are listed, one per line, and " ..." is appended once when a
				// fourth is found. Five selections give "A\nB\nC ..." with a count of 5.
				if( 3 > iSignupCategoryCount)
				{
					if( 0 < iSignupCategoryCount)
					{
						sDescribtion += "\n";
					}
					sDescribtion += clCategory.sCategory;
				} else if( 3 == iSignupCategoryCount)
				{
					sDescribtion += " ...";
				}
				iSignupCategoryCount++;
			}
		}

	// COPY CATEGORY ID's TO SIGNUP LIST

		sSignupCategories = new string[iSignupCategoryCount];
		int iIndex = 0;
		
		for( int i=0; i<_CategoryObjects.Count; i++)
		{
			CategoryButton	clCategory = _CategoryObjects[i].GetComponent<CategoryButton>();
			
			if( true == clCategory.bIsSelected)
			{
				sSignupCategories[iIndex] = clCategory.sCategoryID;
				iIndex++;
			}
		}
		
		// With fewer than 3 selections the panel stays open. sSignupCategories has still been
		// replaced by the smaller selection.
		if( 3 > iSignupCategoryCount)
		{
			UIController.GetInstance().LoadPopup("CATEGORIES", "You must select at least 3 categories!", "OK", null, null,false);
		} else {
			lbSignupCategoryInfo.text = sDescribtion;
			lbSignupCategoryInfo.color = Color.white;

			InputCtrl.PopWindowFocus(pnlCategories.transform);
			pnlCategories.SetActive(false);
		
			MBJShowSignupPanel();
			ValidateSignupInfo();
		}
	}
	
	public void	MBJShowThankyouPanel()
	{
		InputCtrl.PushWindowFocus(pnlThankyou.transform);
		pnlThankyou.SetActive(true);
	}
	
	private void	ActionMBJThankyou()
	{
		InputCtrl.PopWindowFocus(pnlThankyou.transform);
		pnlThankyou.SetActive(false);
		if( null != AwardPopupCallback)
		{
			AwardPopupCallback("close");
			AwardPopupCallback = null;
		}
	}
	
	public void	MBJShowLoginPanel()
	{
		InputCtrl.PushWindowFocus(pnlLogIn.transform);
		pnlLogIn.SetActive(true);
	}
	
	public void	MBJHideLoginPanel()
	{
		InputCtrl.PopWindowFocus(pnlLogIn.transform);
		pnlLogIn.SetActive(false);
	}
	
	/// <summary>
	/// Uses the same e-mail rule as sign-up submit, but it only warns and changes nothing.
	/// </summary>
	public void ActionMBJLoginEmail()
	{
		if( false == inLoginEmail.value.Contains("@") ||
			false == inLoginEmail.value.Contains(".") ||
			4 >= inLoginEmail.value.Length)
		{
			UIController.GetInstance().LoadPopup("E-MAIL", "That is not a valid e-mail address!", "OK", null, null,false);
		}
	}
	
	public void ActionMBJLoginPassword()
	{
		if( 3 > inLoginPassword.value.Length)
		{
			UIController.GetInstance().LoadPopup("E-MAIL", "That is not a valid password!", "OK", null, null,false);
		}
	}
	
	private void	ActionMBJLoginSubmit()
	{
		if( string.Empty != inLoginPassword.value	&&
			string.Empty != inLoginEmail.value)
		{
			 pnlLockScreen.SetActive(true);
			 scBeanJarConnect.AuthenticateUser(inLoginEmail.value, inLoginPassword.value, CallbackAuthenticate);
		} else 
		{
				UIController.GetInstance().LoadPopup("LOGIN", "Both E-Mail and password must be filled in!", "OK", null, null,false);
		}
	}
	
	/// <summary>
	/// Failure is signalled by a "Status fail" entry in obData; the message is compared
	/// case-insensitively to pick the activation hint. On success the result is checked again
	/// through Authenticated before the thank-you panel is shown.
	/// </summary>
	private void	CallbackAuthenticate( object obData, string sMessage)
	{
		pnlLockScreen.SetActive(false);
		
		List<string> sAuthData = obData as List<string>;
		if( sAuthData.Contains("Status fail"))
		{
			if("account not activated" == sMessage.ToLowerInvariant())
			{
				UIController.GetInstance().LoadPopup("ACCOUNT ACTIVATION", "You have not activated your account yet.\nPlease click the activation link in the e-mail that was sent to you.", "OK", null, null,false);
			} else {
				UIController.GetInstance().LoadPopup("ERROR", "The server returned an error:\n"+sMessage, "OK", null, null,false);
			}
		} else {
			if( scBeanJarConnect.Authenticated)
			{
				MBJHideLoginPanel();
				MBJShowThankyouPanel();
			} else {
				UIController.GetInstance().LoadPopup("ERROR", "Log in failed for unknown reasons.", "OK", null, null,false);
				MBJHideLoginPanel();
				if( null != AwardPopupCallback)
				{
					AwardPopupCallback("close");
					AwardPopupCallback = null;
				}
			}
		}
	}
	
	private void	ActionMBJLoginCancel()
	{
		MBJHideLoginPanel();
		
		if( null != AwardPopupCallback)
		{
			AwardPopupCallback("close");
			AwardPopupCallback = null;
		}
	}
	
	/// <summary>
	/// Returns false and leaves the callback unset when the award has no image, so the caller must
	/// handle closing itself in that case.
	/// </summary>
	public bool	MBJShowAwardPanel( MBJAward TheAward, Action<string> Callback)
	{
		bool bSuccess = false;
		
		if( null != TheAward.image)
		{
			AwardPopupCallback = Callback;
			txAwardedImage.mainTexture = TheAward.image;
			lbAwardDescription.text = TheAward.message;
		
			InputCtrl.PushWindowFocus(pnlReward.transform);
			pnlReward.SetActive(true);

	// COMPLETE AWARD IF USER IS LOGGED IN
			if( scBeanJarConnect.Authenticated == true)
			{
				scBeanJarConnect.ConsumeAward(TheAward);
			}
			
			bSuccess = true;
		}
		

		return bSuccess;
	}
	
	private void	ActionMBJAwardClose()
	{
		InputCtrl.PopWindowFocus(pnlReward.transform);
		pnlReward.SetActive(false);
		if( null != AwardPopupCallback)
		{
			AwardPopupCallback("close");
			AwardPopupCallback = null;
		}
	}

	
	/// <summary>
	/// Needs both an award from GetMissedAward and an image on it; otherwise it returns false
	/// without storing Callback.
	/// </summary>
	public bool	MBJShowMissedAwardPanel( Action<string> Callback)
	{
		bool bSuccess = false;
		
		MBJAward	theAward	= scBeanJarConnect.GetMissedAward();
		if( null != theAward && null != theAward.image)
		{
			AwardPopupCallback			= Callback;
			txPromoMissedAward.mainTexture	= theAward.image;

			InputCtrl.PushWindowFocus(pnlMissedAward.transform);
			pnlMissedAward.SetActive(true);
			
			bSuccess = true;
		}
		
		
		return bSuccess;
	}
	
	/// <summary>
	/// AwardPopupCallback is kept here, so whichever panel ends the offer flow will invoke it.
	/// </summary>
	private void	ActionMBJMissedAwardSignup()
	{
		InputCtrl.PopWindowFocus(pnlMissedAward.transform);
		pnlMissedAward.SetActive(false);

		MBJShowOfferPanel();
	}
	
	private void	ActionMBJMissedAwardClose()
	{
		InputCtrl.PopWindowFocus(pnlMissedAward.transform);
		pnlMissedAward.SetActive(false);
		
		if( null != AwardPopupCallback)
		{
			AwardPopupCallback("close");
			AwardPopupCallback = null;
		}
		
	}
	
	/// <summary>
	/// The two rotation blocks and the form check run independently on each frame. Unscaled time
	/// keeps the animation moving when Time.timeScale is 0.
	/// </summary>
	void Update()
	{
		
		if( true == pnlOffer.activeInHierarchy && true == bSponsorImagesLoaded)
		{
			fTimer	-= Time.unscaledDeltaTime;
			// Six-step cycle: fade A front out, fade B front out, pause, fade A front back in,
			// fade B front back in, pause. Each front texture is swapped while it is invisible.
			// Each back texture is swapped while its front is fully opaque, so no change is seen
			// mid-fade.
			switch( iStep)
			{
			case 0:		// FADE A FRONT OUT
				if( 0.0f > fTimer)
				{
					iStep = 1;
					fTimer = 1.0f;

					iSponsorImageIndex++;
					// Sponsors with a null logo still use up an index step but leave the current
					// texture in place.
					if( iSponsorImageIndex > (_Sponsors.Count - 1))
					{
						iSponsorImageIndex = 0;
					}

					if( null != _Sponsors[iSponsorImageIndex].logo)
					{
						txPromoAFront.mainTexture	= _Sponsors[iSponsorImageIndex].logo;
					}
				} else {
					txPromoAFront.alpha = fTimer;
				}
				
			break;
			
			case 1:		// FADE B FRONT OUT
				if( 0.0f > fTimer)
				{
					iStep = 2;
					fTimer = 1.0f;

					iSponsorImageIndex++;
					if( iSponsorImageIndex > (_Sponsors.Count - 1))
					{
						iSponsorImageIndex = 0;
					}
					
					if( null != _Sponsors[iSponsorImageIndex].logo)
					{
						txPromoBFront.mainTexture	= _Sponsors[iSponsorImageIndex].logo;
					}
				} else {
					txPromoBFront.alpha = fTimer;
				}
				
			break;
			
			
			case 2:		// PAUSE FOR A WHILE
				
				if( 0.0f > fTimer)
				{
					iStep = 3;
					fTimer = 1.0f;
				}
			break;
			
			
			case 3:		// FADE A INTO FRONT
				if( 0.0f > fTimer)
				{
					iStep = 4;
					fTimer = 1.0f;
					

					iSponsorImageIndex++;
					if( iSponsorImageIndex > (_Sponsors.Count - 1))
					{
						iSponsorImageIndex = 0;
					}

					if( null != _Sponsors[iSponsorImageIndex].logo)
					{
						txPromoABack.mainTexture	= _Sponsors[iSponsorImageIndex].logo;
					}
				} else {
					txPromoAFront.alpha = 1.0f - fTimer;
				}

				
			break;
				
			case 4:		// FADE B INTO FRONT
			
				if( 0.0f > fTimer)
				{
					iStep = 5;
					fTimer = 1.0f;
					

					iSponsorImageIndex++;
					if( iSponsorImageIndex > (_Sponsors.Count - 1))
					{
						iSponsorImageIndex = 0;
					}

					if( null != _Sponsors[iSponsorImageIndex].logo)
					{
						txPromoBBack.mainTexture	= _Sponsors[iSponsorImageIndex].logo;
					}
				} else {
					txPromoBFront.alpha	= 1.0f - fTimer;
				}
			break;
			
			
			case 5:		// PAUSE FOR A WHILE
				if( 0.0f > fTimer)
				{
					iStep = 0;
					fTimer = 1.0f;
				}
			break;
			
			}
			
		}
		
		
		// Mirrors the offer rotation on the logged-in textures and uses the same iStep, fTimer and
		// index fields.
		if( true == pnlLoggedIn.activeInHierarchy && true == bSponsorImagesLoaded)
		{
			fTimer	-= Time.unscaledDeltaTime;
			switch( iStep)
			{
			case 0:		// FADE A FRONT OUT
				if( 0.0f > fTimer)
				{
					iStep = 1;
					fTimer = 1.0f;

					iSponsorImageIndex++;
					if( iSponsorImageIndex > (_Sponsors.Count - 1))
					{
						iSponsorImageIndex = 0;
					}

					if( null != _Sponsors[iSponsorImageIndex].logo)
					{
						txLoggedInAFront.mainTexture	= _Sponsors[iSponsorImageIndex].logo;
					}
				} else {
					txLoggedInAFront.alpha = fTimer;
				}
				
			break;
			
			case 1:		// FADE B FRONT OUT
				if( 0.0f > fTimer)
				{
					iStep = 2;
					fTimer = 1.0f;

					iSponsorImageIndex++;
					if( iSponsorImageIndex > (_Sponsors.Count - 1))
					{
						iSponsorImageIndex = 0;
					}
					
					if( null != _Sponsors[iSponsorImageIndex].logo)
					{
						txLoggedInBFront.mainTexture	= _Sponsors[iSponsorImageIndex].logo;
					}
				} else {
					txLoggedInBFront.alpha = fTimer;
				}
				
			break;
			
			
			case 2:		// PAUSE FOR A WHILE
				
				if( 0.0f > fTimer)
				{
					iStep = 3;
					fTimer = 1.0f;
				}
			break;
			
			
			case 3:		// FADE A INTO FRONT
				if( 0.0f > fTimer)
				{
					iStep = 4;
					fTimer = 1.0f;
					

					iSponsorImageIndex++;
					if( iSponsorImageIndex > (_Sponsors.Count - 1))
					{
						iSponsorImageIndex = 0;
					}

					if( null != _Sponsors[iSponsorImageIndex].logo)
					{
						txLoggedInABack.mainTexture	= _Sponsors[iSponsorImageIndex].logo;
					}
				} else {
					txLoggedInAFront.alpha = 1.0f - fTimer;
				}

				
			break;
				
			case 4:		// FADE B INTO FRONT
			
				if( 0.0f > fTimer)
				{
					iStep = 5;
					fTimer = 1.0f;
					

					iSponsorImageIndex++;
					if( iSponsorImageIndex > (_Sponsors.Count - 1))
					{
						iSponsorImageIndex = 0;
					}

					if( null != _Sponsors[iSponsorImageIndex].logo)
					{
						txLoggedInBBack.mainTexture	= _Sponsors[iSponsorImageIndex].logo;
					}
				} else {
					txLoggedInBFront.alpha	= 1.0f - fTimer;
				}
			break;
			
			
			case 5:		// PAUSE FOR A WHILE
				if( 0.0f > fTimer)
				{
					iStep = 0;
					fTimer = 1.0f;
				}
			break;
			
			}
			
		}
		
		// Keeps the submit button and confirm-field colour current as the user types, since the
		// per-field input handlers are empty.
		if( true == pnlSignUp.activeInHierarchy)
		{
			ValidateSignupInfo();
		}
	}
}
