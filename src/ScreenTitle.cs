/*
 * Shows a promo from the sibling Advert object at start, moving on at once if none is shown,
 * otherwise when OnAdvertDone runs.
 */
using UnityEngine;
using System;

public sealed class ScreenTitle : ScreenBase
{
	#region Unity interface

	void Start()
	{
		scVars.bFadeInOnWorldSelect = true;

		if(!this.transform.parent.FindChild("Advert").GetComponent<ZalnotiaAds>().ShowPromo(false))
		{
			this.MoveForward(string.Empty);
		}
	}

	public override void OnNetworkError(string reason, Action callback)
	{
	}

	public void OnAdvertDone()
	{
		this.MoveForward(string.Empty);
	}

	#endregion
}
