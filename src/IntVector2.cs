/// <summary>
/// A grid position or step. y grows upward, so up is (0, 1) and the tile above p is p + up.
/// </summary>
public struct IntVector2
{
    public int x;
    public int y;

    public IntVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static IntVector2 zero  { get { return new IntVector2(0, 0); } }
    public static IntVector2 up    { get { return new IntVector2(0, 1); } }
    public static IntVector2 down  { get { return new IntVector2(0, -1); } }
    public static IntVector2 left  { get { return new IntVector2(-1, 0); } }
    public static IntVector2 right { get { return new IntVector2(1, 0); } }

    public static IntVector2 operator +(IntVector2 a, IntVector2 b)
    {
        return new IntVector2(a.x + b.x, a.y + b.y);
    }

    public static IntVector2 operator -(IntVector2 a, IntVector2 b)
    {
        return new IntVector2(a.x - b.x, a.y - b.y);
    }

    /// <summary>
    /// Scales both components by the same factor, so right * 3 gives (3, 0) and up * -2 gives (0,
    /// -2).
    /// </summary>
    public static IntVector2 operator *(IntVector2 a, int d)
    {
        return new IntVector2(a.x * d, a.y * d);
    }

    public static bool operator ==(IntVector2 a, IntVector2 b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(IntVector2 a, IntVector2 b)
    {
        return !(a == b);
    }

    /// <summary>
    /// Gives false for null and for any boxed value that is not an IntVector2; otherwise it matches
    /// the component-wise == above.
    /// </summary>
    public override bool Equals(object other)
    {
        return other is IntVector2 && this == (IntVector2)other;
    }

    public override int GetHashCode()
    {
        // Equal vectors always hash alike: (1, 2) gives 7919 + 2 = 7921. Distinct vectors can
        // collide, since (0, 7919) also gives 7919 + 0 = 7919, the same as (1, 0).
        return x * 7919 + y;
    }

    public override string ToString()
    {
        // Formats as "(x, y)", so left + down prints "(-1, -1)".
        return "(" + x + ", " + y + ")";
    }
}
