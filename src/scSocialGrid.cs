/*
 * Shows the Facebook and Twitter buttons of a social panel, each with a login spinner, a login
 * tick and an incentive badge. Start reads the incentive amounts from scVars and hides both
 * buttons when offline. Update then polls the connection and login flags every frame and toggles
 * each object to match. The popups open through the private Action methods, and
 * SocialPanelAddOverrides passes extra objects to the Twitter popup.
 */
using UnityEngine;

public sealed class scSocialGrid : MonoBehaviour
{
	private scFacebook scFacebookConnect;
	
	public GameObject	goFacebook;
	public GameObject	goTwitter;
	
	public GameObject	goFacebookSpin;
	public GameObject	goFacebookCheck;
	public GameObject	goFacebookIncent;
	public UILabel		lbFacebookIncent;
	
	public GameObject	goTwitterSpin;
	public GameObject	goTwitterCheck;
	public GameObject	goTwitterIncent;
	public UILabel		lbTwitterIncent;
	
	public scFacebookPopup scPopupFacebook;
	public scTwitterPopup scPopupTwitter;
	
	void Start()
	{
		// Needs a root object named Social with an scFacebook component; if Find returns null,
		// GetComponent throws.
		scFacebookConnect = GameObject.Find("/Social").GetComponent<scFacebook>();
		
		// set incentive
		goFacebookIncent.SetActive(scFacebookConnect.ShowIncentive());
		// The label is the localized plus text followed by the amount, such as "+50" when the
		// string is "+" and the incentive is 50.
		lbFacebookIncent.text = Localization.Get("STR_MISC_PLUS") + scVars.iIncentiveFacebook.ToString();
		
		goTwitterIncent.SetActive(scTwitter.ShowLoginIncentive());
		lbTwitterIncent.text = Localization.Get("STR_MISC_PLUS") + scVars.iIncentiveTwitter.ToString();
		
		// hide fb and twit
		if (false == scNetConnetced.GetState())
		{
			goFacebook.SetActive(false);
			goTwitter.SetActive(false);
		}
	}
	
	public void SocialPanelAddOverrides(GameObject goOverride1, GameObject goOverride2 = null, GameObject goOverride3 = null)
	{
		// Only non-null arguments replace an override, so a call that omits one keeps the earlier
		// value; all three go to the Twitter popup.
		if (null != goOverride1)
		{
			scPopupTwitter.goShowObjectOverride1 = goOverride1;
		}

		if (null != goOverride2)
		{
			scPopupTwitter.goShowObjectOverride2 = goOverride2;
		}

		if (null != goOverride3)
		{
			scPopupTwitter.goShowObjectOverride3 = goOverride3;
		}
	}
	
	public bool SocialPanelIsActive()
	{
		return scPopupFacebook.gameObject.activeInHierarchy || scPopupTwitter.gameObject.activeInHierarchy;
	}
	
	private void ActionPopupFacebook()
	{
		if (false == scPopupFacebook.gameObject.activeInHierarchy)
		{
			scPopupFacebook.SetPopupActive(true, true);
		}
	}
	
	private void ActionPopupTwitter()
	{
		if (false == scPopupTwitter.gameObject.activeInHierarchy)
		{
			scPopupTwitter.SetPopupActive(true);
		}
	}

	void Update()
	{
		// Each toggle checks activeInHierarchy first, so SetActive is called only when the state
		// differs. Once a login is seen, the incentive badge is hidden and nothing here shows it
		// again.
		if (scNetConnetced.GetState())
		{
			goFacebook.SetActive(true);
			goTwitter.SetActive(true);
			
			// social spinner
			if (scFacebookConnect.bIsLoggingIn)
			{
				if (false == goFacebookSpin.activeInHierarchy)
				{
					goFacebookSpin.SetActive(true);
				}
			}
			else
			{
				if (true == goFacebookSpin.activeInHierarchy)
				{
					goFacebookSpin.SetActive(false);
				}
			}
			
			// facebook ticked
			if (scFacebookConnect.bFacebookSessionIsLoggedIn)
			{
				if (false == goFacebookCheck.activeInHierarchy)
				{
					goFacebookCheck.SetActive(true);
				}
				
				if (true == goFacebookIncent.activeInHierarchy)
				{
					goFacebookIncent.SetActive(false);
				}
			}
			else
			{
				if (true == goFacebookCheck.activeInHierarchy)
				{
					goFacebookCheck.SetActive(false);
				}
			}
			
			// social spinner
			if (scTwitter.bTwitterIsLoggingIn)
			{
				if (false == goTwitterSpin.activeInHierarchy)
				{
					goTwitterSpin.SetActive(true);
				}
			}
			else
			{
				if (true == goTwitterSpin.activeInHierarchy)
				{
					goTwitterSpin.SetActive(false);
				}
			}
			
			// twitter ticked
			if (scTwitter.bTwitterIsLoggedIn)
			{
				if (false == goTwitterCheck.activeInHierarchy)
				{
					goTwitterCheck.SetActive(true);
				}
				
				if (true == goTwitterIncent.activeInHierarchy)
				{
					goTwitterIncent.SetActive(false);
				}
			}
			else
			{
				if (true == goTwitterCheck.activeInHierarchy)
				{
					goTwitterCheck.SetActive(false);
				}
			}
		}
		else
		{
			goFacebook.SetActive(false);
			goTwitter.SetActive(false);
		}
	}
}
