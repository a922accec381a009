/*
 * Runs the dynamite tutorial as a sequence of steps advanced by Trigger, which acts on the current
 * step and then increments it. Steps 0 and 2 open intro and outro popups whose dismissal calls
 * Trigger again. Step 1 pauses time, makes sure dynamite is available and in stock, limits the HUD
 * and player input to dynamite, and waits. PowerupTriggered ends that wait when dynamite fires,
 * restoring inputs and time. ResetStep and OnDestroy detach the event handler.
 */
using UnityEngine;

public sealed class TutorialDynamite : TutorialOverlay
{
    public UISprite HandDown;
    public UILabel Instructions;
    /// <summary>
    /// True only from step 1's setup until the first dynamite event that follows.
    /// </summary>
    private bool _waitingForPowerup;


	#region Mono
	override protected void Start()
    {
        base.Start();
        SetupSides(Controller.GetInstance().GetGameController().DPadOnLeft);
        HideHand(HandDown.gameObject);

        _waitingForPowerup = false;
    }
	#endregion // Mono

    public override void ResetStep()
    {
        base.ResetStep();
        HideHand(HandDown.gameObject);

        _waitingForPowerup = false;
        // Detaching here stops a reset tutorial from reacting to power-ups. Removing a handler
        // that is not attached has no effect.
        PowerUpManager.PowerupTriggerEvent -= PowerupTriggered;
    }
	
    public override void Trigger()
    {
        if (GameController.GetInstance().StopTime == false)
        {
            if (step == 0)
            {
                UIController.GetInstance().LoadTutorial("Tutorial Dynamite Intro", new UIController.OnDismissTutorial(this.OnDismissTutorial));
            }
            else if (step == 1)
            {
                Controller.GetInstance().PauseTime();

                Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();

                // This makes sure there is dynamite to use: the power-up is made available if it
                // is not yet, and the stock is topped up to at least 1.
                if (GameController.GetInstance().GetPowerUpManager().IsAvailable(TileId.Dynamite) == false)
                {
                    GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.Dynamite);
                }
                if (inventory.GetItemCount(TileId.Dynamite) < 1)
                {
                    inventory.AddItem(TileId.Dynamite, 1);
                }

                GameController.GetInstance().RefreshPowerUps();
                // Only the fourth HUD flag is on during the wait. PowerupTriggered later switches
                // all four back on.
                GameController.GetInstance().EnablePowerUpsInHUD(false, false, false, true);

                ShowHand(HandDown.gameObject);

                // The handler stays subscribed after it fires, until a reset or destroy. The
                // _waitingForPowerup flag keeps later events from doing anything.
                PowerUpManager.PowerupTriggerEvent += PowerupTriggered;
                GameController.GetInstance().GetPlayer().IgnoreInputsExcept(TilePlayer.InputMask.DYNAMITE);
                _waitingForPowerup = true;
            }
            else if (step == 2)
            {
                UIController.GetInstance().LoadTutorial("Tutorial Dynamite Outro", new UIController.OnDismissTutorial(this.OnDismissTutorial));
            }
        }

        // The step advances even when StopTime blocked the action, so that step's action is
        // skipped. Dismissing the outro calls Trigger at step 3, which matches no branch and only
        // moves on to 4.
        step++;
    }

	public void PowerupTriggered(TileId powerupType)
    {
        // Both checks are needed: other power-up types, and dynamite events after the wait ended,
        // are ignored.
        if ( _waitingForPowerup && powerupType == TileId.Dynamite )
        {
            HideHand(HandDown.gameObject);
            GameController.GetInstance().EnablePowerUpsInHUD(true, true, true, true);
            GameController.GetInstance().GetPlayer().IgnoreInputs(TilePlayer.InputMask.NONE);
            _waitingForPowerup = false;

            Controller.GetInstance().ResumeTime();
        }
    }

    void OnDismissTutorial()
    {
        this.Trigger();
    }

    void OnDestroy()
    {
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

    /// <summary>
    /// With the D-pad on the left, the overlay and the instructions both get x scale -1 to mirror
    /// them horizontally. Otherwise both are reset to scale one.
    /// </summary>
    private void SetupSides( bool dpadOnLeft )
    {
        Vector3 tutorialScale = Vector3.one;
        if (dpadOnLeft)
        {
            tutorialScale.x = -1;
        }

        this.gameObject.transform.localScale = tutorialScale;
        this.Instructions.gameObject.transform.localScale = tutorialScale;
    }

	#region Mono
	/// <summary>
	/// The "PowerupGreen" button is consumed and fires dynamite on the player in every frame it is
	/// pressed, whatever the step.
	/// </summary>
	public void Update()
    {
		if(InputCtrl.GetButtonDown("PowerupGreen"))
		{
			InputCtrl.Consume("PowerupGreen");
			GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.Dynamite);
		}
	}
	#endregion // Mono
}
