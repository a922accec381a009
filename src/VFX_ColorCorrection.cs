/*
 * Exposes a write-only colour that sets _TintColor on the renderer material of the attached
 * particle system.
 */
using UnityEngine;

public sealed class VFX_ColorCorrection : MonoBehaviour
{
    //-----------------------------------------------
    //	 particleColor
    //-----------------------------------------------
	public Color particleColor
	{
		set 
		{
			particleSystem.renderer.material.SetColor("_TintColor", value);
		}
	}
}
