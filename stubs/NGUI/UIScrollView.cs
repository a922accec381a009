// Stands in for the NGUI toolkit: UIScrollView, a scrolled area driven by its scroll bar. Nothing is drawn,
// so the bar's value is the whole of the scroll position.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public UIScrollBar horizontalScrollBar;

	/// <summary>Back to the start of the content.</summary>
	public void ResetPosition()
	{
		if (horizontalScrollBar != null) horizontalScrollBar.value = 0f;
	}

	/// <summary>Brings the bar in line with the content; the bar already holds the position here.</summary>
	public void UpdatePosition() { }

	/// <summary>Moves the content to the bar's value; there is no content to move here.</summary>
	public void OnScrollBar() { }
}
