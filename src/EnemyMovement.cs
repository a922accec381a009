/// <summary>
/// The four headings an enemy walks in, and turning between them.
/// </summary>
public static class EnemyMovement
{
    /// <summary>
    /// None means no heading yet; turning from None starts at North.
    /// </summary>
    public enum Heading
    {
        None,
        North,
        East,
        South,
        West,
    }

    /// <summary>
    /// North is up the grid; None gives a zero step, so the enemy stays where it is.
    /// </summary>
    public static IntVector2 GetVectorForHeading(Heading heading)
    {
        switch (heading)
        {
            case Heading.North: return IntVector2.up;
            case Heading.East:  return IntVector2.right;
            case Heading.South: return IntVector2.down;
            case Heading.West:  return IntVector2.left;
        }
        return IntVector2.zero;
    }

    public static Heading ClockwiseHeading(Heading heading)
    {
        switch (heading)
        {
            case Heading.North: return Heading.East;
            case Heading.East:  return Heading.South;
            case Heading.South: return Heading.West;
            case Heading.West:  return Heading.North;
        }
        return Heading.North;
    }

    public static Heading AntiClockwiseHeading(Heading heading)
    {
        switch (heading)
        {
            case Heading.North: return Heading.West;
            case Heading.West:  return Heading.South;
            case Heading.South: return Heading.East;
            case Heading.East:  return Heading.North;
        }
        return Heading.North;
    }
}
