/*
 * Decides whether two waypoints count as connected by measuring the great-circle distance between
 * their positions with the haversine formula and comparing it against 0.5; a null waypoint is
 * never connected.
 */
using System;

namespace P2ADataLinq.Data.FltPlan
{
    public static class FltPlanMath
    {
        //
        // 总结:
        //     判断两个航路点是否“相连”（用经纬度距离小于 0.5 海里来判断）
        public static bool AreWaypointsConnected(Wpt a, Wpt b)
        {
            if (a == null || b == null)
            {
                return false;
            }

            return HaversineDistance(a.Position.Latitude, a.Position.Longitude, b.Position.Latitude, b.Position.Longitude) < 0.5;
        }

        //
        // 总结:
        //     用地球半径、经纬度等参数，通过哈弗辛公式计算两点之间的海里距离
        public static double HaversineDistance(double lat1, double lon1, double lat2, double lon2)
        {
            double dLat = DegreesToRadians(lat2 - lat1);
            double dLon = DegreesToRadians(lon2 - lon1);
            double a = Math.Sin(dLat / 2.0) * Math.Sin(dLat / 2.0) + Math.Cos(DegreesToRadians(lat1)) * Math.Cos(DegreesToRadians(lat2)) * Math.Sin(dLon / 2.0) * Math.Sin(dLon / 2.0);
            // Atan2 of sqrt(a) and sqrt(1 − a) gives the central angle in radians; for example,
            // points one degree of latitude apart give a ≈ 7.6e-5 and an angle ≈ 0.01745, which is
            // then scaled by the earth radius.
            double centralAngle = 2.0 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1.0 - a));
            return Geo.EarthRadiusNM * centralAngle;
        }

        //
        // 总结:
        //     将角度转换为弧度的方法（内部计算要用）
        private static double DegreesToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}
