/*
 * A button that sends "ActionOptions" and uses the settings sprites and select sound.
 */
using UnityEngine;

public sealed class ButtonOptions : ButtonBase
{
	protected override void Start()
	{
		base.Start();
		
		_functionName = "ActionOptions";
		_spriteName = "btn_settings";
		_spriteNamePress = "btn_settings_press";
		_sfx = "UI/SFX/Select";
	}
}
