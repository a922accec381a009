/*
 * Serves as the base for in-game tutorial overlays. It holds the step counter that each subclass's
 * Trigger reads and advances, zeroes it on Start and ResetStep, and offers empty control-layout
 * hooks plus helpers that show or hide a hand object.
 */
using UnityEngine;

public abstract class TutorialOverlay : MonoBehaviour
{
	protected int step;

////////////////////////////////////////////////////////////////////////////////
// Public interface
////////////////////////////////////////////////////////////////////////////////
	public abstract void Trigger();

////////////////////////////////////////////////////////////////////////////////
// Protected interface
////////////////////////////////////////////////////////////////////////////////
	protected virtual void Start()
	{
		step = 0;
	}
	
	public virtual void ResetStep()
	{
		step = 0;
	}
	
	public virtual void SetupForVirtualDPadControls(bool dpadOnLeft)
	{
		
	}
	
	public virtual void SetupForSlideControls(bool dpadOnLeft)
	{
		
	}

	/// <summary>
	/// Restarts every UITweener on the hand from its beginning each time the hand is shown.
	/// </summary>
	protected void ShowHand(GameObject hand)
	{
		hand.SetActive(true);
		
		UITweener[] tweens = hand.GetComponents<UITweener>();
		for(int i=0; i<tweens.Length; i++)
		{
			tweens[i].ResetToBeginning();
			tweens[i].PlayForward();
		}
	}

	protected void HideHand(GameObject hand)
	{
		hand.SetActive(false);
	}
}
