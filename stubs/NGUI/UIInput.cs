// Stands in for the NGUI toolkit: UIInput, a text field. The start can set value; no keyboard types into it.
// A change of value runs the onChange calls, as NGUI's does.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public int characterLimit;
	public Color activeTextColor = Color.white;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string _value = "";

	public string value
	{
		get { return _value; }
		set
		{
			if (_value == (value ?? "")) return;
			_value = value ?? "";
			foreach (EventDelegate call in onChange.ToArray()) call.Execute();
		}
	}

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
