/*
 * Restores normal time scale, then loads the main scene asynchronously, yielding until loading
 * finishes.
 */
using UnityEngine;
using System.Collections;

public sealed class Preload : MonoBehaviour 
{
	public GameObject goWatermark;

	private IEnumerator Start () 
	{
		if( null != goWatermark )
		{
		}

		Time.timeScale = 1f;
		AsyncOperation async = Application.LoadLevelAsync( "BD_MainScene" );
		yield return async;
		
	}
}
