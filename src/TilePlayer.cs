/*
 * Drives the player tile on the grid. Each frame ResolveInput gathers touch, virtual d-pad and
 * controller input and reduces it to one cardinal direction, stored as either a move axis or a
 * grab axis. OnResolveTilePosition then turns that into a new grid position, or into grab calls on
 * the neighbouring tile, and OnAnimateTileFinish feeds the same fields to the Animator. The class
 * also scores diamonds with a time-limited combo, spends inventory powerups and counts them for
 * analytics at ExitLevel. Once the player has been still for three seconds with no legal move, it
 * asks for a hint.
 */
using UnityEngine;

public sealed class TileScore2x : TilePowerup
{
    protected override void Start()
    {
        base.Start();
        def = new Score2x();
    }
}

public sealed class TilePlayer : TileDynamic
{
	/// <summary>
	/// Slide tuning values. The deadzone and size values are fractions of the shorter screen side,
	/// and CalculateTouchControlSizeForScreenSize scales them again by touchScale. SlideDragSpeed
	/// is the fraction of the drag radius that the touch anchor is pulled toward the finger each
	/// frame it is outside that radius.
	/// </summary>
	public const float SlideDragSpeed 			= 0.2f;
	public const float SlideDeadzoneWhileMoving = 0.2f;
	public const float SlideDeadzone			= 0.01f;
	public const float SlideSize			    = 0.02f;
	public const float ThumbDelta				= 0.13f;
	
	private string DieSound = "DE_Default/SFX/DE_Die_002";
	
	/// <summary>
	/// The combo counter picks the index into this array, capped at the last entry. The array
	/// length is also passed as maxBonus to the score bubble.
	/// </summary>
	private string[] CollectSoundClips = {
		"DE_Default/SFX/DE_PickUp_Simple007-03",
		"DE_Default/SFX/DE_PickUp_Simple007-04",
		"DE_Default/SFX/DE_PickUp_Simple007-05",
		"DE_Default/SFX/DE_PickUp_Simple007-06",
		"DE_Default/SFX/DE_PickUp_Simple007-M001",
		"DE_Default/SFX/DE_PickUp_Simple007-M002"
	};
	
	
	
	/// <summary>
	/// On a screen whose diagonal is under 5 inches this stays 1. Otherwise it becomes 5 divided by
	/// the diagonal, but never less than 0.33.
	/// </summary>
	public float touchScale = 1.0f;
	
	private const float _idleStateMin = 2.0f;
	private const float _idleStateMax = 5.0f;
	
	private const float _timeToWaitForHint = 3.0f;
	
	private ScreenHUD scHUDConnect;
	
	/// <summary>
	/// Diamond combo counter. It goes back to 0 when more than one second passes between pickups,
	/// and it never climbs past WorldInfo.maxDiamondCombo.
	/// </summary>
	private int CollectionExcitement = 0;
	
	private float _dragSpeed = SlideDragSpeed;
	private float _lastCollectionTime;
	
	private float touchDeadzoneWhileMoving			= SlideDeadzoneWhileMoving;
	private float touchDeadzone						= SlideDeadzone;
	
	/// <summary>
	/// Awake overwrites this and touchThumbDelta through CalculateTouchControlSizeForScreenSize, so
	/// values set in the inspector do not survive.
	/// </summary>
	public float touchControlScreenSize				= 0.13f;
	public float touchThumbDelta					= 0.02f;
	
	/// <summary>
	/// Anchor of the slide gesture in screen pixels. It is set where the finger first presses and
	/// is then dragged along behind the finger.
	/// </summary>
	private Vector2 _touchStart						= Vector2.zero;
	
	
	private Animator Anim;
	
	// idle state change
	private float _idleStateChangeTime = 0.0f;
	
	// vfx
	public GameObject Score2xVFX;
	
	public GameObject DynamiteTriggerVFX;
	public GameObject FreezeTriggerVFX;
	public GameObject Score2xTriggerVFX;
	public GameObject FreeFloatTriggerVFX;
	
	public GameObject GrabIndicator;
	
	public ParticleSystem ptScore2xCountdown;
	public ParticleSystem ptFreezeCountdown;
	public ParticleSystem ptImmuneCountdown;
	
	private bool _grabAnimTrigger = false;
	
	
	
	private Vector2 _inputMoveAxis = Vector2.zero;
	/// <summary>
	/// Snapshot of _inputMoveAxis, exposed as MoveAxis. OnResolveTilePosition takes it only when
	/// MOVE is not masked.
	/// </summary>
	private Vector2 _stableMoveAxis = Vector2.zero;
	
	// we select between grab input and move input by using grab
	private Vector2 _grabMoveAxis	= Vector2.zero;
	
#region input
	public Vector2 GrabAxis 		{ get { return _grabMoveAxis; } } // reflects the grab direction from input
	public Vector2 MoveAxis 		{ get { return _stableMoveAxis; } }
	
