/// <summary>
/// Opens the free-float view over the level (the freefloat screen) and gives ExtraTime more
/// seconds, as that screen announces.
/// </summary>
public sealed class Spyglass : PowerupDef
{
    public const int ExtraTime = 10;

    public Spyglass()
    {
        _duration = 0.1f;
        PowerUpType = TileId.FreeFloat;
    }

    protected override void OnPowerUpStart()
    {
        GameController.GetInstance().AddTime(ExtraTime);
        UIController.GetInstance().MoveForward("freefloat");
    }
}
