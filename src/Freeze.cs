/// <summary>
/// Stops time while it runs: the clock halts and enemies stand still.
/// </summary>
public sealed class Freeze : PowerupDef
{
    public Freeze()
    {
        _duration = 10.0f;
        PowerUpType = TileId.StopTime;
    }

    protected override void OnPowerUpStart()
    {
        // With StopTime set, GameController.Update stops lowering the time left, so the level
        // cannot run out of time during the freeze.
        GameController.GetInstance().StopTime = true;
        TilePlayer player = GameController.GetInstance().PlayerCharacter;
        // Without a player or its countdown effect, only the clock stops.
        if (player != null && player.ptFreezeCountdown != null)
        {
            player.ptFreezeCountdown.Play();
        }
    }

    protected override void OnPowerUpEnd()
    {
        // The clock resumes from where it halted.
        GameController.GetInstance().StopTime = false;
        TilePlayer player = GameController.GetInstance().PlayerCharacter;
        if (player != null && player.ptFreezeCountdown != null)
        {
            player.ptFreezeCountdown.Stop();
        }
    }
}
