// Stands in for the NGUI toolkit: UIScrollBar, a bar whose value runs from 0 (start) to 1 (end).
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	float _value;

	public float value
	{
		get { return _value; }
		set { _value = Mathf.Clamp01(value); }
	}
}
