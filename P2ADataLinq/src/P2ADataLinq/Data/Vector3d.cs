using System;

namespace P2ADataLinq.Data
{
    /// <summary>A 3D vector of doubles, used for earth-centred (ECEF) great-circle sums.</summary>
    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public bool IsZero => Length < 1e-12;

        /// <summary>The unit vector; a zero vector stays zero.</summary>
        public Vector3d Normalize()
        {
            double len = Length;
            return len < 1e-12 ? this : new Vector3d(X / len, Y / len, Z / len);
        }

        public static double Dot(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3d Cross(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    }
}
