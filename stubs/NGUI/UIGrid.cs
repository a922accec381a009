// Stands in for the NGUI toolkit: UIGrid, lays out its children in a row or a column.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>Places the active children in order, one cell apart: rightwards, or downwards for Vertical.</summary>
	public void Reposition()
	{
		int index = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf) continue;
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(index * cellWidth, 0f, z)
				: new Vector3(0f, -index * cellHeight, z);
			index++;
		}
	}
}
