// Stands in for the NGUI toolkit: UIPanel, the clipping area its widgets are drawn in.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public Vector2 clipOffset = Vector2.zero;
	public int depth;
}
