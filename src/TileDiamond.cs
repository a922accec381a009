/// <summary>
/// A diamond: the player collects it by moving in or grabbing it; it is worth points.
/// </summary>
public sealed class TileDiamond : TileDynamic
{
    public int points = 100;

    public int GetPoints()
    {
        return points;
    }

    public override bool CanOtherMoveIntoSelf(TileDynamic mover)
    {
        return mover is TilePlayer;
    }

    public override void OnDynamicTileEnter(TileDynamic objectEntering)
    {
        TilePlayer player = objectEntering as TilePlayer;
        if (player != null)
        {
            Collect(player);
        }
    }

    public override void OnGrab(TilePlayer player)
    {
        Collect(player);
    }

    void Collect(TilePlayer player)
    {
        if (!_killed)
        {
            player.OnCollectDiamond(this);
            Suicide();
        }
    }
}
