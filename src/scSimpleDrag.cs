/*
 * Forwards drag events to named methods on this object or its parents through SendMessageUpwards,
 * and keeps touch positions in public fields for those receivers to read.
 */
using UnityEngine;

public sealed class scSimpleDrag : MonoBehaviour
{
	public string	sFunctionName;
	
	public string	sDragStartFcn;
	public string	sDragEndFcn;
	public string	sDragDeltaFcn;
	
	public Vector2	vDragPosition 	= Vector2.zero;
	public Vector2	vDragStartPos 	= Vector2.zero;
	public Vector2	vDragEndPos 	= Vector2.zero;
	
	public Vector2	vDragLength 	= Vector2.zero;
	public Vector2	vDeltaLength 	= Vector2.zero;
	
	void OnDrag(Vector2 vDelta)
	{
		// vDeltaLength adds the previous and current deltas, and vDragLength is start minus the
		// current touch, so a drag to the right gives a negative x.
		vDeltaLength = vDragPosition + vDelta;

		// store the delta
		vDragPosition	= vDelta;
		
		// work out the drag length
		vDragLength = vDragStartPos - UICamera.lastTouchPosition;
		
		// message
		if (null != sFunctionName)
			SendMessageUpwards(sFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
		
		if (null != sDragDeltaFcn)
			SendMessageUpwards(sDragDeltaFcn, gameObject, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnDragStart()
	{
		// vDragStartPos is recorded only when a start handler is named.
		if (null != sDragStartFcn)
		{
			vDragStartPos = UICamera.lastTouchPosition;
			SendMessageUpwards(sDragStartFcn, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnDragEnd()
	{
		if (null != sDragEndFcn)
		{
			vDragEndPos = UICamera.lastTouchPosition;
			SendMessageUpwards(sDragEndFcn, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
