/*
 * Blinks this object's sprite between a pressed and a released hand image every quarter second,
 * showing the Target sprite only while pressed; Start shows the pressed frame first, then Update
 * flips the state each time the scheduled time passes.
 */
using UnityEngine;

public sealed class TutorialHand : MonoBehaviour
{
	private const float _animationDeltaTime = 0.25f;
	private float _updateTime;
	private bool _pressed = false;
	
	UISprite _sprite;
	
	public UISprite Target;
	public bool AnimatedWhenPaused = false;
	
	void Start()
	{
		float timeNow = Time.time;
		if(AnimatedWhenPaused == true)
			{ timeNow = RealTime.time; }
		_updateTime = timeNow + _animationDeltaTime;
		
		_sprite = GetComponent<UISprite>();
	    _pressed = true;
		Refresh ();	
	}
	
	void Update()
	{
		float timeNow = Time.time;
		if(AnimatedWhenPaused == true)
			{ timeNow = RealTime.time; }
		
		if (_updateTime < timeNow) 
		{
		    _pressed = ! _pressed;
			Refresh();
			// The next toggle is scheduled from the current time, not the old deadline, so a late
			// frame does not cause catch-up flips.
			_updateTime = timeNow + _animationDeltaTime;
		}
	}
	
	void Refresh()
	{
		if(_pressed )
		{
			if(Target != null)
				{ Target.enabled = true; }
			_sprite.spriteName = "hand_down_icon";
		}
		else
		{
			if(Target != null)
				{ Target.enabled = false; }
			_sprite.spriteName = "hand_icon";	
		}
			
	}
}
