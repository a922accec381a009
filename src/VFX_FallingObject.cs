/*
 * Makes an object fall over and over. It spawns at a random point above, waits up to one second,
 * and then tumbles down at 800 units per second. Once it drops below y = -450 it respawns.
 */
using UnityEngine;

public sealed class VFX_FallingObject : MonoBehaviour
{
	Vector3 vDelta;
	float fTimer;

	private void InitObject()
	{
		transform.localPosition = new Vector3(Random.Range(-500.0f, 500.0f), Random.Range(450.0f, 600.0f), Random.Range(400.0f, 500.0f));
		vDelta.x = Random.Range( -90f, 90f );
		vDelta.y = Random.Range( -90f, 90f );
		vDelta.z = Random.Range( -90f, 90f );
		// vDelta is used twice, first as the starting Euler angles and then in Update as the spin
		// rate in degrees per second.
		transform.eulerAngles = vDelta;
		fTimer = Random.Range( 0f, 1f );
	}
	
	//-----------------------------------------------
	//	Start
	//  Called by Unity
	//-----------------------------------------------    
	void Start()
	{
		InitObject();
	}
	

	//-----------------------------------------------
	//	Update
	//  Called by Unity
	//-----------------------------------------------    
	void Update()
	{
		fTimer -= Time.deltaTime;
		if (0f > fTimer)
		{
			transform.Rotate( vDelta.x * Time.deltaTime, vDelta.y * Time.deltaTime, vDelta.z * Time.deltaTime );
			Vector3 localPosition = transform.localPosition;
			localPosition.y -= Time.deltaTime * 800f;
			transform.localPosition = localPosition;
			if (-450f > localPosition.y)
			{
				InitObject();
			}
		}
	}
}
