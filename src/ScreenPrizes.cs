/*
 * Shows the prizes screen: logs a screen event, then goes back on the back event or forward to the
 * store.
 */
using UnityEngine;

public sealed class ScreenPrizes : ScreenBase
{
	public ScreenPrizes()
	{
	}
	void Start()
	{
		scGameAnalytics.GAnaEventWithTimeElapsed( "screen:prize" );
		InputCtrl.backPressedEvent += ActionBack;
	}
	
	public void ActionBack()
	{
		MoveBackward();
	}
	
	public void ActionStore()
	{
		MoveForward("store");
	}
	
	void OnDestroy()
	{
		InputCtrl.backPressedEvent -= ActionBack;
	}
}
