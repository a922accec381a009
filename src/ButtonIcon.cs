using UnityEngine;

/// <summary>
/// Round button with an icon on it that sends FunctionName. The icon shows IconName, or
/// IconNamePress while the button is held; callers that change the names call Refresh.
/// </summary>
public sealed class ButtonIcon : ButtonBase
{
    public string FunctionName;
    public string IconName;
    public string IconNamePress;
    public UISprite Icon;

    protected override void Start()
    {
        base.Start();

        _functionName = FunctionName;
        _spriteName = "btn_icon";
        _spriteNamePress = "btn_icon_press";
        _sfx = "UI/SFX/Select";
        Refresh();
    }

    /// <summary>
    /// The frame shows the press sprite exactly while the button is held, so the icon follows it.
    /// </summary>
    public override void Refresh()
    {
        base.Refresh();

        if (Icon != null)
        {
            bool pressed = _frame != null && _frame.spriteName == _spriteNamePress;
            Icon.spriteName = pressed ? IconNamePress : IconName;
        }
    }

    /// <summary>
    /// Shows another icon, named like the others: name, and name + "_press" while held.
    /// </summary>
    public void OverrideIcon(string iconName)
    {
        IconName = iconName;
        IconNamePress = iconName + "_press";
        Refresh();
    }
}
