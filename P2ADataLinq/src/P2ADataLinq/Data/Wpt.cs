using System;
using System.Xml.Serialization;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    /// <summary>
    /// A waypoint of a route, procedure or vector pattern: where it is, what it is, how it is
    /// reached and the altitude/speed it carries. Made from a navaid, fix, airport, runway end
    /// or procedure leg, or from a bare position. It is saved with the flight plan (XML), so
    /// the objects it was made from are not serialized.
    /// </summary>
    [Serializable]
    public partial class Wpt
    {
        public Wpt()
        {
        }

        public Wpt(string identifier, GeoPoint position, WptType type = WptType.Waypoint, string name = "")
        {
            Identifier = identifier;
            Name = string.IsNullOrEmpty(name) ? identifier : name;
            Position = position;
            Type = type;
        }

        public Wpt(GeoPoint position, string identifier, TERPLeg leg = null, double magVar = 0, object owner = null)
            : this(identifier, position, leg == null ? WptType.Waypoint : WptType.TERPLeg)
        {
            MagVar = (float)magVar;
            Owner = owner;
            if (leg != null) SetLeg(leg);
        }

        /// <summary>An unnamed point.</summary>
        public Wpt(GeoPoint position, float magVar) : this("", position)
        {
            MagVar = magVar;
        }

        public Wpt(NavFix fix)
            : this(fix.Identifier, fix.Position, WptType.NavFix, fix.Name)
        {
            Tag = fix;
            CountryCode = fix.CountryCode;
            MagVar = (float)(fix.MagVar ?? 0);
        }

        public Wpt(NavFix fix, AirwaySegment segment) : this(fix)
        {
            ViaType = RouteVia.viaAirway;
            Via = segment?.Airway?.Identifier ?? "";
            TopAltitude = (int)(segment?.TopAltitudeFt ?? 0);
            BottomAltitude = (int)(segment?.BottomAltitudeFt ?? 0);
        }

        public Wpt(VOR vor)
            : this(vor.Identifier, vor.Position, WptType.VOR, vor.Name)
        {
            Tag = vor;
            CountryCode = vor.CountryCode;
            Freq = (decimal)(vor.Frequency ?? 0);
            MagVar = (float)(vor.MagVar ?? 0);
        }

        public Wpt(NDB ndb)
            : this(ndb.Identifier, ndb.Position, WptType.NDB, ndb.Name)
        {
            Tag = ndb;
            CountryCode = ndb.CountryCode;
            Freq = (decimal)(ndb.Frequency ?? 0);
            MagVar = (float)(ndb.MagVar ?? 0);
        }

        public Wpt(Airport airport)
            : this(airport.IcaoCode, airport.Position, WptType.Airport, airport.Name)
        {
            Tag = airport;
            CountryCode = airport.CountryCode;
            MagVar = airport.MagVariation;
            TargetAltitude = (int)(airport.Elevation ?? 0);
        }

        /// <summary>A runway end; the threshold, or with atFarEnd the opposite end.</summary>
        public Wpt(Runway runway, bool atFarEnd)
            : this(P2AConstants.RUNWAY_NAME_PREFIX + runway.Name, atFarEnd ? runway.EndPosition : runway.Position, WptType.Runway, runway.Name)
        {
            Tag = runway;
            MagVar = runway._Airport?.MagVariation ?? 0;
            Track = (int)runway.Heading;
            TargetAltitude = (int)(runway.Elevation ?? runway._Airport?.Elevation ?? 0);
        }

        /// <summary>The fix of a procedure leg.</summary>
        public Wpt(TERPLeg leg, double magVar = 0)
            : this(leg.Position, leg.Identifier, leg, magVar)
        {
        }

        public static explicit operator Wpt(TERPLeg leg) => new Wpt(leg);

        private void SetLeg(TERPLeg leg)
        {
            Tag = leg;
            Leg = leg;
            if (leg.MagCourse != null && leg.MagCourse != 0) Track = (int)leg.MagCourse.Value;
            AltitudeConstraint = (AltitudeConstraint)(leg.AltitudeConstraint ?? 0);
            TopAltitude = (int)(leg.FirstAltitude ?? 0);
            BottomAltitude = (int)(leg.SecondAltitude ?? 0);
            TargetAltitude = TopAltitude;
            TargetSpeed = (int)(leg.FirstSpeed ?? 0);
            IsOverflyWaypoint = leg.OverFlyWaypoint ?? false;
        }

        #region Basic attributes

        public WptType Type { get; set; }

        public WptOwnerType OwnerType { get; set; }

        /// <summary>The procedure, airway or airport the waypoint belongs to (not saved).</summary>
        [XmlIgnore]
        public object Owner { get; set; }

        public string Identifier { get; set; }

        public string Name { get; set; }

        public string CountryCode { get; set; }

        /// <summary>Name of the airway or procedure it is reached by.</summary>
        public string Via { get; set; } = "";

        public string viaName { get => Via; set => Via = value; }

        public RouteVia ViaType { get; set; }

        public GeoPoint Position { get; set; }

        public float MagVar { get; set; }

        public decimal Freq { get; set; }

        public bool Passed { get; set; }

        /// <summary>The object the waypoint was made from (not saved).</summary>
        [XmlIgnore]
        public object Tag { get; set; }

        /// <summary>The procedure leg the waypoint ends (not saved).</summary>
        [XmlIgnore]
        public TERPLeg Leg { get; set; }

        [XmlIgnore]
        public Wpt PreviousWaypoint { get; set; }

        [XmlIgnore]
        public Wpt NextWaypoint { get; set; }

        #endregion

        #region Altitudes, speeds and track

        public AltitudeConstraint AltitudeConstraint { get; set; }

        /// <summary>Same constraint under the procedure-data name.</summary>
        [XmlIgnore]
        public AltitudeConstraint Constraint { get => AltitudeConstraint; set => AltitudeConstraint = value; }

        public int TopAltitude { get; set; }

        public int BottomAltitude { get; set; }

        public int TargetAltitude { get; set; }

        public bool TargetAltitudeCalculated { get; set; }

        public int TargetSpeed { get; set; }

        public bool IsOverflyWaypoint { get; set; }

        public bool ManualTermination { get; set; }

        /// <summary>Magnetic course of the leg that ends here.</summary>
        public int Track { get; set; }

        /// <summary>Length (NM) of the leg that ends here.</summary>
        public double TrackDistance { get; set; }

        public TimeSpan TrackETE { get; set; }

        [XmlIgnore]
        public double TrackTrue => Geo.Normalize360(Track + MagVar);

        #endregion

        #region Procedure roles and limits

        /// <summary>What a navaid waypoint of an approach stands for.</summary>
        public enum NavaidRoles
        {
            None,
            Localizer,
            GlideSlope,
            Dme,
            Marker,
        }

        /// <summary>Names for the AltitudeConstraint values a waypoint may carry.</summary>
        public static class AltitudeConstraints
        {
            public const AltitudeConstraint NotSet = P2AEnums.AltitudeConstraint.NoRestriction;
        }

        public NavaidRoles NavaidRole { get; set; }

        /// <summary>The constraint's first and second altitudes as published (null when none).</summary>
        public int? FirstAltitude { get; set; }

        public int? SecondAltitude { get; set; }

        public int FirstSpeed { get; set; }

        public int SecondSpeed { get; set; }

        public SpeedConstraint? SpeedConstraint { get; set; }

        public bool TargetSpeedCalculated { get; set; }

        /// <summary>Lowest and highest altitudes the procedure allows here (0 when none).</summary>
        public int LegalMinAltitude { get; set; }

        public int LegalMaxAltitude { get; set; }

        /// <summary>Lowest altitude on the final approach segment from here (0 when not set).</summary>
        public int FinalMinAltitude { get; set; }

        /// <summary>Highest terrain (feet MSL) around the leg ending here.</summary>
        public int MaxElevation { get; set; }

        public int TransitionAltitude { get; set; } = 18000;

        /// <summary>Course to fly after a manual-termination leg (true degrees).</summary>
        public double? ManTermCourse { get; set; }

        /// <summary>The track to this waypoint is fixed (not recomputed from the positions).</summary>
        public bool IsTrackFixed { get; set; }

        /// <summary>A point of a computed arc rather than a named fix.</summary>
        public bool isArcSeg { get; set; }

        /// <summary>A waypoint the pilot entered or filed (not one added by procedure building).</summary>
        public bool IsRouteElement { get; set; } = true;

        public bool IsTargetWpt { get; set; } = true;

        public bool NameVisible { get; set; } = true;

        public bool MissedApproach { get; set; }

        public int zIndex { get; set; }

        /// <summary>Order or parent index within the procedure it was built from.</summary>
        public int ParentOrIndex { get; set; }

        public long NavFix_Id { get; set; }

        [XmlIgnore]
        /// <summary>The navigation fix the waypoint stands for (a fix made from it when it came from none).</summary>
        public NavFix Fix => Tag as NavFix ?? new NavFix { Identifier = Identifier, Name = Name, Position = Position, CountryCode = CountryCode, MagVar = MagVar };

        [XmlIgnore]
        public string OwnerName => string.IsNullOrEmpty(Via) ? (Owner?.ToString() ?? "") : Via;

        [XmlIgnore]
        public string FullName => string.IsNullOrEmpty(Name) || Name == Identifier ? Identifier : Identifier + " " + Name;

        /// <summary>Identifier shortened to the five characters flight-plan files allow.</summary>
        [XmlIgnore]
        public string FltFactorShortIdentifier => (Identifier ?? "").Length > 5 ? Identifier.Substring(0, 5) : Identifier ?? "";

        [XmlIgnore]
        public string TargetAltitudeString => TargetAltitude > 0 ? Helper.CreateAltitudeString(TargetAltitude, TransitionAltitude) : "";

        private SpecialWaypointType Special => (SpecialWaypointType)(Leg?.SpecialWaypoint ?? 0);

        [XmlIgnore]
        public bool IsIaf => Special == SpecialWaypointType.InitialApproach_IAF;

        [XmlIgnore]
        public bool IsInitialApproachFix => IsIaf;

        [XmlIgnore]
        public bool IsFaf => Special == SpecialWaypointType.FinalApproach_FAF;

        [XmlIgnore]
        public bool IsMapt => Special == SpecialWaypointType.MissedApproachPoint_MAP;

        [XmlIgnore]
        /// <summary>A point of a procedure turn (not a fix to reach at an altitude).</summary>
        public bool IsProcTurnPoint => Leg != null && Leg.Type == ARINC424LegType.PI_ProcedureTurnFollowedByCourseToFix;

        public bool IsIf => Leg != null && Leg.Type == ARINC424LegType.IF_InitialFix && OwnerType == WptOwnerType.APPR;

        [XmlIgnore]
        public bool IsApproachWpt => OwnerType == WptOwnerType.APPR || OwnerType == WptOwnerType.ApprTransition;

        /// <summary>Length (NM) of the path from here through the given positions in turn.</summary>
        public double GetDistanceTo(params GeoPoint[] positions)
        {
            double d = 0;
            GeoPoint from = Position;
            foreach (var p in positions)
            {
                d += Geo.DistanceNM(from, p);
                from = p;
            }
            return d;
        }

        #endregion

        /// <summary>Identifier as spoken: airports and navaids by name, fixes by identifier.</summary>
        public string SpokenName
        {
            get
            {
                if (Tag is Airport apt) return apt.SpokenName;
                if (Tag is VOR vor && !string.IsNullOrEmpty(vor.SpokenName)) return vor.SpokenName;
                return Identifier;
            }
        }

        /// <summary>Same identifier at the same place (within 0.1 NM).</summary>
        public bool Matches(Wpt other) =>
            other != null && string.Equals(Identifier, other.Identifier, StringComparison.OrdinalIgnoreCase)
            && (Position == null || other.Position == null || Position.DistanceTo(other.Position) < 0.1);

        public Wpt Clone()
        {
            var w = (Wpt)MemberwiseClone();
            w.Position = Position == null ? null : new GeoPoint(Position.Latitude, Position.Longitude);
            return w;
        }

        public override string ToString() => Identifier;
    }
}
