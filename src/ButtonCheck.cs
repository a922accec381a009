using UnityEngine;

/// <summary>
/// Option button with a check mark that sends FunctionName. The screen that owns it sets the mark.
/// </summary>
public sealed class ButtonCheck : ButtonBase
{
    public string FunctionName;
    public UISprite CheckMark;

    protected override void Start()
    {
        base.Start();

        _functionName = FunctionName;
        _spriteName = "btn_check";
        _spriteNamePress = "btn_check_press";
        _sfx = "UI/SFX/Select";
        Refresh();
    }

    public void Check()
    {
        CheckMark.enabled = true;
    }

    public void Uncheck()
    {
        CheckMark.enabled = false;
    }
}
