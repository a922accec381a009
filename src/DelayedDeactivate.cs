/*
 * Switches its GameObject off delay seconds after Start, keeping it alive.
 */
using UnityEngine;

public sealed class DelayedDeactivate : MonoBehaviour
{
	public float delay = 1;
	
	void Start()
	{
		Invoke("Deactivate", delay);
	}
	
	void Deactivate()
	{
		gameObject.SetActive(false);
	}
}
