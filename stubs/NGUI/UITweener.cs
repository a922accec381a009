// Stands in for the NGUI toolkit: UITweener, the base of the tweens. While enabled it moves from its start
// to its end over duration seconds (after delay), then disables itself and runs its onFinished calls.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public float delay;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float _factor;
	float _delayLeft;
	bool _begun;

	/// <summary>Plays on from where the tween stands.</summary>
	public void PlayForward()
	{
		enabled = true;
	}

	/// <summary>Back to the start, the delay to wait again.</summary>
	public void ResetToBeginning()
	{
		_factor = 0f;
		_delayLeft = delay;
		_begun = true;
		Sample(0f);
	}

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!_begun) { _begun = true; _delayLeft = delay; }
		if (_delayLeft > 0f)
		{
			_delayLeft -= delta;
			return;
		}
		_factor = duration > 0f ? Mathf.Clamp01(_factor + delta / duration) : 1f;
		Sample(_factor);
		if (_factor >= 1f)
		{
			enabled = false;
			foreach (EventDelegate call in onFinished.ToArray())
				if (call != null) call.Execute();
		}
	}

	/// <summary>Sets the tweened value at the given fraction (0 start, 1 end).</summary>
	protected abstract void Sample(float factor);
}
