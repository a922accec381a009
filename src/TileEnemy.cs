/// <summary>
/// An enemy: touching the player kills the player; a boulder falling on it buries it. It stands
/// still while time is stopped (the freeze power-up).
/// </summary>
public class TileEnemy : TileDynamic
{
    protected bool _isFrozen
    {
        get { return controller != null && controller.StopTime; }
    }

    protected virtual void OnEnable()
    {
    }

    /// <summary>
    /// A falling boulder landed on the enemy; it is killed right after.
    /// </summary>
    public virtual void OnBuried()
    {
    }

    /// <summary>
    /// The player may walk in (and dies); a boulder may fall in from directly above.
    /// </summary>
    public override bool CanOtherMoveIntoSelf(TileDynamic mover)
    {
        if (mover is TilePlayer)
        {
            return true;
        }
        TileFalling falling = mover as TileFalling;
        return falling != null && falling.isFalling && falling.tileGridPosition == tileGridPosition + IntVector2.up;
    }
}
