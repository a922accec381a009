/*
 * A button that sends "ActionBack" and uses the X sprites and cancel sound.
 */
using UnityEngine;

public sealed class ButtonX : ButtonBase
{
	protected override void Start()
	{
		base.Start();
		
		_functionName = "ActionBack";
		_spriteName = "btn_x";
		_spriteNamePress = "btn_x_press";
		_sfx = "UI/SFX/Cancel";
	}
}
