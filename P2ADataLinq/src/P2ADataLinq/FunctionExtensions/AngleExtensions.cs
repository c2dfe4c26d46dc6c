/*
 * Extension methods on double that convert between degrees and radians and wrap angles into fixed
 * ranges. NormalizeDegrees is the base step that the signed form and TurnAngleDeg build on.
 */
using System;

namespace P2ADataLinq.FunctionExtensions
{
    public static class AngleExtensions
    {
        // Convert degrees to radians
        public static double ToRadians(this double degrees)
        {
            return degrees * (Math.PI / 180.0);
        }

        // Convert radians to degrees
        public static double ToDegrees(this double radians)
        {
            return radians * (180.0 / Math.PI);
        }

        // Normalize degrees to the range [0, 360)
        public static double NormalizeDegrees(this double degrees)
        {
            // C# % keeps the sign of the dividend, so -30 gives -30 and adding 360 makes it 330;
            // 720 gives 0.
            double normalizedAngle = degrees % 360;
            if (normalizedAngle < 0)
            {
                normalizedAngle += 360;
            }
            return normalizedAngle;
        }

        // Normalize degrees to the range [-180, 180]
        public static double NormalizeDegreesSigned(this double degrees)
        {
            double normalizedAngle = NormalizeDegrees(degrees);
            // 270 becomes -90 and 180 stays 180, while -180 first normalizes to 180, so results
            // fall in (-180, 180].
            return normalizedAngle > 180 ? normalizedAngle - 360 : normalizedAngle;
        }
        public static double TurnAngleDeg(this double turnAngleRad)
        {
            var turnAngle = turnAngleRad.ToDegrees();
            turnAngle = turnAngle.NormalizeDegrees();
            // Folding past 180 gives an unsigned turn size in [0, 180]: -π/2 rad becomes -90, then
            // 270, then 90.
            if (turnAngle > 180) turnAngle = 360 - turnAngle;
            return turnAngle;
        }

    }
}
