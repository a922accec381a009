/// <summary>
/// A ramp joining one horizontal and one vertical side (direction, e.g. _ur rises to the right).
/// A piece on it that moves toward the ramp's horizontal side goes diagonally, one cell across
/// and one cell up or down; any other move is an ordinary step.
/// </summary>
public sealed class TileSlant : TileBasic
{
    /// <summary>
    /// Where a piece on this ramp ends up when it moves in that direction.
    /// </summary>
    internal IntVector2 GetDestination(IntVector2 step)
    {
        IntVector2 horizontal = (direction & TileDirection._r) != 0 ? IntVector2.right : IntVector2.left;
        IntVector2 vertical = (direction & TileDirection._u) != 0 ? IntVector2.up : IntVector2.down;
        if (step == horizontal)
        {
            return tileGridPosition + horizontal + vertical;
        }
        return tileGridPosition + step;
    }

    /// <summary>
    /// The cell a diagonal move passes through: climbing needs the cell above the ramp, going
    /// down needs the cell beside it. A straight move passes through nothing but the ramp's own
    /// cell.
    /// </summary>
    public IntVector2 GetIntermediateTile(IntVector2 displacement)
    {
        if (displacement.x == 0 || displacement.y == 0)
        {
            return tileGridPosition;
        }
        if (displacement.y > 0)
        {
            return tileGridPosition + new IntVector2(0, displacement.y);
        }
        return tileGridPosition + new IntVector2(displacement.x, 0);
    }
}
