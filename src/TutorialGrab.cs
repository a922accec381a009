/*
 * Walks the player through a dig-then-grab lesson in five steps driven by Trigger, with the step
 * counter kept in the TutorialOverlay base. Steps 0, 2 and 4 open popups through
 * UIController.LoadTutorial and pass OnDismissTutorial, which calls Trigger again. Steps 1 and 3
 * show hand sprites, instructions and a direction arrow, and record the player's tile. Update then
 * watches one wait flag each frame and hides everything once the player digs right or grabs left,
 * moves past the recorded tile that way, or 30 seconds pass.
 */
using UnityEngine;

public sealed class TutorialGrab : TutorialOverlay
{	
	public UISprite HandDown;
	public UISprite HandUp;
	public UILabel Instructions;
	public TutorialSlideOverlay Slide;
	public TutorialDpadOverlay Dpad;

	private const float	_delayTime = 30.0f;	// seconds
	/// <summary>
	/// Only step 1 sets _waitingForDig and only step 3 sets _waitingForGrab; Update tests the dig
	/// flag first, so if both were true only the dig check would run.
	/// </summary>
	private bool _waitingForDig;
	private bool _waitingForGrab;
	private bool _waitingForResult;
	/// <summary>
	/// This is an absolute Time.time deadline. A step started at Time.time 12.0 gets 42.0, and the
	/// hint hides on the first frame after 42.0.
	/// </summary>
	private float _delayFinish;
	private IntVector2 _triggerSpot;
	/// <summary>
	/// Latched: once the player's x passes the recorded tile in the step's direction, it stays true
	/// until the next step or a reset, even if the player walks back.
	/// </summary>
	private bool _movedAway;

	protected override void Start()
	{
		base.Start();
		SetupSides(Controller.GetInstance().GetGameController().DPadOnLeft);
		ResetHelper();
	}

	public override void ResetStep()
	{
		base.ResetStep();
		ResetHelper();
	}

	private void ResetHelper()
	{
		HandDown.gameObject.SetActive(false);
		HandUp.gameObject.SetActive(false);
		Instructions.gameObject.SetActive(false);
		Dpad.SetDirection(Vector2.zero);
		Slide.SetDirection(Vector2.zero);
		Dpad.Hide();
		Slide.Hide();
		_waitingForDig = false;
		_waitingForGrab = false;
		_movedAway = false;
	}

	/// <summary>
	/// step is read and then always incremented, also when StopTime is true; in that case the step
	/// shows nothing and is still used up. Steps above 4 only increment.
	/// </summary>
	public override void Trigger()
	{
		if( GameController.GetInstance().StopTime == false )
		{
			if( step == 0 )
			{
				UIController.GetInstance().LoadTutorial("Tutorial Dig Intro",
					new UIController.OnDismissTutorial(OnDismissTutorial));
			}
			else if( step == 1 )
			{
				_waitingForDig = true;
				_movedAway = false;
				// For example, if the player stands at x = 5 here, reaching x = 6 counts as having
				// moved right.
				_triggerSpot = GameController.GetInstance().GetPlayer().tileGridPosition;
				_delayFinish = Time.time + _delayTime;
				HandDown.gameObject.SetActive(true);
				HandUp.gameObject.SetActive(true);
				Instructions.gameObject.SetActive(true);
				Slide.SetDirection(Vector2.right);
				Dpad.SetDirection(Vector2.right);
			
				if( GameController.GetInstance().Controls == GameController.ControlsConfiguration.DPAD )
				{
					Dpad.Show();
					Slide.Hide();
				}
				else
				{
					Dpad.Hide();
					Slide.Show();
				}
			}
			else if( step == 2 )
			{
				UIController.GetInstance().LoadTutorial("Tutorial Grab Intro",
					new UIController.OnDismissTutorial(OnDismissTutorial));
			}
			else if( step == 3 )
			{
				HandDown.gameObject.SetActive(true);
				HandUp.gameObject.SetActive(true);
				Instructions.gameObject.SetActive(true);
				_waitingForGrab = true;
				_movedAway = false;
				Slide.SetDirection(-Vector2.right);
				Dpad.SetDirection(-Vector2.right);
			
				if( GameController.GetInstance().Controls == GameController.ControlsConfiguration.DPAD )
				{
					Dpad.Show();
					Slide.Hide();
				}
				else
				{
					Dpad.Hide();
					Slide.Show();
				}

				_triggerSpot = GameController.GetInstance().GetPlayer().tileGridPosition;
				_delayFinish = Time.time + _delayTime;
			}
			else if( step == 4 )
			{
				UIController.GetInstance().LoadTutorial("Tutorial Grab Outro",
					new UIController.OnDismissTutorial(OnDismissTutorial));
			}
		}
		step++;
	}

