/*
 * Restarts a particle effect from its beginning by deactivating and reactivating the GameObject
 * before calling Play.
 */
using UnityEngine;

public sealed class VFXUtils
{
	//-----------------------------------------------
	//	PlayFVX
	//-----------------------------------------------    
	public static void PlayFVX( GameObject vfx )
	{		
	    vfx.SetActive(false);
        vfx.SetActive(true);
        vfx.particleSystem.Play ();
	}
}
