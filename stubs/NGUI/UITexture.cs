// Stands in for the NGUI toolkit: UITexture, a widget showing a texture (typed Texture2D, as every caller
// sets and reads it).
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture2D mainTexture;
}
