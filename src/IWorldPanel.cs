/// <summary>
/// A world select tile (a cave's or the event's). The info popup it opens calls it back to enter
/// the world or to show it unlocked.
/// </summary>
public interface IWorldPanel
{
    void ActionSelectWorld();

    void Unlock();
}
