/*
 * Drives a star progress bar: Reset stores three score thresholds, empties the stars and places
 * them along the bar, and SetScore sets a target fill width and lights each star whose threshold
 * is reached, while Update grows the fill toward that target a few units per frame. Reset must
 * come before SetScore, since the thresholds start at zero and a zero third threshold leaves the
 * target unchanged.
 */
using UnityEngine;

public sealed class ScoreBar : MonoBehaviour
{
	private const int _growSpeed = 2; // the amount of width units the bar grows with each frame
	public UISprite bar;
	public UISprite star1;
	public UISprite star2;
	public UISprite star3;

	private int _star1Threshold;
	private int _star2Threshold;
	private int _star3Threshold;
	
	private int _targetBarWidth;


	void Awake()
	{
		_star1Threshold = 0;
		_star2Threshold = 0;
		_star3Threshold = 0;
		
		_targetBarWidth = 0;
	}
	
	public void Reset(int star1Threshold, int star2Threshold, int star3Threshold)
	{
		_star1Threshold = star1Threshold;
		_star2Threshold = star2Threshold;
		_star3Threshold = star3Threshold;
		
		star1.spriteName = "hud_icn_star_empty";
		star2.spriteName = "hud_icn_star_empty";
		star3.spriteName = "hud_icn_star_empty";

		float barWidth = this.GetComponent<UIWidget>().width;
		
		// Stars sit at their threshold's share of the bar width, the third at the end; thresholds
		// 100, 200 and 400 on a 200-wide bar put them at 50, 100 and 200. A zero third threshold
		// leaves them in place and avoids dividing by zero.
		if(_star3Threshold > 0)
		{
			Vector3 tmpPos = star3.transform.localPosition;
			tmpPos.x = barWidth;
			star3.transform.localPosition = tmpPos;
			
			tmpPos.x = (float)star2Threshold / _star3Threshold * barWidth;
			star2.transform.localPosition = tmpPos;
			
			tmpPos.x = (float)star1Threshold / _star3Threshold * barWidth;
			star1.transform.localPosition = tmpPos;
		}
		
		bar.GetComponent<UIWidget>().width = 0;
	}
	
	void Update () {
		// The fill only grows; a smaller target leaves it as it is until Reset sets it to zero.
		if(bar.width < _targetBarWidth)
		{
			// The last step snaps to the target so the width never passes it.
			if(_targetBarWidth - bar.width <= _growSpeed)
			{
				bar.width = _targetBarWidth;
			}
			else
			{
				bar.width += _growSpeed;
			}
			
		}
	}
	
	public void SetScore(int score)
	{
		float barWidth = this.GetComponent<UIWidget>().width;
		float progress = 0;
		if(_star3Threshold > 0)
		{
			// Progress is clamped to 0..1 of the third threshold, so a score of 300 of 400 on a
			// 200-wide bar targets width 150.
			progress = (float)score / _star3Threshold;
			progress = Mathf.Clamp(progress, 0, 1);
			float fullWidth = barWidth * progress;
			_targetBarWidth = (int)fullWidth;
		}
		
		
		// Stars are checked only when the first threshold is positive.
		if (0 < _star1Threshold)
		{
			// Comparing the sprite name limits each star's effects and sound to its first
			// crossing.
			if(score >= _star1Threshold &&
			   star1.spriteName != "hud_icn_star")
			{
				star1.spriteName = "hud_icn_star";
				star1.GetComponent<TweenScale>().PlayForward();
				star1.transform.FindChild("ptVFX").GetComponent<ParticleSystem>().Play();
				SoundManager.PlaySfx("DE_Default/SFX/BDAud_Star2");
			}
			
			if(score >= _star2Threshold &&
			   star2.spriteName != "hud_icn_star")
			{
				star2.spriteName = "hud_icn_star";
				star2.GetComponent<TweenScale>().PlayForward();
				star2.transform.FindChild("ptVFX").GetComponent<ParticleSystem>().Play();
			    SoundManager.PlaySfx("DE_Default/SFX/BDAud_Star2");
			}
			
			
			if(score >= _star3Threshold &&
			   star3.spriteName != "hud_icn_star")
			{
				star3.spriteName = "hud_icn_star";
				star3.GetComponent<TweenScale>().PlayForward();
				star3.transform.FindChild("ptVFX").GetComponent<ParticleSystem>().Play();
			    SoundManager.PlaySfx("DE_Default/SFX/BDAud_Star2");
			}

		}
	}
}
