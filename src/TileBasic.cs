using UnityEngine;

/// <summary>
/// A tile on the level grid. A plain TileBasic is open ground: anything may move in and nothing
/// happens. Every cell holds one fixed tile (TileSet.staticTile); moving tiles derive from
/// TileDynamic. The GameController places tiles and tells them what happens to them.
/// </summary>
public class TileBasic : MonoBehaviour
{
    /// <summary>
    /// Sides the tile joins: set by InsertTile; a slant reads its ramp from it.
    /// </summary>
    public TileDirection direction = TileDirection._urdl;

    /// <summary>
    /// Sides on which the tile meets open ground, where its art shows an edge. Kept up to date by
    /// GameController.RefineSurroundingTiles.
    /// </summary>
    public TileDirection openSides = TileDirection.None;

    protected IntVector2 _tileGridPosition;

    public IntVector2 tileGridPosition
    {
        get { return _tileGridPosition; }
    }

    protected GameController controller
    {
        get { return GameController.GetInstance(); }
    }

    /// <summary>
    /// Called by the GameController when it puts the tile on the grid.
    /// </summary>
    internal virtual void SetGridPosition(IntVector2 position)
    {
        _tileGridPosition = position;
    }

    public virtual bool CanOtherMoveIntoSelf(TileDynamic mover)
    {
        return true;
    }

    /// <summary>
    /// A moving tile enters (or digs into) the cell of this tile.
    /// </summary>
    public virtual void OnDynamicTileEnter(TileDynamic objectEntering)
    {
    }

    /// <summary>
    /// The player grabs this tile from the next cell without moving.
    /// </summary>
    public virtual void OnGrab(TilePlayer player)
    {
    }

    /// <summary>
    /// Runs once when the tile is killed; the tile is destroyed after the returned delay in
    /// seconds.
    /// </summary>
    protected virtual float OnKilled()
    {
        return 0.0f;
    }

    /// <summary>
    /// Lets the GameController run OnKilled, which subclasses keep protected.
    /// </summary>
    internal float RunOnKilled()
    {
        return OnKilled();
    }
}
