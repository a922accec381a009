/*
 * Destroys only this component, not its GameObject, once the particle system's duration plus start
 * lifetime has passed.
 */
using UnityEngine;

public sealed class VFX_TokenCollect : MonoBehaviour
{
	//-----------------------------------------------
	// Use this for initialization
	//-----------------------------------------------
	void Start()
	{
		Destroy( this, particleSystem.duration + particleSystem.startLifetime );
	}
}
