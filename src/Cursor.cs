/*
 * Moves this object's local position 5 units per frame along each arrow key held down, so two keys
 * move it diagonally and opposite keys cancel out. The step is per frame, not per second.
 */
using UnityEngine;

public sealed class Cursor : MonoBehaviour
{
	private float	speed = 5.0f;
	
	void Start()
	{
		
	}
	
	void Update()
	{
		if(InputCtrl.GetKey(KeyCode.LeftArrow))
		{
			transform.localPosition = transform.localPosition + Vector3.left * speed;
		}
			
		if(InputCtrl.GetKey(KeyCode.RightArrow))
		{
			transform.localPosition = transform.localPosition + Vector3.right * speed;
		}
		
		if(InputCtrl.GetKey(KeyCode.UpArrow))
		{
			transform.localPosition = transform.localPosition + Vector3.up * speed;
		}
		
		if(InputCtrl.GetKey(KeyCode.DownArrow))
		{
			transform.localPosition = transform.localPosition + Vector3.down * speed;
		}
	}
}
