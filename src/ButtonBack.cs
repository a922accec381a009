using UnityEngine;

/// <summary>
/// Back button that sends ActionBack.
/// </summary>
public sealed class ButtonBack : ButtonBase
{
    protected override void Start()
    {
        base.Start();

        _functionName = "ActionBack";
        _spriteName = "btn_back";
        _spriteNamePress = "btn_back_press";
        _sfx = "UI/SFX/Cancel";
    }
}
