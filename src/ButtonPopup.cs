/*
 * A popup button whose colour type sets its sprites, sound and label outline colour, while the
 * public FunctionName field sets the message it sends. SetType can be called at any time and ends
 * with Refresh, so the sprite changes at once.
 */
using UnityEngine;

public sealed class ButtonPopup : ButtonBase
{
	public enum ButtonType
	{
		GREEN, 
		RED, 
		BLACK, 
		GOLD, 
		BLUE, 
		X
	}
	
	public string		FunctionName;
	public ButtonType	Type;
	
	protected override void Start()
	{
		base.Start();
		
		_functionName = FunctionName;
		SetType(Type);
	}
	
	public void SetFunctionName(string functionName)
	{
		// Keeps the public field and the message used on click in step.
		_functionName = FunctionName = functionName;
	}
	
	public void SetType(ButtonType type)
	{
		Type = type;
		
		if(Type == ButtonType.RED)
		{
			_spriteName = "btn_basic_large_red";
			_spriteNamePress = "btn_basic_large_red_press";
			_sfx = "UI/SFX/Cancel";
			
			SetLabelColor(new Color(0.51f, 0.13f, 0.13f));
		}
		else if(Type == ButtonType.BLACK)
		{
			_spriteName = "btn_basic_black";
			_spriteNamePress = "btn_basic_black_press";
			_sfx = "UI/SFX/Select";
			
			SetLabelColor(new Color(0.0f, 0.0f, 0.0f));
		}
		else if(Type == ButtonType.GOLD)
		{
			_spriteName = "btn_basic_large_gold";
			_spriteNamePress = "btn_basic_large_gold_press";
			_sfx = "UI/SFX/Select";
			
			SetLabelColor(new Color(0.46f, 0.29f, 0.07f));
		}
		else if(Type == ButtonType.BLUE)
		{
			_spriteName = "btn_basic_large_blue";
			_spriteNamePress = "btn_basic_large_blue_press";
			_sfx = "UI/SFX/Select";
			
			SetLabelColor(new Color(0.03f, 0.42f, 0.75f));
		}
		else if(Type == ButtonType.X)
		{
			// X sets no label colour, so the label keeps whatever effect colour it already had.
			_spriteName = "btn_x";
			_spriteNamePress = "btn_x_press";
			_sfx = "UI/SFX/Cancel";
		}
		else
		{
			// GREEN and any other value end up here as the default look.
			_spriteName = "btn_basic_large_green";
			_spriteNamePress = "btn_basic_large_green_press";
			_sfx = "UI/SFX/Select";
			
			SetLabelColor(new Color(0.16f, 0.39f, 0.11f));
		}
		
		Refresh();
	}
	
	private void SetLabelColor(Color color)
	{
		// Looks up the first UILabel on this object or its children on every call; with no label,
		// the change is skipped.
		UILabel label = transform.GetComponentInChildren<UILabel>();
		
		if(label != null)
		{
			label.effectColor = color;
		}
	}
	
	public void SetLabel(string text)
	{
		UILabel label = transform.GetComponentInChildren<UILabel>();
		
		if(label != null)
		{
			label.text = text;
		}
	}
}
