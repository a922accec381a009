/*
 * Shows a sequence of direction arrows on the Dpad or Slide overlay, one per step: right, down,
 * right, up, right. Start calls Trigger at once, so step 0 appears immediately, and ResetStep
 * zeroes the step and shows it again.
 */
using UnityEngine;

public sealed class TutorialSlide : TutorialOverlay
{
	public TutorialSlideOverlay Slide;
	public TutorialDpadOverlay Dpad;

	private Vector2 currentDirection;

	protected override void Start()
	{
		base.Start();
		SetupSides(Controller.GetInstance().GetGameController().DPadOnLeft);
		currentDirection = Vector2.zero;
		Trigger();
	}
	
	public override void ResetStep()
	{
		base.ResetStep();
		Trigger();
	}
	
	public override void Trigger()
	{
		if( GameController.GetInstance().StopTime == false )
		{
			// Both overlays are hidden first, and from step 5 on no direction is set, so they stay
			// hidden. When StopTime is true nothing changes, but step still advances.
			currentDirection = Vector2.zero;
			// Remove the current painting
			Slide.Hide();
			Dpad.Hide();	
			// Install a new one
			if( step == 0 )
			{
				currentDirection = Vector2.right;
			}
			else if( step == 1 )
			{
				currentDirection = -Vector2.up;
			}
			else if( step == 2 )
			{
				currentDirection = Vector2.right;				
			}
			else if( step == 3 )
			{
				currentDirection = Vector2.up;
			}
			else if( step == 4 )
			{
				currentDirection = Vector2.right;
			}

			if( currentDirection != Vector2.zero )
			{
				Dpad.SetDirection(currentDirection);
				Slide.SetDirection(currentDirection);
				if( GameController.GetInstance().Controls == GameController.ControlsConfiguration.DPAD )
				{
					Dpad.Show();
				}
				else
				{
					Slide.Show();
				}
			}
		}
		
		step++;
	}
	
	public override void SetupForVirtualDPadControls(bool dpadOnLeft)
	{
		Dpad.Show();
		Slide.Hide();
		SetupSides(dpadOnLeft);
	}
	
	public override void SetupForSlideControls(bool dpadOnLeft)
	{
		Dpad.Hide();
		Slide.Show();
		SetupSides(dpadOnLeft);
	}
	
	private void SetupSides(bool dpadOnLeft)
	{
		// Only the Dpad widget is flipped for the D-pad side.
		UIController.FlipWidget (Dpad.gameObject.GetComponent<UIWidget>(), dpadOnLeft);
	}
}
