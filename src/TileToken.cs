/// <summary>
/// A treasure chest token: the player collects it by moving in or grabbing it. It may lie hidden
/// in dirt until that is dug out (GameController.HideToken).
/// </summary>
public sealed class TileToken : TileDynamic
{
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
            player.OnCollectToken();
            Suicide();
        }
    }
}
