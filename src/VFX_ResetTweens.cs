/*
 * Restarts groups of tweens together: PlayTweens rewinds each position, rotation, scale and alpha
 * tween in the assigned arrays to its start, then plays it forward.
 */
using UnityEngine;

/// <summary>
/// VFX Reset Tweens
/// </summary>
/// 
/// <remarks>
/// Resets the array of tweens to their initial state
/// </remarks>
public sealed class VFX_ResetTweens : MonoBehaviour
{
	//-----------------------------------------------
	public TweenPosition[]	twPosition;
	public TweenRotation[]	twRotation;
	public TweenScale[]		twScale;
	public TweenAlpha[]		twAlpha;

	//-----------------------------------------------
	// Plays the tweens
	//-----------------------------------------------
	public void PlayTweens()
	{
		int iLoop;
		// The four groups are handled in turn: position, rotation, scale, then alpha. Each tween
		// is rewound before it plays, so one that has finished or is halfway through starts again
		// from the beginning.
		for( iLoop = 0; iLoop < twPosition.Length; iLoop++ )
		{
			twPosition[ iLoop ].ResetToBeginning();
			twPosition[ iLoop ].PlayForward();
		}
		for( iLoop = 0; iLoop < twRotation.Length; iLoop++ )
		{
			twRotation[ iLoop ].ResetToBeginning();
			twRotation[ iLoop ].PlayForward();
		}
		for( iLoop = 0; iLoop < twScale.Length; iLoop++ )
		{
			twScale[ iLoop ].ResetToBeginning();
			twScale[ iLoop ].PlayForward();
		}
		for( iLoop = 0; iLoop < twAlpha.Length; iLoop++ )
		{
			twAlpha[ iLoop ].ResetToBeginning();
			twAlpha[ iLoop ].PlayForward();
		}
	}
}
