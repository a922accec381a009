using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the power-ups of a level and knows which kinds the player has unlocked ("available",
/// kept in PlayerPrefs as "&lt;id&gt;.available"; a tutorial makes its kind available). A kind
/// runs at most once at a time.
/// </summary>
public sealed class PowerUpManager
{
    /// <summary>
    /// Raised when the player triggers a power-up (from the HUD, a key or a hint).
    /// </summary>
    public static event Action<TileId> PowerupTriggerEvent;

    private static readonly TileId[] Kinds = { TileId.Dynamite, TileId.StopTime, TileId.Score2x, TileId.FreeFloat };

    private List<PowerupDef> _active = new List<PowerupDef>();

    public bool CheckAvailable(TileId type)
    {
        return PlayerPrefs.GetInt(type.ToString() + ".available", 0) == 1;
    }

    public bool IsAvailable(TileId type)
    {
        return CheckAvailable(type);
    }

    public void MakeAvailable(TileId type)
    {
        PlayerPrefs.SetInt(type.ToString() + ".available", 1);
        PlayerPrefs.Save();
    }

    public void ClearAllAvailable()
    {
        for (int i = 0; i < Kinds.Length; ++i)
        {
            PlayerPrefs.DeleteKey(Kinds[i].ToString() + ".available");
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Starts a power-up of the kind; false if one is running already or the kind has none.
    /// </summary>
    public bool Use(TileId type)
    {
        if (IsRunning(type))
        {
            return false;
        }
        PowerupDef def = Create(type);
        if (def == null)
        {
            return false;
        }
        Run(def, 0.0f);
        if (PowerupTriggerEvent != null)
        {
            PowerupTriggerEvent(type);
        }
        return true;
    }

    /// <summary>
    /// A tile picked up a power-up in the level: its pickup sound plays and its power-up runs for
    /// the pickup's duration.
    /// </summary>
    public void Collect(GameObject collector, TilePowerup powerup)
    {
        if (powerup.pickupSound != null)
        {
            SoundManager.PlaySfx(powerup.pickupSound);
        }
        if (powerup.def != null && !IsRunning(powerup.def.PowerUpType))
        {
            Run(powerup.def, powerup.duration);
        }
    }

    /// <summary>
    /// Ends the power-ups whose time is up; called each frame of play.
    /// </summary>
    public void Update()
    {
        PowerupDef[] active = _active.ToArray();
        for (int i = 0; i < active.Length; ++i)
        {
            if (active[i].IsOver())
            {
                _active.Remove(active[i]);
                active[i].End();
            }
        }
    }

    /// <summary>
    /// Ends every running power-up (the level ends or is left).
    /// </summary>
    public void EndAll()
    {
        PowerupDef[] active = _active.ToArray();
        _active.Clear();
        for (int i = 0; i < active.Length; ++i)
        {
            active[i].End();
        }
    }

    private bool IsRunning(TileId type)
    {
        for (int i = 0; i < _active.Count; ++i)
        {
            if (_active[i].PowerUpType == type)
            {
                return true;
            }
        }
        return false;
    }

    private void Run(PowerupDef def, float duration)
    {
        _active.Add(def);
        def.Begin(duration);
    }

    private static PowerupDef Create(TileId type)
    {
        switch (type)
        {
            case TileId.Dynamite:  return new Dynamite();
            case TileId.StopTime:  return new Freeze();
            case TileId.Score2x:   return new Score2x();
            case TileId.FreeFloat: return new Spyglass();
        }
        return null;
    }
}
