/*
 * Keeps a fixed pool of ten pre-instantiated, inactive DirtBurst copies and replays them on
 * request. Awake registers the first instance as the static singleton returned by GetInstance.
 * Start fills the pool, and TriggerDirt moves, activates and plays the next slot in round-robin
 * order. Update deactivates any active copy whose particle system, children included, has
 * finished.
 */
using UnityEngine;

/// <summary>
/// Particle Effect Pool Manager
/// </summary>
public class VFXPoolManager : MonoBehaviour
{
	private static VFXPoolManager _instance;
	
	public	GameObject		DirtBurst;
	
	private GameObject[]    _dirtFX;
	private int             _dirtIndex;

	
	protected VFXPoolManager()
	{
	}


	public static VFXPoolManager GetInstance()
	{
		return _instance;
	}
	
	
	//-----------------------------------------------
	//	Awake
	//  Called by Unity
	//-----------------------------------------------    
	protected void Awake()
	{
		// A second instance destroys its GameObject and leaves _instance as it is.
		if ((_instance != null) && (_instance != this))
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;		
	}

	//-----------------------------------------------
	//	Start
	//  Called by Unity
	//-----------------------------------------------    
	void Start()
	{
		AllocateDirt(10);
	}
	

	//-----------------------------------------------
	//	Update
	//  Called by Unity
	//-----------------------------------------------    
	void Update()
	{
		for (int i = 0; i < _dirtFX.Length; ++i)
		{
			if (_dirtFX[i].activeSelf && !_dirtFX[i].GetComponent<ParticleSystem>().IsAlive(true))
				_dirtFX[i].SetActive(false);
		}
	}



	//-----------------------------------------------
	private void AllocateDirt(int capacity)
	{
		// AllocateDirt has to run before Update or TriggerDirt, since both index _dirtFX directly.
		_dirtFX = new GameObject[capacity];
		for (int i = 0; i < capacity; ++i)
		{
			_dirtFX[i] = (GameObject)Instantiate(DirtBurst, Vector3.zero, Quaternion.identity);			
			_dirtFX[i].SetActive (false);
		}
		
		_dirtIndex = 0;
	}	
	
	//-----------------------------------------------
	public void TriggerDirt(Vector3 position, Quaternion orientation)
	{
		// With more than ten bursts still playing, the oldest is reused and restarted at the new
		// position; for example, the eleventh call takes slot 0 again.
		GameObject fx = _dirtFX[_dirtIndex];		
		fx.transform.localPosition = position;
		fx.transform.localRotation = orientation;
		fx.SetActive(true);
		fx.particleSystem.Play ();
		
		++_dirtIndex;
		if (_dirtIndex >= _dirtFX.Length)
			_dirtIndex = 0;
	}
	
	//-----------------------------------------------
	private void ReleaseDirt()
	{
	}
}
