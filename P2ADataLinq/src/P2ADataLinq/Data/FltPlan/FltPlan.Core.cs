using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data.FltPlan
{
    // The members of the plan that its callers use and that no version of the file declares:
    // the properties over the backing fields of FltPlan.cs, the names the other parts give to
    // those fields, and the route, leg and sequencing helpers.
    public partial class FltPlan
    {
        static NLog.Logger classLogger => log;
        static NLog.Logger NLogger => log;

        #region Other names of the backing fields
        private string _DepartureAirportICAO = "";
        private string _DestinationAirportICAO = "";
        private Wpt _DestinationWpt;
        private Wpt _NextWaypoint;
        private Wpt _LastActiveWpt;
        private Wpt _ApproachStartWpt;
        private int _VectorStartLeadSeconds;
        private int _ApprStartLeadSeconds;
        private int _BlendedApprSpeed;
        private int _ArrivalStartAltitude;
        private int _filedDisplayWptCount;
        private bool _SettingVectorStartPoint;
        private bool _SettingUpApproach;
        private global::TerminalAreaEngine.ArrivalContext _ArrivalContext;
        private Airport destinationAirport { get => _DestinationAirport; set => _DestinationAirport = value; }
        private STAR activeSTAR { get => _ActiveSTAR; set => _ActiveSTAR = value; }
        private Approach activeApproach { get => _ActiveApproach; set => _ActiveApproach = value; }
        private Runway destinationRwy { get => _DestinationRwy; set => _DestinationRwy = value; }
        private int cruiseAltitude { get => _CruiseAltitude; set => _CruiseAltitude = value; }
        private GeoPoint approachStartPosition { get => _ApproachStartPosition; set => _ApproachStartPosition = value; }
        private List<FPLeg> displayLegs { get => _DisplayLegs; set => _DisplayLegs = value ?? new List<FPLeg>(); }
        internal global::TerminalAreaEngine.ESPResult espResult { get => espRes; set => espRes = value; }
        #endregion

        #region Properties
        public Airport DepartureAirport
        {
            get => _DepartureAirport;
            set
            {
                _DepartureAirport = value;
                _DepartureAirportICAO = value?.IcaoCode ?? "";
                DepartureWpt = value == null ? null : new Wpt(value);
                _DepartureRwy = null;
                P2A_NotifyPropertyChanged(value);
                NotifyPropertyChanged();
            }
        }

        public string DepartureAirportICAO
        {
            get => _DepartureAirportICAO ?? "";
            set => _DepartureAirportICAO = value;
        }

        public Wpt DepartureWpt { get; set; }

        /// <summary>The runway chosen for departure (null until one is chosen).</summary>
        public Runway DepartureRwy
        {
            get => _DepartureRwy;
            set
            {
                _DepartureRwy = value;
                P2A_NotifyPropertyChanged(value);
                NotifyPropertyChanged();
            }
        }

        public SID ActiveSID
        {
            get => _ActiveSID;
            set
            {
                _ActiveSID = value;
                P2A_NotifyPropertyChanged(value);
                NotifyPropertyChanged();
            }
        }

        public Route Route
        {
            get => _Route;
            set => _Route = value ?? new Route();
        }

        public Route route => Route;

        public List<FPLeg> DisplayLegs => _DisplayLegs;

        public LegSequencer LegSequencer => _LegSequencer;

        public FPLeg ActiveSequenceLeg => LegSequencer?.ActiveSequenceLeg;

        public FPLeg ActiveGuidanceLeg => ActiveSequenceLeg;

        /// <summary>The display leg after the active one.</summary>
        public FPLeg NextLeg => ActiveSequenceLegIndex < 0 || ActiveSequenceLegIndex + 1 >= DisplayLegs.Count ? null : DisplayLegs[ActiveSequenceLegIndex + 1];

        public int ActiveSequenceLegIndex => ActiveSequenceLeg == null ? -1 : DisplayLegs.IndexOf(ActiveSequenceLeg);

        /// <summary>Index of the display leg that ends at the approach start.</summary>
        public int ApproachStartLegIndex => ApproachStartWpt == null ? -1 : DisplayLegs.FindIndex(l => l.EndWpt != null && l.EndWpt.Matches(ApproachStartWpt));

        public int CurrentWptIndex => NextWpt == null ? -1 : DisplayRoute.IndexOf(NextWpt);

        public Wpt VectorStartWpt { get; set; }

        public Wpt ApprStartWpt { get; set; }

        public GeoPoint ArrivalStartPoint { get; set; }

        /// <summary>Initial true bearing from the departure to the destination airport (0 without both).</summary>
        public int RouteBearing => DepartureAirport?.Position == null || DestinationAirport?.Position == null ? 0
            : (int)DepartureAirport.Position.BearingToTrue(DestinationAirport.Position);

        /// <summary>Highest minimum safe altitude of the waypoints still ahead.</summary>
        public int FlightMinAltitude => MinSafeAltitudeFromWpt(NextWpt);

        /// <summary>Highest minimum safe altitude of the whole route.</summary>
        public int MinimumSafeAltitude => MinSafeAltitudeFromWpt(null);

        /// <summary>True once the aircraft has passed the last waypoint of the SID with an altitude limit.</summary>
        public bool PastLastClimbAltRestriction
        {
            get
            {
                var last = ActiveSID?.NamedWpts?.LastOrDefault(w => w.TopAltitude > 0 || w.BottomAltitude > 0);
                return last == null || last.Passed;
            }
        }
        #endregion

        #region Routes and legs
        /// <summary>
        /// Rebuilds DisplayRoute (named waypoints) and FullRoute (every waypoint) from the departure,
        /// the SID, the en-route waypoints, the STAR and, once activated, the approach (otherwise the
        /// destination), then their legs, speeds and tracks.
        /// </summary>
        public void BuildFullAndDisplayRoutes(bool notify = true)
        {
            var display = new List<Wpt>();
            var full = new List<Wpt>();
            if (DepartureAirport != null)
            {
                if (DepartureWpt == null) DepartureWpt = new Wpt(DepartureAirport);
                display.Add(DepartureWpt);
                full.Add(DepartureWpt);
            }
            if (ActiveSID != null)
            {
                AddWpts(display, ActiveSID.NamedWpts);
                AddWpts(full, ActiveSID.FullWpts);
            }
            AddWpts(display, Route.Wpts);
            AddWpts(full, Route.Wpts);
            if (ActiveSTAR != null)
            {
                AddWpts(display, ActiveSTAR.NamedWpts);
                AddWpts(full, ActiveSTAR.FullWpts);
            }
            if (ActiveApproach != null && ActiveApproach.IsActivated)
            {
                // As ActivateApproach does, the route's copies of the approach's first fix after its start point go.
                Wpt firstFix = ActiveApproach.NamedWpts.FirstOrDefault(w => w.Identifier != "ESP" && w.Identifier != "APPRSTART");
                while (display.Count > 1 && display.Last().Matches(firstFix)) display.RemoveAt(display.Count - 1);
                while (full.Count > 1 && full.Last().Matches(firstFix)) full.RemoveAt(full.Count - 1);
                AddWpts(display, ActiveApproach.NamedWpts);
                AddWpts(full, ActiveApproach.FullWpts);
            }
            else if (DestinationAirport != null)
            {
                if (DestinationWpt == null) DestinationWpt = new Wpt(DestinationAirport);
                AddWpts(display, new[] { DestinationWpt });
                AddWpts(full, new[] { DestinationWpt });
            }
            DisplayRoute = display;
            FullRoute = full;
            LinkWpts(DisplayRoute);
            CalcSpeedsAndTracks();
            BuildDisplayLegs();
            BuildFullLegs();
            LegSequencer?.ReplaceLegsPreserveActive(DisplayLegs);
            _RouteBuilt = true;
            if (notify)
            {
                Data_NotifyPropertyChanged(DisplayRoute, nameof(DisplayRoute));
                NotifyPropertyChanged(nameof(DisplayRoute));
            }
        }

        // Appends the waypoints, leaving out one that repeats the last waypoint already in the list.
        private static void AddWpts(List<Wpt> list, IEnumerable<Wpt> wpts)
        {
            if (wpts == null) return;
            foreach (var w in wpts)
            {
                if (w == null) continue;
                if (list.Count > 0 && (list.Last() == w || (list.Last().Identifier == w.Identifier && list.Last().Position != null && list.Last().Position.Matches(w.Position))))
                    continue;
                list.Add(w);
            }
        }

        private static void LinkWpts(List<Wpt> wpts)
        {
            for (int i = 0; i < wpts.Count; i++)
            {
                wpts[i].PreviousWaypoint = i > 0 ? wpts[i - 1] : null;
                wpts[i].NextWaypoint = i < wpts.Count - 1 ? wpts[i + 1] : null;
            }
        }

        /// <summary>Builds the display legs anew; the sequencer follows them (on the leg matching its active one).</summary>
        public void BuildDisplayLegs()
        {
            _DisplayLegs = LegHelper.BuildLegs(DisplayRoute);
            LegSequencer?.ReplaceLegsPreserveActive(_DisplayLegs);
        }

        public void BuildFullLegs() => FullLegs = LegHelper.BuildLegs(FullRoute);

        public void ClearDisplayLegs() => _DisplayLegs.Clear();

        public void InsertDisplayLeg(int index, FPLeg leg) => _DisplayLegs.Insert(index, leg);

        public void RemoveDisplayLegAt(int index) => _DisplayLegs.RemoveAt(index);

        public int RemoveAllDisplayLegs(Predicate<FPLeg> match) => _DisplayLegs.RemoveAll(match);

        public FPLeg FindDisplayLeg(Func<FPLeg, bool> match) => _DisplayLegs.FirstOrDefault(match);

        public List<FPLeg> FindAllDisplayLegs(Func<FPLeg, bool> match) => _DisplayLegs.Where(match).ToList();

        /// <summary>Drops waypoints that never go into a saved plan (top of climb and descent).</summary>
        private static bool ExcludeFromSerialization(Wpt w) => w.Type == WptType.TOC || w.Type == WptType.TOD;

        /// <summary>Marks where the STAR is joined.</summary>
        private void SetStartPoint(Wpt w) => _STAREntryWpt = w;

        /// <summary>Adds a waypoint at the end of the en-route part and tells listeners (the flight-plan panel rebuilds its route).</summary>
        public void AddWpt(Wpt wpt, AirwayType airwayType)
        {
            if (wpt == null) return;
            if (airwayType == AirwayType.Direct || airwayType == AirwayType.None || airwayType == AirwayType.User)
                wpt.ViaType = RouteVia.viaDirect;
            if (wpt.OwnerType == WptOwnerType.None) wpt.OwnerType = WptOwnerType.Route;
            Route.Add(wpt);
            P2A_NotifyPropertyChanged(wpt);
        }

        public void AddWaypoint(Wpt wpt, bool rebuild = true)
        {
            AddWpt(wpt, AirwayType.Direct);
            if (rebuild) BuildFullAndDisplayRoutes(false);
        }

        /// <summary>Adds a waypoint before the arrival (en route) unless it is already in the plan, and rebuilds the routes.</summary>
        public void AddToFlightPlan(Wpt wpt)
        {
            if (wpt == null || DisplayRoute.Any(w => w.Matches(wpt))) return;
            AddWaypoint(wpt.Clone(), true);
        }
        #endregion

        #region Sequencing
        /// <summary>Creates the leg sequencer over the display legs, on the leg nearest the aircraft.</summary>
        public void LoadLegSequencer()
        {
            _LegSequencer = new LegSequencer(this);
            if (DataMgr.userAcft?.Position != null && !DataMgr.userAcft.Position.IsEmpty)
                _LegSequencer.SetActiveSequenceLegToNearest(DataMgr.userAcft.Position, true);
        }

        internal void ReloadLegSequencer() => LoadLegSequencer();

        public void RestartWptTracker()
        {
            foreach (var w in DisplayRoute) w.Passed = false;
            LoadLegSequencer();
        }

        /// <summary>Makes the leg ending at the waypoint the active one (the next waypoint).</summary>
        public FPLeg SetActiveLeg(Wpt wpt, bool rebuild = true)
        {
            if (rebuild) BuildFullAndDisplayRoutes(false);
            if (LegSequencer == null) LoadLegSequencer();
            var leg = DisplayLegs.FirstOrDefault(l => l.EndWpt != null && l.EndWpt.Matches(wpt));
            if (leg == null) return null;
            LegSequencer.SetActiveSequenceLeg(leg, false);
            SetNextWpt(leg.EndWpt);
            return leg;
        }

        public FPLeg SetActiveLegTo(Wpt wpt, bool rebuild) => SetActiveLeg(wpt, rebuild);

        /// <summary>Makes the display leg nearest the position the active one and returns it.</summary>
        public FPLeg SetCurrentLeg(GeoPoint pos)
        {
            if (LegSequencer == null) LoadLegSequencer();
            var leg = LegSequencer.SetActiveSequenceLegToNearest(pos, true);
            if (leg != null) SetNextWpt(leg.EndWpt);
            return leg;
        }

        /// <summary>The waypoint that ends the display leg nearest the position.</summary>
        public Wpt GetNearestActiveWpt(GeoPoint pos)
        {
            if (pos == null || DisplayLegs.Count == 0) return null;
            return LegHelper.GetNearestActiveLeg(DisplayLegs, pos)?.EndWpt;
        }

        /// <summary>Sets the next waypoint to the one ahead of the position, marking those behind it passed.</summary>
        public Wpt SetNearestActiveWpt(GeoPoint pos)
        {
            if (DisplayLegs.Count == 0) BuildFullAndDisplayRoutes(false);
            var leg = SetCurrentLeg(pos);
            return leg?.EndWpt;
        }

        private void SetNextWpt(Wpt next)
        {
            int i = DisplayRoute.IndexOf(next);
            for (int j = 0; j < DisplayRoute.Count; j++) DisplayRoute[j].Passed = i >= 0 && j < i;
            LastActiveWpt = NextWpt;
            NextWpt = next;
        }

        /// <summary>The display waypoint that ends the display leg nearest the position (the next one to fly).</summary>
        public Wpt NearestDisplayFollowingWpt(GeoPoint pos, bool rebuildLegs = false) => NearestFollowingWpt(DisplayRoute, pos, rebuildLegs);

        /// <summary>The same on the full route.</summary>
        public Wpt NearestFullFollowingWpt(GeoPoint pos, bool rebuildLegs = false) => NearestFollowingWpt(FullRoute, pos, rebuildLegs);

        private static Wpt NearestFollowingWpt(List<Wpt> route, GeoPoint pos, bool rebuildLegs) =>
            pos == null || route.Count < 2 ? null : LegHelper.GetNearestActiveLeg(LegHelper.BuildLegs(route), pos)?.EndWpt;

        /// <summary>The display waypoint nearest the position.</summary>
        public Wpt NearestDisplayWaypoint(GeoPoint pos) =>
            pos == null ? null : DisplayRoute.Where(w => w.Position != null).OrderBy(w => w.Position.DistanceTo(pos)).FirstOrDefault();

        /// <summary>True when the waypoint lies ahead of the position along the route (it is not passed).</summary>
        public bool onAheadOfthem(GeoPoint pos, Wpt wpt)
        {
            int i = DisplayRoute.FindIndex(w => w.Matches(wpt));
            if (i < 0) return false;
            var next = GetNearestActiveWpt(pos);
            int n = next == null ? 0 : DisplayRoute.IndexOf(next);
            return i >= n;
        }

        /// <summary>Gives the GPS plan the sequencing state of this plan.</summary>
        public void UpdateGPSFltPlan()
        {
            var gps = DataMgr.GPSFltPlan;
            if (gps == null || gps == this || ActiveSequenceLeg == null) return;
            if (gps.DisplayLegs.Count == 0) gps.BuildFullAndDisplayRoutes(false);
            var leg = gps.DisplayLegs.FirstOrDefault(l => l.Matches(ActiveSequenceLeg));
            if (leg == null) return;
            if (gps.LegSequencer == null) gps.LoadLegSequencer();
            gps.LegSequencer.SetActiveSequenceLeg(leg, false);
        }
        #endregion

        #region Distances and altitudes
        /// <summary>
        /// Distance from the position to the waypoint: along the route (from the next waypoint, or
        /// the given one) or straight. Without the waypoint in the route it is the straight distance.
        /// </summary>
        public double DistanceToWpt(GeoPoint pos, Wpt wpt, bool alongRoute = true, Wpt fromWpt = null, bool useFullRoute = false)
        {
            if (pos == null || wpt?.Position == null) return double.MaxValue;
            var route = useFullRoute && FullRoute.Count > 0 ? FullRoute : DisplayRoute;
            int to = route.FindIndex(w => w.Matches(wpt));
            if (!alongRoute || to < 0) return pos.DistanceTo(wpt.Position);
            var first = fromWpt ?? (NextWpt != null && route.Contains(NextWpt) ? NextWpt : GetNearestActiveWpt(pos));
            int from = first == null ? -1 : route.FindIndex(w => w.Matches(first));
            if (from < 0 || from > to) return pos.DistanceTo(wpt.Position);
            double dist = pos.DistanceTo(route[from].Position);
            for (int i = from + 1; i <= to; i++) dist += route[i - 1].Position.DistanceTo(route[i].Position);
            return dist;
        }

        /// <summary>Distance along the route from the position to the end of the route (the runway or the airport).</summary>
        public double DistanceToDestination(GeoPoint pos, bool fromNextWpt = true)
        {
            if (DisplayRoute.Count == 0) BuildFullAndDisplayRoutes(false);
            var last = DisplayRoute.LastOrDefault();
            if (last == null) return DestinationAirport?.Position == null || pos == null ? 0 : pos.DistanceTo(DestinationAirport.Position);
            return DistanceToWpt(pos, last, true, fromNextWpt ? null : GetNearestActiveWpt(pos));
        }

        /// <summary>Distance along the route from the position to the approach start (the plan's end without one).</summary>
        public double DistanceToApproachStart(GeoPoint pos)
        {
            var start = ApproachStartWpt ?? ApprStartWpt ?? VectorStartWpt;
            return start == null ? DistanceToDestination(pos) : DistanceToWpt(pos, start);
        }

        /// <summary>Cross-track distance (NM, right positive) of the position from the active leg.</summary>
        public double DistanceOffCourse(GeoPoint pos = null)
        {
            pos = pos ?? DataMgr.userAcft?.Position;
            var leg = ActiveSequenceLeg ?? (pos == null ? null : LegHelper.GetNearestActiveLeg(DisplayLegs, pos));
            return leg == null || pos == null ? 0 : LegHelper.CrossTrackDistanceNm(leg, pos);
        }

        /// <summary>Highest minimum safe altitude of the display waypoints from the given one on (all without one).</summary>
        public int MinSafeAltitudeFromWpt(Wpt wpt)
        {
            int i = wpt == null ? 0 : Math.Max(0, DisplayRoute.FindIndex(w => w.Matches(wpt)));
            return DisplayRoute.Skip(i).Select(w => w.MinSafeAltitude).DefaultIfEmpty(0).Max();
        }
        #endregion

        /// <summary>A copy of the plan; the flag tells that the copy is made while cloning (kept for callers).</summary>
        public FltPlan Clone(bool cloning)
        {
            var clone = Clone();
            clone.CloningFlightPlan = false;
            return clone;
        }

        #region Helpers of the import and export parts
        static NLog.Logger Log => log;
        private Airport departureAirport { get => _DepartureAirport; set => _DepartureAirport = value; }
        private int _stepClimbAltitude;
        private int CruiseAlt { get => CruiseAltitude; set => CruiseAltitude = value; }
        private GeoPoint Position => Route.Wpts.LastOrDefault()?.Position ?? DepartureAirport?.Position;

        // Airway names that are not written as the via of an exported waypoint.
        private static readonly string[] NonExportedVias = { "DCT", "DIRECT", "SID", "STAR", "APPR" };
        private static string[] aircraft => NonExportedVias;

        private static class Idents
        {
            public const string T_O_D = "TOD";
        }

        private static class AltitudeConstraints
        {
            public const AltitudeConstraint none = AltitudeConstraint.NoRestriction;
        }

        private static class Waypoint
        {
            // Waypoints without a name are not exported.
            public const string NameDefault = "";
        }

        /// <summary>The name, numbered past every name already used (EDDF, EDDF1 → EDDF2).</summary>
        private static string GetIncrementedIdentifier(string name, List<string> used)
        {
            if (used == null || !used.Contains(name)) return name;
            int i = 1;
            while (used.Contains(name + i)) i++;
            return name + i;
        }

        private static string GetCorrectRouteStringForExport(string route, List<string> used) => GetIncrementedIdentifier(route, used);

        private void RepairWpts(ref List<Wpt> wpts) => wpts.RepairWpts(DestinationAirport?.MagVariation ?? 0);

        private int GetUserAcftIAS()
        {
            int ias = (int)(DataMgr.userAcft?.IAS ?? 0);
            return ias > 0 ? ias : PlanGS;
        }

        /// <summary>A runway given as airport and runway (KSFO28L) as a waypoint at its threshold.</summary>
        private Wpt GetWptFromLOCIdentifier(string loc)
        {
            if (string.IsNullOrEmpty(loc) || loc.Length < 6) return null;
            var rwy = DataMgr.GetAirport(loc.Substring(0, 4))?.GetRunway(loc.Substring(4));
            return rwy == null ? null : new Wpt(rwy, false);
        }

        /// <summary>Whole-degree position as an identifier (e.g. 50N030W).</summary>
        private static string GetLatLonIdent(int lat, int lon) =>
            Math.Abs(lat).ToString("00") + (lat >= 0 ? "N" : "S") + Math.Abs(lon).ToString("000") + (lon >= 0 ? "E" : "W");

        private static string wptdefaultType_LatLon(int lat, int lon) => GetLatLonIdent(lat, lon);

        private string GetNatNumberFromCoord(int lat, int lon) => ConvertToNATIdentifier(lat, lon);

        /// <summary>A waypoint from a seven-character latitude/longitude identifier (e.g. 50N030W).</summary>
        private static Wpt ParseLatLonWpt(string ident)
        {
            if (ident == null || ident.Length != 7 || !int.TryParse(ident.Substring(0, 2), out int lat) || !int.TryParse(ident.Substring(3, 3), out int lon))
                return null;
            if (ident[2] == 'S') lat = -lat;
            if (ident[6] == 'W') lon = -lon;
            return new Wpt(ident, new GeoPoint(lat, lon), WptType.UserDefined);
        }

        /// <summary>Coordinates as one identifier, degrees and minutes (N4038.2W07346.7).</summary>
        private static string ConvertToGPSCoord(Wpt wpt) => FormatGPXPoint(wpt);

        private static string FormatGPXPoint(Wpt wpt)
        {
            double lat = wpt.Position.Latitude, lon = wpt.Position.Longitude;
            string part(double v, string fmt) => ((int)Math.Abs(v)).ToString(fmt) + ((Math.Abs(v) - (int)Math.Abs(v)) * 60).ToString("00.0", System.Globalization.CultureInfo.InvariantCulture);
            return (lat >= 0 ? "N" : "S") + part(lat, "00") + (lon >= 0 ? "E" : "W") + part(lon, "000");
        }

        /// <summary>Position as PMDG writes it (N 40 38.4 W073 46.7).</summary>
        private static string PositionToPMDGPosition(GeoPoint pos)
        {
            string part(double v, string fmt) => ((int)Math.Abs(v)).ToString(fmt) + " " + ((Math.Abs(v) - (int)Math.Abs(v)) * 60).ToString("00.0", System.Globalization.CultureInfo.InvariantCulture);
            return (pos.Latitude >= 0 ? "N " : "S ") + part(pos.Latitude, "00") + (pos.Longitude >= 0 ? " E" : " W") + part(pos.Longitude, "000");
        }
        #endregion
    }
}
