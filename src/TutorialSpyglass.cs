/*
 * Runs a tutorial overlay that teaches the FreeFloat power-up. Trigger moves through steps: step 0
 * loads an intro tutorial whose dismiss callback calls Trigger again, and step 1 pauses time,
 * makes sure the power-up is available and stocked, limits the HUD and player input, shows a hand
 * pointer and subscribes to PowerUpManager.PowerupTriggerEvent. PowerupTriggered lifts those
 * limits once FreeFloat fires while the overlay is waiting. ResetStep and OnDestroy remove the
 * subscription, and SetupSides mirrors the overlay to match the D-pad side.
 */
using UnityEngine;

public sealed class TutorialSpyglass : TutorialOverlay
{
	public UISprite			HandDown;
	public UILabel			Instructions;
	private bool			_waitingForPowerup = false;
	
	protected override void Start()
	{
		base.Start();
		
		// Mirrors the layout from the game's current D-pad setting before any step runs.
		SetupSides( Controller.GetInstance().GetGameController().DPadOnLeft );
		HandDown.gameObject.SetActive(false);
		_waitingForPowerup = false;
	}
	
	public override void ResetStep()
	{
		base.ResetStep();
		HandDown.gameObject.SetActive(false);
		_waitingForPowerup = false;
		// Removing the handler here keeps a stale subscription from reacting after a reset;
		// removing a handler that was never added leaves a C# event unchanged.
		PowerUpManager.PowerupTriggerEvent -= PowerupTriggered;
	}
	
	public override void Trigger()
	{
		if(GameController.GetInstance().StopTime == false)
		{
			if( step == 0 )
			{
				// The dismiss callback calls Trigger, so closing the intro runs step 1.
				UIController.GetInstance().LoadTutorial("Tutorial Spyglass Intro", new UIController.OnDismissTutorial(this.OnDismissTutorial));
			}
			else if( step == 1 )
			{
				Controller.GetInstance().PauseTime();
				
				//Make sure player has the needed powerup.
				Inventory playerInventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
				// The power-up is made available if it is not yet, and an item is added when the
				// inventory holds none.
				if(!GameController.GetInstance().GetPowerUpManager().IsAvailable(TileId.FreeFloat))
				{
					GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.FreeFloat);
				}
				if(playerInventory.GetItemCount(TileId.FreeFloat) < 1)
				{
					playerInventory.AddItem(TileId.FreeFloat, 1);
				}
				//Update powerup & disable.
				GameController.GetInstance().RefreshPowerUps();
				// Only the first flag is true here; PowerupTriggered later passes true for all
				// four.
				GameController.GetInstance().EnablePowerUpsInHUD(true,false,false,false);
				
				//Listen to HUD powerup triggered event
				PowerUpManager.PowerupTriggerEvent += PowerupTriggered;
				
				//Show the hand
				HandDown.gameObject.SetActive(true);
				
				//Mask out input
				GameController.GetInstance().GetPlayer().IgnoreInputsExcept(TilePlayer.InputMask.SPYGLASS);
				
				// This flag gates PowerupTriggered, so power-up events from before this step are
				// ignored.
				_waitingForPowerup = true;
			}
		}
		
		// The step advances on every call, even while StopTime is set, so a third call runs
		// neither branch.
		step++;
	}

	public void PowerupTriggered(TileId powerupType)
	{
		if(_waitingForPowerup && powerupType == TileId.FreeFloat)
		{
			//Hide hand
			HandDown.gameObject.SetActive(false);
			
			//Reset player input
			GameController.GetInstance().GetPlayer().IgnoreInputs(TilePlayer.InputMask.NONE);
			
			//Reset powerups.
			GameController.GetInstance().EnablePowerUpsInHUD(true,true,true,true);
			
			_waitingForPowerup = false;
		}
	}	
	
	private void OnDismissTutorial()
	{
		this.Trigger();
	}

	private void OnDestroy()
	{
		// The event is static, so without this it would keep referring to the destroyed overlay.
		PowerUpManager.PowerupTriggerEvent -= PowerupTriggered;
	}

	public override void SetupForVirtualDPadControls(bool dpadOnLeft)
	{
		this.SetupSides(dpadOnLeft);
	}
	
	public override void SetupForSlideControls(bool dpadOnLeft)
	{
		this.SetupSides(dpadOnLeft);
	}
	
	private void SetupSides(bool dpadOnLeft)
	{
		Vector3 scale = Vector3.one;
		if(dpadOnLeft)
		{
			// An x scale of -1 mirrors horizontally; otherwise the unit scale is used.
			scale.x = -1;
		}
		gameObject.transform.localScale = scale;
		Instructions.gameObject.transform.localScale = scale;
	}
	
	public void Update()
	{
		// Update polls on every frame whatever the step, and consumes the press before firing
		// FreeFloat.
		if(InputCtrl.GetButtonDown("PowerupYellow"))
		{
			InputCtrl.Consume("PowerupYellow");
			GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.FreeFloat);
		}
	}
		
}
