/*
 * Shows the friends' leaderboard for the current level next to a Facebook login flow.
 * InitFriendPanel chooses the offline, connecting or online sub-panel from the network state and
 * the scFacebook session. On its first online call it also creates one card per friend under the
 * scroll grid. The ActionFB methods move between the login prompt, its confirmation window and the
 * connecting panel, pushing and popping input focus in pairs. Update scrolls the clipped list by
 * joystick, polls once a second during a login, and calls InitFriendPanel again once enough
 * friends are known or the session is lost.
 */
using UnityEngine;

public sealed class scFriendPanel : ScreenBase
{
	//**************************
	public GameObject goPanelOffline;
	public GameObject goPanelConnect;
	public GameObject goPanelConfirm;
	public GameObject goPanelOnline;
	public JoystickNav navPlay;
	public GameObject goFriendPrefab;
	/// <summary>
	/// Filled only on the first online InitFriendPanel call; later calls keep these cards and only
	/// reposition the grid.
	/// </summary>
	private GameObject[] goFriendPanels;
	private GameObject[] goFriendOrder;
	public UIGrid grScrollContent;
	public GameObject goLeftArrow;
	public GameObject goRightArrow;
	public GameObject goJoypad;
	public Transform trInviteButton;
	public UISprite spScrollBkgnd;
	public UIPanel pnFriendContent;
	/// <summary>
	/// Set only in the online branch of InitFriendPanel; Update's joystick scrolling reads it.
	/// </summary>
	private bool bUsesJoystick;
	
	private scFacebook scFacebookConnect;
	private bool bFacebookIsLoggingIn = false;
	/// <summary>
	/// Starts at 0, so the first poll runs on the first Update after a confirmed login; each poll
	/// then resets it to one second.
	/// </summary>
	private float fFacebookLoginTimer = 0f;
	
	public GameObject goIncentive;
	public UILabel lbIncentive;
	public GameObject goIncentivePopup;
	public UILabel lbIncentivePopup;

	/// <summary>
	/// When true, a logged-out session shows the connecting panel instead of the offline prompt.
	/// </summary>
	public bool bTryToConnectImmediately = false;

