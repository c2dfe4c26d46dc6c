/*
 * Turns the simulator's readings into aircraft state and derives from that state what ATC and the
 * displays need. Update pulls datarefs from the X-Plane link, converts them to feet and knots, and
 * writes them into properties. Until Update has run after the first packet, the properties keep
 * their defaults. Setting Position keeps the previous fix in OldPosition, and moving the aircraft
 * invalidates the cached nearest airport after one mile. Route members walk
 * DataMgr.ATCFltPlan.FullRoute starting from its NextWpt. Display strings read the separate GPS
 * plan. Disconnect resets the per-flight state, so the next connection starts clean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    /// <summary>
    /// The user's aircraft: its state as the simulator reports it (position, altitudes, speeds,
    /// heading) and what ATC derives from it (nearest airport and runway, distances and times to
    /// the ATC waypoints, call sign, squawk).
    /// </summary>
    public partial class UserAcft : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Update uses both factors in both directions: readings are multiplied by them, and
        /// fallbacks are divided back into simulator units. For example, 304.8 m × 3.28084 gives
        /// 1000 ft, and 50 m/s × 1.943844 gives about 97.2 kt.
        /// </summary>
        private const double MetersToFeet = 3.28084;
        private const double MpsToKnots = 1.943844;

        #region Simulator state

        private GeoPoint _position = new GeoPoint();

        public GeoPoint Position
        {
            get => _position;
            set
            {
                // The old value is kept before the overwrite, so OldPosition and Position always
                // hold the last two fixes. Each set shifts them, even when the same point is set
                // again.
                OldPosition = _position;
                _position = value;
                P2A_NotifyPropertyChanged(value);
            }
        }

        public GeoPoint OldPosition { get; set; }

        public double Latitude => Position.Latitude;

        public double Longitude => Position.Longitude;

        public GeoPoint Coordinates => Position;

        /// <summary>Feet above sea level.</summary>
        public int AltMSL { get; set; }

        /// <summary>Feet above the ground.</summary>
        public int AGLAltitude { get; set; }

        /// <summary>The altimeter's reading, feet (the simulator's MSL altitude when it gives no other).</summary>
        public int IndicatedAltitude { get; set; }

        /// <summary>
        /// The result is only as exact as the two rounded altitudes. For example, an MSL altitude
        /// of 1500 ft with 300 ft AGL gives 1200 ft.
        /// </summary>
        public int GroundElevation => AltMSL - AGLAltitude;

        public int MagHeading { get; set; }

        public int Heading => MagHeading;

        public float TrueHeading { get; set; }

        public float IAS { get; set; }

        public float GS { get; set; }

        public float TAS { get; set; }

        /// <summary>Feet per minute.</summary>
        public float VerticalSpeed { get; set; }

        public float BankAngle { get; set; }

        private bool _onGround = true;

        public bool OnGround
        {
            get => _onGround;
            // The guard raises a notification only on a real change, so writing the same value on
            // every Update tick stays silent.
            set { if (_onGround != value) { _onGround = value; NotifyPropertyChanged(); } }
        }

        /// <summary>Magnetic variation (east positive): from the headings the simulator reports, else the nearest airport's.</summary>
        public double MagVar => TrueHeading != MagHeading ? Geo.NormalizeAngle180(TrueHeading - MagHeading) : NearestAirport?.MagVariation ?? 0;

        /// <summary>inHg set on the altimeter.</summary>
        public float AltimeterSetting { get; set; } = 29.92f;

        public float CurrentAltimeter => AltimeterSetting;

        private string _squawkCode = "1200";

        public string SquawkCode
        {
            // While the link is connected, the radio stack is the source and the field is only a
            // copy. When offline, the last value set, "1200" at start, is returned.
            get => P2ASIM.IsConnected ? P2ASIM.radioStack.XPDRCodeStr : _squawkCode;
            set
            {
                _squawkCode = value;
                // The value is always stored locally, but a code that does not parse as an integer
                // is not sent to the simulator.
                if (P2ASIM.IsConnected && int.TryParse(value, out int code)) P2ASIM.radioStack.XPDRCode = code;
                NotifyPropertyChanged();
            }
        }

        private XPDRMode _xpdrMode = XPDRMode.Standby;

        public XPDRMode XPDRMode
        {
            // The mode follows the same pattern as the squawk code: read from the radio stack
            // while connected, and from the field otherwise.
            get => P2ASIM.IsConnected ? P2ASIM.radioStack.XPDRMode : _xpdrMode;
            set
            {
                _xpdrMode = value;
                if (P2ASIM.IsConnected) P2ASIM.radioStack.XPDRMode = value;
            }
        }

        /// <summary>Reads the aircraft's datarefs (P2ASIM.AcftDataRefs) the X-Plane link has received.</summary>
        public void Update()
        {
            var xp = P2ASIM.xpConnect;
            // Update does nothing until the link has received at least once, so earlier values
            // stay in place.
            if (xp == null || xp.LastReceived == DateTime.MinValue) return;
            float DR(string name, float dflt)
            {
                // float.MinValue marks a missing dataref or a missing value. The caller's default
                // is then returned, and that default is the property's current value in dataref
                // units, so the property is left unchanged apart from rounding.
                var v = xp.GetDataRef(name)?.Value ?? float.MinValue;
                return v == float.MinValue ? dflt : v;
            }
            Position = new GeoPoint(DR("sim/flightmodel/position/latitude", (float)Latitude), DR("sim/flightmodel/position/longitude", (float)Longitude));
            AltMSL = (int)Math.Round(DR("sim/flightmodel/position/elevation", (float)(AltMSL / MetersToFeet)) * MetersToFeet);
            IndicatedAltitude = AltMSL;
            AGLAltitude = (int)Math.Round(DR("sim/flightmodel/position/y_agl", (float)(AGLAltitude / MetersToFeet)) * MetersToFeet);
            // The heading is rounded before taking the remainder, so 359.6 becomes 360 and then 0,
            // which keeps the value within 0 to 359.
            MagHeading = (int)Math.Round(DR("sim/flightmodel/position/mag_psi", MagHeading)) % 360;
            TrueHeading = DR("sim/flightmodel/position/psi", TrueHeading);
            IAS = DR("sim/flightmodel/position/indicated_airspeed", IAS);
            GS = (float)(DR("sim/flightmodel/position/groundspeed", (float)(GS / MpsToKnots)) * MpsToKnots);
            // True airspeed grows about 2% per 1000 ft above the indicated one.
            TAS = (float)(IAS * (1 + Math.Max(AltMSL, 0) / 1000.0 * 0.02));
            VerticalSpeed = DR("sim/flightmodel/position/vh_ind_fpm", VerticalSpeed);
            BankAngle = DR("sim/flightmodel/position/phi", BankAngle);
            // Any reading above 0.5 counts as on the ground. The fallback of 1 or 0 keeps the
            // current state when the dataref is absent.
            OnGround = DR("sim/flightmodel/failures/onground_any", OnGround ? 1 : 0) > 0.5f;
        }

        /// <summary>Clears what belongs to the flight when the simulator link closes.</summary>
        public void Disconnect()
        {
            TaxiRoute = null;
            ComingHoldPoints.Clear();
            RadarContact = false;
            VFRFlightFollowingActivated = false;
            MaxTailwindExceeded = MaxCrosswindExceeded = MinTakeoffRunwayLenghtFailed = MinLandingRunwayLengthFailed = false;
            // Clearing the cache makes the next read of NearestAirport look the airport up again,
            // instead of reusing the last flight's result.
            _nearestAirport = null;
        }

        #endregion

        #region Profile, call sign, ATC state

        public AircraftProfile acftProfile { get; set; }

        public UserAcft AcftData => this;

        /// <summary>
        /// An aircraft without a profile is treated as a GA call sign.
        /// </summary>
        public CallSignType CallSignType => acftProfile?.callSignType ?? CallSignType.GA;

        public string CallSign => CallSignMgr.CallSign;

        /// <summary>
        /// Returns an empty string instead of null, so callers can concatenate it safely.
        /// </summary>
        public string AtcCallSign => CallSign ?? "";

        public string SpokenCallSign => CallSignMgr.SpokenCallSign;

        private bool _radarContact;

        public bool RadarContact
        {
            get => _radarContact;
            set { _radarContact = value; NotifyPropertyChanged(); }
        }

        private bool _vfrFlightFollowing;

        public bool VFRFlightFollowingActivated
        {
            get => _vfrFlightFollowing;
            set { _vfrFlightFollowing = value; NotifyPropertyChanged(); }
        }

        /// <summary>The ATIS information letter the pilot has.</summary>
        public string CurrentWxInfoName { get; set; } = "";

        public string LastReportedAltimeter { get; set; } = "";

        public bool MaxTailwindExceeded { get; set; }

        public bool MaxCrosswindExceeded { get; set; }

        public bool MinTakeoffRunwayLenghtFailed { get; set; }

        public bool MinLandingRunwayLengthFailed { get; set; }

        /// <summary>
        /// Falls back to 18000 ft when there is no nearest airport.
        /// </summary>
        public int CurrentTransitionAltitude => NearestAirport?.TransitionFlightLevelAltitude ?? 18000;

        /// <summary>
        /// Any unit setting other than US counts as metric, so the altimeter is shown and spoken in
        /// hPa.
        /// </summary>
        private bool Metric => AppSettings.UnitsOfMeasure != InternationalUnitValue.US;

        /// <summary>
        /// In US units the value is shown as inHg with two decimals, for example "29.92".
        /// </summary>
        public string CurrentAltimeterStr => Metric ? QNHString : AltimeterSetting.ToString("00.00");

        /// <summary>
        /// Converts inHg to hPa at 33.8639 hPa per inHg. For example, 29.92 gives 1013.2, which
        /// becomes "1013". The "0000" format pads low values, so 998 shows as "0998".
        /// </summary>
        public string QNHString => Math.Round(AltimeterSetting * 33.8639).ToString("0000");

        public string CurrentAltimeterUnitsStr => CurrentAltimeterStr + (Metric ? " hPa" : " inHg");

        public string SpokenAltimeterSetting => SpeechGenerator.GenerateAltimeterPhonetic(Metric ? (float)Math.Round(AltimeterSetting * 33.8639) : AltimeterSetting);

        /// <summary>
        /// Math.Round rounds halves to even. With 100 ft steps, 3460 ft gives 34.6, then 35, then
        /// 3500, while 3450 ft gives 34.5, then 34, then 3400.
        /// </summary>
        public int AltMSLRoundedToNearest(int feet) => (int)Math.Round(AltMSL / (double)feet) * feet;

        #endregion

        #region Airports and runways

        private Airport _nearestAirport;
        private GeoPoint _nearestAirportFrom;

        /// <summary>The airport nearest the aircraft, looked up again after each mile flown.</summary>
        public Airport NearestAirport
        {
            get
            {
                // The airport is looked up again when nothing is cached or when the aircraft is
                // more than 1 NM from where the last lookup was made. Within that mile the result
                // can lag behind.
                if (_nearestAirport == null || _nearestAirportFrom == null || _nearestAirportFrom.DistanceTo(Position) > 1)
                {
                    _nearestAirport = DataMgr.GetNearestAirport(Position);
                    _nearestAirportFrom = Position;
                }
                return _nearestAirport;
            }
        }

        public Airport NearestLandAirport => DataMgr.GetNearestLandAirport(Position, 50);

        /// <summary>
        /// The list is ordered by direct distance from the current position, nearest first.
        /// </summary>
        public List<Airport> GetClosestAirports(int rangeNM) =>
            DataMgr.GetAirportsWithinRange(Position, rangeNM).OrderBy(a => DistanceTo(a.Position)).ToList();

        /// <summary>
        /// A range of zero or less falls back to 50.
        /// </summary>
        public List<Airport> NearbyAirports(int rangeNM) => GetClosestAirports(rangeNM > 0 ? rangeNM : 50);

        /// <summary>The runway of the given (else the nearest) airport whose strip is nearest the aircraft.</summary>
        public Runway NearestRunway(Airport apt = null) =>
            (apt ?? NearestAirport)?._Runways?.OrderBy(r => LegHelper.DistanceToSegmentNm(r.Position, r.EndPosition, Position)).FirstOrDefault();

        /// <summary>
        /// With no airport given, the nearest airport's gates are searched, ordered by direct
        /// distance.
        /// </summary>
        public Gate NearestGate(Airport apt) => (apt ?? NearestAirport)?._Gates?.OrderBy(g => DistanceTo(g.Position)).FirstOrDefault();

        public bool OnRunway(Runway rwy) => rwy != null && rwy.PositionOverRunway(Position);

        /// <summary>Within the given distance (NM) of the runway's edge, between its ends.</summary>
        public bool NearRunway(Runway rwy, double distanceNM)
        {
            if (rwy == null) return false;
            // The along-track distance is measured from rwy.Position toward EndPosition and is
            // negative before the threshold. For example, on a 1.5 NM runway with 0.1 NM allowed,
            // the test accepts along-track values from -0.1 to 1.6.
            double along = NavMath.AlongTrackDistance(rwy.Position, rwy.EndPosition, Position);
            return along >= -distanceNM && along <= rwy.LengthNM + distanceNM && rwy.DistanceFromRunwayEdgeNM(Position) <= distanceNM;
        }

        /// <summary>Within 0.15 NM of the runway's takeoff position.</summary>
        public bool NearTakeoffPosition(Runway rwy) => rwy != null && DistanceTo(rwy.TakeoffPosition) <= 0.15;

        /// <summary>Behind the threshold (up to 0.15 NM) and within the runway's width of its centerline.</summary>
        public bool IsOnOverrun(Runway rwy) => BehindThreshold(rwy, 0.15, rwy?.PathWidth / 2 / 6076.12 ?? 0);

        /// <summary>Behind the threshold (up to 0.3 NM) and within 0.05 NM of its centerline.</summary>
        public bool NearOverrun(Runway rwy) => BehindThreshold(rwy, 0.3, 0.05);

        /// <summary>
        /// Only positions before the threshold pass, at most maxNM back and within offNM of the
        /// centerline either side. IsOnOverrun turns PathWidth in feet into NM using 6076.12 ft per
        /// NM, so a 150 ft runway gives about 0.0123 NM.
        /// </summary>
        private bool BehindThreshold(Runway rwy, double maxNM, double offNM)
        {
            if (rwy == null) return false;
            double along = NavMath.AlongTrackDistance(rwy.Position, rwy.EndPosition, Position);
            return along < 0 && along >= -maxNM && Math.Abs(rwy.DistanceOffCenterlineNM(Position)) <= offNM;
        }

        /// <summary>
        /// A missing airport or position gives 0, the same value as being at the airport.
        /// </summary>
        public double DistanceToAirport(Airport apt) => apt?.Position == null ? 0 : DistanceTo(apt.Position);

        #endregion

        #region Taxi

        public TaxiRoute TaxiRoute { get; set; }

        /// <summary>The hold points of the taxi route still ahead.</summary>
        public List<TaxiHoldPoint> ComingHoldPoints { get; } = new List<TaxiHoldPoint>();

        /// <summary>
        /// The list is in route order, so index 0 is the next hold point, and RemoveNextHoldPoint
        /// advances to the one after it.
        /// </summary>
        public TaxiHoldPoint NextHoldPoint => ComingHoldPoints.FirstOrDefault();

        public void RemoveNextHoldPoint()
        {
            if (ComingHoldPoints.Count > 0) ComingHoldPoints.RemoveAt(0);
        }

        /// <summary>
        /// double.MaxValue when there is no hold point, so "within N miles" checks fail instead of
        /// passing.
        /// </summary>
        public double DistanceToNextHoldPoint => NextHoldPoint?.Position == null ? double.MaxValue : DistanceTo(NextHoldPoint.Position);

        public double DistanceToLastHoldPoint
        {
            get
            {
                var last = TaxiRoute?.HoldPoints?.LastOrDefault();
                // Uses the route's last hold point whether or not earlier ones have been passed.
                return last?.Position == null ? double.MaxValue : DistanceTo(last.Position);
            }
        }

        /// <summary>Within 0.03 NM of the taxi route's last point.</summary>
        public bool NearLastTaxiPoint
        {
            get
            {
                // Uses the end of the route's last path, not its last hold point.
                var last = TaxiRoute?.Paths?.LastOrDefault()?.EndPoint?.Position;
                return last != null && DistanceTo(last) < 0.03;
            }
        }

        #endregion

        #region Distances, bearings, times

        /// <summary>Distance to a position, nautical miles (statute miles when NauticalMiles is false).</summary>
        public double DistanceTo(GeoPoint pos, bool NauticalMiles = true)
        {
            // A null position gives 0 miles.
            if (pos == null) return 0;
            double nm = Position.DistanceTo(pos);
            // Uses 1.15078 statute miles per nautical mile, so 10 NM gives about 11.5 mi.
            return NauticalMiles ? nm : nm * 1.15078;
        }

        public double DistanceToWptNM(Wpt wpt) => DistanceTo(wpt?.Position);

        /// <summary>Magnetic bearing from the aircraft to a position.</summary>
        public float GetBearingToGeoPoint(GeoPoint pos) => Geo.GetMagneticCourseDegrees(Position, pos, MagVar);

        /// <summary>Where the aircraft is seen from a position, as a compass point (" north", " southwest"…).</summary>
        public string GetCompassBearingFromGeoPoint(GeoPoint pos)
        {
            string[] names = { "north", "northeast", "east", "southeast", "south", "southwest", "west", "northwest" };
            // The bearing is measured from pos to the aircraft, and each name covers a 45° sector
            // centred on it. For example, 200° gives 4.44, which rounds to 4, "south"; 350° gives
            // 7.78, which rounds to 8, and 8 % 8 is 0, "north".
            return " " + names[(int)Math.Round(Geo.Normalize360(Geo.Bearing(pos, Position)) / 45.0) % 8];
        }

        /// <summary>Degrees to turn (right positive) from the heading to a magnetic heading.</summary>
        public int TurnToHeading(int heading) => Geo.TurnToBearingDegrees(MagHeading, heading);

        /// <summary>
        /// The bearing is cut to a whole degree before the turn is computed.
        /// </summary>
        public int TurnToPosition(GeoPoint pos) => TurnToHeading((int)GetBearingToGeoPoint(pos));

        public int SizeOfTurn(GeoPoint pos) => Math.Abs(TurnToPosition(pos));

        /// <summary>The heading that makes good a magnetic track in the nearest airport's wind.</summary>
        public int WindAdjustedHeading(int track)
        {
            var apt = NearestAirport;
            // The speed is the larger of TAS and GS, never below 60 kt, which keeps the
            // wind-to-speed ratio small on the ground.
            double tas = Math.Max(TAS, Math.Max(GS, 60));
            double windSpeed = apt?.WindSpeedKts ?? 0;
            if (windSpeed <= 0) return track;
            double windFrom = apt.WindDirection;
            // The wind correction angle is asin(wind/speed × sin(windFrom − track)), with the
            // ratio clamped to ±1 so asin stays defined when the wind is faster than the aircraft.
            // For example, track 360 with wind from 090 at 20 kt at 120 kt gives asin(0.167),
            // about 9.6°, so the heading is 010.
            double wca = Geo.Rad2Deg(Math.Asin(Math.Max(-1, Math.Min(1, windSpeed / tas * Math.Sin(Geo.Deg2Rad(windFrom - track))))));
            return (int)Math.Round(Geo.Normalize360(track + wca)) % 360;
        }

        /// <summary>The turn anticipation distance (NM) from the current ATC leg's track to the next one.</summary>
        public double DistanceForNextTurn(int nextTrack, int gs) => Geo.GetTurnDistance(NextATCWpt?.Track ?? MagHeading, nextTrack, gs);

        /// <summary>
        /// Groundspeed is floored at 1 kt to avoid dividing by zero. For example, 30 NM at 120 kt
        /// takes 900 s.
        /// </summary>
        public double SecondsToDistanceNM(float distanceNM) => distanceNM / Math.Max(GS, 1) * 3600;

        public double TimeToFlyMinutes(double distanceNM) => distanceNM / Math.Max(GS, 1) * 60;

        public double SecondsToPosition(GeoPoint pos) => SecondsToDistanceNM((float)DistanceTo(pos));

        /// <summary>
        /// Vertical speed is floored at 1 fpm. For example, 2000 ft at 500 fpm takes 240 s.
        /// </summary>
        public double SecondsToAltitude(int altitude) => Math.Abs(altitude - AltMSL) / Math.Max(Math.Abs(VerticalSpeed), 1) * 60;

        #endregion

        #region ATC route

        public Wpt NextATCWpt => DataMgr.ATCFltPlan?.NextWpt;

        /// <summary>The next ATC waypoint while ATC's plan has a vectored part.</summary>
        public Wpt NextVectoredWpt => DataMgr.ATCFltPlan?.VectorStartWpt != null ? NextATCWpt : null;

        public Wpt NextATCVectoredWpt => NextVectoredWpt;

        /// <summary>Distance to an ATC waypoint along ATC's route (direct when alongRoute is false or it is not ahead).</summary>
        public double DistanceToATCWaypoint(Wpt wpt, bool alongRoute = true)
        {
            if (wpt?.Position == null) return 0;
            var route = DataMgr.ATCFltPlan?.FullRoute;
            var next = NextATCWpt;
            int i = route?.IndexOf(next) ?? -1, j = route?.IndexOf(wpt) ?? -1;
            // Falls back to the direct distance when alongRoute is off, there is no next waypoint,
            // either waypoint is missing from the route, or the target lies before the next
            // waypoint.
            if (!alongRoute || next == null || i < 0 || j < i) return DistanceTo(wpt.Position);
            double d = DistanceTo(next.Position);
            // Adds each leg from the next waypoint up to the target. For example, 5 NM to the next
            // waypoint plus legs of 10 and 8 NM gives 23 NM.
            for (int k = i + 1; k <= j; k++) d += route[k - 1].Position.DistanceTo(route[k].Position);
            return d;
        }

        public double DistanceToNextATCWpt => DistanceToATCWaypoint(NextATCWpt);

        public double MinutesToNextATCWpt => SecondsToATCWpt(NextATCWpt) / 60;

        public double SecondsToATCWpt(Wpt wpt) => SecondsToDistanceNM((float)DistanceToATCWaypoint(wpt));

        /// <summary>Distance to ATC's destination, along the route or direct.</summary>
        public double DistanceToATCDestination(bool alongRoute)
        {
            var plan = DataMgr.ATCFltPlan;
            var last = plan?.FullRoute?.LastOrDefault();
            // Adds the leg from the last route waypoint to the destination airport. Without a
            // destination, that leg is zero.
            if (alongRoute && last != null) return DistanceToATCWaypoint(last) + last.Position.DistanceTo(plan.DestinationAirport?.Position ?? last.Position);
            return DistanceToAirport(plan?.DestinationAirport);
        }

        /// <summary>Distance flown along ATC's route since a waypoint behind the aircraft.</summary>
        public double DistancePastATCWaypoint(Wpt wpt)
        {
            var route = DataMgr.ATCFltPlan?.FullRoute;
            int i = route?.IndexOf(wpt) ?? -1, j = route?.IndexOf(NextATCWpt) ?? -1;
            // Falls back to the direct distance when the waypoint is not on the route or is not
            // behind the next waypoint.
            if (i < 0 || j <= i) return wpt?.Position == null ? 0 : DistanceTo(wpt.Position);
            double d = 0;
            for (int k = i + 1; k <= j; k++) d += route[k - 1].Position.DistanceTo(route[k].Position);
            // The route distance from wpt to the next waypoint, minus what is still left to fly to
            // that next waypoint. For example, a 10 NM leg with the next waypoint 4 NM ahead gives
            // 6 NM flown.
            return d - DistanceTo(route[j].Position);
        }

        /// <summary>Distance (NM, right positive) off the course into a waypoint.</summary>
        private double DistanceOffCourseInto(Wpt wpt)
        {
            if (wpt?.Position == null) return 0;
            // Without a previous waypoint, the course starts at a point 10 NM back along the
            // reciprocal of the waypoint's track, with the track turned into a true course by
            // adding MagVar.
            var from = wpt.PreviousWaypoint?.Position ?? Geo.GetLatLonOfRadialDistanceNM(wpt.Position, wpt.Track + wpt.MagVar + 180, 10);
            return Geo.GetDistanceOffCourseNM(from, wpt.Position, Position);
        }

        public double ATCDistanceOffCourse => DistanceOffCourseInto(NextATCWpt);

        public double ATCDistanceOffVectoredApproachCourse() => DistanceOffCourseInto(NextATCVectoredWpt);

        /// <summary>The magnetic heading that joins the course into a waypoint, cutting it at 30° a mile up to maxIntercept.</summary>
        public int ATCBearingToOnCourse(Wpt wpt, int maxIntercept)
        {
            if (wpt?.Position == null) return MagHeading;
            // Uses 30° of intercept per NM off course, clamped to maxIntercept. For example, 0.5
            // NM right gives 15°, and 2 NM with a maximum of 45 gives 45 rather than 60. The
            // intercept is subtracted from the track, which turns the heading toward the course.
            double intercept = Math.Max(-maxIntercept, Math.Min(maxIntercept, DistanceOffCourseInto(wpt) * 30));
            return (int)Math.Round(Geo.Normalize360(wpt.Track - intercept)) % 360;
        }

        #endregion

        #region Display strings

        public string IASStr => IAS.ToString("0");

        public string TASStr => TAS.ToString("0");

        public string GSStr => GS.ToString("0");

        /// <summary>
        /// "#,0" groups thousands with the current culture's separator, so 12500 shows as "12,500"
        /// in an English culture.
        /// </summary>
        public string AltIndicatedStr => IndicatedAltitude.ToString("#,0");

        public string AltAGLStr => AGLAltitude.ToString("#,0");

        /// <summary>
        /// Below 1 kt a placeholder is shown. For example, 90 NM at 120 kt gives 2700 s, shown as
        /// "00:45".
        /// </summary>
        private string ETEStr(double distanceNM) => GS < 1 ? "--:--" : TimeSpan.FromSeconds(SecondsToDistanceNM((float)distanceNM)).ToString(@"hh\:mm");

        private string TrackStr(GeoPoint pos) => pos == null ? "" : GetBearingToGeoPoint(pos).ToString("000");

        /// <summary>
        /// These three read the GPS flight plan, not ATC's plan, so they can differ from the ATC
        /// route members.
        /// </summary>
        private Wpt NextGPSWpt => DataMgr.GPSFltPlan?.NextWpt;

        private GeoPoint GPSDest => DataMgr.GPSFltPlan?.DestinationAirport?.Position;

        private GeoPoint GPSTOD => DataMgr.GPSFltPlan?.TODWaypoint?.Position;

        public string NextGPSWptStr => NextGPSWpt?.Identifier ?? "";

        public string NextGPSWptTrackStr => TrackStr(NextGPSWpt?.Position);

        public string NextGPSWptDistStr => NextGPSWpt == null ? "" : DistanceToWptNM(NextGPSWpt).ToString("0.0");

        public string NextGPSWptETEStr => NextGPSWpt == null ? "" : ETEStr(DistanceToWptNM(NextGPSWpt));

        public string GPSDestWptTrackStr => TrackStr(GPSDest);

        public string GPSDestDistStr => GPSDest == null ? "" : DistanceTo(GPSDest).ToString("0.0");

        public string GPSDestETEStr => GPSDest == null ? "" : ETEStr(DistanceTo(GPSDest));

        /// <summary>
        /// Joins distance and time, for example "45.0 / 00:45".
        /// </summary>
        public string GPSDestDistETEStr => GPSDest == null ? "" : GPSDestDistStr + " / " + GPSDestETEStr;

        public string GPSTODWptTrackStr => TrackStr(GPSTOD);

        public string GPSTODDistStr => GPSTOD == null ? "" : DistanceTo(GPSTOD).ToString("0.0");

        public string GPSTODETEStr => GPSTOD == null ? "" : ETEStr(DistanceTo(GPSTOD));

        public string NextVectoredWptETEStr => NextVectoredWpt == null ? "" : ETEStr(DistanceToWptNM(NextVectoredWpt));

        #endregion
    }
}
