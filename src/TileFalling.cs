/// <summary>
/// A boulder: it falls while the cell below lets it in, and rests otherwise. Only a falling one
/// may enter the player's cell, from directly above, which kills the player (see
/// TilePlayer.CanOtherMoveIntoSelf); one falling on an enemy buries it.
/// </summary>
public sealed class TileFalling : TileDynamic
{
    public bool isFalling = false;

    public override bool CanOtherMoveIntoSelf(TileDynamic mover)
    {
        return false;
    }

    protected override IntVector2 OnResolveTilePosition()
    {
        IntVector2 below = tileGridPosition + IntVector2.down;
        if (!isFreeFloat && CheckIfSelfCanMoveToPosition(below))
        {
            isFalling = true;
            return below;
        }
        isFalling = false;
        return tileGridPosition;
    }
}
