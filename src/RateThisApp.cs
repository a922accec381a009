/*
 * Buttons forward to RateThisAppManager, and the back button counts as "later"; its subscription
 * is removed on destroy.
 */
using UnityEngine;

public sealed class RateThisApp : ScreenBase
{
	void Start()
	{
		InputCtrl.backPressedEvent += ActionBack;
	}

	public void ActionRate()
	{
		RateThisAppManager.RateThisApp();
	}

	public void ActionBack()
	{
		ActionLater();
	}

	public void ActionLater()
	{
		RateThisAppManager.RemindLater();
	}

	public void ActionNever()
	{
		RateThisAppManager.DontAskAgain();
	}
	
	void OnDestroy()
	{
		InputCtrl.backPressedEvent -= ActionBack;		
	}
}
