/*
 * FPLeg models one flight-plan leg from a start Wpt to an end Wpt. Construction links the two
 * waypoints to each other and stamps the end waypoint with the leg's magnetic track and distance.
 * The public constructor also picks a cross-track tolerance from the ARINC 424 leg type and the
 * end waypoint's owner type. Geometry queries (along-track, cross-track, abeam, before/after,
 * containment, distance to leg, intercepts and line-of-sight points) pass the two positions to
 * LegHelper, NavMath, Geo and GeoPoint. Recalc must be called after a waypoint moves so the end
 * waypoint's stored track and distance stay current. Most members read StartWpt and EndWpt without
 * null checks, so both must be set first.
 */
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using System;
using System.Linq;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    public partial class FPLeg
    {
        /// <summary>
        /// Backing field for Passed, whose setter also pushes the flag to both waypoints.
        /// </summary>
        private bool mPassed;
        /// <summary>
        /// Written only through NextLeg, which also caches that leg's magnetic course.
        /// </summary>
        private FPLeg nextLeg;
        private double mNextLegCourseDeg;
        private double mLastXtToNextLeg;
        private double mRadius;
        private double mXTkToleranceNm;
        private bool mVectorStarted;

        /// <summary>
        /// Starts at a 1 NM tolerance; Clone relies on this constructor and then overwrites the
        /// tolerance with the copied value.
        /// </summary>
        public FPLeg()
        {
            XtkToleranceNm = 1;
        }

        /// <summary>
        /// Wraps raw positions in new Wpt objects. The tolerance switch of the Wpt constructor is
        /// not run here, so XtkToleranceNm keeps the double default of 0.
        /// </summary>
        internal FPLeg(GeoPoint start, GeoPoint end)
        {
            var startLeg = new Wpt(start, mag_var.N);
            var endLeg = new Wpt(end, mag_var.N);

            StartWpt = startLeg;
            EndWpt = endLeg;

            // The two-way link matters because TrackMagnetic and TrackTrue read
            // StartWpt.PreviousWaypoint when the two ends match.
            startLeg.NextWaypoint = endLeg;
            endLeg.PreviousWaypoint = startLeg;

            if (endLeg != null && endLeg.Position != null && !EndWpt.Position.IsEmpty)
            {
                if (startLeg != null && startLeg.Position != null && !StartWpt.Position.IsEmpty)
                {
                    // Track and distance are stamped only when both positions are present, since
                    // both are measured between the two positions.
                    endLeg.Track = TrackMagnetic;
                    endLeg.TrackDistance = startLeg.Position.DistanceTo(endLeg.Position);
                }

                // Leg type and radius come from the Leg data attached to the end waypoint, so a
                // leg takes its kind from the fix it ends at.
                if (endLeg.Leg != null)
                {
                    LegType = endLeg.Leg.Type;
                    if (endLeg.Leg.Radius != null)
                        RadiusNm = (double)endLeg.Leg.Radius;
                }
            }
        }

        /// <summary>
        /// startWpt and endWpt are dereferenced before any null check, so both must be non-null.
        /// </summary>
        public FPLeg(Wpt startWpt, Wpt endWpt)
        {
            StartWpt = startWpt;
            EndWpt = endWpt;

            startWpt.NextWaypoint = endWpt;
            endWpt.PreviousWaypoint = startWpt;

            if (endWpt != null && endWpt.Position != null && !EndWpt.Position.IsEmpty)
            {
                if (startWpt != null && startWpt.Position != null && !StartWpt.Position.IsEmpty)
                {
                    endWpt.Track = TrackMagnetic;
                    endWpt.TrackDistance = startWpt.Position.DistanceTo(endWpt.Position);
                }

                if (endWpt.Leg != null)
                {
                    LegType = endWpt.Leg.Type;
                    if (endWpt.Leg.Radius != null)
                        RadiusNm = (double)endWpt.Leg.Radius;
                }
            }

            // Tighter tolerances go to curved, turning and holding legs. Example for the default
            // case: with AllowedCourseVarianceNM at 2 the tolerance is min(1, 2) = 1 NM; at 0.6 it
            // is 0.6 NM. Waypoints owned by an approach get 0.5 NM instead.
            switch (LegType)
            {
                case ARINC424LegType.RF_RadiusToFix:
                    XtkToleranceNm = 0.1;
                    break;

                case ARINC424LegType.AF_ArcToFix_DMEArc:
                    XtkToleranceNm = 0.25;
                    break;

                case ARINC424LegType.PI_ProcedureTurnFollowedByCourseToFix:
                    XtkToleranceNm = 0.4;
                    break;

                case ARINC424LegType.HF_HoldAtFixAfterOneFullCircuit:
                case ARINC424LegType.HA_HoldAtFixAfterReachAnAltitude:
                case ARINC424LegType.HM_HoldATFixToManualTermination:
                    XtkToleranceNm = 0.25;
                    break;

                case ARINC424LegType.CI_CourseToInterceptNextLeg:
                case ARINC424LegType.VI_HeadingToInterceptNextLeg:
                    XtkToleranceNm = 0.5;  // ~900m CI/VI capture
                    break;

                default:
                    if (endWpt != null && endWpt.OwnerType != WptOwnerType.APPR)
                        XtkToleranceNm = Math.Min(1.0, AppSettings.AllowedCourseVarianceNM);
                    else
                        // APPR waypoints, get lower tolerance to enable precision approaches
                        XtkToleranceNm = 0.5;
                    break;
            }
        }

        // New unique, sequential id. Used to remember and sequence the legs.
        public int Index { get; set; }
        public ARINC424LegType LegType { get; set; }

        public Wpt StartWpt { get; set; }
        public Wpt EndWpt { get; set; }

        public FPLeg PrevLeg { get; set; }

        /// <summary>
        /// An empty string stands in for a leg with no end waypoint.
        /// </summary>
        public string Identifier
        {
            get { return EndWpt == null ? "" : EndWpt.Identifier; }
        }

        public WptOwnerType OwnerType
        {
            get { return EndWpt == null ? WptOwnerType.None : EndWpt.OwnerType; }
        }

        /// <summary>
        /// Both waypoints must be non-null. When legs share a Wpt instance, as SplitOnWaypoint
        /// produces, marking one leg passed also marks the neighbouring leg's shared waypoint.
        /// </summary>
        public bool Passed
        {
            get { return mPassed; }
            set
            {
                mPassed = value;
                StartWpt.Passed = value;
                EndWpt.Passed = value;
            }
        }

        public double AlongTrackDistanceNm(GeoPoint Pos)
        {
            return LegHelper.AlongTrackDistanceNm(this, Pos);
        }

        public GeoPoint StartPos
        {
            get { return StartWpt == null ? null : StartWpt.Position; }
        }

        public GeoPoint EndPos
        {
            get { return EndWpt == null ? null : EndWpt.Position; }
        }

        /// <summary>
        /// The cached course is a snapshot of the next leg's TrackMagnetic. It does not follow
        /// later waypoint moves unless NextLeg is assigned again. Assigning null leaves the
        /// previous course in place.
        /// </summary>
        public FPLeg NextLeg
        {
            get { return nextLeg; }
            set
            {
                nextLeg = value;
                if (value != null)
                {
                    NextLegCourseDeg = nextLeg.TrackMagnetic;
                }
            }
        }

        public double NextLegCourseDeg
        {
            get { return mNextLegCourseDeg; }
            set { mNextLegCourseDeg = value; }
        }

        public double LastXtToNextLeg
        {
            get { return mLastXtToNextLeg; }
            set { mLastXtToNextLeg = value; }
        }

        public double RadiusNm
        {
            get { return mRadius; }
            set { mRadius = value; }
        }

        /// <summary>
        /// Returns 0 when there is no end waypoint.
        /// </summary>
        public double TargetAltitudeFt
        {
            get
            {
                return EndWpt == null ? 0 : EndWpt.TargetAltitude;
            }
        }

        public double XtkToleranceNm
        {
            get { return mXTkToleranceNm; }
            set { mXTkToleranceNm = value; }
        }

        public bool VectorStarted
        {
            get { return mVectorStarted; }
            set { mVectorStarted = value; }
        }

        /// <summary>
        /// Recalculate variables that rely on the coordinates of the waypoints. Usually called when one waypoint has been moved
        /// </summary>
        public void Recalc()
        {
            // Returns silently if either position is missing, so the end waypoint keeps its
            // previous track and distance.
            if (StartWpt == null || EndWpt == null || StartWpt.Position == null || EndWpt.Position == null ||
                StartWpt.Position.IsEmpty || EndWpt.Position.IsEmpty)
            {
                return;
            }
            EndWpt.Track = TrackMagnetic;
            EndWpt.TrackDistance = StartWpt.Position.DistanceTo(EndWpt.Position);
        }

        public GeoPoint CenterPos
        {
            get { return Geo.Center(StartWpt.Position, EndWpt.Position); }
        }

        /// <summary>
        /// Waypoints are copied with Wpt.Clone. PrevLeg, NextLeg, Passed and VectorStarted are not
        /// copied. NextLegCourseDeg is copied directly because NextLeg is not set on the copy.
        /// </summary>
        public FPLeg Clone()
        {
            var foo = new FPLeg()
            {
                Index = Index,
                LegType = LegType,
                StartWpt = StartWpt != null ? StartWpt.Clone() : null,
                EndWpt = EndWpt != null ? EndWpt.Clone() : null,
                NextLegCourseDeg = NextLegCourseDeg,
                LastXtToNextLeg = LastXtToNextLeg,
                RadiusNm = RadiusNm,
                XtkToleranceNm = XtkToleranceNm,
            };
            return foo;
        }

        /// <summary>
        /// Legs match when both ends match by Wpt.Matches. This throws if this leg's StartWpt is
        /// null.
        /// </summary>
        public bool Matches(FPLeg leg)
        {
            if (leg == null || leg == null)
                return false;

            return StartWpt.Matches(leg.StartWpt) && EndWpt.Matches(leg.EndWpt);
        }

        /// <summary>
        /// These are the same three hold types that get a 0.25 NM tolerance in the constructor.
        /// </summary>
        public bool IsHoldLeg
        {
            get
            {
                return LegType == ARINC424LegType.HA_HoldAtFixAfterReachAnAltitude ||
                    LegType == ARINC424LegType.HF_HoldAtFixAfterOneFullCircuit ||
                    LegType == ARINC424LegType.HM_HoldATFixToManualTermination;
            }
        }

        /// <summary>
        /// CR course-to-radial legs count as procedure-turn legs alongside PI.
        /// </summary>
        public bool IsProcedureTurnLeg
        {
            get
            {
                return LegType == ARINC424LegType.PI_ProcedureTurnFollowedByCourseToFix ||
                       LegType == ARINC424LegType.CR_CourseToRadial;
            }
        }

        public bool IsVectorLeg
        {
            get { return EndWpt.OwnerType == WptOwnerType.Vector; }
        }

        /// <summary>
        /// None and Temporary owners count as enroute alongside Route and Airway.
        /// </summary>
        public bool IsEnrouteLeg
        {
            get
            {
                return new[] {
                    WptOwnerType.Route, WptOwnerType.Airway, WptOwnerType.None, WptOwnerType.Temporary
                }.Contains(EndWpt.OwnerType);
            }
        }

        public bool IsApprLeg
        {
            get
            {
                return new[] { WptOwnerType.ApprTransition, WptOwnerType.APPR }.Contains(EndWpt.OwnerType);
            }
        }

        /// <summary>
        /// Only APPR-owned legs qualify, so every final leg is also an approach leg, but
        /// approach-transition legs are not final.
        /// </summary>
        public bool IsFinalLeg
        {
            get
            {
                return new[] { WptOwnerType.APPR }.Contains(EndWpt.OwnerType);
            }
        }

        public bool HasCrossedInboundCourseDynamic(GeoPoint P, double groundspeedKts)
        {
            return LegHelper.HasCrossedInboundCourseDynamic(
                StartWpt.Position,
                EndWpt.Position,
                P,
                groundspeedKts);
        }

        /// <summary>
        /// Check whether the given position is off (to the right of or left of) the leg, compared to its
        /// end waypoint.
        /// </summary>
        /// <param name="pos">Position to look at.</param>
        /// <returns></returns>
        public bool PosIsAbeam(GeoPoint pos, double maxXT = 2)
        {
            if (pos == null)
                return false;

            GeoPoint s = StartWpt.Position;
            GeoPoint e = EndWpt.Position;

            // 1) Must be between the endpoints along the leg direction
            double along = AlongTrackDistanceNm(pos);
            // The position must project inside the leg and lie within maxXT on either side.
            // Example on a 10 NM leg with the default 2 NM: along 3 with cross-track -1.5 is
            // abeam; with cross-track 2.5 it is not; along 11 fails whatever the cross-track.
            if (along < 0 || along > this.TrackDistance)
                return false;

            // 2) Must be sufficiently close to the infinite line
            double xtk = Math.Abs(CrossTrackDistanceNm(pos));
            return xtk <= maxXT;
        }

        public double CrossTrackDistanceNm(GeoPoint pos)
        {
            return LegHelper.CrossTrackDistanceNm(this, pos);
        }

        /// <summary>
        /// Checks only the along-track range, with no limit on cross-track distance.
        /// </summary>
        public bool PosIsAbeamOld(GeoPoint Pos)
        {
            if (Pos == null)
                return false;

            double dt = LegHelper.AlongTrackDistanceNm(StartWpt.Position, EndWpt.Position, Pos);

            if (dt < 0 || dt > TrackDistance)
                return false;

            return true;
        }

        /// <summary>
        /// Uses the GeoPoint segment test against the two waypoints; Pos must be non-null.
        /// </summary>
        public bool PosIsBefore(GeoPoint Pos)
        {
            return Pos.IsBeforeSegment(StartWpt, EndWpt);
        }

        public bool PosIsAfter(GeoPoint Pos)
        {
            return Pos.IsPastSegment(StartWpt, EndWpt);
        }

        public double TrackDistanceFromStart(GeoPoint Pos)
        {
            return NavMath.AlongTrackDistance(StartWpt.Position, EndWpt.Position, Pos);
        }

        /// <summary>
        /// Goes negative once the position projects past the end. Example: on a 10 NM leg at 12 NM
        /// along-track this returns -2.
        /// </summary>
        public double TrackDistanceToEnd(GeoPoint Pos)
        {
            return TrackDistance - NavMath.AlongTrackDistance(StartWpt.Position, EndWpt.Position, Pos);
        }

        /// <summary>
        /// Measured live from the positions, unlike EndWpt.TrackDistance, which changes only at
        /// construction and in Recalc. Casting the null result throws when StartWpt.Position is
        /// null.
        /// </summary>
        public double TrackDistance
        {
            get { return (double)StartWpt.Position?.DistanceTo(EndWpt.Position); }
        }

        /// <summary>
        /// When start and end match, the leg has no direction of its own, so it takes the bearing
        /// from the waypoint before the start into the start, with the start's variation. Otherwise
        /// it uses start-to-end with the end's variation.
        /// </summary>
        public int TrackMagnetic
        {
            get
            {
                return (StartWpt.Matches(EndWpt) && StartWpt.PreviousWaypoint != null) ?
                    StartWpt.PreviousWaypoint.Position.BearingToMag(StartWpt.Position, StartWpt.MagVar) :
                    StartWpt.Position.BearingToMag(EndWpt.Position, EndWpt.MagVar);
            }
        }

        /// <summary>
        /// Same fallback rule as TrackMagnetic, without variation.
        /// </summary>
        public int TrackTrue
        {
            get
            {
                return (StartWpt.Matches(EndWpt) && StartWpt.PreviousWaypoint != null) ?
                    StartWpt.PreviousWaypoint.Position.BearingToTrue(StartWpt.Position) :
                    StartPos.BearingToTrue(EndPos);
            }
        }

        public bool IsSTARLeg
        {
            get { return EndWpt.OwnerType == WptOwnerType.STAR; }
        }

        /// <summary>
        /// True if either end is an overfly waypoint.
        /// </summary>
        public bool HasOverflyWaypoint
        {
            get { return StartWpt.IsOverflyWaypoint || EndWpt.IsOverflyWaypoint; }
        }

        public bool AbeamLeg(GeoPoint Pos)
        {
            return Pos.IsAbeamSegment(StartWpt, EndWpt);
        }

        /// <summary>Checks if a position is (roughly) on a leg.
        /// If all the following conditions are true the position is deemed to be on the leg.
        /// - distance from the leg line is at most 0.3 miles
        /// - distance from leg start is greater than or equal to 0 and at most the leg length
        /// - bearing offset from leg is within 20 degrees
        /// </summary>
        public bool ContainsPoint(GeoPoint p)
        {
            // The three checks run in order and stop at the first failure. along is the straight
            // distance from the start rather than a projection, so the bearing check rejects
            // points behind the start. Example: cross-track 0.2, 5 NM from the start on an 8 NM
            // leg, bearing 95 against track 90 gives true.
            if (StartWpt == null || EndWpt == null || p == null)
                return false;

            GeoPoint s = StartWpt.Position;
            GeoPoint e = EndWpt.Position;

            // 1. XTK check
            double xtk = Geo.CrossTrackDistanceNm(this, p);
            if (xtk > 0.3)
                return false;

            // 2. Distance-from-start check
            double along = Geo.DistanceNm(s, p);
            double legLength = Geo.DistanceNm(s, e);

            if (along < 0 || along > legLength)
                return false;

            // 3. Bearing alignment (DEG space)
            double bearingToP = Geo.Bearing(s, p);
            if (Geo.AngleDiff(bearingToP, TrackTrue) > 20.0)
                return false;

            return true;
        }

        public double DistanceOffTrack(GeoPoint Pos)
        {
            return NavMath.CrossTrackDistanceNm(StartWpt.Position, EndWpt.Position, Pos);
        }

        /// <summary>
        /// Shortens this leg so it ends at wpt and returns a new leg from wpt to the old end. Only
        /// the new leg's waypoints are relinked. Nothing here inserts the new leg into a chain,
        /// sets indexes or calls Recalc on this leg.
        /// </summary>
        internal FPLeg SplitOnWaypoint(Wpt wpt)
        {
            if (wpt == null || wpt.Position.IsEmpty)
                return null;
            var newLeg = new FPLeg(wpt, EndWpt);
            EndWpt = wpt;
            return newLeg;
        }

        /// <summary>
        /// Identical to the other overload apart from rejecting a negative index; the index is not
        /// used otherwise.
        /// </summary>
        internal FPLeg SplitOnWaypoint(int index, Wpt wpt)
        {
            if (index < 0 || wpt == null || wpt.Position.IsEmpty)
                return null;
            var newLeg = new FPLeg(wpt, EndWpt);
            EndWpt = wpt;
            return newLeg;
        }

        /// <summary>
        /// Calculates the distance of a position from a leg
        /// </summary>
        /// <param name="pos">The position from which the distance is to be calculated</param>
        /// <returns>The position distance from the leg</returns>
        public double DistanceToLeg(GeoPoint pos)
        {
            // Before the start this returns the distance to the start, beyond the end the distance
            // to the end, and in between the absolute cross-track distance. Example on a 10 NM
            // leg: along -2 gives the distance to the start; along 4 with cross-track -0.7 gives
            // 0.7.
            GeoPoint s = StartWpt.Position;
            GeoPoint e = EndWpt.Position;

            double dtrack = NavMath.AlongTrackDistance(s, e, pos);
            double xTrackDist = DistanceOffTrack(pos);
            
            if (dtrack < 0)
            {
                return pos.DistanceTo(s);
            }
            else if (dtrack > TrackDistance)
            {
                return pos.DistanceTo(e);
            }
            else
            {
                return Math.Abs(xTrackDist);
            }
        }

        /// <summary>
        /// True when an infinite line through s on the given course crosses this leg's segment.
        /// </summary>
        internal bool CheckIfLegIntersects(GeoPoint s, int course)
        {
            return LegHelper.IntersectInfiniteLineWithSegment(StartPos, EndPos, s, course) != null;
        }

        /// <summary>
        /// Determines whether the shortest way to the course is left or right.
        /// </summary>
        /// <param name="p"> Our GPS position</param>
        /// <returns></returns>
        internal TurnDirection GetShortestTurn(GeoPoint p)
        {
            // A positive frame X maps to a right turn and a negative one to a left turn. Exactly
            // zero returns Shortest.
            var frame = LegHelper.ProjectToLegFrame(this, p);

            double crossTrack = frame.X;

            if (crossTrack > 0)
                return TurnDirection.Right;
            else if (crossTrack < 0)
                return TurnDirection.Left;
            else
                return TurnDirection.Shortest;
        }


        /// <summary>
        /// Returns the crossing point, or whatever NavMath returns when there is none, instead of a
        /// flag; the arguments go to NavMath in a different order.
        /// </summary>
        internal GeoPoint CheckIfLegIntersects1(GeoPoint s, int course)
        {
            return NavMath.InfiniteLineIntersectsSegment(s, course, StartPos, EndPos);
        }

        /// <summary>
        /// Projects p onto the leg and returns the point at that fraction of the leg, clamped to
        /// the segment. Example on a 10 NM leg: along 4 gives t = 0.4; along 12 clamps to the end;
        /// along -3 clamps to the start. Legs shorter than 0.001 NM return the start position.
        /// </summary>
        internal GeoPoint GetLosPointP(GeoPoint p)
        {
            var frame = LegHelper.ProjectToLegFrame(this, p);

            double along = frame.S;               // along-track distance
            double total = TrackDistance;

            if (total < 0.001)
                return StartPos;  // degenerate leg

            double t = along / total;

            // clamp for capped LOS
            if (t < 0.0) t = 0.0;
            if (t > 1.0) t = 1.0;

            return LegHelper.InterpolateAlongLeg(StartPos, EndPos, t);
        }
    }
}