	private void Update()
	{
		if( _waitingForDig )
		{
			TilePlayer player = GameController.GetInstance().GetPlayer();
			
			if( player.tileGridPosition.x > _triggerSpot.x )
			{
				_movedAway = true;
			}

			// Success is an active grab with positive GrabAxis.x or a latched move to the right.
			// This branch and the timeout branch hide the same widgets and clear the flag, so the
			// hint ends at whichever comes first.
			if( (player.IsGrabbing() && player.GrabAxis.x > 0.0f) || _movedAway == true )
			{
				HandDown.gameObject.SetActive(false);
				HandUp.gameObject.SetActive(false);
				Instructions.gameObject.SetActive(false);
				Dpad.Hide();
				Slide.Hide();
				_waitingForDig = false;
			}
			else if( Time.time > _delayFinish )
			{
				HandDown.gameObject.SetActive(false);
				HandUp.gameObject.SetActive(false);
				Instructions.gameObject.SetActive(false);
				Dpad.Hide();
				Slide.Hide();
				_waitingForDig = false;
			}
		}
		else if( _waitingForGrab )
		{
			TilePlayer player = GameController.GetInstance().GetPlayer();
			
			if( player.tileGridPosition.x < _triggerSpot.x )
			{
				_movedAway = true;
			}
			
			// && binds tighter than ||, so this reads as (grabbing with negative GrabAxis.x) or
			// moved left, the mirror of the dig check.
			if( player.IsGrabbing() && player.GrabAxis.x < 0.0f  || _movedAway == true )
			{
				HandDown.gameObject.SetActive(false);
				HandUp.gameObject.SetActive(false);
				Instructions.gameObject.SetActive(false);
				Dpad.Hide();
				Slide.Hide();
				_waitingForGrab = false;
			}
			else if( Time.time > _delayFinish )
			{
				HandDown.gameObject.SetActive(false);
				HandUp.gameObject.SetActive(false);
				Instructions.gameObject.SetActive(false);
				Dpad.Hide();
				Slide.Hide();
				_waitingForGrab = false;
			}
		}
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
	
	/// <summary>
	/// Hands and instructions receive the negated flag, while Dpad and Slide receive dpadOnLeft
	/// itself, so the two groups are flipped opposite to each other.
	/// </summary>
	private void SetupSides(bool dpadOnLeft)
	{
		UIController.FlipWidget(HandDown.gameObject.GetComponent<UIWidget>(), !dpadOnLeft);
		
		UIController.FlipWidget(HandUp.gameObject.GetComponent<UIWidget>(), !dpadOnLeft);
		
		UIController.FlipWidget (Dpad.gameObject.GetComponent<UIWidget>(), dpadOnLeft);
		UIController.FlipWidget(Slide.gameObject.GetComponent<UIWidget>(), dpadOnLeft);
		
		UIController.FlipWidget(Instructions.gameObject.GetComponent<UIWidget>(), !dpadOnLeft);
	}

	private void OnDismissTutorial()
	{
		Trigger();
	}
}