	public Vector2 TouchStart 		{ get { return _touchStart; } }
	
	public Vector2 TouchDirection 		{ get { return _touchDirection; } }
	
	
	/// <summary>
	/// Last cardinal direction the slide produced. It is cleared to zero on each new press.
	/// </summary>
	private Vector2 _touchDirection						= Vector2.zero;
	
	private GameObject _skin;
	
	// Stats
	private int _UsedPUDynamite;
	/// <summary>
	/// Powerup use counters. TriggerPowerup raises them and ExitLevel reports them.
	/// </summary>
	private int _UsedPUScore;
	private int _UsedPUFreeze;
	private int _UsedPUSpyglass;
#endregion
	
	// for movement, we look at getting the input and parsing it, then we store it in this var
	// we have a second stable move axis that we can fetch at the end of the frame for visual animations
	
#region player logic
	
	private uint			_inputMask;
	private float			_lastMoveTime;
	private bool			_shownHint;
	
	private bool			_touching = false;
	
	/// <summary>
	/// Replaces the whole mask. A set bit blocks its input: MOVE is checked in
	/// OnResolveTilePosition, and the powerup bits are checked in ResolveControllerInput.
	/// </summary>
	public void IgnoreInputs(InputMask ignore) 
		{ _inputMask = (uint)ignore;						}
	/// <summary>
	/// Starts from all six bits and subtracts the exception. For bits in this set, that clears
	/// them: passing MOVE leaves 0x3E, so everything but movement is blocked.
	/// </summary>
	public void IgnoreInputsExcept(InputMask exception) 
		{ _inputMask = (uint)(InputMask.MOVE | InputMask.GRAB | InputMask.SPYGLASS | InputMask.FREEZE | InputMask.SCORE2X | InputMask.DYNAMITE);
		  _inputMask -= (uint)exception;					}
	public bool Touching { get { return _touching; }			}
	
	/// <summary>
	/// Flags enum, so its values combine with bitwise OR into the uint mask.
	/// </summary>
	[System.Flags]
	public enum InputMask : uint 
	{ 
		NONE 		= 0x00000000, 
		MOVE		= 0x00000001,
		GRAB		= 0x00000002,
		SPYGLASS 	= 0x00000004,
		FREEZE		= 0x00000008,
		SCORE2X		= 0x00000010,
		DYNAMITE	= 0x00000020,
	}
	
#endregion
	
	private int _grabUsed = 0;
	public int GrabUsed { get { return _grabUsed; } }
	
#region events
	private  Inventory InventoryConnect;
	
	/// <summary>
	/// Computes touch sizes and finds the inventory before any Start runs. The lookup needs a root
	/// object named Inventory that carries an Inventory component.
	/// </summary>
	private void Awake()
	{
		isFreeFloat = true;
		CalculateTouchControlSizeForScreenSize();
		InventoryConnect = GameObject.Find("/Inventory").GetComponent<Inventory>();	
	}
	
	/// <summary>
	/// Loads the current character's skin prefab from Resources and parents it under this tile. The
	/// Animator lookup comes after the skin is parented so that an Animator on the skin can be
	/// found.
	/// </summary>
	protected override void Start()
	{		 
		base.Start();
		Character.CharacterInfo curCharInfo = CharacterManager.GetInstance().CurCharacterInfo;
		GameObject skinRes = Resources.Load("DE_Default/Prefabs/" + curCharInfo.prefab) as GameObject;
		_skin = GameObject.Instantiate(skinRes, this.transform.position, this.transform.rotation) as GameObject;	
		_skin.transform.parent = this.transform;
		
		Anim = (Animator)this.gameObject.GetComponentInChildren(typeof(Animator));
		_grabAnimTrigger = false;
		GrabIndicator.SetActive(false);
		
		SetIdleState();
		
		_lastMoveTime = Time.time;
		
		// Clears every input block, so each level starts with all inputs enabled.
		_inputMask = 0;
		_grabUsed = 0;
		scGameAnalytics.GAnaEventWithLevel("level:start");
	}
	
	/// <summary>
	/// The skin is a separate instantiated object, so it is destroyed here along with the tile.
	/// </summary>
	protected override void OnDestroy()
	{
		GameObject.Destroy(_skin.gameObject);
		_skin = null;
		base.OnDestroy();
	}
#endregion
	
