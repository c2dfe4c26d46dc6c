using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data.FltPlan
{
    // The flight-plan part of LegHelper: finding legs, route phases and intercept headings.
    public static partial class LegHelper
    {
        /// <summary>The leg nearest the position (the later one of two equally near).</summary>
        public static FPLeg GetNearestActiveLeg(IList<FPLeg> legs, GeoPoint pos)
        {
            FPLeg best = null;
            double bestDist = double.MaxValue;
            if (legs == null || pos == null) return null;
            foreach (var leg in legs)
            {
                if (leg?.StartPos == null || leg.EndPos == null) continue;
                double d = DistanceToSegmentNm(leg.StartPos, leg.EndPos, pos);
                if (d <= bestDist) { bestDist = d; best = leg; }
            }
            return best;
        }

        /// <summary>The leg on which the entry (start) point of the approach lies.</summary>
        public static FPLeg GetESPLeg(IList<FPLeg> legs, GeoPoint espPos) => GetNearestActiveLeg(legs, espPos);

        /// <summary>Approach once the approach is activated, terminal within 40 NM of either airport, en route otherwise.</summary>
        public static RoutePhase GetRoutePhase(FltPlan plan)
        {
            if (plan == null) return RoutePhase.None;
            if (plan.IsApproachActivated) return RoutePhase.Approach;
            var pos = DataMgr.userAcft?.Position;
            if (pos == null || pos.IsEmpty) return RoutePhase.Enroute;
            bool near(DataModel.Airport a) => a?.Position != null && pos.DistanceTo(a.Position) < 40;
            return near(plan.DepartureAirport) || near(plan.DestinationAirport) ? RoutePhase.Terminal : RoutePhase.Enroute;
        }

        /// <summary>Cross-track distances (NM) to engage, track and leave a leg; tighter near the airport, wider for fast aircraft.</summary>
        public static XtFactors GetXtFactors(AircraftType type, RoutePhase phase)
        {
            double scale = type == AircraftType.Airliner || type == AircraftType.BizJet || type == AircraftType.Commuter ? 1.5 : 1.0;
            switch (phase)
            {
                case RoutePhase.Approach: return new XtFactors(0.3 * scale, 0.1 * scale, 0.5 * scale);
                case RoutePhase.Terminal: return new XtFactors(0.5 * scale, 0.2 * scale, 1.0 * scale);
                default: return new XtFactors(1.0 * scale, 0.3 * scale, 2.0 * scale);
            }
        }

        /// <summary>Magnetic headings that close on the leg from the side the position is on (up to 60° off its track).</summary>
        public static HeadingRange GetLegInterceptHeadings(FPLeg leg, GeoPoint pos)
        {
            if (leg == null || pos == null) return new HeadingRange(0, 359);
            int track = leg.TrackMagnetic;
            return CrossTrackDistanceNm(leg, pos) > 0 ? new HeadingRange(track - 60, track) : new HeadingRange(track, track + 60);
        }

        /// <summary>
        /// Magnetic heading to intercept the leg: its track turned toward it by 20° plus 10° per NM
        /// off (at most 45°), times the factor. 0 without a leg.
        /// </summary>
        public static double GetInterceptHeadingToLeg(FPLeg leg, double factor, GeoPoint pos, float magVar)
        {
            if (leg == null || pos == null) return 0;
            double xt = CrossTrackDistanceNm(leg, pos);
            double angle = Math.Min(45, 20 + 10 * Math.Abs(xt)) * factor;
            double hdg = NavMath.Normalize360(leg.TrackMagnetic - Math.Sign(xt) * angle);
            return hdg == 0 ? 360 : hdg;
        }

        /// <summary>Angle between the heading and the leg's magnetic track (0–180).</summary>
        public static double GetInterceptAngle(GeoPoint pos, FPLeg leg, double heading) =>
            leg == null ? 0 : Math.Abs(Geo.TurnToBearingDegrees(leg.TrackMagnetic, heading));

        /// <summary>True when flying the heading closes on the leg (turned toward it, less than 90° off its track).</summary>
        public static bool WillInterceptLeg(FPLeg leg, GeoPoint pos, int heading)
        {
            if (leg == null || pos == null) return false;
            double xt = CrossTrackDistanceNm(leg, pos);
            double turn = Geo.TurnToBearingDegrees(leg.TrackMagnetic, heading);
            return Math.Abs(turn) < 90 && (xt == 0 || Math.Sign(turn) == -Math.Sign(xt));
        }
    }
}
