// Stands in for the NGUI toolkit: UILabel, a widget showing a text.
using UnityEngine;

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;
	public Color effectColor = Color.black;
}