	/// <summary>
	/// Resets every value to its constant first, so repeated calls do not compound the scaling.
	/// Example: a 1920x1080 screen at 96 dpi has a diagonal of about 22.95 inches, so 5/22.95 ≈
	/// 0.22 is raised to 0.33, and the slide size becomes 0.02 × 0.33 = 0.0066.
	/// </summary>
	public void CalculateTouchControlSizeForScreenSize()
	{
		_dragSpeed						= SlideDragSpeed;
		touchDeadzoneWhileMoving		= SlideDeadzoneWhileMoving;
		touchDeadzone					= SlideDeadzone;
		
		touchControlScreenSize			= SlideSize;
		touchThumbDelta					= ThumbDelta;
		
		
		
		// Unity reports a dpi of 0 when it cannot determine it. In that case the unscaled
		// constants stay, and touchScale keeps whatever value it had.
		if( Screen.dpi > 0)
		{
			float width = Screen.width / Screen.dpi;
			float height = Screen.height / Screen.dpi;
			float dist = Mathf.Sqrt(width*width + height*height);
			
			if(dist < 5)
			{
				touchScale = 1;
			}
			else
			{
				touchScale = 5 / dist;
				touchScale = Mathf.Max (touchScale, 0.33f);
			}
			
			touchControlScreenSize			= touchControlScreenSize * touchScale;
			touchDeadzone					= touchDeadzone * touchScale;
			touchDeadzoneWhileMoving		= touchDeadzoneWhileMoving * touchScale;
			touchThumbDelta					= touchThumbDelta * touchScale;
		}
	}
	
	/// <summary>
	/// Random.Range with ints excludes 100, so rand runs from 0 to 99. That gives Idle1 a 5%
	/// chance, Idle2 20%, Idle3 25%, and no new trigger for the remaining 50%. The next reroll
	/// comes 2 to 5 seconds later.
	/// </summary>
	private void SetIdleState()
	{
		int rand = UnityEngine.Random.Range (0, 100);
		_idleStateChangeTime = Time.time + UnityEngine.Random.Range (_idleStateMin, _idleStateMax);
		if (Anim != null)
		{
			if(rand < 5)
			{
				Anim.SetTrigger("Idle1");
			}
			else if(rand < 25)
			{
				Anim.SetTrigger("Idle2");
			}
			else if(rand < 50)
			{
				Anim.SetTrigger("Idle3");
			}
		}
	}
	
	
public void CreateScoreBubble(int score, Vector3 pos, int bonus, int maxBonus, int multiplier)
	{
		BubbleManager.GetInstance().CreateScoreBubble(score, pos, bonus, maxBonus, multiplier);
	}
	
	public void CreateTokenBubble(Vector3 pos)
	{
		BubbleManager.GetInstance().CreateTokenBubble(pos);
	}
	
	/// <summary>
	/// Example: 100 points, combo 2, _comboMult 1 and multiplier 2 give a score of (100 + 200) × 2
	/// = 600. The bubble shows base 200 and bonus 400. The combo is raised only after scoring, so
	/// the first diamond of a chain earns no bonus.
	/// </summary>
	public void OnCollectDiamond(TileDiamond diamond)
	{
		if(Time.time - _lastCollectionTime > 1.0f)
		{
			CollectionExcitement = 0;
		}
		
		_lastCollectionTime = Time.time;
		
		// The cast to int truncates any fractional multiplier.
		int multiplier = (int)controller.ScoreMultiplier;
		int score = (diamond.GetPoints() + (int)(CollectionExcitement*100.0f*_comboMult))*multiplier;
		CreateScoreBubble(diamond.GetPoints()*multiplier, diamond.transform.position, (int)(CollectionExcitement*100.0f*multiplier * _comboMult), CollectSoundClips.Length, multiplier);
		controller.IncrementScore(score);
		controller.IncrementDiamonds(1);
		
		SoundManager.PlaySfx(CollectSoundClips[Mathf.Min(CollectionExcitement, CollectSoundClips.Length-1)], 0.4f);
		
		if(CollectionExcitement < controller.WorldInfo.maxDiamondCombo)
		{
			CollectionExcitement++;
		}
	}
	
	public void OnCollectToken()
	{
		CreateTokenBubble(transform.position);
		controller.IncrementToken(1);
	}
	
	/// <summary>
	/// Prize and mastery tokens only set a result flag; they do not add to the token count.
	/// </summary>
	public void OnCollectPrizeToken()
	{
		CreateTokenBubble(transform.position);
		controller.Results_PrizeToken = true;
	}
	public void OnCollectMasteryToken()
	{
		CreateTokenBubble(transform.position);
		controller.Results_MasteryToken = true;
	}
	
#region movement
	
	/// <summary>
	/// This function takes a relative grid direction
	/// </summary>
	private void SetInputAxis(Vector2 axis)
	{
		bool isGrabbing = 	InputCtrl.GetButton("Grab") || 
							(controller.GetGrabButtonState()) || 	
							0.5f < Mathf.Abs(InputCtrl.GetAxis("GrabX")) ||
							0.5f < Mathf.Abs(InputCtrl.GetAxis("GrabY"));
		
		if(isGrabbing)
		{
			GrabIndicator.SetActive(true);
			_grabMoveAxis = axis;
		}
		else
		{
			GrabIndicator.SetActive(false);
			_inputMoveAxis = axis;
		}
		ClampMoveAxis();
	}
	
