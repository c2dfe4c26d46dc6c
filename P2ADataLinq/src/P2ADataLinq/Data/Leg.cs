/*
 * Models one flight-plan leg between two waypoints, with its course, radius, altitude target and a
 * cross-track tolerance picked by ARINC 424 leg type. The two-waypoint constructor takes course
 * from start to end position and copies type, radius and altitude from the end waypoint's leg
 * data. Setting NextLeg copies that leg's CourseDeg, so the following leg must be built before
 * linking. The geometry helpers test positions against the start-to-end segment and need both
 * waypoints set.
 */
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    public class Leg
    {
        public Leg()
        {
            // Only this constructor uses 1 nm; Type keeps its default value.
            XtkToleranceNm = 1;
        }
        public Leg(Wpt startWpt, Wpt endWpt)
        {

            this.startWpt = startWpt;
            this.endWpt = endWpt;

            // With no end waypoint, Type keeps its default value and the switch below still picks
            // a tolerance for it.
            if (endWpt != null)
            {

                if (startWpt != null)
                {
                    // Without a start waypoint CourseDeg stays 0.
                    CourseDeg = NavMath.BearingDeg(startWpt.Position.Latitude, startWpt.Position.Longitude, endWpt.Position.Latitude, endWpt.Position.Longitude);
                }

                if (endWpt.Leg != null)
                {
                    Type = endWpt.Leg.Type;
                    if (endWpt.Leg.Radius.HasValue) { RadiusNm = (double)endWpt.Leg.Radius.Value; }
                    // The altitude comes from the waypoint's TargetAltitude, and only when the leg
                    // has a constraint.
                    if (endWpt.Leg.AltitudeConstraint.HasValue) { TargetAltitudeFt = endWpt.TargetAltitude; }
                }
            }

            switch (Type)
            {
                case P2AEnums.ARINC424LegType.RF_RadiusToFix:
                    XtkToleranceNm = 0.1;
                    break;
                case P2AEnums.ARINC424LegType.AF_ArcToFix_DMEArc:
                    XtkToleranceNm = 0.25;
                    break;
                case P2AEnums.ARINC424LegType.PI_ProcedureTurnFollowedByCourseToFix:
                    XtkToleranceNm = 0.4;
                    break;
                case P2AEnums.ARINC424LegType.HF_HoldAtFixAfterOneFullCircuit:
                case P2AEnums.ARINC424LegType.HA_HoldAtFixAfterReachAnAltitude:
                case P2AEnums.ARINC424LegType.HM_HoldATFixToManualTermination:
                    XtkToleranceNm = 0.25;
                    break;
                // These two intercept types get the same configured tolerance as default.
                case P2AEnums.ARINC424LegType.CI_CourseToInterceptNextLeg:
                case P2AEnums.ARINC424LegType.VI_HeadingToInterceptNextLeg:
                    XtkToleranceNm = AppSettings.AllowedCourseVarianceNM;
                    break;
                default:
                    XtkToleranceNm = AppSettings.AllowedCourseVarianceNM;
                    break;
            }

        }

        public int Index { get; set; }
        public ARINC424LegType Type { get; set; }
        public Wpt startWpt { get; set; }
        public Wpt endWpt { get; set; }
        public Leg PrevLeg { get; set; }
        public Leg NextLeg
        {
            get => nextLeg;
            set
            {
                nextLeg = value;
                // Assigning null clears the link but keeps the previous NextLegCourseDeg.
                if (value != null)
                {
                    NextLegCourseDeg = nextLeg.CourseDeg;
                }
            }

        }

        private Leg nextLeg;

        public double CourseDeg { get; set; }
        public double NextLegCourseDeg { get; set; }
        public double RadiusNm { get; set; }
        public double TargetAltitudeFt { get; set; }
        public double XtkToleranceNm { get; set; }
        /// <summary>
        /// Recomputed on each read as the midpoint of the two waypoints.
        /// </summary>
        public GeoPoint CenterPos => Geo.Center(startWpt.Position, endWpt.Position);
        public bool PosIsAbeam(GeoPoint Pos)
        {
            // Only this helper guards against a null position.
            if (Pos == null) { return false; }
            return Pos.IsAbeamSegment(startWpt, endWpt);
        }
        public bool PosIsBefore(GeoPoint Pos) => Pos.IsBeforeSegment(startWpt, endWpt);
        public bool PosIsAfter(GeoPoint Pos) => Pos.IsPastSegment(startWpt, endWpt);
        /// <summary>
        /// Uses the end waypoint's magnetic variation.
        /// </summary>
        public int TrackMagnetic => startWpt.Position.BearingToMag(endWpt.Position, endWpt.MagVar);
        public int TrackTrue => startWpt.Position.BearingToTrue(endWpt.Position);
        /// <summary>
        /// Measures to the leg's midpoint, not to the nearest point on the segment.
        /// </summary>
        public double DistanceTo(GeoPoint aircraftPos) => CenterPos.DistanceTo(aircraftPos);
    }
}
