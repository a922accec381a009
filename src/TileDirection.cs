using System;

/// <summary>
/// Sides of a tile as bits, named by the sides they hold in the order up, right, down, left; so
/// _urdl is all four sides and _ur is up and right.
/// </summary>
[Flags]
public enum TileDirection
{
    None  = 0,
    _u    = 1 << 0,
    _r    = 1 << 1,
    _d    = 1 << 2,
    _l    = 1 << 3,
    _ur   = _u | _r,
    _rd   = _r | _d,
    _dl   = _d | _l,
    _ul   = _u | _l,
    _urdl = _u | _r | _d | _l,
}