	/// <summary>
	/// Runs only under the slide configuration. It builds three pixel radii from the shorter screen
	/// side. Example: with a 1080-pixel side and touchScale 1, these are 21.6 px (drag), 10.8 px
	/// (static) and 216 px (direction switch). A finger 50 px right of the anchor pulls the anchor
	/// 21.6 × 0.2 = 4.32 px, leaving a 45.68 px offset.
	/// </summary>
	private void TouchMethodMostSignificant(Vector2 currPosition)
	{
		if(controller.Controls == GameController.ControlsConfiguration.SLIDE)
		{
			Vector2 dir 			= Vector2.zero;
            float deadzone 			= touchControlScreenSize * Mathf.Min(Screen.width, Screen.height);
			float deadzoneStatic 	= touchDeadzone * Mathf.Min(Screen.width, Screen.height);
			float deadzoneMoving	= touchDeadzoneWhileMoving * Mathf.Min(Screen.width, Screen.height);
			

			Vector2 dir2			= currPosition - _touchStart;
			
			if(dir2.sqrMagnitude > deadzone*deadzone)
			{
				dir2.Normalize();
				_touchStart += dir2*deadzone*_dragSpeed;
				dir2 = (currPosition) - _touchStart;
			}
			
			// Offsets inside the static radius count as no input.
			if(dir2.sqrMagnitude < deadzoneStatic*deadzoneStatic)
			{
				dir2 = Vector2.zero;
			}
			
			dir = dir2;
				
			if(_touchDirection == Vector2.zero)
			{
			}
			// if we are moving vertically but trying to go horizontal, ignore input
			else if(Mathf.Abs(_touchDirection.x) > 0.0f)
			{
				// While the last direction was horizontal, a vertical offset beyond the switch
				// radius forces a vertical direction.
				if(Mathf.Abs(dir.y) > deadzoneMoving)
				{
					dir = Vector2.up*Mathf.Sign(dir.y);
					// Re-anchors (deadzone - deadzoneStatic) / 2 behind the finger along the new
					// direction; in the 1080-pixel example that is 5.4 px.
					_touchStart = currPosition - dir*(deadzone-deadzoneStatic)/2.0f;
				}
			}
			// moving horizontally but trying to go vertical : ignore
			else if(Mathf.Abs(_touchDirection.y) > 0.0f)
			{
				if(Mathf.Abs(dir.x) > deadzoneMoving)
				{
					dir = Vector2.right*Mathf.Sign(dir.x);
					_touchStart = currPosition - dir*(deadzone-deadzoneStatic)/2.0f;
				}
			}
			
			// Keeps only the larger component as ±1. Equal magnitudes go vertical, and a zero
			// vector stays zero.
			if(Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
			{
				dir.y = 0.0f;
				dir.x = 1.0f*Mathf.Sign(dir.x);
			}
			else
			{
				dir.x = 0.0f;
				
				dir.y = (dir.y == 0.0f ? 0 : 1.0f*Mathf.Sign(dir.y));
			}
			
			
			_touchDirection	= dir;
			SetInputAxis(dir);
		}
	}
	
	private void ResolveVirtualDpadInput()
	{ 
		// In d-pad mode the on-screen d-pad state goes straight through SetInputAxis.
		if(controller.Controls == GameController.ControlsConfiguration.DPAD)
		{
			SetInputAxis(controller.GetDpadState());
		}
	}
	
	private void ResolveTouchInput()
	{
		// Cleared each call, so Touching is true only while a touch is held this frame.
		_touching = false;
		if(InputCtrl.GetInstance().Touching)
		{
			_touching = true;
			// On the press frame the anchor jumps to the finger and the direction clears, so every
			// gesture starts fresh.
			if(InputCtrl.GetInstance().Pressed)
			{
				_touchStart = InputCtrl.GetInstance().TouchPosition;
				_touchDirection = Vector2.zero;
			}
		   				
			TouchMethodMostSignificant(InputCtrl.GetInstance().TouchPosition);
		}
	}
	
	/// <summary>
	/// Adds controller axes onto whatever touch or d-pad already wrote this frame. For example, a
	/// touch of (1,0) plus a stick of (0,-0.8) gives (1,-0.8), which snaps to (1,0). GetButtonDown
	/// fires each powerup once per press, unless its mask bit is set.
	/// </summary>
	private void ResolveControllerInput()
	{
		bool isGrabbing =  	InputCtrl.GetButton("Grab") || 
							0.5f < Mathf.Abs(InputCtrl.GetAxis("GrabX")) ||
							0.5f < Mathf.Abs(InputCtrl.GetAxis("GrabY"));
		
		isGrabbing 		|= 	(controller.GetGrabButtonState());
		
		if(isGrabbing)
		{
			_grabMoveAxis.x += InputCtrl.GetAxis("Horizontal") + InputCtrl.GetAxis("GrabX");
			_grabMoveAxis.y += InputCtrl.GetAxis("Vertical") + InputCtrl.GetAxis("GrabY");
		}
		else
		{
			_inputMoveAxis.x += InputCtrl.GetAxis("Horizontal");
			_inputMoveAxis.y += InputCtrl.GetAxis("Vertical");
		}
		
		bool powerUp = InputCtrl.GetButtonDown("PowerupBlue");
		if(powerUp && (_inputMask & (uint)InputMask.FREEZE) == 0)
		{
			TriggerPowerup(TileId.StopTime);
		}
		
		powerUp = InputCtrl.GetButtonDown("PowerupRed");
		if(powerUp && (_inputMask & (uint)InputMask.SCORE2X) == 0)
		{
			TriggerPowerup(TileId.Score2x);
		}
		
		powerUp = InputCtrl.GetButtonDown("PowerupGreen");
		if(powerUp && (_inputMask & (uint)InputMask.DYNAMITE) == 0)
		{
			TriggerPowerup(TileId.Dynamite);
		}
		
		// The yellow button triggers FreeFloat, but it is gated by the SPYGLASS bit.
		powerUp = InputCtrl.GetButtonDown("PowerupYellow");
		if(powerUp && (_inputMask & (uint)InputMask.SPYGLASS) == 0)
		{
			TriggerPowerup(TileId.FreeFloat);
		}
		
		if(InputCtrl.GetButtonDown("Pause") && UIController.GetInstance().CanPause())
		{
			// Consumes the pause press so no other reader in the same frame acts on it.
			InputCtrl.Consume("Pause");
			UIController.GetInstance().Pause();
		}
		
		
		// if the player is grabbing then move axis will still be 0 and it will have grab input from the grab button / trigger
		// if the player is not grabbing then move axis will have move input but not grab input
		if(isGrabbing)
		{
			SetInputAxis(_grabMoveAxis);
		}
		else
		{
			SetInputAxis(_inputMoveAxis);
		}
	}
	
	/// <summary>
	/// Zeroes both axes first, so nothing carries over between frames. Input is read only while
	/// playing and while time is not paused. The order matters: controller input is added on top of
	/// the touch and d-pad result.
	/// </summary>
	public void ResolveInput()
	{
		// Reset this
		_inputMoveAxis = Vector2.zero;
		_grabMoveAxis = Vector2.zero;
		
		if(controller.currentState == GameController.State.Playing && Time.timeScale > 0.0f)
		{
			ResolveTouchInput();
        	ResolveVirtualDpadInput();
			ResolveControllerInput();
		}
	}
	
	/// <summary>
	/// Example: (0.3, -0.7) becomes (0, -1), (0.9, 0.2) becomes (1, 0), and (0, 0) stays (0, 0).
	/// </summary>
	private void ClampMoveAxis()
	{
		if(Mathf.Abs(_inputMoveAxis.x) > Mathf.Abs(_inputMoveAxis.y))
		{
			_inputMoveAxis.y = 0.0f;
			_inputMoveAxis.x = 1.0f*Mathf.Sign(_inputMoveAxis.x);
		}
		else
		{
			_inputMoveAxis.x = 0.0f;
			_inputMoveAxis.y = (_inputMoveAxis.y == 0.0f ? 0 : 1.0f*Mathf.Sign(_inputMoveAxis.y));
		}
		
		if(Mathf.Abs(_grabMoveAxis.x) > Mathf.Abs(_grabMoveAxis.y))
		{
			_grabMoveAxis.y = 0.0f;
			_grabMoveAxis.x = 1.0f*Mathf.Sign(_grabMoveAxis.x);
		}
		else
		{
			_grabMoveAxis.x = 0.0f;
			_grabMoveAxis.y = (_grabMoveAxis.y == 0.0f ? 0 : 1.0f*Mathf.Sign(_grabMoveAxis.y));
		}
	}
	
	/// <summary>
	/// Makes the grab sound play once per continuous grab. It resets when the player moves or gives
	/// no input.
	/// </summary>
	bool bHasPlayedGrabSFX = false;
	
	protected override IntVector2 OnResolveTilePosition()
	{	
		bool grabbing = false;
		IntVector2 displacement = IntVector2.zero;
		IntVector2 newPosition = tileGridPosition;
		
		// With MOVE blocked, the tile stays put and MoveAxis keeps its old value.
		if((_inputMask & (uint)InputMask.MOVE) != 0)
		{
			return newPosition;
		}
		
		_stableMoveAxis = _inputMoveAxis;
		
		// this is preparation for grabbing
		// if we checked only for the move vector, we would not find our path
		// our only other choice is to check for the grab vector, but if we started to act on the grab vector here,
		//  if our grab failed, we would pull off our move action,
		// which might not be valid, because we already did so
		
		// so we perform the move action first and separately
		if(Mathf.Abs(_inputMoveAxis.x) > 0.5)
		{ 
			IntVector2 dest = controller.GetDestinationForDirection(this, IntVector2.right*(int)Mathf.Sign(_inputMoveAxis.x));
			if(CheckIfSelfCanMoveToPosition(dest))
			{
				displacement = dest - tileGridPosition;
			}
		}
		else if(Mathf.Abs(_inputMoveAxis.y) > 0.5)
		{
			IntVector2 dest = controller.GetDestinationForDirection(this, IntVector2.up*(int)Mathf.Sign(_inputMoveAxis.y));
			if(CheckIfSelfCanMoveToPosition(dest))
			{
				displacement = dest - tileGridPosition;
			}
		}
		
		// Grab overrides only one component of any move displacement, and vertical grab is checked
		// before horizontal. Move checks horizontal first.
		if(Mathf.Abs(_grabMoveAxis.y) > 0.5)
		{
			displacement.y = (int)Mathf.Sign(_grabMoveAxis.y);
			grabbing = true;
		}
		else if(Mathf.Abs(_grabMoveAxis.x) > 0.5)
		{
			displacement.x = (int)Mathf.Sign(_grabMoveAxis.x);
			grabbing = true;
		}
		
		
		
		if(displacement != IntVector2.zero)
		{
			IntVector2 testPosition = tileGridPosition + displacement;
			TileSet nextTile = controller.GetTile(testPosition);
			TileSet intermediateTile = null;
			
			// do the extra steps to get to the tile if our current tile was a slant tile and requires extra steps
			bool intermediateCheckValid = true;
			
			TileSet currentTile = controller.GetTile(tileGridPosition);
			// Leaving a slant tile means passing through an intermediate tile, which must also
			// accept the player.
			if(currentTile.staticTile is TileSlant)
			{
				TileSlant slant = currentTile.staticTile as TileSlant;
				
				//  now get and check the intermediate tile between this and the slant tile
				IntVector2 intermediatePosition = slant.GetIntermediateTile(displacement);
				intermediateTile = controller.GetTile(intermediatePosition);
				intermediateCheckValid = CheckIfSelfCanMoveToTileSet(intermediateTile);
			}
			
			
			if(intermediateCheckValid)
			{
				// no grabbing - we are moving
				if(!grabbing)
				{
					bHasPlayedGrabSFX = false;
					
					if(intermediateTile != null)
					{
						TryMovingSelfToTileSet(intermediateTile);
					}
					// The position changes only if entering the target tile succeeds. The
					// intermediate tile is tried first, but its result is not used.
					if(TryMovingSelfToTileSet(nextTile))
					{
						if(intermediateCheckValid)
						{
							newPosition = testPosition;
						}
					}
				}
				// possible grab
				else
				{
					if(!bHasPlayedGrabSFX)
					{
						bHasPlayedGrabSFX = true;
						SoundManager.PlaySfx("DE_Default/SFX/BDAud_Grab");
					}
					
					TileSet tile = controller.GetTile(testPosition);
					tile.staticTile.OnGrab(this);
				
					// Iterates over a copy of the dynamic tile list, so changes made to the list
					// during OnGrab do not affect the loop.
					TileDynamic[] dt = tile.dynamicTiles.ToArray();
					for (int i = 0; i < dt.GetLength(0); i++)
			    	{
			        	TileDynamic dynTile = dt[i];
						dynTile.OnGrab(this);
					}
					
					// Counts a grab only when no grab animation is pending. OnAnimateTileFinish
					// clears that flag, so each grab animation cycle adds at most one.
					if(!_grabAnimTrigger)
					{
						_grabUsed++;
					}	
					_grabAnimTrigger = true;
				}
			}
		}
		// no input
		else
		{
			bHasPlayedGrabSFX = false;
			// With no input, any pending next position that differs from the current one is taken.
			if(_tileGridPositionNext != _tileGridPosition)
			{
				newPosition = _tileGridPositionNext;
			}
		}
		
		if(newPosition != tileGridPosition)
		{
			_lastMoveTime = Time.time;
		}
		
		// After three seconds without a position change, the hint check runs on every resolve.
		if(Time.time > _lastMoveTime + _timeToWaitForHint)
		{
			CheckForHint();
		}
		
		return newPosition;
	}
#endregion

	
	float fCheckForBlockedTimer = 0f;
	
	/// <summary>
	/// Tilts the skin -30 degrees when moving right, +30 when moving left, and 0 when moving
	/// vertically.
	/// </summary>
	protected override void OnAnimateTileFinish(Vector2 positionDelta)
	{
		float xSign = positionDelta.x == 0 ? 0 : Mathf.Sign(positionDelta.x);
		if(_skin != null)
		{
			Vector3 euler = _skin.transform.localEulerAngles;
			euler.y = -xSign*30.0f;
			_skin.transform.localEulerAngles = euler;
		}
		
		if(Anim != null)
		{
			Vector2 av = _inputMoveAxis;
			
			// Rounds away from zero, so 0.2 becomes 1 and -0.2 becomes -1. This reads the raw move
			// axis, not MoveAxis.
			if(av.x > 0.0f)
			{
				av.x = Mathf.Ceil(av.x);
			}
			else
			{
				av.x = Mathf.Floor(av.x);
			}
			
			if(av.y > 0.0f)
			{
				av.y = Mathf.Ceil(av.y);
			}
			else
			{
				av.y = Mathf.Floor(av.y);
			}
			
			Anim.SetInteger("MoveX", (int)av.x);
			Anim.SetInteger("MoveY", (int)av.y);
			
			Anim.SetInteger("GrabX", (int)_grabMoveAxis.x);
			Anim.SetInteger("GrabY", (int)_grabMoveAxis.y);
			
			Anim.SetBool("IsMoving", (av.x != 0 || av.y != 0 || (_grabMoveAxis.x != 0) || (_grabMoveAxis.y != 0)));
			
			if(_grabAnimTrigger)
			{
				// The trigger is sent once and then cleared, which also re-enables grab counting.
				Anim.SetTrigger("Grab");
				_grabAnimTrigger = false;
			}
			
			if(Time.time > _idleStateChangeTime)
			{
				SetIdleState();
			}
		}
	}
	
	/// <summary>
	/// A falling tile may enter only while it is falling and sits directly above the player. Every
	/// other mover, and null, is accepted.
	/// </summary>
	public override bool CanOtherMoveIntoSelf(TileDynamic mover)
	{
		if(mover != null)
		{
			TileFalling falling = mover as TileFalling;
			if(falling)
			{
				if(falling.isFalling && falling.tileGridPosition == tileGridPosition + IntVector2.up)
				{
					return true;
				}
				return false;
			}
			return true;
		}
		return true;
	}
	
	protected override float OnKilled()
	{
        GrabIndicator.SetActive(false);
		
		SoundManager.PlaySfx(DieSound);
		// Marks the level as failed. The zero return is passed back to the base kill handling.
		controller.currentState = GameController.State.Failed;
        sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.BD_PLAYER_DEATH_SPIN, 200, 0.2f, true, 0.0f);
		return 0.0f;
	}
	
