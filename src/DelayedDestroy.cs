/*
 * Destroys its GameObject delay seconds after Start, using Unity's timed Destroy.
 */
using UnityEngine;

public sealed class DelayedDestroy : MonoBehaviour
{
	public float delay = 1;
	
	void Start()
	{
		Destroy(gameObject, delay);
	}
}
