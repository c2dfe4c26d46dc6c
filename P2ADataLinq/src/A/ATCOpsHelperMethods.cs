/*
 * Estimates the altitude to reach over a remaining distance from a climb or descent rate and
 * ground speed; non-positive input gives 0.
 */
namespace A
{
    class ATCOpsHelperMethods
    {
        public static int GetCruiseAltForEnrouteWpt(double dRateOfClimbOrDescent, double dGSinKts, double dNMDistRmng)
        {
            if (dRateOfClimbOrDescent <= 0 || dGSinKts <= 0 || dNMDistRmng <= 0)
                return 0;
            // 60 over ground speed is minutes per nautical mile, so this is altitude change per
            // mile: rate 1000 at 300 knots gives 200, and 10 miles gives 2000.
            var prorRateOfClimbOrDescentPerMin = (dRateOfClimbOrDescent / dGSinKts) * 60.0;
            return (int)System.Math.Round(dNMDistRmng * prorRateOfClimbOrDescentPerMin);
        }
    }
}
