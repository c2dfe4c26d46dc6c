namespace P2ADataLinq.Data
{
    /// <summary>A 2D vector of doubles: local flat-earth X (east) and Y (north).</summary>
    public struct Vector2
    {
        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    /// <summary>Magnetic variation values: N is none (true and magnetic agree).</summary>
    public static class mag_var
    {
        public const float N = 0;
    }
}
