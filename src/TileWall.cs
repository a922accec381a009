/// <summary>
/// Solid rock: nothing moves into it and explosions leave it standing (TileWallDestructible is
/// the kind that breaks).
/// </summary>
public class TileWall : TileBasic
{
    public override bool CanOtherMoveIntoSelf(TileDynamic mover)
    {
        return false;
    }
}
