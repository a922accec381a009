using UnityEngine;

public sealed class TileGhost : TileEnemy 
{
	/// <summary>
	/// Used by wall hug when there is no current heading.
	/// </summary>
	static EnemyMovement.Heading DefaultStartHeading = EnemyMovement.Heading.North;
	
	public enum MoveBehaviour
	{
		WallHunt,
		WallHug
	}
	
	public ParticleSystem ptDeath;
	IntVector2 CurDir;
	EnemyMovement.Heading CurHeading;
	MoveBehaviour _MoveBehaviour;
	private Animator Anim;
	
	public float Amplitude = 0.03f; // how big the movement goes
	public float Frequency = 20f;	
	private float _moveTime;
	private float _moveDelay = 1.5f;
	

	
	protected override void Start()
	{
		base.Start();
		
		Init();
		Anim = (Animator)gameObject.GetComponentInChildren(typeof(Animator));
		Vector3 _startRotation = transform.localEulerAngles; // fix rotation
		_startRotation.y = 0.0f;
		transform.localEulerAngles = _startRotation;
	}
	
	protected override void OnEnable()
	{
		Init();
		base.OnEnable();
	}
	
	/// <summary>
	/// Resets state on Start and on every enable, so a reused ghost starts hunting again and waits
	/// _moveDelay before its first move.
	/// </summary>
	void Init()
	{
		_killed = false;
		_MoveBehaviour = MoveBehaviour.WallHunt;
		CurHeading = EnemyMovement.Heading.None;
		_moveTime = Time.time + _moveDelay;
	}
	
	TileSet GetTilesAtHeading( EnemyMovement.Heading heading )
	{
		IntVector2 position = tileGridPosition + EnemyMovement.GetVectorForHeading( heading ); 
		return controller.GetTile( position );
	}
		
	/// <summary>
	/// Wall hunt keeps going straight until blocked, then switches to wall hug and turns clockwise.
	/// Wall hug prefers the anticlockwise turn and tries each heading clockwise from there. Returns
	/// None when every heading is blocked, so the ghost stays put.
	/// </summary>
	EnemyMovement.Heading GetNextHeadingDirection()
	{
		
		// Wall hunt:
		if (_MoveBehaviour == MoveBehaviour.WallHunt)
		{
			// if no current heading, start clockwise
			if (CurHeading == EnemyMovement.Heading.None)
				CurHeading = EnemyMovement.ClockwiseHeading( CurHeading );
			
			// get tile of next move, and TurnCounter
			TileSet newTileSet = GetTilesAtHeading(CurHeading); 

			// if we see player, we ALWAYS attack			
			if ( newTileSet.HasDynamic<TilePlayer>() || CheckIfSelfCanMoveToTileSet(newTileSet) )
			{
				return CurHeading;
			}
			
			// if we are blocked, go to wall hug
			_MoveBehaviour = MoveBehaviour.WallHug;
			CurHeading = EnemyMovement.ClockwiseHeading( CurHeading );
		}
		
		if ( _MoveBehaviour == MoveBehaviour.WallHug)
		{
			// Get direction of move
			EnemyMovement.Heading idealNewHeading = CurHeading == EnemyMovement.Heading.None ? DefaultStartHeading : EnemyMovement.AntiClockwiseHeading( CurHeading );
			
			// Start from there, see if traverable
			EnemyMovement.Heading lookingHeading = idealNewHeading;

			// if you can move 90 degrees away, go immediately to hunt
			{
				TileSet forwardTile = GetTilesAtHeading(lookingHeading);
				
				// The diagonal tile between the turn and the current heading; both must be open to
				// leave the wall and hunt again, or the ghost would peel off at the corner.
				IntVector2 diagonal = EnemyMovement.GetVectorForHeading(lookingHeading) - EnemyMovement.GetVectorForHeading(CurHeading);
				
				TileSet diagonalTile = controller.GetTile(diagonal + tileGridPosition);
				
				if (CheckIfSelfCanMoveToTileSet(forwardTile) && CheckIfSelfCanMoveToTileSet(diagonalTile))
				{
					_MoveBehaviour = MoveBehaviour.WallHunt;
					return lookingHeading;
				}
			}
			
			// Covers all four headings at most once, starting and ending at idealNewHeading.
			do
			{
				// if we can move that way, or player sees us, do it
				TileSet newTileSet = GetTilesAtHeading(lookingHeading); 
				if (newTileSet.HasDynamic<TilePlayer>() || CheckIfSelfCanMoveToTileSet(newTileSet))
				{
					return lookingHeading;
				}
				
				// keep turning clockwise
				lookingHeading = EnemyMovement.ClockwiseHeading( lookingHeading );
				
			} while( lookingHeading != idealNewHeading ); // but only until we're back to where we started
		}
		
		return EnemyMovement.Heading.None;
	}

