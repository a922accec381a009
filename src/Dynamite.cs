/// <summary>
/// Power-up lasting 0.1 that, on start, inserts a dynamite stick tile at the player's next grid
/// position, plays the dynamite spawn haptic preset, then lights that stick's fuse.
/// </summary>
public sealed class Dynamite : PowerupDef
{
    public Dynamite()
    {
        _duration = 0.1f;
        PowerUpType = TileId.Dynamite;
    }

    protected override void OnPowerUpStart()
    {
        TilePlayer tile = GameController.GetInstance().PlayerCharacter;
        TileDynamiteStick stick = GameController.GetInstance().InsertTile(tile.tileGridPositionNext, TileId.DynamiteStick, TileDirection._urdl) as TileDynamiteStick;

		sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.BD_DYNAMITE_SPAWN, 20, 0.2f, true, 0f);

        stick.LightFuse();
    }

    protected override void OnPowerUpEnd()
    {

    }
}
