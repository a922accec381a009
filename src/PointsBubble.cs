/*
 * Shows a score popup at a game-world position mapped to UI screen space and replays its child
 * tweens, while FinishAnimation hides both labels.
 */
using UnityEngine;

public sealed class PointsBubble : MonoBehaviour {
	public UILabel Points;
	public UILabel Bonus;
	private Vector3 _sourcePosition;

	private void Start () {
		Points.enabled = false;
		Bonus.enabled = false;
	}

	public void SetScore(int score, int bonus, int maxBonus, int multiplier, Vector2 newPosition)
	{
		// A score of zero or less hides both labels, yet the bubble still moves and its tweens
		// still replay.
		if(score > 0)
		{
			bool hasBonus = bonus > 0;

			Points.enabled = true;
			Points.text = score.ToString();


			if(hasBonus)
			{
				Bonus.text = "+" + bonus.ToString();
			}
			Bonus.enabled = hasBonus;
		}
		else
		{
			Points.enabled = false;
			Bonus.enabled = false;
		}

		_sourcePosition = newPosition;
		this.transform.position = UIController.GetInstance().TransformGameWorldPositionToUIScreenPosition(_sourcePosition);

		// reset the tweens
		UITweener[] animations = this.GetComponentsInChildren<UITweener>();
		// Each tween restarts from its beginning so that a reused bubble animates again.
		for(int i = 0; i < animations.GetLength(0); i++)
		{
			animations[i].ResetToBeginning();
			animations[i].PlayForward();
		}
	}

	public void FinishAnimation()
	{
		Points.enabled = false;
		Bonus.enabled = false;
	}


}
