namespace P2ADataLinq.Data
{
    /// <summary>FPLeg: the names the procedure code uses for its end fix and length.</summary>
    public partial class FPLeg
    {
        /// <summary>Name of the leg's end waypoint ("VC..." for a vector leg).</summary>
        public string Name => EndWpt?.Name ?? EndWpt?.Identifier ?? "";

        /// <summary>The waypoint the leg leads to.</summary>
        public Wpt Fix => EndWpt;

        /// <summary>Length of the leg, NM.</summary>
        public double Distance => StartPos == null || EndPos == null ? 0 : Geo.DistanceNM(StartPos, EndPos);

        /// <summary>The procedure leg the end waypoint was built from.</summary>
        public DataModel.TERPLeg Leg => EndWpt?.Leg;

        /// <summary>The end altitude was worked out (not published).</summary>
        public bool HasCalcAltAngle => EndWpt?.TargetAltitudeCalculated == true;

        /// <summary>The first waypoint from the leg's end on that has an altitude constraint.</summary>
        public Wpt ToAltitudeConstraint
        {
            get
            {
                for (var w = EndWpt; w != null; w = w.NextWaypoint == EndWpt ? null : w.NextWaypoint)
                    if (w.AltitudeConstraint != P2AEnums.AltitudeConstraint.NoRestriction) return w;
                return null;
            }
        }

        /// <summary>The leg still lies ahead (not passed yet).</summary>
        public bool Activated => !Passed;

        /// <summary>The leg starts on a runway the aircraft has not left yet (lined up, waiting).</summary>
        public bool IsLineUpAndWaitLeg => StartWpt?.Type == P2AEnums.WptType.Runway && !Passed;

        /// <summary>The leg that starts at the entry start point of an approach.</summary>
        public bool IsESP { get; set; }
    }
}
