/*
 * Teaches the Score2x power-up in two steps. At step 0, Trigger opens an intro popup whose dismiss
 * callback calls Trigger again. Step 1 pauses time, ensures a Score2x is available and in the
 * inventory, narrows the HUD and player inputs to it, shows a hand and subscribes to
 * PowerupTriggerEvent. PowerupTriggered restores inputs, HUD and time once a Score2x fires, and
 * ResetStep and OnDestroy unsubscribe.
 */
using UnityEngine;

public sealed class TutorialScore2x : TutorialOverlay
{	
	public UISprite HandDown;
	public UILabel Instructions;

	private bool _waitingForPowerup;
	
	protected override void Start()
	{
		base.Start();
		SetupSides(Controller.GetInstance().GetGameController().DPadOnLeft);
		
		HandDown.gameObject.SetActive(false);
		_waitingForPowerup = false;
	}
	
	public override void ResetStep()
	{
		base.ResetStep();
		
		HandDown.gameObject.SetActive(false);
		_waitingForPowerup = false;
		PowerUpManager.PowerupTriggerEvent -= PowerupTriggered;
	}
	
	public override void Trigger()
	{
		if( GameController.GetInstance().StopTime == false )
		{
			if( step == 0 )
			{
				UIController.GetInstance().LoadTutorial("Tutorial Score2x Intro",
					new UIController.OnDismissTutorial(OnDismissTutorial));
			}
			else if( step == 1 )
			{
				Controller.GetInstance().PauseTime();
				Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
				// Ensures one is usable: the power-up is made available if it is not yet, and the
				// inventory is topped up to at least one.
				if( (GameController.GetInstance().GetPowerUpManager().IsAvailable(TileId.Score2x)) == false )
				{
					GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.Score2x);
				}
				if( inventory.GetItemCount(TileId.Score2x) < 1 )
				{
					inventory.AddItem(TileId.Score2x, 1);
				}
				// If it was available, it may not have appeared in the HUD yet. RefreshPowerUps to guarentee its
				// presence in the HUD. If it was already active and in the HUD, nothing will happen.
				GameController.GetInstance().RefreshPowerUps();
				
				// Only the third of the four flags is true here; PowerupTriggered passes all four
				// as true to undo this.
				GameController.GetInstance().EnablePowerUpsInHUD(false, false, true, false);
				PowerUpManager.PowerupTriggerEvent += PowerupTriggered;
			
				HandDown.gameObject.SetActive(true);
			
				// Player input stays limited to the SCORE2X mask until PowerupTriggered calls
				// IgnoreInputs with NONE.
				GameController.GetInstance().GetPlayer().IgnoreInputsExcept(TilePlayer.InputMask.SCORE2X);
				_waitingForPowerup = true;
			}
		}
		step++;
	}

	public void PowerupTriggered(TileId powerupType)
	{
		// Other power-up types, and events arriving after the wait has ended, are ignored; the
		// handler stays subscribed until ResetStep or OnDestroy.
		if( _waitingForPowerup == true && powerupType == TileId.Score2x )
		{
			HandDown.gameObject.SetActive(false);
			
			GameController.GetInstance().GetPlayer().IgnoreInputs(TilePlayer.InputMask.NONE);
			GameController.GetInstance().EnablePowerUpsInHUD(true,true,true,true);
			
			Controller.GetInstance().ResumeTime();
			_waitingForPowerup = false;
		}
	}
	
	private void OnDismissTutorial()
	{
		Trigger();
	}

	private void OnDestroy()
	{
		PowerUpManager.PowerupTriggerEvent -= PowerupTriggered;
	}

	public override void SetupForVirtualDPadControls(bool dpadOnLeft)
	{
		SetupSides(dpadOnLeft);
	}
	
	public override void SetupForSlideControls(bool dpadOnLeft)
	{
		SetupSides(dpadOnLeft);
	}
	
	private void SetupSides(bool dpadOnLeft)
	{
		Vector3 scale = Vector3.one;
		// When dpadOnLeft is true, the overlay and Instructions both get scale (-1, 1, 1) and are
		// mirrored horizontally; otherwise both get (1, 1, 1).
		if( dpadOnLeft )
		{
			scale.x = -1.0f;
		}
		gameObject.transform.localScale = scale;
		
		Instructions.gameObject.transform.localScale = scale;
	}

	public void Update()
	{
		// The PowerupRed button fires Score2x on the player directly, whether or not the tutorial
		// is waiting.
		if( InputCtrl.GetButtonDown ("PowerupRed") == true  )
		{
			InputCtrl.Consume("PowerupRed");
			GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.Score2x);
		}
	}
}
