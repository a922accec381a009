/// <summary>
/// The info popup of a world select tile (a cave's or the event's); UIController fills it in.
/// </summary>
public interface IWorldInfo
{
    void SetWorld(CaveInfo info, bool locked, string charmToUnlock, int required, int collected, IWorldPanel target);
}
