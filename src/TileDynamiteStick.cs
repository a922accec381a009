/*
 * Dynamite that counts down once lit, shows a 3-2-1 countdown, then kills itself and explodes
 * surrounding tiles. LightFuse sets the deadline, each position pass checks it and calls Suicide,
 * each animation pass refreshes the countdown, and OnKilled plays distance-scaled feedback before
 * exploding.
 */
using UnityEngine;

public class TileDynamiteStick : TileDynamic
{			
	private float _boomTime;
	/// <summary>
	/// Seconds from LightFuse to detonation; 2.99 remaining rounds up to a first displayed count of
	/// 3.
	/// </summary>
	private const float fuseTime = 2.99f;
	public GameObject Explosion_VFX;
	public GameObject CountPrefab;
	public GameObject Throb_VFX;
	
	/// <summary>
	/// Last count shown, so a bubble is made only when the rounded-up count changes; Init resets it
	/// to 0 so a re-enabled object counts down again.
	/// </summary>
	private int _timerDisplay;

	public AudioClip FuseSound = null;
	public AudioClip ExplosionSound = null;

	
	void Awake() 
	{
		Init();
	}
	
	protected void OnEnable()
	{
		Init();
	}
	
	public void Init()
	{
		_killed = false;
		_timerDisplay = 0;
	}
	
	public void LightFuse()
	{
		_boomTime = Time.time + fuseTime;
		SoundManager.PlaySfx(FuseSound, 0.5f);
		VFXUtils.PlayFVX(Throb_VFX);
	}

	protected override IntVector2 OnResolveTilePosition ()
	{
		// Blow up when it's time
		if (Time.time >= _boomTime)
		{
			Suicide();
		}
		// The stick never moves: it returns its own cell, even on the detonation pass.
		return tileGridPosition;
	}
	
	protected override void OnAnimateTileFinish(Vector2 positionDelta) 
	{
		// Remaining seconds rounded up, e.g. 1.99 gives 2 and 0.4 gives 1; once the deadline
		// passes the count is 0 or less and no bubble appears.
		int count = Mathf.CeilToInt(_boomTime - Time.time);
		if (count != _timerDisplay && count > 0)
		{
			_timerDisplay = count;
			CreateCountBubble(_timerDisplay);
		}
		
		_tileVisualPositionOffsetFromSelf += new Vector2(0, Mathf.Sin(Time.fixedTime * 15f) * 0.01f);
	}
	
	void CreateCountBubble(int count)
	{
		Vector3 instancePosition = transform.position;
		GameObject newBubble = (GameObject)Instantiate(CountPrefab, instancePosition, Quaternion.identity);
		CountdownBubble myCountdownScript = newBubble.GetComponent<CountdownBubble>();
		myCountdownScript.SetPosition(instancePosition);
		myCountdownScript.SetCount(count);

		if(count == 1)
		{
			SoundManager.PlaySfx("DE_Default/SFX/BDAud_CountUp01");
			sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.Tick_LowPower, 10, 0.2f, true, 0.0f);
		}
		else if(count == 2)
		{
			SoundManager.PlaySfx("DE_Default/SFX/BDAud_CountUp02");
			sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.Tick_LowPower, 10, 0.2f, true, 0.0f);
		}
		else if(count == 3)
		{
			SoundManager.PlaySfx("DE_Default/SFX/BDAud_CountUp03");
			sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.Tick_LowPower, 10, 0.2f, true, 0.0f);
		}
	}


	protected override float OnKilled ()
	{
		if (Explosion_VFX != null)
		{
			GameObject explosion_VFXObj= ObjectPool.Instance.GetObjectForType("Dynamite_Explosion", false);
			explosion_VFXObj.transform.position = transform.position;
			
			VFXUtils.PlayFVX(explosion_VFXObj);
		}
		
		// Haptics scale with distance to the player: below 1.5 the strongest preset and camera
		// shake, below 3.5 a weaker preset with shake, below 5.5 the weakest with no shake,
		// otherwise nothing.
		float distance = ( GameController.GetInstance().PlayerCharacter.transform.localPosition - transform.localPosition ).magnitude; // get magnitude
		if(1.5f > distance){
			sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.BD_DYNAMITE_PU_EXPLODE, 50, 0.1f, true, 0f);
			controller.mainCamera.GetComponent<CameraController>().ExecuteCameraShake();
		} else if(3.5 > distance){
			sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.BD_DYNAMITE_PU_EXPLODE66, 40, 0.1f, true, 0f);
			controller.mainCamera.GetComponent<CameraController>().ExecuteCameraShake();
		} else if(5.5 > distance){
			sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.BD_DYNAMITE_PU_EXPLODE33, 30, 0.1f, true, 0.1f);
		}

		// Sound
		SoundManager.PlaySfx(ExplosionSound);

		controller.ExplodeTiles(tileGridPosition, 3);	// Explode!
		return base.OnKilled();
	}
	
	public override bool CanOtherMoveIntoSelf(TileDynamic mover)
	{
		return true;
	}
}
