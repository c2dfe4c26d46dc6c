/*
 * Builds a departure's route from the airport's SID segments that share its name, choosing one
 * runway transition, the common route and one enroute transition from the active runway and
 * transition names. The route, distance and constraint properties join those three segments in
 * that order and are recomputed on each read. Init stores the selection and drops the cached
 * connectors. Load builds the segments' waypoints, which the route properties then read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    /// <summary>
    /// A standard instrument departure of an airport, made of its SID segments: the runway
    /// transitions, the common route and the enroute transitions. The active runway and
    /// enroute transition select the segments its route is built from, in that order.
    /// </summary>
    public class SID
    {
        /// <summary>
        /// Runway resolved from _ActiveRunwayName and cached; the ActiveRunwayName setter clears it
        /// so the next read of ActiveRunway looks it up again.
        /// </summary>
        private Runway _ActiveRunway;
        private string _ActiveRunwayName = "";
        /// <summary>
        /// Null until ProcConnectors is first read; Init sets it back to null.
        /// </summary>
        private List<RouteSegment> _ProcConnectors;

        public SID()
        {
        }

        public SID(Airport airport, string name)
        {
            Airport = airport;
            Name = name;
        }

        public SID(string name, Airport airport, Runway rwy, string transitionName) : this(airport, name)
        {
            ActiveRunway = rwy;
            ActiveTransitionName = transitionName ?? "";
        }

        public Airport Airport { get; set; }

        public string Name { get; set; }

        #region Segments

        /// <summary>
        /// A new filtered list on every read; with no airport it is empty, so every segment
        /// property below yields nothing.
        /// </summary>
        private List<SIDSegment> Segments => Airport?.SIDSegments.Where(s => s.Name == Name).ToList() ?? new List<SIDSegment>();

        public List<SIDSegment> RunwaySegs => Segments.Where(s => s.SegmentType == SIDSegmentType.RunwayTransition || s.SegmentType == SIDSegmentType.RNAVRunwayTransition).ToList();

        public SIDSegment CommonRouteSeg
        {
            // A value set here wins; otherwise the first common route found, standard or RNAV.
            get => _commonRoute ?? Segments.FirstOrDefault(s => s.SegmentType == SIDSegmentType.CommonRoute || s.SegmentType == SIDSegmentType.RNAVCommonRoute);
            set => _commonRoute = value;
        }

        public List<SIDSegment> EnrouteSegs => Segments.Where(s => s.SegmentType == SIDSegmentType.EnrouteTransition || s.SegmentType == SIDSegmentType.RNAVEnrouteTransition).ToList();

        public List<string> RunwayNames => RunwaySegs.Select(s => s.TransitionName).Distinct().ToList();

        public List<string> EnrouteTransitionNames => EnrouteSegs.Select(s => s.TransitionName).Distinct().ToList();

        public string ActiveRunwayName
        {
            // A resolved runway's own name takes precedence over the stored name.
            get => _ActiveRunway?.Name ?? _ActiveRunwayName;
            set
            {
                _ActiveRunwayName = value ?? "";
                _ActiveRunway = null;
            }
        }

        public Runway ActiveRunway
        {
            // Looked up on first read and cached; while the lookup gives null, each read tries
            // again.
            get => _ActiveRunway ?? (_ActiveRunway = Airport?.GetRunway(_ActiveRunwayName));
            set => _ActiveRunway = value;
        }

        public string ActiveTransitionName { get; set; } = "";

        public string TransitionName => ActiveTransitionName;

        private SIDSegment _runwayTransition, _transition, _commonRoute;

        /// <summary>The runway transition for the active runway (set when a copy keeps its original's).</summary>
        public SIDSegment ActiveRunwayTransition
        {
            // Matches the transition name either as the bare runway name or with
            // P2AConstants.RUNWAY_NAME_PREFIX put before it.
            get => _runwayTransition ?? RunwaySegs.FirstOrDefault(s => s.TransitionName == ActiveRunwayName || s.TransitionName == P2AConstants.RUNWAY_NAME_PREFIX + ActiveRunwayName);
            set => _runwayTransition = value;
        }

        public SIDSegment ActiveTransition
        {
            get => _transition ?? EnrouteSegs.FirstOrDefault(s => s.TransitionName == ActiveTransitionName);
            set => _transition = value;
        }

        /// <summary>
        /// The segment ids are 0 when that segment is absent.
        /// </summary>
        public long RunwayTransitionSegId => ActiveRunwayTransition?.Id ?? 0;

        public long CommonSegId => CommonRouteSeg?.Id ?? 0;

        public long ActiveTransitionSegId => ActiveTransition?.Id ?? 0;

        #endregion

        #region Route

        private List<Wpt> Join(System.Func<SIDSegment, List<Wpt>> wpts)
        {
            var list = new List<Wpt>();
            // Absent segments are skipped. A waypoint that Matches the last one kept is dropped,
            // so a fix ending one segment and starting the next appears once. Only neighbours are
            // compared, not the whole list.
            foreach (var seg in new[] { ActiveRunwayTransition, CommonRouteSeg, ActiveTransition }.Where(s => s != null))
                foreach (var w in wpts(seg))
                    if (list.Count == 0 || !list.Last().Matches(w))
                        list.Add(w);
            return list;
        }

        public List<Wpt> FullWpts => Join(s => s.FullWpts);

        public List<Wpt> NamedWpts => Join(s => s.NamedWpts);

        public List<FPLeg> NamedLegs => LegHelper.BuildLegs(NamedWpts);

        /// <summary>
        /// Sums TrackDistance over the joined list, so a dropped duplicate's distance is not
        /// counted.
        /// </summary>
        public double Distance => FullWpts.Sum(w => w.TrackDistance);

        /// <summary>Connectors from the runway to each transition's last fix, for route finding.</summary>
        public List<RouteSegment> ProcConnectors
        {
            get
            {
                if (_ProcConnectors != null) return _ProcConnectors;
                _ProcConnectors = new List<RouteSegment>();
                // With no runway resolved, the connector starts at the airport's position.
                GeoPoint rwyPos = ActiveRunway?.Position ?? Airport.Position;
                string rwyName = ActiveRunway?.Name ?? ActiveRunwayName;
                // When there are no enroute transitions, a single connector goes to the common
                // route's connect point. Segments without a ConnectWpt add nothing.
                foreach (var seg in EnrouteSegs.Count > 0 ? EnrouteSegs : new List<SIDSegment> { CommonRouteSeg }.Where(s => s != null).ToList())
                {
                    var fix = seg.ConnectWpt;
                    if (fix == null) continue;
                    // The connector id is the ICAO code, runway name, SID name and fix identifier
                    // joined by hyphens.
                    _ProcConnectors.Add(new RouteSegment($"{Airport.IcaoCode}-{rwyName}-{Name}-{fix.Identifier}", this,
                        new RouteFix($"{Airport.IcaoCode}-{rwyName}", rwyPos), new RouteFix($"{fix.Identifier}-{Name}", fix.Position),
                        (CommonRouteSeg?.Distance ?? 0) + seg.Distance, ProcSegmentType.EnrouteTransition, AirwayType.Terminal, AirwaySegmentDirection.Forward));
                }
                return _ProcConnectors;
            }
        }

        #endregion

        #region Constraints

        public List<Wpt> AltitudeConstrainedWpts => NamedWpts.Where(w => w.AltitudeConstraint != AltitudeConstraint.NoRestriction).ToList();

        /// <summary>
        /// At, at-or-below and between constraints, whether published, ATC-issued or user-set.
        /// </summary>
        private static readonly AltitudeConstraint[] atBelowOrBetween =
        {
            AltitudeConstraint.AtAltitude, AltitudeConstraint.BelowAltitude, AltitudeConstraint.BetweenAlt1AndAlt2,
            AltitudeConstraint.ATC_AtAltitude, AltitudeConstraint.ATC_BelowAltitude, AltitudeConstraint.ATC_BetweenAlt1AndAlt2,
            AltitudeConstraint.UserSet_AtAlt, AltitudeConstraint.UserSet_BelowAlt, AltitudeConstraint.UserSet_BetweenAlt1AndAlt2,
        };

        public List<Wpt> AtBelowOrBetweenAltitudeConstrainedWaypoints => NamedWpts.Where(w => atBelowOrBetween.Contains(w.AltitudeConstraint)).ToList();

        private IEnumerable<Wpt> From(Wpt next)
        {
            var wpts = NamedWpts;
            // A null waypoint, or one not found in the route (index -1), starts the search at the
            // first waypoint.
            int i = next == null ? 0 : wpts.FindIndex(w => w.Matches(next));
            return wpts.Skip(i < 0 ? 0 : i);
        }

        /// <summary>The first waypoint from the given one on with an at, at-or-below or between altitude.</summary>
        public Wpt GetNextAtOrBelowAltConstrainedWpt(Wpt next) => From(next).FirstOrDefault(w => atBelowOrBetween.Contains(w.AltitudeConstraint));

        /// <summary>The first waypoint from the given one on with a speed limit.</summary>
        public Wpt GetNextSpeedConstrainedWpt(Wpt next) => From(next).FirstOrDefault(w => w.TargetSpeed > 0);

        #endregion

        #region Names

        /// <summary>
        /// For example, name "RNGR5" with transition "XYZ" gives "RNGR5.XYZ"; with no transition,
        /// just the name.
        /// </summary>
        public string DisplayName => string.IsNullOrEmpty(ActiveTransitionName) ? Name : Name + "." + ActiveTransitionName;

        /// <summary>The name spoken: letters as a word, the number spelled ("RNGR5" is "Rngr five").</summary>
        public string SpokenName
        {
            get
            {
                string[] digits = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "niner" };
                string n = Name ?? "";
                // Only the leading letters form the word. Every digit after them is spoken one by
                // one, and other characters are dropped. For example, "AB1C2" gives "Ab one two",
                // and a name that starts with a digit gives the digits alone.
                string letters = new string(n.TakeWhile(char.IsLetter).ToArray());
                string rest = string.Join(" ", n.Substring(letters.Length).Where(char.IsDigit).Select(c => digits[c - '0']));
                string word = letters.Length > 0 ? letters.Substring(0, 1).ToUpper() + letters.Substring(1).ToLower() : "";
                return (word + " " + rest).Trim();
            }
        }

        public string SpokenDisplayName => SpokenName + " departure";

        #endregion

        /// <summary>Selects the runway and enroute transition the route is built for.</summary>
        public void Init(string rwyName, string transitionName, bool forceLoad = false)
        {
            ActiveRunwayName = rwyName;
            ActiveTransitionName = transitionName ?? "";
            // The connectors depend on the runway and transition names, so they are rebuilt on the
            // next read.
            _ProcConnectors = null;
            // Blocks until Load(true) has rebuilt every selected segment.
            if (forceLoad) Load(true).GetAwaiter().GetResult();
        }

        /// <summary>Again with the active runway and transition (as STAR.Init(bool)).</summary>
        public void Init(bool forceLoad = false) => Init(ActiveRunwayName, ActiveTransitionName, forceLoad);

        /// <summary>Builds the waypoints of the selected segments.</summary>
        public async Task Load(bool forceLoad = false)
        {
            // Without forceLoad, only segments that have no waypoints yet are built, one after
            // another.
            foreach (var seg in new[] { ActiveRunwayTransition, CommonRouteSeg, ActiveTransition }.Where(s => s != null))
                if (forceLoad || seg.FullWpts.Count == 0)
                    await seg.BuildSegmentAsync();
        }

        /// <summary>
        /// A shallow copy: it shares the airport, the cached runway, the connector list and any set
        /// segments with the original.
        /// </summary>
        public SID Clone() => (SID)MemberwiseClone();

        public override string ToString() => DisplayName;
    }
}