	/// <summary>
	/// Resets only the yaw and the killed flag. The game state and the grab indicator are left as
	/// they are.
	/// </summary>
	public void Revive()
	{
		Vector3 euler = transform.localEulerAngles;
		euler.y = 0.0f;
		transform.localEulerAngles = euler;
		_killed = false;
	}
	

	
	#region PowerupStuff
	
	
	/// <summary>
	/// Scales the combo bonus in OnCollectDiamond. It defaults to 1.
	/// </summary>
	private float _comboMult = 1.0f;
	
	/// <summary>
	/// powerValue is read as a percentage, so "150" makes the factor 1.5. float.Parse throws on
	/// text that is not a number.
	/// </summary>
	public void EnterLevel()
	{	
		Character.CharacterInfo curCharInfo = CharacterManager.GetInstance().CurCharacterInfo;
		if(curCharInfo.powerType == "move")
		{
			float percent = float.Parse(curCharInfo.powerValue) / 100.0f;
			this.speed *= percent;
		}
		
		if(curCharInfo.powerType == "combo")
		{
			_comboMult = float.Parse(curCharInfo.powerValue) / 100.0f; 
		}
	}
	
	public void ExitLevel()
	{
		// Resource sinks are sent even when a count is 0; the used: events are sent only for
		// counts above 0.
		scGameAnalytics.GAnaResourceSink("Powerup", _UsedPUDynamite, "LvlDynamite");
		scGameAnalytics.GAnaResourceSink("Powerup", _UsedPUFreeze, "LvlFreeze");
		scGameAnalytics.GAnaResourceSink("Powerup", _UsedPUScore, "LvlScore");
		scGameAnalytics.GAnaResourceSink("Powerup", _UsedPUSpyglass, "LvlSpyglass");
		
		if(0 < _UsedPUDynamite)
		{ scGameAnalytics.GAnaEventWithLevel("used:dynamite"); }
		if(0 < _UsedPUFreeze)
		{ scGameAnalytics.GAnaEventWithLevel("used:freeze"); }
		if(0 < _UsedPUScore)
		{ scGameAnalytics.GAnaEventWithLevel("used:score"); }
		if(0 < _UsedPUSpyglass)
		{ scGameAnalytics.GAnaEventWithLevel("used:spyglass"); }
		if(0 < _grabUsed)
		{ scGameAnalytics.GAnaEventWithLevel("used:grab"); }
		
		Anim.SetTrigger("LevelComplete");
	}
	
