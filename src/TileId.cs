/// <summary>
/// Every kind of tile and item. Tile definitions name a kind by it, and the Inventory keeps its
/// counts in PlayerPrefs under the member name, so members are never renamed.
/// </summary>
public enum TileId
{
    Empty,
    Dirt,
    Wall,
    WallDestructible,
    Slant,
    Boulder,
    Diamond,
    Token,
    Player,
    Ghost,
    GhostSpawn,
    End,
    TutorialTrigger,
    DynamiteStick,

    // Power-ups: items in the Inventory and pickups in a level.
    Dynamite,
    StopTime,
    Score2x,
    FreeFloat,

    // Items that exist only in the Inventory.
    Premium,
    Energy,
    Life,
    Token_Reward,
    Token_Purchase,
    Token_Event,
}
