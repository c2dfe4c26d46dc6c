using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using GMap.NET.WindowsPresentation;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    /// <summary>
    /// Airport: the fields the other parts keep their cached choices in, the names the callers
    /// use for its columns, its place, current surface wind, parking, taxi network and the
    /// runway-direction helpers.
    /// </summary>
    public partial class Airport : NotifyPropertyChangedBase
    {
        private static readonly Logger classLogger = LogManager.GetCurrentClassLogger();
        private static readonly Logger Logger = classLogger;
        private static readonly Logger log = classLogger;

        #region Cached runway choices (cleared by ClearRunwaySelections)
        private Runway _ifrArrivalRunway;   // IFR arrival runway
        private Runway _ifrDepartureRunway;   // IFR departure runway
        private Runway _vfrDepartureRunway;   // VFR departure runway
        private Runway _vfrArrivalRunway;   // VFR arrival runway
        private Runway _userSelectedDepRwy;   // departure runway the pilot chose
        private Runway _userSelectedArrRwy;   // arrival runway the pilot chose
        private List<Runway> _arrivalRunways;   // arrival runways
        private List<Runway> _departureRunways;   // departure runways
        private List<Runway> _ifrDepartureRunways;   // land departure runways by length
        private List<Runway> _ifrArrivalRunways;   // IFR arrival runways
        private List<Runway> _takeoffRunways;   // takeoff runways
        private List<Runway> _landingRunways;   // landing runways
        private bool _useILSActiveRunway;            // use the ILS runway
        private bool _departureSetupComplete;        // departure set up
        private List<Runway> AllRunways => fRunways;
        #endregion

        #region Other caches
        private string _spokenName;          // spoken name
        private List<ATCController> _initCtlrsControllers;   // controllers
        private ATCController _nearestCenterController;   // nearest center
        private List<GMapRoute> _airspaceRoutes; // airspace outlines
        private bool? _isMountainous;           // mountainous
        private CollectionViewSource _gatesViewSource;  // gate view
        private List<ATCController> _thisAirportsControllers;
        private List<string> _runwayNames;
        private List<Runway> fRunways;
        private List<Runway> landRwys;
        private List<Airspace> fAirspaces;
        private AirspaceType fAirspaceType;
        private List<Gate> fGates;
        private List<TaxiPath> fTaxiPaths;
        private List<TaxiPoint> fTaxiPts;
        #endregion

        #region Taxi route search state
        private bool _allowPushbackPaths;            // pushback paths allowed
        private List<TaxiPoint> _openTaxiPoints = new List<TaxiPoint>();  // open points
        private Dictionary<long, TaxiPath> _pathToTaxiPoint = new Dictionary<long, TaxiPath>();  // path to point
        private Dictionary<long, TaxiPoint> _taxiPointBefore = new Dictionary<long, TaxiPoint>(); // point before
        private bool fCalculatingTaxiRoutes;
        private bool ovride;
        private List<TaxiPath> fTaxiPathsList = new List<TaxiPath>();
        private List<TaxiPoint> fTaxiPtsList = new List<TaxiPoint>();
        private readonly List<TaxiPoint> startPointsWithGate = new List<TaxiPoint>();
        private readonly Dictionary<long, TaxiPath> previousTaxiRoutes = new Dictionary<long, TaxiPath>();
        private readonly Dictionary<long, TaxiPoint> previouTaxiPtRoutes = new Dictionary<long, TaxiPoint>();
        private readonly List<TaxiPoint> tpts = new List<TaxiPoint>();
        private readonly List<TaxiPoint> alreadyScored = new List<TaxiPoint>();
        #endregion

        #region Names of the columns

        public string ICAO => IcaoCode;

        public string ICAOCode => IcaoCode;

        /// <summary>A runway of the airport has this name, compared without "RWY", spaces and leading zeros, ignoring case.</summary>
        public bool HasRunwayByCompareName(string name)
        {
            string Norm(string n) => (n ?? "").ToUpperInvariant().Replace("RWY", "").Replace("RUNWAY", "").Replace(" ", "").TrimStart('0');
            return !string.IsNullOrEmpty(name) && (_Runways?.Any(r => Norm(r.Name) == Norm(name)) ?? false);
        }
        public string Icao => IcaoCode;
        public string icao => IcaoCode;
        public string AptIcao => IcaoCode;
        public string P2A_Code => IcaoCode;
        public string FAA_Code => IcaoCode != null && IcaoCode.Length == 4 && IcaoCode.StartsWith("K") ? IcaoCode.Substring(1) : IcaoCode;
        public long AptId => Id;
        public string AirportName => Name ?? "";
        public string DisplayName => IcaoCode + " " + Name;

        /// <summary>True for airports that are not in the AIRAC navigation data (no procedures).</summary>
        public bool NonAIRAC => UserModified == true;

        /// <summary>Read from the base (not the state) database.</summary>
        public bool IsFromBaseDB { get; set; }

        /// <summary>Taken from the base database (the same flag as IsFromBaseDB).</summary>
        public bool IsBaseApt { get => IsFromBaseDB; set => IsFromBaseDB = value; }

        private bool HasAirspace(AirspaceType type) => DataMgr.GetAirportAirspaces(IcaoCode, IsFromBaseDB)?.Any(a => a.Type == (long)type) == true;

        public bool HasClassBAirspace => HasAirspace(AirspaceType.Class_B);

        public bool HasClassCAirspace => HasAirspace(AirspaceType.Class_C);

        public bool HasClassDAirspace => HasAirspace(AirspaceType.Class_D);

        /// <summary>7 for a heliport (all pads, no runway), 0 otherwise.</summary>
        public int TypeCode => _Runways.Count == 0 && helipads?.Count > 0 ? 7 : 0;

        #endregion

        #region Place

        public GeoPoint Position => new GeoPoint(PositionLatitude ?? 0, PositionLongitude ?? 0);

        public GeoPoint Location => Position;

        /// <summary>Magnetic variation, degrees east.</summary>
        public float MagVariation => (float)(magVar ?? 0);

        public float MagVar => MagVariation;

        public GeoRegion Region
        {
            get
            {
                string c = (IcaoCode ?? "").ToUpperInvariant();
                if (c.Length == 0) return GeoRegion.None;
                if (c.StartsWith("RJ") || c.StartsWith("RK") || c.StartsWith("RC") || c.StartsWith("RP")) return GeoRegion.Japan_Koreas_Taiwan_Philipines;
                switch (c[0])
                {
                    case 'K': case 'P': return GeoRegion.US;
                    case 'C': return GeoRegion.Canada;
                    case 'M': return GeoRegion.Mexico;
                    case 'S': return GeoRegion.SouthAmerica;
                    case 'E': case 'L': case 'B': return GeoRegion.Europe;
                    case 'Y': return GeoRegion.Australia;
                    case 'O': return GeoRegion.MiddleEast;
                    case 'D': case 'F': case 'G': case 'H': return GeoRegion.Africa;
                    case 'U': return GeoRegion.Russia;
                    case 'Z': return GeoRegion.China;
                    case 'V': return GeoRegion.SouthAsia;
                    case 'N': case 'A': return GeoRegion.Oceana;
                    default: return GeoRegion.None;
                }
            }
        }

        public bool IsEuropeAirport => Region == GeoRegion.Europe;

        public bool IsUSCanadaAirport => Region == GeoRegion.US || Region == GeoRegion.Canada;

        /// <summary>The transition altitude, or 18000 ft in the US and Canada and 5000 ft elsewhere.</summary>
        public int TransitionFlightLevelAltitude => (int)(TransitionAltitude ?? (IsUSCanadaAirport ? 18000 : 5000));

        /// <summary>Minimum safe altitude: 1000 ft over the highest ground known within 25 NM, in hundreds.</summary>
        public int MSA => (int)Math.Ceiling((Math.Max(Elevation ?? 0, Geo.GetMaxElevationAroundPos(Position, 25, 5)) + 1000) / 100.0) * 100;

        public int EstimatdeMSA => MSA;

        #endregion

        #region Weather

        /// <summary>Current surface wind, true degrees and knots.</summary>
        public int WindDirection { get; set; }

        public int WindSpeedKts { get; set; }

        #endregion

        #region Runways

        public List<Runway> Runways => _Runways;

        public bool HasHardSurface => _Runways.Any(r => r.RwySurfaceType == surfaceType.Asphalt || r.RwySurfaceType == surfaceType.Concrete
            || r.RwySurfaceType == surfaceType.Bituminous || r.RwySurfaceType == surfaceType.Tarmac || r.RwySurfaceType == surfaceType.Macadam);

        public bool HasILS => _Runways.Any(r => r.HasILS);

        /// <summary>The airport itself carries the facility flags (HasILS) the lookups ask for.</summary>
        public Airport AirportInfo => this;

        /// <summary>Name shown in the ATC panel: the airport and its active runways.</summary>
        public string ATCMgrDisplay => IcaoCode + " " + (_ifrArrivalRunway?.Name ?? _vfrArrivalRunway?.Name ?? "");

        /// <summary>Set once the arrival runway, STAR and approach have been chosen.</summary>
        public bool ArrivalSetupComplete { get; set; }

        /// <summary>Runways of the same direction as the given one (it first, then its parallels).</summary>
        private List<Runway> SameDirectionRunways(Runway rwy) => GetRunwaysByActiveDirection(rwy);

        /// <summary>The best runway followed by the other runways of the list that point the same way.</summary>
        private List<Runway> SameDirectionRunways(List<Runway> runways, Runway best) => GetRunwaysByActiveDirection(runways, best);

        public List<Runway> GetRunwaysByActiveDirection(Runway rwy) => GetRunwaysByActiveDirection(_Runways, rwy);

        public List<Runway> GetRunwaysByActiveDirection(List<Runway> runways, Runway rwy)
        {
            var list = new List<Runway> { rwy };
            list.AddRange(runways.Where(r => r != rwy && Geo.AngleDiff(r.TrueHeading, rwy.TrueHeading) < 30));
            return list;
        }

        /// <summary>The runway and its parallels, for when no runway suits the wind.</summary>
        private List<Runway> GetExpandedRunways(Runway rwy) => GetRunwaysByActiveDirection(LandingRunways, rwy);

        private bool IsUsableTakeoffRunway(Runway rwy) =>
            rwy.IsActive && rwy.IsLandplaneRunway && rwy.DistAvailTO >= (AircraftProfileMgr.CurrentAcftProfile?.MinTakeoffRunwayLength ?? 0);

        /// <summary>How far (degrees) the runway heading is from the aircraft's heading.</summary>
        private double AcftHdgDeviation(Runway rwy) => Geo.AngleDiff(rwy.TrueHeading, DataMgr.userAcft?.TrueHeading ?? rwy.TrueHeading);

        /// <summary>Distance (NM) from the aircraft to the runway threshold.</summary>
        private double DistFrom(RunwayDestination destination, Runway rwy) =>
            DataMgr.userAcft == null ? 0 : Geo.DistanceNM(DataMgr.userAcft.Position, rwy.Position);

        /// <summary>Open landing runways, the best for the wind first.</summary>
        public List<Runway> GetActiveArrivalRunways() =>
            LandingRunways.Where(r => r.IsLandplaneRunway).OrderBy(r => r.MaxWind).ThenByDescending(r => r.DistAvailTO).ToList();

        /// <summary>Open takeoff runways, the best for the wind first.</summary>
        public List<Runway> GetActiveDepartureRunways() =>
            TakeoffRunways.Where(r => r.IsLandplaneRunway && r.Takeoff).OrderBy(r => r.MaxWind).ThenByDescending(r => r.DistAvailTO).ToList();

        /// <summary>The runways in use together with the given one (same direction), each with its opposite end.</summary>
        public List<Runway> GetActiveRunwayPairs(List<Runway> runways, Runway rwy)
        {
            var active = GetRunwaysByActiveDirection(runways, rwy);
            return active.Concat(active.Select(r => r.OppositeRunway).Where(r => r != null)).Distinct().ToList();
        }

        #endregion

        #region Parking and taxi network

        public List<Gate> _Gates
        {
            get => fGates ?? (fGates = IcaoCode == null ? new List<Gate>() : DataMgr.GetGates(IcaoCode));
            set => fGates = value;
        }

        public List<Gate> GateList => _Gates;

        /// <summary>The taxi paths (an empty list is read again, as the taxi data may have been imported since).</summary>
        public List<TaxiPath> _TaxiPaths
        {
            get => fTaxiPaths?.Count > 0 ? fTaxiPaths : (fTaxiPaths = IcaoCode == null ? new List<TaxiPath>() : DataMgr.GetTaxiPaths(IcaoCode));
            set => fTaxiPaths = value;
        }

        public List<TaxiPath> TaxiPathList => _TaxiPaths;

        public List<TaxiPoint> TaxiPts
        {
            get => fTaxiPts?.Count > 0 ? fTaxiPts : (fTaxiPts = IcaoCode == null ? new List<TaxiPoint>() : DataMgr.GetTaxiPoints(IcaoCode));
            set => fTaxiPts = value;
        }

        public List<Gate> Gates => _Gates;

        public List<TaxiPath> TaxiPaths => _TaxiPaths;

        public List<TaxiPoint> TaxiPoints => TaxiPts;

        public string LatStr => Position == null ? "" : Geo.DecLatToDeg(Position.Lat, true, true);

        public string LonStr => Position == null ? "" : Geo.DecLonToDeg(Position.Lon, true, true);

        /// <summary>Distance used to order the ends of a path while routing (NM from the route's start).</summary>
        private double Distance3D(TaxiPoint pt) => pt.RoutingScore;

        /// <summary>The open point with the lowest score (removed from the open list).</summary>
        private TaxiPoint FindMinF()
        {
            var node = tpts.OrderBy(p => p.RoutingScore).FirstOrDefault();
            if (node != null) tpts.Remove(node);
            return node;
        }

        /// <summary>Scores the points reached from a point through each usable path (runways cost 16 times their length).</summary>
        private void FindNextRoute(TaxiPoint node, TaxiPoint endPoint)
        {
            foreach (var path in node.TaxiPaths.Where(p => fTaxiPathsList.Contains(p)))
            {
                double cost = path.PathType == TaxiPathType.Runway ? 16 * path.LengthNM : path.LengthNM;
                foreach (var next in path.TaxiPoints.Where(p => p != node && !alreadyScored.Contains(p)))
                {
                    double score = node.RoutingScore + cost;
                    if (score < next.RoutingScore)
                    {
                        next.RoutingScore = score;
                        previousTaxiRoutes[next.Id] = path;
                        previouTaxiPtRoutes[next.Id] = node;
                        if (!tpts.Contains(next)) tpts.Add(next);
                    }
                }
            }
        }

        #endregion

        #region Procedures

        public List<SIDSegment> SIDSegments => SidSegs ?? (SidSegs = DataMgr.GetSIDSegments(Id, IsFromBaseDB));

        public List<STARSegment> STARSegments => StarSegs ?? (StarSegs = DataMgr.GetSTARSegments(Id, IsFromBaseDB));

        public bool HasSIDs => SIDSegments.Count > 0;

        /// <summary>The airport's SIDs, one for each SID name.</summary>
        public List<SID> SIDs => SIDSegments.Select(s => s.Name).Distinct().Select(n => new SID(this, n)).ToList();

        public List<ApproachTransition> ApproachTransitions => APPRTransitions ?? (APPRTransitions = DataMgr.GetApproachTransitions(Id, IsFromBaseDB));

        #endregion
    }
}
