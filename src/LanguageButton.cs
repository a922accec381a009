/*
 * A selectable language entry: SetLanguage stores the shown label and language value, and Check or
 * Uncheck switch the checkmark, label effect color and sprite name.
 */
using UnityEngine;

public sealed class LanguageButton : ButtonBase
{
	public UILabel Label;

	private string _language;

	public UISprite Checkmark;

	private bool _isStarted;

	protected override void Start ()
	{
		base.Start();
		_functionName = "ActionSelect";
		// A sprite name set by Check or Uncheck before Start is kept here; only when none was set
		// does the plain one apply.
		if(_spriteName == null)
		{
			_spriteName = "btn_level";  
		}
		_spriteNamePress = "btn_level_press";

		_sfx = "UI/SFX/Select";

		_isStarted = true;
		Refresh();
	}

	public void SetLanguage(string label, string language)
	{
		Label.text = label;
		_language = language;
	}

	public string GetLanguage()
	{
		return _language;
	}

	public void Check()
	{
		Checkmark.enabled = true;
		SetLabelColor(new Color(0.46f, 0.29f, 0.07f));
	    _spriteName = "btn_level_gold";
	    // Before Start has run, Refresh is skipped; Start calls it once with whatever sprite name
	    // was set.
	    if (_isStarted)
	    {
	        Refresh();
	    }
	}

	public void Uncheck()
	{
		Checkmark.enabled = false;
		SetLabelColor(new Color(0.11f, 0.34f, 0.45f));
	    _spriteName = "btn_level";
	    if (_isStarted)
	    {
	        Refresh();
	    }
	}

	private void SetLabelColor(Color color)
	{
		var label = this.transform.GetComponentInChildren<UILabel>();
		if (label != null)
        {
            label.effectColor = color;
        }
	}

}
