// Stands in for the NGUI toolkit: UIInput, a text field. The start can set value; no keyboard types into it.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public string value = "";
	public int characterLimit;
	public Color activeTextColor = Color.white;

	/// <summary>Selected means it is UICamera's selected object.</summary>
	public bool isSelected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (value) UICamera.selectedObject = gameObject;
			else if (isSelected) UICamera.selectedObject = null;
		}
	}
}