	/// <summary>
	/// Finds the HUD by tag on first use. Dynamite is refused when a dynamite stick already sits at
	/// the next grid position. Once that check passes, the method returns true whether or not the
	/// powerup manager's Use succeeds. The inventory is spent and saved only when Use succeeds.
	/// </summary>
	public bool TriggerPowerup(TileId type)
	{
		if (null == scHUDConnect)
		{
			scHUDConnect = GameObject.FindWithTag("HUD").GetComponent<ScreenHUD>();
		}

		bool PowerUpCondition = true;
		
		if( !GameController.GetInstance().GetPowerUpManager().IsAvailable(type) )
		{
			return false;
		}

		if(InventoryConnect.GetItemCount(type) > 0 && controller.currentState == GameController.State.Playing)
		{
			//Dynamite-specific logic to handle exclusive 'stacking' of executions: 
			if (type == TileId.Dynamite)
			{
				TileSet current = controller.GetTile(tileGridPositionNext);
				if(current.dynamicTiles != null)
				{
					for(int dt = 0; dt < current.dynamicTiles.Count; dt++)
					{
						if(current.dynamicTiles[dt] as TileDynamiteStick != null)
							{
								PowerUpCondition = false;
							}
					}
				}
			}
			
			if(PowerUpCondition == true)
			{
				if(controller.GetPowerUpManager().Use(type))
				{
					InventoryConnect.ConsumeItem(type, 1);
					InventoryConnect.SaveInventory();
				
					// The HUD animation and the usage counter run only when the matching VFX
					// object is assigned.
					if(type == TileId.Dynamite && DynamiteTriggerVFX != null)
					{
						VFXUtils.PlayFVX(DynamiteTriggerVFX);
						scHUDConnect.WorkaroundPlayPowerupRed();
						_UsedPUDynamite ++;
					}
					else if(type == TileId.StopTime && FreezeTriggerVFX != null)
					{
						VFXUtils.PlayFVX(FreezeTriggerVFX);
						scHUDConnect.WorkaroundPlayPowerupBlue();
						_UsedPUFreeze ++;
					}
					else if(type == TileId.Score2x && Score2xTriggerVFX != null)
					{
						VFXUtils.PlayFVX(Score2xTriggerVFX);
						scHUDConnect.WorkaroundPlayPowerupYellow();
						_UsedPUScore ++;
					}
					else if(type == TileId.FreeFloat && FreeFloatTriggerVFX != null)
					{
						VFXUtils.PlayFVX(FreeFloatTriggerVFX);
						scHUDConnect.WorkaroundPlayPowerupGreen();
						_UsedPUSpyglass ++;
					}
				}
			return true;
			}
		}
		else
		{
			// Shows a message only when the item count is below 1. A held item outside the Playing
			// state just returns false.
			if(InventoryConnect.GetItemCount(type) < 1 )
			{
				if(type == TileId.Dynamite)
				{
					scHUDConnect.NoPowerUpInInventory("STR_NO_POWER_UP_DYNAMITE", "Dynamites");
				}
				else if(type == TileId.StopTime)
				{
					scHUDConnect.NoPowerUpInInventory("STR_NO_POWER_UP_FREEZE", "Freezes");
				}
				else if(type == TileId.Score2x)
				{
					scHUDConnect.NoPowerUpInInventory("STR_NO_POWER_UP_SCOREX2", "ScoreX2s");
				}
				else if(type == TileId.FreeFloat)
				{
					scHUDConnect.NoPowerUpInInventory("STR_NO_POWER_UP_SPYGLASS", "FreeFloats");
				}
			}
		}
		return false;
	}
	
