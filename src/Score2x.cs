/*
 * Sets double scoring for as long as PowerUpManager runs the power-up: the start sets the game's
 * score multiplier to 2 and shows the player's effect and countdown, and the end sets it to 1 and
 * hides them.
 */
using UnityEngine;

/// <summary>
/// Doubles the points scored while it runs.
/// </summary>
public sealed class Score2x : PowerupDef
{
    public Score2x()
    {
        // Ten seconds when used from the HUD; a pickup's duration above 0 replaces it in
        // PowerupDef.Begin.
        _duration = 10.0f;
        PowerUpType = TileId.Score2x;
    }

    protected override void OnPowerUpStart()
    {
        GameController.GetInstance().ScoreMultiplier = 2.0f;
        TilePlayer player = GameController.GetInstance().PlayerCharacter;
        if (player != null)
        {
            if (player.Score2xVFX != null)
            {
                player.Score2xVFX.SetActive(true);
            }
            if (player.ptScore2xCountdown != null)
            {
                player.ptScore2xCountdown.Play();
            }
        }
    }

    protected override void OnPowerUpEnd()
    {
        // Set to 1 rather than to the value before the start.
        GameController.GetInstance().ScoreMultiplier = 1.0f;
        TilePlayer player = GameController.GetInstance().PlayerCharacter;
        if (player != null)
        {
            if (player.Score2xVFX != null)
            {
                player.Score2xVFX.SetActive(false);
            }
            if (player.ptScore2xCountdown != null)
            {
                player.ptScore2xCountdown.Stop();
            }
        }
    }
}