	//**************************
	public void InitFriendPanel(int iScore = 0)
	{
		// Everything is hidden first, so only the branches below turn panels back on.
		goPanelOffline.SetActive(false);
		goPanelConnect.SetActive(false);
		goPanelOnline.SetActive(false);
		goLeftArrow.SetActive(false);
		goRightArrow.SetActive(false);
		if (scNetConnetced.GetState())
		{
			scFacebookConnect = GameObject.Find("/Social").GetComponent<scFacebook>();

			// The leaderboard is requested on every call, and the friend count and list used below
			// are read from scFacebook afterwards.
			scFacebookConnect.FBGetLeaderboard(Controller.GetInstance().GetCave(),Controller.GetInstance().GetLevelName());

			lbIncentive.text = Localization.Get("STR_MISC_PLUS") + scVars.iIncentiveFacebook.ToString();
			lbIncentivePopup.text = lbIncentive.text;
			goIncentive.SetActive(scFacebookConnect.ShowIncentive());
			goIncentivePopup.SetActive(scFacebookConnect.ShowIncentive());
			
			if (scFacebookConnect.bIsLoggingIn)
			{
				goPanelConnect.SetActive(true);
			}
			if (!scFacebookConnect.bFacebookSessionIsLoggedIn)
			{
				if (bTryToConnectImmediately == true)
				{
					goPanelConnect.SetActive(true);
				}
				else
				{
					goPanelOffline.SetActive(true);
				}
			}
			else
			{
				goPanelOnline.SetActive(true);
				if (goFriendPanels == null)
				{
					goFriendPanels = new GameObject[scFacebookConnect.iFacebookFriendCount];
					// Each card is 140 units wide, so 12 friends give a width of 1680, which
					// Update uses as the scroll extent.
					spScrollBkgnd.width = 140 * scFacebookConnect.iFacebookFriendCount;
					for (int i = 0; i < goFriendPanels.Length; i++)
					{
						goFriendPanels[i]=NGUITools.AddChild(grScrollContent.gameObject, goFriendPrefab);
						goFriendPanels[i].SetActive(true);
						goFriendPanels[i].name = "F" + i.ToString();
						// Only the text before the first space is shown; a name without spaces is
						// shown whole.
						goFriendPanels[i].transform.FindChild("lbName").GetComponent<UILabel>().text=scFacebookConnect.aFacebookFriendList[i].sName.Split(' ')[0];
						goFriendPanels[i].transform.FindChild("lbRank").GetComponent<UILabel>().text=scFacebookConnect.aFacebookFriendList[i].iRank.ToString();
						// The "0,0" format inserts group separators and keeps at least two digits,
						// so 12345 shows as "12,345" under a comma-grouping culture and 5 shows as
						// "05".
						goFriendPanels[i].transform.FindChild("lbScore").GetComponent<UILabel>().text=scFacebookConnect.aFacebookFriendList[i].iScore.ToString("0,0");
						goFriendPanels[i].transform.FindChild("txFriend").GetComponent<UITexture>().mainTexture=scFacebookConnect.aFacebookFriendList[i].tMugshot;
						goFriendPanels[i].transform.FindChild("lbMe").GetComponent<UILabel>().text=scFacebookConnect.aFacebookFriendList[i].sName.Split(' ')[0];
						// The "me" label and sprite appear only on the player's own card.
						goFriendPanels[i].transform.FindChild("lbMe").gameObject.SetActive(scFacebookConnect.aFacebookFriendList[i].bIsMe);
						goFriendPanels[i].transform.FindChild("spMe").gameObject.SetActive(scFacebookConnect.aFacebookFriendList[i].bIsMe);
					}
				}
				grScrollContent.Reposition();
				
				bUsesJoystick = InputCtrl.IsJoystickConnected();
				goJoypad.SetActive(bUsesJoystick);
			}
		}
		else
		{
			// Without a network the whole panel is deactivated, which also stops its Update.
			gameObject.SetActive(false);
		}
	}
	//**************************
	private void ActionFBLogin()
	{
		goPanelConfirm.SetActive(true);
		// The focus pushed here is popped again by both ActionFBLoginConfirm and
		// ActionFBLoginCancel.
		InputCtrl.PushWindowFocus(goPanelConfirm.transform);
		goPanelOffline.SetActive(false);
		goPanelOnline.SetActive(false);
	}
	//**************************
	private void ActionFBLoginConfirm()
	{
		InputCtrl.PopWindowFocus(goPanelConfirm.transform);
		goPanelConfirm.SetActive(false);
		goPanelConnect.SetActive(true);
		scFacebookConnect.FBLogin();
		if (null != navPlay)
		{
			navPlay.Activate();
		}
		// Starts the once-a-second polling in Update.
		bFacebookIsLoggingIn = true;
	}
	//**************************
	private void ActionFBLoginCancel()
	{
		InputCtrl.PopWindowFocus(goPanelConfirm.transform);
		goPanelConfirm.SetActive(false);
		goPanelOffline.SetActive(true);
		if (null != navPlay)
		{
			navPlay.Activate();
		}
	}
	//**************************
	private void ActionFBInvite()
	{
		scFacebookConnect.FBInviteFriends();
		navPlay.Activate();
	}
	//**************************
	private void Update ()
	{
		if (bUsesJoystick)
		{
			if (InputCtrl.GetButton("ScrollLeft") && !InputCtrl.GetButton("ScrollRight"))
			{
				float fXOff = pnFriendContent.clipOffset.x;
				// Scrolls at 1200 units per second on unscaled time, so it still moves while the
				// time scale is zero, and stops at offset 0.
				fXOff-= 1200f * Time.unscaledDeltaTime;
				if (0f > fXOff)
				{
					fXOff = 0f;
				}
				pnFriendContent.clipOffset = new Vector2(fXOff, 0f);
				// The panel is moved by the negated clip offset, so the content stays in place on
				// screen while the visible window slides over it.
				pnFriendContent.transform.localPosition = new Vector3(-fXOff, 0f, 0f);
			}
			else if (!InputCtrl.GetButton("ScrollLeft") && InputCtrl.GetButton("ScrollRight"))
			{
				float fXOff = pnFriendContent.clipOffset.x;
				fXOff+= 1200f * Time.unscaledDeltaTime;
				// With a width of 1680 the offset stops at 1340.
				float fMax = spScrollBkgnd.width - 340;
				if (fMax < fXOff)
				{
					fXOff = fMax;
				}
				pnFriendContent.clipOffset = new Vector2(fXOff, 0f);
				pnFriendContent.transform.localPosition = new Vector3(-fXOff, 0f, 0f);
			}
		}
		if (bFacebookIsLoggingIn)
		{
			fFacebookLoginTimer-= Time.unscaledDeltaTime;
			if (0f > fFacebookLoginTimer)
			{
				fFacebookLoginTimer = 1f;
				if (!scFacebookConnect.bIsLoggingIn && scFacebookConnect.bFacebookSessionIsLoggedIn)
				{
					scFacebookConnect.FBGetLeaderboard(Controller.GetInstance().GetCave(),Controller.GetInstance().GetLevelName());
					// The panel is rebuilt and polling stops only when more than nine friends are
					// known; otherwise the leaderboard is requested again each second.
					if (9 < scFacebookConnect.iFacebookFriendCount)
					{
						InitFriendPanel();
						bFacebookIsLoggingIn = false;
					}
				}
			}
		}
		else if (goPanelOnline.activeInHierarchy)
		{
			float fXOff = pnFriendContent.clipOffset.x;
			// The left arrow shows once the list is scrolled past 90. The right arrow shows while
			// the offset is below width minus 450, so at width 1680 it hides from 1230 on.
			goLeftArrow.SetActive(90 < fXOff);
			goRightArrow.SetActive((spScrollBkgnd.width-450) > fXOff);
			if (!scFacebookConnect.bFacebookSessionIsLoggedIn)
			{
				InitFriendPanel();
			}
		}
	}
}
