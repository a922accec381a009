/*
 * A base for NGUI buttons that pulse in scale while held, swap sprite on press, send a named
 * message up the hierarchy on click with a sound, and pass keyboard selection to neighbouring
 * buttons with the arrow keys. Subclasses fill in the protected sprite names, message name and
 * sound path, usually in their Start after calling base.Start. OnPress stores the press state and
 * calls Refresh, which picks the target scale and sprite; Update then steps the scale toward that
 * target each frame. While locked, press, click and key input are all ignored.
 */
using UnityEngine;

public class ButtonBase : MonoBehaviour
{
	protected GameObject _up;
	protected GameObject _down;
	protected GameObject _left;
	protected GameObject _right;
	protected UISprite _frame;
	
	protected GameObject _target;
	protected string _functionName;
	protected string _sfx;
	protected string _spriteName;
	protected string _spriteNamePress;
	
	private bool _isPressed;
	private bool _isLocked;
	
	private float _scaleAtRest = 1.0f;
	private float _scaleAtPeek = 1.05f;
	private float _targetScale = 1.0f;
	
	protected virtual void Start()
	{
		if(_target == null)
		{
			// With no target set, messages start from the parent object and travel upward.
			_target = transform.parent.gameObject;
		}
		
		if(_frame == null)
		{
			_frame = GetComponent<UISprite>();
		}
		
		_isPressed = false;
		
		_targetScale = _scaleAtRest;
	}
	protected virtual void Update()
	{
		float fScale = this.transform.localScale.x;
		// The step is 0.1 per second of real time, so growing from 1.0 to 1.05 takes about half a
		// second.
		float fLerpSpeed = 0.1f * RealTime.deltaTime;
		bool bReachedTarget = false;
		
		if(!_isPressed)
			_targetScale = _scaleAtRest;
		
		// The scale moves by a fixed step and snaps to the target once it would pass it, so it
		// never overshoots.
		if(fScale < _targetScale)
		{
			fScale += fLerpSpeed;
			
			if(fScale >= _targetScale)
			{
				fScale = _targetScale;
				bReachedTarget = true;
			}
		}
		else if(fScale > _targetScale)
		{
			fScale -= fLerpSpeed;
			
			if(fScale <= _targetScale)
			{
				fScale = _targetScale;
				bReachedTarget = true;
			}
		}
		
		// While held, reaching either bound flips the target, so the button swings between 1.0 and
		// 1.05 until released; on release the check above pins the target back to rest.
		if(bReachedTarget && _isPressed)
		{
			if(_targetScale == _scaleAtPeek)
			{
				_targetScale = _scaleAtRest;
			}
			else
			{
				_targetScale = _scaleAtPeek;
			}
		}
		
		this.transform.localScale = Vector3.one * fScale;
	}
	
	void OnPress(bool isPressed)
	{
		if(enabled && !_isLocked)
		{
			_isPressed = isPressed;
			
			Refresh();
		}
	}
	
	public void OnClick()
	{
		if(enabled && !_isLocked)
		{
			TriggerAction();
		}
	}
	
	public virtual void Refresh()
	{
		if(_isPressed)
		{
			_targetScale = _scaleAtPeek;
			
			if(_frame != null)
			{
				_frame.spriteName = _spriteNamePress;
			}
		}
		else
		{
			_targetScale = _scaleAtRest;
			
			if(_frame != null)
			{
				_frame.spriteName = _spriteName;
			}
		}
	}
	
	protected void TriggerAction()
	{
		if(string.IsNullOrEmpty(_functionName))
		{
			return;
		}
		
		// Sent upward from _target with this button's GameObject as the argument, and a missing
		// receiver is not an error; with no function name set, neither the message nor the sound
		// happens.
		_target.SendMessageUpwards(_functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		SoundManager.PlaySfx(_sfx);
	}
	
	void OnKey(KeyCode key)
	{
		// An arrow key moves NGUI selection to the linked neighbour; a null neighbour leaves the
		// selection where it is.
		if(enabled && NGUITools.GetActive(gameObject) && !_isLocked)
		{
			switch(key)
			{
			case KeyCode.LeftArrow:
				if(_left != null)
					UICamera.selectedObject = _left;
				break;
			
			case KeyCode.RightArrow:
				if(_right != null)
					UICamera.selectedObject = _right;
				break;
			
			case KeyCode.UpArrow:
				if(_up != null)
					UICamera.selectedObject = _up;
				break;
			
			case KeyCode.DownArrow:
				if(_down != null)
					UICamera.selectedObject = _down;
				break;
			}
		}
	}
	
	public void OnSelect(bool isSelected)
	{
		
	}
	
	public void SetLocked(bool locked)
	{
		_isLocked = locked;
	}
}