	IntVector2 UpdateAndWalkHeadingDirection()
	{
		CurHeading = GetNextHeadingDirection();
		return tileGridPosition + EnemyMovement.GetVectorForHeading( CurHeading);
	}
	

	protected override IntVector2 OnResolveTilePosition()
	{

		IntVector2 newTileGridPosition = tileGridPosition;
		
		// If its not frozen and time to move, work out next move.
		if ( _isFrozen == false && Time.time >= _moveTime )
		{
			newTileGridPosition = UpdateAndWalkHeadingDirection();
		}
		
		return newTileGridPosition;
	}	
	

	
	/// <summary>
	/// Same distance bands as other kill effects: closer deaths give stronger haptics and louder
	/// squish.
	/// </summary>
	protected override float OnKilled()
	{
		// VFX
		GameObject newDeathVFX = ObjectPool.Instance.GetObjectForType("GhostDeath", false);
		newDeathVFX.transform.position = transform.position;
		
		// HAPTIC
		float distance = ( GameController.GetInstance().PlayerCharacter.transform.localPosition - transform.localPosition ).magnitude; // get magnitude
		if(1.5f > distance){
			sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.ShortRampDown_LowPower, 50, 0.1f, true, 0.1f);
			SoundManager.PlaySfx("DE_Default/SFX/BDAud_Miasma_Squish");
		} else if(3.5 > distance){
			sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.ShortRampDown_LowPower, 40, 0.1f, true, 0.1f);
			SoundManager.PlaySfx("DE_Default/SFX/BDAud_Miasma_Squish", 0.66f);		
		} else if(5.5 > distance){
			sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.ShortRampDown_LowPower, 30, 0.1f, true, 0.1f);
			SoundManager.PlaySfx("DE_Default/SFX/BDAud_Miasma_Squish", 0.33f);
		}

		// Stop before Play restarts the particle burst even if it was still running.
		ptDeath.Stop();
		ptDeath.Play();
		
		
		return base.OnKilled();
	}
	
	/// <summary>
	/// Inserts a spawn tile at this position so the ghost can come back.
	/// </summary>
	public override void OnBuried ()
	{
		// When buried, try to respawn.
		controller.InsertTile(tileGridPosition, TileId.GhostSpawn, TileDirection._urdl);
	}
	
	// Bobbing
	protected override void OnAnimateTileFinish ( Vector2 positionDelta )
	{
		if (  !_isFrozen )
		{
			_tileVisualPositionOffsetFromSelf += new Vector2( 0f, Amplitude * Mathf.Cos(Frequency * Time.time));
			
			// Flip the ghost
			float directionX = (positionDelta.x == 0f ? 0f : Mathf.Sign(positionDelta.x));
			if ((directionX != 0f) && (Anim != null))
			{
				Anim.SetFloat("VelX", directionX);
			}
		}
	}
	void OnDrawGizmos()
	{
	
		if (_MoveBehaviour == MoveBehaviour.WallHug)
		{
			Gizmos.DrawIcon(transform.position, "IconWallHug.png", true);
		}
		else if (_MoveBehaviour == MoveBehaviour.WallHunt)
		{
			Gizmos.DrawIcon(transform.position, "IconWallHunt.png", true);	
		}

	}	
}
