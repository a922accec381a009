using UnityEngine;

/// <summary>
/// One kind of power-up: it starts (OnPowerUpStart), runs for _duration seconds of game time and
/// ends (OnPowerUpEnd). The PowerUpManager runs it.
/// </summary>
public class PowerupDef
{
    protected float _duration = 0.0f;
    public TileId PowerUpType;

    private float _endTime;

    /// <summary>
    /// Starts the power-up for its own duration, or for duration seconds when that is above 0
    /// (a pickup sets its own).
    /// </summary>
    internal void Begin(float duration)
    {
        if (duration > 0.0f)
        {
            _duration = duration;
        }
        _endTime = Time.time + _duration;
        OnPowerUpStart();
    }

    internal bool IsOver()
    {
        return Time.time >= _endTime;
    }

    internal void End()
    {
        OnPowerUpEnd();
    }

    protected virtual void OnPowerUpStart()
    {
    }

    protected virtual void OnPowerUpEnd()
    {
    }
}
