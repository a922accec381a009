// Stands in for the NGUI toolkit: UIWidget, the base of labels, sprites and textures. It keeps what it is
// told (colour, alpha, size, depth, anchors) and draws nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	/// <summary>One side's anchor: a target, a fraction of the target's size and a pixel offset.</summary>
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;
	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	/// <summary>Stretches the widget over the target: left edge on its left, right edge on its right.</summary>
	public void SetAnchor(Transform target)
	{
		leftAnchor = new AnchorPoint(0f) { target = target };
		rightAnchor = new AnchorPoint(1f) { target = target };
	}
}
