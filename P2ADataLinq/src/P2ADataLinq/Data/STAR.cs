/*
 * Models one arrival procedure at one airport. It picks that airport's STAR segments by name and
 * type, selects a runway transition, the common route and an optional enroute transition, and
 * joins their waypoints into full and named lists. Load builds the segments and collects runway
 * and transition names. BuildWpts joins the segments in enroute, common, runway order and drops a
 * shared joining fix, and BuildProcedureCons turns the entry points into RouteSegments that end at
 * the runway or airport. The lazy getters for FullWpts, NamedWpts, ConnectWpts and ProcConnectors
 * call Init when their backing list is null, so a plain read can block while segments build.
 * CalcSpeedsAltitudesAndTracks then writes altitudes, speeds, tracks and times into the Wpt
 * objects of FullWpts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows.Media;
using FuzzySharp;
using Newtonsoft.Json;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    public class STAR
    {
        #region Constructors

        public STAR()
        {
        }

        /// <summary>
        /// Writes straight into the backing fields and skips the property setters, so no runway
        /// lookup and no waypoint build runs here. Apt is dereferenced at once for its Id, so a
        /// null airport throws NullReferenceException.
        /// </summary>
        public STAR(string starName, Airport Apt, Runway Rwy, string TransitionName)
        {
            Name = starName;
            _Airport = Apt;
            AirportId = _Airport.Id;
            _ActiveRunway = Rwy;
            _ActiveTransitionName = TransitionName;
            // Name and _Airport must already be set, because EnrouteSegs filters
            // Airport.STARSegments by Name and caches the result. With no airport, EnrouteSegs is
            // null and the null-conditional leaves the transition null.
            _ActiveTransition = EnrouteSegs?.FirstOrDefault(seg => seg.TransitionName == TransitionName);
        }

        #endregion Constructors

        #region private fields

        /// <summary>
        /// These lists start empty rather than null, so Load can Clear and AddRange on them and
        /// callers can enumerate them before any load.
        /// </summary>
        private List<string> _RunwayNames = new List<string>();
        private List<string> _EnrouteTransitionNames = new List<string>();
        private List<Wpt> _EnrouteTransitionWpts = new List<Wpt>();
        /// <summary>
        /// An empty value lets the ActiveRunwayName getter fall back to ActiveRunway.Name.
        /// </summary>
        private string _ActiveRunwayName = "";
        private string _ActiveTransitionName = "";
        private long _Id;
        private string _Name;
        private long _AirportId;
        /// <summary>
        /// Backing store for the Airport property. The constructor sets it directly, and otherwise
        /// it is fetched from DataMgr by AirportId on first read.
        /// </summary>
        public Airport _Airport;
        /// <summary>
        /// Segment caches filled on first access from Airport.STARSegments. Once they are non-null
        /// they are never queried again.
        /// </summary>
        private List<STARSegment> _RunwaySegs;
        private STARSegment _CommonRouteSeg;
        private STARSegment _ActiveRunwayTransition;
        private STARSegment _ActiveTransition;
        private List<STARSegment> _EnrouteSegs;
        /// <summary>
        /// Null means "not built yet": the getters of the matching properties call Init(false) on
        /// null.
        /// </summary>
        private List<Wpt> _FullWpts;
        private List<Wpt> _NamedWpts;
        private List<RouteSegment> _ProcConnectors;
        private List<Wpt> _ConnectWpts;
        private Wpt _LastWpt;
        /// <summary>
        /// Leg caches. They are rebuilt whenever their count no longer equals the waypoint count
        /// minus one.
        /// </summary>
        private List<FPLeg> _FullLegs;
        private List<FPLeg> _NamedLegs;
        private TimeSpan _ete;
        private double _dist;
        /// <summary>
        /// Clone writes these segment Ids, using -1 when a segment is absent.
        /// </summary>
        internal long ActiveCommonRouteSegId;
        internal long ActiveRunwayTransitionId;
        internal long ActiveTransitionSegId;
        /// <summary>
        /// CommonSegId and RunwayTransitionSegId are aliases that read and write the same two
        /// fields as ActiveCommonRouteSegId and ActiveRunwayTransitionId.
        /// </summary>
        internal long CommonSegId { get => ActiveCommonRouteSegId; set => ActiveCommonRouteSegId = value; }
        internal long RunwayTransitionSegId { get => ActiveRunwayTransitionId; set => ActiveRunwayTransitionId = value; }
        /// <summary>
        /// Written by Clone as the source runway's Id, or -1 when there is no runway.
        /// </summary>
        private long _ActiveRunwayId;
        private string _SpokenName;
        private Runway _ActiveRunway;

        #endregion private fields

        #region Init methods

        /// <summary>
        /// Load has no await in its body, so it runs to completion on this thread before it
        /// returns. The setters below therefore see its results, and any exception it raises stays
        /// inside the discarded Task.
        /// </summary>
        public void Init(string RwyName, string EnrouteTransName)
        {
            _ = Load();
            // The runway is set before the transition because the ActiveTransitionName setter
            // calls BuildWpts(true). That build then already includes the runway transition chosen
            // here.
            ActiveRunwayName = RwyName; ActiveTransitionName = EnrouteTransName;
            // Rebuilds only if one of the three waypoint lists is still null or empty, for example
            // when EnrouteSegs was null and the transition setter skipped its rebuild.
            BuildWpts();
            // Not forced, so connectors that already exist are kept.
            BuildProcedureCons();
        }

        public void Init(bool ForceLoad = false)
        {
            // Blocks the caller until Load finishes. ForceLoad is passed on so the waypoint lists
            // are rebuilt too, while existing connectors are still kept.
            Load(ForceLoad).GetAwaiter().GetResult();
            BuildWpts(ForceLoad);
            BuildProcedureCons();
        }

        #endregion Init methods

        #region Load

        /// <summary>
        /// Returns early, without a forced load, once any chosen segment has waypoints. The check
        /// reads _CommonRouteSeg directly, so it does not start the lazy segment query.
        /// </summary>
        public async Task Load(bool ForceLoad = false)
        {
            if (!ForceLoad && (ActiveRunwayTransition != null && ActiveRunwayTransition.FullWpts.Count > 0 ||
                _CommonRouteSeg != null && _CommonRouteSeg.FullWpts.Count > 0 ||
                ActiveTransition != null && ActiveTransition.FullWpts.Count > 0)) return;

            // Uses the same filter as RunwaySegs but makes a fresh list. Parallel.ForEach returns
            // only after every segment build has finished.
            var starSegs = Airport.STARSegments.Where(x => x.Name == Name && (x.SegmentType == STARSegmentType.RunwayTransition || x.SegmentType == STARSegmentType.RNAVRunwayTransition)).ToList();
            // Cleared before refilling so that a forced reload does not add duplicate runway
            // names.
            RunwayNames.Clear();
            Parallel.ForEach(starSegs, c => Task.WaitAll(c.BuildSegmentAsync()));
            if (RunwaySegs.Count > 0)
                RunwayNames.AddRange(RunwaySegs.Select(o => o.TransitionName).Distinct().ToList());
            // Looks for an exact name first and then the same name with an "RW" prefix. For
            // example, ActiveRunwayName "27L" matches a transition named "RW27L".
            ActiveRunwayTransition = RunwaySegs.FirstOrDefault(c => c.TransitionName == ActiveRunwayName);
            if (ActiveRunwayTransition == null)
            {
                ActiveRunwayTransition = RunwaySegs.FirstOrDefault(c => c.TransitionName == "RW" + ActiveRunwayName);
            }
            if (CommonRouteSeg != null)
            {
                // With no runway transitions, the common route receives the extra leg that
                // AddRwyTERPLeg builds for the active runway.
                if (RunwaySegs.Count == 0)
                    CommonRouteSeg.AddRwyTERPLeg(ActiveRunway);
                // An unnamed common route takes the identifier of its first leg as its transition
                // name, provided that identifier is not empty.
                if (string.IsNullOrEmpty(CommonRouteSeg.TransitionName))
                {
                    if (CommonRouteSeg.Legs.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(CommonRouteSeg.Legs.First().Identifier))
                            CommonRouteSeg.TransitionName = CommonRouteSeg.Legs.First().Identifier;
                    }
                }
            }
            // A common route named "ALL RWYS" serves every runway, so all of the airport's runway
            // names are offered.
            if (CommonRouteSeg != null)
                if (CommonRouteSeg.TransitionName == "ALL RWYS")
                    RunwayNames.AddRange(Airport.RunwayNames);
            // Takes the first waypoint of each enroute segment that has waypoints, so callers can
            // list the entry fixes beside the transition names.
            _EnrouteTransitionWpts = EnrouteSegs.Where(c => c.FullWpts.Count > 0).Select(o => o.FullWpts.First()).Distinct().ToList();
            _EnrouteTransitionNames = EnrouteSegs.Select(c => c.TransitionName).Distinct().ToList();
            // With no enroute transition chosen, the transition name becomes the first fix of the
            // common route. It is written to the field, so no segment lookup or rebuild is
            // triggered, and ActiveTransition stays null.
            if (ActiveTransition == null)
            {
                if (CommonRouteSeg != null)
                {
                    if (CommonRouteSeg.FullWpts == null)
                    {
                        CommonRouteSeg.BuildSegmentAsync().GetAwaiter().GetResult();
                    }
                    if (CommonRouteSeg.FullWpts.Count > 0)
                    {
                        var Wpt = CommonRouteSeg.FullWpts.First();
                        if (Wpt.Identifier != null)
                            _ActiveTransitionName = CommonRouteSeg.FullWpts.First().Identifier;
                    }
                }
            }
        }

        #endregion Load

        #region FullWpts

        /// <summary>
        /// This list of wpts is used when flying the full procedure by the SIM.
        /// It has the runway transition, common route, and (optionally) the enroute transtion
        /// This function is also called to refresh the wpt lists each time a transition
        /// is changed
        /// </summary>
        private void BuildWpts(bool ForceLoad = false)
        {
            // Rebuilds when forced or when any of the three lists is null or empty. A single empty
            // list is enough to rebuild all three.
            if (ForceLoad || _FullWpts == null || _FullWpts.Count == 0 ||
              _NamedWpts == null || _NamedWpts.Count == 0 || _ConnectWpts == null || _ConnectWpts.Count == 0)
            {
                _FullWpts = new List<Wpt>();
                _NamedWpts = new List<Wpt>();
                _ConnectWpts = new List<Wpt>();

                // See if there is an Enroute Transition
                if (ActiveTransition != null)
                {
                    // Builds the segment synchronously only when it has never been built, that is
                    // when FullWpts is null.
                    if (ActiveTransition.FullWpts == null)
                    {
                        ActiveTransition.BuildSegmentAsync().GetAwaiter().GetResult();
                    }

                    // The enroute transition is added first because it is flown first.
                    _FullWpts.AddRange(ActiveTransition.FullWpts);
                    _NamedWpts.AddRange(ActiveTransition.NamedWpts);
                    // ConnectWpts receives one entry, taken from the first segment in flying
                    // order: enroute here, or else the common route or the runway transition
                    // below.
                    _ConnectWpts.Add(ActiveTransition.ConnectWpt);
                }

                if (CommonRouteSeg != null)
                {
                    if (CommonRouteSeg.FullWpts == null || CommonRouteSeg.FullWpts.Count == 0)
                    {
                        CommonRouteSeg.BuildSegmentAsync().GetAwaiter().GetResult();
                    }

                    if (CommonRouteSeg.FullWpts.Count > 0)
                    {
                        // Avoids listing the joining fix twice. For example, if the enroute part
                        // ends at FIXA and the common route starts at FIXA, the common route is
                        // appended from its second waypoint.
                        if (_FullWpts.Count > 0 && _FullWpts.Last()
                                                   .Matches(CommonRouteSeg.FullWpts.First()))
                            _FullWpts.AddRange(CommonRouteSeg.FullWpts.Skip(1));
                        else
                            _FullWpts.AddRange(CommonRouteSeg.FullWpts);

                        if (_NamedWpts.Count > 0 && _NamedWpts.Last()
                                                    .Matches(CommonRouteSeg.NamedWpts.First()))
                            _NamedWpts.AddRange(CommonRouteSeg.NamedWpts.Skip(1));
                        else
                            _NamedWpts.AddRange(CommonRouteSeg.NamedWpts);
                    }

                    // The common route supplies the connect waypoint only when no enroute
                    // transition came before it.
                    if (ActiveTransition == null)
                        _ConnectWpts.Add(CommonRouteSeg.ConnectWpt);
                }

                // the last wpt in the RWAP proc is also first wpt in the Runway transition
                if (ActiveRunwayTransition != null)
                {
                    if (ActiveRunwayTransition.FullWpts == null)
                    {
                        ActiveRunwayTransition.BuildSegmentAsync().GetAwaiter().GetResult();
                    }

                    // Applies the same duplicate-fix check, this time between the end of the
                    // common route and the start of the runway transition.
                    if (ActiveRunwayTransition.FullWpts.Count > 0)
                    {
                        if (_FullWpts.Count > 0 && _FullWpts.Last()
                        .Matches(ActiveRunwayTransition.FullWpts.First()))
                            _FullWpts.AddRange(ActiveRunwayTransition.FullWpts.Skip(1));
                        else
                            _FullWpts.AddRange(ActiveRunwayTransition.FullWpts);
                    }

                    if (ActiveRunwayTransition.NamedWpts.Count > 0)
                    {
                        if (_NamedWpts.Count > 0 && ActiveRunwayTransition != null && ActiveRunwayTransition.NamedWpts.Count > 0 && _NamedWpts.Last()
                                                   .Matches(ActiveRunwayTransition.NamedWpts.First()))
                            _NamedWpts.AddRange(ActiveRunwayTransition.NamedWpts.Skip(1));
                        else
                            _NamedWpts.AddRange(ActiveRunwayTransition.NamedWpts);
                    }

                    // The runway transition supplies the connect waypoint only when there is no
                    // common route.
                    if (CommonRouteSeg == null)
                        _ConnectWpts.Add(ActiveRunwayTransition.ConnectWpt);
                }

                // When the waypoint before the last one has an identifier containing the airport's
                // ICAO code, every waypoint whose identifier contains that code is removed. The
                // saved last waypoint is then appended after the new tail, and both link pointers
                // are set.
                if (_FullWpts.Count > 1)
                {
                    if (_FullWpts.Last().PreviousWaypoint != null)
                    {
                        if (_FullWpts.Last().PreviousWaypoint.Identifier.Contains(Airport.IcaoCode))
                        {
                            var tempWpt = _FullWpts.Last();
                            _FullWpts.RemoveAll(w => w.Identifier.Contains(Airport.IcaoCode));
                            tempWpt.PreviousWaypoint = _FullWpts.Last();
                            _FullWpts.Last().NextWaypoint = tempWpt;
                            _FullWpts.Add(tempWpt);
                        }
                    }
                }

                // Applies the same tail clean-up to the named list, which has its own waypoint
                // sequence.
                if (_NamedWpts.Count > 1)
                {
                    if (_NamedWpts.Last().PreviousWaypoint != null)
                    {
                        if (_NamedWpts.Last().PreviousWaypoint.Identifier.Contains(Airport.IcaoCode))
                        {
                            var tempWpt = _NamedWpts.Last();
                            _NamedWpts.RemoveAll(w => w.Identifier.Contains(Airport.IcaoCode));
                            tempWpt.PreviousWaypoint = _NamedWpts.Last();
                            _NamedWpts.Last().NextWaypoint = tempWpt;
                            _NamedWpts.Add(tempWpt);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Without Force, connectors that already exist are returned unchanged. Each connector runs
        /// from a procedure fix to the runway, or to the airport when no runway is set.
        /// </summary>
        public void BuildProcedureCons(bool Force = false)
        {
            if (!Force && _ProcConnectors != null && _ProcConnectors.Count > 0)
                return;

            _ProcConnectors = new List<RouteSegment>();
            RouteSegment connector = null;
            RouteSegment enrouteConnector = null;

            if (EnrouteSegs.Count > 0)
            {
                // Makes one connector per enroute transition, not only for the active one, so a
                // route planner can enter the STAR at any transition fix.
                foreach (var s in EnrouteSegs)
                {
                    if (s.FullWpts == null || s.FullWpts.Count == 0)
                    {
                        Task.WaitAll(s.BuildSegmentAsync());
                    }
                    var fix = s.ConnectWpt;
                    // Falls back to the runway name string and the airport position when no Runway
                    // object is set.
                    string rwyName = ActiveRunway != null ? ActiveRunway.Name : ActiveRunwayName;
                    GeoPoint rwyPos = ActiveRunway != null ? ActiveRunway.Position : Airport.Position;
                    // With fix "ABC", procedure "XYZ1" and runway "27", the connector is named
                    // "ABC-XYZ1-27" and runs from RouteFix "ABC-XYZ1" to "<ICAO>-27". Its length
                    // is the sum of the segment's TrackDistance values only.
                    enrouteConnector = new RouteSegment($"{fix.Identifier}-{Name}-{rwyName}", this,
                            new RouteFix($"{fix.Identifier}-{Name}", fix.Position),
                            new RouteFix($"{Airport.IcaoCode}-{rwyName}", rwyPos),
                            s.FullWpts.Sum(d => d.TrackDistance), ProcSegmentType.EnrouteTransition, AirwayType.Terminal, AirwaySegmentDirection.Forward);
                    enrouteConnector.Owner = this;
                    _ProcConnectors.Add(enrouteConnector);
                }
            }

            if (CommonRouteSeg != null)
            {
                if (CommonRouteSeg.FullWpts == null || CommonRouteSeg.FullWpts.Count == 0)
                {
                    CommonRouteSeg.BuildSegmentAsync().GetAwaiter().GetResult();
                }

                // Only waypoints with a position and an identifier can serve as endpoints, so
                // unnamed or unpositioned points are skipped.
                var firstWpt = CommonRouteSeg.FullWpts
                    .Where(w => w != null && !w.Position.IsEmpty &&
                                !string.IsNullOrEmpty(w.Identifier)).FirstOrDefault();
                var lastWpt = CommonRouteSeg.FullWpts
                    .Where(w => w != null && !w.Position.IsEmpty &&
                                !string.IsNullOrEmpty(w.Identifier)).LastOrDefault();
                string rwyName = ActiveRunway != null ? ActiveRunway.Name : ActiveRunwayName;
                GeoPoint rwyPos = ActiveRunway != null? ActiveRunway.Position : Airport.Position;
                // The common-route length is the sum of TrackDistance plus the direct distance
                // from the last usable waypoint to the runway or airport position.
                connector = new RouteSegment($"{firstWpt.Identifier}-{Name}-{rwyName}", this,
                    new RouteFix($"{firstWpt.Identifier}-{Name}", firstWpt.Position),
                    new RouteFix($"{Airport.IcaoCode}-{rwyName}", rwyPos),
                    CommonRouteSeg.FullWpts.Sum(d => d.TrackDistance) + rwyPos.DistanceTo(lastWpt.Position), ProcSegmentType.CommonRoute, AirwayType.Terminal, AirwaySegmentDirection.Forward);
                connector.Owner = this;
                _ProcConnectors.Add(connector);
            }

            // A runway-transition connector is made only when there is neither a common route nor
            // any enroute transition. ActiveRunway is dereferenced here, so it must be set.
            if (CommonRouteSeg == null && EnrouteSegs.Count == 0)
            {
                // Picks the transition for the active runway's name, or a shared "ALL RWYS"
                // transition, whichever comes first in RunwaySegs.
                var transition = RunwaySegs
                    .Where(seg => seg.TransitionName == ActiveRunway.Name || seg.TransitionName == "ALL RWYS").FirstOrDefault();
                if (transition != null)
                {
                    if (transition.FullWpts == null || transition.FullWpts.Count == 0)
                    {
                        transition.BuildSegmentAsync().GetAwaiter().GetResult();
                    }

                    if (transition != null)
                    {
                        if (transition.FullWpts.Count > 0)
                        {
                            var firstWpt = transition.FullWpts
                                .Where(w => !w.Position.IsEmpty && !string.IsNullOrEmpty(w.Identifier))
                                .FirstOrDefault();
                            var lastWpt = transition.FullWpts
                                .Where(w => !w.Position.IsEmpty && !string.IsNullOrEmpty(w.Identifier))
                                .LastOrDefault();
                            connector = new RouteSegment($"{firstWpt.Identifier}-{Name}-{ActiveRunway.Name}", this,
                                    new RouteFix($"{firstWpt.Identifier}-{Name}", firstWpt.Position),
                                    new RouteFix($"{Airport.IcaoCode}-{ActiveRunway.Name}", ActiveRunway.Position),
                                    transition.FullWpts.Sum(d => d.TrackDistance) + ActiveRunway.Position.DistanceTo(lastWpt.Position), ProcSegmentType.RunwayTransition, AirwayType.Terminal, AirwaySegmentDirection.Forward);
                            connector.Owner = this;
                            _ProcConnectors.Add(connector);
                        }
                    }
                }
            }
        }

        #endregion FullWpts

        #region FullName

        /// <summary>
        /// For Name "ABC1" with transition "XYZ" this gives "ABC1  star procedure for  via XYZ
        /// transition". The "via" part is left out when there is no transition name or when the
        /// runway is "ALL RWYS".
        /// </summary>
        public string FullName
        {
            get
            {
                var sb = new System.Text.StringBuilder(Name + "  star procedure for ");
                if (!string.IsNullOrEmpty(ActiveTransitionName))
                {
                    if (ActiveRunwayName != "ALL RWYS")
                    {
                        sb.Append(" via "
                                  + ActiveTransitionName +
                                  " transition");
                    }
                }

                return sb.ToString();
            }
        }

        #endregion FullName

        #region Properties

        public long Id
        {
            get => _Id;
            set => _Id = value;
        }

        public string Name
        {
            get => _Name;
            set => _Name = value;
        }

        public long AirportId
        {
            get => _AirportId;
            set => _AirportId = value;
        }

        public List<string> RunwayNames
        {
            get => _RunwayNames;
            set => _RunwayNames = value;
        }

        public List<string> EnrouteTransitionNames
        {
            get => _EnrouteTransitionNames;
            set => _EnrouteTransitionNames = value;
        }

        public List<Wpt> EnrouteTransitionWpts
        {
            get => _EnrouteTransitionWpts;
            set => _EnrouteTransitionWpts = value;
        }

        /// <summary>
        /// Stays null while Airport is null, and the query is tried again on the next read. Each
        /// segment found gets a back-reference to this STAR.
        /// </summary>
        public List<STARSegment> RunwaySegs
        {
            get
            {
                if (_RunwaySegs == null)
                {
                    if (Airport != null)
                    {
                        _RunwaySegs = Airport.STARSegments.Where(seg =>
                                seg.Name == Name && (
                                    seg.SegmentType == STARSegmentType.RunwayTransition
                                    || seg.SegmentType == STARSegmentType.RNAVRunwayTransition)
                            ).ToList();
                        _RunwaySegs.ForEach(seg => seg.parentSTAR = this);
                    }
                }

                return _RunwaySegs;
            }
        }

        /// <summary>
        /// A missing common route is not cached as null, so the query repeats on every read.
        /// Airport is read without a null check here.
        /// </summary>
        public STARSegment CommonRouteSeg
        {
            get
            {
                if (_CommonRouteSeg == null)
                {
                    _CommonRouteSeg = Airport.STARSegments.Where(seg =>
                        seg.Name == Name && (
                            seg.SegmentType == STARSegmentType.CommonRoute
                            || seg.SegmentType == STARSegmentType.RNAVCommonRoute)
                    ).FirstOrDefault();
                    if (_CommonRouteSeg != null) _CommonRouteSeg.parentSTAR = this;
                }

                return _CommonRouteSeg;
            }
            // Internal setter that lets other code replace the common route.
            internal set => _CommonRouteSeg = value;
        }

        /// <summary>
        /// Holds both conventional and RNAV enroute transitions of this procedure and marks each
        /// one as owned by this STAR.
        /// </summary>
        public List<STARSegment> EnrouteSegs
        {
            get
            {
                if (_EnrouteSegs == null)
                {
                    if (Airport != null)
                    {
                        _EnrouteSegs = Airport.STARSegments.Where(seg =>
                                seg.Name == Name && (
                                    seg.SegmentType == STARSegmentType.EnrouteTransition
                                    || seg.SegmentType == STARSegmentType.RNAVEnrouteTransition)
                            ).ToList();
                        _EnrouteSegs.ForEach(seg => seg.parentSTAR = this);
                    }
                }

                return _EnrouteSegs;
            }
        }

        /// <summary>
        /// Reading this while it is null runs Init(false), which blocks until the segments load.
        /// </summary>
        public List<Wpt> FullWpts
        {
            get
            {
                if (_FullWpts == null)
                {
                    Init(false);
                }

                return _FullWpts;
            }
            set => _FullWpts = value;
        }

        public List<Wpt> NamedWpts
        {
            get
            {
                if (_NamedWpts == null)
                {
                    Init(false);
                }

                return _NamedWpts;
            }
            set => _NamedWpts = value;
        }

        /// <summary>
        /// Five named waypoints need four legs. A count mismatch rebuilds the legs, but with fewer
        /// than two waypoints the previous cached list, possibly null, is returned.
        /// </summary>
        public List<FPLeg> NamedLegs
        {
            get
            {
                if (_NamedLegs == null || _NamedLegs.Count != NamedWpts.Count - 1)
                {
                    if (NamedWpts.Count > 1)
                    {
                        _NamedLegs = LegHelper.BuildLegs(NamedWpts);
                    }
                }

                return _NamedLegs;
            }
        }

        public List<FPLeg> FullLegs
        {
            get
            {
                if (_FullLegs == null || _FullLegs.Count != FullWpts.Count - 1)
                {
                    if (FullWpts.Count > 1)
                    {
                        _FullLegs = LegHelper.BuildLegs(FullWpts);
                    }
                }

                return _FullLegs;
            }
        }

        public List<Wpt> ConnectWpts
        {
            get
            {
                if (_ConnectWpts == null)
                {
                    Init(false);
                }

                return _ConnectWpts;
            }
            set => _ConnectWpts = value;
        }

        // ETE Estimated Time Enroute of the plan
        public TimeSpan ETE
        {
            get => _ete;
            set => _ete = value;
        }

        /// <summary>
        /// Every read calls Load and blocks. Load returns early once the segments have waypoints,
        /// then the distances of the runway transition, the common route and the enroute transition
        /// are added up.
        /// </summary>
        public double Distance
        {
            get
            {
                Task.WaitAll(Load());
                _dist = 0;
                if (_ActiveRunwayTransition != null) _dist += _ActiveRunwayTransition.Distance;
                if (CommonRouteSeg != null) _dist += CommonRouteSeg.Distance;
                if (_ActiveTransition != null) _dist += _ActiveTransition.Distance;
                return _dist;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Makes a copy through the constructor. It shares the same Airport and Runway objects and
        /// resolves the transition again, but it copies no waypoint lists; those are rebuilt
        /// lazily.
        /// </summary>
        public STAR Clone2()
        {
            return new STAR(Name, Airport, ActiveRunway, ActiveTransitionName);
        }

        /// <summary>
        /// Object initializers assign in textual order. AirportId is therefore set before the
        /// ActiveRunwayName and ActiveTransitionName setters, which use it to load the airport,
        /// look up the runway and segments, and run BuildWpts(true) on the copy.
        /// </summary>
        public STAR Clone()
        {
            var newStar = new STAR
            {
                Id = Id,
                Name = Name,
                AirportId = AirportId,
                _ActiveRunwayId = ActiveRunway?.Id ?? -1,

                ActiveRunwayName = ActiveRunwayName,
                ActiveTransitionName = ActiveTransitionName,
                ActiveRunwayTransitionId = ActiveRunwayTransition?.Id ?? -1,
                ActiveCommonRouteSegId = CommonRouteSeg?.Id ?? -1,
                ActiveTransitionSegId = ActiveTransition?.Id ?? -1
            };

            // Reading NamedWpts on the source may itself run Init. The copy then gets cloned Wpt
            // objects in place of the list its setters just built, and null entries stay null.
            if (NamedWpts != null)
            {
                newStar.NamedWpts = new List<Wpt>(NamedWpts.Count);
                foreach (var item in NamedWpts)
                {
                    var wpt = item;
                    newStar.NamedWpts.Add(wpt?.Clone());
                }
            }
            else
                newStar.NamedWpts = null;

            // Full waypoints are deep-copied in the same way, so changes that
            // CalcSpeedsAltitudesAndTracks makes on the clone do not touch this STAR's Wpt
            // objects.
            if (FullWpts != null)
            {
                newStar.FullWpts = new List<Wpt>(FullWpts.Count);
                foreach (var item in FullWpts)
                {
                    var wpt = item;
                    newStar.FullWpts.Add(wpt?.Clone());
                }
            }
            else
                newStar.FullWpts = null;

            List<FPLeg> named = LegHelper.BuildLegs(NamedWpts);
            List<FPLeg> full = LegHelper.BuildLegs(FullWpts);
            return newStar;
        }

        public string SpokenName
        {
            get
            {
                if (_SpokenName == null)
                {
                    var sb = new System.Text.StringBuilder();
                    int numPos = -1;
                    // Finds where spelling should begin: at the first digit, or just after the
                    // first hyphen. For "AB-CD" numPos is 3, so "AB-" is kept as written and C and
                    // D are spelled out.
                    for (int i = 0; i < Name.Length; i++)
                    {
                        if (Helper.IsNumeric(Name[i]))
                        {
                            numPos = i;
                            break;
                        }
                        else if (Name[i] == '-')
                        {
                            numPos = i + 1;
                            break;
                        }
                    }
                    if (numPos > -1)
                    {
                        // If the hyphen is the last character, numPos equals the length and the
                        // whole name is appended unchanged.
                        if (numPos < Name.Length)
                        {
                            sb.Append(Name.Substring(0, numPos));
                            for (int i = numPos; i < Name.Length; i++)
                            {
                                sb.Append(" ");

                                // Digits go through the small-number phonetic generator and every
                                // other character through the general phonetic generator. Each is
                                // padded with spaces.
                                if (Helper.IsNumeric(Name[i]))
                                    sb.Append(SpeechGenerator.GenerateSmallNumberPhonetic(Name.Substring(i, 1)));
                                else
                                    sb.Append(SpeechGenerator.GeneratePhonetic(Name.Substring(i, 1)));

                                sb.Append(" ");
                            }
                        }
                        else
                        {
                            sb.Append(" " + Name);
                        }
                    }
                    else
                    {
                        sb.Append(" " + Name);
                    }

                    sb.Append("  star procedure for ");
                    if (!string.IsNullOrEmpty(ActiveTransitionName))
                    {
                        if (ActiveRunwayName != "ALL RWYS")
                        {
                            sb.Append(" via "
                                      + ActiveTransitionName +
                                      " transition");
                        }
                    }

                    return sb.ToString();
                }

                return _SpokenName;
            }
        }

        public string DisplayName
        {
            get
            {
                // The transition name is added only when it is not "ALL RWYS" and a runway name is
                // known.
                string dispName = Name;
                if (ActiveTransitionName != "ALL RWYS")
                {
                    if (!string.IsNullOrEmpty(ActiveRunwayName))
                    {
                        dispName += "- (" + ActiveTransitionName;
                    }
                }

                return dispName;
            }
        }

        /// <summary>
        /// Loaded once through DataMgr when AirportId is positive. Otherwise it stays null, and the
        /// segment getters then return null or throw.
        /// </summary>
        public Airport Airport
        {
            get
            {
                if (_Airport == null)
                {
                    if (AirportId > 0)
                    {
                        _Airport = DataMgr.GetAirport(AirportId);
                    }
                }

                return _Airport;
            }
        }

        /// <summary>
        /// When no name has been stored, the getter takes it from the active Runway and keeps it.
        /// </summary>
        public string ActiveRunwayName
        {
            get
            {
                if (string.IsNullOrEmpty(_ActiveRunwayName))
                {
                    if (ActiveRunway != null)
                    {
                        _ActiveRunwayName = ActiveRunway.Name;
                    }
                }

                return _ActiveRunwayName;
            }
            set
            {
                // Does nothing when the name is unchanged. Otherwise it resolves the Runway and
                // runway transition by exact name, without the "RW" retry that Load uses, and it
                // does not rebuild the waypoint lists.
                if (_ActiveRunwayName != value)
                {

                    _ActiveRunwayName = value;
                    if (_ActiveRunwayTransition == null || _ActiveRunway == null ||
                        (_ActiveRunway != null && _ActiveRunway.Name != value))
                    {
                        if (Airport != null)
                        {
                            _ActiveRunway = Airport.GetRunway(value);
                        }

                        if (RunwaySegs != null)
                            if (RunwaySegs.Count > 0)
                                _ActiveRunwayTransition = RunwaySegs.FirstOrDefault(seg =>
                                    seg.TransitionName == _ActiveRunwayName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 when there are no named waypoints, when the next position is missing or empty,
        /// or when the next track is 0. Otherwise it passes the magnetic bearing from the last
        /// named waypoint to nextPos, together with nextTrack, to Geo.TurnToBearingDegrees.
        /// </summary>
        public double TurnToTrack(GeoPoint nextPos, double nextTrack)
        {
            if (NamedWpts.Count == 0 || nextPos == null || nextPos.IsEmpty || nextTrack == 0)
                return 0;

            return Geo.TurnToBearingDegrees(NamedWpts.Last().Position.BearingToMag(nextPos, Airport.MagVariation), nextTrack);
        }

        /// <summary>
        /// Accepts only a runway whose name exists at the airport. Any other value, or a null
        /// Airport, is ignored without a message. A null value throws when it reaches the name
        /// comparison.
        /// </summary>
        public Runway ActiveRunway
        {
            get => _ActiveRunway;
            set
            {
                if (Airport != null)
                {
                    if (Airport._Runways.Any(rwy => rwy.Name == value.Name))
                    {
                        _ActiveRunway = value;
                        _ActiveRunwayName = value.Name;
                    }
                }
            }
        }

        public string ActiveTransitionName
        {
            get => _ActiveTransitionName;
            // Runs on every assignment, even an unchanged one. An unknown name leaves the enroute
            // transition null, and the forced rebuild then starts the lists at the common route.
            set
            {
                _ActiveTransitionName = value;
                if (EnrouteSegs != null)
                {
                    _ActiveTransition = EnrouteSegs.FirstOrDefault(seg =>
                        seg.TransitionName == _ActiveTransitionName);
                    BuildWpts(true);
                }
            }
        }

        /// <summary>
        /// Internal setter: assigning it does not rebuild waypoints, unlike setting
        /// ActiveTransitionName.
        /// </summary>
        public STARSegment ActiveTransition
        {
            get => _ActiveTransition;
            internal set => _ActiveTransition = value;
        }

        public STARSegment ActiveRunwayTransition
        {
            get => _ActiveRunwayTransition;
            internal set => _ActiveRunwayTransition = value;
        }

        /// <summary>
        /// A null connector list runs the full Init, so the segments are loaded before connectors
        /// are made.
        /// </summary>
        public List<RouteSegment> ProcConnectors
        {
            get
            {
                if (_ProcConnectors == null)
                {
                    Init(false);
                }

                return _ProcConnectors;
            }
        }

        #endregion Methods

        #region Fucntions

        public Color lineColor { get; set; }

        public void RemoveTOD()
        {
            if (FullWpts.Count == 0)
                return;
            if (FullWpts == null || FullWpts.Count == 0)
                return;

            int todIndex = FullWpts.FindIndex(w => w.Identifier == "");
            if (todIndex > -1)
            {
                var todWpt = FullWpts[todIndex];
                if (todIndex < FullWpts.Count - 1)
                {
                    // Adds the found waypoint's track distance to its successor and links its
                    // predecessor and successor to each other, so walking the chain jumps over it.
                    var nextWpt = FullWpts[todIndex + 1];
                    nextWpt.TrackDistance += todWpt.TrackDistance;
                    nextWpt.PreviousWaypoint = todWpt.PreviousWaypoint;
                    todWpt.PreviousWaypoint.NextWaypoint = nextWpt;
                }
            }
        }

        /// <summary>
        /// Writes target altitudes and speeds into each FullWpts waypoint, then tracks, distances
        /// and times, and adds those times into ETE. It returns the cruise altitude, raised to the
        /// highest at-or-above constraint when that constraint is higher. A zero cruise altitude or
        /// ground speed returns at once and changes nothing.
        /// </summary>
        public int CalcSpeedsAltitudesAndTracks(int CruiseAltitude, int PlanGrndSpeed, int DescentRate, Wpt prevWpt)
        {
            if (CruiseAltitude == 0 || PlanGrndSpeed == 0) return CruiseAltitude;
            int currTop = CruiseAltitude;
            int currSpeed = PlanGrndSpeed;
            SpeedConstraint sConst = SpeedConstraint.NoRestriction;
            var wpts = this.FullWpts;
            // The descent starts from the previous waypoint's target altitude, unless that
            // waypoint is an airport or runway or is absent; then it starts from cruise.
            if (prevWpt != null)
            {
                // Routes will normally end with either a runway waypoint or a city based altitude/speed constrained waypoint.
                if (prevWpt.Type != WptType.Airport && prevWpt.Type != WptType.Runway)
                {
                    currTop = prevWpt.TargetAltitude;
                }
                else
                {
                    currTop = CruiseAltitude;
                }
            }
            else
            {
                currTop = CruiseAltitude;
            }

            for (int i = 0; i < wpts.Count; i++)
            {
                // This branch handles waypoints with no restriction, and also those whose top
                // altitude is 0 and whose constraint lies before UserSet_AtAlt in the enum's
                // order.
                if (wpts[i].AltitudeConstraint == AltitudeConstraint.NoRestriction
                     || (wpts[i].TopAltitude == 0 && wpts[i].AltitudeConstraint < AltitudeConstraint.UserSet_AtAlt))
                {
                    if (wpts[i].TrackETE.TotalMinutes > 0 && i < (wpts.Count - 1) && wpts[i].Identifier != Airport.IcaoCode)
                    {
                        // Descends for the leg time and rounds to hundreds. With currTop 12000,
                        // 2.5 minutes and a rate of 1500, the result is 8250. Math.Round rounds
                        // 82.5 to even, giving 82, so the target is 8200.
                        wpts[i].TargetAltitude = (int)(Math.Round((((double)currTop - (((double)wpts[i].TrackETE.TotalMinutes) * DescentRate))) / 100, 0) * 100);
                    }
                    else
                    {
                        // The last waypoint, the airport fix and waypoints with no leg time keep
                        // the altitude carried in.
                        wpts[i].TargetAltitude = (int)currTop;
                    }
                    wpts[i].TargetAltitudeCalculated = true;
                }
                else
                {
                    int dDescent;
                    if (wpts[i].TrackETE.TotalMinutes > 0)
                    {
                        dDescent = (int)(Math.Round((((double)currTop - (wpts[i].TrackETE.TotalMinutes * DescentRate))) / 100, 0) * 100);
                    }
                    else if (wpts[i].TrackDistance > 0)
                    {
                        // With no leg time, the time is derived from distance over speed per hour.
                        // For example, 10 at 240 gives 2.5 minutes. A missing speed is first
                        // filled with the plan speed.
                        if (wpts[i].TargetSpeed == 0)
                        {
                            wpts[i].TargetSpeed = PlanGrndSpeed;
                        }

                        var trackTime = (double)(wpts[i].TrackDistance / (double)wpts[i].TargetSpeed) * 60;
                        wpts[i].TrackETE = TimeSpan.FromMinutes(trackTime);
                        dDescent = (int)(Math.Round((((double)currTop - (wpts[i].TrackETE.TotalMinutes * DescentRate))) / 100, 0) * 100);
                    }
                    else
                    {
                        dDescent = (int)currTop;
                    }

                    // Clamps the descent to the constraint. Constraint values not listed here,
                    // such as the UserSet ones, leave TargetAltitude as it was.
                    switch (wpts[i].AltitudeConstraint)
                    {
                        case AltitudeConstraint.AboveAltitude:
                        case AltitudeConstraint.ATC_AboveAltitude:
                            if (dDescent < wpts[i].TopAltitude)
                            {
                                wpts[i].TargetAltitude = wpts[i].TopAltitude;
                            }
                            else
                            {
                                wpts[i].TargetAltitude = dDescent;
                            }
                            break;

                        case AltitudeConstraint.AtAltitude:
                        case AltitudeConstraint.ATC_AtAltitude:
                            wpts[i].TargetAltitude = wpts[i].TopAltitude;
                            break;

                        case AltitudeConstraint.BelowAltitude:
                        case AltitudeConstraint.ATC_BelowAltitude:
                            if (dDescent > wpts[i].TopAltitude)
                            {
                                wpts[i].TargetAltitude = wpts[i].TopAltitude;
                            }
                            else
                            {
                                wpts[i].TargetAltitude = dDescent;
                            }
                            break;

                        case AltitudeConstraint.BetweenAlt1AndAlt2:
                        case AltitudeConstraint.ATC_BetweenAlt1AndAlt2:
                            if ((dDescent > wpts[i].TopAltitude) || (dDescent < wpts[i].BottomAltitude))
                            {
                                // When the descent falls outside the window, the target becomes
                                // roughly the middle. For top 9000 and bottom 7000, Truncate(2000
                                // / 200) is 10, times 100 is 1000, plus 7000 gives 8000.
                                wpts[i].TargetAltitude = (int)(Math.Truncate(((wpts[i].TopAltitude - wpts[i].BottomAltitude) / 200d)) * 100 + wpts[i].BottomAltitude);
                            }
                            else
                            {
                                wpts[i].TargetAltitude = dDescent;
                            }
                            break;
                    }
                }

                // Each waypoint's target altitude becomes the starting altitude of the next leg.
                currTop = wpts[i].TargetAltitude;

                // Once any AllAircraft speed restriction is seen, it applies to every later
                // waypoint. The carried speed changes whenever a later waypoint gives a positive
                // FirstSpeed.
                if (wpts[i].SpeedConstraint == SpeedConstraint.AllAircraft || sConst == SpeedConstraint.AllAircraft)
                {
                    sConst = SpeedConstraint.AllAircraft;
                    if (wpts[i].FirstSpeed > 0)
                    {
                        currSpeed = wpts[i].FirstSpeed;
                    }

                    wpts[i].TargetSpeed = Math.Min(PlanGrndSpeed, currSpeed);
                    wpts[i].TargetSpeedCalculated = false;
                }
                else if (wpts[i].SecondSpeed != 0)
                {
                    wpts[i].TargetSpeed = wpts[i].SecondSpeed;
                    wpts[i].TargetSpeedCalculated = false;
                }
                else if (currSpeed > 0 && wpts[i].SpeedConstraint == SpeedConstraint.NoRestriction)
                {
                    wpts[i].TargetSpeed = Math.Min(PlanGrndSpeed, currSpeed);
                    wpts[i].TargetSpeedCalculated = true;
                }
                else
                {
                    wpts[i].TargetSpeed = PlanGrndSpeed;
                    wpts[i].TargetSpeedCalculated = true;
                }

                // Only speeds computed here, not speeds taken from a restriction, are capped at
                // 250 when the target is 10000 or lower.
                if (wpts[i].TargetSpeedCalculated)
                {
                    if (wpts[i].TargetAltitude <= 10000)
                    {
                        wpts[i].TargetSpeed = (int)Math.Min(250, wpts[i].TargetSpeed);
                    }
                }
            }

            // ETE is rebuilt from scratch: the first leg runs from prevWpt, and each later leg
            // from the waypoint before it.
            ETE = new TimeSpan(0, 0, 0);

            if (wpts.Count > 0 && prevWpt != null)
            {
                if (prevWpt.Position != null && !prevWpt.Position.IsEmpty)
                {
                    if (!wpts[0].IsTrackFixed)
                    { wpts[0].Track = prevWpt.Position.BearingToMag(wpts[0].Position, wpts[0].MagVar); }
                    wpts[0].TrackDistance = prevWpt.Position.DistanceTo(wpts[0].Position);
                    if (wpts[0].TrackDistance > 0 && wpts[0].TargetSpeed > 0)
                    {
                        // Converts hours to ticks. Ticks equal 10,000,000 times 60 times 60 times
                        // hours. For 10 at 240 that is 1/24 hour, or 150 seconds, which is 1.5e9
                        // ticks.
                        wpts[0].TrackETE = new TimeSpan((Int64)((double)10000000 * 60 * (wpts[0].TrackDistance / (float)wpts[0].TargetSpeed) * 60));
                    }
                    else
                    {
                        wpts[0].TrackETE = new TimeSpan(0, 0, 0);
                    }

                    ETE = ETE.Add(wpts[0].TrackETE);
                }
            }

            for (int i = 1; i < wpts.Count(); i++)
            {
                // The previous links are reset from list order, so later code sees a chain that
                // matches this list.
                wpts[i].PreviousWaypoint = wpts[i - 1];
                if (!wpts[i].IsTrackFixed)
                { wpts[i].Track = wpts[i - 1].Position.BearingToMag(wpts[i].Position, wpts[i].MagVar); }
                wpts[i].TrackDistance = wpts[i - 1].Position.DistanceTo(wpts[i].Position);
                if (wpts[i].TargetSpeed == 0)
                {
                    // A missing speed takes the lower of the previous waypoint's speed and this
                    // waypoint's limit. The limit is 250 below 10000 or the plan speed when there
                    // is no restriction, and FirstSpeed when there is one.
                    wpts[i].TargetSpeed = Math.Min(wpts[i - 1].TargetSpeed, wpts[i].SpeedConstraint == SpeedConstraint.NoRestriction ? wpts[i].TargetAltitude < 10000 ? 250 : PlanGrndSpeed : wpts[i].FirstSpeed);
                }
                if (wpts[i].TrackDistance > 0 && wpts[i].TargetSpeed > 0)
                {
                    wpts[i].TrackETE = new TimeSpan((Int64)((double)10000000 * 60 * (wpts[i].TrackDistance / (float)wpts[i].TargetSpeed) * 60));
                }
                else
                {
                    wpts[i].TrackETE = new TimeSpan(0, 0, 0);
                }

                ETE = ETE.Add(wpts[i].TrackETE);
            }

            // Zero-length repeats of the previous identifier are removed only after their time has
            // been counted in ETE.
            wpts.RemoveAll(w => w.TrackDistance == 0 && w.PreviousWaypoint != null && w.Identifier == w.PreviousWaypoint.Identifier);
            var aboveConstrainedWpts = AtOrAboveAltitudeConstrainedWpts;
            if (aboveConstrainedWpts.Count() > 0)
            {
                // For example, a cruise of 8000 with an at-or-above constraint of 11000 returns
                // 11000.
                var topAlt = aboveConstrainedWpts.Max(w => w.TopAltitude);
                return CruiseAltitude < topAlt ? topAlt : CruiseAltitude;
            }

            return CruiseAltitude;
        }

        /// <summary>
        /// Returns FirstSpeed of the first AllAircraft-restricted waypoint, in list order, that
        /// lies before NextWpt. It returns 0 when NextWpt is not in FullWpts or no such waypoint
        /// exists.
        /// </summary>
        public float GetSpeedConstraintToNextWpt(Wpt NextWpt)
        {
            var constrWpts = FullWpts
            .Where(w => w.SpeedConstraint == SpeedConstraint.AllAircraft)
            .ToList();
            int NextWptIndex = FullWpts.IndexOf(NextWpt);
            if (NextWptIndex > -1)
            {
                int iConst = -1;
                foreach (Wpt wpt in constrWpts)
                {
                    iConst = FullWpts.IndexOf(wpt);
                    if (iConst > -1 && iConst < NextWptIndex)
                    {
                        return wpt.FirstSpeed;
                    }
                }

                return 0;
            }

            return 0;
        }

        public List<Wpt> AltitudeConstrainedWpts
        {
            get
            {
                var allWpts = this.FullWpts;
                // A null or empty list is returned as it is rather than filtered.
                if (allWpts == null || allWpts.Count() == 0)
                    return allWpts;

                return allWpts
                    .Where(w => w.AltitudeConstraint != AltitudeConstraint.NoRestriction)
                    .ToList();
            }
        }

        public List<Wpt> AtOrAboveAltitudeConstrainedWpts
        {
            get
            {
                // "At" constraints appear in both the at-or-above and at-or-below lists. "Between"
                // constraints are left out of both and appear only in the combined lists below.
                return AltitudeConstrainedWpts
                    .Where(w => w.AltitudeConstraint == AltitudeConstraint.AtAltitude ||
                                w.AltitudeConstraint == AltitudeConstraint.AboveAltitude ||
                                w.AltitudeConstraint == AltitudeConstraint.ATC_AboveAltitude ||
                                w.AltitudeConstraint == AltitudeConstraint.UserSet_AtAlt ||
                                w.AltitudeConstraint == AltitudeConstraint.UserSet_AboveAlt ||
                                w.AltitudeConstraint == AltitudeConstraint.ATC_AtAltitude)
                    .ToList();
            }
        }

        public List<Wpt> AtOrBelowAltitudeConstrainedWpts
        {
            get
            {
                return AltitudeConstrainedWpts
                    .Where(w => w.AltitudeConstraint == AltitudeConstraint.AtAltitude ||
                                w.AltitudeConstraint == AltitudeConstraint.BelowAltitude ||
                                w.AltitudeConstraint == AltitudeConstraint.ATC_BelowAltitude ||
                                w.AltitudeConstraint == AltitudeConstraint.UserSet_AtAlt ||
                                w.AltitudeConstraint == AltitudeConstraint.UserSet_BelowAlt ||
                                w.AltitudeConstraint == AltitudeConstraint.ATC_AtAltitude)
                    .ToList();
            }
        }

        public List<Wpt> BetweenAltitudeConstrainedWpts
        {
            get
            {
                return AltitudeConstrainedWpts
                    .Where(w => w.AltitudeConstraint == AltitudeConstraint.ATC_BetweenAlt1AndAlt2 ||
                                w.AltitudeConstraint == AltitudeConstraint.BetweenAlt1AndAlt2 ||
                                w.AltitudeConstraint == AltitudeConstraint.UserSet_BetweenAlt1AndAlt2)
                    .ToList();
            }
        }

        public List<Wpt> AtBelowOrBetweenAltitudeConstrainedWpts
        {
            get
            {
                return AltitudeConstrainedWpts
                    .Where(w => w.AltitudeConstraint == AltitudeConstraint.BelowAltitude ||
                                w.AltitudeConstraint == AltitudeConstraint.AtAltitude ||
                                w.AltitudeConstraint == AltitudeConstraint.ATC_BelowAltitude ||
                                w.AltitudeConstraint == AltitudeConstraint.UserSet_AtAlt ||
                                w.AltitudeConstraint == AltitudeConstraint.UserSet_BelowAlt ||
                                w.AltitudeConstraint == AltitudeConstraint.ATC_AtAltitude ||
                                w.AltitudeConstraint == AltitudeConstraint.ATC_BetweenAlt1AndAlt2 ||
                                w.AltitudeConstraint == AltitudeConstraint.BetweenAlt1AndAlt2 ||
                                w.AltitudeConstraint == AltitudeConstraint.UserSet_BetweenAlt1AndAlt2)
                    .ToList();
            }
        }

        public List<Wpt> AtAboveOrBetweenAltitudeConstrainedWpts
        {
            get
            {
                return AltitudeConstrainedWpts
                    .Where(w => w.AltitudeConstraint == AltitudeConstraint.AboveAltitude ||
                                w.AltitudeConstraint == AltitudeConstraint.AtAltitude ||
                                w.AltitudeConstraint == AltitudeConstraint.ATC_AboveAltitude ||
                                w.AltitudeConstraint == AltitudeConstraint.UserSet_AtAlt ||
                                w.AltitudeConstraint == AltitudeConstraint.UserSet_AboveAlt ||
                                w.AltitudeConstraint == AltitudeConstraint.ATC_AtAltitude ||
                                w.AltitudeConstraint == AltitudeConstraint.ATC_BetweenAlt1AndAlt2 ||
                                w.AltitudeConstraint == AltitudeConstraint.BetweenAlt1AndAlt2 ||
                                w.AltitudeConstraint == AltitudeConstraint.UserSet_BetweenAlt1AndAlt2)
                    .ToList();
            }
        }

        /// <summary>
        /// True when either the last or the next-to-last named waypoint is flagged. NamedWpts must
        /// have at least one entry.
        /// </summary>
        public bool IsManualTermination
        {
            get
            {
                if (NamedWpts.Last().ManualTermination)
                    return true;
                else
                    return NamedWpts.NextToLast().ManualTermination;
            }
        }
        public Wpt LastWpt
        {
            get
            {
                // Computed once. When the final named waypoint carries the airport's ICAO code,
                // the waypoint before it is used instead. BuildWpts does not clear this cache.
                if (_LastWpt == null)
                {
                    if (NamedWpts.Last().Identifier.Contains(Airport.IcaoCode))
                    {
                        _LastWpt = this.NamedWpts.NextToLast();
                    }
                    else _LastWpt = NamedWpts.Last();
                }
                return _LastWpt;
            }
        }
        /// <summary>
        /// The filtered list keeps FullWpts order, so the first match at or after NextWpt is the
        /// nearest such constraint. It returns null when there is none or when NextWpt is not in
        /// FullWpts.
        /// </summary>
        public Wpt NextAtOrAboveAltConstrainedWpt(Wpt NextWpt)
        {
            var constrWpts = AtOrAboveAltitudeConstrainedWpts;
            int NextWptIndex = FullWpts.IndexOf(NextWpt);
            if (NextWptIndex > -1)
            {
                int iConst = -1;
                foreach (Wpt wpt in constrWpts)
                {
                    iConst = FullWpts.IndexOf(wpt);
                    if (iConst >= NextWptIndex)
                    {
                        return wpt;
                    }
                }

                return null;
            }

            return null;
        }

        #endregion Fucntions
    }
}
