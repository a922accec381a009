using UnityEngine;

/// <summary>
/// A tile that can move over the grid. Each frame of play the GameController ticks it: when it
/// stands still it resolves where to go next (OnResolveTilePosition); a move to another cell
/// takes 1/speed seconds, during which the tile already belongs to the new cell. The visual
/// position follows the move; OnAnimateTileFinish can add an offset to it each frame.
/// </summary>
public class TileDynamic : TileBasic
{
    public TileType tileType = TileType.None;

    /// <summary>
    /// Cells per second.
    /// </summary>
    public float speed = 4.0f;

    /// <summary>
    /// True for tiles that may pick up power-ups (TilePowerup lets only these in).
    /// </summary>
    public bool isPowerUpCollector = false;

    /// <summary>
    /// True for a tile that is never pulled down by gravity.
    /// </summary>
    public bool isFreeFloat = false;

    protected IntVector2 _tileGridPositionNext;
    protected bool _killed;
    protected Vector2 _tileVisualPositionOffsetFromSelf = Vector2.zero;

    private float _moveProgress;
    private Vector2 _visualPosition;

    /// <summary>
    /// The cell the tile is moving to; its own cell while it stands still.
    /// </summary>
    public IntVector2 tileGridPositionNext
    {
        get { return _tileGridPositionNext; }
    }

    public bool isMoving
    {
        get { return _tileGridPositionNext != _tileGridPosition; }
    }

    public bool isKilled
    {
        get { return _killed; }
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    internal override void SetGridPosition(IntVector2 position)
    {
        _tileGridPosition = position;
        _tileGridPositionNext = position;
        _moveProgress = 0.0f;
        _visualPosition = GameController.GridToWorld(position);
        transform.localPosition = new Vector3(_visualPosition.x, _visualPosition.y, transform.localPosition.z);
    }

    internal void SetKilled(bool killed)
    {
        _killed = killed;
    }

    /// <summary>
    /// Where the tile wants to be next; its own position to stay.
    /// </summary>
    protected virtual IntVector2 OnResolveTilePosition()
    {
        return _tileGridPosition;
    }

    /// <summary>
    /// Called every tick after the visual position moved by positionDelta.
    /// </summary>
    protected virtual void OnAnimateTileFinish(Vector2 positionDelta)
    {
    }

    /// <summary>
    /// Kills the tile itself, as anything else killing it would.
    /// </summary>
    public void Suicide()
    {
        controller.KillTile(this);
    }

    public bool CheckIfSelfCanMoveToPosition(IntVector2 position)
    {
        return CheckIfSelfCanMoveToTileSet(controller.GetTile(position));
    }

    /// <summary>
    /// False outside the grid; otherwise the fixed tile and every other moving tile of the cell
    /// must let this tile in.
    /// </summary>
    public bool CheckIfSelfCanMoveToTileSet(TileSet tileSet)
    {
        if (tileSet == null)
        {
            return false;
        }
        if (tileSet.staticTile != null && !tileSet.staticTile.CanOtherMoveIntoSelf(this))
        {
            return false;
        }
        for (int i = 0; i < tileSet.dynamicTiles.Count; ++i)
        {
            TileDynamic other = tileSet.dynamicTiles[i];
            if (other != this && !other._killed && !other.CanOtherMoveIntoSelf(this))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Checks the cell and, if it can be entered, digs or enters its fixed tile (dirt is dug out,
    /// the exit ends the level). The move itself is made by the tick.
    /// </summary>
    public bool TryMovingSelfToTileSet(TileSet tileSet)
    {
        if (!CheckIfSelfCanMoveToTileSet(tileSet))
        {
            return false;
        }
        if (tileSet.staticTile != null)
        {
            tileSet.staticTile.OnDynamicTileEnter(this);
        }
        return true;
    }

    /// <summary>
    /// One step of play: finish or go on with the current move, resolve the next one while
    /// standing still, then place the tile where its move has got to.
    /// </summary>
    internal void Tick(float deltaTime)
    {
        if (isMoving)
        {
            _moveProgress += deltaTime * speed;
            if (_moveProgress >= 1.0f)
            {
                _tileGridPosition = _tileGridPositionNext;
                _moveProgress = 0.0f;
            }
        }

        if (!isMoving)
        {
            IntVector2 next = OnResolveTilePosition();
            if (_killed)
            {
                return;
            }
            if (next != _tileGridPosition && controller.MoveDynamicTile(this, next))
            {
                _tileGridPositionNext = next;
                _moveProgress = 0.0f;
            }
        }

        Vector2 visual = Vector2.Lerp(GameController.GridToWorld(_tileGridPosition), GameController.GridToWorld(_tileGridPositionNext), _moveProgress);
        Vector2 delta = visual - _visualPosition;
        _visualPosition = visual;

        _tileVisualPositionOffsetFromSelf = Vector2.zero;
        OnAnimateTileFinish(delta);
        visual += _tileVisualPositionOffsetFromSelf;
        transform.localPosition = new Vector3(visual.x, visual.y, transform.localPosition.z);
    }
}
