/// <summary>
/// A level select screen (the caves' and the event's): its level panels report the chosen level
/// to it.
/// </summary>
public interface IScreenLevelSelect
{
    /// <param name="level">Zero (0) based level</param>
    void ActionLevelSelect(int level);
}
