/*
 * Keeps navigation, airport, procedure and airspace records from a database file in memory lists,
 * and answers lookups and proximity searches against them. The private constructor opens the
 * database through P2ADataDB and builds one PostTask per table. Each task gets a query delegate
 * that runs a "Select *" into a list field, and usually a completion delegate that marks the load.
 * That delegate may also raise a static ready notification or call checkAirportFilesReady or
 * checkMiscsReady, which count flags and raise grouped notifications. The lookup methods filter
 * the shared lists with LINQ and GeoPoint distances, so callers need the matching notification
 * before querying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Data;
using LinqToDB.Data;
using FuzzySharp;
using NLog;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    /// <summary>
    /// The getters hand out the list fields themselves, and FindAll or ToList results hold the same
    /// element objects, so callers that change what they receive change the manager's data.
    /// </summary>
    public class DataMgr
    {
        #region ""
        /// <summary>
        /// A four-character code is matched exactly; any other length drops the first character
        /// before comparing, so "XEGLL" is looked up as "EGLL". Returns null when no airport
        /// matches.
        /// </summary>
        private Airport fromIcaoCode(string icaoCode)
        {
            if (icaoCode.Length == 4)
                return _airports.FirstOrDefault(c => c.IcaoCode == icaoCode);
            else
                return _airports.FirstOrDefault(c => c.IcaoCode == icaoCode.Substring(1));
        }

        /// <summary>
        /// Linear scan by database Id that returns null when the Id is not found;
        /// getAirportsNear(long, int) relies on that null to return null itself.
        /// </summary>
        private Airport fromDatabaseId(long airportId)
        {
            return _airports.FirstOrDefault(c => c.Id == airportId);
        }

        /// <summary>
        /// FindAll returns a new list that is empty rather than null when the airport has none. The
        /// getters for runway ends, controllers, SIDs, STARs and approaches work the same way on
        /// their own lists.
        /// </summary>
        private List<Runway> getRunwaysForAirport(long airportId)
        {
            return _runways.FindAll(c => c.AirportId == airportId);
        }

        private List<RunwayEnd> getRunwayEndsForRunway(long runwayId)
        {
            return _runwayEnds.FindAll(c => c.RunwayId == runwayId);
        }

        private List<ATCController> getATCControllersForAirport(long airportId)
        {
            return _atcControllers.FindAll(c => c.AirportId == airportId);
        }

        private List<Sid> getSidsForAirport(long airportId)
        {
            return _sids.FindAll(c => c.AirportId == airportId);
        }

        private List<Star> getStarsForAirport(long airportId)
        {
            return _stars.FindAll(c => c.AirportId == airportId);
        }

        private List<Approach> getApproachesForAirport(long airportId)
        {
            return _approaches.FindAll(c => c.AirportId == airportId);
        }

        /// <summary>
        /// StartsWith with one argument compares using the current culture; an empty value matches
        /// every airport, in list order.
        /// </summary>
        private List<Airport> searchAirports(string value)
        {
            return _airports.Where(c => c.IcaoCode.StartsWith(value)).ToList();
            
        }

        /// <summary>
        /// Keeps airports whose code starts with icaoCode and is not already in airportsFiltered,
        /// then sorts them nearest to position first. Runways are not checked here, and
        /// airportsFiltered is scanned once for each airport.
        /// </summary>
        private List<Airport> searchAirportsWithRunways(string icaoCode, List<Airport> airportsFiltered, GeoPoint position)
        {
            return _airports.Where(c =>
                c.IcaoCode.StartsWith(icaoCode) &&
                !airportsFiltered.Any(d => d.IcaoCode == c.IcaoCode)
            ).OrderBy(c => c.Position.DistanceTo(position)).ToList();
        }

        /// <summary>
        /// The bound is inclusive, so an airport exactly nm away is kept, and airports with a null
        /// PositionLatitude are skipped. The origin airport also passes when it has a latitude,
        /// since its distance to itself is zero.
        /// </summary>
        private List<Airport> getAirportsNear(long airportId, int nm)
        {
            var airport = fromDatabaseId(airportId);
            if (airport == null)
                return null;

            return _airports.Where(c => c.PositionLatitude != null && airport.Position.DistanceTo(c.Position) <= nm).ToList();
        }

        /// <summary>
        /// An airspace is kept when at least one of its points lies within distNm of loc,
        /// inclusive, and its TypeCode equals filterType. Passing AirspaceType.All skips the type
        /// test.
        /// </summary>
        private List<Airspace> getAirspacesNear(GeoPositionData loc, double distNm, AirspaceType filterType)
        {
            return _airspaces.Where(c =>
            {
                var pointsViolate = c.Points.FindAll(p => loc.DistanceTo(p.Position) <= distNm);
                var violates = pointsViolate.Count > 0;
                return violates && (c.TypeCode == filterType || filterType == AirspaceType.All);
            }).ToList();
        }

        /// <summary>
        /// Unlike the other overload, the bound is strict and the result is sorted farthest first.
        /// For airports 3, 10 and 25 away with nm = 20, the result is the 10 one, then the 3 one.
        /// </summary>
        private List<Airport> getAirportsNear(double lat, double lon, double nm)
        {
            var originPoint = new GeoPoint(lat, lon);
            return _airports.Where(c => originPoint.DistanceTo(c.Position) < nm).OrderByDescending(c => c.Position.DistanceTo(originPoint)).ToList();
        }

        /// <summary>
        /// The bound is inclusive and there is no sorting, so results keep _airports order.
        /// Airports already in filteredAirports are dropped by ICAO code, so passing earlier
        /// results here yields only newly reached airports.
        /// </summary>
        private List<Airport> getAirportsNearAndFilter(GeoPoint originPoint, int nm, List<Airport> filteredAirports)
        {
            return _airports.Where(c => !filteredAirports.Any(d => d.IcaoCode == c.IcaoCode) && originPoint.DistanceTo(c.Position) <= nm).ToList();
        }

        /// <summary>
        /// The bound is strict, and only controllers that IsEquivalentType accepts as Tower, when
        /// called with false, are kept.
        /// </summary>
        private List<ATCController> getControllersNear(GeoPoint originPoint, int nm)
        {
            return _atcControllers.Where(c => originPoint.DistanceTo(c.Position) < nm && c.IsEquivalentType(ATCCtlrType.Tower, false)).ToList();
        }

        /// <summary>
        /// The bound is strict, and only runways whose RwySurfaceType is Hard or Asphalt are
        /// returned; other surfaces within range are left out.
        /// </summary>
        private List<Runway> getRunwaysNear(GeoPoint originPoint, int nm)
        {
            return _runways.Where(c => originPoint.DistanceTo(c.Position) < nm && (c.RwySurfaceType == surfaceType.Hard || c.RwySurfaceType == surfaceType.Asphalt)).ToList();
        }

        

        /// <summary>
        /// Reports _hasLoadedAirspaces, which is set only in the airspace task's completion
        /// delegate; boundary points have no flag of their own.
        /// </summary>
        private bool getCanLoadAirspaces()
        {
            return _hasLoadedAirspaces;
        }

        /// <summary>
        /// Returns the shared list rather than a copy, and it is null until the airspace task has
        /// assigned it.
        /// </summary>
        private List<Airspace> getAirspaces()
        {
            return _airspaces;
        }

        private Airspace getAirspaceById(long airspaceId)
        {
            return _airspaces.FirstOrDefault(c => c.Id == airspaceId);
        }

        /// <summary>
        /// Returns the first airspace linked to the airport by AirportId, or null when none is
        /// linked.
        /// </summary>
        private Airspace getAirspaceForAirport(Airport port)
        {
            return _airspaces.FirstOrDefault(c => c.AirportId == port.Id);
        }

        /// <summary>
        /// Filters single boundary points rather than whole airspaces, with an inclusive bound.
        /// When type is AirspaceType.All the short-circuit skips reading each point's Airspace; for
        /// any other type that navigation must be populated.
        /// </summary>
        private List<BoundaryPoint> getAirspaceBoundaryPointsNear(GeoPoint originPoint, double nm, AirspaceType type)
        {
            return _boundaryPoints.Where(c => originPoint.DistanceTo(c.Position) <= nm && (type == AirspaceType.All || c.Airspace.TypeCode == type)).ToList();
        }

        
        #endregion

        /// <summary>
        /// There is one delegate type per notification, and each one passes the DataMgr that raised
        /// it.
        /// </summary>
        public delegate void dgtNavigationSourcesReady(DataMgr origin);
        public delegate void dgtAirportsReady(DataMgr origin);
        public delegate void dgtAirportPartsReady(DataMgr origin);
        public delegate void dgtMiscDatabasePartsReady(DataMgr origin);
        public delegate void dgtMiscPartsReady(DataMgr origin);
        public delegate void dgtAirspacesReady(DataMgr origin);

        /// <summary>
        /// These are public static delegate fields rather than events, so every instance shares
        /// them. Using += adds a listener, = replaces all earlier ones, and each raise below first
        /// checks for null.
        /// </summary>
        public static dgtNavigationSourcesReady onNavigationSourcesReady;
        public static dgtAirportsReady onAirportsReady;
        public static dgtAirportPartsReady onAirportPartsReady;
        public static dgtMiscDatabasePartsReady onMiscDatabasePartsReady;
        public static dgtMiscPartsReady onMiscPartsReady;
        public static dgtAirspacesReady onAirspacesReady;

        private Logger _logger;

        /// <summary>
        /// Query source for every PostTask created in the constructor.
        /// </summary>
        private P2ADataDB _database;

        /// <summary>
        /// Each data set has a PostTask, a list that stays null until the task's query delegate
        /// assigns it, and usually a flag set by its completion delegate.
        /// </summary>
        private PostTask _navFixesPullPostTask;
        private List<NavFix> _navFixes;
        private bool _hasLoadedNavFixes = false;

        private PostTask _navAidsPullPostTask;
        private List<NavAid> _navAids;
        private bool _hasLoadedNavAids = false;

        private PostTask _airwayPullPostTask;
        /// <summary>
        /// Also kept as a flat list; each Airway's Segments is filled from these records by
        /// matching Airway to AirwayName.
        /// </summary>
        private List<AirwaySegment> _airwaySegments;
        private List<Airway> _airways;
        private bool _hasLoadedAirways = false;

        private PostTask _airportsPullPostTask;
        private List<Airport> _airports;
        private bool _hasLoadedAirports = false;

        //these are done with airports
        private PostTask _runwaysPullPostTask;
        private List<Runway> _runways;
        private bool _hasLoadedRunways = false;

        private PostTask _runwayEndsPullPostTask;
        private List<RunwayEnd> _runwayEnds;
        private bool _hasLoadedRunwayEnds = false;

        private PostTask _atcControllersPullPostTask;
        private List<ATCController> _atcControllers;
        private bool _hasLoadedAtcControllers = false;

        private PostTask _sidsPullPostTask;
        private List<Sid> _sids;
        private bool _hasLoadedSids = false;

        private PostTask _starsPullPostTask;
        private List<Star> _stars;
        private bool _hasLoadedStars = false;

        private PostTask _approachesPullPostTask;
        private List<Approach> _approaches;
        private bool _hasLoadedApproaches = false;

        private PostTask _miscDatabaseTask;
        /// <summary>
        /// Set by the airspace task, not by _miscDatabaseTask, and returned by getCanLoadAirspaces.
        /// </summary>
        private bool _hasLoadedAirspaces = false;

        //airspaces
        private PostTask _airspaceTask;
        private List<Airspace> _airspaces;

        private PostTask _boundaryPointsTask;
        private List<BoundaryPoint> _boundaryPoints;

        /// <summary>
        /// Filled by _miscDatabaseTask and then handed to HoldingsMgr.
        /// </summary>
        private List<Holding> _holdings;
        private PostTask _holdingsPullPostTask;
        private bool _hasLoadedHoldings = false;

        //approach helper
        private List<DMEArc> _dmeArcs;
        /// <summary>
        /// This task has no completion delegate. Its query delegate writes "done" into Tag, which
        /// checkMiscsReady tests in place of a flag.
        /// </summary>
        private PostTask _dmeArcsTask;
        private List<ProcedureCallout> _procedureCallouts;
        private PostTask _procedureCalloutsTask;
        private List<ProcedureDucking> _procedureDucking;
        private PostTask _procedureDuckingTask;
        private List<ProcedureSpeedAlt> _procedureSpeedAlts;
        private PostTask _procedureSpeedAltsTask;

        private List<Airway> _getAirwaysAll()
        {
            return _airways;
        }

        /// <summary>
        /// Returns each airway with any segment that starts or ends at the identifier. An airway
        /// appears once even when several of its segments match.
        /// </summary>
        private List<Airway> _getAirwaysForNavFix(string navFixIdentifier)
        {
            return _airways.Where(c => c.Segments.Any(d => d.Fix1Identifier == navFixIdentifier) || c.Segments.Any(d => d.Fix2Identifier == navFixIdentifier)).ToList();
        }


        /// <summary>
        /// Among fixes sharing the identifier, this takes the first with at least one neighbor.
        /// First throws InvalidOperationException when none qualifies, unlike the FirstOrDefault
        /// lookups elsewhere.
        /// </summary>
        private NavFix _getFirstNavFixWithNeighbors(string navFixIdentifier)
        {
            var navFix = _navFixes.FindAll(c => c.Identifier == navFixIdentifier);
            return navFix.First(c => c.FixNeighbors.Count > 0);
        }

        /// <summary>
        /// Resolves neighborFix using navFixIdentifier as the airport or region code. It then walks
        /// that fix's neighbors in order and returns the first one, resolved against
        /// bestFix.AirportIdent, that appears as Fix1 or Fix2 of any segment of the airway. The
        /// returned shared NavFix gets the airway's name unless its AirwayName already contains it;
        /// a different name is replaced, not appended. Returns null when the start fix or every
        /// neighbor fails.
        /// </summary>
        private NavFix _getNeighborWithAirwayConnection(string navFixIdentifier, string neighborFix, Airway airway)
        {
            var bestFix = _getNavFixByIdentifierRegion(neighborFix, navFixIdentifier);
            if (bestFix == null) return null;

            var nextFixes = bestFix.FixNeighbors;
            foreach (var nextFix in nextFixes)
            {
                var nextFixByRegion = _getNavFixByIdentifierRegion(nextFix.NeighborFixIdent, bestFix.AirportIdent);
                // A neighbor that can't be resolved by identifier and airport or region is
                // skipped, and the walk goes on.
                if (nextFixByRegion == null) continue;

                if (airway.Segments.Any(c => c.Fix1Identifier == nextFix.NeighborFixIdent))
                {
                    if (nextFixByRegion.AirwayName == null || !nextFixByRegion.AirwayName.Contains(airway.AirwayName))
                        nextFixByRegion.AirwayName = airway.AirwayName;
                    return nextFixByRegion;
                }
                else if (airway.Segments.Any(c => c.Fix2Identifier == nextFix.NeighborFixIdent)) {
                    if (nextFixByRegion.AirwayName == null || !nextFixByRegion.AirwayName.Contains(airway.AirwayName))
                        nextFixByRegion.AirwayName = airway.AirwayName;
                    return nextFixByRegion;
                }
            }
            return null;
        }

        /// <summary>
        /// Prefers a fix whose AirportIdent equals regionCode and falls back to RegionCode. For
        /// example, if one fix is tied to an airport and another only to a region, the airport one
        /// wins when regionCode names that airport.
        /// </summary>
        private NavFix _getNavFixByIdentifierRegion(string navFixIdentifier, string regionCode)
        {
            if (navFixIdentifier == null || regionCode == null) return null;

            var navFix = _navFixes.FindAll(c => c.Identifier == navFixIdentifier);
            var bestNavFix = navFix.FirstOrDefault(c => c.AirportIdent == regionCode);
            if (bestNavFix == null)
                return navFix.FirstOrDefault(c => c.RegionCode == regionCode);
            else
                return bestNavFix;
        }

        private List<NavFix> _getNavFixes()
        {
            return _navFixes;
        }


        /// <summary>
        /// The second query matches the identifier and region of the first match, so it yields that
        /// same first fix. The result is the position of the first fix with that identifier, or
        /// null.
        /// </summary>
        private GeoPoint _getGeopositionOfFix(string navFixIdentifier)
        {
            var fix = _navFixes.FirstOrDefault(c => c.Identifier == navFixIdentifier);
            if (fix == null) return null;

            var bestFix = _navFixes.FirstOrDefault(c => c.Identifier == fix.Identifier && c.RegionCode == fix.RegionCode);
            if (bestFix != null)
                return new GeoPoint(bestFix.Latitude, bestFix.Longitude);
            else
                return null;
        }

        private NavAid _getNavAid(string identifier)
        {
            return _navAids.FirstOrDefault(c => c.Identifier == identifier);
        }

        private List<AirwaySegment> _getAirwaySegmentsInFile()
        {
            return _airwaySegments;
        }

        /// <summary>
        /// Fuzz.Ratio scores similarity from 0 to 100. Codes scoring at least 50 are kept and the
        /// best 20 are returned, best first; every airport is scored on each call.
        /// </summary>
        private List<AirportSearchResult> _fuzzySearchAirport(string airportIdent)
        {
            var airportsResults = _airports.Select(c => new AirportSearchResult(c.IcaoCode, Fuzz.Ratio(airportIdent, c.IcaoCode))).Where(c => c.Ratio >= 50).OrderByDescending(c => c.Ratio).Take(20).ToList();
            return airportsResults;
        }

        /// <summary>
        /// Same scheme as the airport search, but capped at 10 results.
        /// </summary>
        private List<NavFixSearchResult> _fuzzySearchFix(string fixIdent)
        {
            var fixesResult = _navFixes.Select(c => new NavFixSearchResult(c.Identifier, Fuzz.Ratio(fixIdent, c.Identifier))).Where(c => c.Ratio >= 50).OrderByDescending(c => c.Ratio).Take(10).ToList();
            return fixesResult;
        }

        /// <summary>
        /// Builds two top-10 lists from nav aids whose identifier or name scores at least 50, one
        /// ranked by identifier score and one by name score. The identifier list comes first, and
        /// Distinct applies NavAidSearchResult's own equality to repeats, so at most 20 entries
        /// come back.
        /// </summary>
        private List<NavAidSearchResult> _fuzzySearchNavaid(string navIdent)
        {
            var navsResult = _navAids.Select(c => new NavAidSearchResult(c.Identifier, c.Name, Fuzz.Ratio(navIdent, c.Identifier), Fuzz.Ratio(navIdent, c.Name), c.Position)).Where(c => c.IdentRatio >= 50 || c.NameRatio >= 50).OrderByDescending(c => c.IdentRatio).Take(10).ToList();
            var navsResultOnName = _navAids.Select(c => new NavAidSearchResult(c.Identifier, c.Name, Fuzz.Ratio(navIdent, c.Identifier), Fuzz.Ratio(navIdent, c.Name), c.Position)).Where(c => c.IdentRatio >= 50 || c.NameRatio >= 50).OrderByDescending(c => c.NameRatio).Take(10);

            navsResult.AddRange(navsResultOnName);
            navsResult = navsResult.Distinct().ToList();

            return navsResult;
        }

        private NavFix _getNavFixByIdentifier(string identifier)
        {
            return _navFixes.FirstOrDefault(c => c.Identifier == identifier);
        }

        private List<NavAid> _getNavAids()
        {
            return _navAids;
        }

        private Airway _getAirwayByName(string airwayName)
        {
            return _airways.FirstOrDefault(c => c.AirwayName == airwayName);
        }

        /// <summary>
        /// Reads the tasks' GetData results instead of _navFixes and _navAids. It prefers a nav fix
        /// with both coordinates, then a nav aid's Position, then the Center of an airway segment
        /// starting at fix1, then one ending there. A fix found without coordinates falls through
        /// to the nav aid step.
        /// </summary>
        private GeoPoint _getGeopositionOfFixLater(string fix1, string airwayName)
        {
            var navFix = _navFixesPullPostTask.GetData().Select(c => (NavFix)c).FirstOrDefault(c => c.Identifier == fix1);
            if (navFix != null)
            {
                if (navFix.Latitude != null && navFix.Longitude != null)
                    return new GeoPoint((double)navFix.Latitude, (double)navFix.Longitude);
            }
            var navAid = _navAidsPullPostTask.GetData().Select(c => (NavAid)c).FirstOrDefault(c => c.Identifier == fix1);
            if (navAid != null)
            {
                return navAid.Position;
            }

            //we dont have the data. We can assume its a standard methods airway
            var airway = _getAirwayByName(airwayName);
            if (airway != null) {
                var airwaySegment = airway.Segments.FirstOrDefault(c => c.Fix1Identifier == fix1);
                if (airwaySegment != null)
                    return airwaySegment.Center;

                airwaySegment = airway.Segments.FirstOrDefault(c => c.Fix2Identifier == fix1);
                if (airwaySegment != null)
                    return airwaySegment.Center;
            }

            // (-999, -999) marks a failed lookup, so callers have to test for that value rather
            // than for null.
            _logger.Warn("Could not find geoposition of {0} along airway segment", fix1);
            return new GeoPoint(-999, -999);
        }

        /// <summary>
        /// Each PostTask receives a description, a query delegate that fills a list field, and
        /// usually a completion delegate that marks the load and reports it.
        /// </summary>
        private DataMgr(string dataFileLocation)
        {
            _logger = LogManager.GetCurrentClassLogger();
            _logger.Info("Loading DataMgr");

            _database = new P2ADataDB(dataFileLocation);
            
            // onNavigationSourcesReady is raised here only once nav aids and nav fixes are loaded,
            // which no task has done yet, so listeners get it from the end of the constructor.
            if (_hasLoadedNavAids && _hasLoadedNavFixes && DataMgr.onNavigationSourcesReady != null)
                DataMgr.onNavigationSourcesReady(this);

            _navAidsPullPostTask = new PostTask("loading nav aids from database file", () =>
            {
                _navAids = _database.Query<NavAid>("Select * From NavAid").ToList();
            }, () =>
            {
                _hasLoadedNavAids = true;
                _logger.Info("Loaded Navaids");
            });

            _navFixesPullPostTask = new PostTask("loading nav fixes from database file", () =>
            {
                _navFixes = _database.Query<NavFix>("Select * From NavFix").ToList();
            }, () =>
            {
                _hasLoadedNavFixes = true;
                _logger.Info("Completed load of Fixes");
            });

            // Segments are attached before _airways is assigned, so the field never holds airways
            // without their Segments. Matching scans all segments for each airway.
            _airwayPullPostTask = new PostTask("laoding airways from database file", () => {
                _airwaySegments = _database.Query<AirwaySegment>("Select * From AirwaySegment").ToList();
                var airways = _database.Query<Airway>("Select * From Airway").ToList();

                foreach (var airway in airways)
                {
                    airway.Segments = _airwaySegments.Where(c => c.Airway == airway.AirwayName).ToList();
                }

                _airways = airways;

            }, () =>
            {
                _hasLoadedAirways = true;
            });

            // The airport completion raises onAirportsReady directly and calls neither readiness
            // check.
            _airportsPullPostTask = new PostTask("loading airports from database file", () =>
            {
                _airports = _database.Query<Airport>("Select * From Airport").ToList();
            }, () =>
            {
                _logger.Info("Loaded Airports");
                _hasLoadedAirports = true;
                if (DataMgr.onAirportsReady != null)
                    DataMgr.onAirportsReady(this);
            });

            // Runways, runway ends and controllers each call checkAirportFilesReady after setting
            // their flag, so the call that finds all three set is the one that raises
            // onAirportPartsReady.
            _runwaysPullPostTask = new PostTask("loading runways from database file", () =>
            {
                _runways = _database.Query<Runway>("Select * From Runway").ToList();
            }, () =>
            {
                _logger.Info("Loaded Runways");
                _hasLoadedRunways = true;
                checkAirportFilesReady();
            });

            _runwayEndsPullPostTask = new PostTask("loading runway ends from database file", () =>
            {
                _runwayEnds = _database.Query<RunwayEnd>("Select * From RunwayEnd").ToList();
            }, () =>
            {
                _logger.Info("Loaded Runway Ends");
                _hasLoadedRunwayEnds = true;
                checkAirportFilesReady();
            });

            _atcControllersPullPostTask = new PostTask("loading ATC datamgr from database file", () =>
            {
                _atcControllers = _database.Query<ATCController>("Select * From ATCController").ToList();
            }, () =>
            {
                _logger.Info("Loaded ATC Controllers");
                _hasLoadedAtcControllers = true;
                checkAirportFilesReady();
            });

            _airspaceTask = new PostTask("loading Airspaces from database file", () =>
            {
                var airspaces = _database.Query<Airspace>("Select * From Airspace").ToList();
                _airspaces = airspaces;
            }, () =>
            {
                _logger.Info("Loaded Airspaces");
                _hasLoadedAirspaces = true;
                if (DataMgr.onAirspacesReady != null)
                    DataMgr.onAirspacesReady(this);
            });

            // Boundary points set no flag; checkMiscsReady reads this task's IsFinal instead.
            _boundaryPointsTask = new PostTask("Loading Airspace Boundary Points", () =>
            {
                var boundaryPoints = _database.Query<BoundaryPoint>("Select * From BoundaryPoint").ToList();
                _boundaryPoints = boundaryPoints; 
            }, () =>
            {
                _logger.Info("Loaded Boundary Points");
                checkMiscsReady();
            });

            // HoldingsMgr is handed the list before checkMiscsReady counts the holdings flag.
            _miscDatabaseTask = new PostTask("loading misc database file", () => {
                _holdings = _database.Query<Holding>("Select * From Holding").ToList();
            }, () =>
            {
                _hasLoadedHoldings = true;
                _logger.Info("Completed load of Holdings");
                HoldingsMgr.Instance.DataLoad(_holdings);
                checkMiscsReady();

            });

            // Tag is set inside the query delegate after the list is assigned. With no completion
            // delegate, this task never calls checkMiscsReady itself; its state is counted
            // whenever another task's completion calls the check.
            _dmeArcsTask = new PostTask("Loading DME ARCs for Approach Helper", () =>
            {
                _dmeArcs = _database.Query<DMEArc>("Select * from DMEArc").ToList();
                _dmeArcsTask.Tag = "done";
            }, null);

            _procedureCalloutsTask = new PostTask("loading procedure callouts for approach helper", () =>
            {
                _procedureCallouts = _database.Query<ProcedureCallout>("Select * from ProcedureCallout").ToList();
            }, () =>
            {
                _logger.Info("Completed ");
                checkMiscsReady();
            });

            _procedureDuckingTask = new PostTask("loading procedure ducking for approach helper", () =>
            {
                _procedureDucking = _database.Query<ProcedureDucking>("Select * from ProcedureDucking").ToList();
            }, () =>
            {
                _logger.Info("Completed Ducking");
                checkMiscsReady();
            });

            _procedureSpeedAltsTask = new PostTask("Loading procedure speedalts for approach helper", () =>
            {
                _procedureSpeedAlts = _database.Query<ProcedureSpeedAlt>("Select * from ProcedureSpeedAlt").ToList();
            }, () =>
            {
                _logger.Info("Completed SpeedAlts");
                checkMiscsReady();
            });

            // SIDs, STARs and approaches are counted by checkMiscsReady for both of its
            // notifications.
            _sidsPullPostTask = new PostTask("loading sids from database file", () =>
            {
                _sids = _database.Query<Sid>("Select * From Sid").ToList();
            }, () =>
            {
                _logger.Info("Loaded SIDs");
                _hasLoadedSids = true;
                checkMiscsReady();
            });

            _starsPullPostTask = new PostTask("loading stars from database file", () =>
            {
                _stars = _database.Query<Star>("Select * From Star").ToList();
            }, () =>
            {
                _logger.Info("Loaded STARs");
                _hasLoadedStars = true;
                checkMiscsReady();
            });


            _approachesPullPostTask = new PostTask("loading approaches from database file", () =>
            {
                _approaches = _database.Query<Approach>("Select * From Approach").ToList();
            }, () =>
            {
                _logger.Info("Loaded Approaches");
                _hasLoadedApproaches = true;
                checkMiscsReady();
            });

            // Unlike the check above, this raise doesn't test _hasLoadedNavAids or
            // _hasLoadedNavFixes, so listeners must not assume _navAids or _navFixes are filled
            // when it fires.
            if (onNavigationSourcesReady != null)
                onNavigationSourcesReady(this);
        }

        /// <summary>
        /// Counts the three airport-part flags and raises onAirportPartsReady once all are set. For
        /// example, after runways and runway ends it logs 2 of 3 and raises nothing.
        /// </summary>
        private void checkAirportFilesReady()
        {
            int doneCount = 0;
            if (_hasLoadedRunways) doneCount++;
            if (_hasLoadedRunwayEnds) doneCount++;
            if (_hasLoadedAtcControllers) doneCount++;

            _logger.Info("Loaded {0} of 3 airport parts", doneCount);

            if (doneCount == 3 && onAirportPartsReady != null)
                onAirportPartsReady(this);
        }

        /// <summary>
        /// Called from eight completion delegates, it counts eight sources: flags, the DME task's
        /// Tag, and IsFinal on the other helper tasks. The ?. operator makes a task field that is
        /// still null count as not done. With seven counted, the call that finds the eighth raises
        /// onMiscDatabasePartsReady.
        /// </summary>
        private void checkMiscsReady()
        {
            int doneCount = 0;
            if (_hasLoadedSids) doneCount++;
            if (_hasLoadedStars) doneCount++;
            if (_hasLoadedApproaches) doneCount++;
            if (_hasLoadedHoldings) doneCount++;
            if (_dmeArcsTask?.Tag == "done") doneCount++;
            if (_procedureCalloutsTask?.IsFinal == true) doneCount++;
            if (_procedureDuckingTask?.IsFinal == true) doneCount++;
            if (_procedureSpeedAltsTask?.IsFinal == true) doneCount++;

            _logger.Info("Loaded {0} of 8 misc structures", doneCount);

            // The following onMiscPartsReady test needs a different set: airports, runway parts,
            // SIDs, STARs, approaches, and finished airspace and boundary tasks, but no holdings
            // or helper tables. The airport, runway-part and airspace completions don't call this
            // method, so it fires only when one of its callers completes after those.
            if (doneCount == 8 && onMiscDatabasePartsReady != null)
                onMiscDatabasePartsReady(this);

            //check our Uberlist Complete status
            if (_hasLoadedAirports && _hasLoadedRunways && _hasLoadedRunwayEnds && _hasLoadedAtcControllers && _hasLoadedSids && _hasLoadedStars && _hasLoadedApproaches && _airspaceTask.IsFinal && _boundaryPointsTask.IsFinal)
                if (onMiscPartsReady != null)
                    onMiscPartsReady(this);
        }

    }
}
