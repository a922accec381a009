/// <summary>
/// What a moving tile is, for tiles that react only to some movers (the exit lets only the player
/// finish the level). Set on the tile's prefab.
/// </summary>
public enum TileType
{
    None,
    Player,
    Enemy,
    Falling,
    Collectable,
}