	#endregion
	
	public void CheckForHint()
	{
		if(!_shownHint)
		{
			// The timer starts at 0, so the first call checks at once; later checks come about
			// once a second.
			fCheckForBlockedTimer -= Time.deltaTime;
			if(0.0f > fCheckForBlockedTimer)
			{
				fCheckForBlockedTimer = 1.0f;
				
				bool canMove = false;
				
				canMove = canMove || CheckIfSelfCanMoveToPosition(controller.GetDestinationForDirection(this, IntVector2.right));
				canMove = canMove || CheckIfSelfCanMoveToPosition(controller.GetDestinationForDirection(this, IntVector2.left));
				canMove = canMove || CheckIfSelfCanMoveToPosition(controller.GetDestinationForDirection(this, IntVector2.up));
				canMove = canMove || CheckIfSelfCanMoveToPosition(controller.GetDestinationForDirection(this, IntVector2.down));
				
				if(!canMove)
				{
					// Nothing in this class clears this flag, so one tile shows at most one hint.
					_shownHint = true;
					UIController.GetInstance().LoadHint();
					HintManager.HintTriggered();
					
					scGameAnalytics.GAnaEventWithLevel("stuck");
				}
			}
		}
	}

	/// <summary>
	/// Because ResolveInput zeroes and then snaps the grab axis, this is true only when grab input
	/// arrived this frame.
	/// </summary>
	public bool IsGrabbing()
	{
		return _grabMoveAxis.y != 0 || _grabMoveAxis.x != 0;
	}
}
