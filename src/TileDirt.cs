using UnityEngine;

/// <summary>
/// Earth that only the player gets through: moving in or grabbing it digs it out, leaving open
/// ground and showing anything hidden in it.
/// </summary>
public sealed class TileDirt : TileBasic
{
    public override bool CanOtherMoveIntoSelf(TileDynamic mover)
    {
        return mover is TilePlayer;
    }

    public override void OnDynamicTileEnter(TileDynamic objectEntering)
    {
        if (objectEntering is TilePlayer)
        {
            Dig();
        }
    }

    public override void OnGrab(TilePlayer player)
    {
        Dig();
    }

    void Dig()
    {
        VFXPoolManager pool = VFXPoolManager.GetInstance();
        if (pool != null)
        {
            pool.TriggerDirt(transform.position, Quaternion.identity);
        }
        controller.DigOut(tileGridPosition);
    }
}
