/*
 * Runs the freeze (StopTime) tutorial as steps advanced by Trigger, which acts on the current step
 * and then increments it. Step 0 shows the intro popup. Step 1 pauses time, ensures a freeze is
 * available and stocked, restricts HUD and input to freeze, and waits. Step 2 shows the outro, and
 * dismissing it runs step 3, which repeats step 1's wait. PowerupTriggered ends each wait when a
 * freeze fires and detaches itself. The inventory is cached in Start, so Trigger's steps 1 and 3
 * need Start to have run first.
 */
using UnityEngine;

public sealed class TutorialFreeze : TutorialOverlay 
{
    private const float _resultDelayTime = 2.0f;
    public UISprite HandDown;
    public UILabel Instructions;
    private bool _waitingForPowerup;

	/// <summary>
	/// Cached once in Start from the scene path "/Inventory" and used to top up the freeze stock.
	/// </summary>
	private Inventory InventoryConnect;

	#region Mono
	override protected void Start()
    {
        base.Start();
        SetupSides(Controller.GetInstance().GetGameController().DPadOnLeft);
        HandDown.gameObject.SetActive(false);

        _waitingForPowerup = false;
		InventoryConnect = GameObject.Find("/Inventory").GetComponent<Inventory>();
    }
	#endregion // Mono

    public override void ResetStep()
    {
        base.ResetStep();
        HandDown.gameObject.SetActive(false);

        // Detaching here covers a reset that happens while a wait is still open.
        _waitingForPowerup = false;
        PowerUpManager.PowerupTriggerEvent -= PowerupTriggered;
    }

    public override void Trigger()
    {
        if (GameController.GetInstance().StopTime == false)
        {
            if (step == 0)
            {
                UIController.GetInstance().LoadTutorial("Tutorial Freeze Intro", new UIController.OnDismissTutorial(this.OnDismissTutorial));
            }
            else if (step == 1)
            {
                Controller.GetInstance().PauseTime();
				
                // Same stock rule as dynamite: the freeze is made available if it is not yet, and
                // the stock is topped up to at least 1.
                if (GameController.GetInstance().GetPowerUpManager().IsAvailable(TileId.StopTime) == false)
                {
                    GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.StopTime);
                }
                if (InventoryConnect.GetItemCount(TileId.StopTime) < 1)
                {
                    InventoryConnect.AddItem(TileId.StopTime, 1);
                }

                GameController.GetInstance().RefreshPowerUps();
                // Only the second HUD flag is on while waiting. PowerupTriggered later switches
                // all four back on.
                GameController.GetInstance().EnablePowerUpsInHUD(false, true, false, false);

                PowerUpManager.PowerupTriggerEvent += PowerupTriggered;
                this.HandDown.gameObject.SetActive(true);
                GameController.GetInstance().GetPlayer().IgnoreInputsExcept(TilePlayer.InputMask.FREEZE);
                _waitingForPowerup = true;
            }
            else if (step == 2)
            {
                UIController.GetInstance().LoadTutorial("Tutorial Freeze Outro", new UIController.OnDismissTutorial(this.OnDismissTutorial));
            }
            else if (step == 3)
            {
                // Reached when the outro popup is dismissed. It redoes the same stock and input
                // setup as step 1 so the freeze is used a second time.
                Controller.GetInstance().PauseTime();

                if (GameController.GetInstance().GetPowerUpManager().IsAvailable(TileId.StopTime) == false)
                {
                    GameController.GetInstance().GetPowerUpManager().MakeAvailable(TileId.StopTime);
                }
                if (InventoryConnect.GetItemCount(TileId.StopTime) < 1)
                {
                    InventoryConnect.AddItem(TileId.StopTime, 1);
                }

                GameController.GetInstance().RefreshPowerUps();
                GameController.GetInstance().EnablePowerUpsInHUD(false, true, false, false);

                // Each waiting step subscribes again; PowerupTriggered unsubscribes once the wait
                // is over, so the handler is attached once.
                PowerUpManager.PowerupTriggerEvent += PowerupTriggered;
                this.HandDown.gameObject.SetActive(true);
                GameController.GetInstance().GetPlayer().IgnoreInputsExcept(TilePlayer.InputMask.FREEZE);
                _waitingForPowerup = true;
            }
        }

        // The step advances even when StopTime blocked the action, so that step's action is
        // skipped. After step 3 the count goes to 4, and later calls only increment it.
        step++;
    }

    public void PowerupTriggered(TileId powerupType)
    {
        // The wait ends only on a StopTime event while waiting. Other power-up types leave the
        // restrictions in place.
        if (_waitingForPowerup && powerupType == TileId.StopTime)
        {
            HandDown.gameObject.SetActive(false);
			GameController.GetInstance().GetPlayer().IgnoreInputs(TilePlayer.InputMask.NONE);
            GameController.GetInstance().EnablePowerUpsInHUD(true, true, true, true);

            Controller.GetInstance().ResumeTime();
            _waitingForPowerup = false;
            PowerUpManager.PowerupTriggerEvent -= PowerupTriggered;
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
    /// them horizontally.
    /// </summary>
    private void SetupSides(bool dpadOnLeft)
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
	/// The "PowerupBlue" button is consumed and fires the freeze on the player in every frame it is
	/// pressed, whatever the step.
	/// </summary>
	public void Update()
    {
		if(InputCtrl.GetButtonDown("PowerupBlue"))
		{
			InputCtrl.Consume("PowerupBlue");
			GameController.GetInstance().GetPlayer().TriggerPowerup(TileId.StopTime);
		}
	}
	#endregion // Mono
}
